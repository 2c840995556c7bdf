/*
 * The non-generic base lets code check or clear any clipboard without knowing its data type.
 */
using Newtonsoft.Json.Serialization;
using UnityEngine.Serialization;
using Formatting = Newtonsoft.Json.Formatting;

namespace _Absorber.Core.Input.Abstract
{
    public interface IClipboardWrapper
    {
        bool HasData { get; }
        void Clear();
    }
    
    /// <summary>
    /// The struct constraint makes the payload a value type, so GetData hands back a copy.
    /// </summary>
    public interface IClipboard<T> : IClipboardWrapper where T : struct
    {
        void SetData(T data);
        T GetData();
    }
}
