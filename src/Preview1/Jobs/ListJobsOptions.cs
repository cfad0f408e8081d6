/*
 * Options of the jobs list request, mapped onto its query string by RequestPathExtensions.
 */
namespace Dalnonix.Cms.Preview1.Jobs
{
    /// <summary>
    /// Represents the options for listing jobs.
    /// </summary>
    public sealed class ListJobsOptions
    {
        /// <summary>
        /// Gets the options as the service defines them by default.
        /// </summary>
        public static ListJobsOptions Default { get; } = new();

        /// <summary>
        /// Gets a value indicating whether system jobs are included in the list.
        /// </summary>
        public bool IncludeSystemTypes { get; init; }
    }
}
