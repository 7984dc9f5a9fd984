// Engine stand-in: UnityEngine.WWW, a real HTTP request (HttpClient) or file read, waited on by coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        // One client for every request. Cookies are not kept: the game sets its own headers.
        static readonly HttpClient client = new HttpClient(new HttpClientHandler
        {
            UseCookies = false,
            UseProxy = false,
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
        })
        { Timeout = Timeout.InfiniteTimeSpan };

        readonly string _url;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        volatile float downloadProgress;
        byte[] data = new byte[0];
        string _error;
        Dictionary<string, string> headers = new Dictionary<string, string>();
        AssetBundle bundle;
        bool bundleMade;
        bool disposed;

        public WWW(string url) : this(url, null, (Dictionary<string, string>)null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData) : this(url, postData, (Dictionary<string, string>)null) { }

        public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, ToDictionary(headers)) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _url = url;
            string path = LocalPath(url);
            if (path != null)
            {
                ReadFile(path);
                return;
            }
            if (!Uri.TryCreate(url, UriKind.Absolute, out var address))
            {
                _error = "Invalid URL: " + url;
                done = true;
                return;
            }
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, address);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
            }
            bool hasContentType = false;
            if (headers != null)
            {
                foreach (var pair in headers)
                {
                    if (string.Equals(pair.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        hasContentType = true;
                    }
                    if (!request.Headers.TryAddWithoutValidation(pair.Key, pair.Value) && request.Content != null)
                    {
                        request.Content.Headers.Remove(pair.Key);
                        request.Content.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
                    }
                }
            }
            if (request.Content != null && !hasContentType)
            {
                // A post without a content type goes out as a form, as Unity sends it.
                request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            Task.Run(() => Send(request));
        }

        WWW(string url, AssetBundle cachedBundle)
        {
            _url = url;
            bundle = cachedBundle;
            bundleMade = true;
            downloadProgress = 1f;
            done = true;
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return LoadFromCacheOrDownload(url, version, 0u);
        }

        // A web address is downloaded (nothing is cached, the crc is not checked): the answer is a zip of the
        // bundle's folder of files. A local folder is the bundle; any other url an empty bundle.
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
        {
            if (url != null && url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                return new WWW(url);
            }
            string path = LocalPath(url);
            string folder = path != null && Directory.Exists(path) ? path : null;
            return new WWW(url, new AssetBundle(BundleName(url), folder));
        }

        public static string EscapeURL(string s)
        {
            if (s == null)
            {
                return null;
            }
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*')
                {
                    sb.Append(c);
                }
                else if (c == ' ')
                {
                    sb.Append('+');
                }
                else
                {
                    sb.Append('%').Append(b.ToString("x2"));
                }
            }
            return sb.ToString();
        }

        public override bool keepWaiting => !done;

        public bool isDone => done;

        public float progress => done ? 1f : downloadProgress;

        public string url => _url;

        public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;

        public string error => done ? _error : null;

        public byte[] bytes => done ? data : new byte[0];

        public string text
        {
            get
            {
                if (!done)
                {
                    return "";
                }
                // The text is always decoded as UTF-8, with a leading byte-order mark dropped,
                // whatever charset the response's Content-Type names. Unity's WWW takes the
                // encoding from that charset and falls back to UTF-8 only when none is given.
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }

        public Dictionary<string, string> responseHeaders => done ? headers : new Dictionary<string, string>();

        // A new texture on each call, as Unity makes one.
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                LoadImageIntoTexture(tex);
                return tex;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (tex != null && done && data.Length > 0)
            {
                tex.LoadImage(data);
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (!done)
                {
                    return null;
                }
                if (!bundleMade)
                {
                    bundleMade = true;
                    if (_error == null)
                    {
                        string path = LocalPath(_url);
                        // The downloaded bytes are unpacked as a zip of the bundle's files, where
                        // Unity parses them as a bundle file. A file url naming a folder makes
                        // that folder the bundle. An empty body gives an empty bundle, and an
                        // error gives null.
                        bundle = new AssetBundle(BundleName(_url), path != null && Directory.Exists(path) ? path : data.Length > 0 ? Unzip() : null);
                    }
                }
                return bundle;
            }
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            if (!done)
            {
                cancel.Cancel();
            }
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (request)
                using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    var got = new Dictionary<string, string>();
                    got["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    AddHeaders(got, response.Headers);
                    AddHeaders(got, response.Content.Headers);
                    long? length = response.Content.Headers.ContentLength;
                    var body = new MemoryStream();
                    using (var stream = await response.Content.ReadAsStreamAsync(cancel.Token))
                    {
                        var buffer = new byte[16384];
                        int n;
                        while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
                        {
                            body.Write(buffer, 0, n);
                            if (length > 0)
                            {
                                downloadProgress = Math.Min(1f, (float)body.Length / length.Value);
                            }
                        }
                    }
                    data = body.ToArray();
                    headers = got;
                    if ((int)response.StatusCode >= 400)
                    {
                        // The text after the code is the reason phrase the server sent, so its
                        // wording depends on the server. Unity builds this text from its own table
                        // of status descriptions.
                        _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                _error = e is OperationCanceledException && cancel.IsCancellationRequested ? "aborted" : Message(e);
            }
            done = true;
        }

        void ReadFile(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    data = File.ReadAllBytes(path);
                }
            }
            catch (Exception e)
            {
                _error = e.Message;
            }
            downloadProgress = 1f;
            done = true;
        }

        // A downloaded bundle is a zip of its files, opened as a folder under the cache.
        string Unzip()
        {
            string folder = Path.Combine(Application.temporaryCachePath, "WWW", BundleName(_url));
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            ZipFile.ExtractToDirectory(new MemoryStream(data), folder);
            return folder;
        }

        static string Message(Exception e)
        {
            // HttpClient wraps the socket error: the innermost message is the one that says what failed.
            string message = e.Message;
            for (var inner = e.InnerException; inner != null; inner = inner.InnerException)
            {
                message = inner.Message;
            }
            return message;
        }

        static void AddHeaders(Dictionary<string, string> into, System.Net.Http.Headers.HttpHeaders from)
        {
            foreach (var header in from)
            {
                into[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
            }
        }

        static Dictionary<string, string> ToDictionary(Hashtable table)
        {
            if (table == null)
            {
                return null;
            }
            var result = new Dictionary<string, string>();
            foreach (DictionaryEntry entry in table)
            {
                result[Convert.ToString(entry.Key)] = Convert.ToString(entry.Value);
            }
            return result;
        }

        // The file path a url names (file:// or a plain rooted path), or null for a network url.
        static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                return Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.LocalPath : url.Substring(5);
            }
            return url.Contains("://") || !Path.IsPathRooted(url) ? null : url;
        }

        static string BundleName(string url)
        {
            string name = url ?? "";
            int query = name.IndexOfAny(new[] { '?', '#' });
            if (query >= 0)
            {
                name = name.Substring(0, query);
            }
            return Path.GetFileNameWithoutExtension(name.TrimEnd('/'));
        }
    }
}
