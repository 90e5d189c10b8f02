/*
 * Gathers app-wide fixed values: the title, a delay count, query-string URL templates for the
 * remote file service, store and privacy links, and string keys. Each ServiceUrl template is a
 * composite format string whose numbered slots string.Format fills in argument order. The Android
 * store link reads the package name through DependencyService, so it needs an IDevice
 * implementation registered at run time. Const values are copied into calling code at compile
 * time, while the AppInfo properties are worked out on each read.
 */
using Talnodex.Eta.Interfaces;
using Xamarin.Forms;

namespace Talnodex.Eta
{
    public class Constants
    {
        public const string AppTitle = "PDF to Excel Converter";
        public const string Author = "Sample Publisher";

        public const int DelayTime = 4;

        public class ServiceUrl
        {
            /// <summary>
            /// Takes seven arguments in order: platform, device id, model, version, app name, app
            /// version and purchase flag; string.Format inserts each one as given, with no URL
            /// encoding.
            /// </summary>
            public const string UploadFileUrl = "http://www.converter-service.example/Micro/UploadFile?platform={0}&deviceId={1}&model={2}&version={3}&appName={4}&appVersion={5}&isPurchased={6}";

            /// <summary>
            /// For example, string.Format(ConvertFileUrl, "a.pdf", "x") yields a URL ending in
            /// ConvertFile?fileName=a.pdf&amp;outputType=x.
            /// </summary>
            public const string ConvertFileUrl = "http://www.converter-service.example/Micro/ConvertFile?fileName={0}&outputType={1}";
            public const string DownloadFileUrl = "http://www.converter-service.example/Micro/DownloadFile?fileName={0}";

            public const string CompressFileUrl = "http://www.converter-service.example/Micro/CompressPdf?fileName={0}";
            public const string CompressFileWithResultUrl = "http://www.converter-service.example/Micro/CompressPdfWithResult?fileName={0}";
            public const string FlattenFileUrl = "http://www.converter-service.example/Micro/FlattenPdf?fileName={0}";
            /// <summary>
            /// The single slot takes the whole file list as one string, so the caller decides how
            /// the names are joined.
            /// </summary>
            public const string MergeFileUrl = "http://www.converter-service.example/Micro/MergePdf?files={0}";
            public const string FetchPageUrl = "http://www.converter-service.example/Micro/FetchPages?fileName={0}&pages={1}";
            public const string DeletePageUrl = "http://www.converter-service.example/Micro/DeletePages?fileName={0}&pages={1}";
            /// <summary>
            /// Fills three slots: file name, page list and rotation angle, the last under the query
            /// name degress.
            /// </summary>
            public const string RotatePageUrl = "http://www.converter-service.example/Micro/RotatePages?fileName={0}&pages={1}&degress={2}";
            public const string ReorderPageUrl = "http://www.converter-service.example/Micro/ReorderPages?fileName={0}&pages={1}";
            public const string ExtractTextUrl = "http://www.converter-service.example/Micro/ExtractText?fileName={0}"; 
            public const string ExtractImageUrl = "http://www.converter-service.example/Micro/ExtractImage?fileName={0}";

            /// <summary>
            /// Takes file name, user password and owner password in that order, and DecryptPdfUrl
            /// uses the same order.
            /// </summary>
            public const string EncryptPdfUrl = "http://www.converter-service.example/Micro/EncryptPdf?fileName={0}&userPassword={1}&ownerPassword={2}";
            public const string DecryptPdfUrl = "http://www.converter-service.example/Micro/DecryptPdf?fileName={0}&userPassword={1}&ownerPassword={2}";

            /// <summary>
            /// Shares its first six slots with UploadFileUrl, then takes item and status in slots
            /// six and seven.
            /// </summary>
            public const string InsertPurchaseUrl = "http://www.converter-service.example/Micro/InsertPurchase?platform={0}&deviceId={1}&model={2}&version={3}&appName={4}&appVersion={5}&item={6}&status={7}";

            /// <summary>
            /// These three share one argument order: device id, model, version and app name, with
            /// no platform slot.
            /// </summary>
            public const string GetLastUsed = "http://www.converter-service.example/Micro/GetLastUsed?deviceId={0}&model={1}&version={2}&appName={3}";
            public const string MarkLastUsed = "http://www.converter-service.example/Micro/MarkLastUsed?deviceId={0}&model={1}&version={2}&appName={3}";
            public const string CanProcess = "http://www.converter-service.example/Micro/CanProcess?deviceId={0}&model={1}&version={2}&appName={3}";
        }

        public class AppInfo
        {
            public static string AndroidUrl
            {
                get
                {
                    // Resolved on every read; DependencyService.Get returns null when no IDevice
                    // is registered, and the property then throws.
                    return string.Format("https://play.google.com/store/apps/details?id={0}",
                    DependencyService.Get<IDevice>().PackageName);
                }
            }

            /// <summary>
            /// Returns an empty string, as iOSPublisherUrl does, so there is no store link for that
            /// platform.
            /// </summary>
            public static string iOSUrl
            {
                get
                {
                    return string.Empty;
                }
            }

            public static string AndroidPublisherUrl
            {
                get
                {
                    return "https://play.google.com/store/apps/developer?id=Sample Publisher";
                }
            }

            public static string iOSPublisherUrl
            {
                get
                {
                    return "";
                }
            }

            public static string PrivacyUrl
            {
                get
                {
                    return "https://publisher-site.example/converter-privacy";
                }
            }
        }

        /// <summary>
        /// Each value equals its own name, so the constant and its literal text stay identical.
        /// </summary>
        public class ObjectKeys
        {
            public const string Fetch_SelectedPages = "Fetch_SelectedPages";
            public const string Delete_SelectedPages = "Delete_SelectedPages";
            public const string Rotate_SelectedPages = "Rotate_SelectedPages";
            public const string Rotate_SelectedDegrees = "Rotate_SelectedDegrees";
            public const string Reorder_SelectedPages = "Reorder_SelectedPages";
        }

        public class MessageKeys
        {
            public const string ProVersionPurchased = "ProVersionPurchased";
        }
    }
}
