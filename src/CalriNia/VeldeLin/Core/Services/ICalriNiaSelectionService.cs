/*
 * Defines the selection service contract. A caller obtains an int tool ID from GetSelectionTool
 * and passes it to the preview, apply, clear and cancel methods; CurrentlyActiveTools is keyed by
 * int. A selection can also be set directly as hierarchy elements, with flags to raise events,
 * request a smart suggestion at a threshold and log a user action. Because the interface extends
 * IHierarchyTreeListener, an implementation is also called when hierarchy trees are added or are
 * about to be removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.VeldeLin.Definitions.Raycast;
using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;
using CalriNia.Services.HierarchyService;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Profiling;

namespace CalriNia.VeldeLin.Core.Services
{
    public interface ICalriNiaSelectionService : IVeldeLinService, IHierarchyTreeListener
    {
        #region events

        event EventHandler<SelectionPreviewEventData> PreviewUpdatedEvent;
        event EventHandler<SelectionPreparationEventArgs> PreparationProgressEvent;
        event EventHandler<SelectionChangedEventArgs> SelectionChangedEvent;
        event EventHandler<SelectionSmartSuggestionResultEventArgs> SmartSuggestionResultEvent;

        #endregion

        #region properties

        Dictionary<int, ICalriNiaSelectionTool> CurrentlyActiveTools { get; }
        HashSet<HierarchyTreeElement> CurrentlySelectedHierarchyElements { get; }
        ICalriNiaRayCast RayCast { get; }

        #endregion

        #region methods

        int GetSelectionTool(GetSelectionToolArgs getSelectionToolArgs);
        void SelectionPreviewSimple(int toolID, SelectionEventArgs selectionEventArgs);
        void SelectionPreview(int toolID, SelectionArgs selectionArgs, SelectionEventArgs selectionEventArgs);
        void ClearPreviewSimple(int toolID);
        void ClearPreview(int toolID);
        /// <summary>
        /// Matches the EventHandler&lt;SelectionChangedEventArgs&gt; shape, so it can be subscribed
        /// directly to SelectionChangedEvent or to any other event of that handler type.
        /// </summary>
        void OnSelectionChanged(object sender, SelectionChangedEventArgs args);
        void ApplySelection(int toolID, SelectionArgs selectionArgs, SelectionEventArgs selectionEventArgs, bool logsUserAction);
        void SetSelection(HashSet<HierarchyTreeElement> selection, bool invokeEvents, bool smartSuggestion, SelectionSmartSuggestionThresholdOption smartSuggestionThreshold, bool logsUserAction);
        void SetDeselectAll(HashSet<HierarchyTreeElement> deselectionElements, bool invokeEvents, bool smartSuggestion, SelectionSmartSuggestionThresholdOption smartSuggestionThreshold, bool logsUserAction);
        void ResendSmartSuggestion(SelectionSmartSuggestionThresholdOption thresholdOption);
        void CancelSelection(int toolID);
        /// <summary>
        /// Returns nothing; the suggestion is delivered through onResult, which has the same
        /// handler type as SmartSuggestionResultEvent.
        /// </summary>
        void GetSmartParentSuggestion(ICollection<Transform> selection, float threshold, EventHandler<SelectionSmartSuggestionResultEventArgs> onResult);
        /// <summary>
        /// The result is a HashSet, so transforms that map to the same element collapse into one
        /// entry.
        /// </summary>
        HashSet<HierarchyTreeElement> TransformsToElements(IEnumerable<Transform> transforms);

        #endregion
    }
}
