/*
 * Per-element boolean flag for a hierarchy element. Every instance whose value is true keeps its
 * element in one static set, and that set is what CleanAllDirtyElements walks to reset them all.
 * Changes go through SetValue, which updates set membership and can raise OnPropertyChanged. The
 * value is serialized as a single BitConverter byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.Services.HierarchyService;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class ElementChangedProperty : IHierarchyElementProperty<bool>
    {
        /// <summary>
        /// Shared by every instance of this class. ElementIsDirtyProperty keeps its own, separate
        /// set.
        /// </summary>
        public static readonly HashSet<HierarchyTreeElement> AllDirtyElements =
            new HashSet<HierarchyTreeElement>();

        private bool _value;

        public static void CleanAllDirtyElements(bool isDirty, bool invokeChange)
        {
            // Iterates over a copy because clearing a flag removes its element from the set. For
            // example, calling with isDirty true changes nothing, since every element in the set
            // is already true.
            foreach (var elem in AllDirtyElements.ToList())
            {
                elem.GetProperty<ElementChangedProperty>().SetValue(isDirty, invokeChange);
            }
        }

        public event EventHandler<PropertyEventArgs> OnPropertyChanged;

        public bool Value
        {
            get => _value;
            set => SetValue(value, true);
        }

        public bool DefaultValue => false;

        public bool HasDefaultValue => _value == DefaultValue;

        public void Init()
        {
        }

        public HierarchyTreeElement Reference { get; private set; }

        public bool IncludeChildren => false;

        public ElementChangedProperty(HierarchyTreeElement reference)
        {
            Reference = reference;
            // _value already starts false, so SetValue returns early here and raises no event.
            Value = DefaultValue;
        }

        private void SetValue(bool value, bool invokePropertyChangedEvent)
        {
            // Repeating the current value neither changes the set nor raises the event.
            if (value == _value) return;
            if (value)
            {
                AllDirtyElements.Add(Reference);
            }
            else if (AllDirtyElements.Contains(Reference))
            {
                AllDirtyElements.Remove(Reference);
            }

            _value = value;
            if (invokePropertyChangedEvent)
                OnPropertyChanged?.Invoke(this, new PropertyEventArgs(this, true));
        }

        /// <summary>
        /// Drops the element from the shared set and clears Reference, so a destroyed property no
        /// longer appears to CleanAllDirtyElements.
        /// </summary>
        public void Destroy()
        {
            if (AllDirtyElements.Contains(Reference))
            {
                AllDirtyElements.Remove(Reference);
            }

            Reference = null;
        }

        public byte[] ValueToBytes(VeldeLin.Definitions.Serialization.BinarySerializationProvider serializationProvider)
        {
            return BitConverter.GetBytes(_value);
        }

        public void SetValueFromBytes(VeldeLin.Definitions.Serialization.BinarySerializationProvider serializationProvider, byte[] bytes,
            bool calledFromService = true)
        {
            // Reads only byte 0, and any nonzero byte is true. This matches the one byte produced
            // by ValueToBytes.
            var value = BitConverter.ToBoolean(bytes, 0);
            // calledFromService decides whether OnPropertyChanged fires for the deserialized
            // value.
            SetValue(value, calledFromService);
        }
    }
}
