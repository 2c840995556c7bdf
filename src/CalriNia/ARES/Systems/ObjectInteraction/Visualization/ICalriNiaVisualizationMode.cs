/*
 * Contract for a visualization mode: it reports its priority, whether it supports selection
 * preview, and its visualizer. It applies itself to an element's property data and starts up
 * through an enumerator.
 */
using System.Collections;
using CalriNia.ARES.Systems.ObjectInteraction.Visualization;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Visualization
{
    public interface ICalriNiaVisualizationMode
    {
        int Priority { get; }

        bool SupportSelectionPreview { get; }

        ObjectVisualizer VisualizerReference { get; }

        void ApplyVisualizationMode(IHierarchyElementProperty updateData);

        /// <summary>
        /// Takes a color along with the preview data.
        /// </summary>
        void UpdateSelectionPreview(SelectionPreviewEventData data, Color color);

        void FinishedSelectionPreview();

        /// <summary>
        /// Returns an IEnumerator, so initialization can run over several steps, as in a Unity
        /// coroutine.
        /// </summary>
        IEnumerator InitializeMode(BaseTreeEventArgs args);
    }
}
