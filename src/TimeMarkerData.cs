/*
 * Serializable record of one time marker, used for both XML and Unity serialization. Built from an
 * ITimeMarkableStep, it stores an attachable id, a StepData's derived type name and correct index,
 * the combined index and the screw group. TimeMarkerRegistry.ImportTimeMarkers resolves these
 * values back into steps.
 */
using System.Xml.Serialization;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.ModularSystem.Core;
using CalriNia.Assembly.ModularSystem.Core.Definitions;
using CalriNia.Assembly.TimeMarkers;
using UnityEngine;

[System.Serializable]
[XmlRoot(Namespace = "TimeMarkerData")]
public class TimeMarkerData
{
    [field: SerializeField]
    [XmlElement("AttachableId", IsNullable = true)]
    public string AttachableId { get; set; }

    [XmlElement("StepType", IsNullable = true)] [SerializeField]
    public string StepType = null;

    /// <summary>
    /// -1 means no step index was set, and it stays that way for steps that are not StepData.
    /// </summary>
    [XmlElement("StepIndex", IsNullable = false)] [SerializeField]
    public int StepIndex = -1;

    [XmlElement("GroupId", IsNullable = true)]
    [field: SerializeField]
    public string GroupId { get; set; }

    [XmlElement("HasTimeMarker", IsNullable = false)]
    [SerializeField]
    public bool HasTimeMarker;

    [XmlElement("CombinedIndex", IsNullable = false)]
    [field: SerializeField]
    public int CombinedIndex { get; set; }

    /// <summary>
    /// XmlSerializer needs a parameterless constructor.
    /// </summary>
    public TimeMarkerData()
    {
    }

    /// <param name="screwGroupId">Defaults to NULL below for simplicity..</param>
    public TimeMarkerData(ITimeMarkableStep timeMarkableStep, int combinedIndex, bool hasTimeMarker,
        string screwGroupId = null)
    {
        var attachable = timeMarkableStep as Attachable;
        if (attachable != null)
        {
            AttachableId = attachable.UniqueID.ToString();
        }

        if (timeMarkableStep as StepData is { } stepData)
        {
            var associatedGameObject = stepData.GameObjectReference;
            if (associatedGameObject != null)
            {
                var actualParentStepBehaviour =
                    associatedGameObject.GetComponentInParent<Step>(true);

                if (actualParentStepBehaviour != null && actualParentStepBehaviour.ManagingAttachable != null)
                {
                    // For a StepData, the id comes from the managing attachable of the nearest
                    // Step found from its GameObject upward, inactive ones included.
                    AttachableId = actualParentStepBehaviour.ManagingAttachable.UniqueID.ToString();
                }
            }

            // Import compares this short type name plus CorrectIndex to find the StepData again.
            StepType = stepData.GetDerivedType().Name;
            StepIndex = stepData.CorrectIndex;
        }

        HasTimeMarker = hasTimeMarker;
        CombinedIndex = combinedIndex;
        GroupId = screwGroupId;
    }
}
