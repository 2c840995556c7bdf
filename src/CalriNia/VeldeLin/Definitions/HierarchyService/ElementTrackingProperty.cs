/*
 * Marks elements as tracked and keeps them in two static lists shared by all instances. Tracked
 * elements may come from one hierarchy tree at a time. Tracking an element while any tracked
 * element belongs to a different tree first untracks every tracked element, including those in the
 * new element's own tree, and logs a warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Definitions.Serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.HierarchyService
{
    public class ElementTrackingProperty : IHierarchyElementProperty<bool>, ISerializableHierarchyElementProperty
    {
        public static List<Services.HierarchyService.HierarchyTreeElement> AllTrackedElements = new List<Services.HierarchyService.HierarchyTreeElement>();
        public static List<Services.HierarchyService.HierarchyTreeElement> AllUntrackedElements = new List<Services.HierarchyService.HierarchyTreeElement>();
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
        
        public ElementTrackingProperty(Services.HierarchyService.HierarchyTreeElement reference)
        {
            Reference = reference;
            _value = DefaultValue;
        }

        /// <summary>
        /// Private, so outside code goes through Value, which passes calledFromService as true. For
        /// example, with A1 of tree A tracked, setting B1 of tree B to true finds A1 in
        /// filteredTracked. Every tracked element is then cleared through its property and moved to
        /// the untracked list, and B1 is added afterwards. The event fires last, with the element
        /// as sender.
        /// </summary>
        private void SetValue(bool value, bool calledFromService = true)
        {
	        if (value == _value) { return; }

	        _value = value;
	        if (_value)
	        {
		        var addedElementsTree = Reference.HierarchyTree;
		        var filteredTracked = AllTrackedElements.Where(x => !x.HierarchyTree.Equals(addedElementsTree)).ToList();
		        if (filteredTracked.Count > 0)
		        {
			        Debug.LogWarning("Removing previously added tracked Objects");
			        // Iterates a copy, because the Value setter and RemoveElement both modify
			        // AllTrackedElements during the loop.
			        foreach (var allTrackedElement in AllTrackedElements.ToList())
			        {
				        if (allTrackedElement.TryGetProperty(out ElementTrackingProperty prop))
				        {
					        prop.Value = false;
				        }
				        RemoveElement(allTrackedElement);
			        }
		        }
		        AllTrackedElements.Add(Reference);
		        AllUntrackedElements.Remove(Reference);
	        }
	        else
	        {
		        RemoveElement(Reference);
	        }
	        OnPropertyChanged?.Invoke(Reference,new PropertyEventArgs(this,calledFromService));
        }

        /// <summary>
        /// Moves an element from the tracked list to the untracked list.
        /// </summary>
        private void RemoveElement([NotNull] Services.HierarchyService.HierarchyTreeElement reference)
        {
	        AllTrackedElements.Remove(reference);
	        AllUntrackedElements.Add(reference);
        }
        
        /// <summary>
        /// Removes the element from both lists without raising OnPropertyChanged.
        /// </summary>
        public void Destroy()
        {
	        if (AllTrackedElements.Contains(Reference))
	        {
		        AllTrackedElements.Remove(Reference);
	        }
	        
	        if (AllUntrackedElements.Contains(Reference))
	        {
		        AllUntrackedElements.Remove(Reference);
	        }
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
