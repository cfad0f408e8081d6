/*
 * The JSON form of a job, deserialized from the jobs API's response bodies.
 */
namespace Dalnonix.Cms.Preview1.Jobs.Models.Json
{
    internal sealed class Job : IJob
    {
        /// <inheritdoc />
        public string Name { get; set; } = "";
    }
}
