// Stand-in for the Plugin.InAppBilling plug-in and the store behind it (not served here). It lists
// the products asked for with a plain price and answers every purchase unpaid, unless a test's own
// call to AnswerPurchase gives it a purchase to hand to the verifier.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling.Abstractions
{
    public enum ItemType { InAppPurchase }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }

        public string LocalizedPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
    }

    public interface IInAppBillingVerifyPurchase
    {
        Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null);
    }
}

namespace Plugin.InAppBilling
{
    public class CrossInAppBilling
    {
        public static CrossInAppBilling Current { get; } = new CrossInAppBilling();

        private string _signedData;
        private string _signature;

        /// <summary>For tests only: the next purchase is answered with this signed data.</summary>
        public void AnswerPurchase(string signedData, string signature)
        {
            _signedData = signedData;
            _signature = signature;
        }

        public Task<bool> ConnectAsync()
        {
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            return Task.CompletedTask;
        }

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            return Task.FromResult(productIds.Select(id => new InAppBillingProduct { ProductId = id, LocalizedPrice = "$1.99" }));
        }

        public async Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase)
        {
            if (_signedData == null && _signature == null)
                return null;
            var verified = await verifyPurchase.VerifyPurchase(_signedData, _signature, productId);
            _signedData = _signature = null;
            return verified ? new InAppBillingPurchase() : null;
        }
    }
}
