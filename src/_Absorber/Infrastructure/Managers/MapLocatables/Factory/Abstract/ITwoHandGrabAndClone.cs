using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract
{
    /// <summary>
    /// A grab behaviour that clones a map object when it is pulled apart with two hands: set up
    /// with the object's blueprint, the object, the mesh the clone is shown with, the tooltip and
    /// the sound played on cloning.
    /// </summary>
    public interface ITwoHandGrabAndClone
    {
        void Init(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable owner, AssetReference meshPrefab, GameObject tooltipPrefab, AudioClip actionSound);
    }
}
