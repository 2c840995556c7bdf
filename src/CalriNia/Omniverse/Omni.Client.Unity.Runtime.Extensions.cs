/*
 * Exposes a native OmniClientContent buffer as a byte span over the same memory, without copying
 * it, and refuses sizes beyond Span's int length limit.
 */
using System;
using CalriNia.Omniverse;
using Omniverse.Interop;

namespace CalriNia.Omniverse
{
    static class OmniClientContentExtensions
    {
        public static unsafe Span<byte> AsSpan(this OmniClientContent content)
        {
            if (content.size > int.MaxValue)
            {
                throw new Exception("Can't create Span longer than int.MaxValue");
            }
            return new Span<byte>(content.buffer, (int)content.size);
        }
    }    
}
