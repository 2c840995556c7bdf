using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;

namespace _Absorber.Infrastructure.Managers.MapLocatables.UnitsArranger
{
    /// <summary>
    /// Places the units of a multi-unit locatable (rows, formations) when the factory builds it.
    /// </summary>
    public interface IUnitsArranger
    {
        /// <summary>
        /// False when the units could not be arranged for this blueprint.
        /// </summary>
        bool TryArrangeUnits(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable);
    }
}
