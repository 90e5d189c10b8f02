using Xamarin.Forms;

namespace Talnodex.Eta.Helpers
{
    /// <summary>
    /// The app's saved state, kept in the application's properties so it survives a restart.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// The JSON list of converted FileItems, newest first.
        /// </summary>
        public static string Items
        {
            get { return GetValue(nameof(Items), "[]"); }
            set { SetValue(nameof(Items), value); }
        }

        public static bool IsProVersion
        {
            get { return GetValue(nameof(IsProVersion), false); }
            set { SetValue(nameof(IsProVersion), value); }
        }

        private static T GetValue<T>(string key, T defaultValue)
        {
            return Application.Current.Properties.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
        }

        private static void SetValue(string key, object value)
        {
            Application.Current.Properties[key] = value;
            Application.Current.SavePropertiesAsync();
        }
    }
}
