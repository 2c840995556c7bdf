/*
 * Lets a peer call a method on a script attached to a networked GameObject on every other peer.
 * RemoteMethod resolves the object's network id and sends a reliable RemoteCallParams command to
 * all other users, carrying the component, the method name and the arguments. Incoming calls reach
 * one of two handlers: one calls a method that takes a single ArraySegment<byte> of raw data, the
 * other a method matched by the parameter types that were sent. Each handler resolves the object
 * and the script type where the command is read, then does the component lookup, method lookup and
 * call on the main thread. When the receiver is the host, it also relays the same command to every
 * other user except the sender.
 */
using UnityEngine;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser.SubServices;
using System;
using System.Linq;
using System.Reflection;

namespace CalriNia.Services.MultiUser
{
    public class RemoteFunctionSubService : BaseSubService
    {
        /// <summary>
        /// Remote calls go only over the reliable channel.
        /// </summary>
        public override bool UsesUnreliableChannel => false;

        public RemoteFunctionSubService(MultiUserService service) : base(service)
        {

        }

        /// <summary>
        /// Maps each incoming command byte from RemoteMethodCommands to its handler.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            var syncCommand = new BaseInCommand(Service)
            {
                CommandValue = Convert.ToByte(RemoteMethodCommands.RemoteCallSynchronizable),
                CommandAction = RemoteMethod_Called
            };
            AddCommand(syncCommand);

            var paramsCommand = new BaseInCommand(Service)
            {
                CommandValue = Convert.ToByte(RemoteMethodCommands.RemoteCallParams),
                CommandAction = RemoteMethodParams_Called
            };
            AddCommand(paramsCommand);
        }

        public void RemoteMethod(Component component, string method, params object[] args)
        {
            // Peers can only resolve GameObjects registered with NetworkReferenceRegistry; for an
            // unregistered one the call is logged and dropped.
            if (!NetworkReferenceRegistry.TryGetId(component.gameObject, out var networkID))
            {
                CalnoDex.DebugLogError("Component \"" + component.name + "\" is not registered!", this);
                return;
            }

            var paramsArgs = new RemoteFunctionParamsArgs(networkID, component, method, args);

            // The caller is not among the receivers, so this call does not run the method locally.
            var receiverIds = Service.GetAllOtherUserIds();

            var paramCommand = RemoteMethodCommands.RemoteCallParams;
            int paramCommandIndex = Convert.ToInt32(paramCommand);

            // Create and send the commands
            var sendParamsCommand = new ReliableOutCommand(this)
            {
                CommandIndex = paramCommandIndex,
                CommandArgs = paramsArgs,
                ReceiverIds = receiverIds
            };

            // Send the commands
            sendParamsCommand.Send();
        }

        private void RemoteMethod_Called(BinarySerializationProvider serializationProvider, BaseInCommand command)
        {
            // This handler expects the target method to have exactly one ArraySegment<byte>
            // parameter, which receives Data.
            var remoteArgs = serializationProvider.ReadSynchronizable<RemoteFunctionSynchronizableArgs>(ref command.Bytes);

            if (!NetworkReferenceRegistry.TryGetGameObject(remoteArgs.NetworkID, out var gameObject))
            {
                CalnoDex.DebugLogError($"{Role} Could not get GameObject for id \"{remoteArgs.NetworkID}\"!", this);
                return;
            }

            // The app's peers call methods of their own scripts only, never the engine's.
            var componentType = Type.GetType(remoteArgs.ComponentTypeName);
            // Type.GetType returns null for names it cannot resolve; IsSubclassOf also rejects
            // MonoBehaviour itself.
            if (componentType == null || !componentType.IsSubclassOf(typeof(MonoBehaviour)))
            {
                CalnoDex.DebugLogError($"{Role} Could not find the script type \"{remoteArgs.ComponentTypeName}\"!", this);
                return;
            }

            // Unity objects are touched on the main thread. The relay below does not wait for this
            // lambda, and it is sent even when the lookup inside the lambda fails.
            DoOnMainThread(() =>
            {
                if (!gameObject.TryGetComponent(componentType, out var component))
                {
                    CalnoDex.DebugLogError($"{Role} Could not find component of type \"{remoteArgs.ComponentTypeName}\" " +
                                                       $"on GameObject \"{gameObject}\" with id \"{remoteArgs.NetworkID}\"", this);
                    return;
                }

                // DeclaredOnly limits the search to methods declared on the component's own type,
                // so inherited methods are not found.
                BindingFlags flags = BindingFlags.Static |
                                     BindingFlags.Instance |
                                     BindingFlags.Public |
                                     BindingFlags.NonPublic |
                                     BindingFlags.DeclaredOnly;
                // Only an overload whose signature matches one ArraySegment<byte> parameter is
                // selected.
                var method = componentType.GetMethod(remoteArgs.MethodNameName, flags, Type.DefaultBinder,
                    new [] { typeof(ArraySegment<byte>) }, null);

                if (method == null)
                {
                    CalnoDex.DebugLogError($"Could not find method {remoteArgs.MethodNameName} in {component.GetType()}", this);
                    return;
                }

                method.Invoke(component, new object[]{remoteArgs.Data});
            });

            // Only the host relays. For example, when the host's other users are 2 and 3 and user
            // 2 sent the command, the relay goes to user 3 alone.
            if (Service.ConnectionState == ConnectionState.ConnectedAsHost)
            {
                var senderId = command.SenderId;
                var receiverIds = Service.GetAllOtherUserIds()
                    .Where(i => i != senderId)
                    .ToArray();

                // The relay keeps the command it arrived as, so each receiver runs the same
                // handler.
                var paramCommand = RemoteMethodCommands.RemoteCallSynchronizable;
                var paramCommandIndex = Convert.ToInt32(paramCommand);

                var sendParamsCommand = new ReliableOutCommand(this)
                {
                    CommandIndex = paramCommandIndex,
                    CommandArgs = remoteArgs,
                    ReceiverIds = receiverIds
                };

                sendParamsCommand.Send();
            }
        }

