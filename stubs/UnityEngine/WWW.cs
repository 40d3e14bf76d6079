// Stand-in for the Unity engine's WWW and WWWForm (the engine is not here): file:// and
// jar:file://<archive>!/<entry> URLs read from disk (the archive stands for the Data folder, so the
// entry is read below it), http(s) goes out through HttpClient (a form is POSTed URL-encoded); a WWW
// can be yielded until it is done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();

        readonly Task<byte[]> request;

        public WWW(string url) : this(url, null)
        {
        }

        /// <summary>With a form, the request is a POST of its fields.</summary>
        public WWW(string url, WWWForm form)
        {
            request = Fetch(url, form);
        }

        async Task<byte[]> Fetch(string url, WWWForm form)
        {
            try
            {
                if (url.StartsWith("jar:file://"))
                {
                    int bang = url.IndexOf("!/", StringComparison.Ordinal);
                    return File.ReadAllBytes(Path.Combine(url.Substring(11, bang - 11), url.Substring(bang + 2)));
                }
                if (url.StartsWith("file://"))
                    return File.ReadAllBytes(url.Substring(7));
                using (HttpResponseMessage response = form == null
                    ? await client.GetAsync(url)
                    : await client.PostAsync(url, new FormUrlEncodedContent(form.fields)))
                    return await response.Content.ReadAsByteArrayAsync();
            }
            catch (Exception)
            {
                return new byte[0];
            }
        }

        public bool isDone { get { return request.IsCompleted; } }

        public byte[] bytes { get { return isDone ? request.Result : new byte[0]; } }

        public override bool keepWaiting { get { return !isDone; } }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }
}
