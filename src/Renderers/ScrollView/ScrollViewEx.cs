/*
 * Extends ScrollView with two bindable switches for the vertical and horizontal scroll bars; both
 * default to true, so the bars stay enabled unless a page sets or binds false.
 */
using Xamarin.Forms;

namespace Talnodex.Eta.Renderers.ScrollView
{
    public class ScrollViewEx : Xamarin.Forms.ScrollView
    {
        /// <summary>
        /// Two-way binding by default: a value set on the control is pushed back to the bound
        /// source.
        /// </summary>
        public static readonly BindableProperty VerticalScrollBarEnabledProperty = BindableProperty.Create(nameof(VerticalScrollBarEnabled), typeof(bool), typeof(ScrollViewEx), true, BindingMode.TwoWay);

        public bool VerticalScrollBarEnabled
        {
            get { return (bool)GetValue(VerticalScrollBarEnabledProperty); }
            set { SetValue(VerticalScrollBarEnabledProperty, value); }
        }

        public static readonly BindableProperty HorizontalScrollBarEnabledProperty = BindableProperty.Create(nameof(HorizontalScrollBarEnabled), typeof(bool), typeof(ScrollViewEx), true, BindingMode.TwoWay);

        public bool HorizontalScrollBarEnabled
        {
            get { return (bool)GetValue(HorizontalScrollBarEnabledProperty); }
            set { SetValue(HorizontalScrollBarEnabledProperty, value); }
        }

        public ScrollViewEx() : base()
        {

        }

    }
}
