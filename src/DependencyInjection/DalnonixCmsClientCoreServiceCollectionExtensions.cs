/*
 * Registers the core shared by the content service clients: the HTTP pipeline as a typed
 * HttpClient, so that repositories registered beside it are built on it.
 */
using Microsoft.Extensions.DependencyInjection;
using Dalnonix.Cms.Preview1.Pipeline;

namespace Dalnonix.Cms.DependencyInjection
{
    /// <summary>
    /// Contains `IServiceCollection` extension methods for the client core.
    /// </summary>
    public static class DalnonixCmsClientCoreServiceCollectionExtensions
    {
        /// <summary>
        /// Adds the HTTP pipeline of the Dalnonix Content Cloud clients to the specified IServiceCollection.
        /// </summary>
        /// <param name="services">The <see cref="IServiceCollection" />.</param>
        /// <returns>The <see cref="IHttpClientBuilder" /> of the pipeline's HttpClient.</returns>
        public static IHttpClientBuilder AddDalnonixCmsClientCorePreview1(this IServiceCollection services)
        {
            return services.AddHttpClient<IHttpPipeline, HttpPipeline>();
        }
    }
}
