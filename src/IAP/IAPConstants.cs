namespace Talnodex.Eta.IAP
{
    public class IAPConstants
    {
        /// <summary>
        /// The store's product id of the Pro version.
        /// </summary>
        public const string ProVersion = "pro_version";
    }
}
