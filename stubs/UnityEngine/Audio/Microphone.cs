// Stand-in for Unity's UnityEngine.Microphone (audio module): this machine has no microphone device; recording starts nothing.
namespace UnityEngine
{
    public sealed class Microphone
    {
        public static string[] devices => new string[0];

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            Debug.LogError("Microphone: no recording device is available.");
            return null;
        }

        public static void End(string deviceName) { }

        public static bool IsRecording(string deviceName) => false;

        public static int GetPosition(string deviceName) => 0;

        public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq)
        {
            minFreq = 0;
            maxFreq = 0;
        }
    }
}
