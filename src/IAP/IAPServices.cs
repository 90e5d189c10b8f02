using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;

namespace Talnodex.Eta.IAP
{
    public class IAPServices
    {
        /// <summary>
        /// The store's info on the app's products, loaded once.
        /// </summary>
        public static List<InAppBillingProduct> BillingProducts { get; } = new List<InAppBillingProduct>();

        public static async Task EnsureDataLoaded()
        {
            if (BillingProducts.Any())
                return;

            try
            {
                if (!await CrossInAppBilling.Current.ConnectAsync())
                    return;

                BillingProducts.AddRange(await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.InAppPurchase, IAPConstants.ProVersion));
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }
        }
    }
}
