using System;
using System.Collections.Generic;
using UnityEngine;


namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService
{
    /// <summary>
    ///     Defines a selection tool for use within the
    ///     <see cref="CalriNia.VeldeLin.Core.Services.ICalriNiaSelectionService" />
    ///     <para>
    ///         a selection tool may be used by the
    ///         <see cref="CalriNia.VeldeLin.Core.Services.ICalriNiaSelectionService" />
    ///         by calling the
    ///         <see cref="ICalriNiaSelectionService.GetSelectionTool" />
    ///         method, using a <see cref="GetSelectionToolArgs" /> specification
    ///         which for example contains a <see cref="SelectionModes" />
    ///         and a list of <see cref="GameObject" />
    ///     </para>
    ///     <para>
    ///         SelectionTools should make use of the <see cref="BaseSelectionWidget" />
    ///         class and implement this interface accordingly
    ///     </para>
    /// </summary>
    public interface ICalriNiaSelectionTool
    {
        /// <summary>
        ///     a positive (0 or greater) int value
        ///     possibly distinctly identifying a tool if managed by a
        ///     <see cref="CalriNia.VeldeLin.Core.Services.ICalriNiaSelectionService" />
        /// </summary>
        int ToolID { get; }
        /// <summary>
        /// Get-only here, unlike PreviewAvailable, so only the implementation can change it.
        /// </summary>
        bool IsInUse { get; }

        /// <summary>
        ///     whether this selection tool should make use of
        ///     a previewing behaviour
        /// </summary>
        bool PreviewAvailable { get; set; }
        /// <summary>
        /// Get-only, so the configuration can be read but not swapped through this interface.
        /// </summary>
        BaseSelectionToolConfiguration Configuration { get; }

        /// <summary>
        ///     initialize this tool, return true if successful
        /// </summary>
        bool Initialize();

        /// <summary>
        ///     defines a simple preview without a specific instance to this selection tool,
        ///     useful only for simple or placeholder displays
        /// </summary>
        /// <param name="selectionEventArgs"></param>
        void CreateSimplePreview(SelectionEventArgs selectionEventArgs, EventHandler<SelectionPreviewEventData> previewHandler);

        /// <summary>
        ///     return the selection that came out of the selection event handled by
        ///     this tool
        /// </summary>
        /// <returns>a hashset of transforms that were selected</returns>
        HashSet<Transform> GetSelection(SelectionEventArgs selectionEventArgs);

        /// <summary>
        ///     terminate this tool if it should be removed from the
        ///     <see cref="ICalriNiaSelectionService" />
        /// </summary>
        void Terminate();
    }
}
