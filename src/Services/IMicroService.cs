using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talnodex.Eta.Services
{
    public interface IMicroService
    {
        Task<string> ConvertFile(string fileName, string outputType);
        Task<string> CompressFile(string fileName);
        Task<CompressResult> CompressFileWithResult(string fileName);
        Task<string> FlattenFile(string fileName);
        Task<string> MergeFile(List<string> lsFiles);
        Task<string> FetchPages(string fileName, string pages);
        Task<string> DeletePages(string fileName, string pages);
        Task<string> RotatePages(string fileName, string pages, string degress);
        Task<string> ReorderPages(string fileName, string pages);
        Task<string> ExtractText(string fileName);
        Task<string> ExtractImage(string fileName);
        Task<string> EncryptPdf(string fileName, string userPassword, string ownerPassword);
        Task<string> DecryptPdf(string fileName, string userPassword, string ownerPassword);
        Task<string> InsertPurchase(string platform = "", string deviceId = "", string model = "", string version = "", string appName = "", string appVersion = "", string item = "", bool status = false);
        Task<string> GetLastUsed(string deviceId = "", string model = "", string version = "", string appName = "");
        Task<string> MarkLastUsed(string deviceId = "", string model = "", string version = "", string appName = "");
        Task<long> CanProcess(string deviceId = "", string model = "", string version = "", string appName = "");
    }
}
