/*
 * The jobs API as callers see it: one job by name, or the list of jobs.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Dalnonix.Cms.Preview1.Jobs.Models;

namespace Dalnonix.Cms.Preview1.Jobs
{
    /// <summary>
    /// Represents a job repository.
    /// </summary>
    public interface IJobRepository
    {
        /// <summary>
        /// Gets a job by its name.
        /// </summary>
        /// <param name="name">The name of the job.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The job, or <c>null</c> when the name is empty or no such job exists.</returns>
        Task<IJob?> GetAsync(string name, CancellationToken cancellationToken = default);

        /// <summary>
        /// Lists jobs.
        /// </summary>
        /// <param name="options">The options of the list.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The jobs.</returns>
        Task<IEnumerable<IJob>> ListAsync(ListJobsOptions options, CancellationToken cancellationToken = default);
    }
}
