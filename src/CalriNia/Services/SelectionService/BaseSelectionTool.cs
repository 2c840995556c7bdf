/*
 * Wraps a selection tool's lifecycle. A caller calls Initialize first, then CreateSimplePreview or
 * GetSelection any number of times, and Terminate last. Each public method checks IsInUse, logs an
 * error when called in the wrong state and otherwise delegates to the matching Specific hook of
 * the subclass. Terminate clears IsInUse again, so the same tool can be initialized again later.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.VeldeLin.Definitions.Raycast;
using UnityEngine;

namespace CalriNia.Services.SelectionService
{
    public abstract class BaseSelectionTool : ICalriNiaSelectionTool
    {
        public ICalriNiaRayCast RayCast { get; }
        public BaseSelectionToolConfiguration Configuration { get; }
        public int ToolID { get; }
        public bool IsInUse { get; private set; }
        public bool PreviewAvailable { get; set;}


        /// <summary>
        /// IDs come from a static counter shared by all tools that starts at -1. The first tool
        /// built gets 0, the second 1, and so on.
        /// </summary>
        protected BaseSelectionTool(SelectionToolArgs args)
        {
            _lastToolID++;
            ToolID = _lastToolID;
            Configuration = args.ToolConfiguration;
            RayCast = args.RayCast;
        }

        /// <summary>
        /// A second Initialize while the tool is in use fails without calling the subclass. IsInUse
        /// takes the result of SpecificInitialize, so a false return leaves the tool unusable until
        /// it initializes successfully.
        /// </summary>
        public bool Initialize()
        {
            if (IsInUse)
            {
                Debug.LogError("This tool is already in use!");
                return false;
            }

            PreviewAvailable = false;
            IsInUse = SpecificInitialize();
            return IsInUse;
        }

        public void CreateSimplePreview(SelectionEventArgs selectionEventArgs, EventHandler<SelectionPreviewEventData> previewHandler)
        {
            if (!IsInUse)
            {
                Debug.LogError("Tool was not initialized -> can not create preview");
                return;
            }

            SpecificCreateSimplePreview(selectionEventArgs, previewHandler);
        }

        public HashSet<Transform> GetSelection(SelectionEventArgs selectionEventArgs)
        {
            if (!IsInUse)
            {
                Debug.LogError("Tool was not initialized -> can not be updated");
                // An uninitialized tool returns an empty set, not null.
                return new HashSet<Transform>();
            }

            return SpecificGetSelection(selectionEventArgs);
        }

        public void Terminate()
        {
            if (!IsInUse)
            {
                Debug.LogError("Tool was not initialized -> can not be terminated");
                return;
            }

            // The subclass cleans up while IsInUse is still true. The flags are reset only after
            // that.
            SpecificTerminate();
            IsInUse = false;
            PreviewAvailable = false;
        }

        /// <summary>
        /// By default initialization succeeds and termination does nothing.
        /// </summary>
        protected virtual bool SpecificInitialize() { return true; }
        protected virtual void SpecificTerminate() { }

        protected abstract HashSet<Transform> SpecificGetSelection(SelectionEventArgs selectionEventArgs);

        protected abstract void SpecificCreateSimplePreview(SelectionEventArgs selectionEventArgs, EventHandler<SelectionPreviewEventData> previewHandler);

        private static int _lastToolID = -1;
    }
}
