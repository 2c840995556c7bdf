/*
 * Keeps the compare tool's settings in step across a multi-user session. Each local change goes
 * through an RPC_ send method that writes the value into one shared CompareSynchronizedData
 * instance, stamps it with the local connection id, serializes the whole instance in Odin's binary
 * format and calls the matching receive method remotely. The receiver deserializes with a binder
 * that admits only that one type, ignores messages stamped with its own id, copies the one changed
 * field and asks the data object to apply it. After a model import, the host sends a full snapshot
 * that includes both selected objects, and closing or leaving a session clears the stored data.
 * Initialize has to run before any send, because it looks up the service and creates the data
 * object.
 */
using System;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.MultiUser.FileSharing;
using CalriNia.ARES.Systems.MultiUser.HierarchySync;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.Services.MultiUser;
using Sirenix.Serialization;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.CompareTool
{
    /// <summary>
    ///     Class that manages multiuser operations for compare tool
    /// </summary>
    public class ComparingToolSynchronisation : BasePanelMediator
    {
        /// <summary>
        /// When set, IsSameRPCSender logs a line for every incoming message it checks, whatever
        /// kind of message that is.
        /// </summary>
        [SerializeField]
        private bool _showNetworkLogs;

        /// <summary>
        /// Used only for its import-finished event, which starts the delayed state broadcast.
        /// </summary>
        [SerializeField]
        private FileSharingMediator _fileSharingMediator;

        [SerializeField]
        private HierarchySynchronizationMediator _hierarchySynchronizationMediator;

        /// <summary>
        /// Injected by Zenject. The public properties below expose these fields together with the
        /// serialized mediators and the service, and Initialize hands this component to the
        /// CompareSynchronizedData it creates.
        /// </summary>
        [Inject]
        private ComparingSelectionViewModel _selectionViewModel;

        [Inject]
        private ComparingToolMediator _comparingToolMediator;

        [Inject]
        private ComparingViewModel _comparingViewModel;
        /// <summary>
        /// The single copy of the synchronized state. Every send serializes all of it, not just the
        /// changed field, and every receive writes into it. It stays null until Initialize runs.
        /// </summary>
        private CompareSynchronizedData _currentSynchronizedData;

        /// <summary>
        /// Looked up in Initialize rather than injected, so it is null before then; the null checks
        /// in OnDestroy, IsCanSendRPC and IsCanStoreData cover that case.
        /// </summary>
        private MultiUserService _multiUserService;

        public HierarchySynchronizationMediator HierarchySynchronizationMediator =>
            _hierarchySynchronizationMediator;

        public ComparingSelectionViewModel SelectionViewModel => _selectionViewModel;

        public ComparingToolMediator ComparingToolMediator => _comparingToolMediator;

        public ComparingViewModel ComparingViewModel => _comparingViewModel;

        public MultiUserService MultiUserService => _multiUserService;
        /// <summary>
        /// Read again from the mediator on every access, so it follows whichever tool the mediator
        /// holds at that moment.
        /// </summary>
        private ComparingTool _comparingTool => _comparingToolMediator.ComparingTool;
        private ComparingSelectionModel _selectionModel => _comparingTool.SelectionDataModel;

        /// <summary>
        ///     Received state is read with it, so the bytes of a peer bind no type but the compare data this tool sends.
        /// </summary>
        private static DeserializationContext ReceiveContext => new() { Binder = new CompareDataBinder() };

        public override void Initialize()
        {
            base.Initialize();
            // The hard cast requires the registered ICalriNiaMultiUserService to be a
            // MultiUserService; otherwise it throws and nothing below it runs.
            _multiUserService = (MultiUserService)CalnoDex.GetService<ICalriNiaMultiUserService>();
            // SessionClosed and DisconnectedFromSession both lead to ClientResetOnDisconnected.
            _multiUserService.SessionCreated += OnServerStarted;
            _multiUserService.SessionClosed += OnServerShutdown;
            _multiUserService.SessionJoined += OnConnectedToHost;
            _multiUserService.DisconnectedFromSession += OnDisconnectedFromHost;
            _fileSharingMediator.ModelImportFinishedAndNetworkIDsAssigned +=
                OnModelImportFinishedAndNetworkIDsAssigned;
            // Created after the subscriptions; ClientResetOnDisconnected reaches it through a
            // null-conditional call, so a reset that runs before this line leaves the data
            // untouched.
            _currentSynchronizedData = new CompareSynchronizedData(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Initialize may never have run, which leaves the service null, so unsubscribing is
            // skipped in that case. The file-sharing mediator is checked separately because it is
            // a serialized reference that can be unassigned or already destroyed.
            if (MultiUserService != null)
            {
                _multiUserService.SessionCreated -= OnServerStarted;
                _multiUserService.SessionClosed -= OnServerShutdown;
                _multiUserService.SessionJoined -= OnConnectedToHost;
                _multiUserService.DisconnectedFromSession -= OnDisconnectedFromHost;
            }

            if (_fileSharingMediator != null)
            {
                _fileSharingMediator.ModelImportFinishedAndNetworkIDsAssigned -=
                    OnModelImportFinishedAndNetworkIDsAssigned;
            }
        }

        private void OnDisconnectedFromHost()
        {
            ClientResetOnDisconnected();
        }

        private void OnServerShutdown()
        {
            ClientResetOnDisconnected();
        }

        private void OnConnectedToHost(SessionInfo obj)
        {
            _ = _multiUserService.Role;
        }

        private void OnServerStarted(SessionInfo obj)
        { }

        /// <summary>
        /// True when a message carries this peer's own connection id, so a peer that receives its
        /// own broadcast does not apply it a second time. On the sending side, both SenderNetworkId
        /// and the issuer id come from LocalConnectionId.
        /// </summary>
        private bool IsSameRPCSender(int originalIssuerId)
        {
            if (_showNetworkLogs)
            {
                Debug.Log($"{name}: Received current state from server", this);
            }

            return originalIssuerId == _multiUserService.LocalConnectionId;
        }

        /// <summary>
        /// Sending needs both a service and an open session; outside a session, every RPC_ method
        /// returns before it sends anything.
        /// </summary>
        private bool IsCanSendRPC()
        {
            var canSend = false;
            if (_multiUserService != null)
            {
                canSend = _multiUserService.IsInSession;
            }

            return canSend;
        }

        /// <summary>
        /// Storing needs only the service. Settings changed outside a session are therefore still
        /// written into the shared data and travel with the next full snapshot the host sends.
        /// </summary>
        private bool IsCanStoreData()
        {
            return MultiUserService != null;
        }

        private void ClientResetOnDisconnected()
        {
            // The stored state is cleared for every role; only the view-model reset below depends
            // on the role.
            _currentSynchronizedData?.ResetData();

            if (_multiUserService.Role == MultiUserRole.Client)
            {
                // Prevent reset when joining as a spectator
                return;
            }

            // The tool comes from the mediator and may be absent, in which case the options stay
            // as they are.
            if (_comparingTool != null)
            {
                _comparingViewModel.ResetOptions();
            }
        }

        private void OnModelImportFinishedAndNetworkIDsAssigned(SceneFileInfo sceneFileInfo)
        {
            if (!IsCanSendRPC())
            {
                return;
            }

            // Waits two seconds through Unity's Invoke before broadcasting. A second import inside
            // that window schedules a second, independent call, and nothing is scheduled when not
            // in a session.
            Invoke(nameof(SendStateWithDelay), 2f);
        }

        private void SendStateWithDelay()
        {
            // SendStateToClients is called remotely, and only the host continues past its role
            // check, so an import on any peer can lead the host to publish its state.
            _multiUserService.RemoteMethod(this, nameof(SendStateToClients));
        }

        private void SendStateToClients()
        {
            if (_multiUserService.Role != MultiUserRole.Host)
            {
                // Only the host holds the authoritative state, so only the host sends it
                return;
            }

            byte[] serializedData;

            // A zero id counts as no first object yet. A selection already recorded by
            // RPC_SendSelectionModel is kept, and only an empty slot is filled from the tool's
            // base element.
            if (_currentSynchronizedData.FirstSelectedNetworkId == 0
                && _comparingTool.BaseElement != null && _comparingTool.BaseElement.HasModel())
            {
                var sentSelectedObj =
                    _comparingTool.BaseElement.Model.ModelNode.gameObject;

                // Roots[0] needs the model's hierarchy tree to have at least one root; that root's
                // node serves as the parent reference, looked up alongside the model's own node.
                var sentSelectedParentObj =
                    _comparingTool.BaseElement.Model.HierarchyTree.Roots[0].ModelNode
                        .gameObject;
                uint hierarchySenderId = 0;
                uint prefabSenderId = 0;


                // Both ids must resolve before the slot is written. && stops after a failed parent
                // lookup, and a failed lookup leaves the slot at zero, so the next snapshot tries
                // again.
                if (_multiUserService.TryGetIdByReference(sentSelectedParentObj,
                    out hierarchySenderId)
                    && _multiUserService.TryGetIdByReference(sentSelectedObj,
                        out prefabSenderId))
                {
                    _currentSynchronizedData.FirstSelectedParentNetworkId = hierarchySenderId;
                    _currentSynchronizedData.FirstSelectedNetworkId = prefabSenderId;
                }
            }

            // The second slot follows the same fill-if-empty rule, taking its objects from the
            // stacked element.
            if (_currentSynchronizedData.SecondSelectedNetworkId == 0 && _comparingTool.StackedElement != null &&
                _comparingTool.StackedElement.HasModel())
            {
                var sentSelectedObj =
                    _comparingTool.StackedElement.Model.ModelNode.gameObject;
                var sentSelectedParentObj =
                    _comparingTool.StackedElement.Model.HierarchyTree.Roots[0].ModelNode
                        .gameObject;

                uint hierarchySenderId = 0;
                uint prefabSenderId = 0;

                if (_multiUserService.TryGetIdByReference(sentSelectedParentObj,
                    out hierarchySenderId)
                    && _multiUserService.TryGetIdByReference(sentSelectedObj,
                        out prefabSenderId))
                {
                    _currentSynchronizedData.SecondSelectedParentNetworkId =
                        hierarchySenderId;
                    _currentSynchronizedData.SecondSelectedNetworkId = prefabSenderId;
                }
            }

            // Example: when SelectionModeType is Hierarchy, the index is that enum's int value and
            // IsSelectedFromHierarchy is true; any other mode sets the flag to false.
            _currentSynchronizedData.SelectionModeIndex = (int)_comparingTool.SelectionDataModel.SelectionModeType;
            _currentSynchronizedData.IsSelectedFromHierarchy =
                _comparingTool.SelectionDataModel.SelectionModeType
                == ComparingSelectionType.Hierarchy;
            _currentSynchronizedData.IsInvertPriorityEnabled = _comparingTool.DataModel.IsRevert;
            _currentSynchronizedData.IsAtoBMode = _comparingTool.DataModel.IsAtoBMode;
            // Stamped so that the host ignores its own snapshot in ReceivedDataOnStart.
            _currentSynchronizedData.SenderNetworkId = _multiUserService.LocalConnectionId;

            serializedData =
                SerializationUtility.SerializeValue(_currentSynchronizedData,
                    DataFormat.Binary);

            // The snapshot is serialized with the default context; only the receivers restrict
            // which types may be read.
            _multiUserService.RemoteMethod(this, nameof(ReceivedDataOnStart), serializedData);
        }

        private void ReceivedDataOnStart(byte[] serializedData)
        {
            // ReceiveContext builds a fresh context with the restricted binder on every access, so
            // each read gets its own.
            var receivedData =
                SerializationUtility
                    .DeserializeValue<CompareSynchronizedData>(serializedData,
                        DataFormat.Binary, ReceiveContext);
            if (IsSameRPCSender(receivedData.SenderNetworkId))
            {
                return;
            }

            if (_comparingToolMediator.IsGuiMediatorActive)
            {
                _comparingTool.ShowClippingBound();
            }
            else
            {
                _comparingTool.ShowClippingBound();
            }

            // Unlike the other receivers, which copy one field, InitData receives the whole
            // snapshot.
            _currentSynchronizedData.InitData(receivedData);
        }

        /// <summary>
        /// Sends only the issuer id, with no state payload; every receiver other than the issuer
        /// resets its stacking tool.
        /// </summary>
        public void RPC_SendImportFromStackingTool()
        {
            if (!IsCanSendRPC())
            {
                return;
            }

            _multiUserService.RemoteMethod(this, nameof(ImportFromStackingTool),
                _multiUserService.LocalConnectionId);
        }

        private void ImportFromStackingTool(int originalIssuerID)
        {
            if (IsSameRPCSender(originalIssuerID))
            {
                return;
            }

            _selectionViewModel.ResetStackingTool(false);
        }


        /// <summary>
        /// Records which object fills slot one or two and broadcasts it. For example,
        /// sentSelectingModel 1 writes the first slot, while 2, 0 or any other value writes the
        /// second. Unlike the other senders, this one stores nothing outside a session, and a
        /// failed parent lookup stops it before any field changes.
        /// </summary>
        public void RPC_SendSelectionModel(int sentSelectingModel, GameObject sentSelectedModel, GameObject sentParentSelectedModel, bool isSelectedFromHierarchy)
        {
            if (!IsCanSendRPC())
            {
                return;
            }

            uint hierarchySenderId = 0;
            uint prefabSenderId = 0;

            if (!_multiUserService.TryGetIdByReference(sentParentSelectedModel,
                out hierarchySenderId))
            {
                Debug.LogError(
                    "[ComparingToolSynchronisation] The reference object of the Hierarchy Tree with Network ID could not be found");
                return;
            }

            // The parent id is already known at this point, so the selected model's own id decides
            // whether anything is written or sent.
            if (_multiUserService.TryGetIdByReference(sentSelectedModel,
                out prefabSenderId))
            {
                // The current fields carry the change to receivers, and the first or second slot
                // keeps it for later full snapshots.
                _currentSynchronizedData.SelectedObjectIndex = sentSelectingModel;
                _currentSynchronizedData.CurrentSelectedNetworkId = prefabSenderId;
                _currentSynchronizedData.CurrentSelectedParentNetworkId = hierarchySenderId;
                if (_currentSynchronizedData.SelectedObjectIndex == 1)
                {
                    _currentSynchronizedData.FirstSelectedNetworkId =
                        _currentSynchronizedData.CurrentSelectedNetworkId;
                    _currentSynchronizedData.FirstSelectedParentNetworkId =
                        _currentSynchronizedData.CurrentSelectedParentNetworkId;
                }
                else
                {
                    _currentSynchronizedData.SecondSelectedNetworkId = _currentSynchronizedData.CurrentSelectedNetworkId;
                    _currentSynchronizedData.SecondSelectedParentNetworkId =
                        _currentSynchronizedData.CurrentSelectedParentNetworkId;
                }

                _currentSynchronizedData.SenderNetworkId = _multiUserService.LocalConnectionId;
                _currentSynchronizedData.IsSelectedFromHierarchy = isSelectedFromHierarchy;
                var serializedData =
                    SerializationUtility.SerializeValue(_currentSynchronizedData,
                        DataFormat.Binary);

                _multiUserService.RemoteMethod(this, nameof(RPC_ReceivedSendSelectionModel), serializedData);
            }
            else
            {
                Debug.LogError(
                    "[ComparingToolSynchronisation] Selected model dose Not have any network ID please make sure it is shared");
            }
        }

        public void RPC_ReceivedSendSelectionModel(byte[] serializedData)
        {
            var receivedData =
                SerializationUtility.DeserializeValue<CompareSynchronizedData>(
                    serializedData, DataFormat.Binary, ReceiveContext);
            if (IsSameRPCSender(receivedData.SenderNetworkId))
            {
                return;
            }

            // Only the current selection fields and the hierarchy flag are copied; the first and
            // second slots here keep their earlier values until a snapshot arrives.
            _currentSynchronizedData.SelectedObjectIndex = receivedData.SelectedObjectIndex;
            _currentSynchronizedData.CurrentSelectedNetworkId = receivedData.CurrentSelectedNetworkId;
            _currentSynchronizedData.CurrentSelectedParentNetworkId =
                receivedData.CurrentSelectedParentNetworkId;
            _currentSynchronizedData.IsSelectedFromHierarchy = receivedData.IsSelectedFromHierarchy;
            // Called after the copies so that the data object acts on the new values.
            _currentSynchronizedData.SelectionObject();
        }

        /// <summary>
        /// Every setting sender below follows the same shape: store the value locally when a
        /// service exists, then, only while in a session, stamp, serialize the whole state and call
        /// the matching receiver.
        /// </summary>
        public void RPC_SendSelectionMode(int selectionModeIndex)
        {
            if (IsCanStoreData())
            {
                _currentSynchronizedData.SelectionModeIndex = selectionModeIndex;
            }

            if (!IsCanSendRPC())
            {
                return;
            }

            _currentSynchronizedData.SenderNetworkId = _multiUserService.LocalConnectionId;
            var serializedData =
                SerializationUtility.SerializeValue(_currentSynchronizedData,
                    DataFormat.Binary);
            _multiUserService.RemoteMethod(this, nameof(RPC_ReceivedSelectionMode), serializedData);
        }

        public void RPC_ReceivedSelectionMode(byte[] serializedData)
        {
            var receivedData =
                SerializationUtility.DeserializeValue<CompareSynchronizedData>(
                    serializedData, DataFormat.Binary, ReceiveContext);
            if (IsSameRPCSender(receivedData.SenderNetworkId))
            {
                return;
            }

            // Each setting receiver copies only its own field from the snapshot and then calls the
            // data object's apply method; the other fields in the incoming bytes are ignored.
            _currentSynchronizedData.SelectionModeIndex = receivedData.SelectionModeIndex;
            _currentSynchronizedData.SelectionMode();
        }

        public void RPC_EnableCompareBox(bool isEnabled)
        {
            if (IsCanStoreData())
            {
                _currentSynchronizedData.IsCompareBoundEnabled = isEnabled;
            }

            if (!IsCanSendRPC())
            {
                return;
            }

            _currentSynchronizedData.SenderNetworkId = _multiUserService.LocalConnectionId;
            var serializedData =
                SerializationUtility.SerializeValue(_currentSynchronizedData,
                    DataFormat.Binary);
            _multiUserService.RemoteMethod(this, nameof(RPC_ReceivedEnableCompareBox), serializedData);
        }

        public void RPC_ReceivedEnableCompareBox(byte[] serializedData)
        {
            var receivedData =
                SerializationUtility.DeserializeValue<CompareSynchronizedData>(
                    serializedData, DataFormat.Binary, ReceiveContext);
            if (IsSameRPCSender(receivedData.SenderNetworkId))
            {
                return;
            }

            _currentSynchronizedData.IsCompareBoundEnabled = receivedData.IsCompareBoundEnabled;
            _currentSynchronizedData.EnableCompareBox();
        }

        /// <summary>
        /// Stored as IsInvertPriorityEnabled, the same field that SendStateToClients fills from
        /// DataModel.IsRevert.
        /// </summary>
        public void RPC_ApplyRevert(bool isEnabled)
        {
            if (IsCanStoreData())
            {
                _currentSynchronizedData.IsInvertPriorityEnabled = isEnabled;
            }

            if (!IsCanSendRPC())
            {
                return;
            }

            _currentSynchronizedData.SenderNetworkId = _multiUserService.LocalConnectionId;
            var serializedData =
                SerializationUtility.SerializeValue(_currentSynchronizedData,
                    DataFormat.Binary);
            _multiUserService.RemoteMethod(this, nameof(RPC_ReceivedApplyRevert), serializedData);
        }

        public void RPC_ReceivedApplyRevert(byte[] serializedData)
        {
            var receivedData =
                SerializationUtility.DeserializeValue<CompareSynchronizedData>(
                    serializedData, DataFormat.Binary, ReceiveContext);
            if (IsSameRPCSender(receivedData.SenderNetworkId))
            {
                return;
            }

            _currentSynchronizedData.IsInvertPriorityEnabled = receivedData.IsInvertPriorityEnabled;
            _currentSynchronizedData.EnableRevert();
        }

        public void RPC_ApplyAToB(bool isEnabled)
        {
            if (IsCanStoreData())
            {
                _currentSynchronizedData.IsAtoBMode = isEnabled;
            }

            if (!IsCanSendRPC())
            {
                return;
            }

            _currentSynchronizedData.SenderNetworkId = _multiUserService.LocalConnectionId;
            var serializedData =
                SerializationUtility.SerializeValue(_currentSynchronizedData,
                    DataFormat.Binary);
            _multiUserService.RemoteMethod(this, nameof(RPC_ReceivedApplyAToB), serializedData);
        }

        public void RPC_ReceivedApplyAToB(byte[] serializedData)
        {
            var receivedData =
                SerializationUtility.DeserializeValue<CompareSynchronizedData>(
                    serializedData, DataFormat.Binary, ReceiveContext);
            if (IsSameRPCSender(receivedData.SenderNetworkId))
            {
                return;
            }

            _currentSynchronizedData.IsAtoBMode = receivedData.IsAtoBMode;
            _currentSynchronizedData.EnableAtoB(false);
        }

        /// <summary>
        /// The compare axis travels as CompareModeIndex.
        /// </summary>
        public void RPC_SentCompareAxis(int compareModeIndex)
        {
            if (IsCanStoreData())
            {
                _currentSynchronizedData.CompareModeIndex = compareModeIndex;
            }

            if (!IsCanSendRPC())
            {
                return;
            }

            _currentSynchronizedData.SenderNetworkId = _multiUserService.LocalConnectionId;
            var serializedData =
                SerializationUtility.SerializeValue(_currentSynchronizedData,
                    DataFormat.Binary);
            _multiUserService.RemoteMethod(this, nameof(RPC_ReceivedCompareAxis), serializedData);
        }

        public void RPC_ReceivedCompareAxis(byte[] serializedData)
        {
            var receivedData =
                SerializationUtility.DeserializeValue<CompareSynchronizedData>(
                    serializedData, DataFormat.Binary, ReceiveContext);
            if (IsSameRPCSender(receivedData.SenderNetworkId))
            {
                return;
            }

            _currentSynchronizedData.CompareModeIndex = receivedData.CompareModeIndex;
            _currentSynchronizedData.ComparingAxis();
        }

        public void RPC_SentResetOptions()
        {
            if (!IsCanSendRPC())
            {
                return;
            }

            // Unlike the other senders, this one clears the local data only while in a session and
            // sends only the issuer id; each receiver then clears its own copy and resets its view
            // model.
            _currentSynchronizedData.ResetData();
            _multiUserService.RemoteMethod(this, nameof(ResetOptions), _multiUserService.LocalConnectionId);
        }

        /// <summary>
        /// Public and run remotely; the issuer skips it because it already cleared its data before
        /// sending.
        /// </summary>
        public void ResetOptions(int originalIssuerID)
        {
            if (IsSameRPCSender(originalIssuerID))
            {
                return;
            }

            _currentSynchronizedData.ResetData();
            _comparingViewModel.ResetOptions();
        }

        public void RPC_SyncTransform(float position)
        {
            // Stored without the IsCanStoreData check, so the position is kept whatever the
            // service state.
            _currentSynchronizedData.CompareBoundPosition = position;

            if (!IsCanSendRPC())
            {
                return;
            }

            _currentSynchronizedData.SenderNetworkId = _multiUserService.LocalConnectionId;
            var serializedData =
                SerializationUtility.SerializeValue(_currentSynchronizedData,
                    DataFormat.Binary);
            // Sent on every call, so a caller that updates the position each frame sends one full
            // serialized snapshot per frame.
            _multiUserService.RemoteMethod(this, nameof(RPC_ReceivedSyncTransform), serializedData);
        }

        public void RPC_ReceivedSyncTransform(byte[] serializedData)
        {
            var receivedData =
                SerializationUtility.DeserializeValue<CompareSynchronizedData>(
                    serializedData, DataFormat.Binary, ReceiveContext);
            if (IsSameRPCSender(receivedData.SenderNetworkId))
            {
                return;
            }

            _currentSynchronizedData.CompareBoundPosition = receivedData.CompareBoundPosition;
            _currentSynchronizedData.SynchronisationTransform();
        }

        /// <summary>
        ///     Binds the name of the compare data to its type and every other name to none.
        /// </summary>
        private sealed class CompareDataBinder : TwoWaySerializationBinder
        {
            /// <summary>
            /// Computed once from the default binder, so it matches the name that the senders write
            /// when they serialize without a custom context.
            /// </summary>
            private static readonly string CompareDataName = Default.BindToName(typeof(CompareSynchronizedData));

            /// <summary>
            /// Names are written just as the default binder writes them, so this binder changes
            /// only reading.
            /// </summary>
            public override string BindToName(Type type, DebugContext debugContext = null) =>
                Default.BindToName(type, debugContext);

            /// <summary>
            /// Any other name binds to null, even one naming a type the default binder would
            /// accept.
            /// </summary>
            public override Type BindToType(string typeName, DebugContext debugContext = null) =>
                ContainsType(typeName) ? typeof(CompareSynchronizedData) : null;

            /// <summary>
            /// Uses exact, case-sensitive string equality.
            /// </summary>
            public override bool ContainsType(string typeName) => typeName == CompareDataName;
        }
    }
}
