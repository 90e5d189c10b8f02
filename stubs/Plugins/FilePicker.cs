// Stand-in for the Plugin.FilePicker plug-in (not served here): the phone's file picker. The phone
// stand-in answers AskPath; the picked file is read from the disk.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public string FileName { get; set; }

        public string FilePath { get; set; }

        public byte[] DataArray { get; set; }

        public Stream GetStream()
        {
            return new MemoryStream(DataArray);
        }
    }
}

namespace Plugin.FilePicker
{
    public class CrossFilePicker
    {
        public static CrossFilePicker Current { get; } = new CrossFilePicker();

        /// <summary>Asks the person for a file's path; null or empty when the pick is cancelled.</summary>
        public Func<string[], Task<string>> AskPath { get; set; }

        public async Task<FileData> PickFile(string[] allowedTypes = null)
        {
            var path = AskPath == null ? null : await AskPath(allowedTypes);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            return new FileData { FileName = Path.GetFileName(path), FilePath = path, DataArray = File.ReadAllBytes(path) };
        }
    }
}
