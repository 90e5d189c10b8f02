/*
 * Shows a popup offering a one-time in-app purchase of the pro product, with an optional wait-time
 * alternative, and runs the purchase flow when the button is clicked. The constructor builds the
 * offer text and price label from the cached billing product list. The click handler checks the
 * stored pro flag, connects to billing, purchases, records the outcome through the view model, and
 * disconnects afterwards.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using Talnodex.Eta.IAP;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.DeviceInfo;
using Talnodex.Eta.Interfaces;
using FormsToolkit;
using Talnodex.Eta.ViewModels;
using Rg.Plugins.Popup.Pages;
using Talnodex.Eta.Helpers;

namespace Talnodex.Eta.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupPurchasePage : PopupPage
    {
        /// <summary>
        /// Null when the binding context is not a MainViewModel; the purchase recording below would
        /// then throw and be swallowed.
        /// </summary>
        protected MainViewModel ViewModel => BindingContext as MainViewModel;

        public PopupPurchasePage(bool showWaitTime, long waitTime)
        {
            InitializeComponent();

            // Null if the product list lacks the pro item, so the button then reads "Purchase ()".
            var product = IAPServices.BillingProducts.FirstOrDefault(p => p.ProductId == IAPConstants.ProVersion);

            var formattedString = new FormattedString();
            formattedString.Spans.Add(new Span { Text = "Purchase " });
            formattedString.Spans.Add(new Span { Text = "PDF to Excel Pro ", FontAttributes = FontAttributes.Bold });
            formattedString.Spans.Add(new Span { Text = "once and have full abilities:" + System.Environment.NewLine });
            formattedString.Spans.Add(new Span { Text = "\t+ Unlimited Conversion" + System.Environment.NewLine });
            formattedString.Spans.Add(new Span { Text = "\t+ Remove Ads" });

            if (showWaitTime)
            {
                // waitTime is in minutes, e.g. 150 gives "2 hours, 30 minutes".
                TimeSpan t = TimeSpan.FromMinutes(waitTime);
                formattedString.Spans.Add(new Span { Text = System.Environment.NewLine + "or" + System.Environment.NewLine });
                formattedString.Spans.Add(new Span { Text = $"Please wait for: {t.Hours} hours, {t.Minutes} minutes" });
            }

            lblText.FormattedText = formattedString;

            btnPurchase.Text = $"Purchase ({product?.LocalizedPrice})";
        }

        private async void Purchase_OnClicked(object sender, System.EventArgs e)
        {
            // Any exception from connecting, purchasing or recording is swallowed, leaving the
            // popup open.
            try
            {
                // The finally block still runs its disconnect even on this early return.
                if (Settings.IsProVersion)
                {
                    "This item already purchased".ToToast(ToastNotificationType.Info, null, 2.5f);
                    return;
                }

                var connected = await CrossInAppBilling.Current.ConnectAsync();
                if (!connected)
                {
                    await DisplayAlert("Connectivity Error", "Unable to connect to the internet.", "OK");
                    return;
                }

                var purchase = await CrossInAppBilling.Current.PurchaseAsync(IAPConstants.ProVersion, ItemType.InAppPurchase, "payload", new IAPVerify());
                // A null purchase means it did not complete; the popup then stays open.
                if (purchase != null)
                {
                    Settings.IsProVersion = true;

                    MessagingService.Current.SendMessage("ProVersionPurchased");

                    await PopupNavigation.PopAsync(true);
                }

                // Recorded for both outcomes, with the last argument marking success, but skipped
                // if the purchase call threw.
                var device = DependencyService.Get<IDevice>();
                await ViewModel.InsertPurchase(CrossDeviceInfo.Current.Platform.ToString(), CrossDeviceInfo.Current.Id, CrossDeviceInfo.Current.Model, CrossDeviceInfo.Current.Version, device.PackageName, device.VersionCode.ToString(), IAPConstants.ProVersion, purchase != null);
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    // Wrapped separately so a failed disconnect cannot escape this async void
                    // handler.
                    await CrossInAppBilling.Current.DisconnectAsync();
                }
                catch (Exception) { }
            }
        }
    }
}
