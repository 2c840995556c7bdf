/*
 * Obsolete factory component that sets up a crowd on a locatable. It first makes the locatable's
 * render container follow the scale of its map transform. Then it either adds a GPUIMassComponent
 * configured from these serialized fields, or, without GPU instancing, only creates an empty clone
 * container under that transform. The GPU path runs as a coroutine on the locatable so that it can
 * wait before initialising.
 */
using System;
using System.Collections;
using _Absorber.Core.Maps.Pins.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.Region;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using GPUInstancer;
using Unity.Mathematics;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components.Mass.Components
{
    [CreateAssetMenu(fileName = "MassMesh", menuName = "ScriptableObjects/Factory/Components/MassMesh", order = 5)]
    [Obsolete]
    public class MassMeshComponent : MapLocatableComponent
    {

        [SerializeField] public int itemFactor;
        [SerializeField] public Vector2 boxSize;
        /// <summary>
        /// The inspector limits this to 0..180, and it becomes the yaw range of the
        /// GPUIMassComponent.
        /// </summary>
        [SerializeField, Range(0f, 180)] public float randomFacingRange;

        [SerializeField] public bool useGPUI;
        [SerializeField] public GPUInstancerPrefab gpuiPrefab;
        /// <summary>
        /// When this is non-empty, the crowd is placed inside the region mapped to this ID;
        /// otherwise it fills the boxSize rectangle.
        /// </summary>
        [SerializeField] public string regionID; 
        
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            SetupMatchScale(mapLocatable);
            
            if (useGPUI)
            {
                mapLocatable.StartCoroutine(SetupClonesWithGPUI(blueprint, mapLocatable));
            }

            else
            {
                SetupClonesNoGPUI(blueprint, mapLocatable);
            }
        }

        /// <summary>
        /// Turns on real-world scale for the pin on the locatable's map transform, then adds a
        /// MatchScale to the render container that targets that transform.
        /// </summary>
        private void SetupMatchScale(UniversalMapLocatable universalDevice)
        {
            Transform transformToScale = LocationMapService.Instance.GetLocatableGRDTransform(universalDevice);
            
            transformToScale.GetComponent<AbsorberMapPinBase>().UseRealWorldScale = true;

            
            (universalDevice.RenderContainer.AddComponent<MatchScale>()).scaleTarget = transformToScale.transform;
           
        }
        
        
        private void SetupClonesNoGPUI(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable universalDevice)
        {
            Transform parent = LocationMapService.Instance.GetLocatableGRDTransform(universalDevice);

            // The container sits at the parent's origin with identity rotation and unit scale, and
            // nothing is added to it here.
            var clonesParent = new GameObject("Clone Container").transform;
            clonesParent.SetParent(parent.transform);
            clonesParent.localPosition = Vector3.zero;
            clonesParent.localRotation = Quaternion.identity;
            clonesParent.localScale = Vector3.one;    
        }

        private IEnumerator SetupClonesWithGPUI(MapLocatableFactoryBlueprint blueprint,
            UniversalMapLocatable universalDevice)
        {
            // The owner is the map transform's GameObject, so instance matrices follow that
            // transform rather than the locatable itself.
            GPUIMassComponent massComp = universalDevice.gameObject.AddComponent<GPUIMassComponent>();
            massComp.owner = LocationMapService.Instance.GetLocatableGRDTransform(universalDevice).gameObject;
            massComp.itemFactor = itemFactor;
            massComp.randomFacingRange = randomFacingRange;
            massComp.prefab = gpuiPrefab;
            massComp.boxSize = boxSize;
            
            // The wait spans at least one frame, so the added component's Start will normally have
            // filled in its manager before Setup uses it.
            yield return new WaitForSecondsRealtime(0.25f);

            if (!string.IsNullOrEmpty(regionID))
            {
                // InitWithRegion sets the region before Setup, so positions come from that
                // region's polygon.
                massComp.InitWithRegion(RegionMapper.Instance.map[regionID]);
            }
            else
            {
                massComp.Init();
            }

        }
    }
}
