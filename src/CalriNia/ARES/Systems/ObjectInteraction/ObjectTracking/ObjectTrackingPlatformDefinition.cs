/*
 * Serializable inspector data that pairs a VisionLib DeviceModel with a prefab container, an
 * AdvancedWorkSpace prefab and a scale for the work space sphere. All four are exposed read-only.
 */
using System;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using UnityEngine;
using Visometry.VisionLib.SDK.Core;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    [Serializable]
    internal class ObjectTrackingPlatformDefinition
    {
        [SerializeField] private DeviceModel deviceModel;
        [SerializeField] private GameObject _prefabContainer;

        /// <summary>
        /// Range clamps only the inspector field to 0.1–10; the default scale is 1.
        /// </summary>
        [Range(0.1f, 10f)] [SerializeField] private float _workSpaceSphereScale = 1f;
        [SerializeField] private AdvancedWorkSpace _workSpacePrefab;


        public DeviceModel DeviceModel => deviceModel;
        public GameObject PrefabContainer => _prefabContainer;
        public float WorkSpaceSphereScale => _workSpaceSphereScale;
        public AdvancedWorkSpace WorkSpacePrefab => _workSpacePrefab;
    }
}
