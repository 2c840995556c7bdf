/*
 * Holds at most one struct value of type T. HasData tells a stored default value apart from an
 * empty clipboard, since GetData returns default(T) in both cases.
 */
namespace _Absorber.Core.Input.Abstract
{
    public class ClipboardBase<T> : IClipboard<T>, IClipboardWrapper where T : struct
    {
        private T _currentData;

        public bool HasData { get; private set; }
        
        public void Clear()
        {
            _currentData = default;
            HasData = false;
        }
        public void SetData(T data)
        {
            _currentData = data;
            HasData = true;
        }
        
        public T GetData()
        {
            return _currentData;
        }

    }
}
