/*
 * Shows a device's damage state on non-headless instances. For each device it takes a pooled
 * DamageStateHandle, parents it under the device's UI container and initialises it with the
 * configured visuals and offset. It then updates the handle every time the device raises a
 * DamageStateChange event. The nested structs describe the sprite, effects and sound for each
 * damage state.
 */
#region

using System;
using System.Collections.Generic;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Utility;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Blueprint;
using UnityEngine;
using UnityEngine.Events;
using EventType = _Absorber.Core.Events.EventType;

#endregion

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components
{
    [CreateAssetMenu(fileName = "DamageStateComponent",
        menuName = "ScriptableObjects/Factory/DeviceComponents/DamageStateComponent", order = 1)]
    public class DamageStateComponent : DeviceComponent
    {
        /// <summary>
        /// Entries are identified by their state alone, as DamageStateStruct equality only compares
        /// state.
        /// </summary>
        [SerializeField] private List<DamageStateStruct> visualMap = new();
        [SerializeField] private DamageStateHandle damageStatePrefab;
        [SerializeField] private int prefabPrewarm;
        /// <summary>
        /// Default lift of 0.035 on Y, passed unchanged to the handle's Init.
        /// </summary>
        [SerializeField] private Vector3 matchPositionOffset = new(0, 0.035f, 0);
        private KillableComponentPool<DamageStateHandle> _prefabPool;

        public override void InitComponent(DeviceFactoryBlueprint deviceBlueprint, UniversalDevice device)
        {
            // Headless instances do not render, so they get no handle; a null device is also
            // skipped.
            if (PlatformUtils.IsRunningHeadless || device == null)
                return;
            // The pool is built on first use and shared by every device this asset initialises. It
            // pre-creates prefabPrewarm instances and is named after the asset.
            _prefabPool ??=
                new KillableComponentPool<DamageStateHandle>(prefabPrewarm, damageStatePrefab.gameObject, objectName: name);
            // The handle goes back to the pool when the device is killed.
            var stateHandler = _prefabPool.GetWithReleaseOnKill(device);
            stateHandler.transform.SetParent(device.UIContainer.transform);
            stateHandler.Init(visualMap, device, matchPositionOffset);
            device.EventHandler.SubscribeToEvent(EventType.DamageStateChange,
                eventData =>
                {
                    // Event data that is not a DamageState is shown as NoDamage.
                    var damageState = DamageState.NoDamage;
                    if (eventData.Data is DamageState state) damageState = state;

                    stateHandler.UpdateDamageState(damageState);
                });
        }

        #region Nested Structs

        [Serializable]
        public struct DamageStateStruct : IEquatable<DamageStateStruct>, IEquatable<DamageState>
        {
            public DamageState state;
            public Sprite sprite;
            public ParticleObject visualEffectOneShot;
            public ParticleObject visualEffectContinues;
            public AudioClip audioClip;

            /// <summary>
            /// Sprite, effects and audio are ignored, so two entries with the same state count as
            /// equal.
            /// </summary>
            public bool Equals(DamageStateStruct other)
            {
                return state == other.state;
            }

            public bool Equals(DamageState other)
            {
                return state == other;
            }

            public static implicit operator DamageState(DamageStateStruct d) { return d.state; }
            /// <summary>
            /// A struct made from a bare DamageState has null sprite, effects and audio clip.
            /// </summary>
            public static implicit operator DamageStateStruct(DamageState d) { return new DamageStateStruct { state = d }; }
        }

        [Serializable]
        public struct ParticleObject
        {
            public ParticleSystem particle;
            public float scaleOffset;
        }

        #endregion
    }
}
