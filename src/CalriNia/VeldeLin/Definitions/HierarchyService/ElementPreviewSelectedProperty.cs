/*
 * Holds an element's own three-way preview-selection state and mirrors it into two static sets
 * shared by all instances. An element is in at most one set, and in neither while None.
 * AncestorPreviewSelectedProperty subscribes to OnPropertyChanged to follow a parent's change, and
 * checks these sets to decide whether to propagate to children.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.VeldeLin.Utilities.EnumUtils;

namespace CalriNia.VeldeLin.Definitions.HierarchyService
{
	public class ElementPreviewSelectedProperty : IHierarchyElementProperty<PreviewSelectionState>, ISerializableHierarchyElementProperty
	{
		/// <summary>
		/// Every instance in every tree shares these sets; Destroy is what takes an element back
		/// out of them.
		/// </summary>
		public static readonly HashSet<Services.HierarchyService.HierarchyTreeElement> AllPreviewSelectedElements = new HashSet<Services.HierarchyService.HierarchyTreeElement>();
		public static readonly HashSet<Services.HierarchyService.HierarchyTreeElement> AllPreviewUnSelectedElements = new HashSet<Services.HierarchyService.HierarchyTreeElement>();
		
		private PreviewSelectionState _value;
		
		public event EventHandler<PropertyEventArgs> OnPropertyChanged;

		public PreviewSelectionState DefaultValue => PreviewSelectionState.None;
		public bool HasDefaultValue => _value == DefaultValue;
		
		public void Init()
		{
		}
		public bool IncludeChildren => true;
		public PreviewSelectionState Value
		{
			get => _value;
			set => SetValue(value);
		}

		public Services.HierarchyService.HierarchyTreeElement Reference { get; private set; }
		public ElementPreviewSelectedProperty(Services.HierarchyService.HierarchyTreeElement reference)
		{
			Reference = reference;
			_value = DefaultValue;
		}
		
		/// <summary>
		/// Removes the element from both sets without raising OnPropertyChanged.
		/// </summary>
		public void Destroy()
		{
			if (AllPreviewSelectedElements.Contains(Reference))
			{
				AllPreviewSelectedElements.Remove(Reference);
			}
			if (AllPreviewUnSelectedElements.Contains(Reference))
			{
				AllPreviewUnSelectedElements.Remove(Reference);
			}
			Reference = null;
		}
		
		/// <summary>
		/// Returns early on an unchanged value, so no event fires. The sets are updated before the
		/// event, so handlers checking them see the new state. The event's sender is the element
		/// rather than this property, and calledFromService travels in PropertyEventArgs; the Value
		/// setter always passes true.
		/// </summary>
		public void SetValue(PreviewSelectionState value, bool calledFromService = true)
		{
			if (value == _value) { return; }
			
			_value = value;
			switch (value)
			{
				case PreviewSelectionState.None:
					if (AllPreviewSelectedElements.Contains(Reference))
					{
						AllPreviewSelectedElements.Remove(Reference);
					}
					
					if (AllPreviewUnSelectedElements.Contains(Reference))
					{
						AllPreviewUnSelectedElements.Remove(Reference);
					}
					break;
				case PreviewSelectionState.PreviewSelected:
					if (AllPreviewUnSelectedElements.Contains(Reference))
					{
						AllPreviewUnSelectedElements.Remove(Reference);
					}
					if (!AllPreviewSelectedElements.Contains(Reference))
					{
						AllPreviewSelectedElements.Add(Reference);
					}
					break;
				case PreviewSelectionState.PreviewUnselected:
					if (AllPreviewSelectedElements.Contains(Reference))
					{
						AllPreviewSelectedElements.Remove(Reference);
					}
					if (!AllPreviewUnSelectedElements.Contains(Reference))
					{
						AllPreviewUnSelectedElements.Add(Reference);
					}
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(value), value, null);
			}
			OnPropertyChanged?.Invoke(Reference,new PropertyEventArgs(this,calledFromService));
		}
		
		/// <summary>
		/// Serialized as the enum's 4-byte int; SetValueFromBytes reads the same four bytes from
		/// index 0 and forwards calledFromService.
		/// </summary>
		public byte[] ValueToBytes(BinarySerializationProvider serializationProvider)
		{
			return BitConverter.GetBytes(Convert.ToInt32(Value));
		}

		public void SetValueFromBytes(BinarySerializationProvider serializationProvider, byte[] bytes, bool calledFromService = true)
		{
			var selectionState = BitConverter.ToInt32(bytes, 0).ToEnum<PreviewSelectionState>();
			SetValue(selectionState,calledFromService);
		}
	}
}
