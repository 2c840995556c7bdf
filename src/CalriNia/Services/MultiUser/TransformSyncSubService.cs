/*
 * Keeps object transforms consistent across the users of a multi-user session in three ways: hard
 * syncs that copy full poses once, smooth moves where one user streams pose updates that the
 * others interpolate toward, and a full state snapshot that the host returns on request. The
 * public methods wrap SynchronizableTransform values in bundles and send them as commands to every
 * other user. Incoming commands arrive through the handlers registered in
 * InitializeCommandHandlers; when connected as host, these handlers relay start, end, update and
 * hard-sync messages to everyone but the sender. Poses for objects that NetworkReferenceRegistry
 * does not know yet wait in a backlog until AddObject supplies the object. The shared collections
 * _backlog, _movedByOthers and _lastReceivedSmoothTransforms are guarded by _lock, and
 * ProcessTransformUpdates must run every frame to interpolate received targets and send this
 * user's own updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser.SubServices;
using UnityEngine;

namespace CalriNia.Services.MultiUser
{
    /// <inheritdoc />
    /// <summary>
    /// SubService to sync and smooth sync transforms
    /// </summary>
    public class TransformSyncSubService : BaseSubService
    {
        /// <summary>
        /// Only used as the starting capacity of the list built in SyncTransformsHard; it does not
        /// limit how many transforms are sent.
        /// </summary>
        private const int MAX_SEND_SIZE = 1000;

        /// <summary>
        /// Assumed frame rate; together with _sendRate it sets how many smooth objects
        /// SendSmoothUpdates visits per frame.
        /// </summary>
        private const int FPS = 60;

        /// <summary>
        /// Largest number of transforms put into one bundle when SyncTransformsHard or the state
        /// response splits its list into chunks.
        /// </summary>
        private const int MAX_TRANSFORM_SEND_SIZE = 10000;
        
        /// <summary>
        /// Round-robin cursor into _currentSmoothObjects, kept between frames so each frame
        /// continues where the previous one stopped.
        /// </summary>
        private int _currentTransformIndex = 0;

        public override bool UsesUnreliableChannel => true;

        /// <summary>
        /// Minimum seconds between two updates sent for the same smooth object; it also sets
        /// _interpolationRate.
        /// </summary>
        private readonly float _sendRate = 0.2f;
        
        /// <summary>
        /// Guards the collections that the command handlers also touch: _backlog, _movedByOthers
        /// and _lastReceivedSmoothTransforms.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Objects this user is moving smoothly, mapped from their Transform to the
        /// SynchronizableTransform that records the last sent pose.
        /// </summary>
        private readonly Dictionary<Transform, SynchronizableTransform> _transformToSynchronizableTransforms =  new Dictionary<Transform, SynchronizableTransform>();

        /// <summary>
        /// Transforms this user is currently moving smoothly; StartMovingSmooth skips duplicates
        /// and EndMovingSmooth ignores transforms missing from this set.
        /// </summary>
        private readonly HashSet<Transform> _currentlySmoothTransforms = new HashSet<Transform>();
        
        /// <summary>
        /// Network ids that another user is moving smoothly; local smooth moves and hard syncs skip
        /// these ids, and incoming update streams are only accepted for them.
        /// </summary>
        private readonly HashSet<uint> _movedByOthers = new HashSet<uint>();

        /// <summary>
        /// Poses received for network ids that have no registered GameObject yet, keyed by id so
        /// only the newest pose is kept; AddObject applies and removes them.
        /// </summary>
        private readonly Dictionary<uint, SynchronizableTransform> _backlog = new Dictionary<uint, SynchronizableTransform>();
        /// <summary>
        /// Newest streamed target pose per network id that ProcessReceivedSmoothTransformUpdates
        /// interpolates toward.
        /// </summary>
        private readonly Dictionary<uint, SynchronizableTransform> _lastReceivedSmoothTransforms = new Dictionary<uint, SynchronizableTransform>();
        /// <summary>
        /// Ids collected during one interpolation pass and removed after it, because a dictionary
        /// cannot be changed while it is being enumerated.
        /// </summary>
        private readonly HashSet<uint> _toRemoveFromSmoothUpdates = new HashSet<uint>();
        /// <summary>
        /// Set by RemoveObject so the next interpolation pass removes entries of destroyed
        /// transforms from _lastLerpTime.
        /// </summary>
        private bool _cleanLastLerpTime = false;
        /// <summary>
        /// Time of the last pose change applied to each transform; interpolation scales its step by
        /// the time since this value.
        /// </summary>
        private readonly Dictionary<Transform, float> _lastLerpTime = new Dictionary<Transform, float>();

        /// <summary>
        /// Same objects as _transformToSynchronizableTransforms, kept as a list so
        /// SendSmoothUpdates can walk them by index.
        /// </summary>
        private readonly List<SynchronizableTransform> _currentSmoothObjects = new List<SynchronizableTransform>();
        /// <summary>
        /// With _sendRate at 0.2 this gives 5, so a target would be reached in about one send
        /// interval at a constant step.
        /// </summary>
        private float _interpolationRate => 1 / _sendRate;

        public TransformSyncSubService(MultiUserService service) : base(service)
        {

        }


        /// <summary>
        /// Maps each TransformSyncCommands byte to its handler; the outgoing methods send the same
        /// byte values, so both sides must share this enum.
        /// </summary>
        protected override void InitializeCommandHandlers()
        {
            BaseInCommand command_RequestState = new BaseInCommand(Service)
            {
                CommandValue = Convert.ToByte(TransformSyncCommands.RequestState),
                CommandAction = Command_StateRequested
            };
            AddCommand(command_RequestState);

            BaseInCommand command_SetState = new BaseInCommand(Service)
            {
                CommandValue = Convert.ToByte(TransformSyncCommands.SetState),
                CommandAction = Command_SetState
            };
            AddCommand(command_SetState);

            BaseInCommand command_SmoothTransformUpdate = new BaseInCommand(Service)
            {
                CommandValue = Convert.ToByte(TransformSyncCommands.SmoothTransformUpdate),
                CommandAction = Command_SmoothTransformUpdated
            };
            AddCommand(command_SmoothTransformUpdate);

            BaseInCommand command_SyncedTransformsHard = new BaseInCommand(Service)
            {
                CommandValue = Convert.ToByte(TransformSyncCommands.SyncedTransformsHard),
                CommandAction = Command_SyncTransformsHard
            };
            AddCommand(command_SyncedTransformsHard);

            BaseInCommand command_StartedSmoothTransform = new BaseInCommand(Service)
            {
                CommandValue = Convert.ToByte(TransformSyncCommands.StartedSmoothTransform),
                CommandAction = Command_StartedSmoothMove
            };

            AddCommand(command_StartedSmoothTransform);
            
            BaseInCommand command_EndedSmoothTransform = new BaseInCommand(Service)
            {
                CommandValue = Convert.ToByte(TransformSyncCommands.EndedSmoothTransform),
                CommandAction = Command_EndedSmoothMove
            };

            AddCommand(command_EndedSmoothTransform);
        }
        

        
        protected override void Start()
        {
            OnStarted(this);
        }

        /// <summary>
        /// Clears every tracked set so a later Start begins without stale targets, backlog entries
        /// or ownership marks.
        /// </summary>
        protected override void Stop()
        {
            // Clears the lock-guarded collections under _lock because the command handlers may
            // write to them at the same time.
            lock (_lock)
            {
                _backlog.Clear ();
                _movedByOthers.Clear ();
                _lastReceivedSmoothTransforms.Clear();
            }

            _transformToSynchronizableTransforms.Clear();
            _currentlySmoothTransforms.Clear();
            _currentSmoothObjects.Clear();
            _toRemoveFromSmoothUpdates.Clear();
            base.Stop();
        }


        /// <summary>
        /// Request the sync state from the server
        /// The server will send all sync transforms
        /// </summary>
        public void SendStateRequestToClients()
        {
            // The request goes to every other user, but only the host answers it (see
            // Command_StateRequested).
            int[] targets = Service.GetAllOtherUserIds();


            int command = Convert.ToByte(TransformSyncCommands.RequestState);
            ReliableOutCommand outCommand = new ReliableOutCommand(this)
            {
                CommandIndex = command,
                CommandArgs = new RequestStateArgs(),
                ReceiverIds = targets,
            };

            CalnoDex.DebugLog($"{Role} sending state request to clients...", this);
            outCommand.Send();
        }


        /// <summary>
        /// Update smooth transforms
        ///
        /// Has to be called on update loop
        /// </summary>
        public void ProcessTransformUpdates()
        {
            // Received targets are applied before sending, so both steps use the same frame's Time
            // values.
            ProcessReceivedSmoothTransformUpdates();
            SendSmoothUpdates();
        }
        

        /// <summary>
        /// Start moving transforms smooth
        /// </summary>
        /// <param name="transform"></param>
        public void StartMovingSmooth(Transform transform)
        {
            StartMovingSmooth(new[] { transform });
        }

        /// <summary>
        /// Start moving transforms smooth
        /// </summary>
        /// <param name="transforms"></param>
        public void StartMovingSmooth(ICollection<Transform> transforms)
        {
            CalnoDex.DebugLog("Starting smooth movement...", this);
            List<SynchronizableTransform> synchronizableTransforms = new List<SynchronizableTransform>();

            // Held while reading _movedByOthers, which the handlers change while smooth moves
            // start and end.
            lock (_lock)
            {
                foreach (Transform transform in transforms)
                {
                    // Transforms that are already moving smoothly are skipped, so calling this
                    // twice adds no duplicate dictionary key and sends nothing new for them.
                    if (!_currentlySmoothTransforms.Contains(transform))
                    {
                        uint networkId;
                        // Objects without a network id cannot be addressed on other machines, so
                        // they are logged and left out of the bundle.
                        if (!NetworkReferenceRegistry.TryGetId(transform.gameObject, out networkId))
                        {
                            string msg =
                                $"Object {transform.name} is not registered for networking in smooth sync!";
                            Service.DebugLogWarning(msg);
                            continue;
                        }

                        // An object that another user is moving smoothly is refused, so two users
                        // never stream updates for the same id.
                        if (_movedByOthers.Contains(networkId))
                        {
                            string msg = $"Object {transform.name} is already moved smooth by someone else!";

                            Service.DebugLogWarning(msg);
                            continue;
                        }

                        // The SynchronizableTransform is built from the current pose; it is stored
                        // in both lookup structures, so SendSmoothUpdates and EndMovingSmooth work
                        // on the same instance.
                        SynchronizableTransform synchronizableTransform =
                            new SynchronizableTransform(networkId, transform);
                        synchronizableTransforms.Add(synchronizableTransform);
                        _currentlySmoothTransforms.Add(transform);
                        _transformToSynchronizableTransforms.Add(transform, synchronizableTransform);
                        _currentSmoothObjects.Add(synchronizableTransform);
                    }
                }
            }

            // The start message is sent even when every transform was skipped, in which case the
            // bundle is empty.
            SynchronizableTransformBundle bundle =
                new SynchronizableTransformBundle(synchronizableTransforms.ToArray());

            int[] targets = Service.GetAllOtherUserIds();

            TransformSyncCommands command = TransformSyncCommands.StartedSmoothTransform;
            new ReliableOutCommand(this)
            {
                CommandIndex = Convert.ToInt32(command),
                CommandArgs = bundle,
                ReceiverIds = targets,
            }.Send();
        }

        /// <summary>
        /// End smooth transform moving
        /// </summary>
        /// <param name="transform"></param>
        public void EndMovingSmooth(Transform transform)
        {
            EndMovingSmooth(new[] { transform });
        }

        /// <summary>
        /// End smooth transform moving
        /// </summary>
        /// <param name="transforms"></param>
        public void EndMovingSmooth(ICollection<Transform> transforms)
        {
            List<SynchronizableTransform> synchronizableTransforms = new List<SynchronizableTransform>();

                foreach (Transform transform in transforms)
                {
                    // Only transforms started through StartMovingSmooth are ended; anything else
                    // is ignored.
                    if (!_currentlySmoothTransforms.Contains(transform)) continue;

                    uint networkId;
                    // If this lookup fails, the transform stays in all three smooth collections
                    // and remains part of the update stream.
                    if (!NetworkReferenceRegistry.TryGetId(transform.gameObject, out networkId))
                    {
                        Debug.LogWarning(
                            $"Couldn't get reference id for {transform.name}, seems to be not registered for networking!");
                        continue;
                    }

                    // The stored instance is reused so the end message carries the final pose of
                    // the object that was streamed.
                    SynchronizableTransform synchronizableTransform = _transformToSynchronizableTransforms[transform];
                    //Update transform to the current time
                    synchronizableTransform.Update(Time.time);
                    synchronizableTransforms.Add(synchronizableTransform);
                    // Removing the object from all three collections stops SendSmoothUpdates from
                    // sending it on the next frame.
                    _currentlySmoothTransforms.Remove(transform);
                    _currentSmoothObjects.Remove(_transformToSynchronizableTransforms[transform]);
                    _transformToSynchronizableTransforms.Remove(transform);
                }

            // Receivers apply this final pose and clear the id from their _movedByOthers set.
            SynchronizableTransformBundle bundle =
                new SynchronizableTransformBundle(synchronizableTransforms.ToArray());

            int[] targets = Service.GetAllOtherUserIds();

            TransformSyncCommands command = TransformSyncCommands.EndedSmoothTransform;
            new ReliableOutCommand(this)
            {
                CommandIndex = Convert.ToInt32(command),
                CommandArgs = bundle,
                ReceiverIds = targets,
            }.Send();
        }


        /// <summary>
        /// Sync all sync transforms after loading them from server
        /// Send synced transforms to other users
        /// </summary>
        /// <param name="sceneFileInfo"></param>
        public void SynchronizeTransforms(SceneFileInfo sceneFileInfo)
        {
            CalnoDex.DebugLog("Synchronizing transforms...", this);
            // Every transform under each root is collected, including inactive ones, because
            // GetComponentsInChildren is called with true.
            var roots = sceneFileInfo.LocalModelData.Roots;
            List<Transform> transforms = new List<Transform>();
            foreach (Transform root in roots)
            {
                transforms.AddRange(root.GetComponentsInChildren<Transform>(true));
            }

            // Objects without a network id or currently moved by another user are filtered out
            // inside SyncTransformsHard.
            SyncTransformsHard(transforms);
        }

        /// <summary>
        /// Synchronizes transforms by the server values
        /// </summary>
        /// <param name="transforms"></param>
        public void SyncTransformsHard(ICollection<Transform> transforms)
        {
            // The list grows past this starting capacity if more transforms are given.
            List<SynchronizableTransform> synchronizableAssets =
                new List<SynchronizableTransform>(MAX_SEND_SIZE);

            lock (_lock)
            {
                foreach (Transform transform in transforms)
                {
                    uint networkId;

                    if (!NetworkReferenceRegistry.TryGetId(transform.gameObject, out networkId))
                    {
                        Debug.LogWarning($"{transform.name} is not registered for networking!", transform);
                        continue;
                    }

                    // Hard syncs skip objects that another user is moving smoothly, so a hard sync
                    // cannot jump in the middle of someone else's drag.
                    if (_movedByOthers.Contains(networkId))
                    {
                        Debug.LogWarning($"Object {transform.name} is already moved smooth by someone else!",
                            transform);
                        continue;
                    }

                    SynchronizableTransform syncedAsset = new SynchronizableTransform(networkId, transform);
                    synchronizableAssets.Add(syncedAsset);
                }
            }

            // For example, 25000 transforms are split into bundles of 10000, 10000 and 5000, and
            // each bundle is sent as its own reliable command.
            List<SynchronizableTransform[]> chunks = SplitArray(synchronizableAssets.ToArray(), MAX_TRANSFORM_SEND_SIZE);
            foreach (SynchronizableTransform[] synchronizableTransforms in chunks)
            {
                SendSyncTransformCommand(synchronizableTransforms);
            }
        }

        /// <summary>
        /// Sends one bundle as a SyncedTransformsHard command to every other user; receivers apply
        /// each pose directly.
        /// </summary>
        private void SendSyncTransformCommand(SynchronizableTransform[] synchronizableTransforms)
        {
            SynchronizableTransformBundle bundle =
                new SynchronizableTransformBundle(synchronizableTransforms);

            int[] targets = Service.GetAllOtherUserIds();

            TransformSyncCommands command = TransformSyncCommands.SyncedTransformsHard;
            new ReliableOutCommand(this)
            {
                CommandIndex = Convert.ToInt32(command),
                CommandArgs = bundle,
                ReceiverIds = targets,
            }.Send();
        }

        /// <summary>
        /// Sync single transform
        /// </summary>
        /// <param name="transform"></param>
        public void SyncTransformHard(Transform transform)
        {
            CalnoDex.DebugLog("Direct call to synchronize transforms hard...", this);
            
            SyncTransformsHard(new [] { transform });
        }

        #region COMMAND_HANDLING

        /// <summary>
        /// Handle when client receives transform state request
        /// Only the host/server should receive this command
        /// </summary>
        /// <param name="serializationProvider"></param>
        /// <param name="command"></param>
        private void Command_StateRequested(BinarySerializationProvider serializationProvider, BaseInCommand command)
        {
            // Only the host answers, so clients that receive a broadcast request ignore it.
            if (Service.Role != MultiUserRole.Host) return;

            CalnoDex.DebugLog("Received state request.", this);

            // The arguments carry no data, but reading them still consumes their bytes from the
            // command.
            serializationProvider.ReadSynchronizable<RequestStateArgs>(ref command.Bytes);

            // The registry snapshot is taken here, while the poses are read later inside
            // DoOnMainThread.
            var networkReferences = this.NetworkReferenceRegistry.GetAllRegisteredReferences();

            // Building SynchronizableTransforms reads Transform values, so the whole response is
            // built and sent inside DoOnMainThread.
            DoOnMainThread(() =>
            {
                // Ids of objects that are moving smoothly right now, both by other users and by
                // the host itself, so the requester can mark them in its _movedByOthers set.
                List<uint> movedBySmoothSync = new List<uint>();
                lock (_lock)
                {
                    var movedByTransform =
                        _currentSmoothObjects.Select(tr => tr.NetworkId);
                    movedBySmoothSync.AddRange(_movedByOthers);
                    movedBySmoothSync.AddRange(movedByTransform);
                }

                // Entries whose GameObject is missing or destroyed fail the Unity truthiness check
                // and are left out.
                SynchronizableTransform[] synchronizableTransforms = networkReferences
                    .Where(kvp => kvp.Value.GameObject)
                    .Select(kvp => new SynchronizableTransform(kvp.Key, kvp.Value.GameObject.transform)).ToArray();

                List<SynchronizableTransform[]> transformArray = SplitArray(synchronizableTransforms, MAX_TRANSFORM_SEND_SIZE);
                uint[] movedIds = movedBySmoothSync.ToArray();
                // Spreads the moved ids evenly over the transform chunks; for example, 3 transform
                // chunks and 7 ids give a chunk size of Ceil(7/3) = 3, so the id slices are 3, 3
                // and 1.
                int idsChunkSize = transformArray.Count > 0
                    ? Mathf.Max(1, Mathf.CeilToInt(movedIds.Length / (float)transformArray.Count))
                    : 1;
                List<uint[]> networkIdsArray = SplitArray(movedIds, idsChunkSize);

                for (int i = 0; i < transformArray.Count; i++)
                {

                    SynchronizableTransformBundle bundle =
                        new SynchronizableTransformBundle(transformArray[i]);


                    // Ceiling rounding keeps the number of id slices at or below the number of
                    // transform chunks; chunks without a slice get an empty array.
                    var currentTransformNetworkIds = i < networkIdsArray.Count ? networkIdsArray[i] : new uint[0];
                    SetTransformStateArgs transformStateArgs =
                        new SetTransformStateArgs(bundle, currentTransformNetworkIds);

                    TransformSyncCommands setStateCommand = TransformSyncCommands.SetState;
                    // The response goes only to the user who asked, one SetState command for each
                    // chunk.
                    new ReliableOutCommand(this)
                    {
                        CommandIndex = Convert.ToInt32(setStateCommand),
                        CommandArgs = transformStateArgs,
                        ReceiverIds = new[] { command.SenderId }
                    }.Send();
                }
            });
        }

        /// <summary>
        /// Copies the array into consecutive chunks of at most chunkSize; for example, 25 items
        /// with size 10 give 10, 10 and 5. An empty array gives an empty list.
        /// </summary>
        private List<T[]> SplitArray<T>(T[] array, int chunkSize)
        {
            List<T[]> chunks = new List<T[]>();

            // Callers pass a positive chunkSize; i moves forward by that amount on each pass.
            for (int i = 0; i < array.Length; i += chunkSize)
            {
                // The last chunk is shortened to the elements that remain, so no chunk has unused
                // slots.
                T[] chunk = new T[Mathf.Min(chunkSize, array.Length - i)];
                Array.Copy(array, i, chunk, 0, chunk.Length);
                chunks.Add(chunk);
            }

            return chunks;
        }

        /// <summary>
        /// Handle when transform state response was received from server
        /// </summary>
        /// <param name="serializationProvider"></param>
        /// <param name="command"></param>
        private void Command_SetState(BinarySerializationProvider serializationProvider, BaseInCommand command)
        {
            CalnoDex.DebugLog("Received state response", this);
            
            // Called once for each chunk that the host sends; each chunk carries part of the poses
            // and part of the moved ids.
            SetTransformStateArgs args = serializationProvider.ReadSynchronizable<SetTransformStateArgs>(ref command.Bytes);

            SynchronizableTransform[] transforms = args.CurrentTransforms.SynchronizableTransforms;

            for (var i = 0; i < transforms.Length; i++)
            {
                var receivedTransform = transforms[i];
                GameObject gameObject;
                
                // Objects that are not registered yet are stored in the backlog, so AddObject can
                // apply the pose once they appear.
                if (!NetworkReferenceRegistry.TryGetGameObject(receivedTransform.NetworkId, out gameObject))
                {
                    lock (_lock)
                    {
                        _backlog[receivedTransform.NetworkId] = receivedTransform;
                    }
                    continue;
                }

                // Binds the received pose to the local object so Apply knows which transform to
                // change.
                receivedTransform.GameObject = gameObject;

                // Apply changes the Transform, so it runs inside DoOnMainThread while the loop
                // continues.
                DoOnMainThread(() =>
                {
                    receivedTransform.Apply();
                });
            }

            // Marks objects that are being dragged by others, so this user does not start its own
            // smooth move or hard sync on them.
            lock (_lock)
            {
                foreach (var movedNetworkId in args.CurrentlyMovedByOthers)
                {
                    _movedByOthers.Add(movedNetworkId);
                }
            }
        }


        /// <summary>
        /// Handle when started moving smooth command was received
        /// </summary>
        /// <param name="serializationProvider"></param>
        /// <param name="command"></param>
        private void Command_StartedSmoothMove(BinarySerializationProvider serializationProvider, BaseInCommand command)
        {
            CalnoDex.DebugLog("Received moving smooth command", this);
            
            SynchronizableTransformBundle bundle =
                serializationProvider.ReadSynchronizable<SynchronizableTransformBundle>(ref command.Bytes);


            // One lock covers the whole bundle, so the backlog and _movedByOthers are updated
            // together.
            lock (_lock)
            {
                SynchronizableTransform[] synchronizableTransforms = bundle.SynchronizableTransforms;
                for (var i = 0; i < synchronizableTransforms.Length; i++)
                {
                    var receivedTransform = synchronizableTransforms[i];
                    GameObject gameObject;
                    // A backlogged object is not added to _movedByOthers, so update streams for it
                    // are ignored until a later start or state message marks it.
                    if (!NetworkReferenceRegistry.TryGetGameObject(receivedTransform.NetworkId, out gameObject))
                    {
                        _backlog[receivedTransform.NetworkId] = receivedTransform;
                        continue;
                    }

                    receivedTransform.GameObject = gameObject;

                    // An id that is already marked is skipped, so a repeated start message does
                    // not apply an older pose.
                    if (_movedByOthers.Contains((receivedTransform.NetworkId)))
                        continue;

                    // The start pose is applied at once, and _lastLerpTime is stamped, so the
                    // first interpolation step measures from this moment.
                    DoOnMainThread(() =>
                    {
                        receivedTransform.Apply();
                        _lastLerpTime[receivedTransform.GameObject.transform] = Time.time;
                    });

                    // From here on, Command_SmoothTransformUpdated accepts streamed targets for
                    // this id.
                    _movedByOthers.Add(receivedTransform.NetworkId);
                }
            }


            // The host relays the message so clients that only talk to the host still learn about
            // the drag.
            if (Service.ConnectionState == ConnectionState.ConnectedAsHost)
            {
                // Excluding the sender stops the mover from receiving its own start message back.
                int[] targets = Service.GetAllOtherUserIds().Where(id => id != command.SenderId)
                    .ToArray(); //Send to all but origin sender

                ReliableOutCommand moveCommand = new ReliableOutCommand(this)
                {
                    CommandIndex = Convert.ToInt32(TransformSyncCommands.StartedSmoothTransform),
                    CommandArgs = bundle,
                    ReceiverIds = targets,
                };

                CalnoDex.DebugLog("Sending smooth movement to other clients...", this);
                moveCommand.Send();
            }
        }

        /// <summary>
        /// Handle when ended moving smooth command was received
        /// </summary>
        /// <param name="serializationProvider"></param>
        /// <param name="command"></param>
        private void Command_EndedSmoothMove(BinarySerializationProvider serializationProvider, BaseInCommand command)
        {
            CalnoDex.DebugLog("Received smooth movement ended", this);
            
            SynchronizableTransformBundle bundle =
                serializationProvider.ReadSynchronizable<SynchronizableTransformBundle>(ref command.Bytes);

            lock (_lock)
            {
                SynchronizableTransform[] synchronizableTransforms = bundle.SynchronizableTransforms;
                for (var i = 0; i < synchronizableTransforms.Length; i++)
                {
                    var receivedTransform = synchronizableTransforms[i];

                    GameObject foundGameObject;
                    if (!NetworkReferenceRegistry.TryGetGameObject(receivedTransform.NetworkId, out foundGameObject))
                    {
                        _backlog[receivedTransform.NetworkId] = receivedTransform;
                        continue;
                    }

                    receivedTransform.GameObject = foundGameObject;

                    // An end message for an id that was not marked as moved is ignored, and its
                    // pose is not applied.
                    if (!_movedByOthers.Contains(receivedTransform.NetworkId))
                        continue;

                    // The final pose is applied directly, so the object ends exactly where the
                    // mover stopped even if interpolation had not yet reached it.
                    DoOnMainThread(() =>
                    {
                        receivedTransform.Apply();
                        _lastLerpTime[receivedTransform.GameObject.transform] = Time.time;
                    });
                    // After removal, later stream updates for this id are ignored, and
                    // ProcessReceivedSmoothTransformUpdates drops its target on the next pass.
                    _movedByOthers.Remove(receivedTransform.NetworkId);
                }
            }


            // Relays the end message, except back to the sender, in the same way as
            // Command_StartedSmoothMove.
            if (Service.ConnectionState == ConnectionState.ConnectedAsHost)
            {
                int[] targets = Service.GetAllOtherUserIds().Where(id => id != command.SenderId)
                    .ToArray(); //Send to all but origin sender

                ReliableOutCommand moveCommand = new ReliableOutCommand(this)
                {
                    CommandIndex = Convert.ToInt32(TransformSyncCommands.EndedSmoothTransform),
                    CommandArgs = bundle,
                    ReceiverIds = targets,
                };

                CalnoDex.DebugLog("Sending smooth movement ended to other clients", this);
                moveCommand.Send();
            }
        }



        /// <summary>
        /// Handle when smooth transform update command was received
        /// </summary>
        /// <param name="serializationProvider"></param>
        /// <param name="command"></param>
        private void Command_SmoothTransformUpdated(BinarySerializationProvider serializationProvider, BaseInCommand command)
        {
            // Each update carries one transform instead of a bundle; these arrive on the
            // unreliable path that the mover sends through BaseOutCommand.
            SynchronizableTransform synchronizableTransform = serializationProvider.ReadSynchronizable<SynchronizableTransform>(ref command.Bytes);

            // An update for an unknown object goes to the backlog and is applied in full by
            // AddObject, without interpolation.
            if (!NetworkReferenceRegistry.TryGetGameObject(synchronizableTransform.NetworkId, out GameObject gameObject))
            {
                lock (_lock)
                {
                    _backlog[synchronizableTransform.NetworkId] = synchronizableTransform;
                }
                return;
            }

            synchronizableTransform.GameObject = gameObject;

            lock (_lock)
            {
                // Only the newest target per id is kept. ProcessReceivedSmoothTransformUpdates
                // interpolates toward it each frame.
                // Streaming updates are taken only for objects marked by a start or state message.
                if (_movedByOthers.Contains(synchronizableTransform.NetworkId))
                    _lastReceivedSmoothTransforms[synchronizableTransform.NetworkId] = synchronizableTransform;
            }

            // The host forwards each stream update it receives, whether or not it stored the
            // update itself.
            if (Service.ConnectionState == ConnectionState.ConnectedAsHost)
            {
                int[] targets = Service.GetAllOtherUserIds().Where(id => id != command.SenderId)
                    .ToArray(); //Send to all but origin sender

                // Forwarded with BaseOutCommand and the network id as EqualityKey, the same way
                // SendSmoothUpdates sends its own updates.
                new BaseOutCommand(this)
                {
                    CommandIndex = Convert.ToInt32(TransformSyncCommands.SmoothTransformUpdate),
                    CommandArgs = synchronizableTransform,
                    ReceiverIds = targets,
                    EqualityKey = synchronizableTransform.NetworkId
                }.Send();
            }
        }

        /// <summary>
        /// Handle when sync transforms hard command was received
        /// </summary>
        /// <param name="serializationProvider"></param>
        /// <param name="command"></param>
        private void Command_SyncTransformsHard(BinarySerializationProvider serializationProvider, BaseInCommand command)
        {
            // A bundle can hold up to MAX_TRANSFORM_SEND_SIZE transforms, as chunked by the
            // sender.
            SynchronizableTransformBundle bundle =
                serializationProvider.ReadSynchronizable<SynchronizableTransformBundle>(ref command.Bytes);

            SynchronizableTransform[] synchronizableTransforms = bundle.SynchronizableTransforms;
            for (var i = 0; i < synchronizableTransforms.Length; i++)
            {
                var receivedTransform = synchronizableTransforms[i];
                
                GameObject gameObject;
                if (!NetworkReferenceRegistry.TryGetGameObject(receivedTransform.NetworkId, out gameObject))
                {
                    lock (_lock)
                    {
                        _backlog[receivedTransform.NetworkId] = receivedTransform;
                    }
                    continue;
                }

                receivedTransform.GameObject = gameObject;

                // Unlike SyncTransformsHard on the sending side, this handler does not check
                // _movedByOthers, so received hard poses apply even to objects being dragged.
                DoOnMainThread(() =>
                {
                    receivedTransform.Apply();
                    _lastLerpTime[receivedTransform.GameObject.transform] = Time.time;
                });
            }

            // The host relays the whole bundle unchanged to every client except the one that sent
            // it.
            if (Service.ConnectionState == ConnectionState.ConnectedAsHost)
            {
                int[] targets = Service.GetAllOtherUserIds().Where(id => id != command.SenderId)
                    .ToArray(); //Send to all but origin sender

                ReliableOutCommand syncTransformsHardCommand = new ReliableOutCommand(this)
                {
                    CommandIndex = Convert.ToInt32(TransformSyncCommands.SyncedTransformsHard),
                    CommandArgs = bundle,
                    ReceiverIds = targets,
                };

                CalnoDex.DebugLog("Sending hard transform sync to clients", this);
                syncTransformsHardCommand.Send();
            }
        }
        #endregion

        /// <summary>
        /// Add network object
        /// </summary>
        /// <param name="netObject"></param>
        public void AddObject(NetworkObject netObject)
        {
            // Called when a network object becomes known; any pose that arrived before the object
            // existed is applied now.
            lock (_lock)
            {
                uint networkId = netObject.Id;
                // Objects with no pending pose need nothing done.
                if (!_backlog.TryGetValue(networkId, out SynchronizableTransform synchronizableTransform))
                    return;

                GameObject transformObject = netObject.GameObject;

                synchronizableTransform.GameObject = transformObject;

                // The entry is removed first, so a pose is applied only once.
                _backlog.Remove(networkId);

                synchronizableTransform.Apply();
                // Stamps the time so a later interpolation toward a streamed target starts its
                // step from this moment.
                _lastLerpTime[synchronizableTransform.GameObject.transform] = Time.time;
            }
        }

        /// <summary>
        /// Remove network object
        /// </summary>
        /// <param name="netObject"></param>
        public void RemoveObject(NetworkObject netObject)
        {
            // Forgets all tracking for the id so a later object with the same id does not inherit
            // a backlog pose, a drag mark or a target.
            lock (_lock)
            {
                uint objectAssetId = netObject.Id;
                if (_backlog.ContainsKey(objectAssetId))
                {
                    _backlog.Remove(objectAssetId);
                }

                if (_movedByOthers.Contains(objectAssetId))
                {
                    _movedByOthers.Remove(objectAssetId);
                }

                if (_lastReceivedSmoothTransforms.ContainsKey(objectAssetId))
                {
                    _lastReceivedSmoothTransforms.Remove(objectAssetId);
                }

                // _lastLerpTime is keyed by Transform rather than by id, so it is cleaned lazily
                // during the next interpolation pass.
                _cleanLastLerpTime = true;
            }
        }


        /// <summary>
        /// Moves each received target's transform a step toward its newest target pose; entries are
        /// dropped once the object is gone or already matches the target.
        /// </summary>
        private void ProcessReceivedSmoothTransformUpdates()
        {
            lock (_lock)
            {
                foreach (KeyValuePair<uint, SynchronizableTransform> smoothTransform in _lastReceivedSmoothTransforms)
                {
                    SynchronizableTransform synchronizableTransform = smoothTransform.Value;

                    // Targets for ids that are no longer marked as moved are kept in the
                    // dictionary but not interpolated.
                    if (_movedByOthers.Contains(synchronizableTransform.NetworkId))
                    {

                        // Removes targets whose GameObject was destroyed or whose pose is already
                        // reached, which ends interpolation for that object.
                        if (!synchronizableTransform.GameObject || !synchronizableTransform.IsDifferentToTransformValues)
                        {
                            _toRemoveFromSmoothUpdates.Add(synchronizableTransform.NetworkId);
                            continue;
                        }

                        Transform objectTransform = synchronizableTransform.GameObject.transform;

                        // Without an earlier timestamp the step is 5 times the frame time; for
                        // example, a deltaTime of 0.016 gives 0.08.
                        float lerpValue = _interpolationRate * Time.deltaTime;
                        if (_lastLerpTime.TryGetValue(objectTransform, out float lastLerpTime))
                        {
                            float distanceTime = Time.time - lastLerpTime;
                            // With a timestamp the step depends on the time since the last change:
                            // 0.1 seconds gives 5 * 0.1 * 0.5 = 0.25. Lerp clamps at 1, so gaps of
                            // 0.4 seconds or more snap to the target.
                            lerpValue = _interpolationRate * distanceTime * 0.5f;
                        }
                        // Position, rotation and scale are all moved in local space with the same
                        // factor, so they stay in step with each other.
                        objectTransform.localPosition = Vector3.Lerp(objectTransform.localPosition,
                            synchronizableTransform.LocalPosition, lerpValue);
                        objectTransform.localRotation = Quaternion.Lerp(objectTransform.localRotation,
                            synchronizableTransform.LocalRotation, lerpValue);
                        objectTransform.localScale = Vector3.Lerp(objectTransform.localScale,
                            synchronizableTransform.LocalScale, lerpValue);
                        // Stamps this frame so the next step measures only the time since this
                        // update.
                        _lastLerpTime[objectTransform] = Time.time;
                    }
                }

                // Removal happens after the loop, because the dictionary cannot change while it is
                // being enumerated.
                foreach (var networkId in _toRemoveFromSmoothUpdates)
                {
                    _lastReceivedSmoothTransforms.Remove(networkId);
                }

                if (_cleanLastLerpTime)
                {
                    // Destroyed Unity objects compare as false, so this finds the entries whose
                    // transforms no longer exist.
                    var notPresentTransformKeys = _lastLerpTime.Keys.Where(k => !k).ToArray();

                    foreach (var obsoleteKey in notPresentTransformKeys)
                    {
                        _lastLerpTime.Remove(obsoleteKey);
                    }

                    _cleanLastLerpTime = false;
                }
            }

            // Emptied after every pass so the next frame starts with no pending removals.
            _toRemoveFromSmoothUpdates.Clear();
        }

        /// <summary>
        /// Spreads this user's smooth-object updates over frames, visiting a few objects each frame
        /// in round-robin order.
        /// </summary>
        private void SendSmoothUpdates()
        {
            int[] targets = Service.GetAllOtherUserIds();

            int count = _currentSmoothObjects.Count;
            // About count / 12 objects per frame at 60 FPS and a 0.2 second rate, so each object
            // is visited about once per send interval; for example, 36 objects give 3, and 5
            // objects give 1 because of the minimum.
            int countUpdates = Mathf.Max(1, Mathf.RoundToInt((count / (FPS * _sendRate))));

            // One timestamp is used for every object in this frame, so the rate check and the
            // stored send time match.
            float now = Time.time; //So there can't be an old time in there
            // The visit count is capped at count, so no object is visited twice in one frame; with
            // no objects the loop does not run.
            for (int i = 0; i < Mathf.Min(countUpdates, count); i++)
            {
                // The cursor moves before it is read, so a cursor at 0 sends index 1 first; the
                // modulo wraps it and keeps it valid after objects are removed.
                _currentTransformIndex = (_currentTransformIndex + 1) % count;
                SynchronizableTransform synchronizableTransform = _currentSmoothObjects[_currentTransformIndex];

                // Objects sent less than _sendRate seconds ago are skipped, which limits each
                // object to about five updates per second.
                if (now - synchronizableTransform.LastSendTime < _sendRate) continue;
                // Unchanged objects send nothing, so a stationary drag costs no traffic.
                if (!synchronizableTransform.IsDifferentToTransformValues) continue;

                // Records the current pose and send time, which the two checks above compare
                // against on later frames.
                synchronizableTransform.Update(now);

                // Sent with BaseOutCommand and the network id as EqualityKey, in contrast to the
                // reliable commands used for start, end and state.
                new BaseOutCommand(this)
                {
                    CommandIndex = Convert.ToInt32(TransformSyncCommands.SmoothTransformUpdate),
                    CommandArgs = synchronizableTransform,
                    ReceiverIds = targets,
                    EqualityKey = synchronizableTransform.NetworkId,
                }.Send();
            }
        }
    }
    
    /// <summary>
    /// Event when user changed Display name
    /// </summary>
    public class DisplayNameChangedArgs : ISynchronizable
    {
        /// <summary>
        /// Id of the user whose display name changed.
        /// </summary>
        public int UserID;
        public string NewDisplayName;

        /// <summary>
        /// Empty constructor; the fields keep their default values until FromBytes fills them.
        /// </summary>
        public DisplayNameChangedArgs()
        {
        }

        public DisplayNameChangedArgs(int userID, string newNewDisplayName)
        {
            this.UserID = userID;
            this.NewDisplayName = newNewDisplayName;
        }

        /// <summary>
        /// Writes the id first and the name second; FromBytes must read them in the same order.
        /// </summary>
        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            byte[] userID = serializationProvider.ToBytes(UserID);
            byte[] newDisplayName = serializationProvider.ToBytes(NewDisplayName);
            // The two byte arrays are joined into one buffer in the order they are passed.
            ByteBuffer buffer = new ByteBuffer(userID, newDisplayName);
            return buffer.Array;
        }

        /// <summary>
        /// Reads the int first and the string second, the reverse of building the buffer in
        /// ToBytes; each read moves the bytes segment forward.
        /// </summary>
        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            UserID = serializationProvider.ReadInt(ref bytes);
            NewDisplayName = serializationProvider.ReadString(ref bytes);
        }
    }
}
