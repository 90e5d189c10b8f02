using Talnodex.Eta.Helpers;

namespace Talnodex.Eta.Interfaces
{
    /// <summary>
    /// The phone's short notice over the app.
    /// </summary>
    public interface IToast
    {
        void Show(ToastNotificationType type, string title, string text, float seconds);
    }
}
