/*
 * The service's answer to an HttpRequest, with the checks that the repositories make on it.
 */
using System.Net;
using System.Net.Http;

namespace Dalnonix.Cms.Preview1.Pipeline
{
    internal sealed class HttpResponse
    {
        private readonly HttpRequest _request;

        public HttpResponse(HttpRequest request, HttpResponseMessage message)
        {
            _request = request;
            Message = message;
        }

        /// <summary>
        /// The response message as received.
        /// </summary>
        public HttpResponseMessage Message { get; }

        /// <summary>
        /// Returns whether the answer is a 404 to a request that allowed one.
        /// </summary>
        public bool IsNotFound()
        {
            return _request.AllowNotFound && Message.StatusCode == HttpStatusCode.NotFound;
        }

        /// <summary>
        /// Throws <see cref="HttpRequestException" /> unless the status code is a success.
        /// </summary>
        public void EnsureSuccessStatusCode()
        {
            Message.EnsureSuccessStatusCode();
        }
    }
}
