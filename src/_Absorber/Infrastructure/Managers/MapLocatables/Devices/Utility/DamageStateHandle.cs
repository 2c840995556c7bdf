/*
 * Tracks a device's damage state and shows it through a sprite, per-state particle effects and two
 * UnityEvents. Init binds the handle to a device, makes it follow the device's top anchor, and
 * subscribes to DamageStateUpdated. Each event flows through UpdateDamageState into the
 * DamageState setter. The setter fires the before-change event with the old value, stores the new
 * one and raises PropertyChanged. The component's own PropertyChanged listener then swaps the
 * sprite and fires DamageStateChanged. The killable lifecycle resets the state to 0, drops the
 * device subscription and clears the effects, so the next Init starts fresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Testing;
using _Absorber.Core.Utility.Audio;
using _Absorber.Infrastructure.AbsorberApp.Model;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Managers.Network.Render;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using UnityEngine.Events;
using ZLogger;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Utility
{
    [AbsLog]
    public class DamageStateHandle : MonoBehaviour, INotifyPropertyChanged, IKillableComponent
    {
        [SerializeField]
        private SpriteRenderer spriteRenderer;

        [SerializeField]
        private RenderLayerElement renderLayerElement;

        /// <summary>
        /// Receives the outgoing state, not the new one.
        /// </summary>
        [SerializeField]
        private UnityEvent<DamageState> DamageStateBeforeChanged = new();

        [SerializeField]
        private UnityEvent<DamageState> DamageStateChanged = new();

        private MatchPosition _matchPosition;
        /// <summary>
        /// One-shot and continuous particle instances per state, built on the first Init and nulled
        /// in KillableDestroy so the next Init rebuilds them.
        /// </summary>
        private Dictionary<DamageState, (ParticleSystem oneShot, ParticleSystem continues)> _visualEffectInstances;
        /// <summary>
        /// The full configured list, used for sprite and sound lookups by state.
        /// </summary>
        private List<DamageStateComponent.DamageStateStruct> _statesMapper;
        private AbsorberModel _absorberModel;
        private UniversalDevice _device;
        private DamageState _damageState;

        public bool IsElementRendering
        {
            get => renderLayerElement.RenderStatus;
            set => renderLayerElement.SetElementStatus(value, this);
        }

        public DamageState DamageState
        {
            get => _damageState;
            set
            {
                // Assigning the current value again raises no events.
                if (_damageState != value)
                {
                    DamageStateBeforeChanged?.Invoke(_damageState);
                    _damageState = value;
                    OnPropertyChanged(nameof(DamageState));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private static readonly ILogger Logger = ZLog.GetLogger<DamageStateHandle>();

        private void Awake()
        {
            // The MatchPosition must sit on the same object; it stays disabled until Init gives it
            // a target.
            _matchPosition = GetComponent<MatchPosition>();
            _matchPosition.enabled = false;
            PropertyChanged += DamageStateHandle_PropertyChanged;
        }

        public void Init(List<DamageStateComponent.DamageStateStruct> collection, UniversalDevice device, Vector3 matchPositionOffset)
        {
            // Headless runs return before any field is set, and the other entry points also return
            // early there.
            if (PlatformUtils.IsRunningHeadless) return;
            if (device == null) return;
            _device = device;
            _absorberModel = _device.RenderModel;
            renderLayerElement.SetElementParent(_device.RenderContainer.GetComponent<RenderLayerElement>());

            _matchPosition.MatchType = MatchLogic.TransformToTarget;
            // The handle follows the model's top anchor when a render model exists; otherwise it
            // follows the render container itself.
            var target = _device.RenderModel == null ? _device.RenderContainer.transform : _device.RenderModel.TopAnchorPoint.transform;
            _matchPosition.SetTarget(target, matchPositionOffset);
            _matchPosition.enabled = true;

            _device.EventHandler.SubscribeToEvent(EventType.DamageStateUpdated, OnDeviceDamaged);

            // The fallback search includes inactive children.
            if (spriteRenderer == null) spriteRenderer = GetComponentInChildren<SpriteRenderer>(true);

            // RebuildVfx reads _device and _absorberModel, so it must run after they are set
            // above. The ??= keeps existing effects when Init repeats without KillableDestroy.
            _visualEffectInstances ??= RebuildVfx(collection);

            UpdateSprite();
        }

        private Dictionary<DamageState, (ParticleSystem oneShot, ParticleSystem continues)> RebuildVfx(List<DamageStateComponent.DamageStateStruct> visCollection)
        {
            if (PlatformUtils.IsRunningHeadless) return null;
            var newDic = new Dictionary<DamageState, (ParticleSystem oneShot, ParticleSystem continues)>();
            foreach (var item in visCollection)
            {
                var state = item;
                ParticleSystem newParticleSystemOs = null;
                ParticleSystem newParticleSystemC = null;
                // States with neither particle get no entry, so playing or stopping them does
                // nothing.
                if (item.visualEffectOneShot.particle == null && item.visualEffectContinues.particle == null) continue;
                if (item.visualEffectOneShot.particle != null) newParticleSystemOs = UnityEngine.Object.Instantiate(item.visualEffectOneShot.particle, _device.RenderContainer.transform);
                if (item.visualEffectContinues.particle != null) newParticleSystemC = UnityEngine.Object.Instantiate(item.visualEffectContinues.particle, _device.RenderContainer.transform);
                if (_absorberModel != null)
                {
                    // Scale is the model's default bounds divided by the configured offset; bounds
                    // of 4 per axis with an offset of 2 give a scale of 2 per axis.
                    if (newParticleSystemOs != null) newParticleSystemOs.gameObject.transform.localScale = _absorberModel.DefaultScaleBounds / state.visualEffectOneShot.scaleOffset;
                    if (newParticleSystemC != null) newParticleSystemC.gameObject.transform.localScale = _absorberModel.DefaultScaleBounds / state.visualEffectContinues.scaleOffset;
                }

                // Two entries for the same state make Add throw ArgumentException.
                newDic.Add(item.state, (newParticleSystemOs, newParticleSystemC));
            }

            // Skipped entries stay in this list, so sprite and sound lookups still cover them.
            _statesMapper = visCollection;
            return newDic;
        }

        private void OnDeviceDamaged(AbsorberEventData eventData)
        {
            if (PlatformUtils.IsRunningHeadless) return;
            // A payload that is not a DamageState resets the state to 0.
            var damageState = (DamageState)0;
            if (eventData.Data is DamageState state)
            {
                damageState = state;
            }

            UpdateDamageState(damageState);
        }


        /// <summary>
        /// Only the self-subscription is removed here; the device event is dropped in
        /// KillableDestroy.
        /// </summary>
        public void OnDestroy()
        {
            PropertyChanged -= DamageStateHandle_PropertyChanged;
        }

        public void UpdateDamageState(DamageState message)
        {
            if (PlatformUtils.IsRunningHeadless) return;
            DamageState = message;
        }

        private void DamageStateHandle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PlatformUtils.IsRunningHeadless) return;
            if (e.PropertyName == "DamageState")
            {
                UpdateSprite();
                DamageStateChanged?.Invoke(DamageState);
            }
        }

        public void PlaySound(DamageState state)
        {
            if (PlatformUtils.IsRunningHeadless) return;
            // IndexOf returns -1 when no entry matches the state, and indexing with it throws;
            // unlike UpdateSprite, nothing catches that here.
            if (_statesMapper[_statesMapper.IndexOf((DamageStateComponent.DamageStateStruct)state)].audioClip != null)
            {
                StaticAudioPlayer.PlaySound(_statesMapper[_statesMapper.IndexOf((DamageStateComponent.DamageStateStruct)state)].audioClip, transform.position);
            }
        }

        private void UpdateSprite()
        {
            if (PlatformUtils.IsRunningHeadless) return;
            // Any lookup failure, such as a state with no entry, is swallowed and the previous
            // sprite stays.
            try
            {
                if (spriteRenderer != null && _statesMapper != null)
                {
                    spriteRenderer.sprite = _statesMapper[_statesMapper.IndexOf((DamageStateComponent.DamageStateStruct)DamageState)].sprite;
                }
            }
            catch
            {
                // ignored
            }
        }

        public void PlayOneShotThenContinues(DamageState state)
        {
            if (PlatformUtils.IsRunningHeadless) return;
            // Starts the effect sequence and returns at once without waiting for it.
            PlayVisualEffect(state).Forget();
        }

        private async UniTaskVoid PlayVisualEffect(DamageState state)
        {
            if (PlatformUtils.IsRunningHeadless) return;
            if (_visualEffectInstances.ContainsKey(state))
            {
                // The continuous effect starts here only after a one-shot, so a state with only a
                // continuous effect never plays through this path.
                if (_visualEffectInstances[state].oneShot != null)
                {
                    _visualEffectInstances[state].oneShot?.Play();
                    // Allows twice the one-shot's configured duration; a 1.5 s effect times out
                    // after 3 s.
                    float timeoutDuration = _visualEffectInstances[state].oneShot.main.duration * 2.0f;
                    try
                    {
                        // Polls every Update until the one-shot is destroyed or has stopped
                        // playing. Destroying this component cancels the wait, and Timeout throws
                        // if the limit passes first.
                        await UniTask.WaitUntil(() => _visualEffectInstances[state].oneShot == null ||
                                                      !_visualEffectInstances[state].oneShot.isPlaying,
                                PlayerLoopTiming.Update, this.destroyCancellationToken)
                            .Timeout(TimeSpan.FromSeconds(timeoutDuration));
                    }
                    catch (Exception e)
                    {
                        // Timeouts and cancellations both land here; the one-shot is stopped and
                        // the continuous effect still starts below.
                        Logger.ZLogError($"Animation OneShot VFX {_visualEffectInstances[state].oneShot} had been timed out after {timeoutDuration} Stopping it manually: {e}");
                        _visualEffectInstances[state].oneShot.Stop();
                    }
                    // The continuous effect follows the one-shot however it ended.
                    _visualEffectInstances[state].continues?.Play();
                }
            }
        }

        public void StopVisualEffect(DamageState state)
        {
            if (PlatformUtils.IsRunningHeadless) return;
            if (_visualEffectInstances.ContainsKey(state))
            {
                // Only the continuous effect is stopped; a running one-shot goes on.
                if (_visualEffectInstances[state].continues != null)
                {
                    _visualEffectInstances[state].continues?.Stop();
                }
            }
        }

        protected void OnPropertyChanged(string name)
        {
            // In headless runs no PropertyChanged events are raised, so the sprite and
            // DamageStateChanged never update there.
            if (PlatformUtils.IsRunningHeadless) return;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        void IKillableComponent.KillableStart()
        {
            // A reused instance starts back at state 0; the setter fires the before-change event
            // with the old state.
            if (DamageState != 0)
            {
                DamageState = 0;
                UpdateSprite();
            }
        }

        void IKillableComponent.KillableDestroy()
        {
            if (PlatformUtils.IsRunningHeadless) return;
            // The next Init subscribes again, so without this the handler would run twice per
            // event.
            if(_device != null) _device.EventHandler.UnsubscribeToEvent(EventType.DamageStateUpdated, OnDeviceDamaged);
            DamageState = 0;
            UpdateSprite();
            _matchPosition.enabled = false;
            renderLayerElement.SetElementStatus(true, this);
            // Nulling lets the ??= in the next Init build fresh effects for the new device.
            _visualEffectInstances = null;
            _absorberModel = null;
        }
    }
}
