/*
 * Builds toolbox groups in a content populator once the active map and the content manager are
 * ready. Start launches the wait, and CreateGroups then sorts the blueprint groups and starts one
 * TryCreateGroup per group. Each group resolves its entries, drops those that need internet, a key
 * or a service that is absent, and hands the rest to the subclass's CreateToolboxEntry. Groups
 * left empty are removed, and the rest are recorded in _groupsIdentifiers.
 * EnableHighestPriorityGroup reads that record both after loading and whenever OpenMenu runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using _Absorber.App.Components.UI.Menu.Populator;
using _Absorber.App.Visual.Abstractions;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.Core.Utility.PriorityHelper;
using _Absorber.Infrastructure.AbsorberApp.ToolBox;
using _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxEntry;
using _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxProvider;
using _Absorber.Infrastructure.Groups;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Addressable;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using _Absorber.Infrastructure.Services.Provider;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using _Absorber.Infrastructure.Visual.Abstractions;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ZLogger;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Toolbox
{
    [AbsLog]
    public abstract class ToolboxMenuBase : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Toggle sorting the groups by priority")]
        bool enablePriorityGroups = true;

        [Tooltip("Prefab used for a group of elements")] [SerializeField]
        protected InterfaceReference<IContentItemBehavior> groupButtonPrefab;
        
        [Tooltip("Prefab used for elements")][SerializeField]
        protected InterfaceReference<IContentItemBehavior> itemButtonPrefab;

        [SerializeField] protected InterfaceReference<IContentPopulator> contentPopulator;

        /// <summary>
        /// Maps each group that received at least one entry to the group name used in the
        /// populator; empty groups never enter it.
        /// </summary>
        readonly Dictionary<GroupIdentifier, string> _groupsIdentifiers =
            new Dictionary<GroupIdentifier, string>();

        readonly ToolBoxEntryComparer _toolboxComparer = new ToolBoxEntryComparer();
        
        /// <summary>
        /// Stays true until CreateGroups has built every group, so subclasses can tell whether
        /// loading is still running.
        /// </summary>
        protected bool IsLoadingBlueprints = true;
        
        static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => _Absorber.Core.Extensions.Logging.ZLog.GetLogger<ToolboxMenuBase>());
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        
        
        /// <summary>
        /// Runs at subsystem registration, before scene load; a logger created in an earlier play
        /// session is dropped so the next access builds a new one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
                // Reset lazy to ensure it's re-initialized on domain reloads
                if (_loggerLazy.IsValueCreated)
                {
                        _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => _Absorber.Core.Extensions.Logging.ZLog.GetLogger<ToolboxMenuBase>());
                }
        }

        protected virtual void Start()
        {
            StartAsync(destroyCancellationToken).Forget();
        }

        public void OpenMenu()
        {
            EnableHighestPriorityGroup();
            contentPopulator.Value.Refresh();
        }

        protected virtual async UniTaskVoid StartAsync(CancellationToken token)
        {
            // Groups are created only after both conditions hold; destroying the object cancels
            // either wait.
            await UniTask.WaitUntil(() => ActiveMap.IsValidAndLoaded, cancellationToken: token);
            await UniTask.WaitUntil(()=>ContentManager.IsInitialized, cancellationToken: token);

            if (token.IsCancellationRequested)
                return;

            CreateGroups();
        }

        protected async void CreateGroups()
        {
            // Copies the blueprints into a dictionary sorted by GroupIdentifierComparer; TryAdd
            // keeps the first group when the comparer treats two identifiers as equal.
            SortedDictionary<GroupIdentifier, HashSet<ToolBoxEntryIdentifier>> toolboxBlueprints = new SortedDictionary<GroupIdentifier, HashSet<ToolBoxEntryIdentifier>>(new GroupIdentifierComparer());

            var blueprints = ContentManager.ToolBoxBlueprints;
            foreach ((GroupIdentifier identifier, HashSet<ToolBoxEntryIdentifier> value) in blueprints)
            {
                toolboxBlueprints.TryAdd(identifier, value);
            }
            
            List<UniTask> tasks = new List<UniTask>();
            // Each TryCreateGroup calls AddGroup before its first await, so groups enter the
            // populator in sorted order even though their entries load concurrently.
            foreach ((GroupIdentifier identifier, HashSet<ToolBoxEntryIdentifier> entries) in toolboxBlueprints)
            {
                tasks.Add(TryCreateGroup(identifier, entries));
            }

            await UniTask.WhenAll(tasks);
            // Runs only for a GridContentPopulator, after all groups are built; other populators
            // skip every iteration.
            foreach ((GroupIdentifier identifier, HashSet<ToolBoxEntryIdentifier> toolboxBlueprintEntries) in blueprints)
            {
                if (contentPopulator.Value is not GridContentPopulator gridContentPopulator)
                    continue;

                string name = identifier.name;
                gridContentPopulator.FillEmptyObjects(name);
            }

            if(enablePriorityGroups) 
                EnableHighestPriorityGroup();

            IsLoadingBlueprints = false;
        }

        async UniTask TryCreateGroup(GroupIdentifier identifier, HashSet<ToolBoxEntryIdentifier> blueprints)
        {
            ContentGroupCreationArguments groupContent = new ContentGroupCreationArguments(groupButtonPrefab.Value,
                identifier.name, identifier.icon, false, true, null, null);

            contentPopulator.Value.AddGroup(groupContent);
            
            // The name is recorded only when at least one entry survived filtering; otherwise
            // AddBlueprints has already removed the group again.
            if (await AddBlueprints(groupContent.Name, blueprints))
            {
                _groupsIdentifiers.Add(identifier, groupContent.Name);
            }
        }

        async UniTask<bool> AddBlueprints(string group, HashSet<ToolBoxEntryIdentifier> toolBoxEntries)
        {
            // The set orders entries by ToolBoxEntryComparer and keeps only one of any entries the
            // comparer reports as equal.
            SortedSet<ToolBoxEntrySO> toolBoxEntrySet = new SortedSet<ToolBoxEntrySO>(_toolboxComparer);
            // Online status and module flags are read once per group before any await, so changes
            // during loading do not affect this group.
            var internetIsConnected = ApplicationSettingsManager.Instance.CurrentOnlineStatus == ApplicationSettingsManager.OnlineStatus.Connected;
            var moduleFlags = ApplicationSettingsManager.Instance.GetModuleFlags();
            foreach (var toolBoxEntry in toolBoxEntries)
            {
                ToolBoxEntrySO toolboxEntry = await ToolBoxEntryProvider.GetToolBoxEntry(toolBoxEntry);
                if (toolboxEntry == null)
                {
                    Logger.ZLogWarning($"Failed to find ToolBoxEntry for {toolBoxEntry:guid}");
                    continue;
                }

                if (toolboxEntry.RequiresInternet && !internetIsConnected)
                {
                    Logger.Debug(this, $"Skipping {toolboxEntry.GetBlueprint().BlueprintName} as it requires internet and internet status is {internetIsConnected}");
                    continue;
                }
                
                // HasFlag requires every bit of KeyFlags to be present in moduleFlags; for
                // example, flags 0b101 fail against an entry needing 0b110.
                if (toolboxEntry.RequiresKey && !moduleFlags.HasFlag(toolboxEntry.KeyFlags))
                {
                    Logger.Debug(this, $"Skipping {toolboxEntry.GetBlueprint().BlueprintName} as it requires AbsorberKey");
                    continue;
                }

                bool missingService = false;
                // Stops at the first service not registered with ServiceLocator; one missing
                // service is enough to skip the entry.
                foreach (var service in toolboxEntry.RequiredServices)
                {
                    if (!ServiceLocator.HasService(service))
                    {
                        Logger.Warning(this, $"Missing {service} for {toolboxEntry.GetBlueprint().BlueprintName}");
                        missingService = true;
                        break;
                    }
                }

                if (missingService)
                {
                    Logger.Debug(this, $"Skipping {toolboxEntry.GetBlueprint().BlueprintName} as it requires a service that isn't available");
                    continue;
                }

                toolBoxEntrySet.Add(toolboxEntry);
            }

            // Entries are created in comparer order only after every lookup for this group has
            // finished.
            foreach (ToolBoxEntrySO toolBoxEntry in toolBoxEntrySet)
            {
                CreateToolboxEntry(group, toolBoxEntry);
            }
            
            // A group with no usable entries is taken out of the populator and reported as false,
            // so it is never recorded.
            if (toolBoxEntrySet.Count == 0)
            {
                contentPopulator.Value.Remove(group);
                return false;
            }

            return true;
        }

        void EnableHighestPriorityGroup()
        {
            HashSet<KeyValuePair<GroupIdentifier, string>> firstPriorityGroup = _groupsIdentifiers
                .OrderByDescending(group => group.Key.GroupPriority)
                .ToHashSet();
            // With no recorded groups, nothing is toggled.
            if (firstPriorityGroup.Any())
            {
                contentPopulator.Value.SetAllItemsToggleState(firstPriorityGroup.First().Value);
            }
        }
        
        /// <summary>
        /// Implemented by subclasses to build the item for one filtered entry in the named group.
        /// </summary>
        protected abstract void CreateToolboxEntry(string group, ToolBoxEntrySO toolboxEntry);
    }
}
