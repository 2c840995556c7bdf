/*
 * Holds the base and stacked elements of a stack operation and installs the stacking, alignment
 * and selection modes that compute their layout. Zenject injects the mediator, whose DataModel
 * holds the active modes, offset and direction, and it also injects the selection model. Each mode
 * gets a back-reference to this tool before it is stored, so it can reach DataModel. The stacking
 * mode's Apply computes Offset and Direction, and UpdateStackedBoxPosition turns them into the
 * stacked box's pose; deleting a model clears the affected boxes and resets the mode.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    using CalriNia.ARES.Systems.Tools.BoundingBoxWidget;
    using CalriNia.Services.HierarchyService;
    using UnityEngine;
    using Zenject;

    public class StackingTool
    {
        [Inject] private StackToolMediator _mediator;

        [Inject] private StackingSelectionModel _selectionDataModel;

        public HierarchyTreeElement SelectedModel;

        public readonly StackingElement BaseElement = new StackingElement();

        public readonly StackingElement StackedElement = new StackingElement();

        /// <summary>
        /// Resolved through the mediator on each access, so it follows whatever model the mediator
        /// currently holds.
        /// </summary>
        private StackingModel _dataModel => _mediator.DataModel;

        public StackingModel DataModel => _dataModel;

        public StackingSelectionModel SelectionDataModel => _selectionDataModel;

        public HierarchyTreeElement BaseModel => BaseElement.Model;

        public HierarchyTreeElement StackedModel => StackedElement.Model;

        public BoundingBoxControl BaseBox => BaseElement.BoundingBox;

        public BoundingBoxControl StackedBox => StackedElement.BoundingBox;

        /// <summary>
        /// Installs Center stacking, Center horizontal and vertical alignment and Hierarchy
        /// selection, each linked back to this tool; the vertical modes' Model property needs that
        /// link.
        /// </summary>
        public void InitializeUi()
        {
            var stackMode = new InsideStackingModeCenter();
            stackMode.SetStackingService(this);
            this._dataModel.StackMode = stackMode;

            this._dataModel.HorAlignmentMode = new HorAlignmentModeCenter();
            this._dataModel.HorAlignmentMode.StackingTool = this;

            this._dataModel.VerticalAlignMode = new VerticalAlignModeCenter();
            this._dataModel.VerticalAlignMode.StackingTool = this;

            this._selectionDataModel.SelectionMode = new StackSelectionModeHierarchy();
            this._selectionDataModel.SelectionMode.StackingTool = this;
        }

        /// <summary>
        /// Applies the stacking mode only when both boxes exist, so a half-filled pair is not laid
        /// out.
        /// </summary>
        public void NewObjectSelected()
        {
            if (this.StackedBox != null && this.BaseBox != null)
            {
                this.ApplyStackingMode();
            }
        }

        /// <summary>
        /// Flips the shared visibility flag and pushes the new value to both elements.
        /// </summary>
        public void ToggleBoundingBoxVisibility()
        {
            _dataModel.IsBoundingBoxVisible = !_dataModel.IsBoundingBoxVisible;

            bool toggle = _dataModel.IsBoundingBoxVisible;
            this.BaseElement.ShowBoundingBox(toggle);
            this.StackedElement.ShowBoundingBox(toggle);
        }

        public void ShowBoundingBox()
        {
            bool toggle = _dataModel.IsBoundingBoxVisible;
            this.BaseElement.ShowBoundingBox(toggle);
            this.StackedElement.ShowBoundingBox(toggle);
        }

        /// <summary>
        /// Hides both boxes without changing the flag, so ShowBoundingBox can restore the previous
        /// state.
        /// </summary>
        public void HideShowBoundingBox()
        {
            this.BaseElement.ShowBoundingBox(false);
            this.StackedElement.ShowBoundingBox(false);
        }

        public void UpdateStackingMode(BaseStackingMode newStackingMode)
        {
            newStackingMode.SetStackingService(this);
            this._dataModel.StackMode = newStackingMode;
        }

        public void ApplyStackingMode()
        {
            this._dataModel.StackMode.Apply();
        }

        /// <summary>
        /// Gives the stacked box the base box's yaw while keeping its own X and Z Euler angles. It
        /// then places the box at the base position plus Direction times Offset: a base at (0,0,0)
        /// with Direction (0,0,1) and Offset 0.8 gives (0,0,0.8).
        /// </summary>
        public Vector3 UpdateStackedBoxPosition()
        {
            Vector3 newBaseBoxPosition = this.BaseBox.Position;
            Quaternion newStackedBoxRotation = this.StackedBox.Rotation;

            Vector3 baseBoxCurrentOrientation = this.BaseBox.Rotation.eulerAngles;
            Vector3 stackedBoxCurrentRotation = this.StackedBox.Rotation.eulerAngles;
            stackedBoxCurrentRotation.y = baseBoxCurrentOrientation.y;

            newStackedBoxRotation.eulerAngles = stackedBoxCurrentRotation;

            this.StackedBox.UpdatePosition(newBaseBoxPosition, newStackedBoxRotation);

            Vector3 newStackedBoxPosition = newBaseBoxPosition + _dataModel.Direction * _dataModel.Offset;
            this.StackedBox.UpdatePosition(newStackedBoxPosition, newStackedBoxRotation);

            return newStackedBoxPosition;
        }

        public void UpdateVerticalAlignmentMode(BaseVerticalAlignMode newVerticalAlignment)
        {
            newVerticalAlignment.StackingTool = this;
            _dataModel.VerticalAlignMode = newVerticalAlignment;
        }

        public void UpdateHorizontalAlignmentMode(BaseHorAlignmentMode newHorizontalAlignment)
        {
            newHorizontalAlignment.StackingTool = this;
            _dataModel.HorAlignmentMode = newHorizontalAlignment;
        }

        public void UpdateSelectionMode(BaseStackSelectionMode newSelectionMode)
        {
            newSelectionMode.StackingTool = this;
            _selectionDataModel.SelectionMode = newSelectionMode;
        }

        /// <summary>
        /// If both elements exist and both come from the deleted import, with the same top-level
        /// import id, both models and boxes are removed. Otherwise only the box of each element
        /// whose model has the id is removed. In either case the stacking mode is reset, unless
        /// both elements are empty.
        /// </summary>
        public void DeleteModel(string deletedModelId)
        {
            if (this.BaseModel == null && this.StackedModel == null)
            {
                return;
            }

            if (this.BaseModel != null && this.StackedModel != null)
            {
                string idFromTop = this.BaseModel.GetImportIdFromTop();

                if (idFromTop == this.StackedModel.GetImportIdFromTop() && idFromTop == deletedModelId)
                {
                    this.BaseElement.DeleteModel();
                    this.StackedElement.DeleteModel();

                    this.BaseElement.DeleteBox();
                    this._selectionDataModel.BaseElementName = "";

                    this.StackedElement.DeleteBox();
                    this._selectionDataModel.StackedElementName = "";

                    this.ResetStackingMode();
                    return;
                }
            }

            if (this.BaseModel != null && this.BaseModel.HasId(deletedModelId))
            {
                this.BaseElement.DeleteBox();
                this._selectionDataModel.BaseElementName = "";
            }

            if (this.StackedModel != null && this.StackedModel.HasId(deletedModelId))
            {
                this.StackedElement.DeleteBox();
                this._selectionDataModel.StackedElementName = "";
            }

            this.ResetStackingMode();
        }

        public void ResetTransform()
        {
            this.BaseElement.ResetPosition();
            this.StackedElement.ResetPosition();
        }

        public void ResetBoundingBoxes()
        {
            this.BaseElement.ResetBoundingBox();
            this.StackedElement.ResetBoundingBox();
        }

        public void ResetStackingMode()
        {
            this._dataModel.StackMode.Reset();
        }
    }
}
