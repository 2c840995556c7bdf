using System.Collections.Generic;
using System.Linq;
using _Absorber.Core;
using _Absorber.Core.Submodules.Primitives;
using AmplifyImpostors;
using Unity.Netcode;
using _Absorber.Infrastructure.Jobs.UpdateJobs.Interfaces;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.AddressableLoader;
using _Absorber.Core.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using _Absorber.Core.Extensions.TransformUtility;
using _Absorber.Core.Testing;
using System;
using Doozy.Runtime.Signals;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using ZLinq;

namespace _Absorber.Infrastructure.AbsorberApp.Model
{
    [AbsLog]
    [DisallowMultipleComponent]
    public class AbsorberModel : MonoBehaviour, IKillableComponent, IBoundsChecker
    {
        [field: SerializeField] public ModelType ModelType { get; private set; } = ModelType.None;
        [field: SerializeField] public BoxCollider BoxCollider { get; private set; }
        [field: SerializeField] public LODGroup LodGroup { get; private set; }

        private readonly Dictionary<OutlineRenderLayers, bool> _isOutlinedLookup = new();

        private Bounds _defaultBounds;

        private AddressableContentLoader _loader;
        private Animator _animator;
        private bool _forceLodOff;

        [field: SerializeField] private bool isBaked { get; set; }
        [field: SerializeField] public Transform TopAnchorPoint { get; private set; }
        [field: SerializeField] public Transform BottomAnchorPoint { get; private set; }
        [field: SerializeField] public Transform ForwardAnchorPoint { get; private set; }

        public AbsorberVisual VisualReference { get; private set; }

        public Bounds DefaultBounds
        {
            get
            {
                if (BoxCollider != null)
                {
                    _defaultBounds = new Bounds()
                    {
                        center = BoxCollider.center,
                        size = BoxCollider.size
                    };
                }

                return _defaultBounds;
            }
        }

        public Vector3 DefaultScaleBounds
        {
            get
            {
                var defaults = DefaultBounds;
                float[] v = new[] { defaults.size.x, defaults.size.y, defaults.size.z };

                var max = v.Max();

                v = v.Select(x =>
                {
                    float result = x < max * 0.75f ? max * 0.75f : x;
                    x = result;
                    return result;
                }).ToArray();
                return new(v[0], v[1], v[2]);
            }
        }

        public bool IsLoaded { get; private set; }

        private static ILogger Logger => _loggerLazy.Value;
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<AbsorberModel>);

        #if UNITY_EDITOR
        [RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (!_loggerLazy.IsValueCreated)
            {
                return;
            }
            _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<AbsorberModel>);
        }
        #endif
        
        private void Awake()
        {
            _animator = GetComponent<Animator>();
            if (_animator != null)
            {
                _animator.enabled = false;
            }

            if (!PlatformUtils.IsDedicatedServer)
                return;
            AmplifyImpostor amplifyImpostor = GetComponentInChildren<AmplifyImpostor>();
            if (amplifyImpostor == null) 
                return;
            amplifyImpostor.enabled = false;
        }

        private void OnDestroy()
        {
           if (_loader == null)
           {
               return;
           }
           _loader.Dispose();
           _loader.Loaded -= OnVisualLoaded;
        }

        private void OnEnable()
        {
            if (_animator != null)
            {
                _animator.enabled = true;
            }
        }

        private void OnDisable()
        {
            if (_animator != null)
            {
                _animator.enabled = false;
            }
        }

        public void Initialize(ModelData data)
        {
            if (PlatformUtils.IsDedicatedServer)
            {
                //Not content
                return;
            }
            _loader = gameObject.GetOrAddComponent<AddressableContentLoader>();
            _loader.Loaded += OnVisualLoaded;
            _loader.LoadContent(data.visual.AssetReference,transform);
            
            TopAnchorPoint.CopyFrom(data.Positions.TopAnchor);
            BottomAnchorPoint.CopyFrom(data.Positions.BottomAnchor);
            ForwardAnchorPoint.CopyFrom(data.Positions.ForwardAnchor);

            ModelType = data.type;
            BoxCollider.center = data.ModelBounds.Center;
            BoxCollider.size = data.ModelBounds.Size;
        }

        public void SetModelOutline(bool enableOutline, OutlineRenderLayers targetLayer = OutlineRenderLayers.Client)
        {
            _isOutlinedLookup[targetLayer] = enableOutline;
            if(!IsLoaded)
            {
                return;
            }
            SetOutlineModelState(targetLayer);
        }

        public void SetOwnerVisibility(bool active)
        {
            _forceLodOff = !active;
            BoxCollider.enabled = !_forceLodOff;
            if (LodGroup == null)
            {
                return;
            }
            LodGroup.ForceLOD(_forceLodOff ? LodGroup.lodCount : -1);
        }

        private void SetOutlineModelState(OutlineRenderLayers targetLayer)
        {
            if (!IsLoaded)
            {
                return;
            }

            foreach (var transform in this.transform.DescendantsAndSelf())
            {
                OutlineSignal.Process
                    .Send(new OutlineRendering() { RequestedState = _isOutlinedLookup[targetLayer], Layer = targetLayer, Owner = transform });
            }
        }

        private void OnVisualLoaded(AsyncOperationHandle handle)
        {
            var obj = handle.Result as GameObject;
            if (obj == null)
            {
                Logger.Error(this, $"Loaded content was null, cannot show visual");
                return;
            }

            if (!obj.TryGetComponent(out LODGroup lodGroup))
            {
                Logger.Error(this,$"Loaded content did not have a {typeof(LODGroup)} attached, recheck the asset reference used");
                return;
            }
            obj.transform.SetParent(transform);

            LodGroup = lodGroup;
            LodGroup.ForceLOD(_forceLodOff ? LodGroup.lodCount : -1);
            BoxCollider.enabled = !_forceLodOff;
            IsLoaded = true;
            foreach (var layer in _isOutlinedLookup.Keys.ToList())
            {
                SetModelOutline(_isOutlinedLookup[layer],layer);
            }

            VisualReference = obj.GetComponentInChildren<AbsorberVisual>();
        }

        void IKillableComponent.KillableAwake()
        {
            transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
        }

        void IKillableComponent.KillableDestroy()
        {
            transform.SetPositionAndRotation(Vector3.one * 1000,Quaternion.identity);
            transform.localScale = Vector3.one;
            _forceLodOff = false;
            if (LodGroup != null)
            {
                LodGroup.ForceLOD(-1);
            }
            if (BoxCollider != null)
            {
                BoxCollider.enabled = true;
            }
            foreach (var layer in _isOutlinedLookup.Keys.ToList())
            {
                SetModelOutline(false,layer);
            }
            _isOutlinedLookup.Clear();
            if (_animator != null)
            {
                _animator.Rebind(); //Reset the animator parameters on recycle
            }
        }
    }
}
