// Stand-in for Microsoft.AspNet.WebApi.SelfHost, which can't be had here: a small self-host
// written from what Program.cs calls, serving Web API over System.Net.HttpListener.
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace System.Web.Http.SelfHost
{
    /// <summary>
    /// Configuration of a self-hosted server listening on a base address.
    /// </summary>
    public class HttpSelfHostConfiguration : HttpConfiguration
    {
        /// <summary>
        /// Creates the configuration for the given base address, such as http://localhost:8080.
        /// </summary>
        /// <param name="baseAddress">Scheme, host and port the server listens on</param>
        public HttpSelfHostConfiguration(string baseAddress)
        {
            BaseAddress = new Uri(baseAddress);
        }

        /// <summary>
        /// The address the server listens on.
        /// </summary>
        public Uri BaseAddress { get; private set; }
    }

    /// <summary>
    /// Listens on the configuration's base address and sends each request through Web API.
    /// </summary>
    public class HttpSelfHostServer : HttpServer
    {
        private readonly HttpListener listener = new HttpListener();

        /// <summary>
        /// Creates a server for the given configuration; it listens once opened.
        /// </summary>
        /// <param name="configuration">The configuration with the base address and routes</param>
        public HttpSelfHostServer(HttpSelfHostConfiguration configuration)
            : base(configuration)
        {
            listener.Prefixes.Add(configuration.BaseAddress.GetLeftPart(UriPartial.Authority) + "/");
        }

        /// <summary>
        /// Starts listening; the returned task has completed once requests are accepted.
        /// </summary>
        public Task OpenAsync()
        {
            listener.Start();
            Task.Run(AcceptAsync);
            return Task.FromResult(0);
        }

        private async Task AcceptAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // The listener was stopped.
                    return;
                }
                _ = ServeAsync(context);
            }
        }

        private async Task ServeAsync(HttpListenerContext context)
        {
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), context.Request.Url)
                {
                    Content = new StreamContent(context.Request.InputStream)
                };
                foreach (string name in context.Request.Headers)
                {
                    var values = context.Request.Headers.GetValues(name);
                    if (!request.Headers.TryAddWithoutValidation(name, values))
                    {
                        request.Content.Headers.TryAddWithoutValidation(name, values);
                    }
                }

                using (var response = await SendAsync(request, CancellationToken.None))
                {
                    context.Response.StatusCode = (int)response.StatusCode;
                    foreach (var header in response.Headers)
                    {
                        context.Response.AddHeader(header.Key, string.Join(", ", header.Value));
                    }
                    if (response.Content != null)
                    {
                        var body = await response.Content.ReadAsByteArrayAsync();
                        foreach (var header in response.Content.Headers)
                        {
                            if (header.Key != "Content-Length")
                            {
                                context.Response.AddHeader(header.Key, string.Join(", ", header.Value));
                            }
                        }
                        context.Response.ContentLength64 = body.Length;
                        await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                    }
                }
            }
            finally
            {
                context.Response.Close();
            }
        }

        /// <summary>
        /// Stops listening, then releases the server.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                listener.Close();
            }
            base.Dispose(disposing);
        }
    }
}
