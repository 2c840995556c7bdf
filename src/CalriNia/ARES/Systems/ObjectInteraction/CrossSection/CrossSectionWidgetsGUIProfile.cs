/*
 * Asset profile naming the menu prefab, the widget prefab for each group with its spawn pose and
 * scales, and distance settings. It can be created from the CalriNia asset menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Object Interaction/Cross Section/CrossSection Widget Handler GUI Profile", fileName = "CrossSectionWidgetHandlerGUIProfile", order = 4)]
    public class CrossSectionWidgetsGUIProfile : BaseCalnoDexGUIProfile
    {
        public CrossSectionWidgetMenu CrossSectionWidgetMenuPrefab;


        public List<WidgetPrefabTypeContainer> WidgetPrefabTypeContainers;

        public float Distance = 15f;
        public float StartDistance = 60f;
        public float MinimumDetachDistance = 0.05f;
    }

    [Serializable]
    public class WidgetPrefabTypeContainer
    {
        public CrossSectionGroupType CrossSectionGroupType; // helper field for better annotation
        /// <summary>
        /// Widget types that share this entry's prefab and spawn settings.
        /// </summary>
        public List<CrossSectionType> HomogeneousWidgetTypes;
        public CrossSectionWidget Widget;

        public Vector3 StartLocalPosition = Vector3.zero;
        /// <summary>
        /// Rotation is authored as Euler angles and converted to a quaternion on every read of
        /// StartLocalRotation.
        /// </summary>
        [SerializeField] private Vector3 _startLocalEulerRotation = Vector3.zero;
        /// <summary>
        /// With both defaults, a widget using these values grows from 0.07 to 0.14 per axis at full
        /// detachment.
        /// </summary>
        public Vector3 StartLocalScalation = Vector3.one * 0.07f;
        public Vector3 AdditionalDetachLocalScalation = Vector3.one * 0.07f;

        public Quaternion StartLocalRotation => Quaternion.Euler(_startLocalEulerRotation);
    }
}
