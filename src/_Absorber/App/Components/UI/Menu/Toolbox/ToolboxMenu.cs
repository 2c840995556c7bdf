/*
 * A toolbox menu that turns each toolbox entry into a content-populator item named after its
 * blueprint identifier. The created item must contain a GrabAndClone component, which receives the
 * entry's blueprint and toolbox data; otherwise the item is destroyed and removed from its group
 * again, and a warning is logged.
 */
using System;
using _Absorber.App.Interactable.Network;
using _Absorber.App.Visual.Abstractions;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxEntry;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Network;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using ZLogger;

namespace _Absorber.App.Components.UI.Menu.Toolbox
{
    [AbsLog]
    public class ToolboxMenu : ToolboxMenuBase
    {
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<ToolboxMenu>());

        private static ILogger Logger
        {
            get { return _loggerLazy.Value; }
        }

        /// <summary>
        /// Replaces a logger left over from an earlier play run so that the next access creates a
        /// new one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<ToolboxMenu>());
            }
        }

        protected override void CreateToolboxEntry(string group, ToolBoxEntrySO toolBoxEntry)
        {
            var assetData = toolBoxEntry.GetBlueprint();
            var data = toolBoxEntry.GetToolBoxItem();

            // This string serves both as the item's name and as the key used to remove it from the
            // group if setup fails.
            var itemName = assetData.BlueprintIdentifier.ToString();
            var item = new ContentItemCreationArguments(itemButtonPrefab.Value, itemName);

            // Success is judged by whether the instance is null, not by the method's return value.
            contentPopulator.Value.TryAddToGroup(group, item, out var instance);
            if (instance == null)
            {
                Logger.ZLogWarning($"Failed to add {item.Identifier} to {group}");
                return;
            }

            var grabAndClone = instance.ItemBehavior.GameObject.GetComponentInChildren<GrabAndClone>();
            if (grabAndClone == null)
            {
                Logger.ZLogWarning($"Created Object did not have a {typeof(GrabAndCloneBase)} component");
                // Both the object and its group entry are removed, so the group does not keep an
                // item that lacks its clone behaviour.
                Destroy(instance.ItemBehavior.GameObject);
                contentPopulator.Value.RemoveFromGroup(group, itemName);
                return;
            }

            grabAndClone.InitializeData(assetData, data);
        }
    }
}
