using System;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Talnodex.Eta.Models
{
    /// <summary>
    /// One conversion: the picked files, the converted file and how far it got.
    /// </summary>
    public class FileItem
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();

        public FileInfo[] Input { get; set; }

        public FileInfo Output { get; set; }

        public FileStatus FileStatus { get; set; }

        /// <summary>
        /// The converted file's name on the converter service.
        /// </summary>
        public string RawResult { get; set; }

        [JsonIgnore]
        public string DisplayIcon => Output?.Icon;

        [JsonIgnore]
        public string DisplayText => Output?.FileName;

        [JsonIgnore]
        public string DisplayDetail => FileStatus == FileStatus.Done ? Output?.DisplayFileSize : FileStatus.ToString();

        [JsonIgnore]
        public Color DisplayDetailColor => FileStatus == FileStatus.Done ? Color.Gray : Color.Red;

        [JsonIgnore]
        public Color DisplayOptionIconColor => FileStatus == FileStatus.Done ? ColorEx.Primary : Color.Gray;
    }
}
