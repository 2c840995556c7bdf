/*
 * Holds an element's X-ray on/off flag plus its HierarchyVisualizationData and mirrors the flag
 * into two static sets shared by all instances. The flag and the visualization data are serialized
 * together as one byte for the flag followed by Odin's binary serialization of the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Definitions.Serialization;
using VeldeLin.Definitions.HierarchyService;
using Sirenix.Serialization;

namespace CalriNia.VeldeLin.Definitions.HierarchyService
{
    public class ElementXRayProperty : IHierarchyElementProperty<bool>, ISerializableHierarchyElementProperty
    {
        public static HashSet<Services.HierarchyService.HierarchyTreeElement> AllXRayModeOnElements = new HashSet<Services.HierarchyService.HierarchyTreeElement>();
        public static HashSet<Services.HierarchyService.HierarchyTreeElement> AllXRayModeOffElements = new HashSet<Services.HierarchyService.HierarchyTreeElement>();
        
        public HierarchyVisualizationData HierarchyVisualizationData;
        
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

		/// <summary>
		/// Replaces the data without raising OnPropertyChanged.
		/// </summary>
		public void SetVisualizationData(HierarchyVisualizationData hierarchyVisualizationData)
		{
			HierarchyVisualizationData = hierarchyVisualizationData;
		}
        
        public ElementXRayProperty(Services.HierarchyService.HierarchyTreeElement reference)
        {
            Reference = reference;
            _value = DefaultValue;
            // Starts with a fresh data object so ValueToBytes has something to serialize before
            // SetVisualizationData is called.
            HierarchyVisualizationData = new HierarchyVisualizationData();
        }

        /// <summary>
        /// There is no equality check, so assigning the current value again still updates the sets
        /// and raises the event. Because they are HashSets, repeated adds leave no duplicates.
        /// </summary>
        private void SetValue(bool value, bool calledFromService = true)
        {
	        _value = value;
	        if (_value)
	        {
		        AllXRayModeOnElements.Add(Reference);
		        AllXRayModeOffElements.Remove(Reference);
	        }
	        else
	        {
		        AllXRayModeOnElements.Remove(Reference);
		        AllXRayModeOffElements.Add(Reference);
	        }
	        OnPropertyChanged?.Invoke(Reference,new PropertyEventArgs(this,calledFromService));
        }
		public void Destroy()
		{
			if (AllXRayModeOnElements.Contains(Reference))
			{
				AllXRayModeOnElements.Remove(Reference);
			}

			if (AllXRayModeOffElements.Contains(Reference))
			{
				AllXRayModeOffElements.Remove(Reference);
			}

			Reference = null;
		}

		/// <summary>
		/// Layout is byte 0 for the flag, from BitConverter.GetBytes(bool), followed by the
		/// serialized HierarchyVisualizationData.
		/// </summary>
		public byte[] ValueToBytes(BinarySerializationProvider serializationProvider)
		{
			List<byte> boolValue = BitConverter.GetBytes(_value).ToList();
			var dataFormat = DataFormat.Binary;
			List<byte> modelVisualizationData = SerializationUtility.SerializeValue(HierarchyVisualizationData, dataFormat).ToList();
			List<byte> hierarchyVisualizationBytes = new List<byte>();
			hierarchyVisualizationBytes.AddRange(boolValue);
			hierarchyVisualizationBytes.AddRange(modelVisualizationData);
			return hierarchyVisualizationBytes.ToArray();
		}

		/// <summary>
		/// Drops byte 0, deserializes the rest into HierarchyVisualizationData, and then reads the
		/// flag from byte 0 of the original array. For example, bytes beginning with 1 yield the
		/// decoded data and Value true. The data is assigned before SetValue, so event handlers see
		/// it.
		/// </summary>
		public void SetValueFromBytes(BinarySerializationProvider serializationProvider, byte[] bytes, bool calledFromService = true)
		{
			var bytesList = bytes.ToList();
			bytesList.RemoveAt(0);
			var objectBytes =  bytesList.ToArray();
			var dataFormat = DataFormat.Binary;
			HierarchyVisualizationData = SerializationUtility.DeserializeValue<HierarchyVisualizationData>(objectBytes, dataFormat);
			var boolValue = BitConverter.ToBoolean(bytes, 0);
			SetValue(boolValue, calledFromService);
		}
	}
}
