/*
 * Runs MatchPositionJob unchanged except for its job priority, set to 1001.
 */
namespace _Absorber.Infrastructure.Jobs.LateUpdateJobs
{
    public class EarlyMatchPositionJob : MatchPositionJob
    {
        protected override int JobPriority => 1001;
    }
}
