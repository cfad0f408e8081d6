/*
 * Implements the job repository over an HTTP pipeline. GetAsync fetches one job, with the name as
 * an encoded id segment under the jobs path. ListAsync fetches the collection, with its options
 * mapped to the query string. Both build a RequestPath and turn it into a request tagged with the
 * "Jobs" client name. They then send it through the shared pipeline, check the status and
 * deserialize the body.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Dalnonix.Cms.Content;
using Dalnonix.Cms.Preview1.Jobs.Models;
using Dalnonix.Cms.Preview1.Jobs.Models.Json;
using Dalnonix.Cms.Preview1.Pipeline;

namespace Dalnonix.Cms.Preview1.Jobs
{
    internal class ClientJobRepository : IJobRepository
    {
        private readonly IHttpPipeline _httpPipeline;
        private const string JobsPath = "/_cms/preview1/jobs";

        public ClientJobRepository(IHttpPipeline httpPipeline)
        {
            _httpPipeline = httpPipeline ?? throw new ArgumentNullException(nameof(httpPipeline));
        }

        /// <inheritdoc cref="IJobRepository.GetAsync(string, CancellationToken)" />
        public async Task<IJob?> GetAsync(string name, CancellationToken cancellationToken = default)
        {
            ArgumentNullException.ThrowIfNull(name);

            // An empty name returns null without sending any request, while a null name throws
            // above.
            if (name is { Length: 0 })
            {
                return null;
            }

            // For the name "Nightly Sync" this yields "/_cms/preview1/jobs/nightly%20sync", since
            // the whole path is lowercased.
            var path = new RequestPath(JobsPath, name);
            // AllowNotFound is set only for this request, and a not-found response becomes null.
            // Any other non-success status goes on to EnsureSuccessStatusCode.
            var response = await _httpPipeline.ProcessAsync(CreateRequest(path, allowNotFound: true), cancellationToken);
            if (response.IsNotFound())
            {
                return null;
            }

            // Anything but success is a problem
            response.EnsureSuccessStatusCode();

            return await response.Message.Content.ReadAsJobAsync(cancellationToken);
        }

        /// <inheritdoc cref="IJobRepository.ListAsync(ListJobsOptions?, CancellationToken)" />
        public async Task<IEnumerable<IJob>> ListAsync(ListJobsOptions options, CancellationToken cancellationToken = default)
        {
            // Query parameters come from the ListJobsOptions extension; a value equal to the
            // default adds no query string.
            var path = new RequestPath(JobsPath)
                            .WithQueryString(options);

            var response = await _httpPipeline.ProcessAsync(CreateRequest(path), cancellationToken);

            // Anything but success is a problem
            response.EnsureSuccessStatusCode();

            return await response.Message.Content.ReadAsJobsAsync(cancellationToken);
        }

        /// <summary>
        /// Takes a string, so a RequestPath argument is converted through its implicit operator at
        /// the call site.
        /// </summary>
        private static HttpRequest CreateRequest(string path, bool allowNotFound = false)
        {
            return new HttpRequest(path)
            {
                ClientName = "Jobs",
                AllowNotFound = allowNotFound
            };
        }
    }
}
