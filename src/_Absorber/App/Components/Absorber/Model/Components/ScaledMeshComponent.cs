/*
 * Attaches a scaling job wrapper to the render container of each map locatable built with this
 * component, and does nothing on headless runs. With useRealWorldScale off, ScaleToZoomJobWrapper
 * scales by zoom using curveIndex and the min and max magnitudes. With it on,
 * ScaleToRealWorldWrapper is used with a Vector3.one offset. Either wrapper is registered with the
 * locatable instead of being kept here.
 */
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Jobs.Utils.JobWrappers;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine;

namespace _Absorber.App.Components.Absorber.Model.Components
{
    [CreateAssetMenu(fileName = "ScaledMeshComponent",
        menuName = "ScriptableObjects/Factory/Components/ScaledMeshComponent",
        order = 2)]
    public class ScaledMeshComponent : MapLocatableComponent
    {
        [SerializeField]
        private float minScaleMagnitude = 0.1f;
        [SerializeField]
        private float maxScaleMagnitude = 1f;
        /// <summary>
        /// Selects which zoom curve ScaleToZoomJobWrapper uses. It is ignored when
        /// useRealWorldScale is on.
        /// </summary>
        [SerializeField]
        private int curveIndex;
        [SerializeField]
        private bool useRealWorldScale;

        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            if (PlatformUtils.IsRunningHeadless) return;

            var gameObject = mapLocatable.RenderContainer.gameObject;
            if (!useRealWorldScale)
            {
                var scaleJobWrapper = new ScaleToZoomJobWrapper(mapLocatable, gameObject.transform, curveIndex,
                    minScaleMagnitude, maxScaleMagnitude);
                mapLocatable.RegisterMapLocatableComponent(scaleJobWrapper);
            }
            else
            {
                var scaleJobWrapper = new ScaleToRealWorldWrapper(mapLocatable, new()
                {
                    t = gameObject.transform,
                    offset = Vector3.one
                });
                mapLocatable.RegisterMapLocatableComponent(scaleJobWrapper);
            }
        }
    }
}
