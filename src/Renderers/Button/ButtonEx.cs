/*
 * Declares a Button subtype that adds nothing beyond the base constructor.
 */
namespace Talnodex.Eta.Renderers.Button
{
    public class ButtonEx : Xamarin.Forms.Button
    {
        public ButtonEx() : base()
        {
        }
    }
}
