/*
 * Extends ProgressBar with two bindable properties, a bar color defaulting to the platform accent
 * color and an indeterminate flag defaulting to false; both bind two-way by default and only store
 * values.
 */
using Xamarin.Forms;

namespace Talnodex.Eta.Renderers.ProgressBar
{
    public class ProgressBarEx : Xamarin.Forms.ProgressBar
    {
        /// <summary>
        /// Color.Accent is the value until one is set or bound.
        /// </summary>
        public static readonly BindableProperty BarColorProperty = BindableProperty.Create(nameof(BarColor), typeof(Color), typeof(ProgressBarEx), Color.Accent, BindingMode.TwoWay);

        public Color BarColor
        {
            get { return (Color)GetValue(BarColorProperty); }
            set { SetValue(BarColorProperty, value); }
        }

        public static readonly BindableProperty IndeterminateProperty = BindableProperty.Create(nameof(Indeterminate), typeof(bool), typeof(ProgressBarEx), false, BindingMode.TwoWay);

        public bool Indeterminate
        {
            get { return (bool)GetValue(IndeterminateProperty); }
            set { SetValue(IndeterminateProperty, value); }
        }

        public ProgressBarEx() : base()
        {

        }

    }
}
