/*
 * A request to the content service: its path relative to the service address, the client name
 * whose options apply to it, and whether a 404 answer is an expected result.
 */
using System;

namespace Dalnonix.Cms.Preview1.Pipeline
{
    internal sealed class HttpRequest
    {
        public HttpRequest(string path)
        {
            Path = path ?? throw new ArgumentNullException(nameof(path));
        }

        /// <summary>
        /// The path and query string, resolved against the service address.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// The name of the options that apply to this request.
        /// </summary>
        public string? ClientName { get; init; }

        /// <summary>
        /// Whether a 404 answer is reported through <see cref="HttpResponse.IsNotFound" /> instead of as a failure.
        /// </summary>
        public bool AllowNotFound { get; init; }
    }
}
