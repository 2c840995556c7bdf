/*
 * Shows incoming MAVLink global positions as text lines in a TextMeshPro box. RecieveMavMessage
 * buffers raw bytes and parses complete packets into _messageList. A loop started in Start drains
 * that list on a fixed delay until OnDestroy cancels cts.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using _Absorber.Core.Utility.Mavlink.MAVLink;
using global::Absorber.Protocol;
using UnityEngine;

namespace _Absorber.App.Components.Logger.MavUGUI
{
    using TMPro;

    public class MavMessageLoggerUGUI : MonoBehaviour
    {
        private List<MAVLinkMessage> _messageList = new List<MAVLinkMessage>();

        private MemoryStream messageStream = new MemoryStream();

        [SerializeField] private TextMeshProUGUI _textBox;
        [SerializeField] private float _mavUpdateDelay = 0.02f;

        private MavlinkParse mavParser;
        private bool recievingMessages; 

        private CancellationTokenSource cts;

        void Start()
        {
            this.cts = new CancellationTokenSource();


            mavParser = new MavlinkParse(false);
            MavLinkParser(cts.Token);
        }

        private void OnDestroy()
        {
            this.cts.Cancel();
        }

        public void RecieveMavMessage(byte[] data)
        {
            recievingMessages = true;
            ParseMavMessage(data);
        }

        async void MavLinkParser(CancellationToken token)
        {
            // Polls every 500 ms until the first data arrives, then switches to the faster
            // _mavUpdateDelay cycle (0.02 s is 20 ms).
            while (!recievingMessages && !token.IsCancellationRequested) 
            {
                await Task.Delay(500);
            }

            while (!token.IsCancellationRequested)
            {
                await Task.Delay(System.TimeSpan.FromSeconds(_mavUpdateDelay), token);

                foreach(MAVLinkMessage message in _messageList)
                {
                    if(message.msgtypename == "GLOBAL_POSITION_INT")
                    {
                        //Handle Global Position
                        var globalPosMsg = message.ToStructure<mavlink_global_position_int_t>();
                        // The integer fields are scaled as MAVLink defines them: a lat of
                        // 473977420 becomes about 47.39774 degrees, alt in millimetres becomes
                        // metres and hdg in hundredths of a degree becomes degrees.
                        var rtcmMessage = new Position()
                        {
                            Latitude = globalPosMsg.lat / (float)1E7,
                            Longitude = globalPosMsg.lon / (float)1E7,
                            Altitude = globalPosMsg.alt / (float)1000.0,
                            Heading = globalPosMsg.hdg / (float)100.0
                        };

                        _textBox.text = string.Format("{0},{1} | {2} | {3}\n",
                            rtcmMessage.Latitude,
                            rtcmMessage.Longitude,
                            rtcmMessage.Altitude,
                            rtcmMessage.Heading) + _textBox.text;

                        // Newest lines are prepended, so cutting to the first 8192 characters once
                        // past 16384 drops the oldest entries; the cut can end mid-line.
                        if (_textBox.text.Length > 16384)
                        {
                            _textBox.text = _textBox.text.Substring(0, 8192);
                        }
                    }
                }

                // Messages of any other type are dropped here unprocessed.
                _messageList.Clear();
            }
        }

        void ParseMavMessage(byte[] data)
        {
            // Appends the new bytes, then copies only the unread part into a fresh stream: with
            // 100 bytes buffered, 80 read and 50 arriving, the new stream holds 70.
            var readPosition = messageStream.Position;
            messageStream.Position = messageStream.Length;
            messageStream.Write(data);
            messageStream.Position = readPosition;

            MemoryStream readStream = new MemoryStream();
            messageStream.CopyTo(readStream);
            messageStream.Close();

            messageStream = readStream;
            readStream.Position = 0;

            // Parsing continues only while more than 77 unread bytes remain; the rest waits for
            // the next call.
            while (messageStream.Length - messageStream.Position > 77)
            {
                var read = mavParser.ReadPacket(messageStream);
                if (read is not null)  
                {
                    _messageList.Add(read);
                }
            }
        }
    }
}
