/*
 * Holds whether any ancestor of an element is selected and mirrors true values into a static set.
 * Init, called from the constructor, subscribes to the parent's ElementSelectedProperty. Each
 * change there sets this value, and SetValue passes it on to the model children's
 * AncestorSelectedProperty.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.Serialization;

namespace CalriNia.VeldeLin.Definitions.HierarchyService
{
	public class AncestorSelectedProperty : IHierarchyElementProperty<bool>, ISerializableHierarchyElementProperty
	{
		/// <summary>
		/// Despite sharing its name with ElementSelectedProperty.AllSelectedElements, this set
		/// lists elements whose ancestor is selected.
		/// </summary>
		public static readonly HashSet<Services.HierarchyService.HierarchyTreeElement> AllSelectedElements = new HashSet<Services.HierarchyService.HierarchyTreeElement>(); 
		private bool _value;
		
		public event EventHandler<PropertyEventArgs> OnPropertyChanged;
		public Services.HierarchyService.HierarchyTreeElement Reference { get; private set; }
		
		public bool IncludeChildren => true;
		public bool DefaultValue => false;
		public bool HasDefaultValue => _value == DefaultValue;

		
		/// <summary>
		/// A root element, or a parent without an ElementSelectedProperty, leaves this property
		/// unsubscribed and at false.
		/// </summary>
		public void Init()
		{
			ElementSelectedProperty parentSelectedProperty = Reference.ParentHierarchyTreeNode?.GetProperty<ElementSelectedProperty>();
			if (parentSelectedProperty == null) { return; }
			parentSelectedProperty.OnPropertyChanged += OnElementSelectedChanged;
		}
		
		public bool Value {
			get => _value;
			set => SetValue(value);
		}
		
		public AncestorSelectedProperty(Services.HierarchyService.HierarchyTreeElement reference)
		{
			Reference = reference;
			_value = DefaultValue;
			Init();
		}

		/// <summary>
		/// A selected parent makes this true. Otherwise the parent's own inherited state applies:
		/// with the grandparent selected and the parent deselected, the parent is in this class's
		/// set, so the child stays true.
		/// </summary>
		private void OnElementSelectedChanged(object sender, PropertyEventArgs e)
		{
			if (((ElementSelectedProperty)e.Result).Value)
			{
				SetValue(true);
			}
			else
			{
				var result = e.Result.Reference;
				var value = AllSelectedElements.Contains(result);
				SetValue(value);
			}
		}
		
		/// <summary>
		/// The equality check stops the recursion. Propagation is skipped when this element is
		/// itself explicitly selected. Each model child is resolved through the hierarchy tree and
		/// must have an AncestorSelectedProperty.
		/// </summary>
		public void SetValue(bool value)
		{
			if (_value == value) { return; }
			 _value = value;
			 if (_value)
			 {
				 AllSelectedElements.Add(Reference);
			 }
			 else
			 {
				 AllSelectedElements.Remove(Reference);
			 }
		
			if (!ElementSelectedProperty.AllSelectedElements.Contains(Reference))
			{
				var hierarchyTree = Reference.HierarchyTree;
				foreach (var child in Reference.ModelChildren)
				{
					Services.HierarchyService.HierarchyTreeElement childNode =
						hierarchyTree.GetHierarchyNode(child);
					childNode.GetProperty<AncestorSelectedProperty>().Value = value;
				}
			}
			OnPropertyChanged?.Invoke(this,new PropertyEventArgs(this,true));
		}
		
		public void Destroy()
		{
			if (AllSelectedElements.Contains(Reference))
			{
				AllSelectedElements.Remove(Reference);
			}

			ElementSelectedProperty parentSelectedProperty = Reference.ParentHierarchyTreeNode?.GetProperty<ElementSelectedProperty>();
			if (parentSelectedProperty != null)
			{
				parentSelectedProperty.OnPropertyChanged -= OnElementSelectedChanged;
			}

			Reference = null;
		}

		public byte[] ValueToBytes(BinarySerializationProvider serializationProvider)
		{
			return BitConverter.GetBytes(_value);
		}

		/// <summary>
		/// Reads one byte at index 0 and goes through Value, so the set and the descendants update.
		/// </summary>
		public void SetValueFromBytes(BinarySerializationProvider serializationProvider, byte[] bytes, bool calledFromService = true)
		{
			Value = BitConverter.ToBoolean(bytes, 0);
		}
	}
}
