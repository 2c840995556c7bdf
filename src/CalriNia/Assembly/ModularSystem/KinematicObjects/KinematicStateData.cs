/*
 * XML-serializable snapshot that pairs a kinematic object's unique ID, as a string, with its
 * current pose index. The parameterless constructor serves XmlSerializer, and the other one
 * captures a live object.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace CalriNia.Assembly.ModularSystem.KinematicObjects
{
    [System.Serializable]
    [XmlRoot(Namespace = "KinematicStateData")]
    public class KinematicStateData
    {
        [XmlElement("Guid", IsNullable = false)] [field: SerializeField] public string Guid { get; set; }
        [XmlElement("TargetState", IsNullable = false)] [field: SerializeField] public int TargetState { get; set; }

        public KinematicStateData()
        {
        }

        public KinematicStateData(CalriNia.Assembly.Core.KinematicObject kinematicObject)
        {
            Guid = kinematicObject.UniqueID.ToString();
            TargetState = kinematicObject.CurrentPoseIndex;
        }
    }
}
