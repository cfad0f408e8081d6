/*
 * Sends the repositories' requests to the content service.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Dalnonix.Cms.Preview1.Pipeline
{
    internal interface IHttpPipeline
    {
        /// <summary>
        /// Sends the request and returns the service's answer.
        /// </summary>
        Task<HttpResponse> ProcessAsync(HttpRequest request, CancellationToken cancellationToken = default);
    }
}
