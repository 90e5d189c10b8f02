/*
 * Shows a popup with a file item's name, path, last-modified time and size, filled once in the
 * constructor, and closes it when OK is clicked.
 */
using Talnodex.Eta.Interfaces;
using Talnodex.Eta.Models;
using MvvmHelpers;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talnodex.Eta.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailsPage : PopupPage
    {
        private readonly FileItem _fileItem;

        public DetailsPage(FileItem fileItem)
        {
            // Must run first, since it creates the labels assigned below.
            InitializeComponent();
            _fileItem = fileItem;
            
            lblName.Text = fileItem.Output.FileName;
            lblPath.Text = fileItem.Output.FilePath;
            // Formats as year, abbreviated month name, day and 24-hour time.
            lblModified.Text = DependencyService.Get<IFileService>().GetLastModified(fileItem.Output.FilePath).ToString("yyyy-MMM-dd HH:mm:ss");
            lblSize.Text = fileItem.Output.DisplayFileSize;
        }

        async void OK_OnClicked(object sender, System.EventArgs e)
        {
            // Pops the topmost popup with animation.
            await PopupNavigation.PopAsync(true);
        }
    }
}
