/*
 * Records which renderers used which shader, then later reassigns those shaders to the renderers'
 * material instances and sets MRTK render modes where needed. The record is built by the button
 * methods and stored in a serialized dictionary keyed by shader name. Shaders are reapplied in
 * Awake, after selection previews when children are tracked and a mismatch is found, and when this
 * object leaves the selection. Both selection handlers yield once before acting, and the component
 * also runs in edit mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.SelectionService;
using JetBrains.Annotations;
using Microsoft.MixedReality.Toolkit.Utilities;
using Sirenix.OdinInspector;
using UnityEngine;

namespace CalriNia.Assembly.Utilities
{
    [ExecuteInEditMode]
    public class EnforceShader : SerializedMonoBehaviour
    {
        /// <summary>
        /// Cached ID of the "_Mode" float, used for the HasFloat and GetFloat calls on materials.
        /// </summary>
        private static readonly int RenderMode = Shader.PropertyToID("_Mode");

        /// <summary>
        /// When false, only this GameObject's own Renderer is recorded, and preview updates never
        /// trigger a re-check; when true, every child Renderer is recorded.
        /// </summary>
        [SerializeField, UsedImplicitly] private bool _includeChildren;
        /// <summary>
        /// Keys are Shader.name strings that are resolved again with Shader.Find when shaders are
        /// applied; Odin's SerializedMonoBehaviour is what lets this dictionary be serialized.
        /// </summary>
        [SerializeField] private Dictionary<string, List<Renderer>> _rendererPerShader;

        private CalriNiaSelectionService _selectionService;
        /// <summary>
        /// Set only in OnDisable and never reset, so once it is true every later selection change
        /// is ignored.
        /// </summary>
        private bool _isBeingDestroyed;

        #region Unity Functions

        private void Awake()
        {
            // Shaders are enforced before the event subscriptions are made, so the stored shaders
            // are in place from the start.
            CheckAndEnforceShaders();

            _selectionService = CalnoDex.GetService<CalriNiaSelectionService>();
            _selectionService.PreviewUpdatedEvent += CalriNiaSelectionService_PreviewUpdatedEvent;
            _selectionService.SelectionChangedEvent += CalriNiaSelectionService_SelectionChangedEvent;
        }

        /// <summary>
        /// Unsubscribes so the selection service no longer calls handlers on this destroyed
        /// component.
        /// </summary>
        private void OnDestroy()
        {
            if (_selectionService != null)
            {
                _selectionService.PreviewUpdatedEvent -= CalriNiaSelectionService_PreviewUpdatedEvent;
                _selectionService.SelectionChangedEvent -= CalriNiaSelectionService_SelectionChangedEvent;
            }
        }

        /// <summary>
        /// Yielding defers the check past the event dispatch. An empty dictionary makes
        /// AreShadersApplied false, so CheckAndEnforceShaders then only logs its warning.
        /// </summary>
        private async void CalriNiaSelectionService_PreviewUpdatedEvent(object sender, SelectionPreviewEventData eventData)
        {
            await Task.Yield();

            if (_includeChildren && !AreShadersApplied()) { CheckAndEnforceShaders(); }
        }

        private async void CalriNiaSelectionService_SelectionChangedEvent(object sender, SelectionChangedEventArgs eventArgs)
        {
            await Task.Yield(); // In case Selection contains deleted Tree Elements that are null

            if (_isBeingDestroyed) { return; }

            // Exceptions are logged as warnings instead of escaping this async void handler.
            try
            {
                // In case this Object is no longer selected, revert back to the original Shader
                if (transform != null && IsInSelection(transform, eventArgs.Before) && !IsInSelection(transform, eventArgs.After))
                {
                    CheckAndEnforceShaders();
                }
            }
            catch (Exception e) { Debug.LogWarning($"Could not Enforce Shader:\n{e.AggregateMessages()}"); }
        }

        /// <summary>
        /// Returns true when t is a selected element's ModelNode or a descendant of one; for
        /// example, selecting a parent makes its children count as selected. A null or empty set
        /// gives false.
        /// </summary>
        internal static bool IsInSelection(Transform t, HashSet<HierarchyTreeElement> selectedTreeElements)
        {
            if (selectedTreeElements == null || selectedTreeElements.Count == 0) { return false; }

            var selectedTransforms = selectedTreeElements.Select(hierarchyElement => hierarchyElement.ModelNode).ToList();
            return selectedTransforms.Any() && selectedTransforms.Any(selectedTransform => selectedTransform.GetInstanceID() == t.GetInstanceID() || t.IsChildOf(selectedTransform));
        }

        private void OnDisable()
        {
            // The flag is set only while the GameObject is still active in the hierarchy.
            if (gameObject.activeInHierarchy && !_isBeingDestroyed) { _isBeingDestroyed = true; }
        }

        #endregion

        #region Button Methods

        /// <summary>
        /// Adds to any existing dictionary without clearing it, so running it twice lists the same
        /// renderers twice.
        /// </summary>
        [UsedImplicitly]
        private void GetAndStoreCurrentShaders(bool includeInactive)
        {
            if (_rendererPerShader == null) { _rendererPerShader = new Dictionary<string, List<Renderer>>(); }

            if (!_includeChildren)
            {
                if (gameObject.TryGetComponent(out Renderer renderer))
                {
                    if (TryAddRenderer(renderer, out string shaderName)) { Debug.Log($"Stored Shader <i>\"{shaderName}\"</i> for <i>\"{name}\"</i>.", gameObject); }
                    else { Debug.LogWarning("Could not assign a valid Shader..", gameObject); }
                }
                else
                {
                    // DestroyImmediate removes the component at once, which also works in edit
                    // mode.
                    Debug.LogWarning("No Renderer to get a Shader from - Removing EnforceShader Component..", gameObject);
                    DestroyImmediate(this);
                }

                // Returning here keeps the child scan from running in single-object mode.
                return;
            }

            // GetComponentsInChildren also returns this GameObject's own Renderer, and
            // includeInactive decides whether disabled children are included.
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>(includeInactive))
            {
                if (!TryAddRenderer(renderer, out string shaderName)) { Debug.LogWarning("Could not assign a valid Shader..", gameObject); }
            }
            // The count logged is the number of distinct shader names, not the number of
            // renderers.
            Debug.LogWarning($"Detected and stored <b>'{_rendererPerShader.Count}'</b> Shaders from Children of <i>\"{name}\"</i>.", gameObject);
        }

        /// <summary>
        /// Only the first shared material's shader is recorded. A renderer with [Standard, Unlit]
        /// materials is filed under "Standard", and a missing first material gives null and false.
        /// </summary>
        [UsedImplicitly]
        private bool TryAddRenderer(Renderer newRenderer, out string shaderName)
        {
            // Notes:
            // - Materials on a Renderer have the same Shader..

            shaderName = newRenderer.sharedMaterials.FirstOrDefault()?.shader.name;

            bool wasSuccess = !string.IsNullOrEmpty(shaderName);
            if (wasSuccess)
            {
                if (_rendererPerShader.TryGetValue(shaderName, out List<Renderer> existingList)) { existingList.Add(newRenderer); }
                else { _rendererPerShader.Add(shaderName, new List<Renderer> { newRenderer }); }
            }

            return wasSuccess;
        }

        /// <summary>
        /// Returns false at the first material instance whose shader differs. Renderers that no
        /// longer exist and shaders that cannot be found only log a warning and are skipped, so a
        /// dictionary holding only those returns true.
        /// </summary>
        internal bool AreShadersApplied()
        {
            if (_rendererPerShader == null || !_rendererPerShader.Any()) { return false; }
            foreach ((string shaderName, List<Renderer> connectedRenderers) in _rendererPerShader)
            {
                var shader = Shader.Find(shaderName);
                foreach (Renderer renderer in connectedRenderers)
                {
                    if (renderer == null) { Debug.LogWarning("The referenced Renderer doesn't exist anymore!", gameObject); }
                    else if (shader == null) { Debug.LogWarning($"Could not detect Shader \"{shaderName}\"..", renderer.gameObject); }
                    else if (renderer.materials.Any(material => material.shader != shader)) { return false; }
                }

            }

            return true;
        }

        /// <summary>
        /// Processes every recorded renderer; a failure on one renderer is logged and the loop
        /// moves on.
        /// </summary>
        [UsedImplicitly]
        internal void CheckAndEnforceShaders()
        {
            if (_rendererPerShader == null || !_rendererPerShader.Any())
            {
                Debug.LogWarning("Could not enforce any Shaders as the Dictionary is empty - Did you forget to press the \"Store Current Shaders\" button on the VIPRA side?", gameObject);
                return;
            }

            foreach ((string shaderName, List<Renderer> connectedRenderers) in _rendererPerShader)
            {
                foreach (Renderer renderer in connectedRenderers)
                {
                    if (renderer == null) { Debug.LogWarning("The referenced Renderer doesn't exist anymore!", gameObject); }
                    else
                    {
                        if (!TryToApplyShader(renderer, shaderName))
                        {
                            Debug.LogWarning($"Could not enforce the Shader <i>\"{shaderName}\"</i> since it does not exist in the current Solution", renderer.gameObject);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false without touching any material if Shader.Find cannot resolve the name.
        /// Otherwise it sets the shader on each material instance of the renderer. For MRTK shaders
        /// other than TextMeshPro ones, it then also sets a render mode.
        /// </summary>
        private static bool TryToApplyShader(Renderer currentRenderer, string shaderName)
        {
            var shaderToUse = Shader.Find(shaderName);

            if (shaderToUse == null) { return false; }

            foreach (Material material in currentRenderer.materials)
            {
                // The previous shader is captured before it is overwritten, because the render
                // mode below is decided from it.
                Shader previousShader = material.shader;
                material.shader = shaderToUse;

                if (shaderName.Contains("Mixed Reality Toolkit") && !shaderName.Contains("TextMeshPro"))
                {
                    MRTKShaderUtils.RenderingMode renderingMode = MRTKShaderUtils.RenderingMode.Opaque;

                    // Latest Version uses the built-in Standard Shader - Which then will be replaced by MRTK Standard Shader instead of requesting the Shader from Vipra
                    if (previousShader == null || !previousShader.name.Contains("Legacy Shaders/"))
                    {
                        // Then assign proper Rendering Mode (e.g. Fade, Cutout, ...)
                        if (material.HasFloat(RenderMode))
                        {
                            // _Mode is stored as a float, so it is cast through int to the enum;
                            // it is read from the material after the shader swap.
                            renderingMode = (MRTKShaderUtils.RenderingMode)(int)material.GetFloat(RenderMode);
                            MRTKShaderUtils.ChangeRenderMode(material, renderingMode);
                        }
                        else { Debug.LogWarning($"Could not change the Rendering Mode on the Shader <i>\"{shaderName}\"</i> since it has no <i>\"_Mode\"</i> Property..", currentRenderer.gameObject); }
                    }
                    else
                    {
                        // As the Setup Vipre-Side is more of a Browsing Tool, it's not required to obtain the Rendering Mode of the materials
                        // Instead it uses the Standard Shaders "Unity Defaults" with their matching Rendering Mode in their names
                        // This is why the name of the Legacy Shader is used to dynamically set the correct Shader and then their Rendering Mode accordingly
                        if (previousShader.name.Contains("/Transparent/Cutout/")) { renderingMode = MRTKShaderUtils.RenderingMode.Cutout; }
                        else if (previousShader.name.Contains("/Transparent/")) { renderingMode = MRTKShaderUtils.RenderingMode.Fade; }

                        // Legacy names map by path: "Legacy Shaders/Transparent/Cutout/Diffuse"
                        // gives Cutout and "Legacy Shaders/Transparent/Diffuse" gives Fade, while
                        // other names stay Opaque. Cutout is tested first because Cutout names
                        // also contain "/Transparent/". _Mode is written so it matches the mode
                        // applied next.
                        material.SetFloat("_Mode", (float)renderingMode);
                        MRTKShaderUtils.ChangeRenderMode(material, renderingMode);
                    }
                }
            }

            return true;
        }

        #endregion
    }
}
