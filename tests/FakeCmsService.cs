/*
 * A test double of the content service on loopback: it issues the token "t1" for the client
 * "demo" with the secret "secret", answers the jobs requests that carry it, and records each
 * request as "METHOD raw-url authorization".
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Dalnonix.Cms.Tests
{
    /// <summary>
    /// Requests are served by a background loop that the constructor starts and that runs until
    /// Dispose closes the listener, so a test only needs a using block around the instance.
    /// </summary>
    internal sealed class FakeCmsService : IDisposable
    {
        private readonly HttpListener _listener = new();

        public FakeCmsService()
        {
            // Binding port 0 lets the system choose a free loopback port; the probe is stopped
            // again so that HttpListener can take that same port through its prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Address = new Uri($"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/");
            probe.Stop();
            _listener.Prefixes.Add(Address.ToString());
            _listener.Start();
            // The serving task is discarded rather than awaited, so the constructor returns while
            // requests are handled in the background.
            _ = ServeAsync();
        }

        public Uri Address { get; }

        /// <summary>
        /// Entries join the method, raw URL and Authorization header with spaces, so a request
        /// without the header ends in a space, as in "POST /_cms/preview1/oauth/token ".
        /// </summary>
        public ConcurrentQueue<string> Requests { get; } = new();

        /// <summary>
        /// When set, every jobs request is answered with this status.
        /// </summary>
        public HttpStatusCode? JobsStatus { get; set; }

        /// <summary>
        /// Passing another secret makes the token endpoint answer 401, because it compares the
        /// whole form body with the expected one.
        /// </summary>
        public string ConnectionString(string secret = "secret") =>
            $"ServiceAddress={Address};ClientId=demo;ClientSecret={secret}";

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Closing the listener makes this call throw one of the two caught exceptions,
                    // which ends the loop without an error.
                    context = await _listener.GetContextAsync();
                }
                catch (Exception e) when (e is HttpListenerException or ObjectDisposedException)
                {
                    return;
                }

                var request = context.Request;
                Requests.Enqueue($"{request.HttpMethod} {request.RawUrl} {request.Headers["Authorization"]}");
                // Arms are tried in order: the token path first, so JobsStatus never affects it;
                // then JobsStatus overrides every other path; then a missing or different bearer
                // gets 401; then exact paths. AbsolutePath drops the query string, so
                // "/_cms/preview1/jobs?includesystemtypes=True" matches the list arm, and
                // "/_cms/preview1/jobs/unknown" with "Bearer t1" falls through to 404.
                var (status, body) = request.Url!.AbsolutePath switch
                {
                    "/_cms/preview1/oauth/token" => new StreamReader(request.InputStream).ReadToEnd()
                        == "grant_type=client_credentials&client_id=demo&client_secret=secret"
                            ? (200, "{\"access_token\":\"t1\",\"token_type\":\"Bearer\",\"expires_in\":3600}")
                            : (401, ""),
                    _ when JobsStatus is { } jobsStatus => ((int)jobsStatus, ""),
                    _ when request.Headers["Authorization"] != "Bearer t1" => (401, ""),
                    "/_cms/preview1/jobs" => (200, "[{\"name\":\"Nightly Sync\"},{\"name\":\"Cleanup\"}]"),
                    "/_cms/preview1/jobs/nightly%20sync" => (200, "{\"name\":\"Nightly Sync\"}"),
                    _ => (404, "")
                };
                // The status must be set before the body is written; an empty body writes zero
                // bytes, and Close sends the response.
                context.Response.StatusCode = status;
                var bytes = Encoding.UTF8.GetBytes(body);
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
