/*
 * Stand-in for the content service's jobs API and its OAuth 2.0 sign-in, which can't be had here.
 * It issues random bearer tokens for one client id and secret by the client-credentials grant, and
 * serves the jobs of a JSON file to requests that carry such a token. Settings come from the
 * command line: --urls, --ClientId, --ClientSecret and --Jobs (the path of the jobs file).
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

var app = WebApplication.CreateBuilder(args).Build();
var settings = app.Configuration;
var jobs = JsonSerializer.Deserialize<StubJob[]>(File.ReadAllText(settings["Jobs"]!), JsonSerializerOptions.Web)!;
var tokens = new ConcurrentDictionary<string, DateTimeOffset>();

bool HasToken(HttpRequest request)
{
    var header = request.Headers.Authorization.ToString();
    return header.StartsWith("Bearer ", StringComparison.Ordinal)
        && tokens.TryGetValue(header["Bearer ".Length..], out var expiresAt)
        && expiresAt > DateTimeOffset.UtcNow;
}

app.MapPost("/_cms/preview1/oauth/token", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    if (form["grant_type"] != "client_credentials"
        || form["client_id"] != settings["ClientId"]
        || form["client_secret"] != settings["ClientSecret"])
    {
        return Results.Unauthorized();
    }

    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
    tokens[token] = DateTimeOffset.UtcNow.AddSeconds(3600);
    return Results.Json(new { access_token = token, token_type = "Bearer", expires_in = 3600 });
});

app.MapGet("/_cms/preview1/jobs", (HttpRequest request, bool includesystemtypes = false) =>
    HasToken(request) ? Results.Ok(jobs.Where(job => includesystemtypes || !job.System)) : Results.Unauthorized());

app.MapGet("/_cms/preview1/jobs/{name}", (HttpRequest request, string name) =>
{
    if (!HasToken(request))
    {
        return Results.Unauthorized();
    }

    var job = jobs.FirstOrDefault(job => job.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
    return job == null ? Results.NotFound() : Results.Ok(job);
});

app.Run();

/// <summary>
/// A job of the jobs file: its name, and whether it is a system job.
/// </summary>
internal sealed record StubJob(string Name, bool System);
