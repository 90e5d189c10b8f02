/*
 * Shows the user's list of converted files and runs the PDF-to-spreadsheet job: pick a PDF, upload
 * it, have the server convert it, download the result and save it in the app's root folder. A tap
 * on the add button leads through StartProcess, PerformProcess and CreateNewItem, then UploadFile,
 * ProcessFile and DownloadFile, and each of these ends in ShowResult. These steps share the
 * CurrentFile field, ViewModel.IsProcessing and the progress card built in containerNewItem. The
 * file list is kept as JSON in Settings.Items and is reloaded through LoadItemsCommand after every
 * change. The side drawer acts on ViewModel.CurrentItem, which PopupInfo_OnTapped sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talnodex.Eta.Controls;
using Talnodex.Eta.Helpers;
using Talnodex.Eta.Interfaces;
using Talnodex.Eta.Models;
using Talnodex.Eta.Renderers.AdMob;
using Talnodex.Eta.Renderers.View;
using Talnodex.Eta.ViewModels;
using FFImageLoading.Forms;
using FormsToolkit;
using Newtonsoft.Json;
using PCLStorage;
using Plugin.Connectivity;
using Plugin.DeviceInfo;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Services;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talnodex.Eta.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartPage : ContentPage
    {
        /// <summary>
        /// The job in progress, replaced by each StartProcess call; the upload, convert and
        /// download steps all read and update its status and output info.
        /// </summary>
        protected FileItem CurrentFile;

        protected MainViewModel ViewModel { get; } = new MainViewModel();

        public StartPage()
        {
            InitializeComponent();

            BindingContext = ViewModel;
            
            fab.Clicked += AddButtonClicked;

            // Unsubscribing first leaves one handler for this message, so the title and toolbar
            // refresh when the pro version is bought.
            MessagingService.Current.Unsubscribe("ProVersionPurchased");
            MessagingService.Current.Subscribe("ProVersionPurchased", service => { UpdateUI(); });
        }

        /// <summary>
        /// async void: an exception thrown here cannot reach a caller, so the whole body is wrapped
        /// in a catch that ignores it.
        /// </summary>
        protected override async void OnAppearing() 
        {
            try
            {
                base.OnAppearing();

                // Runs on every appearance, before the one-time guard, so the pro title and
                // toolbar also update after returning from another page.
                UpdateUI();

                if (ViewModel.IsInitialized) return;

                // The flag is set before any await, so a second appearance while this setup is
                // still running returns at the guard above.
                ViewModel.IsInitialized = true;

                // Only a warning: setup goes on after the alert is dismissed.
                if (!CrossConnectivity.Current.IsConnected)
                    await DisplayAlert("No Internet Connection", "No Internet connection. Make sure Wi-Fi or cellular data is turned on, then try again", "OK");

                if (ViewModel.Items.Count <= 0)
                    ViewModel.LoadItemsCommand.Execute(null);

                // Purchase data is loaded before Settings.IsProVersion is read below, so the
                // banner is added only for users without the pro version.
                await IAP.IAPServices.EnsureDataLoaded();

                if (!Settings.IsProVersion)
                {
                    var adView = new AdMobView {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.End,
                        AdSize = AdSizeEx.SmartBanner,
                        AdUnitId = AdmobId.AdsSmallBanner
                    };

                    stackContent.Children.Add(adView); 
                }

                var device = DependencyService.Get<IDevice>();
                await ViewModel.GetLastUsed(CrossDeviceInfo.Current.Id, CrossDeviceInfo.Current.Model, CrossDeviceInfo.Current.Version, device.PackageName);
            }
            catch (Exception) 
            {
                // ignored
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Back first closes an open drawer and consumes the press.
            if (radSideDrawer != null && radSideDrawer.IsOpen == true)
            {
                radSideDrawer.IsOpen = false;
                return true;
            }

            // A count of one means this page is the root, so Back would leave the app; while a
            // conversion runs the user must confirm first.
            if (Navigation.NavigationStack.Count == 1 && ViewModel.IsProcessing)
            {
                // Returning true right away consumes the press; the app is closed later by the
                // callback, and only if the user chose "Yes".
                DisplayAlert("Quit", "Your conversion is in progress.\nAre you sure you want to quit the app?", "Yes", "No").ContinueWith(task => {
                                                                   if (task.Result)
                                                                       DependencyService.Get<IDevice>().Close();
                                                               });
                return true;
            }

            return base.OnBackButtonPressed();
        }

        protected void FileItems_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;

            var item = e.Item as FileItem;

            // If the tapped item is not a FileItem, a null path is passed on.
            DependencyService.Get<IFileService>().OpenFile(item?.Output.FilePath, true);
        }


        private void PopupInfo_OnTapped(object sender, EventArgs e)
        {
            // The icon's Tag holds the Id of its row, which is used to find the matching FileItem.
            var id = ((IconView)sender).Tag;
            var item  = ViewModel.Items.FirstOrDefault(p => p.Id == id);

            ViewModel.SetCurrentItem(item);

            if (radSideDrawer != null)
            {
                radSideDrawer.DrawerLength = 120;    
                radSideDrawer.IsOpen = true;
            }

            // Open, Share and Rename need a finished output file, so they show only for Done
            // items; Delete is offered in every state.
            var finished = ViewModel.CurrentItem.FileStatus == FileStatus.Done;

            optOpen.IsVisible = finished;
            optShare.IsVisible = finished;
            optRename.IsVisible = finished;
            optDelete.IsVisible = true;
        }

        private void OpenOption_OnClicked(object sender, EventArgs e)
        {
            radSideDrawer.IsOpen = false;
            DependencyService.Get<IFileService>().OpenFile(ViewModel.CurrentItem?.Output.FilePath, false);
        }

        private void ShareOption_OnClicked(object sender, EventArgs e)
        {
            radSideDrawer.IsOpen = false;
            DependencyService.Get<IFileService>().SendFile(ViewModel.CurrentItem?.Output.FilePath, false);
        }

        private async void DetailOption_OnClicked(object sender, EventArgs e)
        {
            radSideDrawer.IsOpen = false;
            // The popup gets the page's ViewModel as binding context, so changes it makes show in
            // this list.
            await PopupNavigation.PushAsync(new DetailsPage(ViewModel.CurrentItem) { BindingContext = ViewModel });
        }

        private async void RenameOption_OnClicked(object sender, EventArgs e)
        {
            radSideDrawer.IsOpen = false;
            await PopupNavigation.PushAsync(new RenamePage(ViewModel.CurrentItem) { BindingContext = ViewModel });
        }

        private async void DeleteOption_OnClicked(object sender, EventArgs e)
        {
            radSideDrawer.IsOpen = false;

            // The persisted list is edited directly: the entry whose Id matches is removed, then
            // the list is saved back as JSON.
            var lsItems = JsonConvert.DeserializeObject<List<FileItem>>(Settings.Items);

            // Scans from the end and stops at the first match, so at most one entry is removed
            // even if Ids repeat.
            for (int i = lsItems.Count - 1; i >=0; i--) 
            {
                if (lsItems[i].Id == ViewModel.CurrentItem.Id)
                {
                    lsItems.RemoveAt(i); 
                    break;
                }
            }

            Settings.Items = JsonConvert.SerializeObject(lsItems);

            var workingFolder = DependencyService.Get<IFileService>().RootFolder;

            // The output file is looked up by name in the root folder and deleted only if it
            // exists; a missing file is skipped with no error.
            if (await workingFolder.CheckExistsAsync(ViewModel.CurrentItem.Output.FileName) == ExistenceCheckResult.FileExists)
            {
                var oldFile = await workingFolder.GetFileAsync(ViewModel.CurrentItem.Output.FileName);
                await oldFile.DeleteAsync();
            }

            // The reload refreshes the list shown on screen from the updated Settings.Items.
            ViewModel.LoadItemsCommand.Execute(null);
        }

        private async void ClearMenuItem_OnClicked(object sender, EventArgs e)
        {
            try 
            {
                var isConfirmed = await DisplayAlert("Clear all", "Are you sure you want to delete all converted files?", "Yes", "No");
                if (!isConfirmed) return;

                // Every file in the root folder is deleted, including files that are not in the
                // list.
                var allFiles = await DependencyService.Get<IFileService>().RootFolder.GetFilesAsync();
                foreach (var file in allFiles) {
                    await file.DeleteAsync();
                }

                // The list is reset to an empty JSON array, not cleared, so later calls to
                // DeserializeObject still get a list.
                Settings.Items = JsonConvert.SerializeObject(new List<FileItem>());

                ViewModel.LoadItemsCommand.Execute(null);
            }
            catch (Exception) 
            {
                // ignored
            }
        }

        private async void PurchasePage_OnClicked(object sender, EventArgs e)
        {
            await PopupNavigation.PushAsync(new PopupPurchasePage(false, 0) { BindingContext = ViewModel });
        }

        private void RateUs_OnClicked(object sender, EventArgs e)
        {
            string uri = string.Empty;

            // On a platform other than Android or iOS, uri keeps its empty start value.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    uri = Constants.AppInfo.AndroidUrl;
                    break;
                case Device.iOS:
                    uri = Constants.AppInfo.iOSUrl;
                    break;
            }

            Device.OpenUri(new Uri(uri));
        }

        private void Privacy_OnClicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(Constants.AppInfo.PrivacyUrl));
        }

        private async void AddButtonClicked(object sender, EventArgs e)
        {
            // Users without the pro version must first pass the server-side check in
            // ViewModel.CanProcess.
            if (!Settings.IsProVersion)
            {
                // The add button is hidden during the check so it cannot be tapped again before
                // the check finishes.
                fab.IsVisible = false;

                var device = DependencyService.Get<IDevice>();
                var ad = await ViewModel.CanProcess(CrossDeviceInfo.Current.Id, CrossDeviceInfo.Current.Model, CrossDeviceInfo.Current.Version, device.PackageName);
                // A positive result opens the purchase popup with that value and stops; no
                // conversion is started, and the button is shown again.
                if (ad > 0)
                {
                    await PopupNavigation.PushAsync(new PopupPurchasePage(true, ad) { BindingContext = ViewModel });
                    fab.IsVisible = true;
                    return;
                }

                fab.IsVisible = true;
            }

            await StartProcess();
        }

        private async Task StartProcess()
        {
            // Storage access is requested before the picker opens; if it is denied, the process
            // stops after an alert.
            var permissionExternalWrite = await RequestPermission(Permission.Storage);
            if (!permissionExternalWrite)
            {
                await DisplayAlert("External Storage Denied", "Can not continue, try again.", "OK");
                return;
            }
            
            var allowedTypes = new[] { "application/pdf" };
            
            var pickedFile = await CrossFilePicker.Current.PickFile(allowedTypes);
            if (pickedFile == null)
                return;

            // The extension is checked here as well as by the picker's MIME filter; a file that is
            // not a PDF shows a toast and stops the process.
            if (!System.IO.Path.GetExtension(pickedFile.FileName).IsPdf())
            {
                Extenstions.ToToast("You must select a PDF file", ToastNotificationType.Info, null, 2.5f);
                return;
            }
            
            // Builds a job with one PDF input, whose size is the picked data's length and whose
            // stream is opened now, and an .xlsx output whose name and path are filled in after
            // the download.
            CurrentFile = new FileItem {
            Input = new[] {
                new Models.FileInfo {
                    FileName = pickedFile.FileName,
                    FilePath = pickedFile.FilePath,
                    FileSize = pickedFile.DataArray.Length,
                    Stream = pickedFile.GetStream(),
                    Extension = ".pdf",
                    Icon = FileExtensions.DefaultIcon(".pdf")
                }
            },
            Output = new Models.FileInfo {
                Extension = ".xlsx",
                Icon = FileExtensions.DefaultIcon(".xlsx")
            },
            FileStatus = FileStatus.Init
        };

            await PerformProcess();
        }

        private async Task PerformProcess()
        {
            var device = DependencyService.Get<IDevice>();
            // Marks the device as last used before each run, including a retry through Start Over.
            await ViewModel.MarkLastUsed(CrossDeviceInfo.Current.Id, CrossDeviceInfo.Current.Model, CrossDeviceInfo.Current.Version, device.PackageName);
            // Read by OnBackButtonPressed to ask for confirmation; it is set back to false only in
            // ShowResult's Done branch or by the Remove button.
            ViewModel.IsProcessing = true;

            // Each run, including a retry, builds a fresh card that replaces any earlier one.
            var element = CreateNewItem();
            var lsUploadedFiles = new List<string>();

            // The conversion delegate receives the server names of the uploaded files and converts
            // the first one to the output extension; a new list per run keeps names from a failed
            // run out.
            await UploadFile(element, 0, lsUploadedFiles, async lsFiles =>  await ViewModel.ConvertFile(lsFiles.FirstOrDefault(), CurrentFile.Output.Extension));
        }

        /// <summary>
        /// The card's children are used by position in later steps: 0 is the file name, 1 is the
        /// progress bar and 2 is the error panel. Reordering them breaks the casts in UploadFile,
        /// ProcessFile, DownloadFile and ShowResult.
        /// </summary>
        private StackLayout CreateNewItem()
        {
            var stackLayout = new StackLayout {
                Spacing = 30,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            stackLayout.Children.Add(new Label {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof (Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = CurrentFile.Input.FirstOrDefault()?.FileName
            });
            
            stackLayout.Children.Add(new ExtendedProgressBar {
                Title = "Uploading...",
                ThemeColor = ColorEx.Primary,
                MaxValue = CurrentFile.Input.Sum(p => p.FileSize),
                CurrentValue = 0,
                Indeterminate = false
            });

            // The error panel starts out visible; each processing step hides it again, and
            // ShowResult shows it when a step fails.
            var stackError = new StackLayout
            {
                Spacing = 30,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Must stay the error panel's first child: ShowResult casts Children[0] to CachedImage
            // to animate it.
            stackError.Children.Add(new CachedImage { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, DownsampleToViewSize = true, Source = "ic_error_outline",
                WidthRequest = 150,
                HeightRequest = 150,
                FadeAnimationEnabled = true});

            stackError.Children.Add(new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Something went wrong. Please try again"
            });

            var retryLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = 0,
                Padding = 0,
                Spacing = 0
            };

            var btnStart = new Renderers.Button.ButtonEx { Text = "Start Over", Style = Application.Current.Resources["ButtonSecondaryStyle"] as Style};
            // Start Over reruns the whole job with the same CurrentFile, building a new card.
            btnStart.Clicked += async (sender, args) => { await PerformProcess();};

            var btnRemove = new Renderers.Button.ButtonEx { Text = "Remove", Style = Application.Current.Resources["ButtonSecondaryStyle"] as Style };
            // Remove drops the card and ends the processing state, so Back no longer asks for
            // confirmation.
            btnRemove.Clicked += (sender, args) => { containerNewItem.Children.Clear(); ViewModel.IsProcessing = false; };
            
            retryLayout.Children.Add(btnStart);
            retryLayout.Children.Add(btnRemove);
            
            stackError.Children.Add(retryLayout);

            stackLayout.Children.Add(stackError);
            containerNewItem.Children.Clear();
            containerNewItem.Children.Add(stackLayout);

            return stackLayout;
        }
        
        /// <summary>
        /// Uploads the input at position index and, when that upload completes, either calls itself
        /// for the next index or, after the last input, moves on to ProcessFile. lsUploadedFiles
        /// collects the server file names in input order.
        /// </summary>
        private async Task UploadFile(StackLayout element, int index, List<string> lsUploadedFiles, Func<List<string>, Task<string>> fnFileProcess)
        {
            try
            {
                CurrentFile.FileStatus = FileStatus.Uploading;
                
                ((StackLayout)element.Children[2]).IsVisible = false;

                var progressBar = ((ExtendedProgressBar)
                            element.Children[1]);
                
                progressBar.Title = "Uploading ...";
                progressBar.Indeterminate = false;
                progressBar.CurrentValue = 0;

                // A new client instance per call keeps the handlers attached here from firing for
                // other uploads.
                var webClient = DependencyService.Get<IWebClientEx>(DependencyFetchTarget.NewInstance);

                webClient.UploadProgressChanged += (sender, args) => {
                    // Overall bytes are the finished earlier inputs plus the current input's
                    // share. Example: inputs of 1000 and 3000 bytes, index 1 at 50%: 3000*50/100 =
                    // 1500, plus 1000 = 2500 of a 4000 maximum.
                    var currentValue = Math.Min(args.ProgressPercentage, 100);

                    long totalBytesSent = CurrentFile.Input[index].FileSize * currentValue / 100;
                    for (var j = 0; j < index; j++)
                        totalBytesSent += CurrentFile.Input[j].FileSize;

                    progressBar.CurrentValue = totalBytesSent;
                };

                webClient.UploadFileCompleted += async (sender, args) => {
                    // Only the completion of the last input leads on to conversion.
                    if (index == CurrentFile.Input.Length - 1) {
                        progressBar.Title = "Upload completed";
                        progressBar.CurrentValue = progressBar.MaxValue;

                        // The completion's UserState carries the server-side file name; an empty
                        // string marks a failed upload.
                        var userState = args.UserState.ToString();

                        if (string.IsNullOrEmpty(userState))
                        {
                            CurrentFile.FileStatus = FileStatus.UploadFailed;
                            await ShowResult(element);
                        }
                        else
                        {
                            CurrentFile.FileStatus = FileStatus.UploadCompleted;

                            lsUploadedFiles.Add(userState);

                            await ProcessFile(element, lsUploadedFiles, fnFileProcess);
                        }
                    }
                    else
                    {
                        var userState = args.UserState.ToString();
                        if (string.IsNullOrEmpty(userState))
                        {
                            CurrentFile.FileStatus = FileStatus.UploadFailed;
                            await ShowResult(element);
                        }
                        else
                        {
                            lsUploadedFiles.Add(userState);
                        }

                        // Uploads the next input by calling the method again with the same card,
                        // list and delegate.
                        await UploadFile(element, index + 1, lsUploadedFiles, fnFileProcess);
                    }
                };

                var device = DependencyService.Get<IDevice>();

                // The query string sends device details, the app's package and version code, and
                // the pro flag with every upload.
                var fileUrl = $"https://www.converter.example/Micro/UploadFile?platform={CrossDeviceInfo.Current.Platform}&deviceId={CrossDeviceInfo.Current.Id}&model={CrossDeviceInfo.Current.Model}&version={CrossDeviceInfo.Current.Version}&appName={device.PackageName}&appVersion={device.VersionCode}&isPurchased={Settings.IsProVersion}";
                
                await webClient.UploadFile(new[] {CurrentFile.Input[index]}, fileUrl);
            }
            catch (Exception)
            {
                // Any exception while setting up or starting the upload marks the job as failed
                // and shows the error panel.
                CurrentFile.FileStatus = FileStatus.UploadFailed;
                await ShowResult(element);
            }
        }

        private async Task ProcessFile(StackLayout element, List<string> lsUploadedFiles, Func<List<string>, Task<string>> fnFileProcess)
        {
            try
            {
                CurrentFile.FileStatus = FileStatus.Converting;
                ((StackLayout) element.Children[2]).IsVisible = false;

                var progressBar = ((ExtendedProgressBar)element.Children[1]);

                progressBar.Title = "Processing ...";
                // Conversion reports no progress, so the bar switches to indeterminate mode until
                // the delegate returns.
                progressBar.Indeterminate = true;

                var convertedFileName = await fnFileProcess(lsUploadedFiles);
                // An empty or null name from the conversion counts as a failure; no download is
                // attempted.
                if (string.IsNullOrEmpty(convertedFileName))
                {
                    CurrentFile.FileStatus = FileStatus.ConvertFailed;
                    await ShowResult(element);
                    return;
                    }

                CurrentFile.FileStatus = FileStatus.ConvertCompleted;
                // The server-side name of the converted file is kept on the job before it is
                // downloaded.
                CurrentFile.RawResult = convertedFileName;
                await DownloadFile(element, convertedFileName);
            }
            catch (Exception)
            {
                CurrentFile.FileStatus = FileStatus.ConvertFailed;
                await ShowResult(element);
            }
        }

        private async Task DownloadFile(StackLayout element, string convertedFileName)
        {
            try
            {
              CurrentFile.FileStatus = FileStatus.Downloading;
                ((StackLayout) element.Children[2]).IsVisible = false;

                var progressBar = ((ExtendedProgressBar) element.Children[1]);

                progressBar.Title = "Downloading ...";
                progressBar.Indeterminate = false;
              progressBar.CurrentValue = 0;

                var webClient = DependencyService.Get<IWebClientEx>(DependencyFetchTarget.NewInstance);

                // The maximum is reset from each chunk's TotalLength, and CurrentValue grows by
                // that chunk's size.
                webClient.DownloadProgressChanged += (sender, args) => {
                    progressBar.MaxValue = args.TotalLength;
                    progressBar.CurrentValue += args.DataArray.Length;
                };

              webClient.DownloadFileCompleted += async (sender, args) => {
                  progressBar.Title = "Download completed";
                  // Forces the bar to full, even if the chunk totals did not reach the maximum.
                  progressBar.CurrentValue = progressBar.MaxValue;

                    // An empty download counts as a failure; nothing is written to disk.
                    if (args.DataArray.Length > 0)
                    {
                        var workingFolder = DependencyService.Get<IFileService>().RootFolder;

                        // The existing output file is written over only when the job already has
                        // an output name and path and that file still exists in the root folder.
                        var isOldFile = !string.IsNullOrEmpty(CurrentFile.Output.FileName) && !string.IsNullOrEmpty(CurrentFile.Output.FilePath);
                        if (isOldFile)
                            isOldFile = await workingFolder.CheckExistsAsync(CurrentFile.Output.FileName) == ExistenceCheckResult.FileExists;

                        if (isOldFile)
                        {
                            var stream = await (await workingFolder.GetFileAsync(CurrentFile.Output.FileName)).OpenAsync(FileAccess.ReadAndWrite);
                            stream.Write(args.DataArray, 0, args.DataArray.Length);
                            stream.Close(); stream.Dispose();

                            CurrentFile.FileStatus = FileStatus.Done;
                            CurrentFile.Output.FileSize = args.DataArray.Length;
                        }
                        else
                        {
                // A new output file takes the input's base name with the output extension, so
                // "report.pdf" becomes "report.xlsx"; GenerateUniqueName picks another name if
                // that one exists, and the name actually used is stored below.
                var fileName = System.IO.Path.GetFileNameWithoutExtension(CurrentFile.Input.First().FileName) + CurrentFile.Output.Extension;
                            var file = await workingFolder.CreateFileAsync(fileName, CreationCollisionOption.GenerateUniqueName);
                            var stream = await file.OpenAsync(FileAccess.ReadAndWrite);
                              stream.Write(args.DataArray, 0, args.DataArray.Length);
                              stream.Close(); stream.Dispose();
                          
                 CurrentFile.FileStatus = FileStatus.Done;
                            CurrentFile.Output.FileName = file.Name;
                            CurrentFile.Output.FilePath = file.Path;
                              // The extension is read back from the created file's path rather
                              // than kept from the original setting.
                              CurrentFile.Output.Extension = System.IO.Path.GetExtension(file.Path);
                            CurrentFile.Output.FileSize = args.DataArray.Length;    
                        }

                        await ShowResult(element);

                        // For users without the pro version, a full-screen ad is shown after the
                        // result has been saved and the list refreshed.
                        if (!Settings.IsProVersion)
                            DependencyService.Get<IAdMobInterstitial>().Show();
                    }
                    else
                    {
                        CurrentFile.FileStatus = FileStatus.DownloadFailed;
                        await ShowResult(element);
                    }
                };

                // The converted file name is escaped so that any character in it is safe to pass
                // as a query value.
                await webClient.DownloadFile($"https://www.converter.example/Micro/DownloadFile?fileName={Uri.EscapeDataString(convertedFileName)}");
            }
            catch (Exception)
            {
                CurrentFile.FileStatus = FileStatus.DownloadFailed;
                await ShowResult(element);
            }
        }

        private async Task ShowResult(StackLayout element)
        {
            // Any of the three failed statuses hides the progress bar and shows the error panel
            // with its retry buttons; IsProcessing stays true.
            if (CurrentFile.FileStatus == FileStatus.UploadFailed ||
CurrentFile.FileStatus == FileStatus.ConvertFailed ||
CurrentFile.FileStatus == FileStatus.DownloadFailed)
            {
((ExtendedProgressBar)element.Children[1]).IsVisible = false;

                var stackLayout = ((StackLayout)element.Children[2]);
                var img = ((CachedImage)stackLayout.Children[0]);
                stackLayout.IsVisible = true;
                // The awaited animation spins the error icon one full turn over three seconds.
                await img.RotateTo(360, 3000, Easing.BounceIn);

                // Lays stackContent out again at the page's full size so the card's new height
                // takes effect.
                stackContent.Layout(new Rectangle(0, 0, Width, Height));
            }
            else if (CurrentFile.FileStatus == FileStatus.Done)
            {
                var lsItems = JsonConvert.DeserializeObject<List<FileItem>>(Settings.Items);

                // The job is added at the top of the saved list only if its Id is not already
                // there, and the card is cleared only in that case.
                if (lsItems.All(p => p.Id != CurrentFile.Id))
                {
    lsItems.Insert(0, CurrentFile);

    Settings.Items = JsonConvert.SerializeObject(lsItems);
                        containerNewItem.Children.Clear();
}

// The reload and the reset of the processing flag happen on every Done result, whether or not the
// item was added.
ViewModel.LoadItemsCommand.Execute(null);
                ViewModel.IsProcessing = false;
}
}

private void UpdateUI()
{
if (Settings.IsProVersion)
{
Title = "PDF to Excel Converter (PRO)";

// The first toolbar item is removed only if it is the Purchase item, so repeated calls after a
// purchase remove nothing more.
if (((MenuItem)ToolbarItems[0]).Text == "Purchase")
ToolbarItems.RemoveAt(0);
}
}


/// <summary>
/// Returns true if the permission is already granted or the user grants it when asked; otherwise
/// returns false.
/// </summary>
private async Task<bool> RequestPermission(Permission permission) 
{
var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);

var needPermission = status != PermissionStatus.Granted;

if (needPermission) 
{
// An explanation alert is shown first when the platform says one should be shown, then the
// permission is requested.
var shouldShowRationale = await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage);
if (shouldShowRationale)
await DisplayAlert($"Need {permission} Permission", $"PDF to Word Converter need {permission} permission to continue", "OK");

var newStatus = await CrossPermissions.Current.RequestPermissionsAsync(new[] {permission});

// If the result has no entry for this permission, status keeps its earlier value, which is not
// Granted, so the method returns false.
if (newStatus.ContainsKey(permission))
status = newStatus[permission];
}


return status == PermissionStatus.Granted;
}
}
}
