/*
 * Shows toolbox assets in a tree of plain styled labels and turns the tree's index selection into
 * a SelectionChanged event that carries the selected toolbox entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.UIBuilder._Common.Utils;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Infrastructure.AbsorberApp.ToolBox;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.Popup.MenuPopup.SubControllers
{
	public class AssetCreationTreeViewController : AssetTreeViewControllerBase
	{

		
		/// <summary>
		/// Carries null when the first selected row is a group or when looking up that row throws.
		/// </summary>
		public event Action<_Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxEntry.ToolBoxEntrySO> SelectionChanged;
		
		
		public override void Bind()
		{
			base.Bind();
		
			View.selectedIndicesChanged += OnSelectionChanged;
		}

		public override void Unbind()
		{
			// Unsubscribes before the base class unbinds, which reverses the order used in Bind.
			View.selectedIndicesChanged -= OnSelectionChanged;

			base.Unbind();
		}

		protected override void BindItem(VisualElement visualElement , AssetTreeViewItem item)
		{
		
			if (visualElement is not StyledLabelPlain typedElement)
			{
				throw new ArgumentNullException();
			}
			
			// Group rows have no toolbox item and show the group name. Item rows show the
			// blueprint name, or the entry's own name when the blueprint or its name is null.
			string value =
				(item.toolboxItem == null)? item.groupId.name : 
					item.toolboxItem.GetBlueprint()?.BlueprintName ?? item.toolboxItem.name;
			typedElement.text = value;
		}

		protected override VisualElement MakeItem()
		{
			return (new StyledLabelPlain())
				.AddClass(Style_Text.Content, Style_ItemList.Item)
				.ApplyTreeMakeItemHack();
		}

		private void OnSelectionChanged(IEnumerable<int> selectedIndices)
		{
			try
			{
				var index   = selectedIndices.FirstOrDefault();
				var item    = View.GetItemDataForIndex<AssetTreeViewItem>(index);
				
				SelectionChanged?.Invoke(item.toolboxItem);
			}
			catch (Exception e)
			{
				SelectionChanged?.Invoke(null);
			}
		}
	}
}
