// Stand-in for Unity's assets and downloads: Resources, TextAsset, AssetBundle and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes;

        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // The host's part: an asset (a prefab, kept out of the scene until instantiated) under a path.
        public static void Register(string path, Object asset)
        {
            assets[path] = asset;
            (asset as GameObject)?.Leave();
        }

        // A registered asset, else the file under the Resources folder beside the program whose path,
        // less its extension, is path.
        public static Object Load(string path)
        {
            if (assets.TryGetValue(path, out Object asset))
            {
                return asset;
            }
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path), folder = Path.GetDirectoryName(full);
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder).FirstOrDefault(f => Path.ChangeExtension(f, null) == full) : null;
            // Any file found comes back as a new TextAsset of its raw bytes, unlike Unity, which
            // returns the asset as the type it was imported as.
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }
    }

    // A bundle of one asset: a TextAsset of its bytes.
    public class AssetBundle : Object
    {
        public Object mainAsset;

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            // Any bytes make a bundle here, unlike Unity, which returns null when the data is not
            // a valid asset bundle.
            return new AssetBundle { mainAsset = new TextAsset(binary) };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            // With true, Unity destroys the objects loaded from the bundle; here only the
            // TextAsset's bytes are emptied.
            if (unloadAllLoadedObjects && mainAsset is TextAsset t)
            {
                t.bytes = new byte[0];
            }
            mainAsset = null;
        }
    }

    // A GET in the background (file:// reads the file); error is null when it worked, else what failed.
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        byte[] data;
        long got, total;
        volatile bool done;
        public string error;

        public WWW(string url) : this(url, null, null)
        {
        }

        /// <summary>
        /// postData is ignored and the request is always a GET, unlike Unity's WWW, which sends a
        /// POST when postData is given.
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file://"))
                    {
                        data = File.ReadAllBytes(new Uri(url).LocalPath);
                    }
                    else
                    {
                        var request = new HttpRequestMessage(HttpMethod.Get, url);
                        foreach (KeyValuePair<string, string> h in headers ?? new Dictionary<string, string>())
                        {
                            request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                        using HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                        if (!response.IsSuccessStatusCode)
                        {
                            error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                        total = response.Content.Headers.ContentLength ?? 0;
                        using Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token);
                        var buffer = new MemoryStream();
                        var chunk = new byte[65536];
                        for (int n; (n = await stream.ReadAsync(chunk, cancel.Token)) > 0; got += n)
                        {
                            buffer.Write(chunk, 0, n);
                        }
                        data = buffer.ToArray();
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                done = true;
            });
        }

        public bool isDone
        {
            get { return done; }
        }

        public byte[] bytes
        {
            get { return data ?? new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public int size
        {
            get { return bytes.Length; }
        }

        public float progress
        {
            get { return done ? 1 : total > 0 ? (float)got / total : 0; }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }
}
