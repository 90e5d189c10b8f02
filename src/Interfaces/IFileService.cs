using System;
using PCLStorage;

namespace Talnodex.Eta.Interfaces
{
    /// <summary>
    /// The phone's storage for converted files, and its apps that open or share them.
    /// </summary>
    public interface IFileService
    {
        /// <summary>
        /// The folder that holds the converted files.
        /// </summary>
        IFolder RootFolder { get; }

        DateTime GetLastModified(string path);

        void OpenFile(string path, bool isDefaultViewer);

        void SendFile(string path, bool isDefaultViewer);
    }
}
