/*
 * Standalone entry point for the jobs API without dependency injection. Every public constructor
 * turns its input into an HTTP pipeline: it parses a connection string, builds options from an
 * address and OAuth credentials, or wraps options with a new or supplied HttpClient. Each then
 * chains to the private constructor, which stores that pipeline and builds the repository exposed
 * as Jobs on top of it. Dispose releases the pipeline only when it is disposable.
 */
using System;
using System.Net.Http;
using Microsoft.Extensions.Options;
using Dalnonix.Cms.Preview1.Pipeline;

namespace Dalnonix.Cms.Preview1.Jobs
{
    /// <summary>
    /// Provides access to jobs.
    /// </summary>
    public sealed class JobsClient : IDisposable
    {
        /// <summary>
        /// Held only so that Dispose can release it; the repository keeps the same instance.
        /// </summary>
        private readonly IHttpPipeline _httpPipeline;

        /// <summary>
        /// Initializes a new instance of the <see cref="JobsClient" /> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        public JobsClient(string connectionString)
            : this(CmsClientOptions.ParseConnectionString(connectionString ?? throw new ArgumentNullException(nameof(connectionString))))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JobsClient" /> class.
        /// </summary>
        /// <param name="serviceAddress">The address of the Dalnonix CMA service instance.</param>
        /// <param name="clientId">The OAuth 2.0 client id.</param>
        /// <param name="clientSecret">The OAuth 2.0 client secret.</param>
        public JobsClient(Uri serviceAddress, string clientId, string clientSecret)
            : this(new CmsClientOptions
                {
                    ServiceAddress = serviceAddress ?? throw new ArgumentNullException(nameof(serviceAddress)),
                    Oauth = new OauthOptions
                        {
                            ClientId = clientId ?? throw new ArgumentNullException(nameof(clientId)),
                            ClientSecret = clientSecret ?? throw new ArgumentNullException(nameof(clientSecret))
                        }
                })
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JobsClient" /> class.
        /// </summary>
        /// <param name="options">The optional settings for the client.</param>
        public JobsClient(CmsClientOptions options)
            : this(HttpPipeline.Create(options))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JobsClient" /> class.
        /// </summary>
        /// <param name="httpClient">The existing `HttpClient` instance.</param>
        /// <param name="options">The optional settings for the client.</param>
        /// <remarks>
        /// Note: The `HttpClient` instance will not be disposed when the client is disposed.
        /// </remarks>
        public JobsClient(HttpClient httpClient, CmsClientOptions options)
            : this(HttpPipeline.Create(httpClient, options))
        {
        }

        /// <summary>
        /// Every public constructor ends here. The connection string, address and credentials are
        /// null-checked in their initializers before any pipeline is built.
        /// </summary>
        private JobsClient(IHttpPipeline httpPipeline)
        {
            _httpPipeline = httpPipeline ?? throw new ArgumentNullException(nameof(httpPipeline));

            // Jobs shares this pipeline, so its requests use whatever HttpClient the pipeline was
            // created with.
            Jobs = new ClientJobRepository(httpPipeline);
        }

        /// <summary>
        /// Represents a job repository.
        /// </summary>
        public IJobRepository Jobs { get; }
        
        public void Dispose()
        {
            // A pipeline that does not implement IDisposable is left alone, so Dispose may do
            // nothing.
            if (_httpPipeline is IDisposable client) // Skip dispose of typed HttpClients
            {
                client.Dispose();
            }
        }
    }
}
