// Stand-in for the Rg.Plugins.Popup library (not served here): the popup page, its animation
// contract and the popup stack, with only the members the app uses.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>What a popup page runs as it opens and closes.</summary>
    public interface IPopupAnimation
    {
        Task Appearing(View content, Pages.PopupPage page);
        Task Disappearing(View content, Pages.PopupPage page);
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        public IPopupAnimation Animation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Pages;

    /// <summary>The open popups, the top one last.</summary>
    public static class PopupNavigation
    {
        private static readonly List<PopupPage> Stack = new List<PopupPage>();

        public static IReadOnlyList<PopupPage> PopupStack => Stack;

        public static async Task PushAsync(PopupPage page, bool animate = true)
        {
            Stack.Add(page);
            page.IsPlatformEnabled = true;
            page.SendAppearing();
            if (animate && page.Animation != null)
                await page.Animation.Appearing(page.Content, page);
        }

        public static async Task PopAsync(bool animate = true)
        {
            var page = Stack.LastOrDefault();
            if (page == null)
                return;
            if (animate && page.Animation != null)
                await page.Animation.Disappearing(page.Content, page);
            Stack.Remove(page);
            page.SendDisappearing();
        }
    }
}
