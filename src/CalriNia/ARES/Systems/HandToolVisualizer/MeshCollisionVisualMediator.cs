/*
 * Central state and network relay for collision visuals on hands and loaded model meshes. It
 * stores separate current types for hands and meshes, toggles the render pipeline depth texture
 * and hand rejection to match, and raises CollisionVisualTypeChanged for every
 * MeshCollisionVisual. In a multi-user session it forwards locally made changes to other users
 * through an RPC. It also adds or removes the Outlinable and MeshCollisionVisual components on
 * model nodes, either directly for a hierarchy element's children or when a synchronized
 * ElementMeshCollisionProperty update arrives. Initialize must run before SetCollisionVisual,
 * because the multi-user service is fetched there.
 */
using System;
using System.Collections.Generic;
using EPOOutline;
using CalriNia.ARES.Systems.CollisionTools;
using CalriNia.ARES.Systems.MultiUser.HierarchySync;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.MultiUser;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UtilityBox;
using Zenject;
using CalriNia.ARES.Systems.HandMenuSettings;

namespace CalriNia.ARES.Systems.HandToolVisualizer
{
    public class MeshCollisionVisualMediator : BaseCalriNiaGUIMediator
    {        
        //serialized fields
        [SerializeField] private HierarchySynchronizationMediator SynchronisationMediator = default;

        //shader related objects
        private Shader InterlacedShader;
        /// <summary>
        /// Set in Start, so components added before Start get a null fill shader.
        /// </summary>
        private Material SerializedShaderPassMaterial;

        //private  members
        private CollisionVisualType _currentHandCollisionVisualType;
        private CollisionVisualType _currentMeshCollisionVisualType;
        public CollisionVisualType CurrentHandCollisionVisualType => _currentHandCollisionVisualType;
        public CollisionVisualType CurrentMeshCollisionVisualType => _currentMeshCollisionVisualType;
        
        [SerializeField] 
        private Material _defaultMaterialReference;
        [SerializeField] 
        private Material _contactMaterialReference;
        
        [SerializeField]
        private Color _intersectionsColor;
        public Color IntersectionsColor => _intersectionsColor;
        
        public Material DefaultMaterial => _defaultMaterialReference;
        public Material ContactMaterial => _contactMaterialReference;

        [Inject]
        private RenderPipelineRuntimeController _renderPipelineController;
        [Inject] 
        private DiContainer _diContainer = default;
        [Inject] 
        private HandRejectionMediator _handRejectionMediator;

        private ICalriNiaSelectionService _selectionService;
        
        /// <summary>
        /// Arguments are visual type, whether it targets hand meshes, and whether the change came
        /// from a remote user.
        /// </summary>
        public Action<CollisionVisualType, bool, bool> CollisionVisualTypeChanged;
        private Material _defaultMaterial;
        private Material _contactMaterial;
        private Color _originalHandColor;
        

        private MultiUserService _multiUserService;

        public override void Initialize()
        {
            // The cast to the concrete MultiUserService throws if the registered service is
            // another implementation.
            _multiUserService = (MultiUserService)CalnoDex.GetService<ICalriNiaMultiUserService>();
        }

        private void Start()
        {
            _selectionService = CalnoDex.GetService<ICalriNiaSelectionService>();
            // The component setup in AddCollisionDetectionComponents reuses this shader.
            InterlacedShader = Shader.Find("Hidden/EPO/Fill/Basic/Interlaced");
            
            // register to services
            SynchronisationMediator.RemoteHierarchyElementPropertyUpdateApplied += SynchronisationMediator_PropertyUpdateApplied;
        }
        private void OnDestroy()
        {
            // Paired with the subscription in Start, so a destroyed mediator stops receiving
            // property updates.
            SynchronisationMediator.RemoteHierarchyElementPropertyUpdateApplied -= SynchronisationMediator_PropertyUpdateApplied;

        }

