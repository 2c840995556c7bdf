/*
 * Implements the shared behaviour of object visualization modes on top of a profile that supplies
 * shaders, comparison materials and selection colors. The coroutine InitializeMode walks the
 * renderers under each root model of a hierarchy tree. It counts how many renderer slots use each
 * material in the visualizer's shared dictionary, records each renderer by its transform and
 * registers its materials with the visualizer. It then moves the tree's root materials onto the
 * profile's opaque or transparent shader, carrying over base color and texture. Finally it resets
 * their selection and preview properties to profile defaults. UpdateSelectionPreview pushes a
 * widget transform into every used material, and FinishedSelectionPreview only switches the
 * preview mode off again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.ObjectInteraction.Visualization;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.VeldeLin.Utilities;
using CalriNia.Services.HierarchyService;
using JetBrains.Annotations;
using UnityEngine;
using CoroutineUtils = CalriNia.VeldeLin.Utilities.CoroutineUtils;

namespace CalriNia.ARES.Systems.ObjectInteraction.Visualization
{
    /// <summary>
    /// Extendable mode behavioural class. Defines the mode itself and which shaders will be used for the material setup.
    /// </summary>
    public abstract class CalriNiaBaseVisualizationMode : ICalriNiaVisualizationMode
    {
        private readonly int _priority;
        private readonly VisualizationModeProfile _profile;
        protected abstract ICalriNiaVisualizationMode This { get; }

        /// <summary>
        /// Opaque target shader; InitializeMode uses it whenever a material's alpha is exactly 1 or
        /// it has no _Color to test.
        /// </summary>
        private Shader _shader;
        /// <summary>
        /// Target shader for materials whose color alpha is anything other than exactly 1.
        /// </summary>
        private Shader _shaderTransparent;
        protected Shader XRayShader;
        protected Shader EdgeDetectionShader;
        public abstract bool SupportSelectionPreview { get; }
        protected Material ComparingAModeMaterial;
        protected Material ComparingBModeMaterial;
        /// <summary>
        /// Creates a default mode behaviour for visualizing elements.
        /// </summary>
        /// <param name="priority">If there is a higher priority mode with same shader and pragma, it would get priority. Else inspector order.</param>
        /// <param name="profile">Profile Reference</param>
        /// <param name="visualizer">Visualizer Reference</param>
        public CalriNiaBaseVisualizationMode(int priority, VisualizationModeProfile profile, ObjectVisualizer visualizer)
        {
            _priority = priority;
            _profile = profile;
            _shader = profile.Shader;
            _shaderTransparent = profile.ShaderTransparent;
            XRayShader = profile.XRayShader;
            // Reads through the Profile property, which works only because _profile is assigned
            // above.
            EdgeDetectionShader = Profile.EdgeDetectionShader;
            VisualizerReference = visualizer;
            ComparingAModeMaterial = _profile.ComparingAMode;
            ComparingBModeMaterial = _profile.ComparingBMode;
        }

        public int Priority => _priority;
        public VisualizationModeProfile Profile => _profile;
        public ObjectVisualizer VisualizerReference { get; }

        /// <summary>
        /// Filled by InitializeMode with indexer assignment, so a transform met again overwrites
        /// its entry instead of throwing.
        /// </summary>
        protected Dictionary<Transform, Renderer> RendererPerTransform { get; } = new();

        /// <summary>
        /// Shared with the visualizer: it maps each material to the number of renderer slots that
        /// use it.
        /// </summary>
        public Dictionary<Material, int> VisualizerMaterial =>
            VisualizerReference.MaterialWithUsedRendererCount;

        public virtual void ApplyVisualizationMode(IHierarchyElementProperty property)
        {
            // empty on purpose
        }

        /// <param name="state">state of the renderer</param>
        /// <param name="renderer">current node to visualize</param>
        public virtual Material[] GetDefaultMaterials(StandardVisualizationMode.State state, Renderer renderer)
        {
            // Callers get null unless a subclass overrides this.
            return null;
        }

        /// <summary>
        /// initializes the model visualization.
        /// </summary>
        /// <param name="args">Contains important information about the resulting hierarchy tree.</param>
        public virtual IEnumerator InitializeMode(BaseTreeEventArgs args)
        {
            var tree = args.HierarchyTree;
            // Select is lazy, so each root's ModelNode is read only as the loop reaches it.
            var modelRoots = args.Roots.Select(rootElement => rootElement.ModelNode);

            foreach (var root in modelRoots)
            {
                // When the timer check is true, the coroutine resumes on a later frame, so large
                // hierarchies are spread over several frames.
                if (CoroutineUtils.FPSTimer.HasTimeForMaxFPSElapsed())
                {
                    yield return null;
                }

                // Without includeInactive, renderers under inactive GameObjects are skipped.
                var renderers = root.GetComponentsInChildren<Renderer>();
                foreach (var renderer in renderers)
                {
                    // sharedMaterials returns the material assets without creating per-renderer
                    // instances, so the counts below key on the shared assets.
                    var mats = renderer.sharedMaterials;
                    if (CoroutineUtils.FPSTimer.HasTimeForMaxFPSElapsed())
                    {
                        yield return null;
                    }

                    // If link cannot be solved we have no mats and these nodes should not be in tree at all.
                    if (mats != null)
                    {
                        foreach (var mat in mats)
                        {
                            if (CoroutineUtils.FPSTimer.HasTimeForMaxFPSElapsed())
                            {
                                yield return null;
                            }
                            if (!mat)
                            {
                                // If link cannot be solved we have no mats and these nodes should not be in tree at all.
                                continue;
                            }
                            // Counts per slot, not per renderer. For example, a material used by
                            // two renderers, one of which lists it twice, ends with a count of 3.
                            if (!VisualizerMaterial.ContainsKey(mat))
                            {
                                VisualizerMaterial[mat] = 0;
                            }

                            VisualizerMaterial[mat]++;
                        }

                        renderer.sharedMaterials = mats;
                    }

                    RendererPerTransform[renderer.transform] = renderer;
                    // Runs even when mats was null, so such renderers are still recorded and
                    // registered.
                    VisualizerReference.RegisterRendererSharedMaterials(renderer, renderer.sharedMaterials);
                }
            }

            foreach (var mat in VisualizerReference.RootMaterials[tree])
            {
                // Captured before any shader swap, so both checks below test the original shader
                // name.
                var shaderName = mat.shader.name;

                // Handle GLTFast shader-graphs, as those would else not get visualized
                if (shaderName.StartsWith("Shader Graphs/glTF"))
                {
                    var colorReference = "baseColorFactor";
                    var texReference = "baseColorTexture";
                    if (shaderName.StartsWith("Shader Graphs/glTF-pbrSpecularGlossiness"))
                    {
                        colorReference = "diffuseFactor";
                        texReference = "diffuseTexture";
                    }
                    var color = mat.GetColor(colorReference);
                    var tex = mat.GetTexture(texReference);
                    mat.shader = _shader;
                    mat.SetColor("_Color", color);
                    mat.SetTexture("_MainTex", tex);
                }


                if (shaderName.StartsWith("Universal Render Pipeline/Lit"))
                {
                    var colorReference = "_BaseColor";
                    var texReference = "_BaseMap";
                    var color = mat.GetColor(colorReference);
                    var tex = mat.GetTexture(texReference);
                    // Exact comparison: an alpha of 0.99 already selects the transparent shader.
                    mat.shader = color.a == 1f ? _shader : _shaderTransparent;
                    mat.SetColor("_Color", color);
                    mat.SetTexture("_MainTex", tex);
                }
                else if (mat.HasProperty("_Color"))
                {
                    var color = mat.GetColor("_Color");
                    mat.shader = color.a == 1f ? _shader : _shaderTransparent;
                }
                else
                {
                    mat.shader = _shader;
                }
                // Appended on every call, so initializing the same materials twice adds the suffix
                // twice.
                mat.name += "_BaseMode";
            }

            // second loop necessary, because this prevents adding BaseMode to that name
            SetInitialMode(VisualizerReference.RootMaterials[tree]);
        }

        /// <summary>
        /// Puts each material into a neutral preview state. The widget matrix becomes the zero
        /// matrix, the scale becomes zero, the selected and ancestor flags become 0 and the side
        /// becomes 1, and all colors come from the profile.
        /// </summary>
        protected void SetInitialMode(HashSet<Material> materialList)
        {
            foreach (var mat in materialList)
            {
                mat.SetMatrix(VisualizationModeSetup.WidgetPreviewTransformMatrixID, default(Matrix4x4));
                mat.SetVector(VisualizationModeSetup.WidgetPreviewScaleID, Vector3.zero);
                mat.SetVector(VisualizationModeSetup.WidgetPreviewColorID, Profile.SelectionColor);
                mat.SetColor(VisualizationModeSetup.SelectedColorID, Profile.SelectionColor);
                mat.SetColor(VisualizationModeSetup.AncestorSelectedColorID, Profile.AncestorSelectionColor);
                mat.SetColor(VisualizationModeSetup.PreviewSelectedColorID, Profile.PreviewSelectedColor);
                mat.SetColor(VisualizationModeSetup.PreviewUnselectedColorID, Profile.PreviewUnselectedColor);
                mat.SetFloat(VisualizationModeSetup.IsAncestorID, 0);
                mat.SetColor(VisualizationModeSetup.AncestorPreviewSelectedColorID,
                    Profile.AncestorPreviewSelectedColor);
                mat.SetColor(VisualizationModeSetup.AncestorPreviewUnselectedColorID,
                    Profile.AncestorPreviewUnselectedColor);
                mat.SetFloat(VisualizationModeSetup.IsSelectedID, 0);
                mat.SetFloat(VisualizationModeSetup.WidgetPreviewSideID, 1.0f);
            }
        }


        /// <summary>
        /// Preview an example selection visualization.
        /// </summary>
        public virtual void UpdateSelectionPreview(SelectionPreviewEventData eventData, Color color)
        {
            VisualizationModeSetup.ToggleSimplePreviewMode(true);

            // Set debugging shader scale.
            VisualizationModeSetup.SetPreviewPrimitive(eventData.PreviewPrimitive);

            // Inverting a unit-scale TRS maps world points into the widget's local frame. Scale is
            // passed separately, so the matrix carries only position and rotation.
            var matrix = Matrix4x4.TRS(eventData.Position, eventData.Rotation, Vector3.one).inverse;
            var scale = eventData.Scale;

            // Covers every material the visualizer reports in use, not only one tree's root
            // materials.
            var mats = VisualizerReference.GetAllUsedMaterials();
            foreach (var mat in mats)
            {
                mat.SetMatrix(VisualizationModeSetup.WidgetPreviewTransformMatrixID, matrix);
                mat.SetVector(VisualizationModeSetup.WidgetPreviewScaleID, scale);
                mat.SetFloat(VisualizationModeSetup.WidgetPreviewSideID, 1.0f);
            }
        }

        public virtual void FinishedSelectionPreview()
        {
            // Leaves the matrix and scale written to the materials as they were last set.
            VisualizationModeSetup.ToggleSimplePreviewMode(false);
        }
    }
}
