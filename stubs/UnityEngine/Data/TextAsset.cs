// Stand-in for Unity's UnityEngine.TextAsset (core module): text or bytes of an asset file.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_Bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes ?? new byte[0];
        }

        internal override void CopyAssetStateTo(Object copy) => ((TextAsset)copy).m_Bytes = (byte[])m_Bytes.Clone();

        public string text
        {
            get
            {
                int offset = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, offset, m_Bytes.Length - offset);
            }
        }

        public byte[] bytes => m_Bytes;

        public long dataSize => m_Bytes.Length;

        public override string ToString() => text;
    }
}