        /// <summary>
        /// Sets new type on all local collision visuals and also invokes the CollisionVisualTypeChanged event
        /// to notify all other components, i.e. handtools and MR collision visuals.
        /// </summary>
        /// <param name="collisionVisualType"></param>
        /// <param name="isHandMesh"></param>
        /// <param name="isRemoteUser"></param>
        public void SetCollisionVisual(CollisionVisualType collisionVisualType, bool isHandMesh, bool isRemoteUser = false)
        {
            // Hand and mesh types are stored separately, so changing one leaves the other's type
            // in place.
            if (isHandMesh)
            {
                _currentHandCollisionVisualType = collisionVisualType;
            }
            else
            {
                _currentMeshCollisionVisualType = collisionVisualType;
            }
            
            // The depth texture stays on while either side uses Intersection, e.g. hand Outline
            // with mesh Intersection keeps it on until the mesh type changes.
            bool isIntersectionModeActive = _currentHandCollisionVisualType == CollisionVisualType.Intersection 
                                            || _currentMeshCollisionVisualType == CollisionVisualType.Intersection;
            _renderPipelineController.ActivateDepthTexture(isIntersectionModeActive);
            
            // This runs for hand and mesh changes alike, so any non-rejection type, even one set
            // for meshes, disables hand rejection.
            SetHandRejectionMode(collisionVisualType);

            CollisionVisualTypeChanged?.Invoke(collisionVisualType, isHandMesh, isRemoteUser);

            // Only local changes are sent on. Changes applied from an RPC pass isRemoteUser as
            // true, which stops them echoing back through the session.
            if (!isRemoteUser && _multiUserService.IsInSession)
            {
                // The enum travels as an int, and the sender's connection id lets receivers drop
                // their own call.
                _multiUserService.RemoteMethod(this, nameof(RPC_SetCollisionVisual), (int)collisionVisualType, isHandMesh, _multiUserService.LocalConnectionId);
            }
        }

        /// <summary>
        /// Enables/disables hand rejection and sets hand rejection mode depending on CollissionVisualType
        /// </summary>
        /// <param name="collisionVisualType"></param>
        private void SetHandRejectionMode(CollisionVisualType collisionVisualType)
        {
            if (collisionVisualType != CollisionVisualType.HandRejection_LeftHand
                && collisionVisualType != CollisionVisualType.HandRejection_RightHand)
            {
                _handRejectionMediator.EnableHandRejection(false);
            }
            else
            {
                // Handedness.None is only a start value. The outer check guarantees one of the two
                // cases below sets it.
                Handedness handness = Handedness.None;

                switch (collisionVisualType)
                {
                    case CollisionVisualType.HandRejection_LeftHand:
                        handness = Handedness.Left;
                        break;
                    case CollisionVisualType.HandRejection_RightHand:
                        handness = Handedness.Right;
                        break;
                }

                _handRejectionMediator.EnableHandRejection(true);
                _handRejectionMediator.SetHandedness(handness);
            }
        }

        private void RPC_SetCollisionVisual(int collisionVisualType, bool isHandMesh, int issuerId)
        {
            // Ignores calls that this client issued itself.
            if (issuerId == _multiUserService.LocalConnectionId)
            {
                return;
            }
            SetCollisionVisual((CollisionVisualType)collisionVisualType, isHandMesh, true);
        }

        public void ResetHandColor()
        {
        }
        
        /// <summary>
        /// Adds the components required to make meshes intersect, glow etc. in contact with hands or hand tools etc.
        /// </summary>
        /// <param name="targetObject">The object to add the components to</param>
        public bool AddCollisionDetectionComponents(GameObject targetObject)
        {
            // Only a Renderer on the target itself counts. An object whose renderers are all on
            // children returns false and gets nothing.
            var renderer = targetObject.transform.GetComponent<Renderer>();
            if (renderer == null)
            {
                return false;
            }

            //add outline script and set default effect to outline
            var advOutlineComponent = targetObject.EnsureComponent<Outlinable>();
            // EnsureComponent reuses an existing Outlinable, so calling this again reconfigures
            // the same component instead of adding a second one.
            advOutlineComponent.ComplexMaskingMode = ComplexMaskingMode.None;
            advOutlineComponent.DrawingMode = OutlinableDrawingMode.Normal;
            
            advOutlineComponent.OutlineLayer = 0;
            advOutlineComponent.RenderStyle = RenderStyle.FrontBack;

            // Same red back and green front as MeshCollisionVisual's advanced outline.
            advOutlineComponent.BackParameters.Color = Color.red;
            advOutlineComponent.FrontParameters.Color = Color.green;
            var shaderPass = advOutlineComponent.BackParameters.FillPass;


            // Fill is configured only when the Outlinable has a back fill pass.
            if (shaderPass != null)
            {
                shaderPass.Shader = InterlacedShader;
                shaderPass.SetColor("_PublicGapColor", Color.black);
                shaderPass.SetColor("_PublicColor", Color.yellow);
                shaderPass.SetFloat("_PublicAngle", 45);
                shaderPass.SetFloat("_PublicSpeed", 0);
            }
            

            // add all child renderers
            advOutlineComponent.AddAllChildRenderersToRenderingList(RenderersAddingMode.All);
            
            MeshCollisionVisual meshCollisionVisual = targetObject.EnsureComponent<MeshCollisionVisual>();
            // Returns false if the visual component is still not on the object after
            // EnsureComponent.
            if (targetObject.GetComponent<MeshCollisionVisual>() == null)
            {
                return false;
            }
            
            // Marks the object as a model mesh before its Start runs, so it follows the mesh
            // visual type and resets through AresModelRenderer.
            meshCollisionVisual.SetHandFlag(false);
            // Components added at runtime aren't injected by Zenject automatically, and this fills
            // MeshCollisionVisual's mediator reference before its Start uses it.
            _diContainer.Inject(meshCollisionVisual);

            return true;
        }

