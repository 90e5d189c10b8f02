/*
 * Wraps a remote PDF web service: each public method puts its arguments, escaped, into the query
 * string of a fixed endpoint URL and sends a GET through one shared HttpClient. GetApiResult
 * parses the JSON reply into the requested type. Any failure, whether a non-success status, a
 * network error, a timeout or bad JSON, yields the type's default instead of an exception. Callers
 * therefore get null for string and CompressResult replies and 0 for CanProcess, and cannot tell a
 * failure from an empty answer.
 */
using Talnodex.Eta.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Talnodex.Eta.Services
{
    public class MicroService : IMicroService
    {
        /// <summary>
        /// One client per service instance, reused for every request so connections can be pooled.
        /// </summary>
        private readonly HttpClient _client;

        public MicroService()
        {
            // Requests may run for up to an hour; past that, the timeout exception is swallowed in
            // GetApiResult and the call returns default.
            _client = new HttpClient { Timeout = TimeSpan.FromHours(1) };
        }
        public async Task<string> ConvertFile(string fileName, string outputType)
        {
            var uri = new Uri($"https://www.pdfservice.example/Micro/ConvertFile?fileName={Escape(fileName)}&outputType={Escape(outputType)}");
            // ConfigureAwait(false) keeps the continuation off the caller's synchronization
            // context; nothing after the await touches UI state.
            return await GetApiResult<string>(uri).ConfigureAwait(false);
        }

        public async Task<string> CompressFile(string fileName)
        {
            var uri = new Uri($"https://www.pdfservice.example/Micro/CompressPdf?fileName={Escape(fileName)}");
            return await GetApiResult<string>(uri).ConfigureAwait(false);
        }

        public async Task<CompressResult> CompressFileWithResult(string fileName)
        {
            var uri = new Uri($"https://www.pdfservice.example/Micro/CompressPdfWithResult?fileName={Escape(fileName)}");
            return await GetApiResult<CompressResult>(uri).ConfigureAwait(false);
        }

        public async Task<string> FlattenFile(string fileName)
        {
            var uri = new Uri($"https://www.pdfservice.example/Micro/FlattenPdf?fileName={Escape(fileName)}");
            return await GetApiResult<string>(uri).ConfigureAwait(false);
        }

        public async Task<string> MergeFile(List<string> lsFiles)
        {
            // The list is joined with semicolons and then escaped as one value, so ["a.pdf",
            // "b.pdf"] is sent as files=a.pdf%3Bb.pdf. A null list throws ArgumentNullException
            // from string.Join before any request is made.
            var uri = new Uri($"https://www.pdfservice.example/Micro/MergePdf?files={Escape(string.Join(";", lsFiles))}");
            return await GetApiResult<string>(uri).ConfigureAwait(false);
        }

        public async Task<string> FetchPages(string fileName, string pages)
        {
            var uri = new Uri($"https://www.pdfservice.example/Micro/FetchPages?fileName={Escape(fileName)}&pages={Escape(pages)}");
            return await GetApiResult<string>(uri).ConfigureAwait(false);
        }

        public async Task<string> DeletePages(string fileName, string pages)
        {
            var uri = new Uri($"https://www.pdfservice.example/Micro/DeletePages?fileName={Escape(fileName)}&pages={Escape(pages)}");
            return await GetApiResult<string>(uri).ConfigureAwait(false);
        }

        public async Task<string> RotatePages(string fileName, string pages, string degress)
        {
            var uri = new Uri($"https://www.pdfservice.example/Micro/RotatePages?fileName={Escape(fileName)}&pages={Escape(pages)}&degress={Escape(degress)}");
            return await GetApiResult<string>(uri).ConfigureAwait(false);
        }

        public async Task<string> ReorderPages(string fileName, string pages)
        {
            var uri = new Uri($"https://www.pdfservice.example/Micro/ReorderPages?fileName={Escape(fileName)}&pages={Escape(pages)}");
            return await GetApiResult<string>(uri).ConfigureAwait(false);
        }

        public async Task<string> ExtractText(string fileName)
        {
            var uri = new Uri($"https://www.pdfservice.example/Micro/ExtractText?fileName={Escape(fileName)}");
            return await GetApiResult<string>(uri).ConfigureAwait(false);
        }

        public async Task<string> ExtractImage(string fileName)
        {
            var uri = new Uri($"https://www.pdfservice.example/Micro/ExtractImage?fileName={Escape(fileName)}");
            return await GetApiResult<string>(uri).ConfigureAwait(false);
        }

        public async Task<string> EncryptPdf(string fileName, string userPassword, string ownerPassword)
        {
            var uri = new Uri($"https://www.pdfservice.example/Micro/EncryptPdf?fileName={Escape(fileName)}&userPassword={Escape(userPassword)}&ownerPassword={Escape(ownerPassword)}");
            return await GetApiResult<string>(uri).ConfigureAwait(false);
        }

        public async Task<string> DecryptPdf(string fileName, string userPassword, string ownerPassword)
        {
            var uri = new Uri($"https://www.pdfservice.example/Micro/DecryptPdf?fileName={Escape(fileName)}&userPassword={Escape(userPassword)}&ownerPassword={Escape(ownerPassword)}");
            return await GetApiResult<string>(uri).ConfigureAwait(false);
        }

        public async Task<string> InsertPurchase(string platform = "",
            string deviceId = "",
            string model = "",
            string version = "",
            string appName = "",
            string appVersion = "",
            string item = "",
            bool status = false)
        {
            // String arguments default to empty and are escaped; status is inserted unescaped as
            // its bool text, True or False.
            var uri = new Uri($"https://www.pdfservice.example/Micro/InsertPurchase?platform={Escape(platform)}&" +
                $"deviceId={Escape(deviceId)}&" +
                $"model={Escape(model)}&" +
                $"version={Escape(version)}&" +
                $"appName={Escape(appName)}&" +
                $"appVersion={Escape(appVersion)}&" +
                $"item={Escape(item)}&" +
                $"status={status}");
            return await GetApiResult<string>(uri).ConfigureAwait(false);
        }

        public async Task<string> GetLastUsed(string deviceId = "",
            string model = "",
            string version = "",
            string appName = "")
        {
            var uri = new Uri($"https://www.pdfservice.example/Micro/GetLastUsed?deviceId={Escape(deviceId)}&" +
                $"model={Escape(model)}&" +
                $"version={Escape(version)}&" +
                $"appName={Escape(appName)}");
            return await GetApiResult<string>(uri).ConfigureAwait(false);
        }

        public async Task<string> MarkLastUsed(string deviceId = "",
            string model = "",
            string version = "",
            string appName = "")
        {
            var uri = new Uri($"https://www.pdfservice.example/Micro/MarkLastUsed?deviceId={Escape(deviceId)}&" +
                $"model={Escape(model)}&" +
                $"version={Escape(version)}&" +
                $"appName={Escape(appName)}");

            return await GetApiResult<string>(uri).ConfigureAwait(false);
        }

        public async Task<long> CanProcess(string deviceId = "",
            string model = "",
            string version = "",
            string appName = "")
        {
            var uri = new Uri($"https://www.pdfservice.example/Micro/CanProcess?deviceId={Escape(deviceId)}&" +
                $"model={Escape(model)}&" +
                $"version={Escape(version)}&" +
                $"appName={Escape(appName)}");
            // Deserialized as a long, so a reply body such as 3 gives 3, and any failure gives 0.
            return await GetApiResult<long>(uri).ConfigureAwait(false);
        }

        /// <summary>
        /// Maps null to empty, so a missing argument is sent as an empty parameter such as pages=.
        /// Reserved characters are percent-encoded, so "a b&amp;c" becomes a%20b%26c.
        /// </summary>
        private static string Escape(string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }

        private async Task<T> GetApiResult<T>(Uri uri)
        {
            // Stays default(T) unless a success response parses, and that default is what every
            // failure path returns.
            var result = default(T);
            try
            {
                // The using declaration disposes the response, and its content, when control
                // leaves the try block.
                using var response = await _client.GetAsync(uri).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // For T of string the body must itself be a JSON string literal, such as
                    // "out.pdf" in quotes; bare text fails to parse and ends in the catch, giving
                    // null.
                    result = JsonConvert.DeserializeObject<T>(content);
                }
            }
            catch (Exception)
            {
            }
            // Every exception from sending, reading or parsing is discarded above, so this returns
            // either the parsed value or default(T).
            return result;
        }
    }
    /// <summary>
    /// Reply shape for CompressPdfWithResult; Newtonsoft matches the JSON property names to File
    /// and Size, ignoring case by default.
    /// </summary>
    public class CompressResult
    {
        public string File { get; set; }
        public long Size { get; set; }
    }
}
