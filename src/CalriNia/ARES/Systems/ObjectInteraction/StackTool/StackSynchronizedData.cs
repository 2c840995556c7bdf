/*
 * Serializable snapshot of the stack tool state for multi-user sync. It holds the chosen objects
 * as network ids with their parent ids, the selection, stacking and alignment modes as enum
 * indices, and bounding box visibility. The constructor takes the mediator, view models and
 * services from a StackToolSynchronisation. InitData copies a received snapshot and replays it
 * into the local tool once both objects resolve. The other public methods each replay one field,
 * turning indices into mode objects and network ids into hierarchy nodes through the multi-user
 * service and the hierarchy mediator.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    using CalriNia.ARES.Systems.MultiUser.HierarchySync;
    using CalriNia.Services.HierarchyService;
    using CalriNia.Services.MultiUser;
    using System;
    using UnityEngine;

    [Serializable]
    public class StackSynchronizedData
    {
        /// <summary>
        /// -1 means no connection is recorded, and ResetData restores it.
        /// </summary>
        public int LocalConnectionId = -1;
        /// <summary>
        /// 1 refers to the first object and any other value to the second, as SelectionObject
        /// shows.
        /// </summary>
        public int SelectedObjectIndex;

        /// <summary>
        /// Cast to StackSelectionType in SelectionMode.
        /// </summary>
        public int SelectionModeIndex;

        /// <summary>
        /// The object just picked; SelectionObject stores it into the first or second slot.
        /// </summary>
        public uint CurrentSelectedNetworkId;
        public uint CurrentSelectedParentNetworkId;

        /// <summary>
        /// Stored slot ids; SelectionObject compares against them to skip repeated selections.
        /// </summary>
        public uint FirstSelectedNetworkId;
        public uint SecondSelectedNetworkId;
        public uint FirstSelectedParentNetworkId;
        public uint SecondSelectedParentNetworkId;

        public int StackModeIndex;
        public int HorizontalAlignmentIndex;
        public int VerticalAlignmentIndex;

        /// <summary>
        /// EnableStack replays this into the panel's bounding box visibility.
        /// </summary>
        public bool IsStackBoundEnabled = true;
        public bool IsSelectedFromHierarchy = false;

        private HierarchySynchronizationMediator _hierarchySynchronizationMediator;
        private MultiUserService _multiUserService;

        /// <summary>
        /// These properties go through the mediator on every read, so they depend on the mediator
        /// set by the constructor.
        /// </summary>
        private StackingTool _stackingTool => this._stackToolsMediator.StackingTool;
        private StackingSelectionViewModel _selectionViewModel;
        private StackingSelectionModel _selectionModel => this._stackingTool.SelectionDataModel;
        private StackingPanelViewModel _stackingPanelViewModel;
        private AlignmentViewModel _alignViewModel => this._stackToolsMediator.AlignViewModel;
        private InsideStackingModeViewModel _insideStackModeViewModel => this._stackToolsMediator.InsideStackingInsideModeViewModel;
        private OutsideStackingModeViewModel _outsideStackModeViewModel => this._stackToolsMediator.OutsideStackingInsideModeViewModel;

        private StackToolMediator _stackToolsMediator;

        private SelectionUpdateInfo _firstObjectInfo;
        private SelectionUpdateInfo _secondObjectInfo;

        /// <summary>
        /// Set once InitData has replayed a full pair, which stops later InitData calls from
        /// replaying it again until ResetData.
        /// </summary>
        private bool isInit;

        /// <summary>
        /// Takes its collaborators from the synchronisation object; the tool, selection model,
        /// alignment and stacking view models are read from the mediator each time they are used.
        /// </summary>
        public StackSynchronizedData(StackToolSynchronisation sentStackToolSynchronisation)
        {
            this._stackToolsMediator = sentStackToolSynchronisation.StackToolMediator;

            this._selectionViewModel = sentStackToolSynchronisation.SelectionViewModel;

            this._stackingPanelViewModel = sentStackToolSynchronisation.StackingPanelViewModel;

            this._hierarchySynchronizationMediator = sentStackToolSynchronisation.HierarchySynchronizationMediator;
            this._multiUserService = sentStackToolSynchronisation.MultiUserService;

            this._firstObjectInfo = null;
            this._firstObjectInfo = null;

            this.isInit = false;
        }

        /// <summary>
        /// Returns every field to its default and clears isInit, so the next InitData replays the
        /// whole state again.
        /// </summary>
        public void ResetData()
        {
            this.IsSelectedFromHierarchy = false;

            this.LocalConnectionId = -1;

            this.SelectedObjectIndex = 0;

            this.SelectionModeIndex = 0;

            this.CurrentSelectedNetworkId = 0;
            this.CurrentSelectedParentNetworkId = 0;

            this.FirstSelectedNetworkId = 0;
            this.FirstSelectedParentNetworkId = 0;

            this.SecondSelectedNetworkId = 0;
            this.SecondSelectedParentNetworkId = 0;

            this.StackModeIndex = 0;
            this.HorizontalAlignmentIndex = 0;
            this.VerticalAlignmentIndex = 0;

            this.IsStackBoundEnabled = true;

            this._firstObjectInfo = null;
            this._firstObjectInfo = null;

            this.isInit = false;
        }

        /// <summary>
        /// Copies the synchronized fields from a received snapshot, while the mediator, view models
        /// and services of this instance stay as they are.
        /// </summary>
        private void CopyData(StackSynchronizedData sendData)
        {
            this.IsSelectedFromHierarchy = sendData.IsSelectedFromHierarchy;

            this.LocalConnectionId = sendData.LocalConnectionId;

            this.SelectedObjectIndex = sendData.SelectedObjectIndex;

            this.SelectionModeIndex = sendData.SelectionModeIndex;

            this.CurrentSelectedNetworkId = sendData.CurrentSelectedNetworkId;

            this.FirstSelectedNetworkId = sendData.FirstSelectedNetworkId;
            this.FirstSelectedParentNetworkId = sendData.FirstSelectedParentNetworkId;

            this.SecondSelectedNetworkId = sendData.SecondSelectedNetworkId;
            this.SecondSelectedParentNetworkId = sendData.SecondSelectedParentNetworkId;

            this.StackModeIndex = sendData.StackModeIndex;
            this.HorizontalAlignmentIndex = sendData.HorizontalAlignmentIndex;
            this.VerticalAlignmentIndex = sendData.VerticalAlignmentIndex;

            this.IsStackBoundEnabled = sendData.IsStackBoundEnabled;
        }

        /// <summary>
        /// Copies the snapshot, applies its selection mode, then tries to resolve both objects. If
        /// either is not yet known locally, it returns with isInit still false, so a later call can
        /// retry. After one full replay, further calls copy data, apply the selection mode and
        /// resolve objects, but replay nothing else.
        /// </summary>
        public void InitData(StackSynchronizedData sendData)
        {
            this.CopyData(sendData);
            // The selection mode is applied on every call, even when the objects do not resolve
            // yet.
            this.SelectionMode();

            this._firstObjectInfo = GetSelectionModel(this.FirstSelectedNetworkId, this.FirstSelectedParentNetworkId);
            this._secondObjectInfo = GetSelectionModel(this.SecondSelectedNetworkId, this.SecondSelectedParentNetworkId);

            if (this._firstObjectInfo == null || this._secondObjectInfo == null)
            {
                return;
            }

            if (this.isInit)
            {
                return;
            }

            this.isInit = true;

            // Selects the first slot and then the second, which leaves SelectedObjectIndex at 2.
            this.SelectedObjectIndex = 1;
            this._selectionViewModel.MultiUserUpdateSelection(this.SelectedObjectIndex, this._firstObjectInfo);
            this.SelectedObjectIndex = 2;
            this._selectionViewModel.MultiUserUpdateSelection(this.SelectedObjectIndex, this._secondObjectInfo);

            // Modes and visibility are replayed after both objects are selected.
            this.StackMode();
            this.HorizontalAlignmentMode();
            this.VerticalAlignMode();
            this.EnableStack();
        }

        /// <summary>
        /// Returns null when the parent id, its hierarchy tree or the object id cannot be resolved;
        /// otherwise it wraps the object's node in that tree together with the hierarchy-panel
        /// flag.
        /// </summary>
        private SelectionUpdateInfo GetSelectionModel(uint selectedNetworkId, uint selectedParentNetworkId)
        {
            // The parent id locates the object that owns the hierarchy tree, and the object id is
            // then looked up inside that tree.
            if (!this._multiUserService.TryGetReferenceById(selectedParentNetworkId, out GameObject multiUserGameObject))
            {
                return null;
            }

            if (!this._hierarchySynchronizationMediator.TryGetHierarchyTree(multiUserGameObject, out HierarchyTree hierarchyTree))
            {
                return null;
            }

            if (this._multiUserService.TryGetReferenceById(selectedNetworkId, out GameObject localGameObject))
            {
                // GetHierarchyNode maps the object's transform to its node in the tree.
                HierarchyTreeElement selectedObject = hierarchyTree.GetHierarchyNode(localGameObject.transform);
                SelectionUpdateInfo multiUserInfo = new SelectionUpdateInfo()
                {
                    SelectedModel = selectedObject,
                    IsSelectedFromHierarchyPanel = this.IsSelectedFromHierarchy,
                };

                return multiUserInfo;
            }

            return null;
        }

        /// <summary>
        /// Installs a new selection mode only when the index differs from the current one, so
        /// repeated calls keep the existing mode instance.
        /// </summary>
        public void SelectionMode()
        {
            var selectionType = (StackSelectionType)this.SelectionModeIndex;

            if (this._selectionModel.SelectionModeType != selectionType)
            {
                var selectionMode = BaseStackSelectionMode.CreateSelectionMode(selectionType);
                this._stackingTool.UpdateSelectionMode(selectionMode);
            }
        }

        /// <summary>
        /// Resolves CurrentSelectedNetworkId in the same way as GetSelectionModel, but logs an
        /// error when the parent or tree is missing and stays silent when the object itself is
        /// missing.
        /// </summary>
        public void SelectionObject()
        {
            if (!this._multiUserService.TryGetReferenceById(this.CurrentSelectedParentNetworkId, out GameObject multiUserGameObject))
            {
                Debug.LogError("[StackSynchronizedData] The reference object of the Hierarchy Tree with Network ID could not be found");
                return;
            }

            HierarchyTree selectedHierarchyTree = null;
            if (!this._hierarchySynchronizationMediator.TryGetHierarchyTree(multiUserGameObject, out selectedHierarchyTree))
            {
                Debug.LogError("[StackSynchronizedData] The reference object of the Hierarchy Tree with Network ID could not be found");
                return;
            }

            if (this._multiUserService.TryGetReferenceById(this.CurrentSelectedNetworkId, out GameObject localGameObject))
            {
                HierarchyTreeElement selectedObject = selectedHierarchyTree.GetHierarchyNode(localGameObject.transform);
                SelectionUpdateInfo multiUserInfo = new SelectionUpdateInfo()
                {
                    SelectedModel = selectedObject,
                    IsSelectedFromHierarchyPanel = this.IsSelectedFromHierarchy,
                };

                // The slot id is updated and the view model notified only on a change, so a
                // repeated id causes no second selection update.
                if (this.SelectedObjectIndex == 1)
                {
                    if (this.FirstSelectedNetworkId != this.CurrentSelectedNetworkId)
                    {
                        this.FirstSelectedNetworkId = this.CurrentSelectedNetworkId;
                        this._selectionViewModel.MultiUserUpdateSelection(this.SelectedObjectIndex, multiUserInfo);
                    }
                }
                else
                {
                    if (this.SecondSelectedNetworkId != this.CurrentSelectedNetworkId)
                    {
                        this.SecondSelectedNetworkId = this.CurrentSelectedNetworkId;
                        this._selectionViewModel.MultiUserUpdateSelection(this.SelectedObjectIndex, multiUserInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the stacking mode for StackModeIndex and hands it to the inside or the outside
        /// view model.
        /// </summary>
        public void StackMode()
        {
            var stackModeType = (StackingModeType)this.StackModeIndex;

            // Indices 0 to 7 go to the inside view model and all others to the outside one; the
            // switch below decides which mode class is built.
            bool isInsideStack = this.StackModeIndex >= 0 && this.StackModeIndex <= 7;
            // Fallback for enum values the switch does not list.
            BaseStackingMode stackingMode = isInsideStack ? new InsideStackingModeCenter() : new OutsideStackingModeCenter();

            switch (stackModeType)
            {
                case StackingModeType.None:
                    stackingMode = new InsideStackingModeCenter();
                    break;
                case StackingModeType.InsideCenter:
                    stackingMode = new InsideStackingModeCenter();
                    break;
                case StackingModeType.InsideXUp:
                    stackingMode = new InsideStackingModeXup();
                    break;
                case StackingModeType.InsideXDown:
                    stackingMode = new InsideStackingModeXdown();
                    break;
                case StackingModeType.InsideYUp:
                    stackingMode = new InsideStackingModeYup();
                    break;
                case StackingModeType.InsideYDown:
                    stackingMode = new InsideStackingModeYdown();
                    break;
                case StackingModeType.InsideZUp:
                    stackingMode = new InsideStackingModeZup();
                    break;
                case StackingModeType.InsideZDown:
                    stackingMode = new InsideStackingModeZdown();
                    break;
                case StackingModeType.OutsideCenter:
                    stackingMode = new OutsideStackingModeCenter();
                    break;
                case StackingModeType.OutsideXUp:
                    stackingMode = new OutsideStackingModeXup();
                    break;
                case StackingModeType.OutsideXDown:
                    stackingMode = new OutsideStackingModeXdown();
                    break;
                case StackingModeType.OutsideYUp:
                    stackingMode = new OutsideStackingModeYup();
                    break;
                case StackingModeType.OutsideYDown:
                    stackingMode = new OutsideStackingModeYdown();
                    break;
                case StackingModeType.OutsideZUp:
                    stackingMode = new OutsideStackingModeZup();
                    break;
                case StackingModeType.OutsideZDown:
                    stackingMode = new OutsideStackingModeZdown();
                    break;
            }

            if (isInsideStack)
            {
                // Only one of the two view models receives the mode.
                this._insideStackModeViewModel.UpdateStackingMode(stackingMode);
            }
            else
            {
                this._outsideStackModeViewModel.UpdateStackingMode(stackingMode);
            }
        }

        /// <summary>
        /// Maps HorizontalAlignmentIndex to an alignment mode; an index other than Center, Left or
        /// Right throws ArgumentOutOfRangeException before the view model is touched.
        /// </summary>
        public void HorizontalAlignmentMode()
        {
            var alignmentType = (HorizontalAlignmentType)this.HorizontalAlignmentIndex;
            BaseHorAlignmentMode baseAlignment = new HorAlignmentModeCenter();

            switch (alignmentType)
            {
                case HorizontalAlignmentType.Center:
                    baseAlignment = new HorAlignmentModeCenter();
                    break;
                case HorizontalAlignmentType.Left:
                    baseAlignment = new HorAlignmentModeLeft();
                    break;
                case HorizontalAlignmentType.Right:
                    baseAlignment = new HorAlignmentModeRight();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            this._alignViewModel.UpdateHorizontalAlignmentMode(baseAlignment);
        }

        /// <summary>
        /// Works like HorizontalAlignmentMode for Center, Up and Down, with the same exception for
        /// any other index.
        /// </summary>
        public void VerticalAlignMode()
        {
            var alignmentType = (VerticalStackAlignmentType)this.VerticalAlignmentIndex;
            BaseVerticalAlignMode baseAlignment = new VerticalAlignModeCenter();

            switch (alignmentType)
            {
                case VerticalStackAlignmentType.Center:
                    baseAlignment = new VerticalAlignModeCenter();
                    break;
                case VerticalStackAlignmentType.Up:
                    baseAlignment = new VerticalAlignModeUp();
                    break;
                case VerticalStackAlignmentType.Down:
                    baseAlignment = new VerticalAlignModeDown();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            this._alignViewModel.UpdateVerticalAlignmentMode(baseAlignment);
        }

        /// <summary>
        /// Sets the panel's visibility from the snapshot rather than toggling it.
        /// </summary>
        public void EnableStack()
        {
            this._stackingPanelViewModel.IsBoundingBoxVisible = this.IsStackBoundEnabled;
        }
    }
}