        /// <summary>
        /// Sets collision on all children of given HierarchyTreeElement
        /// </summary>
        /// <param name="enableCollision"></param>
        /// <param name="selectedTreeElement"></param>
        public void SetMeshCollisionOnHierarchyTreeElement(bool enableCollision, HierarchyTreeElement selectedTreeElement)
        {
            // Only the elements in AllChildren are processed. A null or empty list logs and
            // changes nothing.
            List<HierarchyTreeElement> modelObject = selectedTreeElement.AllChildren;
            if (modelObject.IsNullOrEmptyEnumerable())
            {
                print("modelObject is null or empty");
                return;
            }

            foreach (var model in modelObject)
            {
                var modelNode = model.ModelNode.gameObject;
                // The element's mesh collision property is updated along with the components.
                model.GetProperty<ElementMeshCollisionProperty>().Value = enableCollision;
                if (enableCollision)
                {
                    AddCollisionDetectionComponents(modelNode);
                }
                else
                {
                    RemoveCollisionDetectionComponents(modelNode);
                }
            }
        }

        /// <summary>
        /// Removes collision detection components on loaded ares model
        /// </summary>
        /// <param name="targetObjects"></param>
        public void RemoveCollisionDetectionComponents(List<GameObject> targetObjects)
        {
            foreach (var targetObject in targetObjects)
            {
                RemoveCollisionDetectionComponents(targetObject);
            }
        }

        public void RemoveCollisionDetectionComponents(GameObject targetObject)
        {
            // The Outlinable goes first, then the visual resets materials, then the visual itself
            // is removed. Resetting before removal restores the original materials.
            targetObject.RemoveComponent<Outlinable>();

            var meshCollisionVisual = targetObject.GetComponent<MeshCollisionVisual>();
            if (meshCollisionVisual)
            {
                meshCollisionVisual.ResetVisual();
            }

            targetObject.RemoveComponent<MeshCollisionVisual>();
        }

        /// <summary>
        /// Apply MeshCollisionVisual components on change of mesh coll property
        /// </summary>
        /// <param name="changedPropertyType"></param>
        private void SynchronisationMediator_PropertyUpdateApplied(Type changedPropertyType, bool logsUserAction)
        {
            // Only mesh collision property updates matter here, and every other synchronized
            // property change is ignored.
            if (changedPropertyType != typeof(ElementMeshCollisionProperty))
            {
                return;
            }
                


            // Both lists come from static members of ElementMeshCollisionProperty and are applied
            // in full each time, which adds or removes components on every listed element.
            List<HierarchyTreeElement> activatedElements = ElementMeshCollisionProperty.AllMeshCollisionOnElements;
            List<HierarchyTreeElement> desactivatedElements = ElementMeshCollisionProperty.AllMeshCollisionOffElements;

            foreach (HierarchyTreeElement element in activatedElements)
            {
                // Elements without a loaded model node are skipped.
                if(element.ModelNode == null)
                    continue;
                GameObject modelObject = element.ModelNode.gameObject;
                AddCollisionDetectionComponents(modelObject);
            }
            foreach (HierarchyTreeElement element in desactivatedElements)
            {
                if (element.ModelNode == null)
                    continue;
                GameObject modelObject = element.ModelNode.gameObject;
                RemoveCollisionDetectionComponents(modelObject);
            }
        }

    }
}
