// Stand-in for Unity's UnityEngine.Networking.UnityWebRequestAsyncOperation (web request module): the operation of SendWebRequest.
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }
    }
}
