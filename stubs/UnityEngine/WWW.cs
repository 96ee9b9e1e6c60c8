// Stand-in for the Unity engine's WWW and WWWForm: a plain stand-in that posts the form over HTTP.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<string> fields = new List<string>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? string.Empty));
        }

        // The url-encoded form.
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); }
        }
    }

    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly Task<string> request;

        public WWW(string url, WWWForm form)
        {
            var content = new ByteArrayContent(form.data);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            request = Post(url, content);
        }

        private async Task<string> Post(string url, HttpContent content)
        {
            try
            {
                HttpResponseMessage response = await client.PostAsync(url, content, cancel.Token);
                // A non-success status or any exception gives "" in this stub; Unity's WWW also
                // has an error property that reports the failure, which this stub lacks.
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public bool isDone
        {
            get { return request.IsCompleted; }
        }

        // The answer's body; "" when the request failed.
        public string text
        {
            get { return request.IsCompleted ? request.Result : string.Empty; }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }
}
