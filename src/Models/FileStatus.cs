namespace Talnodex.Eta.Models
{
    public enum FileStatus
    {
        Init,
        Uploading,
        UploadCompleted,
        UploadFailed,
        Converting,
        ConvertCompleted,
        ConvertFailed,
        Downloading,
        DownloadFailed,
        Done
    }
}
