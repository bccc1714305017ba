using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Outbound_Link_Checker.Tests
{
    /// <summary>
    /// Serves pages on 127.0.0.1 at a free port: the page function gives the HTML for a request,
    /// or null for a 404.
    /// </summary>
    public sealed class TestSite : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        /// <summary>
        /// Field initialisers run before the constructor body, so Domain already holds the port
        /// when the prefix is added.
        /// </summary>
        public readonly string Domain = "127.0.0.1:" + FreePort();

        public TestSite(Func<HttpListenerRequest, string> page)
        {
            listener.Prefixes.Add("http://" + Domain + "/");
            listener.Start();
            // Requests are served one at a time on a background task; once Dispose closes the
            // listener, the pending GetContextAsync throws and the loop ends.
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    string html = page(context.Request);
                    // A null page becomes a 404 with a short text body.
                    byte[] body = Encoding.UTF8.GetBytes(html ?? "Not found");
                    context.Response.StatusCode = html == null ? 404 : 200;
                    context.Response.ContentType = "text/html; charset=utf-8";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
        }

        // A port nothing listens on once this returns.
        public static int FreePort()
        {
            // Port 0 lets the OS pick an unused port, which tests also use as a dead address.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
