/*
 * Registers an empty method to run at Unity runtime load; it performs no work.
 */
namespace __GEN
{
    internal class NetworkVariableSerializationHelper
    {
        [UnityEngine.RuntimeInitializeOnLoadMethod]
        internal static void InitializeSerialization()
        {
        }
    }
}
