/*
 * Dirty flag for a hierarchy element. While the flag is true, the element stays in a static set
 * that SceneChangedObjectManager reads to collect changed transforms. The flag is set by the value
 * setter, by deserialization, or automatically when the element's ElementActiveProperty changes.
 * CleanAllDirtyElements resets every flagged element at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.Services.HierarchyService;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class ElementIsDirtyProperty : IHierarchyElementProperty<bool>
    {
        /// <summary>
        /// Static and shared across all instances. An element is in the set exactly while its flag
        /// is true, as long as changes go through SetValue and Destroy.
        /// </summary>
        public static readonly HashSet<HierarchyTreeElement> AllDirtyElements =
            new HashSet<HierarchyTreeElement>();

        private bool _value;

        public event EventHandler<PropertyEventArgs> OnPropertyChanged;

        public static void CleanAllDirtyElements(bool isDirty, bool invokeChange)
        {
            // Uses a copy because SetValue(false) removes entries from the set being walked.
            foreach (var elem in AllDirtyElements.ToList())
            {
                elem.GetProperty<ElementIsDirtyProperty>().SetValue(isDirty, invokeChange);
            }
        }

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

        public ElementIsDirtyProperty(HierarchyTreeElement reference)
        {
            Reference = reference;
            // Assigns the field directly, so construction raises no event and does not touch the
            // set.
            _value = DefaultValue;
            var activeProperty = Reference?.GetProperty<ElementActiveProperty>();
            // With no Reference or no active-state property, nothing subscribes, and only explicit
            // sets mark the element dirty.
            if (activeProperty == null) return;
            activeProperty.OnPropertyChanged += OnElementActiveStateChanged;
        }

        private void OnElementActiveStateChanged(object sender, PropertyEventArgs e)
        {
            // Any change to the active state marks the element dirty and raises OnPropertyChanged,
            // whatever the new active value is.
            SetValue(true, true);
        }

        private void SetValue(bool value, bool invokePropertyChangedEvent)
        {
            // Setting the current value again is ignored, with no event and no set change.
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
        /// Removes the element from the shared set before clearing Reference. The subscription made
        /// in the constructor is not removed here.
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
            // Nonzero byte 0 is read as true, which mirrors the single byte written by
            // ValueToBytes.
            var value = BitConverter.ToBoolean(bytes, 0);
            SetValue(value, calledFromService);
        }
    }
}
