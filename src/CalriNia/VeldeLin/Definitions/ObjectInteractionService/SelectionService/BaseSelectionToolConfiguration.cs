/*
 * Inspector configuration for one selection tool: the ICalriNiaSelectionTool implementation type,
 * its widget controller prefab and a limit on instances.
 */
using CalriNia.VeldeLin.Definitions.UserInterface;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService
{
    public class BaseSelectionToolConfiguration : BaseServiceOption
    {
        [Tooltip("Implementation of IManipulationTool to be used for this configuration")]
        [Implements(typeof(ICalriNiaSelectionTool), TypeGrouping.ByNamespaceFlat)]
        public SystemType ToolType;

        [Tooltip("GUI Widget to be used for this kind of tool")]
        public BaseSelectionWidgetController WidgetPrefab;

        /// <summary>
        /// The tooltip gives -1 as unlimited and 0 as disabled; the value is stored here without
        /// any check.
        /// </summary>
        [Tooltip("Amount of available Instance of this tool.\nA value of -1 allows infinite instances.\nA value of 0 disables this tool")]
        public int AvailableInstances = 1;
    }
}
