/*
 * Listens on two Doozy data-stream signals and relays them as one bool UnityEvent: the mute signal
 * invokes toggleAudioEvent with true, and the unmute signal with false. Handlers are attached in
 * OnEnable and detached in OnDisable, so a disabled component relays nothing.
 */
using static Doozy.Runtime.Signals.StreamId;
using Plugins.Doozy.Runtime.SignalUtility;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.App.Utility.Screenshot
{
    using Serialization = UnityEngine.Serialization;
    
    public class DissonanceSignalListener : MonoBehaviour
    {
        private void OnEnable()
        {
            _muteMicrophone.PingReceived += MuteMicrophone;
            _unmuteMicrophone.PingReceived += UnmuteMicrophone;
        }

        private void OnDisable()
        {
            _muteMicrophone.PingReceived -= MuteMicrophone;
            _unmuteMicrophone.PingReceived -= UnmuteMicrophone;
        }

        private void MuteMicrophone()
        {
            toggleAudioEvent.Invoke(true);
        }

        private void UnmuteMicrophone()
        {
            toggleAudioEvent.Invoke(false);
        }
        
        private readonly SignalProcessor<DataStream> _muteMicrophone = new(DataStream.MuteMicrophone);
        
        private readonly SignalProcessor<DataStream> _unmuteMicrophone = new(DataStream.UnmuteMicrophone);
        
        /// <summary>
        /// FormerlySerializedAs keeps inspector wiring that was saved under the old field name.
        /// </summary>
        [SerializeField, Serialization.FormerlySerializedAs("_toggleAudioEvent")]
        private UnityEvent<bool> toggleAudioEvent = new();
    }
}
