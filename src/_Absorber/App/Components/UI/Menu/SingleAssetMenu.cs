/*
 * A pooled menu that fills a grid with buttons, drawn from a pool shared by every menu built with
 * the same button prefab. Awake resolves the position matcher, the shared pool and the grid layout
 * once. KillableAwake and KillableDestroy bracket each use of the menu: the first re-lays out the
 * grid and turns position matching on, and the second turns it off and clears callbacks and
 * lookups so the pooled menu can be reused. Buttons come either from raw text, sprite and
 * callback, or from an asset menu item whose update events keep its button in sync until the menu
 * is killed.
 */
using System;
using System.Collections.Generic;
using _Absorber.App.UI.VideoWindow;
using _Absorber.App.Visual.Abstractions;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Popup;
using _Absorber.Core.Utility;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using _Absorber.Infrastructure.Visual.Abstractions;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
namespace _Absorber.App.Components.UI.Menu
{
    [AbsLog]
    [RequireComponent(typeof(MatchPosition))]
    public class SingleAssetMenu : MonoBehaviour, IPooledMenu
    {
        [SerializeField] private GameObject buttonPrefab;

        [SerializeField] private GameObject gridTarget;

        /// <summary>
        /// Shared with other menus of the same prefab through ButtonPools; it stays null until
        /// Awake, which is why AddButtonToMenu reaches it through ?.
        /// </summary>
        [NonSerialized] private KillableComponentControllerPool _buttonPool;

        /// <summary>
        /// Layout component on gridTarget, refreshed after each added button and whenever the menu
        /// is woken.
        /// </summary>
        [NonSerialized] private IGridCollection _targetCollection;

        [NonSerialized] private MatchPosition _matchPosition;

        /// <summary>
        /// Lookup to map button identifiers to button game objects.
        /// </summary>
        private readonly Dictionary<string, GameObject> _buttonLookup = new();


        /// <summary>
        /// Any invocation of event callbacks to receive updates from the owning <see cref="IAssetMenuItem"/> by invoking the
        /// <see cref="IAssetMenuItem.OnButtonUpdated"/> event.
        /// </summary>
        [NonSerialized]
        private readonly List<KeyValuePair<IAssetMenuItem.UpdateButtonEvent, IAssetMenuItem.UpdateButtonEvent>>
            _eventSubscriptions = new();

        [SerializeField] private UnifiedVideoWindow _videoWindow;

        /// <summary>
        /// Static so that every menu built from the same button prefab reuses one pool instead of
        /// creating its own; keyed by the prefab asset.
        /// </summary>
        private static readonly Dictionary<GameObject, KillableComponentControllerPool>
            ButtonPools = new();

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<SingleAssetMenu>());

        private static ILogger Logger
        {
            get { return _loggerLazy.Value; }
        }

        /// <summary>
        /// Invoked when this menu receives a user input. 
        /// </summary>
        public Action OnMenuInteracted;

        public IReadOnlyDictionary<string, GameObject> ButtonLookup
        {
            get { return _buttonLookup; }
        }

        #region IPooledMenu

        public event IKillable.KillHandler OnKill;
        public GameObject OwnerObject
        {
            get { return this.gameObject; }
        }

        public UnifiedVideoWindow VideoWindow
        {
            get { return _videoWindow; }
        }

        #endregion

        public MatchPosition MatchPosition
        {
            get { return _matchPosition; }
        }

