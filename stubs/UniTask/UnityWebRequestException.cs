// Stand-in for UniTask's Cysharp.Threading.Tasks.UnityWebRequestException: an awaited web request that ended in a connection, protocol or data error.
using System;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace Cysharp.Threading.Tasks
{
    public class UnityWebRequestException : Exception
    {
        public UnityWebRequestException(UnityWebRequest unityWebRequest)
        {
            UnityWebRequest = unityWebRequest;
            Result = unityWebRequest.result;
            Error = unityWebRequest.error;
            ResponseCode = unityWebRequest.responseCode;
            // Text is read from any download handler, with failures turned into null, whereas
            // UniTask takes it only from a DownloadHandlerBuffer.
            if (unityWebRequest.downloadHandler != null)
            {
                try
                {
                    Text = unityWebRequest.downloadHandler.text;
                }
                catch (Exception)
                {
                    Text = null;
                }
            }
            ResponseHeaders = unityWebRequest.GetResponseHeaders();
        }

        public UnityWebRequest UnityWebRequest { get; }
        public UnityWebRequest.Result Result { get; }
        public string Error { get; }
        public string Text { get; }
        public long ResponseCode { get; }
        public Dictionary<string, string> ResponseHeaders { get; }

        public override string Message => Error + (string.IsNullOrEmpty(Text) ? "" : Environment.NewLine + Text);
    }
}
