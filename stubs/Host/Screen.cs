// Part of the stand-in for the phone: its screen, as text. Each thing that can be tapped gets a
// number; tapping fires it as the platform would.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Pages;
using Talnodex.Eta.Renderers.AdMob;
using Talnodex.Eta.Renderers.ProgressBar;
using Talnodex.Eta.Renderers.View;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

namespace Talnodex.Eta.Host
{
    public class Screen
    {
        private readonly List<Element> _tappable = new List<Element>();
        private StringBuilder _text;
        private bool _covered;

        public Element Find(int number) => number > 0 && number <= _tappable.Count ? _tappable[number - 1] : null;

        public static void Tap(Element element)
        {
            switch (element)
            {
                case ToolbarItem item:
                    ((IMenuItemController)item).Activate();
                    break;
                case Button button:
                    ((IButtonController)button).SendClicked();
                    break;
                case FloatingActionButtonView fab:
                    fab.OnClicked();
                    break;
                case ViewCell cell:
                    var list = (ListView)cell.Parent;
                    list.NotifyRowTapped(((ITemplatedItemsView<Cell>)list).TemplatedItems.GetGlobalIndexOfItem(cell.BindingContext), null);
                    break;
                case Xamarin.Forms.View view:
                    // Every tap recognizer on the view fires at once, whatever its
                    // NumberOfTapsRequired. The platform fires only recognizers whose tap count
                    // matches.
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                        tap.SendTapped(view);
                    break;
            }
        }

        public string Show(Page page, PopupPage popup)
        {
            _tappable.Clear();
            _text = new StringBuilder();
            _covered = popup != null;
            _text.AppendLine($"=== {page.Title} ===");
            _text.AppendLine("toolbar: " + string.Join("  ", page.ToolbarItems.Select(item => Number(item) + item.Text)));
            Walk(page, "");
            if (popup != null)
            {
                _covered = false;
                _text.AppendLine("--- popup ---");
                Walk(popup, "");
            }
            return _text.ToString();
        }

        private string Number(Element element)
        {
            // While a popup is open, nothing beneath it gets a number, so input can reach only the
            // popup's own items.
            if (_covered)
                return "";
            _tappable.Add(element);
            return $"[{_tappable.Count}] ";
        }

        private void Walk(Element element, string indent)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (element.Parent is RadSideDrawer drawer && element == drawer.DrawerContent)
                _text.AppendLine("--- drawer ---");
            var tappable = element is Button || element is Entry || element is FloatingActionButtonView
                || (element as Xamarin.Forms.View)?.GestureRecognizers.OfType<TapGestureRecognizer>().Any() == true;
            var text = Describe(element);
            if (text != null || tappable)
                _text.AppendLine(indent + (tappable ? Number(element) : "") + text);
            if (element is ListView list)
            {
                if (list.HeaderElement != null)
                    Walk(list.HeaderElement, indent);
                var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                for (var i = 0; i < rows.Count; i++)
                {
                    _text.AppendLine($"{indent}{Number(rows[i])}row {i + 1}:");
                    Walk(((ViewCell)rows[i]).View, indent + "    ");
                }
                return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, indent);
        }

        private static string Describe(Element element)
        {
            switch (element)
            {
                case Label label:
                    return label.FormattedText?.ToString() ?? label.Text;
                case Button button:
                    return string.IsNullOrEmpty(button.Text) ? $"({(button.ImageSource as FileImageSource)?.File})" : $"<{button.Text}>";
                case Entry entry:
                    return $"entry: {entry.Text}";
                case ProgressBarEx bar:
                    return bar.Indeterminate ? "progress: ..." : $"progress: {bar.Progress:P0}";
                case CachedImage image:
                    return $"image: {(image.Source as FileImageSource)?.File}";
                case IconView icon:
                    return $"icon: {icon.Source}";
                case FloatingActionButtonView fab:
                    return $"(+) {fab.ImageName}";
                case AdMobView ad:
                    return $"ad banner: {ad.AdUnitId}";
                default:
                    return null;
            }
        }
    }
}
