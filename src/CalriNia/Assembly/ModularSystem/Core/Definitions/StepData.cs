using System;
using System.Xml.Serialization;
using UnityEngine;
using CalriNia.Assembly.TimeMarkers;

namespace CalriNia.Assembly.ModularSystem.Core.Definitions
{
    using CalriNia.Assembly.Core.Definitions;
    using StepVariants;
    using TimeMarkers;
    using Utilities;

    /// <summary>
    /// Holds the actual data for the step in a steps hierarchy
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(KinematicInteractionData))]
    [XmlInclude(typeof(MediaInfoData))]
    [XmlInclude(typeof(WipeAreaData))]
    [XmlInclude(typeof(ScanSpotData))]
    [XmlInclude(typeof(VisualCheckData))]
    [XmlInclude(typeof(SnapSpotData))]
    [XmlRoot(Namespace = "StepData")]
    public class StepData : IEquatable<StepData>, ITimeMarkableStep
    {
        /// <summary>
        /// The step-type in the editor as a string (non-serializable)
        /// </summary>
        [XmlIgnore]
        public string StepTypeEditorName => GetDerivedType().Name;

        /// <summary>
        /// The correct button-checks count of this step. Each button check increases the attempt by one. Could be
        /// used to decide if a step should be asked again.
        /// </summary>
        [field: SerializeField, Header("Step Data")]
        public int CorrectIndex { get; set; }
        
        /// <summary>
        /// The position and rotation of the snap spot. Holds the position and rotation information for correct placement
        /// and serializable.
        /// </summary>
        [field: SerializeField]
        public PoseData PoseData { get; set; }

        /// <summary>
        /// A reference to the gameobject, set after a step is started
        /// </summary>
        [XmlIgnore]
        [field: SerializeField]
        public GameObject GameObjectReference { get; set; }

        /// <summary>
        /// Returns the derived type of the step.
        /// E.g. returns SnapSpotData when the actual type is SnapSpotData
        /// </summary>
        public Type GetDerivedType()
        {
            // Cases are tested top to bottom, and any data type not listed, including a new
            // subclass, falls back to StepData. A new type also needs an XmlInclude above and a
            // case in GetStepType.
            switch (this)
            {
                case SnapSpotData _: return typeof(SnapSpotData);
                case VisualCheckData _: return typeof(VisualCheckData);
                case ScanSpotData _: return typeof(ScanSpotData);
                case WipeAreaData _: return typeof(WipeAreaData);
                case MediaInfoData _: return typeof(MediaInfoData);
                case KinematicInteractionData _: return typeof(KinematicInteractionData);
                // Also reached for a plain StepData, so StepTypeEditorName then reads "StepData".
                default: return typeof(StepData);
            }
        }

        /// <summary>
        /// Maps each data type to the step class that runs it. Keep these cases in step with
        /// GetDerivedType, or a data type pairs with the wrong step.
        /// </summary>
        public Type GetStepType()
        {
            switch (this)
            {
                case SnapSpotData _: return typeof(SnapSpot);
                case VisualCheckData _: return typeof(VisualCheck);
                case ScanSpotData _: return typeof(ScanSpot);
                case WipeAreaData _: return typeof(WipeArea);
                case MediaInfoData _: return typeof(MediaInfo);
                case KinematicInteractionData _: return typeof(KinematicInteraction);
                // Unlisted data types run as the generic Step.
                default: return typeof(Step);
            }
        }

        /// <inheritdoc />
        public bool Equals(StepData other)
            => other != null && CorrectIndex == other.CorrectIndex &&
               PoseData.Pose == other.PoseData.Pose;
    }
}
