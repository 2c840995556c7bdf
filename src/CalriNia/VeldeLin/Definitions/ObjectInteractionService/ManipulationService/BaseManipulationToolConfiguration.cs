/*
 * Inspector configuration for one manipulation tool, pairing the IManipulationTool type with the
 * widget prefab it shows and a limit on how many instances may exist.
 */
using CalriNia.VeldeLin.Definitions.UserInterface;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService
{
    public class BaseManipulationToolConfiguration: BaseServiceOption
    {
        [Tooltip("Implementation of IManipulationTool to be used for this configuration")]
        [Implements(typeof(IManipulationTool), TypeGrouping.ByNamespaceFlat)]
        public SystemType ToolType;

        [Tooltip("GUI Widget to be used for this kind of tool")]
        public BaseManipulationWidget WidgetPrefab;

        /// <summary>
        /// Per the tooltip, -1 means unlimited and 0 disables the tool; the value is stored here
        /// without any check.
        /// </summary>
        [Tooltip("Amount of available Instance of this tool.\nA value of -1 allows infinite instances.\nA value of 0 disables this tool")]
        public int AvailableInstances = 1;
    }
}
