/*
 * Example: creates a JobsClient from a connection string, prints the jobs without and with system
 * jobs, then, given a job name, the job found by that name.
 * Usage: ListJobs "ServiceAddress=...;ClientId=...;ClientSecret=..." [job name]
 */
using System;
using System.Threading.Tasks;
using Dalnonix.Cms.Preview1.Jobs;

if (args.Length == 0)
{
    Console.Error.WriteLine("Usage: ListJobs <connection string> [job name]");
    return 1;
}

using var client = new JobsClient(args[0]);

await PrintJobsAsync("Jobs:", ListJobsOptions.Default);
await PrintJobsAsync("Jobs with system types:", new ListJobsOptions { IncludeSystemTypes = true });

if (args.Length > 1)
{
    var found = await client.Jobs.GetAsync(args[1]);
    Console.WriteLine(found == null ? $"{args[1]}: not found" : $"Found: {found.Name}");
}

return 0;

async Task PrintJobsAsync(string title, ListJobsOptions options)
{
    Console.WriteLine(title);
    foreach (var job in await client.Jobs.ListAsync(options))
    {
        Console.WriteLine($"  {job.Name}");
    }
}
