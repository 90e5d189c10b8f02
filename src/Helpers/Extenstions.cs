using Talnodex.Eta.Interfaces;
using Xamarin.Forms;

namespace Talnodex.Eta.Helpers
{
    public enum ToastNotificationType
    {
        Info
    }

    public static class Extenstions
    {
        /// <summary>
        /// Shows the text as the phone's toast.
        /// </summary>
        public static void ToToast(this string text, ToastNotificationType type, string title = null, float seconds = 2f)
        {
            DependencyService.Get<IToast>()?.Show(type, title, text, seconds);
        }
    }
}
