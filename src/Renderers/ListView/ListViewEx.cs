/*
 * Extends ListView with two bindable scroll-bar switches, both on by default, and a long-click
 * event that outside code raises through OnLongClicked, passing the clicked item along.
 */
using Xamarin.Forms;

namespace Talnodex.Eta.Renderers.ListView
{
    public class ListViewEx : Xamarin.Forms.ListView
    {
        public event ListViewLongClicked ItemLongClicked;

        /// <summary>
        /// Two-way binding by default, so a change made on the control side also flows back to a
        /// bound source.
        /// </summary>
        public static readonly BindableProperty VerticalScrollBarEnabledProperty = BindableProperty.Create(nameof(VerticalScrollBarEnabled), typeof(bool), typeof(ListViewEx), true, BindingMode.TwoWay);

        public bool VerticalScrollBarEnabled
        {
            get { return (bool)GetValue(VerticalScrollBarEnabledProperty); }
            set { SetValue(VerticalScrollBarEnabledProperty, value); }
        }

        public static readonly BindableProperty HorizontalScrollBarEnabledProperty = BindableProperty.Create(nameof(HorizontalScrollBarEnabled), typeof(bool), typeof(ListViewEx), true, BindingMode.TwoWay);

        public bool HorizontalScrollBarEnabled
        {
            get { return (bool)GetValue(HorizontalScrollBarEnabledProperty); }
            set { SetValue(HorizontalScrollBarEnabledProperty, value); }
        }

        /// <summary>
        /// RecycleElement reuses cells while scrolling, so each cell must draw its content from its
        /// binding context.
        /// </summary>
        public ListViewEx() : base(ListViewCachingStrategy.RecycleElement)
        {
        }
        public void OnLongClicked(object item)
        {
            // Does nothing when no handler is attached.
            ItemLongClicked?.Invoke(this, item);
        }
    }
}
