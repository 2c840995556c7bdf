// Stand-in for Unity's UnityEngine.Serialization.FormerlySerializedAsAttribute (core module): an old field name; JsonUtility also reads it.
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        readonly string m_oldName;

        public FormerlySerializedAsAttribute(string oldName) { m_oldName = oldName; }

        public string oldName => m_oldName;
    }
}
