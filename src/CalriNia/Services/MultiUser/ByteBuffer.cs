/*
 * Fixed-size byte array with a write cursor: each Insert overload copies data in at Offset and
 * advances it, and ToArray returns only the bytes before the cursor. Capacity never grows, so
 * writing past the end throws from Buffer.BlockCopy or from the array indexer. Clear only rewinds
 * the cursor and leaves the old bytes in place.
 */
using System;
using System.Linq;

namespace CalriNia.Services.MultiUser
{
    public class ByteBuffer
    {
        #region Members

        private const int SIZEOF_BYTE = 1;

        private readonly byte[] _array;
        private int _offset;
        private readonly int _capacity;

        #endregion //Members

        #region Properties

        public byte[] Array
        {
            get { return _array; }
        }

        public int Offset
        {
            get { return _offset; }
        }

        public int Capacity
        {
            get { return _capacity; }
        }

        #endregion //Properties

        #region Constructor

        public ByteBuffer(int size)
        {
            _offset = 0;
            _array = new byte[size];
            _capacity = size;
        }

        public ByteBuffer(byte[] bytes)
        {
            // The cursor stays at 0, so the copied bytes count as unwritten: ToArray returns an
            // empty array until something is inserted, and inserts overwrite from the start.
            _offset = 0;

            _capacity = bytes.Length;

            _array = new byte[_capacity];
            Buffer.BlockCopy(bytes, 0, _array, _offset, _capacity);
        }

        public ByteBuffer(params byte[][] fields)
        {
            _capacity = fields.Sum(field => field.Length);
            _array = new byte[_capacity];

            // After the loop the cursor sits at the end, so the buffer is full and ToArray returns
            // every field back to back.
            _offset = 0;
            foreach (byte[] field in fields)
            {
                int fieldSize = field.Length;

                Buffer.BlockCopy(field, 0, _array, _offset, fieldSize);
                _offset += fieldSize;
            }
        }

        #endregion //Constructor

        #region Methods

        public void Insert(byte[] source, int count, int sourceOffset = 0)
        {
            Buffer.BlockCopy(source, sourceOffset, _array, _offset, count);
            _offset += count;
        }

        public void Insert(byte[] source)
        {
            var count = source.Length;

            Buffer.BlockCopy(source, 0, _array, _offset, count);
            _offset += count;
        }

        public void Insert(ArraySegment<byte> bytes)
        {
            var count = bytes.Count;

            Buffer.BlockCopy(bytes.Array, bytes.Offset, _array, _offset, count);
            _offset += count;
        }
        
        public void Insert(ByteBuffer toInsert)
        {
            // Copies only the other buffer's written prefix, so a buffer with capacity 10 and
            // offset 4 contributes 4 bytes.
            var count = toInsert._offset;

            Buffer.BlockCopy(toInsert.Array, 0, _array, _offset, count);
            _offset += count;
        }

        public void Insert(byte @byte)
        {
            _array[_offset] = @byte;
            _offset += 1;
        }

        public void Clear()
        {
            _offset = 0;
        }

        public byte[] ToArray()
        {
            var trimmedBytes = new byte[_offset];
            Buffer.BlockCopy(_array,0,trimmedBytes,0,_offset);
            return trimmedBytes;
        }

        public override string ToString()
        {
            // Returns hex pairs joined by hyphens, so bytes 1 and 171 give 01-AB; an empty buffer
            // gives an empty string.
            return BitConverter.ToString(ToArray()) ?? "";
        }

        #endregion //Methods
    }
}
