/*
 * Switches one mesh's contact visual between a basic outline, an outline with an interlaced back
 * fill, and an intersection material. The choice follows the collision visual type held by
 * MeshCollisionVisualMediator. On Start the component copies the mediator's contact material,
 * turns outlines off, subscribes to CollisionVisualTypeChanged and applies the current hand or
 * mesh type. Each change first restores the original materials through the hand or model renderer
 * components, then applies the new look. A hand flag, true by default and cleared by the mediator
 * for model meshes, decides which events apply and how materials are restored.
 */
using System;
using EPOOutline;
using CalriNia.ARES.Systems.HandMenuSettings;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.Tools.HandCapture;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.HandToolVisualizer
{
    public class MeshCollisionVisual : MonoBehaviour
    {
        [SerializeField] private Renderer _renderer;
        /// <summary>
        /// Filled by Zenject. Model objects get it from the mediator's explicit Inject call after
        /// AddComponent.
        /// </summary>
        [Inject] private MeshCollisionVisualMediator _meshCollisionVisualMediator = default;

        private HandSnapshot _handSnapshot;
        /// <summary>
        /// A per-instance copy of the mediator's contact material, so tinting it for one hand
        /// doesn't change other objects.
        /// </summary>
        private Material _contactMaterial;
        
        //set flag in object
        private bool _isHandMesh = true;
        public bool IsHandMesh => _isHandMesh;
        public Outlinable AdvancedOutlineComponent
        {
            get; private set;
        } = null;

        /// <summary>
        /// Falls back to the first Renderer in children when none is assigned in the inspector, and
        /// caches it.
        /// </summary>
        private Renderer MeshCollisionRenderer => _renderer ?? (_renderer = GetComponentInChildren<Renderer>());

        private void Awake()
        {
            _renderer = MeshCollisionRenderer;
            AdvancedOutlineComponent = GetComponent<Outlinable>();
        }
        /// <summary>
        /// Start runs after SetHandFlag has been called on freshly added model components, so the
        /// flag read below is already correct.
        /// </summary>
        private void Start()
        {
            InitializeMaterials(_meshCollisionVisualMediator);
            
            SetActiveOutlineComponent(false);
            SetActiveOutlineAdvancedComponent(false);
            _meshCollisionVisualMediator.CollisionVisualTypeChanged += CollisionVisualMediator_CollisionVisualChanged;

            // Hand meshes follow the hand type and other meshes follow the mesh type, e.g. a model
            // mesh picks up an Intersection set earlier for meshes.
            var visualType = _isHandMesh
                ? _meshCollisionVisualMediator.CurrentHandCollisionVisualType
                : _meshCollisionVisualMediator.CurrentMeshCollisionVisualType;
            SetCollisionVisual(visualType, _isHandMesh, isRemote: false);
        }
        private void OnDestroy()
        {
            // Unsubscribing stops the mediator from calling into a destroyed component.
            _meshCollisionVisualMediator.CollisionVisualTypeChanged -= CollisionVisualMediator_CollisionVisualChanged;
        }

        private void CollisionVisualMediator_CollisionVisualChanged(CollisionVisualType collVisualType, bool isHandMesh, bool isRemote)
        {
            SetCollisionVisual(collVisualType, isHandMesh, isRemote);
        }

        /// <summary>
        /// Handles only changes aimed at this kind of mesh. It always resets first, so switching
        /// from Outline to Intersection doesn't leave the outline on. Types without a case here,
        /// such as the hand rejection types, just leave the reset state.
        /// </summary>
        public void SetCollisionVisual(CollisionVisualType collisionVisualType, bool isHandMesh, bool isRemote)
        {
            if (isHandMesh != _isHandMesh)
            {
                return;
            }

            ResetVisual();

            switch (collisionVisualType)
            {
                case CollisionVisualType.Outline:
                    SetActiveOutlineComponent(true);
                    break;
                
                case CollisionVisualType.OutlinePlus:
                    SetActiveOutlineAdvancedComponent(true);
                    break;
                
                case CollisionVisualType.Intersection:
                    SetRendererMaterial(_contactMaterial);
                    break;
            }
        }

        /// <summary>
        /// Initializes materials as the new instance
        /// </summary>
        public void InitializeMaterials(MeshCollisionVisualMediator meshCollisionVisualMediator)
        {
            _contactMaterial = new Material(meshCollisionVisualMediator.ContactMaterial);
        }

        private void SetColor(Color color)
        {
            _contactMaterial.color = color;
        }

        /// <summary>
        /// Both outline toggles enable or disable the same Outlinable. They differ only in the
        /// front/back parameters and fill they leave configured.
        /// </summary>
        private void SetActiveOutlineComponent(bool active)
        {
            if (AdvancedOutlineComponent != null)
            {
                AdvancedOutlineComponent.enabled = active;
            }

            SetOutlineToBasicOutline();
        }

        private void SetActiveOutlineAdvancedComponent(bool active)
        {
            if (AdvancedOutlineComponent != null)
            {
                AdvancedOutlineComponent.enabled = active;
            }

            SetOutlineToAdvanced();
        }

        /// <summary>
        /// Basic outline: back pass only, in red, with no fill.
        /// </summary>
        private void SetOutlineToBasicOutline()
        {
            if(AdvancedOutlineComponent)
            {
                AdvancedOutlineComponent.FrontParameters.Enabled = false;
                AdvancedOutlineComponent.BackParameters.Enabled = true;
                AdvancedOutlineComponent.BackParameters.Color = Color.red;
            }

            ActivateFill(false);
        }

        /// <summary>
        /// Advanced outline: green front, red back, with the interlaced fill on the back pass.
        /// </summary>
        private void SetOutlineToAdvanced()
        {
            if (AdvancedOutlineComponent)
            {
                AdvancedOutlineComponent.FrontParameters.Enabled = true;
                AdvancedOutlineComponent.BackParameters.Enabled = true;
                AdvancedOutlineComponent.BackParameters.Color = Color.red;
                AdvancedOutlineComponent.FrontParameters.Color = Color.green;
            }

            ActivateFill(true);
        }

        private void ActivateFill(bool activate)
        {
            if (AdvancedOutlineComponent == null)
            {
                return;
            }

            // Some Outlinable setups have no fill pass, and the fill step is skipped for them.
            var backPass = AdvancedOutlineComponent.BackParameters.FillPass;

            if (backPass == null)
            {
                return;
            }

            if (activate)
            {
                backPass.Shader = Shader.Find("Hidden/EPO/Fill/Basic/Interlaced");
                backPass.SetColor("_PublicGapColor", Color.black);
                backPass.SetColor("_PublicColor", Color.yellow);
                backPass.SetFloat("_PublicAngle", 45);
                backPass.SetFloat("_PublicSpeed", 0);
            }
            else
            {
                // Clearing the shader turns the fill off while keeping the pass object.
                backPass.Shader = null;
            }
        }

        /// <summary>
        /// Restores the original look. It disables the outline, then resets materials through
        /// RiggedHandObject, then HandSnapshot for hands, or through AresModelRenderer for model
        /// meshes. A non-hand object is expected to carry an AresModelRenderer.
        /// </summary>
        public void ResetVisual()
        {
            SetActiveOutlineComponent(false);
            SetActiveOutlineAdvancedComponent(false);

            // reset to original rigged materials
            if (_isHandMesh)
            {
                RiggedHandObject riggedHand = GetComponent<RiggedHandObject>();
                HandSnapshot handSnapshot = GetComponent<HandSnapshot>();

                // RiggedHandObject takes priority when both hand components are present.
                if (riggedHand != null)
                {
                    riggedHand.ResetHandMaterial();
                }
                else if (handSnapshot != null)
                {
                    handSnapshot.ResetToOriginalMaterial();
                }
                else
                {
                    print("Component of type RiggedHandObject or HandSnapshot can not be found");
                }
            }
            else // reset to previously used renderer material
            {
                AresModelRenderer modelRenderer = GetComponent<AresModelRenderer>();
                modelRenderer.ResetRendererMaterial();
            }
        }
        
        private void SetRendererMaterial(Material newMaterial)
        {
            Renderer targetRenderer = MeshCollisionRenderer;
            if (targetRenderer == null)
            {
                Debug.LogError("renderer is null");
                return;
            }

            // Hand meshes tint the contact material with the snapshot's hand colour. This changes
            // the per-instance copy made in InitializeMaterials.
            if (_isHandMesh)
            {
                HandSnapshot handSnapshot = GetComponent<HandSnapshot>();
                if (handSnapshot != null)
                {
                    newMaterial.color = handSnapshot.HandColor;
                }
            }

            // One slot per existing shared material, so every submesh gets the contact material,
            // e.g. three slots become [contact, contact, contact].
            Material[] materialsArray = new Material[targetRenderer.sharedMaterials.Length];
            Array.Fill(materialsArray, newMaterial);
            targetRenderer.sharedMaterials = materialsArray;
        }
        
        /// <summary>
        /// Must be set before Start, which uses the flag to pick the initial visual type.
        /// </summary>
        public void SetHandFlag(bool isHand)
        {
            _isHandMesh = isHand;
        }
    }
}
