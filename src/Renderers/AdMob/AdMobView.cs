using Xamarin.Forms;

namespace Talnodex.Eta.Renderers.AdMob
{
    public enum AdSizeEx
    {
        SmartBanner
    }

    /// <summary>
    /// A banner ad; the platform fills it with the ad unit's ads.
    /// </summary>
    public class AdMobView : Xamarin.Forms.View
    {
        public static readonly BindableProperty AdUnitIdProperty = BindableProperty.Create(nameof(AdUnitId), typeof(string), typeof(AdMobView), string.Empty);

        public string AdUnitId
        {
            get { return (string)GetValue(AdUnitIdProperty); }
            set { SetValue(AdUnitIdProperty, value); }
        }

        public static readonly BindableProperty AdSizeProperty = BindableProperty.Create(nameof(AdSize), typeof(AdSizeEx), typeof(AdMobView), AdSizeEx.SmartBanner);

        public AdSizeEx AdSize
        {
            get { return (AdSizeEx)GetValue(AdSizeProperty); }
            set { SetValue(AdSizeProperty, value); }
        }
    }
}
