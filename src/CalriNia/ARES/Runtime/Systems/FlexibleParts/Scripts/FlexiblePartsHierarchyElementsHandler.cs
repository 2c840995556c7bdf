using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.Services.HierarchyService;
using Microsoft.MixedReality.Toolkit.UI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CalriNia.ARES.Systems.ObjectInteraction.Visualization;

namespace CalriNia.ARES.Runtime.Systems.FlexibleParts.Scripts
{
    public static class FlexiblePartsHierarchyElementsHandler
    {
        #region Fields and properties

        /// <summary>
        /// Static, so the associations outlive any single manager. Keys are original elements and
        /// values are their flexible elements.
        /// </summary>
        private static readonly Dictionary<HierarchyTreeElement, HierarchyTreeElement> _originalToFlexibleObjectMap = new Dictionary<HierarchyTreeElement, HierarchyTreeElement>();

        /// <summary>
        /// Gets the original to flexible part tree element map.
        /// </summary>
        public static Dictionary<HierarchyTreeElement, HierarchyTreeElement> OriginalToFlexibleObjectMap => _originalToFlexibleObjectMap;

        #endregion

        #region Property handling

        /// <summary>
        /// Handles the update in flexible part's generation state.
        /// </summary>
        public static void OnFlexiblePartGenerationStateUpdated(FlexiblePartGenerationState generationState, bool? isSuccess, HierarchyTreeElement originalHierarchyTreeElement, GameObject generatedFlexibleObject)
        {
            // The property value follows every state, including InProgress and failures. Only
            // successful results go on to change the hierarchy.
            UpdateFlexiblePropertyValue(generationState, originalHierarchyTreeElement);
            // A null isSuccess (InProgress, ResetInProgress) or false stops here.
            if (!isSuccess.HasValue || !isSuccess.Value)
            {
                return;
            }

            switch (generationState)
            {
                case FlexiblePartGenerationState.NotGenerated: // Reset
                    HandleSuccessfulFlexiblePartReset(originalHierarchyTreeElement);
                    break;
                case FlexiblePartGenerationState.Generated: // Generation
                    HandleSuccessfulFlexiblePartGeneration(originalHierarchyTreeElement, generatedFlexibleObject);
                    break;
            }
        }

        private static void UpdateFlexiblePropertyValue(FlexiblePartGenerationState generationState, HierarchyTreeElement originalHierarchyTreeElement)
        {
            if (originalHierarchyTreeElement is null)
            {
                return;
            }

            // Update Flexible Property of Original
            if (originalHierarchyTreeElement.TryGetProperty<ElementFlexibleProperty>(out ElementFlexibleProperty flexibleProperty))
            {
                flexibleProperty.Value = generationState;
            }
            else
            {
                Debug.LogError("Did not find a Flexible Property for the selected object!");
            }
        }

