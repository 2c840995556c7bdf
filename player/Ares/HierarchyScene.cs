/*
 * Builds at runtime the settings two scene components need and hands them over through
 * SerializedData.Set by field name. A shader-based mode profile feeds a standard mode, which goes
 * into a visualization profile with a cross-section visualizer; that profile goes to
 * ObjectVisualizer. Then a one-entry property list goes to HierarchySynchronizationMediator.
 */
using System;
using CalriNia.ARES.Systems.MultiUser.HierarchySync;
using CalriNia.ARES.Systems.ObjectInteraction.Visualization;
using CalriNia.Services.HierarchyService;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// How the scene shows and shares the hierarchy elements' properties: 035 ObjectVisualizer's visualization profile (the
    /// standard mode with its shaders and comparison materials, the cross sections' clipping; no property-specific modes) and the properties
    /// HierarchySynchronizationMediator shares with the session's peers (selection).
    /// </summary>
    public static class HierarchyScene
    {
        /// <summary>
        /// sceneComponent is called twice, first with ObjectVisualizer and then with
        /// HierarchySynchronizationMediator, and must return the scene's component of the given
        /// type.
        /// </summary>
        public static void Build(Func<Type, Component> sceneComponent)
        {
            // Created in memory rather than loaded as an asset, so its name is set by hand.
            var modeProfile = ScriptableObject.CreateInstance<VisualizationModeProfile>();
            modeProfile.name = "Standard Visualization Mode Profile";
            SerializedData.Set(modeProfile, "_shader", Shader.Find("CalriNia/Standard"));
            SerializedData.Set(modeProfile, "_shaderTransparent", Shader.Find("CalriNia/StandardTransparent"));
            SerializedData.Set(modeProfile, "_xRayShader", Shader.Find("CalriNia/XRay"));
            SerializedData.Set(modeProfile, "_edgeDetectionShader", Shader.Find("CalriNia/EdgeDetection"));
            modeProfile.ComparingAMode = new Material(Shader.Find("CalriNia/CompareA"));
            modeProfile.ComparingBMode = new Material(Shader.Find("CalriNia/CompareB"));
            // Joins the StandardVisualizationMode type with the mode profile built above, so that
            // profile is created and filled first.
            var standardMode = new BaseVisualizationMode();
            SerializedData.Set(standardMode, "_mode", new SystemType(typeof(StandardVisualizationMode)));
            SerializedData.Set(standardMode, "_profile", modeProfile);
            var profile = ScriptableObject.CreateInstance<VisualizationProfile>();
            profile.name = "Visualization Profile";
            SerializedData.Set(profile, "_standardMode", standardMode);
            // The cross sections' clipping, in every mode.
            var crossSection = new NoModeSpecificVisualizerSetupContainer();
            SerializedData.Set(crossSection, "_visualizerType", new SystemType(typeof(CrossSectionSpecificVisualizer)));
            profile.NoModeSpecificVisualizer.Add(crossSection);
            // Only after the profile is complete is it given to the scene's ObjectVisualizer.
            SerializedData.Set(sceneComponent(typeof(ObjectVisualizer)), "_visualizationProfile", profile);

            var synchronized = ScriptableObject.CreateInstance<HierarchyTreeProfile>();
            synchronized.name = "Synchronized Hierarchy Element Properties";
            // The array has one entry, so selection is the only element property shared with
            // peers.
            synchronized.Properties = new[] { new SystemType(typeof(ElementSelectedProperty)) };
            SerializedData.Set(sceneComponent(typeof(HierarchySynchronizationMediator)), "_synchronizedHierarchyElementProperties", synchronized);
        }
    }
}
