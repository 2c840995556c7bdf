/*
 * Holds whether an element is explicitly selected and moves it between two static lists shared by
 * all instances. AncestorSelectedProperty listens to OnPropertyChanged and checks
 * AllSelectedElements to decide whether selection passes to descendants.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.Serialization;

namespace CalriNia.VeldeLin.Definitions.HierarchyService
{
	public class ElementSelectedProperty : IHierarchyElementProperty<bool>, ISerializableHierarchyElementProperty
	{
		/// <summary>
		/// A new element is in neither list. Setting it true puts it in AllSelectedElements, and
		/// setting it false afterwards moves it to AllDeselectedElements.
		/// </summary>
		public static List<Services.HierarchyService.HierarchyTreeElement> AllSelectedElements { get; } = new List<Services.HierarchyService.HierarchyTreeElement>();
		public static List<Services.HierarchyService.HierarchyTreeElement> AllDeselectedElements { get; } = new List<Services.HierarchyService.HierarchyTreeElement>();
		private bool _value;
		public event EventHandler<PropertyEventArgs> OnPropertyChanged;
		public Services.HierarchyService.HierarchyTreeElement Reference { get; private set; }

		public bool IncludeChildren => true;
		public bool DefaultValue => false;
		public bool HasDefaultValue => _value == DefaultValue;

		public void Init()
		{
		}
        
		public bool Value
		{
			get => _value;
			set => SetValue(value);
		}

		public ElementSelectedProperty(Services.HierarchyService.HierarchyTreeElement reference)
		{
			Reference = reference;
			_value = DefaultValue;
		}
        
		/// <summary>
		/// The equality check keeps an element from being added twice to the same list. The lists
		/// change before the event fires, and the event's sender is the element itself.
		/// </summary>
		public void SetValue(bool value, bool calledFromService = true)
		{
			if (value == _value) { return; }

			_value = value;
			if (_value)
			{
				AllSelectedElements.Add(Reference);
				AllDeselectedElements.Remove(Reference);
			}
			else
			{
				AllSelectedElements.Remove(Reference);
				AllDeselectedElements.Add(Reference);
			}
			OnPropertyChanged?.Invoke(Reference,new PropertyEventArgs(this,calledFromService));
		}
        
		/// <summary>
		/// Removes the element from both lists without raising the event.
		/// </summary>
		public void Destroy()
		{
			if (AllSelectedElements.Contains(Reference))
			{
				AllSelectedElements.Remove(Reference);
			}
			AllDeselectedElements.Remove(Reference);
			Reference = null;
		}

		public byte[] ValueToBytes(BinarySerializationProvider serializationProvider)
		{
			return BitConverter.GetBytes(_value);
		}

		/// <summary>
		/// Reads one byte at index 0 and forwards calledFromService.
		/// </summary>
		public void SetValueFromBytes(BinarySerializationProvider serializationProvider, byte[] bytes,bool calledFromService = true)
		{
			var boolValue = BitConverter.ToBoolean(bytes, 0);
			SetValue(boolValue,calledFromService);
		}
	}
}
