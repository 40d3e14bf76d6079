// Stand-in for the push service that PushNotifyController subscribes the device token with (the service
// can't be had): a plain HTTP listener on 127.0.0.1 that accepts the subscribe POST; the start points the
// push-server setting at Url.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

public class PushServiceStandIn
{
    readonly HttpListener listener = new HttpListener();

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

    async Task Serve()
    {
        while (true)
        {
            HttpListenerContext context = await listener.GetContextAsync();
            HttpListenerRequest request = context.Request;
            bool subscribe = request.HttpMethod == "POST" && request.Url.AbsolutePath == "/v1.1/push" && request.QueryString["action"] == "subscribe";
            context.Response.StatusCode = subscribe ? 200 : 404;
            context.Response.Close();
        }
    }
}
