/*
 * Builds a cache of material copies for each root material of a hierarchy tree, and then swaps a
 * renderer's shared materials for the copy that fits an element's state. The cache has one copy
 * for every combination of x-ray color mode, visualization mode and selection state.
 * InitializeMode runs as a coroutine: it first creates the State.None copies and the two A/B
 * comparison copies, then runs one pass per remaining state, and yields whenever the frame-time
 * budget is used up. ApplyVisualizationMode reads which shared selection, preview, ancestor and
 * A/B sets contain the element, picks a state, and has SetRendererMaterialsPerState fetch the
 * matching copies by the element's color and visualization mode. UpdateSelectionPreview writes the
 * preview pose, scale and color into every used material.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using global::VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.VeldeLin.Utilities;
using CalriNia.Services.HierarchyService;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;
using CoroutineUtils = CalriNia.VeldeLin.Utilities.CoroutineUtils;

namespace CalriNia.ARES.Systems.ObjectInteraction.Visualization
{
    /// <summary>
    /// This visualization mode swaps the materials of the model per selection state, x-ray mode and x-ray color mode,
    /// and between the two comparing materials used for the A and B models.
    /// </summary>
    public class StandardVisualizationMode : CalriNiaBaseVisualizationMode
    {
        #region Public properties

        /// <summary>
        /// Reports that this mode handles selection previews through its UpdateSelectionPreview
        /// override.
        /// </summary>
        public override bool SupportSelectionPreview => true;

        #endregion

        #region Private properties

        /// <summary>
        /// Copy of ComparingAModeMaterial, made once at the end of the None pass; it is written
        /// into every slot of a renderer whose element is in A mode.
        /// </summary>
        private Material _instanceAMode;

        /// <summary>
        /// Copy of ComparingBModeMaterial, made alongside the A copy and used the same way for
        /// elements in B mode.
        /// </summary>
        private Material _instanceBMode;

        /// <inheritdoc />
        protected override ICalriNiaVisualizationMode This => this;

        /// <summary>
        /// Per original material of the model, per visualization mode, the material instance for each state
        /// used with the black and white x-ray color mode.
        /// </summary>
        private readonly Dictionary<Material, Dictionary<HierarchyVisualizationModes, Dictionary<State, Material>>> _statedMaterialPerBaseMaterialForXrayBlackNWhite = new Dictionary<Material, Dictionary<HierarchyVisualizationModes, Dictionary<State, Material>>>();

        /// <summary>
        /// Per original material of the model, per visualization mode, the material instance for each state
        /// used with the color x-ray color mode.
        /// </summary>
        private readonly Dictionary<Material, Dictionary<HierarchyVisualizationModes, Dictionary<State, Material>>> _statedMaterialPerBaseMaterialForXrayColor = new Dictionary<Material, Dictionary<HierarchyVisualizationModes, Dictionary<State, Material>>>();

        #endregion

        #region Constructor

        /// <param name="priority">
        /// priority in the <see cref="VisualizationModeProfile"/>
        /// </param>
        public StandardVisualizationMode(int priority, VisualizationModeProfile profile, ObjectVisualizer visualizer) : base(priority, profile, visualizer)
        {
        }

        #endregion

        #region Public methods

        /// <inheritdoc />
        public override IEnumerator InitializeMode(global::CalriNia.VeldeLin.Definitions.HierarchyService.BaseTreeEventArgs args)
        {
            // Yields the base initialization before any material pass starts.
            yield return base.InitializeMode(args);
            var tree = args.HierarchyTree;
            // Yields a frame only when the frame-time budget is spent, so a large tree spreads its
            // copies over several frames instead of stalling one.
            if (CoroutineUtils.FPSTimer.HasTimeForMaxFPSElapsed())
            {
                yield return null;
            }
            // The None pass must run first. It creates the inner dictionary for every
            // visualization mode of every root material, and the state passes below rely on those
            // dictionaries already existing. It also creates the A/B copies.
            yield return InitializeMaterialsPerRendererForIsNone(tree);
            if (CoroutineUtils.FPSTimer.HasTimeForMaxFPSElapsed())
            {
                yield return null;
            }
            // Each later pass adds one state's copies to the same inner dictionaries; the id is
            // the shader property set to 1 on those copies.
            yield return InitializeMaterialsPerRenderer(State.Selected, VisualizationModeSetup.IsSelectedID, tree);
            if (CoroutineUtils.FPSTimer.HasTimeForMaxFPSElapsed())
            {
                yield return null;
            }
            yield return InitializeMaterialsPerRenderer(State.AncestorSelected, VisualizationModeSetup.IsAncestorID, tree);
            if (CoroutineUtils.FPSTimer.HasTimeForMaxFPSElapsed())
            {
                yield return null;
            }
            yield return InitializeMaterialsPerRenderer(State.AncestorPreviewSelected, VisualizationModeSetup.IsAncestorPreviewSelectedID, tree);
            if (CoroutineUtils.FPSTimer.HasTimeForMaxFPSElapsed())
            {
                yield return null;
            }
            yield return InitializeMaterialsPerRenderer(State.AncestorPreviewUnselected, VisualizationModeSetup.IsAncestorPreviewUnselectedID, tree);
            if (CoroutineUtils.FPSTimer.HasTimeForMaxFPSElapsed())
            {
                yield return null;
            }
            yield return InitializeMaterialsPerRenderer(State.PreviewSelected, VisualizationModeSetup.IsPreviewSelectedID, tree);
            if (CoroutineUtils.FPSTimer.HasTimeForMaxFPSElapsed())
            {
                yield return null;
            }
            // After this last pass, each (color mode, visualization mode, root material) entry
            // holds all seven State keys, which SetRendererMaterialsPerState relies on.
            yield return InitializeMaterialsPerRenderer(State.PreviewUnselected, VisualizationModeSetup.IsPreviewUnselectedID, tree);
        }

        /// <summary>
        /// Makes one copy per color mode, visualization mode and root material. For example, two
        /// color modes, five visualization modes and three root materials give 2×5×3 = 30 copies.
        /// </summary>
        private IEnumerator InitializeMaterialsPerRendererForIsNone(HierarchyTree tree)
        {
            // One builder is reused for every name and cleared per material; 1024 is only its
            // starting capacity.
            var stringBuilder = new StringBuilder(1024);
            // Iterates every declared enum value, including any the switch below does not handle.
            var allXRayMode = Enum.GetValues(typeof(HierarchyVisualizationModes));
            var allXRayColorModes = Enum.GetValues(typeof(XRayColorMode)).Cast<XRayColorMode>();
            foreach (var xRayColorMode in allXRayColorModes)
            {
                var xRayColorModeIndex = (int)xRayColorMode;
                foreach (HierarchyVisualizationModes xRayMode in allXRayMode)
                {
                    foreach (var material in VisualizerReference.RootMaterials[tree])
                    {
                        stringBuilder.Clear();

                        // The budget is checked before each copy, not only once per pass.
                        if (CoroutineUtils.FPSTimer.HasTimeForMaxFPSElapsed())
                        {
                            yield return null;
                        }

                        // The copy takes the source's shader and properties. Only this copy gets a
                        // new shader below; the root material keeps its own.
                        var instance = new Material(material);
                        switch (xRayMode)
                        {
                        // Off keeps the source shader and only renames the copy.
                        case HierarchyVisualizationModes.Off:
                            stringBuilder.Append(instance.name);
                            stringBuilder.Append("_Normal");
                            instance.name = stringBuilder.ToString();
                            break;
                        // The three x-ray levels share the x-ray shader and the color mode index
                        // and differ only in the value written to XRayModeID: High 0.15, Medium
                        // 0.4, Low 0.75.
                        case HierarchyVisualizationModes.XRayHigh:
                            stringBuilder.Append(instance.name);
                            stringBuilder.Append("_NormalXRayColorMode_High");
                            instance.name = stringBuilder.ToString();
                            instance.shader = XRayShader;
                            instance.SetInt(VisualizationModeSetup.XRayColorModeID, xRayColorModeIndex);
                            instance.SetFloat(VisualizationModeSetup.XRayModeID, 0.15f);
                            break;
                        case HierarchyVisualizationModes.XRayMedium:
                            stringBuilder.Append(instance.name);
                            stringBuilder.Append("_NormalXRayColorMode_Medium");
                            instance.name = stringBuilder.ToString();
                            instance.shader = XRayShader;
                            instance.SetInt(VisualizationModeSetup.XRayColorModeID, xRayColorModeIndex);
                            instance.SetFloat(VisualizationModeSetup.XRayModeID, 0.4f);
                            break;
                        case HierarchyVisualizationModes.XRayLow:
                            stringBuilder.Append(instance.name);
                            stringBuilder.Append("_NormalXRayColorMode_Low");
                            instance.name = stringBuilder.ToString();
                            instance.shader = XRayShader;
                            instance.SetInt(VisualizationModeSetup.XRayColorModeID, xRayColorModeIndex);
                            instance.SetFloat(VisualizationModeSetup.XRayModeID, 0.75f);
                            break;
                        // Edge detection gets no x-ray parameters here; its outline color and
                        // thickness are written later, at apply time, by SetOutlineParameters.
                        case HierarchyVisualizationModes.EdgeDetection:
                            stringBuilder.Append(instance.name);
                            stringBuilder.Append("_NormalEdgeDetection");
                            instance.name = stringBuilder.ToString();
                            instance.shader = EdgeDetectionShader;
                            break;
                        // Any other mode keeps the source shader and name unchanged.
                        default:
                            break;
                        }
                        // The copy carries all six profile colors whatever its state.
                        SetMaterialStandardColors(instance);
                        if (CoroutineUtils.FPSTimer.HasTimeForMaxFPSElapsed())
                        {
                            yield return null;
                        }

                        // The root material also receives the profile colors, once for every copy
                        // made from it; each write uses the same values.
                        SetMaterialStandardColors(material);
                        // store value here
                        if (xRayColorMode == XRayColorMode.Color)
                        {
                            // Color goes to the color cache and any other color mode to the
                            // black-and-white cache. Missing levels are created here, so after
                            // this pass every (material, mode) pair has an inner dictionary.
                            if (_statedMaterialPerBaseMaterialForXrayColor.TryGetValue(material, out var shaderPerMaterial))
                            {
                                if (shaderPerMaterial.TryGetValue(xRayMode, out var statedMaterialPerXRayMode))
                                {
                                    // Running initialization again replaces the State.None entry
                                    // instead of adding a second one.
                                    shaderPerMaterial[xRayMode][State.None] = instance;
                                }
                                else
                                {
                                    _statedMaterialPerBaseMaterialForXrayColor[material][xRayMode] = new Dictionary<State, Material>();
                                    _statedMaterialPerBaseMaterialForXrayColor[material][xRayMode][State.None] = instance;
                                }
                            }
                            else
                            {
                                _statedMaterialPerBaseMaterialForXrayColor[material] = new Dictionary<HierarchyVisualizationModes, Dictionary<State, Material>>();
                                _statedMaterialPerBaseMaterialForXrayColor[material][xRayMode] = new Dictionary<State, Material>();
                                _statedMaterialPerBaseMaterialForXrayColor[material][xRayMode][State.None] = instance;
                            }
                        }
                        else
                        {
                            // Same nesting as the color branch, for the black-and-white cache.
                            if (_statedMaterialPerBaseMaterialForXrayBlackNWhite.TryGetValue(material, out var shaderPerMaterial))
                            {
                                if (shaderPerMaterial.TryGetValue(xRayMode, out var statedMaterialPerXRayMode))
                                {
                                    shaderPerMaterial[xRayMode][State.None] = instance;
                                }
                                else
                                {
                                    _statedMaterialPerBaseMaterialForXrayBlackNWhite[material][xRayMode] = new Dictionary<State, Material>();
                                    _statedMaterialPerBaseMaterialForXrayBlackNWhite[material][xRayMode][State.None] = instance;
                                }
                            }
                            else
                            {
                                _statedMaterialPerBaseMaterialForXrayBlackNWhite[material] = new Dictionary<HierarchyVisualizationModes, Dictionary<State, Material>>();
                                _statedMaterialPerBaseMaterialForXrayBlackNWhite[material][xRayMode] = new Dictionary<State, Material>();
                                _statedMaterialPerBaseMaterialForXrayBlackNWhite[material][xRayMode][State.None] = instance;
                            }
                        }
                        // Each copy is registered with the visualizer against the root material it
                        // came from.
                        VisualizerReference.RegisterMaterialInstance(material, instance);
                    }
                }
            }

            // The comparison copies are made once per call, after the loops, and are shared by all
            // root materials.
            _instanceAMode = new Material(ComparingAModeMaterial);
            VisualizerReference.RegisterMaterialInstance(ComparingAModeMaterial, _instanceAMode);
            _instanceBMode = new Material(ComparingBModeMaterial);
            VisualizerReference.RegisterMaterialInstance(ComparingBModeMaterial, _instanceBMode);
        }

        /// <summary>
        /// Writes the six profile selection and preview colors into the given material's shader
        /// properties; it is used on every copy and on the root materials.
        /// </summary>
        private void SetMaterialStandardColors(Material material)
        {
            material.SetColor(VisualizationModeSetup.SelectedColorID, Profile.SelectionColor);
            material.SetColor(VisualizationModeSetup.AncestorSelectedColorID, Profile.AncestorSelectionColor);
            material.SetColor(VisualizationModeSetup.PreviewSelectedColorID, Profile.PreviewSelectedColor);
            material.SetColor(VisualizationModeSetup.AncestorPreviewSelectedColorID, Profile.AncestorPreviewSelectedColor);
            material.SetColor(VisualizationModeSetup.PreviewUnselectedColorID, Profile.PreviewUnselectedColor);
            material.SetColor(VisualizationModeSetup.AncestorPreviewUnselectedColorID, Profile.AncestorPreviewUnselectedColor);
        }

        /// <summary>
        /// Creates a new material instance for the given state per x-ray color mode, visualization mode and root material
        /// </summary>
        /// <param name="state">
        /// State of current elements
        /// </param>
        /// <param name="id">
        /// Shader property ID
        /// </param>
        /// <param name="tree">
        /// Tree in which material instances should be registered
        /// </param>
        private IEnumerator InitializeMaterialsPerRenderer(State state, int id, HierarchyTree tree)
        {
            // Same loop structure as the None pass, but the name carries the state, and the copy
            // gets that state's flag.
            var stringBuilder = new StringBuilder(1024);
            var allXRayMode = Enum.GetValues(typeof(HierarchyVisualizationModes));
            var allXRayColorModes = Enum.GetValues(typeof(XRayColorMode)).Cast<XRayColorMode>();
            foreach (var xRayColorMode in allXRayColorModes)
            {
                var xRayColorModeIndex = (int)xRayColorMode;

                foreach (HierarchyVisualizationModes xRayMode in allXRayMode)
                {
                    foreach (var material in VisualizerReference.RootMaterials[tree])
                    {
                        // Here the copy is made before the budget check, the reverse of the None
                        // pass; the result is the same.
                        var instance = new Material(material);
                        stringBuilder.Clear();
                        // The name is the source name, an underscore and the state name. For
                        // example, a copy named Steel, for Selected with XRayHigh, becomes
                        // Steel_SelectedXRayColorMode_High.
                        stringBuilder.Append(instance.name);
                        stringBuilder.Append("_");
                        stringBuilder.Append(state);
                        switch (xRayMode)
                        {
                        // With Off the copy keeps the source shader and gets only the state name.
                        case HierarchyVisualizationModes.Off:
                            instance.name = stringBuilder.ToString();
                            break;
                        case HierarchyVisualizationModes.XRayHigh:
                            stringBuilder.Append("XRayColorMode_High");
                            instance.name = stringBuilder.ToString();
                            instance.shader = XRayShader;
                            instance.SetInt(VisualizationModeSetup.XRayColorModeID, xRayColorModeIndex);
                            instance.SetFloat(VisualizationModeSetup.XRayModeID, 0.15f);
                            break;
                        case HierarchyVisualizationModes.XRayMedium:
                            stringBuilder.Append("XRayColorMode_Medium");
                            instance.name = stringBuilder.ToString();
                            instance.shader = XRayShader;
                            instance.SetInt(VisualizationModeSetup.XRayColorModeID, xRayColorModeIndex);
                            instance.SetFloat(VisualizationModeSetup.XRayModeID, 0.4f);
                            break;
                        case HierarchyVisualizationModes.XRayLow:
                            stringBuilder.Append("XRayColorMode_Low");
                            instance.name = stringBuilder.ToString();
                            instance.shader = XRayShader;
                            instance.SetInt(VisualizationModeSetup.XRayColorModeID, xRayColorModeIndex);
                            instance.SetFloat(VisualizationModeSetup.XRayModeID, 0.75f);
                            break;
                        // The edge detection suffix here differs from the None pass, which uses
                        // _NormalEdgeDetection.
                        case HierarchyVisualizationModes.EdgeDetection:
                            stringBuilder.Append("XRayColorMode_EdgeDetection");
                            instance.name = stringBuilder.ToString();
                            instance.shader = EdgeDetectionShader;
                            break;
                        default:
                            break;
                        }
                        if (CoroutineUtils.FPSTimer.HasTimeForMaxFPSElapsed())
                        {
                            yield return null;
                        }
                        // Only this state's flag is set to 1; the other state flags keep whatever
                        // values the source material had.
                        instance.SetFloat(id, 1);
                        SetMaterialStandardColors(instance);

                        // store value here
                        switch (xRayColorMode)
                        {
                        // Only the outer entry and this mode's inner dictionary are created, and
                        // only when the outer entry is missing or null. If the outer entry exists,
                        // this mode's inner dictionary must already exist, which the None pass
                        // guarantees; without it the indexer throws KeyNotFoundException.
                        case XRayColorMode.BlackNWhite:
                            if (!_statedMaterialPerBaseMaterialForXrayBlackNWhite.ContainsKey(material) ||
                                _statedMaterialPerBaseMaterialForXrayBlackNWhite[material] == null)
                            {
                                _statedMaterialPerBaseMaterialForXrayBlackNWhite[material] = new Dictionary<HierarchyVisualizationModes, Dictionary<State, Material>>();
                                _statedMaterialPerBaseMaterialForXrayBlackNWhite[material][xRayMode] = new Dictionary<State, Material>();
                            }

                            // A later copy for the same material, mode and state replaces the
                            // earlier one in the cache.
                            _statedMaterialPerBaseMaterialForXrayBlackNWhite[material][xRayMode][state] = instance;
                            break;
                        // Same handling as the black-and-white branch, for the color cache.
                        case XRayColorMode.Color:
                            if (!_statedMaterialPerBaseMaterialForXrayColor.ContainsKey(material) ||
                                _statedMaterialPerBaseMaterialForXrayColor[material] == null)
                            {
                                _statedMaterialPerBaseMaterialForXrayColor[material] = new Dictionary<HierarchyVisualizationModes, Dictionary<State, Material>>();
                                _statedMaterialPerBaseMaterialForXrayColor[material][xRayMode] = new Dictionary<State, Material>();
                            }

                            _statedMaterialPerBaseMaterialForXrayColor[material][xRayMode][state] = instance;
                            break;
                        }
                        // The copy is registered even if it replaced an earlier cache entry.
                        VisualizerReference.RegisterMaterialInstance(material, instance);
                    }
                }
            }
        }

        /// <inheritdoc />
        public override void ApplyVisualizationMode(global::CalriNia.VeldeLin.Definitions.HierarchyService.IHierarchyElementProperty property)
        {
            // The base class handles the property first; the material swap below runs afterwards.
            base.ApplyVisualizationMode(property);
            var hierarchyElement = property.Reference;
            var transform = property.Reference.ModelNode;
            // Elements whose model node has no renderer entry keep their current materials.
            if (!RendererPerTransform.ContainsKey(transform))
            {
                return;
            }

            var renderer = RendererPerTransform[transform];
            // These membership tests read shared static sets, so they reflect every element's
            // current state, not just this property.
            var isPreviewSelected = ElementPreviewSelectedProperty.AllPreviewSelectedElements.Contains(hierarchyElement);
            var isPreviewUnSelected = ElementPreviewSelectedProperty.AllPreviewUnSelectedElements.Contains(hierarchyElement);
            var isSelected = ElementSelectedProperty.AllSelectedElements.Contains(hierarchyElement);
            var isAncestorSelected = AncestorSelectedProperty.AllSelectedElements.Contains(hierarchyElement);
            var isAncestorPreviewSelected = AncestorPreviewSelectedProperty.AllAncestorPreviewSelectedElements.Contains(hierarchyElement);
            var isAncestorPreviewUnSelected = AncestorPreviewSelectedProperty.AllAncestorPreviewUnSelectedElements.Contains(hierarchyElement);
            var isXRayMode = ElementXRayProperty.AllXRayModeOnElements.Contains(hierarchyElement);
            var aToBMode = ElementAToBModeProperty.AllAToBModeOnElements.Contains(hierarchyElement);

            // Stays true only when none of the state branches below matches; then the State.None
            // copies are applied.
            var isNone = true;
            // The x-ray property supplies the color mode and visualization mode used to pick
            // copies from the cache.
            var hierarchyProperty = hierarchyElement.GetProperty<ElementXRayProperty>();
            // A/B mode overrides every selection and preview state and ignores the x-ray settings.
            if (aToBMode)
            {
                var elementAMode = property.Reference.GetProperty<ElementAToBModeProperty>();
                SetRendererMaterialsPerState(elementAMode.IsElementAMode, renderer);
                return;
            }

            // The branches are not exclusive, and a later match overwrites an earlier one. For
            // example, an element that is selected and ancestor-preview-selected, with no preview
            // of its own, first gets Selected and then, from the branch below,
            // AncestorPreviewSelected, which stays.
            if (isSelected && !isPreviewSelected && !isPreviewUnSelected)
            {
                SetRendererMaterialsPerState(hierarchyProperty.HierarchyVisualizationData, State.Selected, renderer);
                isNone = false;
            }

            // Ancestor selection applies only when the element has no selection or preview of its
            // own and no ancestor preview.
            if (isAncestorSelected && !isAncestorPreviewSelected && !isAncestorPreviewUnSelected &&
                !isPreviewSelected && !isPreviewUnSelected && !isSelected)
            {
                SetRendererMaterialsPerState(hierarchyProperty.HierarchyVisualizationData, State.AncestorSelected, renderer);
                isNone = false;
            }

            // An element that is both preview-selected and preview-unselected matches neither this
            // branch nor any later one, so it falls through to None.
            if (isPreviewSelected && !isPreviewUnSelected)
            {
                SetRendererMaterialsPerState(hierarchyProperty.HierarchyVisualizationData, State.PreviewSelected, renderer);
                isNone = false;
            }

            if (isPreviewUnSelected && !isPreviewSelected)
            {
                SetRendererMaterialsPerState(hierarchyProperty.HierarchyVisualizationData, State.PreviewUnselected, renderer);
                isNone = false;
            }

            // An ancestor preview yields to the element's own preview selection, but not to its
            // own preview-unselection.
            if (isAncestorPreviewSelected && !isPreviewSelected && !isAncestorPreviewUnSelected)
            {
                SetRendererMaterialsPerState(hierarchyProperty.HierarchyVisualizationData, State.AncestorPreviewSelected, renderer);
                isNone = false;
            }

            // An ancestor preview-unselection applies only when no other preview state, own or
            // ancestor, is active.
            if (isAncestorPreviewUnSelected && !isPreviewSelected && !isPreviewUnSelected && !isAncestorPreviewSelected)
            {
                SetRendererMaterialsPerState(hierarchyProperty.HierarchyVisualizationData, State.AncestorPreviewUnselected, renderer);
                isNone = false;
            }

            if (isNone)
            {
                SetRendererMaterialsPerState(hierarchyProperty.HierarchyVisualizationData, State.None, renderer);
            }
        }

        /// <summary>
        /// The renderer's root materials and its material slots are matched by index. For each
        /// slot, the copy is looked up by root material, visualization mode and state; a root
        /// material that was not part of the tree during initialization has no cache entry, and the
        /// lookup throws.
        /// </summary>
        private void SetRendererMaterialsPerState(global::VeldeLin.Definitions.HierarchyService.HierarchyVisualizationData hierarchyVisualizationData, State state, Renderer renderer)
        {
            var rootMaterials = VisualizerReference.RendererToRootMaterialMap[renderer];
            // Unity returns a copy of the array here, so the changes only take effect through the
            // assignment after the loop.
            var sharedMaterials = renderer.sharedMaterials;
            for (var i = 0; i < rootMaterials.Length; i++)
            {
                var baseMaterial = rootMaterials[i];
                // An empty slot has no instances and keeps its material.
                if (!baseMaterial)
                {
                    continue;
                }
                // Only Color uses the color cache; every other color mode uses the black-and-white
                // cache.
                var newMaterial = (hierarchyVisualizationData.XRayColorMode == XRayColorMode.Color
                    ? _statedMaterialPerBaseMaterialForXrayColor
                    : _statedMaterialPerBaseMaterialForXrayBlackNWhite)[baseMaterial][
                    hierarchyVisualizationData.HierarchyVisualizationModes][state];
                // The cached copy is shared by every renderer using the same root material, mode
                // and state, so the outline values written last apply to all of them.
                SetOutlineParameters(newMaterial, hierarchyVisualizationData);
                sharedMaterials[i] = newMaterial;
            }
            renderer.sharedMaterials = sharedMaterials;
        }

        /// <summary>
        /// Writes the outline color and thickness from the visualization data, and only when the
        /// mode is EdgeDetection.
        /// </summary>
        private void SetOutlineParameters(Material sharedMaterial, global::VeldeLin.Definitions.HierarchyService.HierarchyVisualizationData visualizationData)
        {
            if (visualizationData.HierarchyVisualizationModes != HierarchyVisualizationModes.EdgeDetection)
            {
                return;
            }
            sharedMaterial.SetColor(VisualizationModeSetup.EdgeOutlineColorID, visualizationData.EdgeOutlineColor);
            sharedMaterial.SetFloat(VisualizationModeSetup.EdgeOutlineThicknessID, visualizationData.EdgeOutlineThickness);
        }

        /// <summary>
        /// Every slot gets the same A or B copy, whatever its root material; unlike the state
        /// overload, empty slots are replaced too.
        /// </summary>
        private void SetRendererMaterialsPerState(bool isAModel, Renderer renderer)
        {
            var rootMaterials = VisualizerReference.RendererToRootMaterialMap[renderer];
            var sharedMaterials = renderer.sharedMaterials;
            for (var i = 0; i < rootMaterials.Length; i++)
            {
                sharedMaterials[i] = isAModel ? _instanceAMode : _instanceBMode;
            }
            renderer.sharedMaterials = sharedMaterials;
        }

        /// <summary>
        /// Called to update the preview object.
        /// </summary>
        /// <param name="eventData">
        /// <see cref="SelectionPreviewEventData"/>
        /// </param>
        /// <param name="color">
        /// The color used for the preview
        /// </param>
        public override void UpdateSelectionPreview(SelectionPreviewEventData eventData, Color color)
        {
            // Switches VisualizationModeSetup to simple preview mode and sets its primitive before
            // the per-material values are written.
            VisualizationModeSetup.ToggleSimplePreviewMode(true);
            VisualizationModeSetup.SetPreviewPrimitive(eventData.PreviewPrimitive);
            // The inverse is built from position and rotation with unit scale, while the scale is
            // passed separately. For example, a preview at (1,0,0) without rotation gives a matrix
            // that shifts points by (-1,0,0).
            var inversePose = Matrix4x4.TRS(eventData.Position, eventData.Rotation, Vector3.one).inverse;
            Vector3 scale = eventData.Scale;
            // Every used material gets the same pose, scale and color, with the preview side fixed
            // at 1.
            foreach (var material in VisualizerReference.GetAllUsedMaterials())
            {
                SetPreviewMaterial(material, inversePose, scale, color, 1);
            }
        }

        /// <summary>
        /// Unity's implicit conversions turn the scale into a Vector4 with w = 0 and the color into
        /// a Vector4 of its RGBA channels.
        /// </summary>
        private void SetPreviewMaterial(Material material, Matrix4x4 matrix, Vector3 scale, Color color, int previewSide)
        {
            material.SetMatrix(VisualizationModeSetup.WidgetPreviewTransformMatrixID, matrix);
            material.SetVector(VisualizationModeSetup.WidgetPreviewScaleID, scale);
            material.SetVector(VisualizationModeSetup.WidgetPreviewColorID, color);
            material.SetFloat(VisualizationModeSetup.WidgetPreviewSideID, previewSide);
        }

        #endregion

        #region Inner and Anonymous Classes

        /// <summary>
        /// possible states of objects
        /// </summary>
        public enum State
        {
            /// <summary>
            /// Member names are appended to material names by InitializeMaterialsPerRenderer, so
            /// renaming a member changes those names; None is the key for the baseline copies.
            /// </summary>
            None = 0,
            Selected = 1,
            AncestorSelected = 2,
            PreviewSelected = 3,
            PreviewUnselected = 4,
            AncestorPreviewSelected = 5,
            AncestorPreviewUnselected = 6,
        }

        #endregion
    }
}
