/*
 * Builds and maintains a UI list of map locatables, split into a "Devices" group and a "Map
 * Locatables" group inside a content populator. Awake creates the two groups. Start waits for the
 * active map to load, adds an entry for each device and map locatable, then once per second
 * removes entries whose id is gone, adds missing ones and refreshes their text with battery level.
 * Dictionaries keyed by InstanceGuid link each entry to its item id, its locatable and its content
 * item. Right-clicking an entry opens context options for that locatable, and a confirmation popup
 * guards deleting all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.App.Utility.UI;
using _Absorber.App.Visual.Abstractions;
using _Absorber.Core.Comparer;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Popup;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.Infrastructure.Managers.Device;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Popup;
using _Absorber.Infrastructure.UI.ContextMenu;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using _Absorber.Infrastructure.Visual.Abstractions;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ZLogger;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.MapLocatable
{
    [AbsLog("")]
    public class ActiveMapLocatableMenu : MonoBehaviour
    {
        [Tooltip("Prefab used for a group of elements")]
        [SerializeField]
        private InterfaceReference<IGenericButton> groupButtonPrefab;

        [Tooltip("Prefab used for elements")]
        [SerializeField]
        private UIClientSingleAssetMenu itemButtonPrefab;

        [SerializeField]
        private InterfaceReference<IContentPopulator> contentPopulator;

        [SerializeField]
        private ContextOptionGroup _contextOptions;

        /// <summary>
        /// All three tables are keyed by InstanceGuid. The name table stores that same guid as
        /// text, which CreateEntry uses as the item id and RemoveEntry passes to RemoveFromGroup.
        /// </summary>
        private readonly Dictionary<long, string> _locatableToNameLookup = new();
        private readonly Dictionary<long, UniversalMapLocatable> _locatableToInstanceLookup = new();
        private readonly Dictionary<long, ContentItem> _locatableToContent = new();

        /// <summary>
        /// These hold the group names set in Awake, which serve as the group ids for adding items
        /// to and removing items from the populator.
        /// </summary>
        private string _mapLocatableIdentifier;
        private string _deviceIdentifier;

        private readonly IComparer<string> _comparer = new AlphabeticalComparer();

        #region Logging Data

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<ActiveMapLocatableMenu>);

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<ActiveMapLocatableMenu>);
        }

        #endregion

        private void Awake()
        {
            // Both groups use the same group prefab and the same alphabetical comparer. Each
            // group's display name doubles as its identifier.
            var mapLocatableGroup = new ContentGroupCreationArguments((IContentItemBehavior)groupButtonPrefab.Value, "Map Locatables",
                comparer: _comparer);
            var deviceGroup =
                new ContentGroupCreationArguments(
                    (IContentItemBehavior)groupButtonPrefab.Value, "Devices", comparer: _comparer);

            _mapLocatableIdentifier = mapLocatableGroup.Name;
            _deviceIdentifier = deviceGroup.Name;

            contentPopulator.Value.AddGroup(deviceGroup);
            contentPopulator.Value.AddGroup(mapLocatableGroup);
        }

        private void Start()
        {
            StartAsync(destroyCancellationToken).Forget();
        }

        /// <summary>
        /// The cancellation check covers a token that is cancelled just as the wait completes.
        /// Devices are added before map locatables. After that, the loop keeps polling until
        /// destroyCancellationToken cancels the one-second delay.
        /// </summary>
        private async UniTaskVoid StartAsync(CancellationToken token)
        {
            await UniTask.WaitUntil(() => ActiveMap.IsValidAndLoaded, cancellationToken: token);

            if (token.IsCancellationRequested)
                return;

            var mapLocatables = MapLocatableManager.Instance.GetAllMapLocatables(true);

            foreach (var builtinDevice in DeviceManager.Instance.GetAllDevices())
            {
                CreateEntry(builtinDevice);
            }

            foreach (var mapLocatable in mapLocatables)
            {
                CreateEntry(mapLocatable);
            }

            while (!token.IsCancellationRequested)
            {
                MaintainEntries();
                await UniTask.Delay(TimeSpan.FromSeconds(1), cancellationToken: token);
            }
        }

        /// <summary>
        /// Locatables that are not yet fully built are skipped without being recorded, so
        /// MaintainEntries offers them again on later ticks until they are built. A locatable whose
        /// guid is already tracked only logs a warning.
        /// </summary>
        private void CreateEntry(UniversalMapLocatable locatable)
        {
            if (!locatable.IsFullyBuilt)
                return;

            // UnityDevice instances go to the Devices group, and every other locatable goes to Map
            // Locatables.
            string groupId = locatable is UnityDevice ? _deviceIdentifier : _mapLocatableIdentifier;
            string guid = locatable.InstanceGuid.ToString();
            ContentItemCreationArguments standardButtonData =
                new ContentItemCreationArguments(itemButtonPrefab, guid, Text: GetDeviceName(locatable));

            if (_locatableToInstanceLookup.ContainsKey(locatable.InstanceGuid))
            {
                Logger.ZLogWarning($"Attempting to add value to table again");
                return;
            }

            // The tables are written only once TryAddToGroup accepts the item, so a rejected item
            // stays absent from them and MaintainEntries retries it on a later tick.
            if (!contentPopulator.Value.TryAddToGroup(groupId, standardButtonData, out var value) || value == null)
            {
                return;
            }
            _locatableToNameLookup[locatable.InstanceGuid] = guid;
            _locatableToInstanceLookup[locatable.InstanceGuid] = locatable;
            _locatableToContent[locatable.InstanceGuid] = value;

            // The right-click handler captures this locatable, so its context menu always targets
            // the locatable the entry was created for.
            value.ItemBehavior.RegisterRightClickInteraction(() => OnItemRightClick(locatable));
            contentPopulator.Value.UpdateRelativeIndexes();
        }

        private void OnItemRightClick(UniversalMapLocatable data)
        {
            _contextOptions.ActivateContextOptionsGroup(data, null, data.AdditionalContextOptions);
        }

        /// <summary>
        /// Unknown ids return silently. The name and instance entries are cleared only when
        /// RemoveFromGroup reports success, so a failed removal stays tracked and is tried again on
        /// the next tick.
        /// </summary>
        private void RemoveEntry(long identifier)
        {
            if (!_locatableToInstanceLookup.TryGetValue(identifier, out var _))
                return;

            if (!_locatableToNameLookup.TryGetValue(identifier, out var name))
                return;

            if (_locatableToInstanceLookup[identifier] is UnityDevice)
            {
                if (contentPopulator.Value.RemoveFromGroup(_deviceIdentifier, name))
                {
                    _locatableToNameLookup.Remove(identifier);
                    _locatableToInstanceLookup.Remove(identifier);
                }
            }
            else
            {
                if (contentPopulator.Value.RemoveFromGroup(_mapLocatableIdentifier, name))
                {
                    _locatableToNameLookup.Remove(identifier);
                    _locatableToInstanceLookup.Remove(identifier);
                }
            }
        }

        /// <summary>
        /// Merges map locatables and devices with Union into a snapshot of current state. Tracked
        /// ids missing from that snapshot are removed, then snapshot items not yet tracked are
        /// created. For example, if the snapshot holds A and B and only A is tracked, Except
        /// returns B and CreateEntry adds it.
        /// </summary>
        private void MaintainEntries()
        {
            var mapLocatables = MapLocatableManager.Instance.GetAllMapLocatables(true);
            var builtIn = DeviceManager.Instance.GetAllDevices();
            var serverState = mapLocatables.Union(builtIn).ToArray();
            var serverGUids = serverState
                .Select(x => x.InstanceGuid);

            MapCompare comparer = new MapCompare(_locatableToNameLookup.Keys);
            var missingEntriesFromClient = serverState.Except(_locatableToInstanceLookup.Values, comparer)
                .ToArray();

            // ToArray copies the keys first, because RemoveEntry changes the dictionary being
            // enumerated.
            foreach (var id in _locatableToInstanceLookup.Keys.Except(serverGUids).ToArray())
            {
                RemoveEntry(id);
            }

            foreach (var missingEntry in missingEntriesFromClient)
            {
                CreateEntry(missingEntry);
            }

            CachedValue<NetworkedBatteryStatus> batteryStatus = default;
            foreach (var mapLocatable in _locatableToInstanceLookup.Values)
            {
                if (mapLocatable.TryGetMapLocatableCachedValue(out batteryStatus))
                {
                    var level = batteryStatus?.LastKnownValue.remainingPercentage ?? 0f;
                    string suffix = level > 0 ? $"({level}%)" : string.Empty;
                    _locatableToContent[mapLocatable.InstanceGuid].ItemBehavior
                        .SetText($"{GetDeviceName(mapLocatable)} {suffix}");
                }
            }
        }

        /// <summary>
        /// Uses the blueprint name unless the locatable has a name property with a non-empty name.
        /// </summary>
        private string GetDeviceName(UniversalMapLocatable locatable)
        {
            string deviceName = locatable.baseBlueprint.BlueprintName;
            if (locatable.LocatableProperties.TryGetValueOfProperty(out MapLocatableNameProperty name))
            {
                if (!string.IsNullOrEmpty(name?.Name))
                {
                    deviceName = name?.Name ?? locatable.baseBlueprint.BlueprintName;
                }
            }

            return deviceName;
        }

        /// <summary>
        /// Asks for confirmation and calls DestroyAllToolBoxItems only on OK. The list entries are
        /// not removed here: MaintainEntries drops them once their ids no longer appear in the
        /// managers' lists.
        /// </summary>
        public void DestroyAllMapLocatables()
        {
            new MessagePopup()
                .SetContent(Locale_Warnings.DeleteAllAssets)
                .SetOkButton(Locale_Buttons.Delete)
                .SetTitle(Locale_MenuTitles.DeleteAssets)
                .PerformOnOk(() => { MapLocatableManager.Instance.DestroyAllToolBoxItems(true, true); })
                .SetCancelButton("Cancel")
                .SetMessageType(PopupMessageType.Warning)
                .Show();
        }

        /// <summary>
        /// Equals holds only for the same reference whose guid is currently tracked, and hashing
        /// uses the object's own hash. Used with Except, this returns snapshot items that are not
        /// tracked instances.
        /// </summary>
        private class MapCompare : IEqualityComparer<UniversalMapLocatable>
        {
            private readonly IEnumerable<long> _activeGuid;

            public MapCompare(IEnumerable<long> activeGuid)
            {
                _activeGuid = activeGuid;
            }

            public bool Equals(UniversalMapLocatable x, UniversalMapLocatable y)
            {
                return x == y && _activeGuid.Contains(x.InstanceGuid);
            }

            public int GetHashCode(UniversalMapLocatable obj)
            {
                return obj.GetHashCode();
            }
        }
    }
}
