using Talnodex.Eta.Renderers.ProgressBar;
using Xamarin.Forms;

namespace Talnodex.Eta.Controls
{
    /// <summary>
    /// A titled progress bar that shows CurrentValue of MaxValue.
    /// </summary>
    public class ExtendedProgressBar : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(ExtendedProgressBar), default(string), propertyChanged: OnChanged);

        public static readonly BindableProperty ThemeColorProperty = BindableProperty.Create(nameof(ThemeColor), typeof(Color), typeof(ExtendedProgressBar), Color.Accent, propertyChanged: OnChanged);

        public static readonly BindableProperty MaxValueProperty = BindableProperty.Create(nameof(MaxValue), typeof(long), typeof(ExtendedProgressBar), 0L, propertyChanged: OnChanged);

        public static readonly BindableProperty CurrentValueProperty = BindableProperty.Create(nameof(CurrentValue), typeof(long), typeof(ExtendedProgressBar), 0L, propertyChanged: OnChanged);

        public static readonly BindableProperty IndeterminateProperty = BindableProperty.Create(nameof(Indeterminate), typeof(bool), typeof(ExtendedProgressBar), false, propertyChanged: OnChanged);

        private readonly Label _title = new Label { HorizontalTextAlignment = TextAlignment.Center };
        private readonly ProgressBarEx _bar = new ProgressBarEx();

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public Color ThemeColor
        {
            get { return (Color)GetValue(ThemeColorProperty); }
            set { SetValue(ThemeColorProperty, value); }
        }

        public long MaxValue
        {
            get { return (long)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public long CurrentValue
        {
            get { return (long)GetValue(CurrentValueProperty); }
            set { SetValue(CurrentValueProperty, value); }
        }

        public bool Indeterminate
        {
            get { return (bool)GetValue(IndeterminateProperty); }
            set { SetValue(IndeterminateProperty, value); }
        }

        public ExtendedProgressBar()
        {
            Content = new StackLayout { Children = { _title, _bar } };
        }

        private static void OnChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ExtendedProgressBar)bindable;
            view._title.Text = view.Title;
            view._bar.BarColor = view.ThemeColor;
            view._bar.Indeterminate = view.Indeterminate;
            view._bar.Progress = view.MaxValue > 0 ? (double)view.CurrentValue / view.MaxValue : 0;
        }
    }
}
