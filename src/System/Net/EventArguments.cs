using System;
using System.Net;

namespace System.Net
{
    /// <summary>
    /// Return a result that is the response to the WebClient request
    /// </summary>
    public class ProgressCompletedEventArgs : System.EventArgs
    {
        /// <summary>
        /// The binary data response to a WebClient request
        /// </summary>
        public byte[] Result { get; set; }
        public bool Cancelled { get; set; }
        /// <summary>
        /// Result, Cancelled and Error are set independently. Nothing in this class keeps them
        /// consistent.
        /// </summary>
        public Exception Error { get; set; }
        public object UserState { get; set; }
    }

    /// <summary>
    /// For OpenWriteAsync this is only used for the progress bar on the UI. The actual byte[] data from the service is in ProgressCompeteted EventHandler
    /// For the other http verb this includes a byte[] of the service response but generally that is too slow for UI updates
    /// </summary>
    public class ProgressChangedEventArgs : System.EventArgs
    {
        public long BytesReceived { get; set; }
        public long BytesSent { get; set; }
        public long TotalBytesToReceive { get; set; }
        public long TotalBytesToSend { get; set; }
        /// <summary>
        /// Stored exactly as passed. Nothing here computes it from the byte counts or limits it to
        /// 0..100.
        /// </summary>
        public int ProgressPercentage { get; set; }
        public object UserState { get; set; }

        /// <summary>
        /// Leaves every count at zero and UserState null, for callers that fill in properties by
        /// initializer.
        /// </summary>
        public ProgressChangedEventArgs() : base()
        {

        }

        /// <summary>
        /// All four counts are longs, so swapped positional arguments still compile. The order is
        /// received, sent, total to receive, then total to send.
        /// </summary>
        public ProgressChangedEventArgs(long bytesReceived, long bytesSent, long totalBytesToReceived, long totalBytesToSend, int progressPercentage, object userState) : base()
        {
            this.BytesReceived = bytesReceived;
            this.BytesSent = bytesSent;
            this.TotalBytesToReceive = totalBytesToReceived;
            this.TotalBytesToSend = totalBytesToSend;
            this.ProgressPercentage = progressPercentage;
            this.UserState = userState;
        }
    }

}


/// <summary>
/// The EventArgs for using Download method, progress the service data is recieved
/// </summary>
public class DownloadProgressChangedEventArgs : EventArgs
{
    /// <summary>
    /// This is a double, unlike the int ProgressPercentage of ProgressChangedEventArgs.
    /// </summary>
    public double Percentage { get; set; }
    /// <summary>
    /// This byte array will needs to be appended to the end of the previous data
    /// </summary>
    public byte[] DataArray { get; set; }
    /// <summary>
    /// This length is the total return service data that not include the header
    /// At all the progress change, this value is same.
    /// </summary>
    public long TotalLength { get; set; }
}
/// <summary>
/// The EventArgs for using Download method, completed the service data is recieved
/// </summary>
public class DownloadProgressCompletedEventArgs : EventArgs
{
    /// <summary>
    /// The accumulated array of all DownloadEventArgs.DataArray
    /// </summary>
    public byte[] DataArray { get; set; }
}
