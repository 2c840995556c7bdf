using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace _Absorber.MRTK2App.Ghost
{
    [CreateAssetMenu(fileName = "MockGhostDeviceComponent", menuName = "ScriptableObjects/Factory/DeviceComponents/MockGhost", order = 1)]
    public class MockGhostDeviceComponent  : MapLocatableComponent
    {
        [SerializeField] private GameObject mockCompoennt;
        /// <summary>
        /// These fields hold the values from the latest InitComponent call; the manipulation
        /// listeners read them when they fire.
        /// </summary>
        private GameObject _mockGhost;
        private UniversalMapLocatable _mapLocatable;
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            _mapLocatable = mapLocatable;
            _mockGhost = Instantiate(mockCompoennt, mapLocatable.ComponentContainer.transform);
            // The render container must carry an ObjectManipulator, since both listeners are added
            // to it without a null check.
            var objectManipulator = mapLocatable.RenderContainer.GetComponent<ObjectManipulator>();
            objectManipulator.OnManipulationStarted.AddListener(_=>StartManipulation(objectManipulator));
            objectManipulator.OnManipulationEnded.AddListener(_=>EndManipulation(objectManipulator));
        }

        private void StartManipulation(ObjectManipulator objectManipulator)
        {
            objectManipulator.HostTransform = _mockGhost.transform;
        }
        
        private void EndManipulation(ObjectManipulator objectManipulator)
        {
            objectManipulator.HostTransform = _mapLocatable.RenderContainer.transform;
        }
    }
}
