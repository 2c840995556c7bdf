/*
 * Looks up how device attribute statuses are shown, giving an image and colour per status name and
 * a display name per backend status string. Entries are matched by name from inspector-edited
 * lists, and the first match wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.DeviceInfo
{
    public class DeviceInfoSettings : ScriptableObject
    {
        public List<AttributeStatusModel> Attributes = new();

        /// <summary>
        /// Takes the first image entry whose StatusName matches. An unmatched name yields a default
        /// struct with a null texture and a zeroed colour.
        /// </summary>
        public ImagesStatusModel GetStatusImages(string attribute, string statusName)
        {
            return GetAttributeStatusModel(attribute).StatusImages.Where(x => x.StatusName == statusName)
                .FirstOrDefault();
            
        }
        
        /// <summary>
        /// Translates a backend status name into its frontend text. An unmatched status gives a
        /// default entry, so the result is null.
        /// </summary>
        public string GetStatusDict(string attribute, string statusName)
        {
            return GetAttributeStatusModel(attribute).StatusDict.Where(x=>x.StatusBackendName == statusName).FirstOrDefault().StatusFrontendName;
        }

        /// <summary>
        /// An unknown attribute yields a default struct whose lists are null. Both lookups above
        /// therefore expect the attribute name to exist in Attributes.
        /// </summary>
        public AttributeStatusModel GetAttributeStatusModel(string attribute)
        {
            return Attributes.Where(x => x.AttributeName == attribute).FirstOrDefault();
        }

        [Serializable]
        public struct AttributeStatusModel
        {
            public List<ImagesStatusModel> StatusImages;
            public List<StatusDictModel> StatusDict;
            public string AttributeName;
        }

        [Serializable]
        public struct ImagesStatusModel
        {
            public Texture StatusImages;
            public string StatusName;
            public Color StatusColor;
        }

        [Serializable]
        public struct StatusDictModel
        {
            public string StatusBackendName;
            public string StatusFrontendName;
        }
    }
}
