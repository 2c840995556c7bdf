/*
 * Step data that adds a scale field to the base pose data for XML storage. The copy constructor
 * copies the base fields and needs a non-null GameObjectReference.
 */
using System.Xml.Serialization;
using CalriNia.Assembly.ModularSystem.Core.Definitions;
using UnityEngine;


namespace CalriNia.Assembly.ModularSystem.StepVariants
{
    [System.Serializable]
    [XmlRoot(Namespace = "WipeAreaData")]
    public class WipeAreaData : StepData
    {
        public Vector3 LocalScale { get; set; }

        public WipeAreaData()
        {
        }

        public WipeAreaData(StepData data)
        {
            CorrectIndex = data.CorrectIndex;
            GameObjectReference = data.GameObjectReference;
            PoseData = data.PoseData;

            // Holds the world scale at wrap time; WipeArea.UpdateData later overwrites it with the
            // local scale.
            LocalScale = data.GameObjectReference.transform.lossyScale;
        }
    }
}
