/*
 * Keeps the primary and dark theme colors as hex strings and turns them into Xamarin.Forms colors
 * on request.
 */
using Xamarin.Forms;

namespace Talnodex.Eta
{
    public class ColorEx
    {
        public static string PrimaryHex = "#4CAF50";
        public static string PrimaryDarkHex = "#388E3C";

        /// <summary>
        /// Parses PrimaryHex on every read, so assigning the static field changes what later reads
        /// return.
        /// </summary>
        public static Color Primary
        {
            get
            {
                return Color.FromHex(PrimaryHex);
            }
        }

        public static Color PrimaryDark
        {
            get
            {
                return Color.FromHex(PrimaryDarkHex);
            }
        }
    }
}
