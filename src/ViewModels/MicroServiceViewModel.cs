using Talnodex.Eta.Helpers;
using Talnodex.Eta.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talnodex.Eta.ViewModels
{
    public class MicroServiceViewModel : BaseNavigationViewModel
    {
        /// <summary>
        /// Convert file to different format
        /// </summary>
        /// <param name="fileName">file path</param>
        /// <param name="outputType">what type to convert to 'jpg', 'doc', 'docx', 'ppt', 'xls', 'txt'</param>
        /// <returns></returns>
        public async Task<string> ConvertFile(string fileName, string outputType)
        {
            return await _microService.ConvertFile(fileName, outputType);
        }

        /// <summary>
        /// Compress PDF into smaller size
        /// </summary>
        /// <param name="fileName">PDF path</param>
        /// <returns></returns>
        public async Task<string> CompressFile(string fileName)
        {
            return await _microService.CompressFile(fileName);
        }

        public async Task<CompressResult> CompressFileWithResult(string fileName)
        {
            return await _microService.CompressFileWithResult(fileName);
        }

        /// <summary>
        /// Flatten PDF file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public async Task<string> FlattenFile(string fileName)
        {
            return await _microService.FlattenFile(fileName);
        }

        /// <summary>
        /// Merge different documents into PDF
        /// </summary>
        /// <param name="lsFiles"></param>
        /// <returns></returns>
        public async Task<string> MergeFile(List<string> lsFiles)
        {
            return await _microService.MergeFile(lsFiles);
        }

        /// <summary>
        /// Split PDF into few pages
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="pages"></param>
        /// <returns></returns>
        public async Task<string> FetchPages(string fileName, string pages)
        {
            return await _microService.FetchPages(fileName, pages);
        }

        /// <summary>
        /// Delete pages from PDF file. Example: 1 | -1 | 1-3 | -4-6 | 1,3,4
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="pages"></param>
        /// <returns></returns>
        public async Task<string> DeletePages(string fileName, string pages)
        {
            return await _microService.DeletePages(fileName, pages);
        }

        /// <summary>
        /// Rotate pages of PDF
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="pages"></param>
        /// <returns></returns>
        public async Task<string> RotatePages(string fileName, string pages, string degress)
        {
            return await _microService.RotatePages(fileName, pages, degress);
        }

        /// <summary>
        /// Reorder pages of PDF
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="pages"></param>
        /// <returns></returns>
        public async Task<string> ReorderPages(string fileName, string pages)
        {
            return await _microService.ReorderPages(fileName, pages);
        }
        /// <summary>
        /// Extract text from PDF file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public async Task<string> ExtractText(string fileName)
        {
            return await _microService.ExtractText(fileName);
        }
        /// <summary>
        /// Convert each page of with to image(JPG)
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public async Task<string> ExtractImage(string fileName)
        {
            return await _microService.ExtractImage(fileName);
        }

        /// <summary>
        /// Encrypt PDF file
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="userPassword"></param>
        /// <param name="ownerPassword"></param>
        /// <returns></returns>
        public async Task<string> EncryptPdf(string fileName, string userPassword, string ownerPassword)
        {
            return await _microService.EncryptPdf(fileName, userPassword, ownerPassword);
        }
        /// <summary>
        /// Decrypt previously encrypted PDF file
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="userPassword"></param>
        /// <param name="ownerPassword"></param>
        /// <returns></returns>
        public async Task<string> DecryptPdf(string fileName, string userPassword, string ownerPassword)
        {
            return await _microService.DecryptPdf(fileName, userPassword, ownerPassword);
        }

        /// <summary>
        /// Insert a record of a user purchage
        /// </summary>
        /// <returns></returns>
        public async Task<string> InsertPurchase(string platform = "",
            string deviceId = "",
            string model = "",
            string version = "",
            string appName = "",
            string appVersion = "",
            string item = "",
            bool status = false)
        {
            return await _microService.InsertPurchase(platform, deviceId, model, version, appName, appVersion, item, status);
        }

        /// <summary>
        /// Get datetime of last successful process for a device/model/version
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetLastUsed(string deviceId = "",
            string model = "",
            string version = "",
            string appName = "")
        {
            return await _microService.GetLastUsed(deviceId, model, version, appName);
        }

        /// <summary>
        /// Mark a record with with today datetime for a device/model/version
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="model"></param>
        /// <param name="version"></param>
        /// <param name="appName"></param>
        /// <returns></returns>
        public async Task<string> MarkLastUsed(string deviceId = "",
            string model = "",
            string version = "",
            string appName = "")
        {
            return await _microService.MarkLastUsed(deviceId, model, version, appName);
        }

        /// <summary>
        /// Determine amount of days since last usage for a device/model/version
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="model"></param>
        /// <param name="version"></param>
        /// <param name="appName"></param>
        /// <returns></returns>
        public async Task<long> CanProcess(string deviceId = "",
            string model = "",
            string version = "",
            string appName = "")
        {
            return await _microService.CanProcess(deviceId, model, version, appName);
        }
    }
}
