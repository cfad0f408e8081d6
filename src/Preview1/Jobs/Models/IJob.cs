/*
 * A job as the jobs API returns it.
 */
namespace Dalnonix.Cms.Preview1.Jobs.Models
{
    /// <summary>
    /// Represents a job.
    /// </summary>
    public interface IJob
    {
        /// <summary>
        /// Gets the name of the job.
        /// </summary>
        string Name { get; }
    }
}
