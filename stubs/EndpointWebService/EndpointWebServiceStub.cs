// Stand-in for the endpoint web service, not the real service: serves each endpoint's site config
// and scoped customer id from a data folder, on a loopback port.
//   GET /endpoints/{id}/siteconfig        -> {data folder}/{id}/siteconfig
//   GET /endpoints/{id}/scopedcustomerid  -> {data folder}/{id}/scopedcustomerid
// Anything else, or a missing file, answers 404.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs.EndpointWebService
{
    public class EndpointWebServiceStub : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _dataFolder;

        public EndpointWebServiceStub(int port, string dataFolder)
        {
            _dataFolder = dataFolder;
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            Task.Run(() => Serve());
        }

        /// <summary>
        /// EndpointWebService.exe PORT DATAFOLDER: serves until the process is ended.
        /// </summary>
        public static void Main(string[] args)
        {
            using (new EndpointWebServiceStub(int.Parse(args[0]), args[1]))
            {
                Console.WriteLine("Serving " + args[1] + " at http://127.0.0.1:" + args[0] + "/");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                var segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                var file = segments.Length == 3 && segments[0] == "endpoints" && (segments[2] == "siteconfig" || segments[2] == "scopedcustomerid")
                    ? Path.Combine(_dataFolder, Uri.UnescapeDataString(segments[1]), segments[2])
                    : null;
                using (var response = context.Response)
                {
                    if (file == null || !File.Exists(file))
                    {
                        response.StatusCode = 404;
                        continue;
                    }
                    var body = Encoding.UTF8.GetBytes(File.ReadAllText(file));
                    response.ContentType = "text/plain; charset=utf-8";
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
        }
    }
}