        /// <summary>
        /// Handles the scenario when a flexible part was generated successfully.
        /// </summary>
        private static void HandleSuccessfulFlexiblePartGeneration(HierarchyTreeElement originalHierarchyElement, GameObject flexibleObject)
        {
            if (originalHierarchyElement is null)
            {
                return; // If the original is null means the generation was done in the background
            }

            // Hide the original object
            if (originalHierarchyElement.TryGetProperty<ElementActiveProperty>(out ElementActiveProperty activeProperty) && activeProperty.Value)
            {
                activeProperty.Value = false;
            }

            // Place the generated object in the hierarchy
            Transform hierarchyRoot = originalHierarchyElement.ModelNode.transform.parent;
            // Puts the wire beside the original while keeping its world pose.
            flexibleObject.transform.SetParent(hierarchyRoot, true);

            CalnoDex.GetService<IHierarchyService>().AddTreeElement(flexibleObject.transform, originalHierarchyElement.ParentModelNode, HierarchyTreeElementType.Other, originalHierarchyElement.HierarchyTree);
            // Find and create Association between the new generate Object and the Original Object  
            HierarchyTreeElement flexibleShader = originalHierarchyElement.HierarchyTree.HierarchyNodes.FirstOrDefault((HierarchyTreeElement element) => element.ModelNode == flexibleObject.transform);
            // If the new tree element can't be found, no association, highlight or selection hook
            // is created, so a later reset finds nothing to delete.
            if (flexibleShader is null)
            {
                return;
            }
            // TryAdd fails when the original is already mapped, and the existing association stays
            // in place.
            if (!_originalToFlexibleObjectMap.TryAdd(originalHierarchyElement, flexibleShader))
            {
                Debug.LogError("Couldn't store the association of the generated flexible object to the original one! Resetting might not work correctly.");
            }

            // Toggle the selection highlight of the flexible part
            ToggleFlexiblePartSelected(flexibleObject);

            // Register OnPropertyChanged event
            if (flexibleShader.TryGetProperty<ElementSelectedProperty>(out ElementSelectedProperty elementSelectedProperty))
            {
                elementSelectedProperty.OnPropertyChanged += FlexiblePartSelectedProperty_OnPropertyChanged;
            }
        }

        /// <summary>
        /// Handles the scenario when a flexible part was reset successfully.
        /// </summary>
        private static void HandleSuccessfulFlexiblePartReset(HierarchyTreeElement currentlySelected)
        {
            if (currentlySelected is null)
            {
                return; // If the selected is null means the generation was done in the background
            }

            // Show the original object again
            if (currentlySelected.TryGetProperty<ElementActiveProperty>(out ElementActiveProperty activeProperty))
            {
                if (!activeProperty.Value)
                {
                    activeProperty.Value = true;
                }
            }

            // Find, remove and destroy the Association between the Original and the to be Deleted Object
            if (_originalToFlexibleObjectMap.TryGetValue(currentlySelected, out HierarchyTreeElement flexibleShaderObject))
            {
                // The selection hook is removed before the tree element is deleted.
                _originalToFlexibleObjectMap.Remove(currentlySelected);
                if (flexibleShaderObject.TryGetProperty<ElementSelectedProperty>(out ElementSelectedProperty flexibleSelectedProperty))
                {
                    flexibleSelectedProperty.OnPropertyChanged -= FlexiblePartSelectedProperty_OnPropertyChanged;
                }

                // The element is deleted by its model node name under its parent node.
                CalnoDex.GetService<CalriNiaHierarchyService>().DeleteTreeElement(flexibleShaderObject.ModelNode.name, flexibleShaderObject.ParentModelNode, flexibleShaderObject.HierarchyTree);
            }
            else
            {
                Debug.LogWarning("Couldn't find and destroy the associated Flexible Hierarchy Tree Element.");
            }
        }

        /// <summary>
        /// Handles the flexible part selection or deselection.
        /// </summary>
        private static void FlexiblePartSelectedProperty_OnPropertyChanged(object sender, PropertyEventArgs e)
        {
            // This toggles rather than reading the new value, so the highlight stays correct only
            // while it flips in step with the selection. Generation flips it once to start in the
            // selected look.
            ToggleFlexiblePartSelected(e.Result.Reference.ModelNode.gameObject);
        }

        /// <summary>
        /// Toggles flexible part selection state.
        /// </summary>
        private static void ToggleFlexiblePartSelected(GameObject flexibleObject)
        {
            SkinnedMeshRenderer skinnedMeshRenderer = flexibleObject.GetComponent<SkinnedMeshRenderer>();
            float elementSelectedMaterialValue = skinnedMeshRenderer.material.GetFloat(VisualizationModeSetup.IsSelectedID);
            // Any non-zero value counts as selected and becomes 0.
            skinnedMeshRenderer.material.SetFloat(VisualizationModeSetup.IsSelectedID, elementSelectedMaterialValue == 0 ? 1 : 0);
        }

        #endregion
    }
}
