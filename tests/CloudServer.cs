/*
 * Serves the same UTF-8 JSON body over HTTP on the loopback address to every connection, whatever
 * path or method is asked for. The constructor binds to port 0 so the OS picks a free port. It
 * then exposes the address as Url and starts the accept loop on the thread pool. Connections are
 * handled one after another. Dispose stops the listener, which makes the pending accept throw and
 * the loop return. UnreachableUrl gives an address with no listener, and WaitUntil lets tests poll
 * for asynchronous view-model state.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SessionBrowser.Tests
{
    /// <summary>Serves a cloud list (JSON) over HTTP on 127.0.0.1 to every request.</summary>
    internal sealed class CloudServer : IDisposable
    {
        /// <summary>
        /// Port 0 asks the OS for any free port, so parallel tests do not collide.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        public CloudServer(string json)
        {
            _listener.Start();
            // The chosen port is only known once Start has run.
            Url = "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port;
            // The body is encoded once and the loop is not awaited; it runs until Dispose.
            Task.Run(() => Serve(Encoding.UTF8.GetBytes(json)));
        }

        public string Url { get; }

        /// <summary>An address on 127.0.0.1 where nothing listens.</summary>
        public static string UnreachableUrl()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Binding and then stopping yields a port that was free a moment ago and now has no
            // listener, so requests to it fail.
            listener.Stop();
            return "http://127.0.0.1:" + port;
        }

        public static void WaitUntil(Func<bool> condition)
        {
            // Polls every 10 ms for up to 10 seconds. It throws TimeoutException when the
            // condition never holds, so a stuck test fails.
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException();
                }
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private async Task Serve(byte[] body)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    // After Dispose stops the listener, the accept throws and the loop ends here.
                    return;
                }
                using (client)
                using (var stream = client.GetStream())
                {
                    var buffer = new byte[4096];
                    var request = new StringBuilder();
                    // Reads until the blank line that ends the headers, or until the client
                    // closes. The request itself is never inspected.
                    while (!request.ToString().Contains("\r\n\r\n"))
                    {
                        int read = await stream.ReadAsync(buffer, 0, buffer.Length);
                        if (read == 0)
                        {
                            break;
                        }
                        request.Append(Encoding.ASCII.GetString(buffer, 0, read));
                    }
                    // Content-Length counts the encoded bytes. Connection: close, together with
                    // disposing the client, ends each exchange after one response.
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    await stream.WriteAsync(head, 0, head.Length);
                    await stream.WriteAsync(body, 0, body.Length);
                }
            }
        }
    }
}
