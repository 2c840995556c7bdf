using System;
using System.Collections.Generic;
using CalriNia.Services.MultiUser;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The scene's persistent network identities (023 PersistentNetworkIdentity): the synchronised mediators' objects carry one
    /// with an id fixed in the scene file, the same on every peer; here the ids follow the objects' order in the scene.
    /// </summary>
    public static class NetworkIdentities
    {
        /// <summary>Scene objects that look their identity up on their own object or whose component calls its peers' by it
        /// (MultiUserService.RemoteMethod(this, ...)), without a RequireComponent of it.</summary>
        static readonly Type[] Carriers =
        {
            typeof(CalriNia.ARES.Systems.ObjectInteraction.Selection.SelectionPanelMediator),
            typeof(CalriNia.ARES.Systems.ObjectInteraction.Manipulation.ManipulationPanelMediator),
            typeof(CalriNia.ARES.Systems.UserActionsHistory.UndoRedoMediator),
            typeof(CalriNia.ARES.Systems.ObjectInteraction.Annotation.AnnotationSynchronisationMediator),
            typeof(CalriNia.ARES.Systems.ContentCreation.Measurement.MeasurementSynchronisationMediator),
            typeof(CalriNia.ARES.Systems.Tools.HandCapture.HandCaptureSynchronisationMediator),
            typeof(CalriNia.ARES.Systems.MultiUser.HierarchySync.HierarchySynchronizationMediator),
            typeof(CalriNia.ARES.Systems.ObjectInteraction.CompareTool.ComparingToolSynchronisation),
            typeof(CalriNia.ARES.Systems.ObjectInteraction.StackTool.StackToolSynchronisation),
            typeof(CalriNia.ARES.Systems.Hierarchy.DropToFloorSynchronisation),
            typeof(CalriNia.ARES.Systems.ObjectInteraction.Explosion.ExplosionDisassemblyMediator),
            typeof(CalriNia.ARES.Systems.HandToolVisualizer.MeshCollisionVisualMediator),
            typeof(CalriNia.ARES.Systems.AppWorldManager.RealignmentMediator),
            typeof(CalriNia.ARES.Systems.Hierarchy.SpaceManagerMediator),
            typeof(CalriNia.ARES.Systems.Metadata.Multiuser.MetadataSynchronisationManager),
            typeof(CalriNia.ARES.Systems.AppWorldManager.RealignmentSynchronisationMediator),
        };

        public static void Build(Func<Type, Component> sceneComponent, IEnumerable<GameObject> sceneObjects)
        {
            foreach (var type in Carriers)
            {
                var carrier = sceneComponent(type).gameObject;
                if (carrier.GetComponent<PersistentNetworkIdentity>() == null) carrier.AddComponent<PersistentNetworkIdentity>();
            }
            uint id = 1;
            foreach (var sceneObject in sceneObjects)
                foreach (var identity in sceneObject.GetComponentsInChildren<PersistentNetworkIdentity>(true))
                    SerializedData.Set(identity, "_networkIdentity", id++);
        }
    }
}
