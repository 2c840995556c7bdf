/*
 * String constants used as message keys and values for headset and version information, session
 * description offers and answers, and ICE candidate fields.
 */
namespace CalriNia.ARES.Systems.IsarIntegration
{
    internal static class Tokens
    {
        public const string ARES_INFORMATION = "AresInformation";
        public const string ARES_VERSION = "AresVersion";
        public const string HEADSET_TYPE = "HeadsetType";
        /// <summary>
        /// Unlike the other keys, this one has no prefix and is just "Version".
        /// </summary>
        public const string ISAR_VERSION = "Version";

        public const string SDP = "Sdp";
        public const string SDP_TYPE = "Type";
        public const string SDP_TYPE_OFFER = "Offer";
        public const string SDP_TYPE_ANSWER = "Answer";

        public const string ICE_CANDIDATE = "IceCandidate";
        /// <summary>
        /// These two keys are lower-case and hyphenated, unlike the other keys.
        /// </summary>
        public const string ICE_MID = "sdp-mid";
        public const string ICE_MLINE_INDEX = "mline-index";
    }
}
