// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.SpeechEventData: a recognized speech keyword.
using System;
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class SpeechEventData : BaseInputEventData
    {
        public SpeechEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public TimeSpan PhraseDuration { get; private set; }

        public DateTime PhraseStartTime { get; private set; }

        public SpeechCommands Command { get; private set; }

        public RecognitionConfidenceLevel Confidence { get; private set; }

        public void Initialize(IMixedRealityInputSource inputSource, RecognitionConfidenceLevel confidence,
            TimeSpan phraseDuration, DateTime phraseStartTime, SpeechCommands command)
        {
            BaseInitialize(inputSource, command.Action);
            Confidence = confidence;
            PhraseDuration = phraseDuration;
            PhraseStartTime = phraseStartTime;
            Command = command;
        }
    }
}
