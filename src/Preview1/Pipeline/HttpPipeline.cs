/*
 * Sends GET requests to the content service over an HttpClient. The options named by each
 * request's ClientName give the service address and, when they hold a client id, the credentials
 * for the OAuth 2.0 client-credentials grant. The bearer token is reused until it expires. Only an
 * HttpClient that the pipeline made itself is disposed with it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;

namespace Dalnonix.Cms.Preview1.Pipeline
{
    internal sealed class HttpPipeline : IHttpPipeline, IDisposable
    {
        private const string TokenPath = "/_cms/preview1/oauth/token";

        private readonly HttpClient _httpClient;
        private readonly Func<string, CmsClientOptions> _options;
        private readonly bool _ownsHttpClient;
        private volatile Token? _token;

        /// <summary>
        /// Used by dependency injection, which hands in a typed HttpClient and the named options.
        /// </summary>
        public HttpPipeline(HttpClient httpClient, IOptionsMonitor<CmsClientOptions> options)
            : this(httpClient, options.Get, ownsHttpClient: false)
        {
        }

        private HttpPipeline(HttpClient httpClient, Func<string, CmsClientOptions> options, bool ownsHttpClient)
        {
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            _options = options;
            _ownsHttpClient = ownsHttpClient;
        }

        /// <summary>
        /// Creates a pipeline over a new HttpClient, which it disposes.
        /// </summary>
        public static HttpPipeline Create(CmsClientOptions options)
        {
            ArgumentNullException.ThrowIfNull(options);
            return new HttpPipeline(new HttpClient(), _ => options, ownsHttpClient: true);
        }

        /// <summary>
        /// Creates a pipeline over the caller's HttpClient, which it never disposes.
        /// </summary>
        public static HttpPipeline Create(HttpClient httpClient, CmsClientOptions options)
        {
            ArgumentNullException.ThrowIfNull(options);
            return new HttpPipeline(httpClient, _ => options, ownsHttpClient: false);
        }

        /// <inheritdoc />
        public async Task<HttpResponse> ProcessAsync(HttpRequest request, CancellationToken cancellationToken = default)
        {
            var options = _options(request.ClientName ?? Options.DefaultName);
            using var message = new HttpRequestMessage(HttpMethod.Get, new Uri(options.ServiceAddress!, request.Path));
            if (!string.IsNullOrEmpty(options.Oauth.ClientId))
            {
                message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await GetTokenAsync(options, cancellationToken));
            }

            return new HttpResponse(request, await _httpClient.SendAsync(message, cancellationToken));
        }

        private async Task<string> GetTokenAsync(CmsClientOptions options, CancellationToken cancellationToken)
        {
            var token = _token;
            if (token != null && token.ExpiresAt > DateTimeOffset.UtcNow)
            {
                return token.AccessToken;
            }

            using var content = new FormUrlEncodedContent(new Dictionary<string, string?>
            {
                ["grant_type"] = "client_credentials",
                ["client_id"] = options.Oauth.ClientId,
                ["client_secret"] = options.Oauth.ClientSecret
            });
            using var response = await _httpClient.PostAsync(new Uri(options.ServiceAddress!, TokenPath), content, cancellationToken);
            response.EnsureSuccessStatusCode();

            token = (await response.Content.ReadFromJsonAsync<Token>(cancellationToken))!;
            token.ExpiresAt = DateTimeOffset.UtcNow.AddSeconds(token.ExpiresIn);
            _token = token;
            return token.AccessToken;
        }

        /// <summary>
        /// Disposes the HttpClient when the pipeline made it.
        /// </summary>
        public void Dispose()
        {
            if (_ownsHttpClient)
            {
                _httpClient.Dispose();
            }
        }

        /// <summary>
        /// The token endpoint's answer, with the time at which the token stops being reused.
        /// </summary>
        private sealed class Token
        {
            [JsonPropertyName("access_token")]
            public string AccessToken { get; set; } = "";

            [JsonPropertyName("expires_in")]
            public int ExpiresIn { get; set; }

            [JsonIgnore]
            public DateTimeOffset ExpiresAt { get; set; }
        }
    }
}
