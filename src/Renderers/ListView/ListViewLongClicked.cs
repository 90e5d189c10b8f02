namespace Talnodex.Eta.Renderers.ListView
{
    public delegate void ListViewLongClicked(object sender, object item);
}
