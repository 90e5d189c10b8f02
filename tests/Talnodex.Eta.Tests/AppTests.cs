/*
 * End-to-end xUnit tests that drive the app through Phone, which takes one typed line at a time
 * and returns the screen it renders as text, so tests choose actions by the bracketed numbers on
 * that text. The constructor writes a two-page PDF, starts ConverterServer on a port picked by the
 * system and routes the app's HttpClient traffic through it. Every test must call Start (or
 * Convert) before Do, because Do feeds lines to the current _phone. Parallel runs are off because
 * HttpClient.DefaultProxy and CrossInAppBilling.Current are process-wide, so concurrent tests
 * would overwrite each other's proxy and billing answer.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Plugin.InAppBilling;
using Talnodex.Eta.Host;
using Xamarin.Forms;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Talnodex.Eta.Tests
{
    /// <summary>
    /// Each test starts the converter stand-in on a free port and the app on the phone stand-in with
    /// a new data folder (a new device), then acts as a person does on the phone's screen.
    /// </summary>
    public class AppTests : IDisposable
    {
        /// <summary>
        /// A new temp folder per test instance holds both the input PDFs and the phone's data, so
        /// each test begins with no converted files.
        /// </summary>
        private readonly string _data = Directory.CreateTempSubdirectory("phone-").FullName;
        private readonly string _report;
        private WebApplication _server;
        /// <summary>
        /// Kept so a stopped server can be restarted on the same address that DefaultProxy points
        /// to.
        /// </summary>
        private int _port;
        /// <summary>
        /// Replaced by each Start; a second Start on the same _data acts as relaunching the app on
        /// the same device.
        /// </summary>
        private Phone _phone;

        public AppTests()
        {
            // Page one gets two lines and page two one line; the conversion test expects page one
            // in sheet 1, one word per cell and one row per line, and page two in sheet 2.
            _report = MakePdf("report.pdf", new[] { "Quarterly sales report", "North 120 South 95" }, new[] { "Page two total 215" });
            // Port 0 lets the system pick a free port; the real port is then read back from the
            // bound Urls.
            StartServer("http://127.0.0.1:0");
            _port = new Uri(_server.Urls.First()).Port;
            // Only https reaches the stand-in: the app sends nothing in the clear.
            HttpClient.DefaultProxy = new WebProxy($"http://127.0.0.1:{_port}") { BypassList = new[] { "^http:" } };
        }

        public void Dispose()
        {
            _server.StopAsync().Wait();
        }

        /// <summary>
        /// The host's ConverterServer service, whose Purchases and LastUsed records the tests read
        /// to see what the app sent.
        /// </summary>
        private ConverterServer Service => _server.Services.GetRequiredService<ConverterServer>();

        /// <summary>
        /// The folder where the app saves converted workbooks; tests check its contents directly.
        /// </summary>
        private string Files => Path.Combine(_data, "files");

        private void StartServer(string url)
        {
            // Logging is raised to Warning to keep test output short; StartAsync().Wait() blocks
            // until the server is listening.
            _server = ConverterServer.Create(new[] { "--urls", url, "--Logging:LogLevel:Default=Warning" });
            _server.StartAsync().Wait();
        }

        private string MakePdf(string name, params string[][] pages)
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            foreach (var lines in pages)
            {
                var page = builder.AddPage(PageSize.A4);
                for (var i = 0; i < lines.Length; i++)
                    page.AddText(lines[i], 12, new PdfPoint(50, 700 - 20 * i), font);
            }
            var path = Path.Combine(_data, name);
            File.WriteAllBytes(path, builder.Build());
            return path;
        }

        private string Start()
        {
            _phone = new Phone(_data);
            return _phone.Start();
        }

        /// <summary>Gives what the phone showed after the last line.</summary>
        private string Do(params string[] lines)
        {
            // Select is lazy, so ToList makes sure every line is fed to the phone in order before
            // Last takes the final screen.
            return lines.Select(_phone.Input).ToList().Last();
        }

        /// <summary>Starts the app and converts the report; the list then shows it as row 1.</summary>
        private string Convert()
        {
            Start();
            // In the free layout the toolbar holds 1 to 4, so 5 is the add button on an empty
            // list; the path then answers the file picker.
            return Do("5", _report);
        }

        [Fact]
        public void Start_ShowsTitleToolbarHintAndBanner()
        {
            var screen = Start();

            Assert.Contains("=== PDF to Excel Converter ===", screen);
            Assert.Contains("[1] Purchase  [2] Clear all  [3] Rate Us  [4] Privacy", screen);
            Assert.Contains("Tap \nicon: ic_add_circle_black_24dp\n to add file for convert", screen);
            Assert.Contains("ad banner: " + AdmobId.AdsSmallBanner, screen);
            Assert.DoesNotContain("No Internet Connection", screen);
        }

        [Fact]
        public void Convert_ListsTheXlsxHoldingThePdfsWords()
        {
            Start();
            // The handler ORs in Device.IsInvokeRequired on every change to the list, so a single
            // change made off the UI thread leaves the flag true.
            var offMainThread = false;
            ((ViewModels.MainViewModel)((NavigationPage)_phone.App.MainPage).CurrentPage.BindingContext).Items.CollectionChanged += (sender, e) => offMainThread |= Device.IsInvokeRequired;
            Assert.Contains("? pick a file", Do("5"));
            var screen = Do(_report);

            Assert.Contains("> progress: Processing ...\n> progress: Downloading ...\n> progress: Download completed\n> an interstitial ad shows", screen);
            var path = Path.Combine(Files, "report.xlsx");
            // The size is bytes / 1024 with at most one decimal, so 6656 bytes shows as 6.5 KB.
            Assert.Contains($"[5] row 1:\n    image: ic_xlsx\n    report.xlsx\n    {new FileInfo(path).Length / 1024.0:0.#} KB", screen);
            using (var workbook = new XLWorkbook(path))
            {
                Assert.Equal(new[] { "Quarterly", "sales", "report" }, workbook.Worksheet(1).Row(1).CellsUsed().Select(c => c.GetString()));
                Assert.Equal(new[] { "North", "120", "South", "95" }, workbook.Worksheet(1).Row(2).CellsUsed().Select(c => c.GetString()));
                Assert.Equal("Page two total 215", string.Join(" ", workbook.Worksheet(2).CellsUsed().Select(c => c.GetString())));
            }
            Assert.False(offMainThread);
        }

        [Fact]
        public void TapListedFile_OpensItsPath()
        {
            Convert();

            // Once a file is listed, 5 is row 1, 6 its info icon and 7 the add button.
            Assert.Contains("> the phone opens the file " + Path.Combine(Files, "report.xlsx"), Do("5"));
        }

        [Fact]
        public void InfoIcon_OpensDrawerWithAllOptionsForFinishedFile()
        {
            Convert();

            Assert.Contains("--- drawer ---\n[8] (ic_folder_open)\nOpen\n[9] (ic_share)\nShare\n[10] (ic_info)\nDetails\n[11] (ic_edit)\nRename\n[12] (ic_delete)\nDelete", Do("6"));
        }

        [Fact]
        public void DrawerOpenAndShare_HandThePathToThePhoneAndCloseTheDrawer()
        {
            Convert();
            var path = Path.Combine(Files, "report.xlsx");

            // Each drawer action closes the drawer, so 6 is pressed again before Share.
            var screen = Do("6", "8");
            Assert.Contains("> the phone opens the file " + path, screen);
            Assert.DoesNotContain("--- drawer ---", screen);
            screen = Do("6", "9");
            Assert.Contains("> the phone shares the file " + path, screen);
            Assert.DoesNotContain("--- drawer ---", screen);
        }

        [Fact]
        public void Details_ShowsNamePathModifiedAndSize()
        {
            Convert();
            var path = Path.Combine(Files, "report.xlsx");

            var screen = Do("6", "10");
            // Modified uses a short month name, for example 2024-Mar-05 14:07:09.
            Assert.Contains($"--- popup ---\nDetails\nName:\nreport.xlsx\nFile Path:\n{path}\nModified:\n{File.GetLastWriteTime(path):yyyy-MMM-dd HH:mm:ss}\nSize:\n{new FileInfo(path).Length / 1024.0:0.#} KB\n[1] <OK>", screen);
            Assert.DoesNotContain("--- popup ---", Do("1"));
        }

        [Fact]
        public void Rename_MovesTheFileAndKeepsItsExtension()
        {
            Convert();

            // The entry is filled with the name without its extension.
            Assert.Contains("[1] entry: report\n", Do("6", "11"));
            // The line "1 quarterly" types into entry 1; after 3 the popup is gone and the file
            // has moved, with .xlsx kept.
            var screen = Do("1 quarterly", "3");

            Assert.Contains("[5] row 1:\n    image: ic_xlsx\n    quarterly.xlsx", screen);
            Assert.DoesNotContain("--- popup ---", screen);
            Assert.Equal(new[] { "quarterly.xlsx" }, Directory.GetFiles(Files).Select(Path.GetFileName));
            Assert.Contains("> the phone opens the file " + Path.Combine(Files, "quarterly.xlsx"), Do("5"));
        }

        [Fact]
        public void Rename_OntoTakenNameOrEmptyName_ChangesNothing()
        {
            Convert();
            // An empty file written straight into the folder takes the name taken.xlsx.
            File.WriteAllText(Path.Combine(Files, "taken.xlsx"), "");

            var screen = Do("6", "11", "1 taken", "3");
            Assert.Contains("> toast: Filename already exists.", screen);
            // A blank name leaves the popup open with an empty entry; 2 then closes it, and
            // neither file has changed.
            screen = Do("1 ", "3");
            Assert.Contains("--- popup ---\nRename\n[1] entry: \n", screen);
            Assert.DoesNotContain("--- popup ---", Do("2"));
            Assert.Equal(new[] { "report.xlsx", "taken.xlsx" }, Directory.GetFiles(Files).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void Delete_RemovesTheItemAndItsFile()
        {
            Convert();

            // Delete takes effect at once, with no question asked.
            var screen = Do("6", "12");

            Assert.DoesNotContain("row 1", screen);
            Assert.Contains(" to add file for convert", screen);
            Assert.Empty(Directory.GetFiles(Files));
        }

        [Fact]
        public void ClearAll_AsksThenDeletesEveryFileOnYesOnly()
        {
            Convert();

            // No keeps the file, and only a later Yes deletes it.
            Assert.Contains("? Clear all: Are you sure you want to delete all converted files? [Yes] [No]", Do("2"));
            Assert.Contains("[5] row 1:", Do("No"));
            Assert.Single(Directory.GetFiles(Files));
            var screen = Do("2", "Yes");
            Assert.DoesNotContain("row 1", screen);
            Assert.Empty(Directory.GetFiles(Files));
        }

        [Fact]
        public void Purchase_AnsweredUnpaid_UnlocksNothingAndRecordsFalse()
        {
            Start();

            Assert.Contains("--- popup ---\nPurchase PDF to Excel Pro once and have full abilities:", Do("1"));
            var screen = Do("1");

            Assert.Contains("[1] <Purchase ($1.99)>", screen);
            Assert.Contains("=== PDF to Excel Converter ===", screen);
            Assert.EndsWith("|pro_version|False", Assert.Single(Service.Purchases));
        }

        [Fact]
        public void Purchase_AnsweredPaid_MakesProWithoutAdsOrWait()
        {
            Convert();
            CrossInAppBilling.Current.AnswerPurchase("signed-data", "signature");

            var screen = Do("1", "1");

            // Purchase leaves the toolbar, so every number shifts down by one: row 1 is now 4, its
            // info icon 5 and the add button 6.
            Assert.Contains("=== PDF to Excel Converter (PRO) ===\ntoolbar: [1] Clear all  [2] Rate Us  [3] Privacy", screen);
            Assert.DoesNotContain("--- popup ---", screen);
            Assert.EndsWith("|pro_version|True", Assert.Single(Service.Purchases));
            // 6 is the add button here, and a pro device goes straight to the picker with no wait
            // popup.
            Assert.Contains("? pick a file", Do("6"));
            Assert.DoesNotContain("interstitial", Do(_report));
            // Relaunching on the same data keeps pro, so no banner shows.
            Assert.DoesNotContain("ad banner", Start());
        }

        [Fact]
        public void RateUsAndPrivacy_OpenTheirAddresses()
        {
            Start();

            // 3 and 4 are Rate Us and Privacy in the free toolbar.
            Assert.Contains("> the phone opens https://play.google.com/store/apps/details?id=com.talnodex.eta", Do("3"));
            Assert.Contains("> the phone opens https://publisher-site.example/converter-privacy", Do("4"));
        }

        [Fact]
        public void Back_ClosesTheDrawerThenAsksToQuitDuringAConversion()
        {
            Convert();
            Assert.Contains("--- drawer ---", Do("6"));
            Assert.DoesNotContain("--- drawer ---", Do("back"));
            _server.StopAsync().Wait();
            // With the server stopped, this conversion ends on the Start Over panel, yet the quit
            // question below still counts it as in progress.
            Assert.Contains("[5] <Start Over>", Do("7", _report));

            Assert.Contains("? Quit: Your conversion is in progress.\nAre you sure you want to quit the app? [Yes] [No]", Do("back"));
            Do("No");
            // Waiting 200 ms without a close shows that No kept the app running; after Yes it must
            // close within 5 s.
            Assert.False(_phone.Closed.Wait(200));
            Do("back", "Yes");
            Assert.True(_phone.Closed.Wait(5000));
        }

        [Fact]
        public void Restart_KeepsTheListOfConvertedFiles()
        {
            Convert();

            // A new Phone on the same data folder still lists the earlier file.
            Assert.Contains("[5] row 1:\n    image: ic_xlsx\n    report.xlsx", Start());
        }

        [Fact]
        public void PickedFile_NotPdfOrCancelled_ConvertsNothing()
        {
            var text = Path.Combine(_data, "notes.txt");
            File.WriteAllText(text, "hello");
            Start();

            Assert.Contains("> toast: You must select a PDF file", Do("5", text));
            // An empty answer acts as a cancelled picker.
            var screen = Do("5", "");
            Assert.Contains(" to add file for convert", screen);
            Assert.DoesNotContain("progress", screen);
            // The server saw no conversion request.
            Assert.Empty(Service.LastUsed);
        }

        [Fact]
        public void ServiceDown_ShowsErrorPanel_StartOverRunsAgainAndRemoveClears()
        {
            // Stopped before the app starts, so the first conversion fails.
            _server.StopAsync().Wait();
            Start();

            var screen = Do("5", _report);
            Assert.Contains("report.pdf\nimage: ic_error_outline\nSomething went wrong. Please try again\n[5] <Start Over>\n[6] <Remove>", screen);
            screen = Do("6");
            Assert.DoesNotContain("Something went wrong", screen);
            Assert.Contains(" to add file for convert", screen);
            // Start Over fails again while the server is down.
            Assert.Contains("[5] <Start Over>", Do("5", _report));
            // Restarted on the same port the proxy uses; 5, still Start Over, then completes the
            // conversion.
            StartServer($"http://127.0.0.1:{_port}");
            Assert.Contains("[5] row 1:\n    image: ic_xlsx\n    report.xlsx", Do("5"));
        }

        [Fact]
        public void FreeDeviceInsideItsWait_GetsThePurchasePopupWithTheTimeLeft()
        {
            Convert();

            // The earlier conversion started the free device's wait, so add shows the purchase
            // popup with the time left instead of the picker.
            var screen = Do("7");

            Assert.Contains("or\nPlease wait for: 3 hours, 59 minutes\n[1] <Purchase ($1.99)>", screen);
            Assert.DoesNotContain("? pick a file", screen);
            // Back closes the popup and returns to the list.
            Assert.Contains("[5] row 1:", Do("back"));
        }

        [Fact]
        public void PurchaseWhenAlreadyPro_SaysSoAndBuysNothing()
        {
            Start();
            Do("1");
            // Marks the device pro directly, without billing, while the popup is open.
            Helpers.Settings.IsProVersion = true;

            // Pressing Purchase now only toasts, and the server records no purchase.
            Assert.Contains("> toast: This item already purchased", Do("1"));
            Assert.Empty(Service.Purchases);
        }
    }
}
