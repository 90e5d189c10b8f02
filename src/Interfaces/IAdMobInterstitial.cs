namespace Talnodex.Eta.Interfaces
{
    /// <summary>
    /// The full screen ad shown after a conversion.
    /// </summary>
    public interface IAdMobInterstitial
    {
        void Show();
    }
}
