/*
 * Adds a kinematic state and hint text to StepData, with a parameterless constructor for XML
 * serialization and a constructor that builds from existing step data.
 */
using System.Xml.Serialization;
using CalriNia.Assembly.ModularSystem.Core.Definitions;
using CalriNia.Assembly.ModularSystem.KinematicObjects;
using UnityEngine;

namespace CalriNia.Assembly.ModularSystem.StepVariants
{
    [System.Serializable]
    [XmlRoot(Namespace = "KinematicInteractionData")]
    public class KinematicInteractionData : StepData
    {
        /// <summary>
        /// Stays null unless a state is passed to the constructor or assigned later.
        /// </summary>
        public KinematicStateData KinematicStateData { get; set; }
        [field: SerializeField] public string TextToBeShown { get; set; } = "Interaction Required";
        
        // Empty for XML-Serializer
        public KinematicInteractionData() {}

        public KinematicInteractionData(StepData data, KinematicStateData kinematicStateData = null, string text = null)
        {
            // Only CorrectIndex, GameObjectReference and PoseData are copied from data. A null
            // kinematicStateData leaves KinematicStateData null, and a null or empty text keeps
            // the default hint text.
            CorrectIndex = data.CorrectIndex;
            GameObjectReference = data.GameObjectReference;
            PoseData = data.PoseData;
            
            if (kinematicStateData != null)
            {
                KinematicStateData = kinematicStateData;
            }

            if (!string.IsNullOrEmpty(text))
            {
                TextToBeShown = text;
            }
        }
    }
}