        /// <summary>
        /// Runs before scenes load at the start of each play session; if a logger was already
        /// created in an earlier run, the lazy is replaced so the next Logger access builds a fresh
        /// one instead of reusing the static value.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<SingleAssetMenu>());
            }
        }

        /// <summary>
        /// Requires buttonPrefab and gridTarget to be assigned, and gridTarget to carry an
        /// IGridCollection, since the collection is later used without a null check.
        /// </summary>
        private void Awake()
        {
            _matchPosition = GetComponent<MatchPosition>();
            // The first menu with a given prefab creates and registers the pool; later menus with
            // that prefab take it from the dictionary.
            if (!ButtonPools.TryGetValue(buttonPrefab, out _buttonPool))
            {
                _buttonPool = new KillableComponentControllerPool(5, buttonPrefab, objectName: buttonPrefab.name);
                ButtonPools[buttonPrefab] = _buttonPool;
            }

            _targetCollection = gridTarget.GetComponent<IGridCollection>();
        }

        /// <summary>
        /// Called when the menu is brought into use, undoing the disabling of position matching
        /// done in KillableDestroy.
        /// </summary>
        void IKillableComponent.KillableAwake()
        {
            _targetCollection.UpdateCollection();
            _matchPosition.enabled = true;
        }

        void IKillableComponent.KillableDestroy()
        {
            _matchPosition.enabled = false;

            // OnKill is raised before it is cleared, so the per-item handlers added in
            // AddButtonToMenu(IAssetMenuItem) still get to unsubscribe from their items; clearing
            // afterwards means the next use of this pooled menu starts with no stale listeners.
            OnKill?.Invoke(this);
            OnKill = null;
            OnMenuInteracted = null;
            foreach (var buttonEvent in _eventSubscriptions)
            {
                var subscription = buttonEvent.Key;
                subscription -= buttonEvent.Value;
            }

            _videoWindow.KillableDestroy();

            _eventSubscriptions.Clear();
            _buttonLookup.Clear();
        }

        /// <summary>
        /// Add a button to the menu.
        /// </summary>
        /// <param name="buttonText">The text to display on the button.</param>
        /// <param name="buttonImage">Optional. The image to display on the button.</param>
        /// <param name="initState">Initial toggle state of button. This method should not trigger onPressAction.</param>
        /// <param name="onPressAction">The method to invoke when the button is interacted with.</param>
        /// <returns></returns>
        public IGenericButton AddButtonToMenu(string buttonText = "", Sprite buttonImage = null,
            bool initState = false,
            Action<bool> onPressAction = null)
        {
            // Yields null both when Awake has not yet set the pool and when the pool returns
            // nothing; callers must handle a null button.
            var buttonInstance = _buttonPool?.Get(this);
            if (buttonInstance == null)
            {
                Logger.Error(this, "Got a null button to add to menu!");
                return null;
            }

            var genericButton = buttonInstance.GetComponent<IGenericButton>();

            // Only non-empty text renames the instance, so a pooled button given empty text keeps
            // whatever name it already had.
            if (!string.IsNullOrEmpty(buttonText))
            {
                buttonInstance.name = "Button: " + buttonText;
            }

            genericButton.SetText(buttonText);
            genericButton.SetImage(buttonImage);
            // onPressAction may be null, and adding null leaves the event unchanged. The second
            // handler reports every click to OnMenuInteracted whatever the toggle value.
            genericButton.OnButtonClick += onPressAction;
            genericButton.OnButtonClick += b =>
            {
                OnMenuInteracted?.Invoke();
            };
            genericButton.IsToggled = initState;
            // Parenting with worldPositionStays false and then zeroing the local pose places the
            // button at the grid origin before the collection is updated.
            buttonInstance.transform.SetParent(gridTarget.transform, false);
            buttonInstance.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
            _targetCollection.UpdateCollection();
            return genericButton;
        }

        /// <summary>
        /// Builds the button from the item's current name, sprite and state, then subscribes a
        /// handler so later item updates change this button.
        /// </summary>
        public void AddButtonToMenu(IAssetMenuItem item)
        {
            var button = AddButtonToMenu(item.ItemName, item.ItemSprite, item.GetCurrentState(), item.OnTogglePressed);

            if (button == null)
            {
                return;
            }

            // Each flag is tested on its own, so one update can change several properties.
            // Example: b = Text | On sets the text and toggles the button on, leaving sprite and
            // enabled state alone. If On and Off are both set, Off runs last and the button ends
            // untoggled; in the same way SetDisabled wins over SetEnabled.
            var buttonEvent = new IAssetMenuItem.UpdateButtonEvent((targetItem, b) =>
            {
                if ((b & IAssetMenuItem.ButtonUpdateValueType.Text) ==
                    IAssetMenuItem.ButtonUpdateValueType.Text)
                {
                    button.SetText(targetItem.ItemName);
                }

                if ((b & IAssetMenuItem.ButtonUpdateValueType.Sprite) ==
                    IAssetMenuItem.ButtonUpdateValueType.Sprite)
                {
                    button.SetImage(targetItem.ItemSprite);
                }

                if ((b & IAssetMenuItem.ButtonUpdateValueType.On) ==
                    IAssetMenuItem.ButtonUpdateValueType.On)
                {
                    button.IsToggled = true;
                }

                if ((b & IAssetMenuItem.ButtonUpdateValueType.Off) ==
                    IAssetMenuItem.ButtonUpdateValueType.Off)
                {
                    button.IsToggled = false;
                }

                if ((b & IAssetMenuItem.ButtonUpdateValueType.SetEnabled) ==
                    IAssetMenuItem.ButtonUpdateValueType.SetEnabled)
                {
                    button.Enable();
                }

                if ((b & IAssetMenuItem.ButtonUpdateValueType.SetDisabled) ==
                    IAssetMenuItem.ButtonUpdateValueType.SetDisabled)
                {
                    button.Disable();
                }
            });

            item.OnButtonUpdated += buttonEvent;

            // The handler captures both item and button; removing it when the menu is killed stops
            // the item from updating this button afterwards.
            OnKill += i =>
            {
                item.OnButtonUpdated -= buttonEvent;
            };

            // Applied after subscribing, so a later SetEnabled update from the item can still
            // enable the button.
            if (!item.IsToggleEnabled)
            {
                button.Disable();
            }
        }

        /// <summary>
        /// Forwards the locatable to the video window, which must be assigned in the inspector.
        /// </summary>
        public void Initialize(UniversalMapLocatable mapLocatable)
        {
            _videoWindow.Initialize(mapLocatable);
        }
    }
}
