using Xamarin.Forms;

namespace Talnodex.Eta.Renderers.View
{
    /// <summary>
    /// The IconView is a view that contains an object which renders glyph-based icon fonts.
    /// </summary>
    public class IconView : Xamarin.Forms.View
    {
        /// <summary>
        /// This string should be a name of an icon.
        /// </summary>
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create("Source", typeof(string), typeof(IconView), default(string));

        /// <summary>
        /// Define a color resource that denotes the color of this icon.
        /// </summary>
        public static readonly BindableProperty ForegroundProperty =
            BindableProperty.Create("Foreground", typeof(Color), typeof(IconView), default(Color));

        /// <summary>
        /// This property lets you associate a string with the icon for your own use.
        /// </summary>
        public static readonly BindableProperty TagProperty =
            BindableProperty.Create("Tag", typeof(string), typeof(IconView), default(string));

        /// <summary>
        /// Define a color resource that denotes the color of this icon.
        /// </summary>
        public Color Foreground
        {
            get => (Color)GetValue(ForegroundProperty);
            // SetValue raises a property change notification only when the value differs, which
            // platform drawing code can watch to redraw the icon.
            set => SetValue(ForegroundProperty, value);
        }

        /// <summary>
        /// This string should be a name of an icon.
        /// </summary>
        public string Source
        {
            // Unset, this returns null, the default registered for SourceProperty. The name string
            // passed to Create must stay equal to this property's name, or bindings and change
            // notifications by name will not match.
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// This property lets you associate a string with the icon for your own use.
        /// </summary>
        public string Tag
        {
            get => (string)GetValue(TagProperty);
            // Tag is stored like the others, so it can be bound from page layouts.
            set => SetValue(TagProperty, value);
        }
    }
}
