namespace Talnodex.Eta.Interfaces
{
    /// <summary>
    /// The phone the app runs on.
    /// </summary>
    public interface IDevice
    {
        string PackageName { get; }

        int VersionCode { get; }

        void Close();
    }
}
