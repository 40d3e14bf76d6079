// Stand-in for the push service that PushNotifyController subscribes the device token with (the service
// can't be had): a plain HTTP listener on 127.0.0.1 that accepts the subscribe POST and keeps the form
// fields it received; the start points the push-server setting at Url.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Web;

public class PushServiceStandIn
{
    readonly HttpListener listener = new HttpListener();
    readonly List<NameValueCollection> subscriptions = new List<NameValueCollection>();

    /// <summary>The server's address, for PushNotifyController.url_.</summary>
    public string Url { get; private set; }

    /// <summary>Listens on a free port of 127.0.0.1.</summary>
    public static PushServiceStandIn Start()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        PushServiceStandIn server = new PushServiceStandIn();
        server.Url = "http://127.0.0.1:" + port;
        server.listener.Prefixes.Add(server.Url + "/");
        server.listener.Start();
        Task.Run(server.Serve);
        return server;
    }

    /// <summary>The subscribe requests' fields (token, platform, api_key), in order of arrival.</summary>
    public NameValueCollection[] Subscriptions
    {
        get
        {
            lock (subscriptions)
                return subscriptions.ToArray();
        }
    }

    public void Stop()
    {
        listener.Close();
    }

    async Task Serve()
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
            HttpListenerRequest request = context.Request;
            bool subscribe = request.HttpMethod == "POST" && request.Url.AbsolutePath == "/v1.1/push" && request.QueryString["action"] == "subscribe";
            if (subscribe)
            {
                using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding))
                {
                    NameValueCollection fields = HttpUtility.ParseQueryString(reader.ReadToEnd());
                    lock (subscriptions)
                        subscriptions.Add(fields);
                }
            }
            context.Response.StatusCode = subscribe ? 200 : 404;
            context.Response.Close();
        }
    }
}
