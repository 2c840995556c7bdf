// Stand-in for Unity.Collections.FixedStringMethods (com.unity.collections): UTF-8 copy/append helpers for fixed strings.
using System;
using System.Text;

namespace Unity.Collections
{
    public static class FixedStringMethods
    {
        /// <summary>Copies as many whole UTF-8 characters of s as fit; reports Truncation if some did not.</summary>
        public static unsafe CopyError CopyFromTruncated<T>(ref this T fs, string s) where T : unmanaged, INativeList<byte>, IUTF8Bytes
        {
            s ??= string.Empty;
            var bytes = Encoding.UTF8.GetBytes(s);
            var capacity = fs.Capacity;
            var length = bytes.Length;
            var error = CopyError.None;
            if (length > capacity)
            {
                length = capacity;
                // Never cut a multi-byte character in half.
                while (length > 0 && (bytes[length] & 0xC0) == 0x80)
                    length--;
                error = CopyError.Truncation;
            }
            fs.TryResize(length, NativeArrayOptions.UninitializedMemory);
            var ptr = fs.GetUnsafePtr();
            for (var i = 0; i < length; i++)
                ptr[i] = bytes[i];
            return error;
        }

        public static CopyError CopyFrom<T>(ref this T fs, string s) where T : unmanaged, INativeList<byte>, IUTF8Bytes
        {
            if (s != null && Encoding.UTF8.GetByteCount(s) > fs.Capacity)
                return CopyError.Truncation;
            return CopyFromTruncated(ref fs, s);
        }

        public static unsafe FormatError Append<T>(ref this T fs, string s) where T : unmanaged, INativeList<byte>, IUTF8Bytes
        {
            var bytes = Encoding.UTF8.GetBytes(s ?? string.Empty);
            var start = fs.Length;
            if (start + bytes.Length > fs.Capacity)
                return FormatError.Overflow;
            fs.TryResize(start + bytes.Length, NativeArrayOptions.UninitializedMemory);
            var ptr = fs.GetUnsafePtr();
            for (var i = 0; i < bytes.Length; i++)
                ptr[start + i] = bytes[i];
            return FormatError.None;
        }

        public static unsafe string ConvertToString<T>(this T fs) where T : unmanaged, INativeList<byte>, IUTF8Bytes
        {
            return Encoding.UTF8.GetString(fs.GetUnsafePtr(), fs.Length);
        }
    }
}
