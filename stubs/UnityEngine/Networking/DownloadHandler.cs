// Stand-in for Unity's UnityEngine.Networking.DownloadHandler (web request module): receives the response body of a UnityWebRequest.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        protected byte[] m_Data;
        string m_Error;

        public bool isDone { get; private set; }
        public string error => m_Error;
        public byte[] data => GetData();
        public string text => GetText();

        /// <summary>Takes the whole body; returns an error text if the handler could not process it.</summary>
        internal string Receive(byte[] body, UnityWebRequest request)
        {
            m_Data = body;
            try
            {
                m_Error = ProcessBody(body, request);
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            isDone = true;
            CompleteContent();
            return m_Error;
        }

        internal virtual string ProcessBody(byte[] body, UnityWebRequest request)
        {
            // In this stub the whole body reaches ReceiveData in one call after the response has
            // ended, and nothing here calls ReceiveContentLengthHeader; Unity passes the body in
            // chunks as it arrives.
            ReceiveData(body, body.Length);
            return null;
        }

        protected virtual byte[] GetData() => m_Data;

        protected virtual string GetText()
        {
            var d = GetData();
            return d == null ? null : Encoding.UTF8.GetString(d);
        }

        protected virtual bool ReceiveData(byte[] data, int dataLength) => true;

        protected virtual void ReceiveContentLengthHeader(ulong contentLength) { }

        protected virtual void CompleteContent() { }

        protected virtual float GetProgress() => isDone ? 1f : 0f;

        public virtual void Dispose() { }

        protected static T GetCheckedDownloader<T>(UnityWebRequest www) where T : DownloadHandler
        {
            if (www == null) throw new NullReferenceException("Cannot get content from a null UnityWebRequest object");
            if (!www.isDone) throw new InvalidOperationException("Cannot get content from an unfinished UnityWebRequest object");
            if (www.result == UnityWebRequest.Result.ProtocolError) throw new InvalidOperationException(www.error);
            return (T)www.downloadHandler;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer() { }

        public static string GetContent(UnityWebRequest www) => GetCheckedDownloader<DownloadHandlerBuffer>(www).text;
    }
}
