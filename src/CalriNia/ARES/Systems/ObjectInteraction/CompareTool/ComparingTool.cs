/*
 * Compares two models, a base and a stacked one, each wrapped in a ComparingElement, using one
 * shared ComparingBoundBox widget whose clipping planes cut both. Init builds the elements and the
 * selection mode and listens to the view model; each toggle change is copied into the mediator's
 * ComparingModel, applied locally and passed to ComparingToolSynchronisation, while the MultiUser
 * methods apply received values without sending them on. Once both elements hold a model,
 * SelectionModelUpdate respawns the widget. The widget is sized from both models' bounds, parented
 * to the base model, and gets its clipping renderers after a short delay. Deleting, resetting or
 * realigning destroys the widget and clears or restores the models.
 */
using CalriNia.ARES.Systems.Tools.BoundingBoxWidget;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.Services.HierarchyService;
using Microsoft.MixedReality.Toolkit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity.Burst;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.CompareTool
{
	public class ComparingTool
	{
		[Inject] private ComparingSelectionModel _selectionDataModel;
		[Inject] private ComparingToolMediator _comparingToolMediator;
		[Inject] private ComparingViewModel _comparingViewModel;
		[Inject] private ComparingSelectionViewModel _selectionViewModel;
		[Inject] private ComparingToolSynchronisation _comparingToolSynchronisation;

		public HierarchyTreeElement SelectedModel;
		public ComparingElement BaseElement;
		public ComparingElement StackedElement;
		public ComparingBoundBox ComparingBoundBox;

		private Transform comparisonTransform => ComparingBoundBox.transform;
		/// <summary>
		/// World positions of each model's bounding-box helper, captured in
		/// CalculateScaleAndPosition and compared in SelectionModelUpdate.
		/// </summary>
		private Vector3 _baseModelBoxPosition;
		private Vector3 _stackedModelBoxPosition;

		#region Copy Configurations

		/// <summary>
		/// Current clipping configuration; ResetComparing replaces it with a CompareXAxis and
		/// UpdateClippingAxis with the configuration passed in.
		/// </summary>
		private BaseCompareClippingConfiguration ClippingAxis = new BaseCompareClippingConfiguration();
		#endregion

		#region DataModel

		public ComparingSelectionModel SelectionDataModel { get => _selectionDataModel; }
		/// <summary>
		/// Read through the mediator on every access, so the tool and the mediator share one
		/// ComparingModel instance.
		/// </summary>
		private ComparingModel _dataModel => _comparingToolMediator.DataModel;
		public ComparingModel DataModel { get => _dataModel; }

		#endregion

		public void Init()
		{
			BaseElement = new ComparingElement(true, this);

			StackedElement = new ComparingElement(false, this);

			_selectionDataModel.SelectionMode = new StackSelectionModeHierarchy();
			_selectionDataModel.SelectionMode.ComparingTool = this;

			_comparingViewModel.PropertyChanged += ComparingViewModel_PropertyChanged;

			// SetComparingModel comes after ResetComparing because ResetComparing replaces
			// ClippingAxis; called earlier it would bind the discarded configuration.
			ResetComparing();

			ClippingAxis.SetComparingModel(this);
		}

		/// <summary>
		/// Each case first compares the view-model value with the data model, so a notification
		/// that carries an unchanged value is neither applied nor passed to an RPC.
		/// </summary>
		private void ComparingViewModel_PropertyChanged(object sender, string propertyName)
		{
			switch (propertyName)
			{
				case nameof(ComparingViewModel.EnableBoundBoxCommand):
					if (_dataModel.IsBoundingBoxVisible != _comparingViewModel.EnableBoundBoxCommand)
					{
						_dataModel.IsBoundingBoxVisible = _comparingViewModel.EnableBoundBoxCommand;
						EnableBounding();
						_comparingToolSynchronisation.RPC_EnableCompareBox(_dataModel.IsBoundingBoxVisible);
					}
					break;
				// Turning A-to-B mode on or off also hides a visible bounding box, but only the
				// A-to-B flag is passed to RPC_ApplyAToB.
				case nameof(ComparingViewModel.EnableAtoBMode):
					if (_dataModel.IsAtoBMode != _comparingViewModel.EnableAtoBMode)
					{
						_dataModel.IsAtoBMode = _comparingViewModel.EnableAtoBMode;
						ApplyAtoBMode();
						if (_dataModel.IsBoundingBoxVisible)
						{
							_dataModel.IsBoundingBoxVisible = false;
							EnableBounding();
						}
						_comparingToolSynchronisation.RPC_ApplyAToB(_dataModel.IsAtoBMode);
					}
					break;
				case nameof(ComparingViewModel.IsRevert):
					if (_dataModel.IsRevert != _comparingViewModel.IsRevert)
					{
						_dataModel.IsRevert = _comparingViewModel.IsRevert;
						ApplyRevert();
						_comparingToolSynchronisation.RPC_ApplyRevert(_dataModel.IsRevert);
					}
					break;
			}
		}

		public void OnTreeOnPropertiesChanged(HierarchyTree sender)
		{
		}

		/// <summary>
		/// UpdateToggleButtons runs whether or not both models are set. With both set, passing true
		/// forces the widget to be destroyed and respawned, which also refreshes the two helper
		/// positions the check below compares.
		/// </summary>
		public void SelectionModelUpdate()
		{
			var hasBothModels = BaseElement.Model != null && StackedElement.Model != null;
			_comparingViewModel.UpdateToggleButtons();		
			if (hasBothModels)
			{
				UpdateClippingAxis(ClippingAxis, true);
				ApplyAtoBMode();
				// Models have different position
				if (!ModelsHaveSamePosition(_baseModelBoxPosition, _stackedModelBoxPosition))
				{
					_comparingToolMediator.ModelsDifferentPosition();
				}
			}
		}

		/// <summary>
		/// CalculateScaleAndPosition must run first because it fills BoundPosition, BoundScale and
		/// BoundTransform, which SpawnWidget reads. UpdateClippingConfiguration is async void, so
		/// it finishes after this method returns.
		/// </summary>
		private void SpawnTool()
		{
			CalculateScaleAndPosition();
			ComparingBoundBox = _comparingToolMediator.SpawnWidget(_dataModel.BoundPosition, _dataModel.BoundScale, _dataModel.BoundTransform);
			ComparingBoundBox.DetachFormObject();
			ComparingBoundBox.transform.localScale = _dataModel.BoundScale;
			UpdateClippingConfiguration();
		}

		/// <summary>
		/// The BoundingBoxControl on the model node is reused; one is added and initialised from
		/// the mediator's BoxConfiguration only when the node has none. Every call subscribes the
		/// element, so the caller must unsubscribe it, as CalculateScaleAndPosition does.
		/// </summary>
		private BoundingBoxControl AddBoundingBox(ComparingElement sentModel)
		{
			GameObject boxBase = sentModel.Model.ModelNode.gameObject;
			var boundControlBase = boxBase.GetComponent<BoundingBoxControl>();
			if (boundControlBase == null)
			{
				boundControlBase = boxBase.AddComponent<BoundingBoxControl>();
				boundControlBase.Initialize(_comparingToolMediator.BoxConfiguration);
			}
			boundControlBase.Subscriber(sentModel);
			return boundControlBase;
		}

		/// <summary>
		/// The widget is positioned at the base model's bounds centre and parented to the base
		/// model node, while its scale takes the larger of the two models on each axis. For
		/// example, base (1, 2, 1) and stacked (3, 1, 1) give BoundScale (3, 2, 1). Both helper
		/// boxes are unsubscribed and hidden afterwards, so only the shared widget is shown.
		/// </summary>
		private void CalculateScaleAndPosition()
		{

			BoundingBoxControl boundModelBaseElement = AddBoundingBox(BaseElement);
			_dataModel.BoundPositionBaseElement = boundModelBaseElement.BoundsControl.TargetBounds.center;
			Vector3 correctScaleModelBase = CorrectedScale(BaseElement.Model.AllModelParents, boundModelBaseElement.BoundsControl);
			_dataModel.BoundScaleBaseElement = BoundsReferencedToLocalScale(boundModelBaseElement.BoundsControl, correctScaleModelBase);

			BoundingBoxControl boundModelStackedElement = AddBoundingBox(StackedElement);
			_dataModel.BoundPositionStackedElement = boundModelStackedElement.BoundsControl.TargetBounds.center;
			Vector3 correctScaleModelStack = CorrectedScale(StackedElement.Model.AllModelParents, boundModelStackedElement.BoundsControl);
			_dataModel.BoundScaleStackedElement = BoundsReferencedToLocalScale(boundModelStackedElement.BoundsControl, correctScaleModelStack);

			_baseModelBoxPosition = boundModelBaseElement.HelperPosition.position;
			_stackedModelBoxPosition = boundModelStackedElement.HelperPosition.position;

			boundModelBaseElement.Unsubscribe(BaseElement);
			boundModelStackedElement.Unsubscribe(StackedElement);

			_dataModel.BoundPosition = _dataModel.BoundPositionBaseElement;

			_dataModel.BoundScale.x = Mathf.Max(_dataModel.BoundScaleBaseElement.x, _dataModel.BoundScaleStackedElement.x);
			_dataModel.BoundScale.y = Mathf.Max(_dataModel.BoundScaleBaseElement.y, _dataModel.BoundScaleStackedElement.y);
			_dataModel.BoundScale.z = Mathf.Max(_dataModel.BoundScaleBaseElement.z, _dataModel.BoundScaleStackedElement.z);
			_dataModel.BoundTransform = BaseElement.Model.ModelNode;

			boundModelBaseElement.IsVisible = false;
			boundModelStackedElement.IsVisible = false;
		}

		/// <summary>
		/// Multiplies the bounds size by the scale component by component; size (2, 1, 1) with
		/// scale (0.5, 1, 1) gives (1, 1, 1).
		/// </summary>
		private Vector3 BoundsReferencedToLocalScale(Microsoft.MixedReality.Toolkit.UI.BoundsControl.BoundsControl boundControl, Vector3 correctScale)
		{
			Vector3 modelSize = boundControl.TargetBounds.size;
			return new Vector3(modelSize.x * correctScale.x, modelSize.y * correctScale.y, modelSize.z * correctScale.z);
		}

		/// <summary>
		/// Starts from the bounds control object's own localScale and multiplies in each listed
		/// element's localScale. Own (2, 2, 2) with parents (0.5, 1, 1) and (1, 1, 3) gives (1, 2,
		/// 6). A null list returns the object's own localScale.
		/// </summary>
		private Vector3 CorrectedScale(List<HierarchyTreeElement> roots, Microsoft.MixedReality.Toolkit.UI.BoundsControl.BoundsControl boundControl)
		{
			Vector3 scale = boundControl.gameObject.transform.localScale;
			if (roots != null)
			{
				foreach (var item in roots)
				{
					var parentScales = item.ModelNode.gameObject.transform.localScale;
					scale.x = scale.x * parentScales.x;
					scale.y = scale.y * parentScales.y;
					scale.z = scale.z * parentScales.z;
				}
			}
			return scale;
		}

		/// <summary>
		/// Waits 10 ms, then assigns renderers and applies the clipping. It passes false so the
		/// call updates the spawned widget instead of respawning it again.
		/// </summary>
		private async void UpdateClippingConfiguration()
		{
			await Task.Delay(10);
			UpdateClippingMeshRenderers();
			UpdateClippingAxis(ClippingAxis, false);
		}

		/// <summary>
		/// Does nothing unless both models are set. The Unity bool comparison also treats a
		/// destroyed widget as missing, which leads to a respawn. On the respawn path sentConfig is
		/// not stored; the new widget gets the current ClippingAxis through
		/// UpdateClippingConfiguration.
		/// </summary>
		public void UpdateClippingAxis(BaseCompareClippingConfiguration sentConfig, bool isRespawnTool)
		{
			if (StackedElement.Model == null || BaseElement.Model == null)
			{
				return;
			}

			if (ComparingBoundBox == false || isRespawnTool)
			{
				DestroyWidget();
				SpawnTool();
				return;
			}
			sentConfig.SetComparingModel(this);
			ClippingAxis = sentConfig;
			_dataModel.Axis = ClippingAxis.MovementType;
			if (ComparingBoundBox != null)
			{
				ComparingBoundBox.UpdateClippingPlane(ClippingAxis);
				ComparingBoundBox.EnableBoundBox(_dataModel.IsBoundingBoxVisible);
			}
		}

		/// <summary>
		/// If either clipping plane is missing, the current renderers are left unchanged. Otherwise
		/// each element's child renderers are bound to its own plane.
		/// </summary>
		private void UpdateClippingMeshRenderers()
		{
			var baseClipping = ComparingBoundBox.BaseClippingPlane;
			var comparingClipping = ComparingBoundBox.ComparandClippingPlane;
			if (baseClipping == null || comparingClipping == null)
			{
				return;
			}

			ComparingBoundBox.ClearRenderers();

			ComparingBoundBox.SetRenderersBase(baseClipping, BaseElement.ChildrenRenderers);
			ComparingBoundBox.SetRenderersStacked(comparingClipping, StackedElement.ChildrenRenderers);
		}

		/// <summary>
		/// Restores the default flags: box visible, A-to-B off and revert off. A-to-B off is
		/// applied to both elements while they still hold their models, before the models are
		/// cleared.
		/// </summary>
		public void RemoveWidget()
		{
			_dataModel.IsBoundingBoxVisible = true;

			_dataModel.IsAtoBMode = false;
			BaseElement.ApplyAtoBMode(_dataModel.IsAtoBMode);
			StackedElement.ApplyAtoBMode(_dataModel.IsAtoBMode);

			_dataModel.IsRevert = false;
			DestroyWidget();
			BaseElement.Model = null;
			StackedElement.Model = null;
		}

		private void DestroyWidget()
		{
			if (ComparingBoundBox != null)
			{
				// The reference is nulled after DestroyImmediate so that later != null checks see
				// the widget as gone.
				UnityEngine.Object.DestroyImmediate(ComparingBoundBox.gameObject);
				ComparingBoundBox = null;
			}
		}

		public void UpdateSelectionMode(BaseStackSelectionMode newSelectionMode)
		{
			newSelectionMode.ComparingTool = this;

			_selectionDataModel.SelectionMode = newSelectionMode;
		}

		private void ApplyAtoBMode()
		{
			BaseElement.ApplyAtoBMode(_dataModel.IsAtoBMode);
			StackedElement.ApplyAtoBMode(_dataModel.IsAtoBMode);
		}

		/// <summary>
		/// The base element is in A mode when not reverted and the stacked one when reverted, so
		/// exactly one of them is A. A-to-B is then reapplied so the swapped roles take effect.
		/// </summary>
		private void ApplyRevert()
		{
			BaseElement.SetAMode(!_dataModel.IsRevert);
			StackedElement.SetAMode(_dataModel.IsRevert);
			BaseElement.ApplyAtoBMode(_dataModel.IsAtoBMode);
			StackedElement.ApplyAtoBMode(_dataModel.IsAtoBMode);
		}

		private void EnableBounding()
		{
			if (ComparingBoundBox != null)
			{
				ComparingBoundBox.EnableBoundBox(_dataModel.IsBoundingBoxVisible);
			}
		}

		/// <summary>
		/// Uses the stored visibility so reopening the panel restores the last state;
		/// HideClippingBound leaves the stored flag untouched.
		/// </summary>
		public void ShowClippingBound()
		{
			if (ComparingBoundBox != null)
			{
				ComparingBoundBox.EnableBoundBox(_dataModel.IsBoundingBoxVisible);
			}
		}

		public void HideClippingBound()
		{
			if (ComparingBoundBox != null)
			{
				ComparingBoundBox.EnableBoundBox(false);
			}
		}

		public void ResetComparing()
		{
			ClippingAxis = new CompareXAxis();
			ClippingAxis.MovementType = CompareAxis.XAxis;
			_dataModel.Axis = ClippingAxis.MovementType;
		}

		/// <summary>
		/// Renderers are cleared before RemoveWidget destroys the widget, and the UI is refreshed
		/// afterwards.
		/// </summary>
		public void ResetOption()
		{
			if (ComparingBoundBox != null)
			{
				ComparingBoundBox.ClearRenderers();
			}
			RemoveWidget();
			_selectionViewModel.UpdateObjectNames();
			_comparingViewModel.UpdateToggleButtons();
		}

		/// <summary>
		/// Three cases are handled. If neither element has a model, it returns. If both hold the
		/// deleted id, there is a full reset. Otherwise each element matching the id loses its
		/// model and its name, and the widget is destroyed.
		/// </summary>
		public void DeleteModel(string deletedModelId)
		{
			if (BaseElement.Model == null && StackedElement.Model == null)
				return;

			if (BaseElement.Model != null && StackedElement.Model != null)
			{
				var baseId = BaseElement.Id;
				if (baseId == StackedElement.Id && baseId == deletedModelId)
				{
					BaseElement.Model = null;
					StackedElement.Model = null;
					ResetOption();
					_selectionViewModel.UpdateObjectNames();
					return;
				}
			}

			if (BaseElement != null && BaseElement.HasId(deletedModelId))
			{
				DestroyWidget();
				BaseElement.Model = null;
				_selectionDataModel.BaseElementName = "";
				_selectionViewModel.UpdateObjectNames();
			}

			if (StackedElement != null && StackedElement.HasId(deletedModelId))
			{
				DestroyWidget();
				StackedElement.Model = null;
				_selectionDataModel.StackedElementName = "";
				_selectionViewModel.UpdateObjectNames();
			}
		}

		/// <summary>
		/// Each axis may differ by at most 0.1 units. (0, 0, 0) and (0.05, 0.1, 0) count as the
		/// same position; (0, 0, 0) and (0.2, 0, 0) do not.
		/// </summary>
		private bool ModelsHaveSamePosition(Vector3 modelOne, Vector3 modelTwo)
		{
			bool isSameAxisX = Mathf.Abs(modelOne.x - modelTwo.x) <= 0.1f;
			bool isSameAxisY = Mathf.Abs(modelOne.y - modelTwo.y) <= 0.1f;
			bool isSameAxisZ = Mathf.Abs(modelOne.z - modelTwo.z) <= 0.1f;
			return (isSameAxisX && isSameAxisY && isSameAxisZ);
		}

		#region MULTIUSER

		/// <summary>
		/// Applies a received value with no RPC, so the change is not sent back.
		/// </summary>
		public void MultiUserReceivedEnableBounding(bool isBoundBox)
		{
			_dataModel.IsBoundingBoxVisible = isBoundBox;
			if (ComparingBoundBox != null)
			{
				ComparingBoundBox.EnableBoundBox(_dataModel.IsBoundingBoxVisible);
			}
		}

		/// <summary>
		/// When firstTime is true, a visible box stays visible but is reapplied. When it is false,
		/// the box is hidden as on a local toggle.
		/// </summary>
		public void AtoBPropertyChanged_MultiUser(bool isAtoBMode, bool firstTime)
		{
			_dataModel.IsAtoBMode = isAtoBMode;
			ApplyAtoBMode();
			if (_dataModel.IsBoundingBoxVisible)
			{
				if (!firstTime)
				{
					_dataModel.IsBoundingBoxVisible = false;
				}
				EnableBounding();
			}
		}

		public void InvertPropertyChanged_MultiUser(bool invert)
		{
			_dataModel.IsRevert = invert;
			ApplyRevert();
		}

		/// <summary>
		/// The models are saved first because ResetOption clears them. They are then restored, and
		/// SelectionModelUpdate respawns the widget at the realigned positions.
		/// </summary>
		public void UpdatePositionAfterRealignment()
		{
			var baseElementModel = BaseElement.Model;
			var stackedElementModel = StackedElement.Model;
			ResetComparing();
			ResetOption();
			BaseElement.Model = baseElementModel;
			StackedElement.Model = stackedElementModel;
			_selectionViewModel.UpdateObjectNames();
			SelectionModelUpdate();
		}

		#endregion
	}
}
