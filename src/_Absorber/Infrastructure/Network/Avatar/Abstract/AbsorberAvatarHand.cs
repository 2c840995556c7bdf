/*
 * Networked avatar hand that exposes its wrist, palm, finger roots and renderer, with visibility
 * synced through a network bool that only the owner writes. The renderer starts disabled in Awake.
 * On spawn the owner stays hidden, non-owners show the already synced value, and every later
 * change is forwarded to onRenderStateChange. InitHand then splits by ownership: non-owners also
 * toggle the renderer on each change, and subclasses add per-side setup through two virtual init
 * hooks.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.Utils;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.OdinInspector;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.Infrastructure.Network.Avatar.Abstract
{
    [AbsLog]
    public abstract class AbsorberAvatarHand : AbsNetworkBehaviour, IAbsorberAvatarHand
    {
        [SerializeField] private IAbsorberAvatarHand.HandType handType;
        [SerializeField] private Transform wrist;
        [SerializeField] private Transform palm;

        [Title("Fingers")]
        [SerializeField] private Transform thumbRoot;
        [SerializeField] private Transform indexRoot;
        [SerializeField] private Transform middleRoot;
        [SerializeField] private Transform ringRoot;
        [SerializeField] private Transform pinkyRoot;

        [Title("Render")]
        [SerializeField] private Renderer handRenderer;


        public IAbsorberAvatarHand.HandType Handedness => handType;
        public Transform Wrist => wrist;
        public Transform Palm => palm;
        public Transform ThumbRoot => thumbRoot;
        public Transform IndexRoot => indexRoot;
        public Transform MiddleRoot => middleRoot;
        public Transform RingRoot => ringRoot;
        public Transform PinkyRoot => pinkyRoot;
        public Renderer HandRenderer => handRenderer;
        public UnityEvent<bool> onRenderStateChange = new();
        /// <summary>
        /// True when the network variable is missing or set. With its default of false and no owner
        /// write, it reads false.
        /// </summary>
        public bool CurrentRenderState => RenderState == null || RenderState.Value;

        /// <summary>
        /// Readable by everyone and writable only by the owning client. It starts false, so hands
        /// stay hidden until the owner sets it.
        /// </summary>
        protected NetworkVariable<bool> RenderState = new(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
        /// <summary>
        /// Identity unless a subclass overrides it.
        /// </summary>
        public virtual Quaternion RotationOffset => Quaternion.identity;

        public virtual void Awake()
        {
            handRenderer.enabled = false;
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            // The owner starts hidden again on spawn; non-owners apply the already synced value
            // here because they only react to later changes.
            handRenderer.enabled = !IsOwner && RenderState.Value;
            // Forwards every change to onRenderStateChange, for the owner and for non-owners
            // alike.
            RenderState.OnValueChanged += OnValueChanged;
            // Fire-and-forget: spawn does not wait for the per-side init to finish.
            InitHand().Forget();
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();

            // Failures while unhooking are only logged, so despawn still completes.
            try
            {
                onRenderStateChange.RemoveAllListeners();
                // Assigning null drops every handler, including UpdateHandVisuals added in
                // InitHand, so a respawn starts with no subscribers.
                RenderState.OnValueChanged = null;
            }
            catch (Exception e)
            {
                Logger.Warning(this, $"{e}");
            }
        }

        private void OnValueChanged(bool previousValue, bool newValue)
        {
            onRenderStateChange?.Invoke(newValue);
        }

        public async UniTaskVoid InitHand()
        {
            if (!IsOwner)
            {
                // Only non-owners mirror the value into the renderer. The owner's renderer keeps
                // the hidden state set on spawn unless a subclass changes it.
                RenderState.OnValueChanged += UpdateHandVisuals;
                await InitHandForOthers();
                return;
            }

            await InitHandForOwner();
        }

        protected virtual UniTask InitHandForOthers()
        {
            return UniTask.CompletedTask;
        }

        protected virtual UniTask InitHandForOwner()
        {
            return UniTask.CompletedTask;
        }

        protected virtual void UpdateHandVisuals(bool previousValue, bool newValue)
        {
            handRenderer.enabled = newValue;
        }

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<AbsorberAvatarHand>);

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        [UsedImplicitly]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Replaces a logger built in an earlier play session so it is fetched again.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<AbsorberAvatarHand>);
            }
        }
    }
}
