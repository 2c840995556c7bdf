/*
 * Keeps the stacking tool's state in step across a multi-user session. Each local change goes
 * through an RPC_Send-style method, which stores the value in one shared StackSynchronizedData
 * whenever the multi-user service exists. When in a session, that method stamps the local
 * connection ID, serializes the whole object with Sirenix binary serialization, and calls the
 * paired receive method on peers through RemoteMethod. Receivers deserialize the data, drop their
 * own echoes by comparing connection IDs, copy only the relevant fields, and call the matching
 * apply method on the data object. After a shared model import, a delayed request makes the
 * non-client side rebuild missing selection IDs and broadcast the full state to late joiners. A
 * disconnect or session close resets clients but not the server.
 */
using System.Linq;
using UnityEngine;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.MultiUser.FileSharing;
using CalriNia.ARES.Systems.MultiUser.HierarchySync;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.Services.MultiUser;
using CalriNia.Services.HierarchyService;
using Zenject;
using Sirenix.Serialization;

namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    public class StackToolSynchronisation : BasePanelMediator
    {
        /// <summary>
        /// Controls only the debug log written in IsSameRPCSender.
        /// </summary>
        [SerializeField] private bool _showNetworkLogs = false;

        [Inject] private StackingSelectionViewModel _selectionViewModel;
        [Inject] private StackingPanelViewModel _stackingPanelViewModel;
        [Inject] private StackToolMediator _stackToolsMediator;

        [SerializeField] private FileSharingMediator _fileSharingMediator;
        [SerializeField] private HierarchySynchronizationMediator _hierarchySynchronizationMediator;

        /// <summary>
        /// Read through the mediator on every access, so it reflects whichever tool the mediator
        /// currently holds.
        /// </summary>
        private StackingTool _stackingTool => _stackToolsMediator.StackingTool;

        public StackToolMediator StackToolMediator => _stackToolsMediator;
        public StackingSelectionViewModel SelectionViewModel => _selectionViewModel;
        public StackingPanelViewModel StackingPanelViewModel => _stackingPanelViewModel;
        public HierarchySynchronizationMediator HierarchySynchronizationMediator => _hierarchySynchronizationMediator;
        public MultiUserService MultiUserService => _multiUserService;

        /// <summary>
        /// Assigned in Initialize, so sending or resetting before Initialize finds it null.
        /// </summary>
        private MultiUserService _multiUserService;

        /// <summary>
        /// The single state object shared by all senders and receivers. Every send serializes all
        /// of its fields, though each receiver copies only the fields for its own change.
        /// </summary>
        private StackSynchronizedData _currentSynchronizedData;

        /// <summary>
        /// The null checks cover the case where the component is destroyed before Initialize
        /// subscribed anything.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_multiUserService != null)
            {
                _multiUserService.SessionCreated -= MultiUser_SessionCreated;
                _multiUserService.SessionClosed -= MultiUser_SessionClosed;
                _multiUserService.SessionJoined -= MultiUser_SessionJoined;
                _multiUserService.DisconnectedFromSession -= MultiUser_Disconnected;
            }
            if (_fileSharingMediator != null)
            {
                _fileSharingMediator.ModelImportFinishedAndNetworkIDsAssigned -= OnModelImportFinishedAndNetworkIDsAssigned;
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // The service is cast to the concrete MultiUserService. If the registered
            // implementation is another type, the cast throws InvalidCastException.
            _multiUserService = (MultiUserService)CalnoDex.GetService<CalriNia.VeldeLin.Core.Services.ICalriNiaMultiUserService>();
            _multiUserService.SessionCreated += MultiUser_SessionCreated;
            _multiUserService.SessionClosed += MultiUser_SessionClosed;
            _multiUserService.SessionJoined += MultiUser_SessionJoined;
            _multiUserService.DisconnectedFromSession += MultiUser_Disconnected;
            // The data object gets this component, so its apply methods can reach the view models
            // and mediator exposed as public properties here.
            _currentSynchronizedData = new StackSynchronizedData(this);
            _fileSharingMediator.ModelImportFinishedAndNetworkIDsAssigned += OnModelImportFinishedAndNetworkIDsAssigned;
        }

        #region Connection Handling
        private void MultiUser_Disconnected()
        {
            ClientResetOnDisconnected();
        }

        private void MultiUser_SessionClosed()
        {
            ClientResetOnDisconnected();
        }

        private void MultiUser_SessionJoined(SessionInfo obj)
        {
        }

        private void MultiUser_SessionCreated(SessionInfo obj)
        {
        }
        /// <summary>
        /// Returns true when the message was issued by this connection, meaning it is an echo of
        /// our own broadcast and should be ignored.
        /// </summary>
        private bool IsSameRPCSender(int originalIssuerID)
        {
            if (_showNetworkLogs) Debug.Log($"{gameObject.name}: Received current state from server", this);
            return originalIssuerID == MultiUserService.LocalConnectionId;
        }
        /// <summary>
        /// Sending needs both a service and an active session.
        /// </summary>
        private bool IsCanSendRPC()
        {
            bool result = false;
            if (MultiUserService != null)
            {
                result = MultiUserService.IsInSession;
            }
            return result;
        }
        /// <summary>
        /// Storing needs only the service. Values chosen outside a session are still kept and later
        /// go out with the late-joiner state.
        /// </summary>
        private bool IsCanStoreData()
        {
            return MultiUserService != null;
        }
        private void ClientResetOnDisconnected()
        {
            // The server keeps its state, so a later joiner can still be sent it. Only clients
            // clear their data and stacking UI.
            if (MultiUserService.Role == MultiUserRole.Server)
            {
                return;
            }
            _currentSynchronizedData?.ResetData();
            if (_stackingTool != null)
            {
                _stackingPanelViewModel.ResetUiStacking();
            }
        }
        #endregion

        #region Start State for late joiners
        private void OnModelImportFinishedAndNetworkIDsAssigned(SceneFileInfo sceneFileInfo)
        {
            // The state refresh runs only while in a session.
            if (!IsCanSendRPC())
            {
                return;
            }
            // Unity's Invoke looks up SendStateWithDelay by name on this component and calls it
            // 1.5 seconds later. Renaming the method silently breaks this call.
            Invoke("SendStateWithDelay", 1.5f);
        }

        private void SendStateWithDelay()
        {
            // Calls SendStateToClients remotely, and the role check inside it makes only
            // non-client roles respond.
            MultiUserService.RemoteMethod(this, nameof(SendStateToClients));
        }
        private void SendStateToClients()
        {
            if (_multiUserService.Role == MultiUserRole.Client)
            {
                return;
            }

            // A network ID of 0 means none has been recorded yet. For example, if the base model
            // was chosen while no session was active, RPC_SendSelectionModel stored nothing, so
            // the ID is read here from the tool's BaseElement.
            if (_currentSynchronizedData.FirstSelectedNetworkId == 0 && _stackingTool.BaseElement != null && _stackingTool.BaseElement.HasModel() == true)
            {
                GameObject sendSelectedModel = _stackingTool.BaseElement.Model.ModelNode.gameObject;
                GameObject sendParentSelectedModel = _stackingTool.BaseElement.Model.HierarchyTree.Roots[0].ModelNode.gameObject;
                // Both the root and the model must resolve to network IDs. Otherwise the first
                // slot stays at 0.
                if (_multiUserService.TryGetIdByReference(sendParentSelectedModel, out uint sendParentModelId) && _multiUserService.TryGetIdByReference(sendSelectedModel, out uint sendSelectedModelId))
                {
                    _currentSynchronizedData.FirstSelectedParentNetworkId = sendParentModelId;
                    _currentSynchronizedData.FirstSelectedNetworkId = sendSelectedModelId;
                }
            }
            if (_currentSynchronizedData.SecondSelectedNetworkId == 0 && _stackingTool.StackedElement != null && _stackingTool.StackedElement.HasModel() == true)
            {
                GameObject sendSelectedModel = _stackingTool.StackedElement.Model.ModelNode.gameObject;
                GameObject sendSelectedParentModel = _stackingTool.StackedElement.Model.HierarchyTree.Roots[0].ModelNode.gameObject;
                // Same fill-in for the stacked element, written into the second slot.
                if (_multiUserService.TryGetIdByReference(sendSelectedParentModel, out uint sendParentModelId) && _multiUserService.TryGetIdByReference(sendSelectedModel, out uint sendSelectedModelId))
                {
                    _currentSynchronizedData.SecondSelectedParentNetworkId = sendParentModelId;
                    _currentSynchronizedData.SecondSelectedNetworkId = sendSelectedModelId;
                }
            }
            // The selection mode is taken from the tool rather than from stored data, and the
            // hierarchy flag is derived from it.
            _currentSynchronizedData.SelectionModeIndex = (int)_stackingTool.SelectionDataModel.SelectionModeType;
            _currentSynchronizedData.IsSelectedFromHierarchy = _stackingTool.SelectionDataModel.SelectionModeType == StackSelectionType.Hierarchy;
            // Stamping the sender's ID lets the sender skip its own broadcast in
            // ReceivedDataOnStart.
            _currentSynchronizedData.LocalConnectionId = MultiUserService.LocalConnectionId;

            byte[] serializedStartResponse;
            serializedStartResponse = SerializationUtility.SerializeValue(_currentSynchronizedData, DataFormat.Binary);
            MultiUserService.RemoteMethod(this, nameof(ReceivedDataOnStart), new object[] { serializedStartResponse });
        }

        private void ReceivedDataOnStart(byte[] serializedData)
        {
            var receivedStackData = SerializationUtility.DeserializeValue<StackSynchronizedData>(serializedData, DataFormat.Binary);
            if (IsSameRPCSender(receivedStackData.LocalConnectionId))
            {
                return;
            }
            // Bounding-box visibility follows whether this peer's stacking panel is open, and is
            // set before the received state is applied.
            if (_stackToolsMediator.IsGuiMediatorActive)
            {
                _stackingTool.ShowBoundingBox();
            }
            else
            {
                _stackingTool.HideShowBoundingBox();
            }
            // Applies the whole received state through the data object.
            _currentSynchronizedData.InitData(receivedStackData);
        }
        #endregion


        /// <summary>
        /// This function sends the Selected Model
        /// </summary>
        public void RPC_SendSelectionModel(int sentSelectingModel, GameObject sentSelectedModel, GameObject sentParentSelectedModel, bool isSelectedFromHierarchy)
        {

            // Unlike the other senders, nothing is stored when not in a session.
            // SendStateToClients fills the first and second slots from the tool later.
            if (!IsCanSendRPC())
            {
                return;
            }
            // The hierarchy root must have a network ID before the model itself is looked up.
            // Otherwise an error is logged and nothing changes.
            if (!_multiUserService.TryGetIdByReference(sentParentSelectedModel, out uint sendParentModelId))
            {
                Debug.LogError("[StackToolSynchronisation] The reference object of the Hierarchy Tree with Network ID could not be found");
                return;
            }
            if (_multiUserService.TryGetIdByReference(sentSelectedModel, out uint sendSelectedModelId))
            {
                _currentSynchronizedData.SelectedObjectIndex = sentSelectingModel;
                _currentSynchronizedData.CurrentSelectedNetworkId = sendSelectedModelId;
                _currentSynchronizedData.CurrentSelectedParentNetworkId = sendParentModelId;
                // The slot index decides which pair is written. The value equal to
                // (int)StackedAttributeIndex.Base writes the First IDs, and any other index writes
                // the Second IDs.
                if (_currentSynchronizedData.SelectedObjectIndex == (int)StackedAttributeIndex.Base)
                {
                    _currentSynchronizedData.FirstSelectedNetworkId = _currentSynchronizedData.CurrentSelectedNetworkId;
                    _currentSynchronizedData.FirstSelectedParentNetworkId = _currentSynchronizedData.CurrentSelectedParentNetworkId;
                }
                else
                {
                    _currentSynchronizedData.SecondSelectedNetworkId = _currentSynchronizedData.CurrentSelectedNetworkId;
                    _currentSynchronizedData.SecondSelectedParentNetworkId = _currentSynchronizedData.CurrentSelectedParentNetworkId;
                };
                _currentSynchronizedData.LocalConnectionId = _multiUserService.LocalConnectionId;
                _currentSynchronizedData.IsSelectedFromHierarchy = isSelectedFromHierarchy;
                byte[] serializedData;
                serializedData = SerializationUtility.SerializeValue(_currentSynchronizedData, DataFormat.Binary);
                _multiUserService.RemoteMethod(this, nameof(RPC_ReceivedSendSelectionModel), new object[] { serializedData });
            }
            else
            {
                Debug.LogError("[StackToolSynchronisation] Selected model dose Not have any network ID please make sure it is shared");
            }
        }
        /// <summary>
        /// This function receives the Selected Model
        /// </summary>
        public void RPC_ReceivedSendSelectionModel(byte[] serializedData)
        {
            // Only the current-selection fields and the hierarchy flag are copied. The First and
            // Second slots on the receiver keep their earlier values before SelectionObject
            // applies the change.
            var receivedStackData = SerializationUtility.DeserializeValue<StackSynchronizedData>(serializedData, DataFormat.Binary);
            if (IsSameRPCSender(receivedStackData.LocalConnectionId))
            {
                return;
            }

            _currentSynchronizedData.SelectedObjectIndex = receivedStackData.SelectedObjectIndex;
            _currentSynchronizedData.CurrentSelectedNetworkId = receivedStackData.CurrentSelectedNetworkId;
            _currentSynchronizedData.CurrentSelectedParentNetworkId = receivedStackData.CurrentSelectedParentNetworkId;
            _currentSynchronizedData.IsSelectedFromHierarchy = receivedStackData.IsSelectedFromHierarchy;
            _currentSynchronizedData.SelectionObject();
        }


        /// <summary>
        /// This function sends the Selection Mode
        /// </summary>
        public void RPC_SendSelectionMode(int selectionModeIndex)
        {
            // The value is stored first so that it survives even if no session is active to send
            // it.
            if (IsCanStoreData())
            {
                _currentSynchronizedData.SelectionModeIndex = selectionModeIndex;
            }
            if (!IsCanSendRPC())
            {
                return;
            }
            _currentSynchronizedData.LocalConnectionId = _multiUserService.LocalConnectionId;
            byte[] serializedData;
            serializedData = SerializationUtility.SerializeValue(_currentSynchronizedData, DataFormat.Binary);
            _multiUserService.RemoteMethod(this, nameof(RPC_ReceivedSelectionMode), new object[] { serializedData });
        }
        /// <summary>
        /// This function receives the Selection Mode
        /// </summary>
        public void RPC_ReceivedSelectionMode(byte[] serializedData)
        {
            var receivedStackData = SerializationUtility.DeserializeValue<StackSynchronizedData>(serializedData, DataFormat.Binary);
            if (IsSameRPCSender(receivedStackData.LocalConnectionId))
            {
                return;
            }

            _currentSynchronizedData.SelectionModeIndex = receivedStackData.SelectionModeIndex;
            _currentSynchronizedData.SelectionMode();
        }

        /// <summary>
        /// This function sends the Speciffic InsideStackMode 
        /// </summary>
        public void RPC_SendStackMode(StackingModeType sentStackMode)
        {
            if (IsCanStoreData())
            {
                // The enum is stored as an int inside the serialized data, and StackMode applies
                // it on the receiver.
                _currentSynchronizedData.StackModeIndex = (int)sentStackMode;
            }
            if (!IsCanSendRPC())
            {
                return;
            }
            _currentSynchronizedData.LocalConnectionId = MultiUserService.LocalConnectionId;
            byte[] serializedData;
            serializedData = SerializationUtility.SerializeValue(_currentSynchronizedData, DataFormat.Binary);
            MultiUserService.RemoteMethod(this, nameof(RPC_ReceivedSendStackMode), new object[] { serializedData });
        }

        /// <summary>
        /// This function receives the Speciffic InsideStackMode 
        /// </summary>
        public void RPC_ReceivedSendStackMode(byte[] serializedData)
        {
            var receivedStackData = SerializationUtility.DeserializeValue<StackSynchronizedData>(serializedData, DataFormat.Binary);
            if (IsSameRPCSender(receivedStackData.LocalConnectionId))
            {
                return;
            }

            _currentSynchronizedData.StackModeIndex = receivedStackData.StackModeIndex;
            _currentSynchronizedData.StackMode();
        }
        /// <summary>
        /// This function sends the Speciffic Horizontal_alignment_Mode 
        /// </summary>
        public void RPC_HorizontalAlignmentMode(HorizontalAlignmentType horizontalAlignment)
        {
            if (IsCanStoreData())
            {
                // Same store-then-send pattern, for the horizontal alignment.
                _currentSynchronizedData.HorizontalAlignmentIndex = (int)horizontalAlignment;
            }
            if (!IsCanSendRPC())
            {
                return;
            }
            _currentSynchronizedData.LocalConnectionId = MultiUserService.LocalConnectionId;
            byte[] serializedData;
            serializedData = SerializationUtility.SerializeValue(_currentSynchronizedData, DataFormat.Binary);
            MultiUserService.RemoteMethod(this, nameof(RPC_ReceivedHorizontalAlignmentMode), new object[] { serializedData });
        }

        /// <summary>
        /// This function receives the Speciffic Horizontal_alignment_Mode 
        /// </summary>
        public void RPC_ReceivedHorizontalAlignmentMode(byte[] serializedData)
        {
            var receivedStackData = SerializationUtility.DeserializeValue<StackSynchronizedData>(serializedData, DataFormat.Binary);
            if (IsSameRPCSender(receivedStackData.LocalConnectionId))
            {
                return;
            }

            _currentSynchronizedData.HorizontalAlignmentIndex = receivedStackData.HorizontalAlignmentIndex;
            _currentSynchronizedData.HorizontalAlignmentMode();
        }

        /// <summary>
        /// This function sends the Speciffic Vertical_align_Mode 
        /// </summary>
        public void RPC_VerticalAlignMode(VerticalStackAlignmentType verticalAlignment)
        {
            if (IsCanStoreData())
            {
                // Same store-then-send pattern, for the vertical alignment.
                _currentSynchronizedData.VerticalAlignmentIndex = (int)verticalAlignment;
            }
            if (!IsCanSendRPC())
            {
                return;
            }
            _currentSynchronizedData.LocalConnectionId = MultiUserService.LocalConnectionId;
            byte[] serializedData;
            serializedData = SerializationUtility.SerializeValue(_currentSynchronizedData, DataFormat.Binary);
            MultiUserService.RemoteMethod(this, nameof(RPC_ReceivedVerticalAlignMode), new object[] { serializedData });
        }
        /// <summary>
        /// This function receives the Speciffic Vertical_align_Mode 
        /// </summary>
        public void RPC_ReceivedVerticalAlignMode(byte[] serializedData)
        {
            var receivedStackData = SerializationUtility.DeserializeValue<StackSynchronizedData>(serializedData, DataFormat.Binary);
            if (IsSameRPCSender(receivedStackData.LocalConnectionId))
            {
                return;
            }
            _currentSynchronizedData.VerticalAlignmentIndex = receivedStackData.VerticalAlignmentIndex;
            _currentSynchronizedData.VerticalAlignMode();
        }

        /// <summary>
        /// This function sends the Enable Stack
        /// </summary>
        public void RPC_EnableStack(bool isEnabled)
        {
            if (IsCanStoreData())
            {
                // Stored even outside a session, so the late-joiner state includes it.
                _currentSynchronizedData.IsStackBoundEnabled = isEnabled;
            }
            if (!IsCanSendRPC())
            {
                return;
            }
            _currentSynchronizedData.LocalConnectionId = MultiUserService.LocalConnectionId;
            byte[] serializedData;
            serializedData = SerializationUtility.SerializeValue(_currentSynchronizedData, DataFormat.Binary);
            MultiUserService.RemoteMethod(this, nameof(RPC_ReceivedEnableStack), new object[] { serializedData });
        }
        public void RPC_ReceivedEnableStack(byte[] serializedData)
        {
            var receivedStackData = SerializationUtility.DeserializeValue<StackSynchronizedData>(serializedData, DataFormat.Binary);

            if (IsSameRPCSender(receivedStackData.LocalConnectionId))
            {
                return;
            }

            // Copies the flag, then EnableStack applies it to this peer.
            _currentSynchronizedData.IsStackBoundEnabled = receivedStackData.IsStackBoundEnabled;
            _currentSynchronizedData.EnableStack();
        }
        public void RPC_ResetStack()
        {
            // Local data is reset only while in a session. The message carries just the issuer's
            // connection ID rather than serialized state.
            if (!IsCanSendRPC())
            {
                return;
            }
            _currentSynchronizedData.ResetData();
            MultiUserService.RemoteMethod(this, nameof(ResetStack), new object[] { MultiUserService.LocalConnectionId });
        }
        private void ResetStack(int originalIssuerID)
        {
            if (IsSameRPCSender(originalIssuerID))
            {
                return;
            } 
            // Receivers clear their data and call ResetStacking. The issuing peer skips this
            // through the ID check.
            _currentSynchronizedData.ResetData();
            _stackingPanelViewModel.ResetStacking();
        }

        public void RPC_ResetUi()
        {
            if (!IsCanSendRPC())
            {
                return;
            }
            _currentSynchronizedData.ResetData();
            // Same as RPC_ResetStack, but receivers call ResetUiStacking instead of ResetStacking.
            MultiUserService.RemoteMethod(this, nameof(ResetUi), new object[] { MultiUserService.LocalConnectionId });
        }
        private void ResetUi(int originalIssuerID)
        {
            if (IsSameRPCSender(originalIssuerID))
            {
                return;
            }
            // Clears the shared data before resetting the stacking UI on this peer.
            _currentSynchronizedData.ResetData();
            _stackingPanelViewModel.ResetUiStacking();
        }
    }
}
