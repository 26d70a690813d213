// The host's hybrid web services (the API that WebRequestWrapper asks) answered on this machine from a folder: a
// request for <path> gets the file <folder>/<path>, or 404 where there is none.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Fenvato.Smartpoint.HybridCommonModule.Implementations;

namespace PluginHost
{
    public static class ApiFolder
    {
        public static void Serve(string folder)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            WebRequestWrapper.ApiBaseAddress = new Uri(url);
            Task.Run(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    string file = Path.Combine(folder, context.Request.Url.AbsolutePath.TrimStart('/'));
                    if (File.Exists(file))
                    {
                        byte[] bytes = File.ReadAllBytes(file);
                        context.Response.ContentType = "application/json";
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                }
            });
        }
    }
}
