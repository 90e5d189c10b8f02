/*
 * Holds the ad unit identifiers for interstitial and small banner ads as static strings.
 */
namespace Talnodex.Eta
{
   public class AdmobId
    {
        public static string AdsInterstitial = "ca-app-pub-0000000000000000/0000000000";
        public static string AdsSmallBanner = "ca-app-pub-0000000000000000/0000000001";
    }
}
