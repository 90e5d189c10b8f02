// Stand-in for the PCLStorage plug-in (not served here): files and folders on the disk through
// System.IO, with only the members the app uses.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum FileAccess { ReadAndWrite }

    public enum ExistenceCheckResult { NotFound, FileExists }

    public enum CreationCollisionOption { GenerateUniqueName }

    public interface IFile
    {
        string Name { get; }
        string Path { get; }
        Task<Stream> OpenAsync(FileAccess fileAccess);
        Task MoveAsync(string newPath);
        Task DeleteAsync();
    }

    public interface IFolder
    {
        Task<ExistenceCheckResult> CheckExistsAsync(string name);
        Task<IFile> GetFileAsync(string name);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
        Task<IList<IFile>> GetFilesAsync();
    }

    public class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        public Task<IFile> GetFileFromPathAsync(string path)
        {
            return Task.FromResult<IFile>(File.Exists(path) ? new FileSystemFile(path) : null);
        }
    }

    public class FileSystemFile : IFile
    {
        public FileSystemFile(string path)
        {
            Path = path;
        }

        public string Name => System.IO.Path.GetFileName(Path);

        public string Path { get; private set; }

        public Task<Stream> OpenAsync(FileAccess fileAccess)
        {
            // The file always opens for reading and writing, whatever access is asked, and it must
            // already exist.
            return Task.FromResult<Stream>(File.Open(Path, FileMode.Open, System.IO.FileAccess.ReadWrite));
        }

        public Task MoveAsync(string newPath)
        {
            File.Move(Path, newPath);
            Path = newPath;
            return Task.CompletedTask;
        }

        public Task DeleteAsync()
        {
            File.Delete(Path);
            return Task.CompletedTask;
        }
    }

    public class FileSystemFolder : IFolder
    {
        public FileSystemFolder(string path)
        {
            Path = path;
            Directory.CreateDirectory(path);
        }

        public string Path { get; }

        public Task<ExistenceCheckResult> CheckExistsAsync(string name)
        {
            return Task.FromResult(File.Exists(System.IO.Path.Combine(Path, name)) ? ExistenceCheckResult.FileExists : ExistenceCheckResult.NotFound);
        }

        public Task<IFile> GetFileAsync(string name)
        {
            var path = System.IO.Path.Combine(Path, name);
            if (!File.Exists(path))
                throw new FileNotFoundException("No such file", path);
            return Task.FromResult<IFile>(new FileSystemFile(path));
        }

        /// <summary>
        /// The option is ignored, and a clash always gets a numbered name: if "a.txt" exists, the
        /// file is "a (2).txt", then "a (3).txt". The new file is written empty at once.
        /// </summary>
        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            var path = System.IO.Path.Combine(Path, desiredName);
            var stem = System.IO.Path.GetFileNameWithoutExtension(desiredName);
            var extension = System.IO.Path.GetExtension(desiredName);
            for (var i = 2; File.Exists(path); i++)
                path = System.IO.Path.Combine(Path, $"{stem} ({i}){extension}");
            File.WriteAllBytes(path, new byte[0]);
            return Task.FromResult<IFile>(new FileSystemFile(path));
        }

        public Task<IList<IFile>> GetFilesAsync()
        {
            return Task.FromResult<IList<IFile>>(Directory.GetFiles(Path).Select(p => (IFile)new FileSystemFile(p)).ToList());
        }
    }
}
