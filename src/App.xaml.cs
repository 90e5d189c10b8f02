using Talnodex.Eta.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace Talnodex.Eta
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            MainPage = new NavigationPage(new StartPage())
            {
                BarBackgroundColor = ColorEx.Primary,
                BarTextColor = Color.White
            };
        }
    }
}
