// Stand-in for the phone and Xamarin's Android platform, which can't be had here: it installs the
// platform services Xamarin.Forms needs, plays the phone's own services that the app fetches from
// DependencyService, starts the real App, and takes a person's input on the console screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PCLStorage;
using Plugin.DeviceInfo;
using Plugin.FilePicker;
using Rg.Plugins.Popup.Services;
using Talnodex.Eta.Controls;
using Talnodex.Eta.Helpers;
using Talnodex.Eta.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Talnodex.Eta.Host
{
    public class Phone : IPlatformServices, ISystemResourcesProvider, IDeserializer, IDevice, IFileService, IAdMobInterstitial, IToast
    {
        private static readonly object AlertSubscriber = new object();
        private static Phone _current;

        private readonly string _dataFolder;
        private readonly MainLoop _loop = new MainLoop();
        private readonly StringBuilder _output = new StringBuilder();
        private readonly Screen _screen = new Screen();
        private (string Text, Action<string> Answer)? _question;

        static Phone()
        {
            // Android shows DisplayAlert as a dialog. Here it becomes the open console question,
            // and the alert's result is true only when the typed answer matches Accept, ignoring
            // case and surrounding spaces; any other answer, or an alert with only Cancel, gives
            // false.
            MessagingCenter.Subscribe<Page, AlertArguments>(AlertSubscriber, Page.AlertSignalName, (page, alert) =>
                _current.Ask($"{alert.Title}: {alert.Message} [{alert.Accept ?? alert.Cancel}]{(alert.Accept != null ? $" [{alert.Cancel}]" : "")}",
                    answer => alert.SetResult(alert.Accept != null && string.Equals(answer.Trim(), alert.Accept, StringComparison.OrdinalIgnoreCase))));
        }

        public Phone(string dataFolder)
        {
            _current = this;
            _dataFolder = Directory.CreateDirectory(dataFolder).FullName;
            RootFolder = new FileSystemFolder(Path.Combine(_dataFolder, "files"));
            _loop.Failed += e => Print("error: " + e);

            Device.PlatformServices = this;
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(this);
            DependencyService.RegisterSingleton<IDeserializer>(this);
            DependencyService.RegisterSingleton<IDevice>(this);
            DependencyService.RegisterSingleton<IFileService>(this);
            DependencyService.RegisterSingleton<IAdMobInterstitial>(this);
            DependencyService.RegisterSingleton<IToast>(this);

            var idFile = Path.Combine(_dataFolder, "device-id");
            if (!File.Exists(idFile))
                File.WriteAllText(idFile, Guid.NewGuid().ToString("N"));
            CrossDeviceInfo.Current.Id = File.ReadAllText(idFile);
            CrossFilePicker.Current.AskPath = types =>
            {
                var path = new TaskCompletionSource<string>();
                Ask($"pick a file ({string.Join(", ", types ?? new string[0])}): its path, or an empty line to cancel", path.SetResult);
                return path.Task;
            };
        }

        public App App { get; private set; }

        /// <summary>Set once the app has closed.</summary>
        public ManualResetEventSlim Closed { get; } = new ManualResetEventSlim();

        /// <summary>Starts the app and gives what the screen then shows.</summary>
        public string Start() => _loop.Run(() =>
        {
            while (PopupNavigation.PopupStack.Count > 0)
                PopupNavigation.PopAsync(false);
            App = new App();
            EnablePlatform(App.MainPage, true);
            App.DescendantAdded += (sender, e) => EnablePlatform(e.Element, false);
            App.MainPage.SendAppearing();
            return Settle();
        });

        /// <summary>
        /// Takes one line: the answer to the open question; or `N` to tap thing N, `N text` to type
        /// into entry N, `back` for the back button. Gives what happened and the screen after it.
        /// </summary>
        public string Input(string line) => _loop.Run(() =>
        {
            var question = _question;
            _question = null;
            var tap = Regex.Match(line, @"^\s*(\d+)(?: (.*))?$");
            if (question != null)
                question.Value.Answer(line);
            else if (line.Trim() == "back" && PopupNavigation.PopupStack.Count > 0)
                PopupNavigation.PopAsync();
            else if (line.Trim() == "back")
            {
                if (!App.MainPage.SendBackButtonPressed())
                    Close();
            }
            else if (tap.Success && _screen.Find(int.Parse(tap.Groups[1].Value)) is Element element)
            {
                if (tap.Groups[2].Success && element is Entry entry)
                    entry.Text = tap.Groups[2].Value;
                else
                    Screen.Tap(element);
            }
            else
                Print("no such input");
            return Settle();
        });

        /// <summary>Runs the app until it is idle or asks something, then shows the screen.</summary>
        private string Settle()
        {
            // Queued work runs first without waiting. Then, while no question is open and some
            // async handler is still counted as running, each step waits up to 120 seconds for the
            // next continuation. A question stops the loop early so the person can answer it.
            while (_loop.RunOne(TimeSpan.Zero) || (_question == null && !_loop.IsIdle && _loop.RunOne(TimeSpan.FromSeconds(120))))
            {
            }
            var page = (App.MainPage as NavigationPage)?.CurrentPage ?? App.MainPage;
            var screen = _screen.Show(page, PopupNavigation.PopupStack.LastOrDefault());
            lock (_output)
            {
                _output.Append(screen);
                if (_question != null)
                    _output.AppendLine("? " + _question.Value.Text);
                var text = _output.ToString();
                _output.Clear();
                return text;
            }
        }

        private void Ask(string text, Action<string> answer)
        {
            _question = (text, answer);
        }

        private void Print(string text)
        {
            lock (_output)
                _output.AppendLine("> " + text);
        }

        private void EnablePlatform(Element element, bool withChildren)
        {
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            if (element is ExtendedProgressBar bar)
                bar.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(bar.Title)) Print("progress: " + bar.Title); };
            if (withChildren)
                foreach (var child in ((IElementController)element).LogicalChildren)
                    EnablePlatform(child, true);
        }

        // The platform services Xamarin.Forms calls.
        public string RuntimePlatform => Device.Android;
        public bool IsInvokeRequired => Thread.CurrentThread != _loop.Thread;
        /// <summary>
        /// The theme is always Light, whatever the machine's setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => _loop.Post(_ => action(), null);
        public Ticker CreateTicker() => new StillTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        /// <summary>
        /// No browser opens; the URI is only printed.
        /// </summary>
        public void OpenUriAction(Uri uri) => Print("the phone opens " + uri);
        /// <summary>
        /// These are fixed numbers: Micro 10, Small 14, Large 22, anything else 17. They take no
        /// account of targetElementType or useOldSizes.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            size == NamedSize.Micro ? 10 : size == NamedSize.Small ? 14 : size == NamedSize.Large ? 22 : 17;
        public void StartTimer(TimeSpan interval, Func<bool> callback) =>
            Task.Delay(interval).ContinueWith(_ => BeginInvokeOnMainThread(() => { if (callback()) StartTimer(interval, callback); }));
        /// <summary>
        /// This and the next four members throw, where the Android platform computes hashes,
        /// resolves colours, fetches streams and measures native views. Any Forms code that reaches
        /// them fails here.
        /// </summary>
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public Color GetNamedColor(string name) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void QuitApplication() => Close();
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        // Application.Properties, kept in the data folder.
        private string PropertiesFile => Path.Combine(_dataFolder, "properties.json");

        /// <summary>
        /// Properties are kept as JSON, so a value comes back as the type Json.NET picks on
        /// reading, not always the type stored. For example, a stored int comes back as a long.
        /// </summary>
        public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(
            File.Exists(PropertiesFile) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(PropertiesFile)) : new Dictionary<string, object>());

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            File.WriteAllText(PropertiesFile, JsonConvert.SerializeObject(properties));
            return Task.CompletedTask;
        }

        // The phone's services the app fetches from DependencyService.
        public string PackageName => "com.talnodex.eta";
        public int VersionCode => 1;
        public IFolder RootFolder { get; }
        public DateTime GetLastModified(string path) => File.GetLastWriteTime(path);
        public void OpenFile(string path, bool isDefaultViewer) => Print("the phone opens the file " + path);
        public void SendFile(string path, bool isDefaultViewer) => Print("the phone shares the file " + path);
        public void Show() => Print("an interstitial ad shows");
        public void Show(ToastNotificationType type, string title, string text, float seconds) => Print("toast: " + text);

        public void Close() => Closed.Set();

        /// <summary>A ticker for a phone with animations switched off: each ends at once.</summary>
        private class StillTicker : Ticker
        {
            public override bool SystemEnabled => false;

            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }
        }
    }
}