        private void RemoteMethodParams_Called(BinarySerializationProvider serializationProvider, BaseInCommand data)
        {
            // This variant resolves the method by name plus MethodParamsTypes and calls it with
            // MethodParams.
            var args = serializationProvider.ReadSynchronizable<RemoteFunctionParamsArgs>(ref data.Bytes);

            if (!NetworkReferenceRegistry.TryGetGameObject(args.NetworkID, out var gameObject))
            {
                CalnoDex.DebugLogError($"{Role} Could not get GameObject for id \"{args.NetworkID}\"!", this);
                return;
            }

            // The app's peers call methods of their own scripts only (RemoteMethod(this, ...)), never the engine's.
            var componentType = Type.GetType(args.ComponentTypeName);
            if (componentType == null || !componentType.IsSubclassOf(typeof(MonoBehaviour)))
            {
                CalnoDex.DebugLogError($"{Role} Could not find the script type \"{args.ComponentTypeName}\"!", this);
                return;
            }

            DoOnMainThread(() =>
            {
                if (!gameObject.TryGetComponent(componentType, out var component))
                {
                    CalnoDex.DebugLogError($"{Role} Could not find component of type \"{args.ComponentTypeName}\" " +
                                   $"on GameObject \"{gameObject}\" with id \"{args.NetworkID}\"", this);
                    return;
                }

                BindingFlags flags = BindingFlags.Static |
                                     BindingFlags.Instance |
                                     BindingFlags.Public |
                                     BindingFlags.NonPublic |
                                     BindingFlags.DeclaredOnly;
                // The parameter type array picks the overload, so a name that matches no overload
                // with those types yields null.
                var method = componentType.GetMethod(args.MethodNameName, flags,
                    Type.DefaultBinder, args.MethodParamsTypes, null);


                if (method == null)
                {
                    CalnoDex.DebugLogError($"{Role} Could not find method {args.MethodNameName} in {component.GetType()}", this);
                    return;
                }

                method.Invoke(component, args.MethodParams);
            });

            // Same relay as the other handler, but forwarded as RemoteCallParams with the args
            // that were read.
            if (Service.ConnectionState == ConnectionState.ConnectedAsHost)
            {
                var senderId = data.SenderId;
                var receiverIds = Service.GetAllOtherUserIds()
                    .Where(i => i != senderId)
                    .ToArray();

                var paramCommand = RemoteMethodCommands.RemoteCallParams;
                var paramCommandIndex = Convert.ToInt32(paramCommand);
                var sendParamsCommand = new ReliableOutCommand(this)
                {
                    CommandIndex = paramCommandIndex,
                    CommandArgs = args,
                    ReceiverIds = receiverIds
                };

                sendParamsCommand.Send();
            }
        }
    }
}
