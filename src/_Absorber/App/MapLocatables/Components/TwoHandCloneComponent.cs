/*
 * A factory component that adds a two-hand grab-and-clone behaviour, of a configurable type, to
 * each ObjectManipulator under a map locatable. Each behaviour is given the blueprint, the
 * locatable, the blueprint's visual asset reference, the tooltip prefab and the action sound. Each
 * one is destroyed when the locatable is killed.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.App.MapLocatables.Components
{
    [AbsLog("")]
    [CreateAssetMenu(fileName = "TwoHandCloneComponent", menuName = "ScriptableObjects/Factory/TwoHandCloneComponent")]
    public class TwoHandCloneComponent : MapLocatableComponent
    {
        /// <summary>
        /// This must be a Component type implementing ITwoHandGrabAndClone; otherwise the cast in
        /// InitComponent throws. Unity does not serialize System.Type fields, so it has to be set
        /// from code.
        /// </summary>
        public Type twoHandGrabBehavior;
        public GameObject tooltipPrefab;
        public AudioClip ActionSound;
        
        private bool IsValidType()
        {
            // GetInterface matches the interface by its simple name. A null type throws here.
            return twoHandGrabBehavior.GetInterface(nameof(ITwoHandGrabAndClone)) != null;
        }

        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            // By default GetComponentsInChildren includes the root and skips inactive objects, so
            // manipulators on disabled children get no behaviour.
            var components = mapLocatable.GetComponentsInChildren<ObjectManipulator>();
            foreach (var comp in components)
            {
                var go = comp.gameObject;
                // If the behaviour is already present it is reused and initialised again, and a
                // warning is logged.
                if (!go.TryGetComponent(twoHandGrabBehavior, out var grabMono))
                {
                    grabMono = comp.gameObject.AddComponent(twoHandGrabBehavior);
                }
                else
                {
                    Logger.Warning(this, $"Multiple TwoHandGrabAndClones on object {go.name}({mapLocatable.GetInstanceID()})");
                }
                
                var iGrabAndClone = (ITwoHandGrabAndClone)grabMono;

                iGrabAndClone.Init(blueprint, mapLocatable, blueprint.ModelData.visual.AssetReference, tooltipPrefab, ActionSound);
                // Each manipulator adds its own OnKill handler, which destroys only the behaviour
                // captured for that manipulator.
                mapLocatable.OnKill += _ => { UnityEngine.Object.Destroy(grabMono); };
            }
        }
        
        #region Logging

        private static ILogger Logger => _loggerLazy.Value;
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<TwoHandCloneComponent>());

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated) _loggerLazy = new(() => ZLog.GetLogger<TwoHandCloneComponent>()); //If Not Lazy loaded, then we should re-initiate the log to reflect the changes made in editor values
        }
        
        #endregion
    }
}
