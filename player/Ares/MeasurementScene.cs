using System;
using System.Collections.Generic;
using System.Reflection;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The measurement manager's GUI container as its inspector holds it: the GUI profile's mode options, one per measurement
    /// mode with the measurement-object prefab made for it (distance, angle, angle and distance), each prefab with the parts
    /// its fields name (points, lines, labels and anchors) on children of its own. Built before GuiScene, which keeps it.
    /// </summary>
    public static class MeasurementScene
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <param name="sceneComponent">The scene's object holding a component of the type (made once).</param>
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var container = (MeasurementManagerGUIContainer)GuiScene.Container(typeof(MeasurementManagerGUIContainer), nameof(MeasurementManager));
            var options = new List<BaseMeasurementModeOption>();
            foreach (var (mode, type) in new[] { (MeasurementMode.Distance, typeof(DistanceMeasurementObject)), (MeasurementMode.Angle, typeof(AngleMeasurementObject)),
                         (MeasurementMode.AngleDistance, typeof(AngleDistanceMeasurementObject)) })
            {
                var option = ScriptableObject.CreateInstance<BaseMeasurementModeOption>();
                option.name = mode + " Measurement Option";
                option.Mode = mode;
                var prefab = Engine.CreatePrefab(mode + "Measurement");
                option.MeasurementObject = (BaseMeasurementObject)Parts(prefab.AddComponent(type));
                options.Add(option);
            }
            SerializedData.Set(container.MeasurementProfile, "_measurementModeOptions", options);
            SerializedData.Set(sceneComponent(typeof(MeasurementManager)), "_GUIContainers", new List<MeasurementManagerGUIContainer> { container });
        }

        /// <summary>Gives the component's empty component fields their parts: a measurement object's on a child named after the
        /// field, a part's own (mover, bounds, collider) on the part. Solvers (made while placing) and debug views stay empty.</summary>
        static Component Parts(Component component)
        {
            for (var type = component.GetType(); type.Namespace == typeof(BaseMeasurementObject).Namespace; type = type.BaseType)
                foreach (var field in type.GetFields(Fields))
                {
                    var partType = field.FieldType == typeof(Collider) ? typeof(BoxCollider) : field.FieldType;
                    if (!typeof(Component).IsAssignableFrom(partType) || partType.IsAbstract || field.GetValue(component) as Component != null
                        || typeof(SolverHandler).IsAssignableFrom(partType) || typeof(Solver).IsAssignableFrom(partType) || field.GetCustomAttribute<HeaderAttribute>()?.header == "Debug") continue;
                    var host = component.gameObject;
                    if (component is BaseMeasurementObject)
                    {
                        host = new GameObject(field.Name.TrimStart('_'));
                        host.transform.SetParent(component.transform, false);
                    }
                    var part = partType == typeof(Transform) ? host.transform : host.GetComponent(partType) ?? host.AddComponent(partType);
                    field.SetValue(component, part);
                    if (part is MoveableMeasurementPart) Parts(part);
                }
            return component;
        }
    }
}
