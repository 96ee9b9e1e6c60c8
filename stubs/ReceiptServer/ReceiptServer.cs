// Stand-in for the game maker's receipt validation server (billing): a plain stand-in, an HTTP server on 127.0.0.1.
// It answers "true" where the payload's purchase token was issued by the store stand-in for that product, else "false".
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using UnityEngine.Purchasing;

public class ReceiptServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();

    // Where the game posts its receipts: a setting that points at this server.
    public string Url { get; }

    // The form of the last receipt posted here.
    public NameValueCollection LastForm { get; private set; }

    public ReceiptServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Url = "http://127.0.0.1:" + port + "/v3/receipt/validation";
        Task.Run(Serve);
    }

    private async Task Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return; // stopped
            }
            string body;
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                body = reader.ReadToEnd();
            }
            NameValueCollection form = HttpUtility.ParseQueryString(body);
            LastForm = form;
            byte[] answer = Encoding.UTF8.GetBytes(IsValid(form["payload"]) ? "true" : "false");
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }
    }

    // The payload: {"packageName":…,"productId":…,"token":…}.
    private static bool IsValid(string payload)
    {
        try
        {
            using (JsonDocument document = JsonDocument.Parse(payload))
            {
                JsonElement root = document.RootElement;
                return StoreStandIn.IsIssued(root.GetProperty("productId").GetString(), root.GetProperty("token").GetString());
            }
        }
        catch (Exception)
        {
            return false;
        }
    }

    public void Dispose()
    {
        listener.Close();
    }
}
