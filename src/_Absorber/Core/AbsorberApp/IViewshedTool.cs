/*
 * Starts a viewshed for a map locatable; distances default to 10 and 1500.
 */
using _Absorber.Core.Maps.Locatable;

namespace _Absorber.Core.AbsorberApp
{
    public interface IViewshedTool
    {
        public void Init(IMapLocatable locatable, int maxDistance = 1500, int minDistance = 10);
    }
}
