using System.Threading.Tasks;
using Plugin.InAppBilling.Abstractions;

namespace Talnodex.Eta.IAP
{
    /// <summary>
    /// Checks the store's answer to a purchase. The app holds no store key, so a purchase is taken
    /// only when it comes with both its signed data and its signature.
    /// </summary>
    public class IAPVerify : IInAppBillingVerifyPurchase
    {
        public Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null)
        {
            return Task.FromResult(!string.IsNullOrEmpty(signedData) && !string.IsNullOrEmpty(signature));
        }
    }
}
