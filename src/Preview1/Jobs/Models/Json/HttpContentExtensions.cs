/*
 * Reads jobs from response bodies: one JSON job object, or a JSON array of them, with the web
 * defaults of System.Text.Json (camelCase names that match ignoring case).
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Dalnonix.Cms.Preview1.Jobs.Models.Json
{
    internal static class HttpContentExtensions
    {
        internal static async Task<IJob?> ReadAsJobAsync(this HttpContent content, CancellationToken cancellationToken = default)
        {
            return await content.ReadFromJsonAsync<Job>(cancellationToken);
        }

        internal static async Task<IEnumerable<IJob>> ReadAsJobsAsync(this HttpContent content, CancellationToken cancellationToken = default)
        {
            return await content.ReadFromJsonAsync<Job[]>(cancellationToken) ?? Array.Empty<Job>();
        }
    }
}
