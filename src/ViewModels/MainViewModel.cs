/*
 * Holds the file list shown on the main screen. LoadItemsCommand reads the saved JSON list from
 * Settings.Items into Items, and IsEmpty combines that list with the IsProcessing flag.
 */
using Talnodex.Eta;
using MvvmHelpers;
using Talnodex.Eta.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Talnodex.Eta.Helpers;

namespace Talnodex.Eta.ViewModels
{
    public class MainViewModel : MicroServiceViewModel
    {
        private bool _isProcessing;
        public ObservableRangeCollection<FileItem> Items { get; } = new ObservableRangeCollection<FileItem>();

        public Command LoadItemsCommand { get; set; }

        public FileItem CurrentItem { get; set; }

        public bool IsProcessing
        {
            get => _isProcessing;
            set
            {
                _isProcessing = value;
                // IsEmpty depends on this flag, so its change is announced here.
                OnPropertyChanged("IsEmpty");
            }
        }

        public bool IsEmpty
        {
            get => (!IsProcessing && Items.Count == 0);
        }

        public MainViewModel()
        {
            // The command reports that it cannot run while IsBusy is true.
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand(), () => { return !IsBusy; });
        }

        public void SetCurrentItem(FileItem fileItem)
        {
            CurrentItem = fileItem;
            OnPropertyChanged("CurrentItem");
        }

        async Task ExecuteLoadItemsCommand()
        {
            IsBusy = true;

            // Parsing runs on the thread pool; the await resumes on the caller's context before
            // Items is touched.
            var values = await Task.Run(() => JsonConvert.DeserializeObject<List<FileItem>>(Settings.Items));

            Items.ReplaceRange(values);

            // Replacing the items does not notify IsEmpty on its own.
            OnPropertyChanged("IsEmpty");

            IsBusy = false;
        }
    }
}
