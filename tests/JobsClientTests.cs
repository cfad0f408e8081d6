/*
 * Runs the jobs client end to end against FakeCmsService: standalone and through dependency
 * injection, getting and listing jobs, and the error and disposal paths they rest on.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Dalnonix.Cms.DependencyInjection;
using Dalnonix.Cms.Preview1;
using Dalnonix.Cms.Preview1.Jobs;
using Xunit;

namespace Dalnonix.Cms.Tests
{
    /// <summary>
    /// Each test starts its own FakeCmsService, so Requests holds only that test's calls.
    /// </summary>
    public class JobsClientTests
    {
        [Fact]
        public async Task StandaloneClient_GetsJobByNameWithOneReusedToken()
        {
            using var service = new FakeCmsService();
            using var client = new JobsClient(service.Address, "demo", "secret");

            var job = await client.Jobs.GetAsync("Nightly Sync");
            await client.Jobs.GetAsync("Nightly Sync");

            Assert.Equal("Nightly Sync", job!.Name);
            // One token POST before two GETs shows that the token from the first call is reused by
            // the second. The name arrives lowercased and percent-encoded, the only form the fake
            // answers with a job.
            Assert.Equal(new[]
            {
                "POST /_cms/preview1/oauth/token ",
                "GET /_cms/preview1/jobs/nightly%20sync Bearer t1",
                "GET /_cms/preview1/jobs/nightly%20sync Bearer t1"
            }, service.Requests);
        }

        [Fact]
        public async Task DependencyInjection_RepositoryUsesTheJobsOptions()
        {
            using var service = new FakeCmsService();
            var services = new ServiceCollection();
            // A job coming back proves that the address and credentials set in this delegate reach
            // the repository resolved from the provider.
            services.AddDalnonixCmsJobsClientPreview1(options =>
            {
                options.ServiceAddress = service.Address;
                options.Oauth.ClientId = "demo";
                options.Oauth.ClientSecret = "secret";
            });
            using var provider = services.BuildServiceProvider();

            var job = await provider.GetRequiredService<IJobRepository>().GetAsync("Nightly Sync");

            Assert.Equal("Nightly Sync", job!.Name);
        }

        [Fact]
        public async Task ListAsync_SendsIncludeSystemTypesOnlyWhenNotDefault()
        {
            using var service = new FakeCmsService();
            using var client = new JobsClient(service.ConnectionString());

            var jobs = await client.Jobs.ListAsync(ListJobsOptions.Default);
            await client.Jobs.ListAsync(new ListJobsOptions { IncludeSystemTypes = true });

            Assert.Equal(new[] { "Nightly Sync", "Cleanup" }, jobs.Select(job => job.Name));
            // Skip(1) drops the token POST. Default options add no query string, and true is sent
            // as "True", the form bool.ToString gives.
            Assert.Equal(new[]
            {
                "GET /_cms/preview1/jobs Bearer t1",
                "GET /_cms/preview1/jobs?includesystemtypes=True Bearer t1"
            }, service.Requests.Skip(1));
        }

        [Fact]
        public async Task GetAsync_ReturnsNullForUnknownOrEmptyNameAndThrowsOnFailure()
        {
            using var service = new FakeCmsService();
            using var client = new JobsClient(service.ConnectionString());

            // An empty name yields null before anything is sent, not even a token request.
            Assert.Null(await client.Jobs.GetAsync(""));
            Assert.Empty(service.Requests);
            // The fake answers 404 for this name, and the client turns that into null rather than
            // an exception.
            Assert.Null(await client.Jobs.GetAsync("unknown"));
            await Assert.ThrowsAsync<ArgumentNullException>(() => client.Jobs.GetAsync(null!));

            // With a token already cached, the 500 comes from the jobs request itself and surfaces
            // as HttpRequestException.
            service.JobsStatus = HttpStatusCode.InternalServerError;
            await Assert.ThrowsAsync<HttpRequestException>(() => client.Jobs.GetAsync("Nightly Sync"));
        }

        [Fact]
        public async Task RefusedToken_ThrowsUnauthorized()
        {
            using var service = new FakeCmsService();
            using var client = new JobsClient(service.ConnectionString("wrong"));

            // The wrong secret makes the token endpoint answer 401, so the Unauthorized status
            // comes from the token request, before any jobs request is sent.
            var error = await Assert.ThrowsAsync<HttpRequestException>(() => client.Jobs.ListAsync(ListJobsOptions.Default));

            Assert.Equal(HttpStatusCode.Unauthorized, error.StatusCode);
        }

        [Fact]
        public void ParseConnectionString_IgnoresKeyCaseAndRequiresServiceAddress()
        {
            // Entries are trimmed around ";" and "=", keys match in any case, and each entry
            // splits only at its first "=", so the secret stays "a=b".
            var options = CmsClientOptions.ParseConnectionString("serviceaddress=http://127.0.0.1:1/ ; CLIENTID=demo;ClientSecret=a=b");

            Assert.Equal(new Uri("http://127.0.0.1:1/"), options.ServiceAddress);
            Assert.Equal("demo", options.Oauth.ClientId);
            Assert.Equal("a=b", options.Oauth.ClientSecret);
            // A connection string without ServiceAddress is rejected even when it holds
            // credentials.
            Assert.Throws<ArgumentException>(() => CmsClientOptions.ParseConnectionString("ClientId=demo"));
        }

        [Fact]
        public async Task Dispose_DisposesOnlyAnHttpClientTheClientMade()
        {
            using var service = new FakeCmsService();
            var options = CmsClientOptions.ParseConnectionString(service.ConnectionString());
            using var httpClient = new HttpClient();
            // ownClient creates its own HttpClient, while sharedClient wraps the caller's. After
            // both are disposed, only the first throws ObjectDisposedException, and the caller's
            // httpClient is disposed later by its own using.
            var ownClient = new JobsClient(options);
            var sharedClient = new JobsClient(httpClient, options);

            ownClient.Dispose();
            sharedClient.Dispose();

            await Assert.ThrowsAsync<ObjectDisposedException>(() => ownClient.Jobs.GetAsync("Nightly Sync"));
            Assert.NotNull(await sharedClient.Jobs.GetAsync("Nightly Sync"));
        }
    }
}
