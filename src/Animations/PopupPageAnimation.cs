using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Talnodex.Eta.Animations
{
    /// <summary>
    /// Fades the popup's content in as it opens and out as it closes.
    /// </summary>
    public class PopupPageAnimation : IPopupAnimation
    {
        private const uint Duration = 200;

        public async Task Appearing(Xamarin.Forms.View content, PopupPage page)
        {
            content.Opacity = 0;
            await content.FadeTo(1, Duration);
        }

        public async Task Disappearing(Xamarin.Forms.View content, PopupPage page)
        {
            await content.FadeTo(0, Duration);
        }
    }
}
