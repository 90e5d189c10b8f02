using System;
using System.Net;
using System.Threading.Tasks;

namespace Talnodex.Eta.Interfaces
{
    /// <summary>
    /// Uploads and downloads files, raising its events on the caller's context.
    /// </summary>
    public interface IWebClientEx
    {
        event EventHandler<ProgressChangedEventArgs> UploadProgressChanged;

        /// <summary>
        /// UserState is the name the server gave the file, or an empty string on failure.
        /// </summary>
        event EventHandler<ProgressCompletedEventArgs> UploadFileCompleted;

        event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;

        event EventHandler<DownloadProgressCompletedEventArgs> DownloadFileCompleted;

        Task UploadFile(Models.FileInfo[] files, string url);

        Task DownloadFile(string url);
    }
}
