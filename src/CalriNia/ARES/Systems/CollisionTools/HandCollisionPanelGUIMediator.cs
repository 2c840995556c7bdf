/*
 * Connects the collision tools panel to the injected collision visual and hand rejection
 * mediators. Initialize picks a GUI container through the base helper and keeps the resulting
 * controller, and SetGuiActions supplies the callback that turns a panel choice into a
 * SetCollisionVisual call. Start subscribes to visual type changes so the panel follows changes
 * made elsewhere. OpenGUI pushes the current hand collision type right after opening. Hand
 * rejection calls are passed on unchanged.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.HandToolVisualizer;
using CalriNia.VeldeLin.Core.GUI;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.ARES.Systems.CollisionTools
{
    public class HandCollisionPanelGUIMediator : BasePanelMediator
    {
        private ICollisionToolsPanelGUIController _guiController;

        [Tooltip("List of GUIContainers for configuring different GUI settings for different target devices")]
        [Header("Settings")]
        [SerializeField] private List<CollisionToolsPanelGUIContainer> _guiContainers;

        [Inject]
        private MeshCollisionVisualMediator _meshCollisionVisualMediator;
        [Inject] 
        private HandRejectionMediator _handRejectionMediator;

        public HandRejectionMediator HandRejectionMediator => _handRejectionMediator;

        private void Start()
        {
            // Subscribing here relies on injection having filled the field already. The handler
            // calls _guiController, so Initialize must have run before the first change event
            // arrives.
            _meshCollisionVisualMediator.CollisionVisualTypeChanged += CollisionVisualMediator_CollisionVisualChanged;
        }

        public override void Initialize()
        {
            base.Initialize();
            // The profile and actions outputs are discarded, and only the controller is kept.
            InitializeGuiParameters<CollisionToolsPanelGUIContainer, CalriNiaGUIActions, ICollisionToolsPanelGUIController>(_guiContainers,
                out CollisionToolsPanelGUIContainer profile,
                out CalriNiaGUIActions actions,
                out _guiController
                );
        }

        public override CalriNiaGUIActions SetGuiActions()
        {
            CollisionToolPanelGUIActions actions = new CollisionToolPanelGUIActions()
            {
                SetCollisionMode = OnSetCollisionModeAction,
            };
            return actions;
        }

        public override void PassContentToController(Transform contentParent) => _guiController.PassContentBody(contentParent);

        public override void OpenGUI()
        {
            base.OpenGUI();
            _guiController.OpenGUI();
            // The state is pushed after OpenGUI, because the controller ignores state updates
            // while it has no panel instance. The true flag marks this as the hand mesh state.
            _guiController.UpdateGuiStates(_meshCollisionVisualMediator.CurrentHandCollisionVisualType, true);
        }
        public override void CloseGUI()
        {
            base.CloseGUI();
            _guiController.CloseGui();
        }

        private void OnSetCollisionModeAction(CollisionVisualType collisionModeStates, bool isHandMesh)
        {
            // Every panel choice is forwarded with a fixed false as the last argument.
            _meshCollisionVisualMediator.SetCollisionVisual(collisionModeStates, isHandMesh, false);
        }

        private void CollisionVisualMediator_CollisionVisualChanged(CollisionVisualType collisionVisualType, bool isHandMesh, bool isRemote)
        {
            // Changes for targets other than the hand mesh leave the panel untouched. The isRemote
            // flag is not checked, so remote changes to the hand mesh refresh the panel as well.
            if (isHandMesh)
            {
                _guiController.UpdateGuiStates(collisionVisualType, isHandMesh);
            }
        }

        public void EnableHandRejection(bool isEnable)
        {
            _handRejectionMediator.EnableHandRejection(isEnable);
        }

        public void SetHandRejectionHandedness(Handedness handedness)
        {
            _handRejectionMediator.SetHandedness(handedness);
        }
    }
}
