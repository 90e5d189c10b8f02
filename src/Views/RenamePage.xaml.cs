/*
 * Runs a popup that renames a file item's output file on disk. The page prefills the current name,
 * and OK moves the file within its directory, keeping the old extension. It then rewrites the
 * matching entry in the JSON list held in Settings.Items and runs the bound view model's
 * LoadItemsCommand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Talnodex.Eta.Helpers;
using Talnodex.Eta.Interfaces;
using Talnodex.Eta.Models;
using Talnodex.Eta.ViewModels;
using Newtonsoft.Json;
using PCLStorage;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace Talnodex.Eta.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RenamePage
    {
        private readonly FileItem _fileItem;

        public RenamePage(FileItem fileItem)
        {
            InitializeComponent();
            _fileItem = fileItem;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Only the base name is shown, and OK reuses the extension from FilePath, so the user
            // cannot change the extension.
            txtRename.Text = Path.GetFileNameWithoutExtension(_fileItem.Output.FileName);
            txtRename.Focus();
        }

        private async void Cancel_OnClicked(object sender, EventArgs e)
        {
            await PopupNavigation.PopAsync();
        }

        private async void OK_OnClicked(object sender, EventArgs e)
        {
            // Empty text does nothing and leaves the popup open.
            if (txtRename.Text.Length > 0)
            {
                var ext = Path.GetExtension(_fileItem.Output.FilePath);
                var directoryName = Path.GetDirectoryName(_fileItem.Output.FilePath);
                var newFilePath = Path.Combine(directoryName, txtRename.Text + ext);

                // A non-null result means something already exists at the target path. Keeping the
                // same name lands here too, because the new path equals the current one.
                var file = await FileSystem.Current.GetFileFromPathAsync(newFilePath);
                if (file != null)
                {
                    "Filename already exists.".ToToast(ToastNotificationType.Info);
                    return;
                }

                var currentFile = await FileSystem.Current.GetFileFromPathAsync(_fileItem.Output.FilePath);
                if (currentFile == null)
                {
                    "File not found".ToToast(ToastNotificationType.Info);
                    return;
                }

                await currentFile.MoveAsync(newFilePath);

                var items = JsonConvert.DeserializeObject<List<FileItem>>(Settings.Items);
                // The match is by Id because the deserialized list holds new instances, not
                // _fileItem itself.
                var currentItem = items.FirstOrDefault(p => p.Id == _fileItem.Id);
                if (currentItem != null)
                {
                    currentItem.Output.FilePath = newFilePath;
                    currentItem.Output.FileName = Path.GetFileName(newFilePath);

                    // If no entry matches, the file has still been moved, but the stored list
                    // keeps the old path.
                    Settings.Items = JsonConvert.SerializeObject(items);

                    (BindingContext as MainViewModel)?.LoadItemsCommand.Execute(null);
                }

                await PopupNavigation.PopAsync();
            }
        }
    }
}
