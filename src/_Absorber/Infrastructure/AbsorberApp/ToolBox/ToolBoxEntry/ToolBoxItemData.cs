using _Absorber.Core.Extensions.TransformUtility;
using _Absorber.Core.Utility;
using PriorityHelper = _Absorber.Core.Utility.PriorityHelper;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxEntry {
    public class ToolBoxItemData : SerializedScriptableObject {
        /// <summary>
        /// The comparer sorts higher values first.
        /// </summary>
        [SerializeField] [Tooltip("Higher value = Higher Priority")]
        private int priority;

        [SerializeField] private Vector3 Position;
        /// <summary>
        /// The three desktop overrides default to zero vectors, not to the shared values.
        /// </summary>
        [SerializeField] private Vector3 DesktopOverridePosition = default;// Used only for desktop based ui pos.
        [SerializeField] private Vector3 Rotation;
        [SerializeField] private Vector3 DesktopOverrideRotation = default;// Used only for desktop based ui pos.
        [SerializeField] private Vector3 Scale;
        [SerializeField] private Vector3 DesktopOverrideScale = default;// Used only for desktop based ui pos.
        
        [SerializeField] private AbsorberModelDataSO modelOverride;


        /// <summary>
        /// Builds a fresh record on each call from the serialized fields, so later setter calls
        /// show up in the next call.
        /// </summary>
        public ToolBoxItemDataRecord GetData() {
            var transformData = new TransformLocalData(Position, Rotation, Scale);
            var desktopTransformData = new TransformLocalData(DesktopOverridePosition, DesktopOverrideRotation, DesktopOverrideScale);
            var priorityHelper = new PriorityHelper.ToolBoxItemPriority(priority);

            ModelData? overrideModel;
            // The explicit null branch goes through Unity's overloaded null check, so a destroyed
            // override asset also yields no override model.
            if (modelOverride == null) {
    #pragma warning disable CS8073
                overrideModel = null;
    #pragma warning restore CS8073
            } else {
                overrideModel = modelOverride.GetData();
            }
            return new ToolBoxItemDataRecord(transformData, desktopTransformData, priorityHelper, overrideModel);
        }

        /// <summary>
        /// Sets transform values, (used for UI elements n stuff)
        /// </summary>
        /// <param name="position"></param>
        public ToolBoxItemData SetPosition(Vector3 position) {
            Position = position;
            return this;
        }

        
        /// <summary>
        /// Sets transform values, (used for UI elements n stuff)
        /// </summary>
        /// <param name="rotation"></param>
        public ToolBoxItemData SetRotation(Quaternion rotation) {
            // Only the euler angles are stored, so the rotation reads back as euler angles and may
            // not match the values given.
            Rotation = rotation.eulerAngles;
            return this;
        }

        /// <summary>
        /// Sets transform values, (used for UI elements n stuff)
        /// </summary>
        /// <param name="scale"></param>
        public ToolBoxItemData SetScale(Vector3 scale) {
            Scale = scale;
            return this;
        }
        
        /// <summary>
        /// Sets the priority value
        /// </summary>
        /// <param name="toolPriority"></param>
        public ToolBoxItemData SetPriority(PriorityHelper.ToolBoxItemPriority toolPriority) {
            // Stores only the raw value; GetData wraps it again in a new priority object on each
            // call.
            priority = toolPriority.Value;
            return this;
        }

        /// <summary>
        /// Sets transform values, (used for UI elements n stuff)
        /// </summary>
        /// <param name="data"></param>
        public ToolBoxItemData SetData(TransformLocalData data) {
            Position = data.LocalPosition;
            Rotation = data.LocalRotation;
            Scale = data.LocalScale;
            return this;
        }
        
        
        public readonly record struct ToolBoxItemDataRecord(
            TransformLocalData TransformLocalData, 
            TransformLocalData DesktopOverrideTransformLocalData, 
            PriorityHelper.ToolBoxItemPriority Priority, 
            ModelData? overrideModel = null
        );

        
        
    }
}
