/*
 * Runs a loopback HTTP server for the tests. The constructor finds a free port, starts an
 * HttpListener there and serves requests on a background task until Dispose closes the listener.
 * Each request body is read in full into Bodies before the fixed answer is written back as JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Fenvato.Smartpoint.Plugins.Tests.Part014
{
    /// <summary>A web service on this machine (127.0.0.1) that gives every request the same answer and keeps the request bodies.</summary>
    internal sealed class LocalAnswer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public LocalAnswer(string answer)
        {
            // Binding to port 0 lets the operating system choose a free port, which is read back
            // and released so that HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        // GetContext throws once Dispose has closed the listener, and returning
                        // here ends the serving task.
                        return;
                    }
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        Bodies.Add(reader.ReadToEnd());
                    }
                    // The same answer text is sent for every request, whatever its path or body.
                    byte[] bytes = Encoding.UTF8.GetBytes(answer);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        public string Url { get; }

        public List<string> Bodies { get; } = new List<string>();

        public void Dispose() => listener.Close();
    }
}
