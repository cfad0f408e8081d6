/*
 * Maps ListJobsOptions onto the jobs list query string, sending IncludeSystemTypes only when it
 * differs from ListJobsOptions.Default.
 */
using Dalnonix.Cms.Content;

namespace Dalnonix.Cms.Preview1.Jobs
{
    internal static class RequestPathExtensions
    {
        internal static RequestPath WithQueryString(this RequestPath requestPath, ListJobsOptions options)
        {
            return requestPath.WithQueryString("IncludeSystemTypes", options.IncludeSystemTypes, ListJobsOptions.Default.IncludeSystemTypes);
        }
    }
}
