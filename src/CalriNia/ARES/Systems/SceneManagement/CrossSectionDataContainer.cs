/*
 * Wraps a list of cross-section snapshots for Odin serialization, which handles the list that
 * Unity's own serializer is told to skip. The list starts empty; GetList reads or replaces that
 * same list.
 */
using System;
using System.Collections.Generic;
using Sirenix.Serialization;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class CrossSectionDataContainer
    {
        [NonSerialized, OdinSerialize] public List<CrossSectionData> CrossSectionDataList;

        public CrossSectionDataContainer()
        {
            CrossSectionDataList = new List<CrossSectionData>();
        }

        public List<CrossSectionData> GetList
        {
            get => CrossSectionDataList;
            set => CrossSectionDataList = value;
        }

        public void AddData(CrossSectionData data)
        {
            CrossSectionDataList.Add(data);
        }

        public void ClearData()
        {
            CrossSectionDataList.Clear();
        }
    }
}
