// Stand-in for Telerik's RadSideDrawer (not served here): a plain layout holding the main content
// and, below it, the drawer content, which shows only while IsOpen.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public enum SideDrawerLocation { Bottom }

    public enum SideDrawerTransitionType { Push }

    public class RadSideDrawer : StackLayout
    {
        public static readonly BindableProperty MainContentProperty = BindableProperty.Create(nameof(MainContent), typeof(View), typeof(RadSideDrawer), null, propertyChanged: OnContentChanged);

        public static readonly BindableProperty DrawerContentProperty = BindableProperty.Create(nameof(DrawerContent), typeof(View), typeof(RadSideDrawer), null, propertyChanged: OnContentChanged);

        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(RadSideDrawer), false, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((RadSideDrawer)bindable).ShowDrawer());

        public View MainContent
        {
            get { return (View)GetValue(MainContentProperty); }
            set { SetValue(MainContentProperty, value); }
        }

        public View DrawerContent
        {
            get { return (View)GetValue(DrawerContentProperty); }
            set { SetValue(DrawerContentProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        /// <summary>
        /// Only stored and never read here, while in Telerik's drawer it sets the drawer's size;
        /// location and transition type are likewise ignored.
        /// </summary>
        public double DrawerLength { get; set; }

        public SideDrawerLocation DrawerLocation { get; set; }

        public SideDrawerTransitionType DrawerTransitionType { get; set; }

        private static void OnContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var drawer = (RadSideDrawer)bindable;
            drawer.Children.Clear();
            if (drawer.MainContent != null)
                drawer.Children.Add(drawer.MainContent);
            if (drawer.DrawerContent != null)
                drawer.Children.Add(drawer.DrawerContent);
            drawer.ShowDrawer();
        }

        private void ShowDrawer()
        {
            if (DrawerContent != null)
                DrawerContent.IsVisible = IsOpen;
        }
    }
}
