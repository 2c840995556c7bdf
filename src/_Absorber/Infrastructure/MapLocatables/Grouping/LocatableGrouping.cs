/*
 * A map locatable that acts as a group container and passes every add, remove, clear and merge on
 * to its serialized network bridge. Adding a single locatable skips the group itself, and another
 * grouping is merged rather than nested. The enumerable overload sends each item through that same
 * check. When killed, the group is cleared without rebuilding its members.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Selection;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Core.Submodules.Primitives;
using _Absorber.Infrastructure.AbsorberApp;
using _Absorber.Infrastructure.AbsorberApp.Model;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Selection;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace _Absorber.Infrastructure.MapLocatables.Grouping
{
    [AbsLog("")]
    public class LocatableGrouping : UniversalMapLocatable
    {
        /// <summary>
        /// Static and lazy, so the logger is only fetched on first use and is shared by all
        /// groupings.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<LocatableGrouping>());

        private static ILogger Logger => _loggerLazy.Value;

        [SerializeField]
        private LocatableGroupingNetworkBridge groupingBridge;
        /// <summary>
        /// Interface into the network bridge for internal group management
        /// </summary>
        public LocatableGroupingNetworkBridge GroupingBridge => groupingBridge;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Runs at subsystem registration so a logger created in an earlier play session is not
            // reused; the Lazy is replaced only if it was already created.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<LocatableGrouping>());
            }
        }

        /// <summary>
        /// Adds a new UniversalMapLocatable to the group and gives it network ownership.
        /// </summary>
        public void AddLocatableToGroup(UniversalMapLocatable toAdd)
        {
            // Skipping itself keeps a group from becoming its own member.
            if (toAdd == this) return;
            if (toAdd is LocatableGrouping locatableGrouping)
            {
                // Another grouping is merged bridge to bridge instead of being added as a member,
                // and the early return keeps it from also being added below.
                MergeGroup(locatableGrouping);
                return;
            }
            groupingBridge.AddLocatableToGroup(toAdd, true);
        }

        /// <summary>
        /// Adds an enumerable of UniversalMapLocatables to the group
        /// </summary>
        public void AddLocatableToGroup(IEnumerable<UniversalMapLocatable> toAdd)
        {
            // Each item goes through the single overload, so self-references and other groupings
            // get the same handling there.
            foreach (var locatable in toAdd)
            {
                AddLocatableToGroup(locatable);
            }
        }

        public void RemoveLocatableFromGroup(long locatableIdToRemove)
        {
            groupingBridge.RemoveLocatableFromGroup(locatableIdToRemove, true);
        }

        /// <summary>
        /// Clears the group. Does not delete the locatables,
        /// will rebuild groups by default.
        /// </summary>
        public void ClearGroup(bool rebuildLocatables = true)
        {
            groupingBridge.ClearGroup(rebuildLocatables);
        }

        private void MergeGroup(LocatableGrouping otherGroup)
        {
            groupingBridge.MergeGroups(otherGroup.GroupingBridge);
        }

        protected override void CallKillInternal()
        {
            // Passes false, unlike ClearGroup's default, so a killed group releases its members
            // without rebuilding them.
            groupingBridge.ClearGroup(false);
        }
    }
}
