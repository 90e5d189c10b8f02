using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Talnodex.Eta.Interfaces;
using Talnodex.Eta.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(WebClientEx))]
namespace Talnodex.Eta.Services
{
    /// <summary>
    /// Uploads and downloads files over HTTP. Awaits keep the caller's context, so the events are
    /// raised where UploadFile and DownloadFile were called.
    /// </summary>
    public class WebClientEx : IWebClientEx
    {
        private const int ChunkSize = 16 * 1024;

        private readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromHours(1) };

        public event EventHandler<ProgressChangedEventArgs> UploadProgressChanged;
        public event EventHandler<ProgressCompletedEventArgs> UploadFileCompleted;
        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;
        public event EventHandler<DownloadProgressCompletedEventArgs> DownloadFileCompleted;

        public async Task UploadFile(Models.FileInfo[] files, string url)
        {
            foreach (var file in files)
            {
                var completed = new ProgressCompletedEventArgs { UserState = string.Empty };
                try
                {
                    var progress = new Progress<ProgressChangedEventArgs>(args => UploadProgressChanged?.Invoke(this, args));
                    file.Stream.Position = 0;
                    var content = new MultipartFormDataContent
                    {
                        { new ProgressContent(file.Stream, progress), "file", file.FileName }
                    };
                    var response = await _client.PostAsync(url, content);
                    var body = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                        completed.UserState = JsonConvert.DeserializeObject<string>(body) ?? string.Empty;
                    else
                        completed.Error = new HttpRequestException(response.StatusCode.ToString());
                }
                catch (Exception ex)
                {
                    completed.Error = ex;
                }
                UploadFileCompleted?.Invoke(this, completed);
            }
        }

        public async Task DownloadFile(string url)
        {
            var data = new MemoryStream();
            try
            {
                using (var response = await _client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();
                    var total = response.Content.Headers.ContentLength ?? 0;
                    var stream = await response.Content.ReadAsStreamAsync();
                    var buffer = new byte[ChunkSize];
                    int read;
                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        data.Write(buffer, 0, read);
                        var chunk = new byte[read];
                        Array.Copy(buffer, chunk, read);
                        DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEventArgs
                        {
                            DataArray = chunk,
                            TotalLength = total,
                            Percentage = total > 0 ? data.Length * 100.0 / total : 0
                        });
                    }
                }
            }
            catch (Exception)
            {
                data.SetLength(0);
            }
            DownloadFileCompleted?.Invoke(this, new DownloadProgressCompletedEventArgs { DataArray = data.ToArray() });
        }

        /// <summary>
        /// Sends a stream in chunks, reporting the percentage sent.
        /// </summary>
        private class ProgressContent : HttpContent
        {
            private readonly Stream _stream;
            private readonly IProgress<ProgressChangedEventArgs> _progress;

            public ProgressContent(Stream stream, IProgress<ProgressChangedEventArgs> progress)
            {
                _stream = stream;
                _progress = progress;
            }

            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                var buffer = new byte[ChunkSize];
                long sent = 0;
                int read;
                while ((read = await _stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await stream.WriteAsync(buffer, 0, read);
                    sent += read;
                    var percentage = (int)(sent * 100 / Math.Max(_stream.Length, 1));
                    _progress.Report(new ProgressChangedEventArgs(0, sent, 0, _stream.Length, percentage, null));
                }
            }

            protected override bool TryComputeLength(out long length)
            {
                length = _stream.Length;
                return true;
            }
        }
    }
}
