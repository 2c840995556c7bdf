/*
 * Turns MAVLink packets into position events for the headset. ParseMavMessage appends incoming
 * bytes to a buffer stream, reads whole packets out of it and queues them. MavLinkParser, started
 * by StartDataActions, drains that queue every tick once the scene is loaded. For each
 * GLOBAL_POSITION_INT packet it raises the headset's PositionMessage event with a converted
 * Position. The ConcurrentQueue is the only state the two methods share, so they may run on
 * different threads.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using _Absorber.Core.Managers.Scene;
using _Absorber.Core.Utility.Mavlink.MAVLink;
using _Absorber.Infrastructure.AbsorberApp.HeadSets.DataProvider.Abstract;
using Absorber.Protocol;
using UnityEngine;
using Position = Absorber.Protocol.Position;

namespace _Absorber.Infrastructure.AbsorberApp.HeadSets.DataProvider
{
    /// <summary>
    /// Data Provider Specific for GPS/USB Recievers (Gets data from Mavlink messages sent over USB)
    /// </summary>
    [CreateAssetMenu(fileName = "GPSUSBInternalDataProvider", menuName = "ScriptableObjects/Headsets/GPSUSBInternalDataProvider",
                     order = 1)]
    public class GPSUSBInternalDataProvider :HeadsetDataProvider
    {
        [SerializeField] private float _mavUpdateDelay = 0.02f;

        private System.Collections.Generic.List<DataAction> _actions;

        /// <summary>
        /// Packets stay queued until the scene is loaded; none are dropped while
        /// SceneState.IsSceneLoaded is false.
        /// </summary>
        private ConcurrentQueue<MAVLinkMessage> _messageList = new ConcurrentQueue<MAVLinkMessage>();

        MavlinkParse mavParser;

        /// <summary>
        /// Holds received bytes the parser has not consumed yet; ParseMavMessage replaces it with a
        /// trimmed copy on each call.
        /// </summary>
        private MemoryStream messageStream = new MemoryStream();

        protected override System.Collections.Generic.List<DataAction> DataActionList => _actions;

        /// <summary>
        ///     Initial startup for Data Provider.  Creates the Mavlink parser and sets the data actions
        /// </summary>
        public override void OnEnable()
        {
            mavParser = new MavlinkParse(false);
            // StartDataActions runs these in list order. MavLinkParser returns at its first await,
            // so Init runs right after it.
            _actions = new System.Collections.Generic.List<DataAction>(){MavLinkParser, Init};
        }

        /// <summary>
        ///     Creates a hidden helper object that is not saved
        /// </summary>
        private void Init(CancellationToken token)
        {
            var gObj = new GameObject();

            // HideAndDontSave keeps the object out of the hierarchy and out of saved scenes; each
            // StartDataActions call creates one more such object.
            gObj.hideFlags = HideFlags.HideAndDontSave;
        }

		/// <summary>
		///     Turns off data fetching
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();
		}

        /// <summary>
        /// Async MavLink parser.
        /// </summary>
        private async void MavLinkParser(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                // With the default 0.02 s the queue is checked about fifty times a second.
                await Task.Delay(System.TimeSpan.FromSeconds(_mavUpdateDelay), token);
                if (SceneState.IsSceneLoaded)
                {
                    while (_messageList.TryDequeue(out var packet))
                    {
                        if (packet.msgtypename == "GLOBAL_POSITION_INT")
                        {
                            // MAVLink stores latitude and longitude as degrees times 10^7,
                            // altitude in millimetres and heading in hundredths of a degree. For
                            // example, lat 473977420 becomes 47.397742, alt 12345 becomes 12.345 m
                            // and hdg 9000 becomes 90.
                            var globalPosition = packet.ToStructure<mavlink_global_position_int_t>();

                            var msg = new Position
                            {
                                Latitude  = globalPosition.lat / 1e7f,
                                Longitude = globalPosition.lon / 1e7f,
                                Altitude  = globalPosition.alt / 1000f,
                                Heading   = globalPosition.hdg / 100f,
                            };

                            // This raises an event rather than calling ProcessMessage; a provider
                            // subscribed to PositionMessage on the same headset, such as
                            // InternalDataProvider, does the sending.
                            headset.HeadsetEvents.InvokeEvent(Core.Events.EventType.PositionMessage, msg);
                        }
                    }
                }
            }
            
        }

        /// <summary>
        ///     Parsing messages from mavlink
        /// </summary>
        /// <param name="data">byte array</param>
        private void ParseMavMessage(byte[] data)
        {
            // New data is written at the end while the read position is kept, so bytes left over
            // from the last call come before it.
            var current = messageStream.Position;
            messageStream.Position = messageStream.Length;
            messageStream.Write(data);
            messageStream.Position = current;

            // Copying from the saved position onward drops the bytes already parsed, so only
            // unread data is carried forward.
            var backup = new MemoryStream();
            messageStream.CopyTo(backup);
            messageStream.Close();
            messageStream = backup;
            messageStream.Position = 0;

            // Reads only while more than 77 unread bytes remain. For example, 50 leftover bytes
            // plus 40 new ones make 90, so a packet is read, and any remainder waits for the next
            // call.
            while (messageStream.Length - messageStream.Position > 77)
            {
                var mavlinkMessage = mavParser.ReadPacket(messageStream);

                // Null results from ReadPacket are skipped rather than queued.
                if (mavlinkMessage != null)
                {
                    _messageList.Enqueue(mavlinkMessage);
                 
                }
            }
        }
    }
}
