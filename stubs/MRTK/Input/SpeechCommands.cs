// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.SpeechCommands: a keyword and the action it triggers.
using System;

namespace Microsoft.MixedReality.Toolkit.Input
{
    [Serializable]
    public struct SpeechCommands
    {
        public SpeechCommands(string keyword, MixedRealityInputAction action)
        {
            this.keyword = keyword;
            this.action = action;
        }

        private string keyword;
        private MixedRealityInputAction action;

        public string Keyword => keyword;

        public MixedRealityInputAction Action => action;
    }
}
