/*
 * Moves the selected hierarchy elements up or down so the lowest point of their combined renderer
 * bounds sits at floor height. This is done separately for each confirmed scene file. Before and
 * after transform snapshots from every file are gathered into two lists. Those lists feed a single
 * undoable action and a single multiuser sync, and then the manipulation panel is refreshed. On
 * undo or redo, the logged action calls HandleUndoRedo, which reapplies snapshots and syncs again.
 * All collaborators are reached through the SpaceManagerMediator given to the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.UserActionsHistory;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.Transforms;
using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;
using CalriNia.Isar.Native;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.MultiUser;
using Microsoft.MixedReality.Toolkit.UI;
using Sirenix.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.Hierarchy
{
    public class DropToFloorManager
    {
        /// <summary>
        /// Every other collaborator is read through this mediator on each access, so the properties
        /// below always return whatever it currently holds.
        /// </summary>
        private SpaceManagerMediator _spaceManagerMediator;
        private UndoRedoMediator _undoRedoMediator => _spaceManagerMediator.UndoRedoMediator;
        private ManipulationPanelMediator _manipulationPanelMediator => _spaceManagerMediator.ManipulationPanelMediator;
        private DropToFloorSynchronisation _hierarchyDropToFloorSynchronisation => _spaceManagerMediator.DropToFloorSynchronisation;
        private SceneManagementMediator _sceneManagementMediator => _spaceManagerMediator.SceneManagementMediator;

        public DropToFloorManager(SpaceManagerMediator spaceManagerMediator)
        {
            _spaceManagerMediator = spaceManagerMediator;
        }

        /// <summary>
        /// Snapshots are gathered across all files, so one undo entry and one multiuser sync cover
        /// the whole command.
        /// </summary>
        public void Gui_DropToFloor()
        {
            // With nothing selected it returns before any undo entry or sync is produced.
            if (ElementSelectedProperty.AllSelectedElements.Count == 0)
            {
                return;
            }

            List<TransformInfo> beforeTransformInfo = new List<TransformInfo>();
            List<TransformInfo> afterTransformInfo = new List<TransformInfo>();

            List<HierarchyTree> allFiles = _sceneManagementMediator.GetConfirmedSceneFiles().Select((file) => file.Tree).ToList();

            foreach (var sceneFile in allFiles)
            {
                // Selection is read per node of this file's tree, so each file gets its own bounds
                // and its own shift.
                List<HierarchyTreeElement> selectedElements = sceneFile.HierarchyNodes.Where(node => node.GetProperty<ElementSelectedProperty>().Value)?.ToList();
                List<HierarchyTreeElement> relevantElements = new List<HierarchyTreeElement>();

                //Dont update children, because they are moved anyway because of position inheritance
                foreach (var selectedElement in selectedElements)
                {
                    if (!IsThereParentInList(selectedElement, selectedElements))
                    {
                        relevantElements.Add(selectedElement);
                    }
                }

                List<GameObject> affectedGos = relevantElements.Select(i => i.ModelNode.gameObject).ToList();
                var worldAnchor = CalnoDex.AppWorldService.AppWorld.transform;
                // Floor height is the world anchor's Y on mixed reality devices and world Y 0
                // elsewhere.
                var floorPosY = CalnoDex.AppWorldService.CurrentDeviceType == IsarDeviceType.MixedReality ? worldAnchor.position.y : 0;
                var allRenderers = GetAllRenderers(affectedGos);
                // One combined box covers all of this file's moved objects, so they shift by the
                // same amount and keep their relative heights.
                var bounds = GetRendererBounds(allRenderers);

                // This must be captured before the loop below changes positions. The after list is
                // captured in the same order, so entries pair up by index.
                beforeTransformInfo.AddRange(affectedGos.Select(i => new TransformInfo(i.transform)).ToList());

                foreach (var target in affectedGos)
                {
                    var pos = target.transform.position;
                    // The object shifts by the gap between the lowest bound and the floor. With
                    // min.y 0.3 and floor 0, it is lowered by 0.3. With min.y -0.5 and floor 1.0,
                    // it is raised by 1.5.
                    pos.y -= bounds.min.y - floorPosY;
                    target.transform.position = pos;
                }

                afterTransformInfo.AddRange(affectedGos.Select(i => new TransformInfo(i.transform)).ToList());
                // Only the moved top-level elements are flagged as changed; their children follow
                // through the parent.
                UpdateDirtyProperty(relevantElements);
            }

            LogUndoAction(beforeTransformInfo, afterTransformInfo);
            // The sync receives the same lists and pushes the final positions to other
            // participants.
            _hierarchyDropToFloorSynchronisation.SyncMultiuser(beforeTransformInfo, afterTransformInfo);
            _manipulationPanelMediator.UpdateGui();
        }

        private void UpdateDirtyProperty(List<HierarchyTreeElement> treeElements)
        {
            foreach (var treeElement in treeElements)
            {
                if (treeElement.TryGetProperty(out ElementIsDirtyProperty dirtyProperty))
                {
                    dirtyProperty.Value = true;
                }
            }
        }

        /// <summary>
        /// This undo/redo callback is handed to each logged action. It applies every snapshot in
        /// `to`, so which state is restored depends on which list the caller passes there. It then
        /// refreshes the panel and syncs again.
        /// </summary>
        private void HandleUndoRedo(List<TransformInfo> from, List<TransformInfo> to)
        {
            foreach (var targetInfo in to)
            {
                targetInfo.Apply();
            }

            _manipulationPanelMediator.UpdateGui();
            _hierarchyDropToFloorSynchronisation.SyncMultiuser(from, to);
        }

        /// <summary>
        /// This is public because DropToFloorSynchronisation also calls it to record actions
        /// received over the network, giving remote participants the same undo entry.
        /// </summary>
        public void LogUndoAction(List<TransformInfo> before, List<TransformInfo> after)
        {
            UndoableDropToFloorAction undoableAction = new UndoableDropToFloorAction(before, after, HandleUndoRedo, this);
            _undoRedoMediator.LogUserAction(undoableAction);
        }

        /// <summary>
        /// It checks every ancestor, not just the direct parent. With A and A/B/C both selected, C
        /// is skipped because A is in the list.
        /// </summary>
        private bool IsThereParentInList(HierarchyTreeElement hierarchyElement, List<HierarchyTreeElement> allElements)
        {
            var parents = hierarchyElement.AllParents;
            if (!parents.IsNullOrEmpty())
            {
                foreach (var parent in parents)
                {
                    if (allElements.Contains(parent))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A renderer on the target itself is also returned by GetComponentsInChildren, so it can
        /// be listed twice. Repeats don't change the encapsulated bounds.
        /// </summary>
        private List<Renderer> GetAllRenderers(List<GameObject> targets)
        {
            if (targets.IsNullOrEmpty())
            {
                return new List<Renderer>();
            }

            List<Renderer> renderers = new List<Renderer>();

            foreach (var target in targets)
            {
                Renderer renderer = target.GetComponent<Renderer>();

                if (renderer != null)
                {
                    renderers.Add(renderer);
                }

                Renderer[] childRenderers = target.GetComponentsInChildren<Renderer>();

                if (!childRenderers.IsNullOrEmpty())
                {
                    renderers.AddRange(childRenderers);
                }
            }

            return renderers;
        }

        /// <summary>
        /// Starts from the first renderer's world-space bounds and grows them to enclose the rest.
        /// An empty list yields a zero-size Bounds at the origin.
        /// </summary>
        private Bounds GetRendererBounds(List<Renderer> renderers)
        {
            if (renderers.IsNullOrEmpty())
            {
                return new Bounds();
            }

            Bounds bounds = renderers[0].bounds;

            for (int i = 1, cnt = renderers.Count; i < cnt; i++)
            {
                bounds.Encapsulate(renderers[i].bounds);
            }

            return bounds;
        }
    }
}
