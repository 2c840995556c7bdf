/*
 * Tracks the preview-selection state an element inherits from its ancestors. Every element whose
 * inherited state is PreviewSelected or PreviewUnselected is mirrored into one of two static sets,
 * and each element is in at most one of them. The constructor subscribes to the parent's
 * ElementPreviewSelectedProperty, and each change there is translated into a new inherited value.
 * SetValue then pushes that value recursively to the children's AncestorPreviewSelectedProperty.
 * Destroy unsubscribes and clears the element from both sets. The value is serialized as the
 * enum's 4-byte int.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.VeldeLin.Utilities.EnumUtils;

namespace CalriNia.VeldeLin.Definitions.HierarchyService
{
	public class AncestorPreviewSelectedProperty : IHierarchyElementProperty<PreviewSelectionState>, ISerializableHierarchyElementProperty
	{
		/// <summary>
		/// Both static sets are shared by every instance across all trees. OnElementSelectedChanged
		/// consults the selected set to decide what a child inherits.
		/// </summary>
		public static readonly HashSet<Services.HierarchyService.HierarchyTreeElement> AllAncestorPreviewUnSelectedElements = new HashSet<Services.HierarchyService.HierarchyTreeElement>();
		public static readonly HashSet<Services.HierarchyService.HierarchyTreeElement> AllAncestorPreviewSelectedElements = new HashSet<Services.HierarchyService.HierarchyTreeElement>();
		
		private PreviewSelectionState _value;
		
		public event EventHandler<PropertyEventArgs> OnPropertyChanged;
		public Services.HierarchyService.HierarchyTreeElement Reference { get; private set; }
		
		public bool IncludeChildren => true;

		public PreviewSelectionState DefaultValue => PreviewSelectionState.None;
		public bool HasDefaultValue => _value == DefaultValue;
		
		/// <summary>
		/// Nothing to set up here, because the parent subscription is made in the constructor.
		/// </summary>
		public void Init()
		{
			
		}
		public PreviewSelectionState Value {
			get => _value;
			set => SetValue(value);
		}
		
		/// <summary>
		/// A root element, or one whose parent lacks an ElementPreviewSelectedProperty, gets no
		/// subscription and stays at None unless set directly.
		/// </summary>
		public AncestorPreviewSelectedProperty(Services.HierarchyService.HierarchyTreeElement reference)
		{
			Reference = reference;
			_value = DefaultValue;
			ElementPreviewSelectedProperty parentPreviewSelectedProperty = Reference.ParentHierarchyTreeNode?.GetProperty<ElementPreviewSelectedProperty>();
			if (parentPreviewSelectedProperty == null) { return; }
			parentPreviewSelectedProperty.OnPropertyChanged += OnElementSelectedChanged;
		}
		
		/// <summary>
		/// e.Result is the parent's own preview property, and its Reference is the parent element.
		/// None and PreviewSelected are copied as they are. For PreviewUnselected the parent's own
		/// inherited state decides: if the grandparent is preview-selected, the parent is in
		/// AllAncestorPreviewSelectedElements, so this child stays PreviewSelected; otherwise it
		/// becomes PreviewUnselected.
		/// </summary>
		private void OnElementSelectedChanged(object sender, PropertyEventArgs e)
		{
			var ancestorPreviewSelectedProperty  = (ElementPreviewSelectedProperty)e.Result;
			switch (ancestorPreviewSelectedProperty.Value)
			{
				case PreviewSelectionState.None:
				case PreviewSelectionState.PreviewSelected:
					SetValue(ancestorPreviewSelectedProperty.Value);
					break;
				case PreviewSelectionState.PreviewUnselected:
					var result = e.Result.Reference;
					PreviewSelectionState value;
					if (AllAncestorPreviewSelectedElements.Contains(result))
					{
						value = PreviewSelectionState.PreviewSelected;
					}
					else
					{
						value = PreviewSelectionState.PreviewUnselected;
					}
					SetValue(value);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		/// <summary>
		/// The equality check ends the recursion and suppresses duplicate events. Undefined enum
		/// values reach the default branch and throw.
		/// </summary>
		private void SetValue(PreviewSelectionState value)
		{
			if (_value == value) { return; }
				
			_value = value;
			switch (_value)
			{
				case PreviewSelectionState.None:
					if (AllAncestorPreviewSelectedElements.Contains(Reference))
					{
						AllAncestorPreviewSelectedElements.Remove(Reference);
					}
						
					if (AllAncestorPreviewUnSelectedElements.Contains(Reference))
					{
						AllAncestorPreviewUnSelectedElements.Remove(Reference);
					}
					break;
				case PreviewSelectionState.PreviewSelected:
					if (AllAncestorPreviewUnSelectedElements.Contains(Reference))
					{
						AllAncestorPreviewUnSelectedElements.Remove(Reference);
					}
					if (!AllAncestorPreviewSelectedElements.Contains(Reference))
					{
						AllAncestorPreviewSelectedElements.Add(Reference);
					}
					break;
				case PreviewSelectionState.PreviewUnselected:
					if (AllAncestorPreviewSelectedElements.Contains(Reference))
					{
						AllAncestorPreviewSelectedElements.Remove(Reference);
					}
					if (!AllAncestorPreviewUnSelectedElements.Contains(Reference))
					{
						AllAncestorPreviewUnSelectedElements.Add(Reference);
					}
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(value), value, null);
			}
		
			// Children are updated only when this element has no explicit preview state of its
			// own, meaning it is in neither ElementPreviewSelectedProperty set. Every child in
			// HierarchyTreeChildren must carry an AncestorPreviewSelectedProperty.
			if(!ElementPreviewSelectedProperty.AllPreviewSelectedElements.Contains(Reference) && !ElementPreviewSelectedProperty.AllPreviewUnSelectedElements.Contains(Reference))
			{foreach (var child in Reference.HierarchyTreeChildren)
			{
				child.GetProperty<AncestorPreviewSelectedProperty>().SetValue(value);
			}}
			// Raised after the subtree has been updated, so listeners see the children already
			// changed.
			OnPropertyChanged?.Invoke(this,new PropertyEventArgs(this,true));
		}
		
		public void Destroy()
		{
			if (AllAncestorPreviewSelectedElements.Contains(Reference))
			{
				AllAncestorPreviewSelectedElements.Remove(Reference);
			}
				
			if (AllAncestorPreviewUnSelectedElements.Contains(Reference))
			{
				AllAncestorPreviewUnSelectedElements.Remove(Reference);
			}
			ElementPreviewSelectedProperty parentPreviewSelectedProperty = Reference.ParentHierarchyTreeNode?.GetProperty<ElementPreviewSelectedProperty>();
			if (parentPreviewSelectedProperty != null)
			{
				parentPreviewSelectedProperty.OnPropertyChanged -= OnElementSelectedChanged;
			}
			Reference = null;
		}

		public byte[] ValueToBytes(BinarySerializationProvider serializationProvider)
		{
			return BitConverter.GetBytes(Convert.ToInt32(Value));
		}

		/// <summary>
		/// Needs at least four bytes starting at index 0. Assignment goes through Value, so the
		/// sets and the children update as they would for a direct change.
		/// </summary>
		public void SetValueFromBytes(BinarySerializationProvider serializationProvider, byte[] bytes, bool calledFromService = true)
		{
			var intValue = BitConverter.ToInt32(bytes, 0);
			Value = intValue.ToEnum<PreviewSelectionState>();
		}
	}
}
