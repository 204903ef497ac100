// Stands in for Unity's WWW and WWWForm: real HTTP through HttpClient (url-encoded or multipart posts) and file reads, run as a Task.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        internal readonly List<Tuple<string, byte[], string, string>> files = new List<Tuple<string, byte[], string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            files.Add(Tuple.Create(fieldName, contents, fileName, mimeType));
        }

        internal HttpContent Content()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields);
            var multi = new MultipartFormDataContent();
            foreach (var f in fields) multi.Add(new StringContent(f.Value, Encoding.UTF8), f.Key);
            foreach (var f in files)
            {
                var bytes = new ByteArrayContent(f.Item2);
                bytes.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.Item4 ?? "application/octet-stream");
                multi.Add(bytes, f.Item1, f.Item3);
            }
            return multi;
        }
    }

    public sealed class WWW : IDisposable
    {
        /// <summary>
        /// In this stub every request fails after 30 seconds, with the timeout's message as error.
        /// Unity's WWW has no timeout.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static readonly List<Task> running = new List<Task>();

        readonly Task task;
        byte[] result = new byte[0];
        string failure;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            task = Task.Run(async () =>
            {
                try
                {
                    await Fetch(url, form);
                }
                catch (Exception e)
                {
                    failure = e.InnerException != null ? e.InnerException.Message : e.Message;
                }
            });
            running.Add(task);
        }

        internal static int inFlight
        {
            get
            {
                running.RemoveAll(t => t.IsCompleted);
                return running.Count;
            }
        }

        // The player waits at each frame start, so a request started in one frame is done by the next, however slow the network.
        internal static void WaitAll()
        {
            Task.WaitAll(running.ToArray());
            running.Clear();
        }

        async Task Fetch(string url, WWWForm form)
        {
            if (url.StartsWith("file://") || !url.Contains("://"))
            {
                string path = url.StartsWith("file://") ? Uri.UnescapeDataString(url.Substring(7)) : url;
                if (!File.Exists(path))
                {
                    failure = "Couldn't open file " + path;
                    return;
                }
                result = await File.ReadAllBytesAsync(path);
                return;
            }
            HttpResponseMessage response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, form.Content());
            using (response)
            {
                result = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
        }

        public bool isDone { get { return task.IsCompleted; } }

        // Like Unity, null while running or when the request succeeded.
        public string error { get { return isDone ? failure : null; } }

        public byte[] bytes { get { return isDone ? result : new byte[0]; } }

        public string text
        {
            get
            {
                if (!isDone) return "";
                string s = Encoding.UTF8.GetString(result);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        // Like Unity, every read makes a new texture.
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                t.LoadImage(bytes);
                return t;
            }
        }

        /// <summary>
        /// Does nothing in this stub, so a request in flight keeps running and WaitAll still waits
        /// for it. Unity's Dispose aborts the request and frees it.
        /// </summary>
        public void Dispose() { }
    }
}
