/*
 * Exchanges hierarchy property state between peers through two reliable commands. A peer that does
 * not own a tree asks for its full property state: a client sends the request to the host, and
 * anyone else sends it to the owner. The receiver passes the tree ID and the sender's connection
 * ID to the service. Property changes go out as one bundle, either to a single requester or to all
 * other users. On receipt the bundle is turned back into an element-ID-to-bytes dictionary and
 * passed to the service. When this peer is the host and the bundle asks for it, the host also
 * forwards the bundle to the remaining clients.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser.SubServices;

namespace CalriNia.Services.MultiUser
{
    public class HierarchySyncSubService : BaseSubService
    {
        public HierarchySyncSubService(MultiUserService service) : base(service) { }

        /// <summary>
        /// Every command here is sent as a ReliableOutCommand.
        /// </summary>
        public override bool UsesUnreliableChannel { get; } = false;

        /// <summary>
        /// Maps each incoming command value to its handler; the same enum values are used as
        /// CommandIndex when sending.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            var hierarchyElementPropertyFullSyncReceived = new BaseInCommand(Service)
            {
                CommandValue = (int)HierarchyTreeSyncCommands.AllHierarchyTreePropertyStatesRequested,
                CommandAction = MultiUserCommand_AllHierarchyTreePropertyStatesRequested
            };
            AddCommand(hierarchyElementPropertyFullSyncReceived);

            var hierarchyElementPropertyChangesReceived = new BaseInCommand(Service)
            {
                CommandValue = (int)HierarchyTreeSyncCommands.HierarchyTreePropertyChangesReceived,
                CommandAction = MultiUserCommand_HierarchyTreePropertyChangesReceived
            };
            AddCommand(hierarchyElementPropertyChangesReceived);
        }

        public void RequestHierarchyPropertyStates(uint treeNetworkId, int treeOwner)
        {

            // No request is sent for a tree the local user already owns.
            if (Service.LocalConnectionId == treeOwner)
            {
                return;
            }

            var syncData = new HierarchyElementPropertyFullSyncRequest(treeNetworkId);

            // A client always addresses the host, whatever owner was passed in.
            if (Service.ConnectionState == ConnectionState.ConnectedAsClient)
            {
                treeOwner = Service.HostId;
            }

            var commandType = HierarchyTreeSyncCommands.AllHierarchyTreePropertyStatesRequested;
            var outCommand = new ReliableOutCommand(this)
            {
                CommandIndex = System.Convert.ToInt32(commandType),
                CommandArgs = syncData,
                ReceiverIds = new[] { treeOwner }
            };


            CalnoDex.DebugLog("Sending property state request...", this);

            outCommand.Send();
        }

        /// <summary>
        /// A negative requesterId (the default -1) broadcasts to all other users; a non-negative
        /// one targets only that connection. relayToOtherClients travels inside the bundle for the
        /// host to act on.
        /// </summary>
        public void SendHierarchyElementPropertyChanges(uint treeNetworkId, int propertyTypeIndex, Dictionary<uint, byte[]> serializedChangedPropertyValues, int requesterId = -1, bool relayToOtherClients = false)
        {
            var serializedPropertyValues = new List<SynchronizableHierarchyPropertyValue>();

            // One entry per dictionary key, in the dictionary's enumeration order.
            foreach (var childTreeNetworkId in serializedChangedPropertyValues.Keys)
            {
                var syncPropertyValue = new SynchronizableHierarchyPropertyValue(childTreeNetworkId, serializedChangedPropertyValues[childTreeNetworkId]);
                serializedPropertyValues.Add(syncPropertyValue);
            }

            int[] receivers;

            if (requesterId < 0)
            {
                receivers = Service.GetAllOtherUserIds();
            }
            else
            {
                receivers = new[] { requesterId };
            }

            var bundle = new SynchronizableHierarchyPropertyValueBundle(treeNetworkId, propertyTypeIndex, serializedPropertyValues, relayToOtherClients);
            var commandType = HierarchyTreeSyncCommands.HierarchyTreePropertyChangesReceived;
            var outCommand = new ReliableOutCommand(this)
            {
                CommandIndex = System.Convert.ToInt32(commandType),
                CommandArgs = bundle,
                ReceiverIds = receivers
            };

            outCommand.Send();
        }

        private void MultiUserCommand_AllHierarchyTreePropertyStatesRequested(BinarySerializationProvider serializationProvider, BaseInCommand command)
        {
            CalnoDex.DebugLog("Received Hierarchy tree property states request", this);

            // Reading advances command.Bytes past the request.
            var propertyFullSyncRequest = serializationProvider.ReadSynchronizable<HierarchyElementPropertyFullSyncRequest>(ref command.Bytes);


            CalnoDex.DebugLog("Raising event property states requested...", this);
            // The sender's connection ID goes along with the tree ID, so the service knows who
            // asked.
            OnPropertyStatesRequested(propertyFullSyncRequest.TreeNetworkID, command.SenderId);
        }

        private void MultiUserCommand_HierarchyTreePropertyChangesReceived(BinarySerializationProvider serializationProvider, BaseInCommand command)
        {
            var bundle = serializationProvider.ReadSynchronizable<SynchronizableHierarchyPropertyValueBundle>(ref command.Bytes);

            var treeNetworkId = bundle.TreeNetworkID;
            var propertyTypeIndex = bundle.HierarchyElementPropertyTypeIndex;
            var receivedSynchronizedPropertyValues = bundle.SerializedPropertyValues;
            var relayToAllClients = bundle.RelayToAllClients;


            // If the bundle holds duplicate element IDs, the later value overwrites the earlier
            // one.
            var changedPropertyValues = new Dictionary<uint, byte[]>();
            foreach (var serializedPropertyValue in receivedSynchronizedPropertyValues)
            {
                var hierarchyElementNetworkId = serializedPropertyValue.TreeElementNetworkID;
                changedPropertyValues[hierarchyElementNetworkId] = serializedPropertyValue.SerializedPropertyValue;
            }

            OnHierarchyElementPropertyChangesReceived(treeNetworkId, propertyTypeIndex, changedPropertyValues);

            // Uses the non-short-circuit & operator, which on two bools gives the same result as
            // &&. Forwarding happens only on the host and only when the sender set the flag.
            if (Service.ConnectionState == ConnectionState.ConnectedAsHost & relayToAllClients)
            {
                // The original sender is removed so it does not receive its own changes back.
                var ids = Service.GetAllOtherUserIds().Where(id => id != command.SenderId).ToArray();

                var commandType = HierarchyTreeSyncCommands.HierarchyTreePropertyChangesReceived;
                // The same bundle is forwarded with its relay flag still set; only a host relays,
                // so receiving clients do not forward it again.
                var outCommand = new ReliableOutCommand(this)
                {
                    CommandIndex = System.Convert.ToInt32(commandType),
                    CommandArgs = bundle,
                    ReceiverIds = ids
                };

                outCommand.Send();
            }
        }

        private void OnHierarchyElementPropertyChangesReceived(uint treeNetworkId, int propertyTypeIndex, Dictionary<uint, byte[]> changedPropertyValues)
        {
            Service.OnReceivedHierarchyElementChanges(treeNetworkId, propertyTypeIndex, changedPropertyValues);
        }

        private void OnPropertyStatesRequested(uint treeNetworkId, int senderId)
        {
            Service.OnPropertyStatesRequested(treeNetworkId, senderId);
        }
    }
}
