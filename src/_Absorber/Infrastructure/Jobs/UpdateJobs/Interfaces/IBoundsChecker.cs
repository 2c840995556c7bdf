/*
 * Lets a bounds check show or hide its owner through one flag.
 */
namespace _Absorber.Infrastructure.Jobs.UpdateJobs.Interfaces
{
    public interface IBoundsChecker
    {
        void SetOwnerVisibility(bool active);
    }
}
