/*
 * UniversalMapLocatable extends the base map locatable with a per-instance lookup keyed by type,
 * which holds registered components and CachedValue<T> wrappers side by side. It also offers a
 * fully-built signal that late subscribers receive at once, context-menu settings copied from a
 * factory blueprint, and a location update that can go through a network bridge. Start routes both
 * the ReceiveKill and SendKill events to CallKill. CallKill cancels the current kill token,
 * notifies listeners, deselects the object, disposes and clears the lookup, resets the handlers
 * and moves the containers to a fixed offset, so the object can be shown again later without
 * leftover state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.AbsorberApp.Model;
using _Absorber.Infrastructure.InputManager.Handlers;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Infrastructure.Managers.Selection;
using _Absorber.Infrastructure.UI.ContextMenu;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Locatable
{
    [AbsLog]
    public class UniversalMapLocatable :
        MapLocatable,
        IKillable
    {
        /// <summary>
        /// Kill moves the chaser objects' world positions and the render container's local position
        /// to (10000, 10000, 10000).
        /// </summary>
        private static readonly Vector3 VisualOffset = Vector3.one * 10000;

        // ReSharper disable once LocalVariableHidesMember
        private static Lazy<ILogger> _loggerLazy =
            new(() => ZLog.GetLogger<UniversalMapLocatable>());

        [SerializeField] 
        private GameObject uiContainer;
        
        [SerializeField] 
        private GameObject renderContainer;

        [SerializeField] 
        private GameObject chaserContainer;
        
        [SerializeField] 
        private GameObject chaserTarget;

        [SerializeField] 
        private GameObject componentContainer;
        
        [SerializeField] 
        private AbsorberEventHandler eventHandler;
        
        [SerializeField] 
        private MapLocatablePointerHandler pointerHandler;

        [SerializeField]
        private UniversalNetworkedMapLocatableBridge networkBridge;

        /// <summary>
        /// Zero means no id has been assigned yet; see the InstanceGuid getter.
        /// </summary>
        private long _instanceGuid;

        /// <summary>
        /// One entry per key type: components are stored under typeof(T) and cached values under
        /// typeof(CachedValue&lt;T&gt;), so registering the same T twice collides.
        /// </summary>
        private readonly Dictionary<Type, object> _componentLookup = new();

        public Dictionary<string, object> metadata = new();
        /// <summary>
        /// Replaced on every kill, so each life of the object gets its own token.
        /// </summary>
        private CancellationTokenSource _killSource = new();

        public GameObject UIContainer => uiContainer;

        public GameObject RenderContainer => renderContainer;

        public GameObject ChaserContainer => chaserContainer;

        public GameObject ChaserTarget => chaserTarget;
        public GameObject ComponentContainer => componentContainer;

        /// <summary>
        /// determines whether or not this goes through the server.
        /// Use <see cref="networkBridge" /> to perform more caution for networked objects.
        /// </summary>
        public bool HasNetworkBridge => networkBridge != null;

        public UniversalNetworkedMapLocatableBridge? NetworkBridge => networkBridge;

        public List<IContextMenuOption>? AdditionalContextOptions { get; private set; }
        public ContextOptionGroup? MapLocatableContextOptions { get; private set; }
        public bool UseDefaultContextOptions { get; private set; }
        public AbsorberEventHandler EventHandler => eventHandler;
        public MapLocatablePointerHandler PointerHandler => pointerHandler;

        public RenderLayerElement? PrimaryRenderLayerElement { get; private set; }

        public AbsorberModel? RenderModel { get; set; }

        public long InstanceGuid
        {
            get
            {
                // Zero counts as unset, so setting InstanceGuid to 0 makes the next read generate
                // a new random id.
                if (_instanceGuid != 0)
                    return _instanceGuid;

                _instanceGuid = ConversionHelper.GetRandomLongGuid();
                return _instanceGuid;
            }
            set => _instanceGuid = value;
        }

        private event FullyBuilt? OnFullyBuiltInternal;

        private event ContextActionTriggered? OnContextActionInternal;

        public GameObject OwnerObject => gameObject;
        /// <summary>
        /// A token read before a kill is cancelled by that kill; read it again afterwards to get
        /// the next life's token.
        /// </summary>
        public CancellationToken OnKillCancellationToken => _killSource.Token;

        public void UpdateMapLocatableCachedValue<T>(T value) where T : IEquatable<T>
        {
            // Updates LastKnownValue in place when a wrapper exists, otherwise adds a new wrapper
            // holding the value.
            if (this.TryGetMapLocatableCachedValue<T>(out var cachedValue))
                cachedValue.LastKnownValue = value;
            else
                AddMapLocatableCachedValue(value);
        }

        public event IKillable.KillHandler? OnKill;

        public override void Awake()
        {
            base.Awake();

            // RenderContainer must be assigned; when it has no RenderLayerElement,
            // PrimaryRenderLayerElement stays null.
            if (RenderContainer.TryGetComponent<RenderLayerElement>(out var renderElement))
            {
                PrimaryRenderLayerElement = renderElement;
            }
        }
        
        public void Start()
        {
            // Both the received and the sent kill event run the same cleanup.
            eventHandler.SubscribeToEventPersistant(Core.Events.EventType.ReceiveKill, CallKill);
            eventHandler.SubscribeToEventPersistant(Core.Events.EventType.SendKill, CallKill);
        }

        public bool IsFullyBuilt { get; private set; }

        public event FullyBuilt? OnFullyBuilt
        {
            add
            {
                // When the Unity object is already destroyed, the handler is dropped and never
                // called.
                if (gameObject == null) return; //~hack

                // Once built, a new handler runs at once and synchronously and is not stored, so
                // it is never called twice.
                if (IsFullyBuilt)
                    value();
                else
                    OnFullyBuiltInternal += value;
            }
            remove => OnFullyBuiltInternal -= value;
        }

        public event ContextActionTriggered? OnContextAction
        {
            add => OnContextActionInternal += value;
            remove => OnContextActionInternal -= value;
        }

        public void SetFullyBuilt()
        {
            IsFullyBuilt = true;
            // The list is cleared after the invoke, so each queued handler runs at most once per
            // build.
            OnFullyBuiltInternal?.Invoke();
            OnFullyBuiltInternal = null;
        }

        public void ActivateContextAction()
        {
            OnContextActionInternal?.Invoke();
        }

        public MapLocatableFactoryBlueprint? baseBlueprint { get; private set; }

        public void SetConstructionBlueprint(MapLocatableFactoryBlueprint blueprint)
        {
            baseBlueprint = blueprint;
            // Each call overwrites the three context settings with the blueprint's values.
            AdditionalContextOptions = blueprint.AdditionalContextOptions;
            UseDefaultContextOptions = blueprint.UseDefaultContextOptions;
            MapLocatableContextOptions = blueprint.MapLocatableContextOptions;
        }

        /// <summary>
        /// Register a component to the lookup, keyed by its type.
        /// If a component of that type is already registered, it is only replaced (and disposed)
        /// when <paramref name="overrideComponent"/> is set.
        ///
        /// See <see cref="TryGetMapLocatableComponent{T}"/> for reading registered components.
        /// </summary>
        public void RegisterMapLocatableComponent<T>(
            T component,
            bool overrideComponent = false) where T : class
        {
            var type = typeof(T);

            // TryAdd succeeds only when no entry of this type exists yet.
            if (_componentLookup.TryAdd(type, component))
                return;
            
            if (overrideComponent)
            {
                // The previous entry is disposed before it is replaced, and only when it
                // implements IDisposable.
                if (_componentLookup[type] is IDisposable disposable) disposable.Dispose();

                _componentLookup[type] = component;
                return;
            }

            throw new ArgumentException("There is already a component of type type associated with this maplocatable!");
        }

        private CachedValue<T> AddMapLocatableCachedValue<T>(T value) where T : IEquatable<T>
        {
            var type = typeof(CachedValue<T>);

            // Callers such as UpdateMapLocatableCachedValue check for an existing wrapper first,
            // so this throws only on a direct duplicate add.
            if (_componentLookup.ContainsKey(type))
                throw new ArgumentException("There is already a cached value of type type associated with this maplocatable!");

            var cachedValue = new CachedValue<T>(value);
            _componentLookup.Add(type, cachedValue);
            return cachedValue;
        }

        /// <summary>
        /// Removes the reference to the component in the lookup, without disposing.
        /// </summary>
        public bool DeregisterMapLocatableComponent<T>(T component) where T : class
        {
            // The entry is removed by the type T alone; the passed instance is not compared with
            // the stored one.
            return _componentLookup.Remove(typeof(T));
        }

        public bool RemoveMapLocatableCachedValue<T>() where T : IEquatable<T>
        {
            return _componentLookup.Remove(typeof(CachedValue<T>));
        }

        /// <summary>
        /// Attempt to read a registered component. If it doesn't appear, return false.
        /// See <see cref="RegisterMapLocatableComponent{T}"/> for registering components.
        /// </summary>
        public bool TryGetMapLocatableComponent<T>([NotNullWhen(true)] out T component) where T : class
        {
            component = null!;

            if (!_componentLookup.TryGetValue(typeof(T), out var obj))
                return false;

            if (obj is not T typeObj)
                throw new ArgumentException(
                    "The MapLocatableComponent of type T has a MonoBehaviour of type GetType associated with it!");

            component = typeObj;
            return true;
        }

        public bool TryGetMapLocatableCachedValue<T>(out CachedValue<T> value) where T : IEquatable<T>
        {
            value = null!;

            if (!_componentLookup.TryGetValue(typeof(CachedValue<T>), out var obj))
                return false;

            if (obj is not CachedValue<T> typeValue) throw new ArgumentException("The MapLocatable CachedValue of type T is not present in the lookup table!");

            value = typeValue;
            return true;
        }

        public CachedValue<T> GetOrCreateMapLocatableCachedValue<T>() where T : IEquatable<T>
        {
            if (!_componentLookup.TryGetValue(typeof(CachedValue<T>), out var obj))
                return AddMapLocatableCachedValue(default(T));
            
            if (obj is not CachedValue<T> typeValue) throw new ArgumentException("The MapLocatable CachedValue of type T is not present in the lookup table!");

            return typeValue;
        }

        public IEnumerable<T> GetMapLocatableComponents<T>()
        {
            // Scans every entry, cached-value wrappers included, and matches by runtime type, so
            // asking for IDisposable returns each disposable entry whatever key it was stored
            // under.
            return _componentLookup.Values.OfType<T>();
        }

        public void UpdateLocationOnMap(NetworkLocation location, bool networked)
        {
            // Without the networked flag or a bridge, the location is set locally through the base
            // class; otherwise the bridge teleports the object and MapCoords is not set here.
            if (!networked || networkBridge == null)
            {
                base.UpdateLocationOnMap((Location)location);
                return;
            }

            networkBridge.TeleportMapLocatable((Location)location);
        }

        protected virtual void CallKillInternal()
        {
        }

        private void CallKill(AbsorberEventData arg)
        {
            // Cleared first so the object reports itself as not built while the rest of the
            // cleanup runs.
            IsFullyBuilt = false;
            // Cancels tokens handed out during this life, then creates a fresh source for the next
            // one.
            _killSource.Cancel();
            _killSource = new CancellationTokenSource();

            // Listeners run before the lookup is disposed and cleared, so they can still read
            // components.
            OnKill?.Invoke(this);

            MonoBehaviourSingleton<SelectionManager>.Instance.DeselectItem(this);
            MonoBehaviourSingleton<SelectionManager>.Instance.ClearSelectableUpdates(this);

            //implement via overriding in child classes and calling the base class
            CallKillInternal();

            // Each entry that implements IDisposable is disposed, cached values included;
            // CallKillInternal above runs before this, so overrides still see the full lookup.
            foreach (var keyValue in _componentLookup)
            {
                if (keyValue.Value is IDisposable disposable)
                    disposable.Dispose();
            }

            // Cleared after the loop, since a dictionary cannot be changed while it is enumerated.
            _componentLookup.Clear();
            
            LocatableProperties.ClearProperties();
            eventHandler.ResetHandler();
            pointerHandler.ResetHandler();
            OnFullyBuiltInternal = null;
            OnContextActionInternal = null;

            // Kill listeners are dropped, so anything that wants the next kill must subscribe
            // again.
            OnKill = null;
            //Don't want weird residual stuff happening when this gets re-rendered.
            chaserTarget.transform.position = VisualOffset;
            chaserContainer.transform.position = VisualOffset;
            // Besides the offset, rotation and scale are reset to identity and one.
            renderContainer.transform.SetLocalPositionAndRotation(VisualOffset, Quaternion.identity);
            renderContainer.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// The logger is created on first use.
        /// </summary>
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Runs at subsystem registration, so a logger created during an earlier play session
            // is replaced by a new lazy wrapper.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<UniversalMapLocatable>());
        }

        public delegate void ContextActionTriggered();

        public delegate void FullyBuilt();
    }
}
