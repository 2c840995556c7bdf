/*
 * Lazily builds lookup tables that link the protobuf message types in CommonReflection to the
 * MessageId and RequestRoutes enums, then uses them to turn raw payload bytes into typed messages.
 * The constructor matches enum member names to descriptor names without regard to case. Every
 * static method goes through the same Lazy instance, so whichever is called first pays for that
 * scan. Unknown ids and malformed bytes come back as a Nack GenericResponse instead of an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Absorber.Protocol;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using UnityEngine;

namespace _Absorber.OsProto
{
    public sealed class OsProtoMessageParser
    {
        /// <summary>
        /// Maps each descriptor name to the enum member named Osproto plus that name, matched
        /// ignoring case; names with no such member map to MessageId.OsprotoIdentification.
        /// </summary>
        private readonly Dictionary<string, MessageId> _messageIds;
        private readonly Dictionary<MessageId, MessageDescriptor> _messageToParserDictionary;
        private readonly Dictionary<RequestRoutes, MessageDescriptor> _requestToParserDictionary;
        private const string ProtocolName = "Osproto";
        private const string RequestFooter = "Request";
        private readonly string[] _messageTopics;

        public static OsProtoMessageParser Instance => LazyParser?.Value;

        private static readonly Lazy<OsProtoMessageParser> LazyParser = new(() => new OsProtoMessageParser());

        private OsProtoMessageParser()
        {
            _messageTopics = CommonReflection.Descriptor.MessageTypes.Select(x => x.Name.ToLower()).ToArray();
            
            _messageIds = CommonReflection.Descriptor.MessageTypes.Select(x => x.Name).ToDictionary(x => x,
                y => Enum.TryParse(ProtocolName + y, true, out MessageId id) ? id : MessageId.OsprotoIdentification);

            _messageToParserDictionary = new Dictionary<MessageId, MessageDescriptor>();
            
            _requestToParserDictionary = new Dictionary<RequestRoutes, MessageDescriptor>();

            // Keys are lowercased so enum and descriptor names meet regardless of case; two
            // descriptor names differing only in case make ToDictionary throw.
            var nameToDescriptorDictionary = CommonReflection.Descriptor.MessageTypes
                .ToDictionary(
                    x => x.Name.ToLower()
                );

            var messageIds = Enum.GetNames(typeof(MessageId));

            foreach (var messageId in messageIds)
            {
                // Strips the seven-character ProtocolName prefix, so OsprotoIdentification becomes
                // identification; a member name shorter than seven characters makes Substring
                // throw.
                var key = messageId.Substring(ProtocolName.Length).ToLower();
                
                // Members without a descriptor are logged and left out, so ParseMessage later hits
                // a lookup error for them and returns a Nack.
                if (!nameToDescriptorDictionary.TryGetValue(key, out var descriptor))
                {
                    Debug.LogWarning($"Missing OsProto Parser for key {key}! Check your protocol versions!");
                    
                    continue;
                }
                
                var id = Enum.Parse<MessageId>(messageId);
                
                _messageToParserDictionary[id] = descriptor;
            }

            var requestRoutes = Enum.GetNames(typeof(RequestRoutes));

            foreach (var requestRoute in requestRoutes)
            {
                // A route name X is looked up under the lowercase of X followed by request.
                var key = (requestRoute + RequestFooter).ToLower();
                
                if (!nameToDescriptorDictionary.TryGetValue(key, out var descriptor))
                {
                    Debug.LogWarning($"Missing OsProto Parser for key {key}! Check your protocol versions!");
                    
                    continue;
                }
                
                var route = Enum.Parse<RequestRoutes>(requestRoute);
                
                _requestToParserDictionary[route] = descriptor;
            }
        }

        /// <summary>
        /// Both a topic with no descriptor (KeyNotFoundException) and unparsable bytes are caught,
        /// so callers must check for a GenericResponse with Result.Nack.
        /// </summary>
        public static IMessage ParseMessage(MessageId topic, byte[] serializedObj)
        {
            try
            {
                return LazyParser.Value._messageToParserDictionary[topic].Parser.ParseFrom(serializedObj);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Invalid message received! Check Osproto Version.\n" + e);

                return new GenericResponse { Description = "Invalid Message", Result = Result.Nack };
            }
        }

        public static IMessage ParseRequest(RequestRoutes route, byte[] serializedObj)
        {
            try
            {
                return LazyParser.Value._requestToParserDictionary[route].Parser.ParseFrom(serializedObj);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Invalid message received! Check Osproto Version.\n" + e);

                return new GenericResponse { Description = "Invalid Message", Result = Result.Nack };
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a message whose descriptor name is not among
        /// CommonReflection's types.
        /// </summary>
        public static MessageId GetMessageId(IMessage message)
            => LazyParser.Value._messageIds[message.Descriptor.Name];
        
        public static string[] GetMessageTopics() => LazyParser.Value._messageTopics;
    }
}
