/*
 * Holds captured hand records and a list container for them. Each HandCaptureData stores an Id, a
 * TransformInfo built from the given transform, the MRTK handedness as an int, a color and mesh
 * data, and HandCaptureDataContainer keeps the records in one list searched by Id.
 */
using CalriNia.VeldeLin.Definitions.Transforms;
using Microsoft.MixedReality.Toolkit.Utilities;
using Sirenix.Serialization;
using UnityEngine;
using UtilityBox;

namespace CalriNia.ARES.Systems.Tools.HandCapture
{
    public class HandCaptureData
    {
        public string Id = string.Empty;
        public TransformInfo TransformInfo;
        /// <summary>
        /// Stored as an int, not the enum; cast back to Handedness to read it.
        /// </summary>
        public int Handedness = (int)Microsoft.MixedReality.Toolkit.Utilities.Handedness.Left;
        public Color HandColor = Color.white;
        public MeshData MeshData;
        public HandCaptureData(Transform transform, Color color, MeshData meshData, string handId, Handedness handedness)
        {
            TransformInfo = new TransformInfo(transform);
            Handedness = (int)handedness;
            HandColor = color;
            MeshData = meshData;
            Id = handId;
        }
    }

    public class HandCaptureDataContainer
    {
        /// <summary>
        /// NonSerialized keeps Unity's serializer off the list, while OdinSerialize lets Odin
        /// serialize it.
        /// </summary>
        [OdinSerialize]
        [System.NonSerialized]
        public System.Collections.Generic.List<HandCaptureData> HandCaptureDataList;

        public HandCaptureDataContainer()
        {
            HandCaptureDataList = new System.Collections.Generic.List<HandCaptureData>();
        }

        /// <summary>
        /// Hands out the live list, not a copy, so changes made through it are seen by the
        /// container.
        /// </summary>
        public System.Collections.Generic.List<HandCaptureData> GetList { get { return HandCaptureDataList; } set { HandCaptureDataList = value; } }

        public void AddData(HandCaptureData data)
        {
            // There is no Id check, so adding a record with an existing Id keeps both.
            HandCaptureDataList.Add(data);
        }

        public void RemoveData(string handId)
        {
            // Removes the single record the lookup returns, so with duplicate Ids each call
            // removes one entry; an unknown Id leaves the list unchanged.
            if (HandCaptureDataList.IsItemExistByCondition((curData) => curData.Id == handId, out HandCaptureData handCaptureData))
            {
                HandCaptureDataList.Remove(handCaptureData);
            }
        }

        public bool IsHandExist(string handId)
        {
            return HandCaptureDataList.IsItemExistByCondition((curData) => curData.Id == handId);
        }

        public void ClearData()
        {
            HandCaptureDataList.Clear();
        }
    }
}
