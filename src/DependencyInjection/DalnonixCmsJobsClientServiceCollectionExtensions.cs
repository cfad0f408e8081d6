/*
 * Registers the jobs repository and the shared client core in a service collection, in two forms.
 * One takes no options and returns the collection. The other binds a configuration delegate to the
 * "Jobs" named options and returns the HTTP client builder produced by the core registration.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Dalnonix.Cms.Preview1;
using Dalnonix.Cms.Preview1.Jobs;
using Microsoft.Extensions.Http;

namespace Dalnonix.Cms.DependencyInjection
{
    /// <summary>
    /// Contains `IServiceCollection` extension methods for jobs clients.
    /// </summary>
    public static class DalnonixCmsJobsClientServiceCollectionExtensions
    {
        /// <summary>
        /// Adds Dalnonix Content Cloud Jobs clients to the specified IServiceCollection.
        /// </summary>
        /// <param name="services">The <see cref="IServiceCollection" />.</param>
        /// <returns>The <see cref="IServiceCollection" />.</returns>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static IServiceCollection AddDalnonixCmsJobsClientPreview1(this IServiceCollection services)
        {
            ArgumentNullException.ThrowIfNull(services);

            // TryAddSingleton leaves any existing IJobRepository registration in place, so calling
            // this more than once adds no duplicate.
            services.TryAddSingleton<IJobRepository, ClientJobRepository>();

            services.AddDalnonixCmsClientCorePreview1();

            return services;
        }

        /// <summary>
        /// Adds Dalnonix Content Cloud Jobs clients to the specified IServiceCollection.
        /// </summary>
        /// <param name="services">The <see cref="IServiceCollection" />.</param>
        /// <param name="options">The options configured for the clients.</param>
        /// <returns>The <see cref="IHttpClientBuilder" />.</returns>
        public static IHttpClientBuilder AddDalnonixCmsJobsClientPreview1(this IServiceCollection services, Action<CmsClientOptions> options)
        {
            ArgumentNullException.ThrowIfNull(services);
            ArgumentNullException.ThrowIfNull(options);

            // The name "Jobs" is the same one ClientJobRepository puts in the ClientName of each
            // request it builds.
            services.Configure("Jobs", options);

            services.TryAddSingleton<IJobRepository, ClientJobRepository>();

            // Unlike the parameterless overload, this returns the builder so callers can go on
            // configuring the HTTP client.
            return services.AddDalnonixCmsClientCorePreview1();
        }
    }
}
