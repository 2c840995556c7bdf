/*
 * Converts numbers, booleans, chars, strings, enums, DateTime, TimeSpan, Type, dictionaries,
 * ISynchronizable objects and common Unity value types, plus arrays of most of them, to byte
 * arrays, and reads them back from an ArraySegment<byte>. Every Read method starts at the
 * segment's offset and then shifts the segment past the bytes it consumed, so calls must run in
 * the same order as the matching ToBytes calls. Collections are written as a four-byte element
 * count followed by the elements, and strings and type names as a four-byte UTF-8 byte length
 * followed by the bytes. ParameterToBytes and BytesToParameter put a one-byte SynchronizableTypes
 * tag in front of each value so untyped objects can travel, and ArgsToBytes and BytesToArgs wrap a
 * whole object array behind a leading count. The Unity converters share per-instance scratch
 * arrays, so calls on one instance that use the same buffer must not overlap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CalriNia.VeldeLin.Utilities.ArraySegmentUtils;
using CalriNia.VeldeLin.Utilities.EnumUtils;
using CalriNia.Services.MultiUser;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CalriNia.VeldeLin.Definitions.Serialization
{
    /// <summary>
    /// Allows serialization of memory
    /// </summary>
    public class BinarySerializationProvider
    {
        /// <summary>
        /// All synchronizable types
        /// </summary>
        private enum SynchronizableTypes : byte
        {
            /// <summary>
            /// Members get implicit consecutive values from zero (Byte 0, ByteArray 1, Bool 2,
            /// BoolArray 3, and so on), and that byte-sized value is the tag written in front of
            /// every parameter. Inserting, removing or reordering a member changes the tag of every
            /// later member, so bytes written under the old order would then decode as the wrong
            /// type.
            /// </summary>
            Byte,
            ByteArray,

            Bool,
            BoolArray,

            Short,
            ShortArray,
            UShort,
            UShortArray,

            /// <summary>
            /// Counting from Byte = 0, Int gets tag 8 and IntArray tag 9, so a boxed int parameter
            /// is sent as the byte 8 followed by its four value bytes.
            /// </summary>
            Int,
            IntArray,
            UInt,
            UIntArray,

            Long,
            LongArray,
            ULong,
            ULongArray,

            Float,
            FloatArray,
            Double,
            DoubleArray,

            Char,
            CharArray,

            /// <summary>
            /// String is tag 22 and StringArray tag 23. These are the values used in the
            /// ArgsToBytes worked example.
            /// </summary>
            String,
            StringArray,

            /// <summary>
            /// ENUM (tag 24) covers every enum type. Its payload starts with the enum's
            /// assembly-qualified type name, written by ToBytesDynamic, so the reader rebuilds the
            /// concrete enum from the data alone.
            /// </summary>
            ENUM,

            DataTime,
            DataTimeArray,

            TimeSpan,
            TimeSpanArray,

            Type,
            TypeArray,

            /// <summary>
            /// Dictionary is registered in _typeToByte under the open generic Dictionary&lt;,&gt;,
            /// while ParameterToBytes looks types up by a value's exact runtime type.
            /// </summary>
            Dictionary,

            /// <summary>
            /// ISynchronizable (tag 32) is followed by the object's type name and then the object's
            /// own bytes, so the reader can create the right class before letting it read itself.
            /// </summary>
            ISynchronizable,
            ISynchronizableArray,

            Vector2,
            Vector2Array,
            Vector2Int,
            Vector2IntArray,

            Vector3,
            Vector3Array,
            Vector3Int,
            Vector3IntArray,

            Quaternion,
            QuaternionArray,

            Vector4,
            Vector4Array,

            Rect,
            RectArray,
            RectInt,
            RectIntArray,

            Bounds,
            BoundsArray,
            BoundsInt,
            BoundsIntArray,

            Ray,
            RayArray,
            Ray2D,
            Ray2DArray,

            Matrix4x4,
            Matrix4x4Array,

            Color,
            ColorArray,

            Pose,
            PoseArray,
            Plane,
            PlaneArray,
            Resolution,
            ResolutionArray
        }

        /// <summary>
        /// These cached Type objects are compared with == against runtime types and enum underlying
        /// types in the enum converters and in ParameterToBytes. A given type has a single runtime
        /// Type instance, so the comparison matches that exact type only, never a derived one.
        /// </summary>
        private readonly Type TYPEOF_BYTE = typeof(byte);
        private readonly Type TYPEOF_BYTE_ARRAY = typeof(byte[]);

        private readonly Type TYPEOF_BOOL = typeof(bool);
        private readonly Type TYPEOF_BOOL_ARRAY = typeof(bool[]);

        private readonly Type TYPEOF_SHORT = typeof(short);
        private readonly Type TYPEOF_SHORT_ARRAY = typeof(short[]);
        private readonly Type TYPEOF_USHORT = typeof(ushort);
        private readonly Type TYPEOF_USHORT_ARRAY = typeof(ushort[]);

        private readonly Type TYPEOF_INT = typeof(int);
        private readonly Type TYPEOF_INT_ARRAY = typeof(int[]);
        private readonly Type TYPEOF_UINT = typeof(uint);
        private readonly Type TYPEOF_UINT_ARRAY = typeof(uint[]);

        private readonly Type TYPEOF_LONG = typeof(long);
        private readonly Type TYPEOF_LONG_ARRAY = typeof(long[]);
        private readonly Type TYPEOF_ULONG = typeof(ulong);
        private readonly Type TYPEOF_ULONG_ARRAY = typeof(ulong[]);

        private readonly Type TYPEOF_FLOAT = typeof(float);
        private readonly Type TYPEOF_FLOAT_ARRAY = typeof(float[]);
        private readonly Type TYPEOF_DOUBLE = typeof(double);
        private readonly Type TYPEOF_DOUBLE_ARRAY = typeof(double[]);

        private readonly Type TYPEOF_CHAR = typeof(char);
        private readonly Type TYPEOF_CHAR_ARRAY = typeof(char[]);

        private readonly Type TYPEOF_STRING = typeof(string);
        private readonly Type TYPEOF_STRING_ARRAY = typeof(string[]);

        private readonly Type TYPEOF_DATETIME = typeof(DateTime);
        private readonly Type TYPEOF_DATETIME_ARRAY = typeof(DateTime[]);

        private readonly Type TYPEOF_TIMESPAN = typeof(TimeSpan);
        private readonly Type TYPEOF_TIMESPAN_ARRAY = typeof(TimeSpan[]);

        private readonly Type TYPEOF_TYPE = typeof(Type);
        private readonly Type TYPEOF_TYPE_ARRAY = typeof(Type[]);

        // An helper array for data transfer in byte
        private readonly float[] _floatBufferVector2 = new float[VECTOR2_COMPONENTS];
        /// <summary>
        /// Each scratch array holds one value's components. A ToBytes call fills it and
        /// block-copies it into a freshly allocated byte array, and a Read call block-copies raw
        /// bytes into it before building the struct. Its contents therefore only matter for the
        /// duration of one call, and the array is reused on the next.
        /// </summary>
        private readonly int[] _intBufferVector2Int = new int[VECTOR2_COMPONENTS];

        private readonly float[] _floatBufferVector3 = new float[VECTOR3_COMPONENTS];
        private readonly int[] _intBufferVector3Int = new int[VECTOR3_COMPONENTS];
        private readonly float[] _floatBufferQuaternion = new float[QUATERNION_COMPONENTS];
        private readonly float[] _floatBufferVector4 = new float[VECTOR4_COMPONENTS];

        private readonly float[] _floatBufferRect = new float[RECT_COMPONENTS];
        private readonly int[] _intBufferRectInt = new int[RECT_COMPONENTS];

        /// <summary>
        /// Bounds and BoundsInt need six components: three for the center or position and three for
        /// the size.
        /// </summary>
        private readonly float[] _floatBufferBounds = new float[6];
        private readonly int[] _intBufferBoundsInt = new int[6];

        /// <summary>
        /// Ray stores origin and direction as three floats each, six in all. Ray2D stores two
        /// floats each, four in all.
        /// </summary>
        private readonly float[] _floatBufferRay = new float[6];
        private readonly float[] _floatBufferRay2D = new float[4];

        private readonly float[] _floatBufferMatrix4X4 = new float[MATRIX4_X4_COMPONENTS];

        private readonly float[] _floatBufferColor = new float[COLOR_COMPONENTS];

        /// <summary>
        /// Pose conversions fill and copy only the first seven floats: position x, y, z, then
        /// rotation x, y, z, w. That is 28 bytes, matching SIZEOF_POSE.
        /// </summary>
        private readonly float[] _floatBufferPose = new float[28];

        /// <summary>
        /// Plane uses four floats: the normal's x, y and z, then the distance.
        /// </summary>
        private readonly float[] _floatBufferPlane = new float[4];

        /// <summary>
        /// Holds three ints: a Resolution's width, height and refreshRate, 12 bytes in all.
        /// </summary>
        private readonly int[] _floatBufferResolution = new int[3];

        #region Constants

        /// <summary>
        /// The number of bytes a byte object consists of.
        /// </summary>
        private const int SIZEOF_BYTE = sizeof(System.Byte); //1

        /// <summary>
        /// The number of bytes a boolean object consists of.
        /// </summary>
        private const int SIZEOF_BOOL = sizeof(System.Boolean); //1

        /// <summary>
        /// The number of bytes a short object consists of.
        /// </summary>
        private const int SIZEOF_SHORT = sizeof(short); //2

        /// <summary>
        /// The number of bytes a ushort object consists of.
        /// </summary>
        private const int SIZEOF_USHORT = sizeof(ushort); //2

        /// <summary>
        /// The number of bytes a integer object consists of.
        /// </summary>
        private const int SIZEOF_INT = sizeof(System.Int32); //4

        /// <summary>
        /// The number of bytes a unsigned integer object consists of.
        /// </summary>
        private const int SIZEOF_UINT = sizeof(System.UInt32); //4

        /// <summary>
        /// The number of bytes a long object consists of.
        /// </summary>
        private const int SIZEOF_LONG = sizeof(System.Int64); //8

        /// <summary>
        /// The number of bytes a unsigned long object consists of.
        /// </summary>
        private const int SIZEOF_ULONG = sizeof(System.UInt64); //8

        /// <summary>
        /// The number of bytes a float object consists of.
        /// </summary>
        private const int SIZEOF_FLOAT = sizeof(System.Single); //4

        /// <summary>
        /// The number of bytes a double object consists of.
        /// </summary>
        private const int SIZEOF_DOUBLE = sizeof(System.Double); //8

        /// <summary>
        /// The number of bytes a char object consists of.,
        /// </summary>
        private const int SIZEOF_CHAR = sizeof(System.Char); //2

        /// <summary>
        /// The number of bytes a enum object consists of.
        /// </summary>
        private const int SIZEOF_ENUM_INT = sizeof(Int32); //4

        /// <summary>
        /// The number of bytes a enum object consists of.
        /// </summary>
        private const int SIZEOF_ENUM_BYTE = sizeof(byte); //1

        /// <summary>
        /// The number of bytes a <see cref="DateTime"/> object cosists of.
        /// </summary>
        private const int SIZEOF_DATE_TIME = sizeof(Int64); // 8

        /// <summary>
        /// The number of bytes a <see cref="TimeSpan"/> object cosists of.
        /// </summary>
        private const int SIZEOF_TIME_SPAN = sizeof(Int64); // 8

        #region Unity Types

        /// <summary>
        /// The number of bytes a Vector2 object consists of.
        /// </summary>
        private const int SIZEOF_VECTOR2 = sizeof(Single) * VECTOR2_COMPONENTS; //8

        /// <summary>
        /// The number of components of a Vector2 object.
        /// </summary>
        private const int VECTOR2_COMPONENTS = 2;

        /// <summary>
        /// The number of bytes a Vector2Int object consists of.
        /// </summary>
        private const int SIZEOF_VECTOR2_INT = sizeof(Int32) * VECTOR2_COMPONENTS; //8

        /// <summary>
        /// The number of components of a Vector3 object.
        /// </summary>
        private const int VECTOR3_COMPONENTS = 3;

        /// <summary>
        /// The number of bytes a Vector3 object consists of.
        /// </summary>
        private const int SIZEOF_VECTOR3 = sizeof(Single) * VECTOR3_COMPONENTS; //12

        /// <summary>
        /// The number of bytes a Vector3Int object consists of.
        /// </summary>
        private const int SIZEOF_VECTOR3_INT = sizeof(Int32) * VECTOR3_COMPONENTS; //12

        /// <summary>
        /// The number of components of a Quaternion object.
        /// </summary>
        private const int QUATERNION_COMPONENTS = 4;

        /// <summary>
        /// The number of bytes a Quaternion object consists of.
        /// </summary>
        private const int SIZEOF_QUATERNION = sizeof(Single) * QUATERNION_COMPONENTS; //16

        /// <summary>
        /// The number of components of a Vector4 object.
        /// </summary>
        private const int VECTOR4_COMPONENTS = 4;

        /// <summary>
        /// The number of bytes a Vector4 object consists of.
        /// </summary>
        private const int SIZEOF_VECTOR4 = sizeof(Single) * VECTOR4_COMPONENTS; //16

        /// <summary>
        /// The number of components of a Rect object.
        /// </summary>
        private const int RECT_COMPONENTS = 4;

        /// <summary>
        /// The number of bytes a Rect object consists of.
        /// </summary>
        private const int SIZEOF_RECT = sizeof(Single) * RECT_COMPONENTS; //16

        /// <summary>
        /// The number of bytes a RectInt object consists of.
        /// </summary>
        private const int SIZEOF_RECT_INT = sizeof(Int32) * RECT_COMPONENTS; //16

        /// <summary>
        /// The number of bytes a Bounds object consists of.
        /// </summary>
        private const int SIZEOF_BOUNDS = (sizeof(Single) * VECTOR3_COMPONENTS) + (sizeof(float) * VECTOR3_COMPONENTS); //24

        /// <summary>
        /// The number of bytes a BoundsInt object consists of.
        /// </summary>
        private const int SIZEOF_BOUNDS_INT = (sizeof(Int32) * VECTOR3_COMPONENTS) + (sizeof(int) * VECTOR3_COMPONENTS); //24

        /// <summary>
        /// The number of bytes a Ray object consists of.
        /// </summary>
        private const int SIZEOF_RAY = (sizeof(Single) * VECTOR3_COMPONENTS) + (sizeof(float) * VECTOR3_COMPONENTS); //24

        /// <summary>
        /// The number of bytes a Ray2D object consists of.
        /// </summary>
        private const int SIZEOF_RAY_2D = (sizeof(Single) * VECTOR2_COMPONENTS) + (sizeof(float) * VECTOR2_COMPONENTS); //16

        /// <summary>
        /// The number of components of a Matrix4x4 object.
        /// </summary>
        private const int MATRIX4_X4_COMPONENTS = 16;

        /// <summary>
        /// The number of bytes a Matrix4x4 object consists of.
        /// </summary>
        private const int SIZEOF_MATRIX4_X4 = sizeof(Single) * MATRIX4_X4_COMPONENTS; //64

        /// <summary>
        /// The number of components of a Color object.
        /// </summary>
        private const int COLOR_COMPONENTS = 4;

        /// <summary>
        /// The number of bytes a Color object consists of.
        /// </summary>
        private const int SIZEOF_COLOR = sizeof(Single) * COLOR_COMPONENTS; //16

        /// <summary>
        /// The number of bytes a Pose object consists of.
        /// </summary>
        private const int SIZEOF_POSE = (sizeof(Single) * VECTOR3_COMPONENTS) + (sizeof(Single) * QUATERNION_COMPONENTS); //28

        /// <summary>
        /// The number of bytes a Plane object consists of.
        /// </summary>
        private const int SIZEOF_PLANE = sizeof(float) * VECTOR4_COMPONENTS; //16

        /// <summary>
        /// The number of bytes a Resolution object consists of.
        /// </summary>
        private const int SIZEOF_RESOLUTION = (sizeof(Int32) * VECTOR3_COMPONENTS); //12

        #endregion Unity Types

        // Setup a mapping for a faster way to find the synchronizable type
        private static readonly Dictionary<Type, SynchronizableTypes> _typeToByte = new Dictionary<Type, SynchronizableTypes>
        {
            {typeof(byte), SynchronizableTypes.Byte},
            {typeof(byte[]), SynchronizableTypes.ByteArray},

            {typeof(bool), SynchronizableTypes.Bool},
            {typeof(bool[]), SynchronizableTypes.BoolArray},

            {typeof(short), SynchronizableTypes.Short},
            {typeof(short[]), SynchronizableTypes.ShortArray},
            {typeof(ushort), SynchronizableTypes.UShort},
            {typeof(ushort[]), SynchronizableTypes.UShortArray},

            {typeof(int), SynchronizableTypes.Int},
            {typeof(int[]), SynchronizableTypes.IntArray},
            {typeof(uint), SynchronizableTypes.UInt},
            {typeof(uint[]), SynchronizableTypes.UIntArray},

            {typeof(long), SynchronizableTypes.Long},
            {typeof(long[]), SynchronizableTypes.LongArray},
            {typeof(ulong), SynchronizableTypes.ULong},
            {typeof(ulong[]), SynchronizableTypes.ULongArray},

            {typeof(float), SynchronizableTypes.Float},
            {typeof(float[]), SynchronizableTypes.FloatArray},
            {typeof(double), SynchronizableTypes.Double},
            {typeof(double[]), SynchronizableTypes.DoubleArray},

            {typeof(char), SynchronizableTypes.Char},
            {typeof(char[]), SynchronizableTypes.CharArray},

            {typeof(string), SynchronizableTypes.String},
            {typeof(string[]), SynchronizableTypes.StringArray},

            {typeof(Enum), SynchronizableTypes.ENUM},

            {typeof(DateTime), SynchronizableTypes.DataTime},
            {typeof(DateTime[]), SynchronizableTypes.DataTimeArray},

            {typeof(TimeSpan), SynchronizableTypes.TimeSpan},
            {typeof(TimeSpan[]), SynchronizableTypes.TimeSpanArray},

            {typeof(Type), SynchronizableTypes.Type},
            {typeof(Type[]), SynchronizableTypes.TypeArray},

            {typeof(Dictionary<,>), SynchronizableTypes.Dictionary},

            {typeof(ISynchronizable), SynchronizableTypes.ISynchronizable},
            {typeof(ISynchronizable[]), SynchronizableTypes.ISynchronizableArray},

            {typeof(Vector2), SynchronizableTypes.Vector2},
            {typeof(Vector2[]), SynchronizableTypes.Vector2Array},
            {typeof(Vector2Int), SynchronizableTypes.Vector2Int},
            {typeof(Vector2Int[]), SynchronizableTypes.Vector2IntArray},

            {typeof(Vector3), SynchronizableTypes.Vector3},
            {typeof(Vector3[]), SynchronizableTypes.Vector3Array},
            {typeof(Vector3Int), SynchronizableTypes.Vector3Int},
            {typeof(Vector3Int[]), SynchronizableTypes.Vector3IntArray},

            {typeof(Quaternion), SynchronizableTypes.Quaternion},
            {typeof(Quaternion[]), SynchronizableTypes.QuaternionArray},
            {typeof(Vector4), SynchronizableTypes.Vector4},
            {typeof(Vector4[]), SynchronizableTypes.Vector4Array},

            {typeof(Rect), SynchronizableTypes.Rect},
            {typeof(Rect[]), SynchronizableTypes.RectArray},
            {typeof(RectInt), SynchronizableTypes.RectInt},
            {typeof(RectInt[]), SynchronizableTypes.RectIntArray},

            {typeof(Bounds), SynchronizableTypes.Bounds},
            {typeof(Bounds[]), SynchronizableTypes.BoundsArray},
            {typeof(BoundsInt), SynchronizableTypes.BoundsInt},
            {typeof(BoundsInt[]), SynchronizableTypes.BoundsIntArray},

            {typeof(Ray), SynchronizableTypes.Ray},
            {typeof(Ray[]), SynchronizableTypes.RayArray},
            {typeof(Ray2D), SynchronizableTypes.Ray2D},
            {typeof(Ray2D[]), SynchronizableTypes.Ray2DArray},

            {typeof(Matrix4x4), SynchronizableTypes.Matrix4x4},
            {typeof(Matrix4x4[]), SynchronizableTypes.Matrix4x4Array},

            {typeof(Color), SynchronizableTypes.Color},
            {typeof(Color[]), SynchronizableTypes.ColorArray},

            {typeof(Pose), SynchronizableTypes.Pose},
            {typeof(Pose[]), SynchronizableTypes.PoseArray},
            {typeof(Plane), SynchronizableTypes.Plane},
            {typeof(Plane[]), SynchronizableTypes.PlaneArray},
            {typeof(Resolution), SynchronizableTypes.Resolution},
            {typeof(Resolution[]), SynchronizableTypes.ResolutionArray}
        };

        // Here we have a list of all allowed types for synchronization
        private static readonly HashSet<Type> _supportedTypes = new HashSet<Type>(new[]
        {
            typeof(byte),
            typeof(byte[]),

            typeof(bool),
            typeof(bool[]),

            typeof(short),
            typeof(short[]),
            typeof(ushort),
            typeof(ushort[]),

            typeof(int),
            typeof(int[]),
            typeof(uint),
            typeof(uint[]),

            typeof(long),
            typeof(long[]),
            typeof(ulong),
            typeof(ulong[]),

            typeof(float),
            typeof(float[]),
            typeof(double),
            typeof(double[]),

            typeof(char),
            typeof(char[]),

            typeof(string),
            typeof(string[]),

            typeof(Enum),
            typeof(Enum[]),

            typeof(DateTime),
            typeof(DateTime[]),

            typeof(TimeSpan),
            typeof(TimeSpan[]),

            typeof(Type),
            typeof(Type[]),

            typeof(ISynchronizable),
            typeof(Dictionary<,>),

            typeof(Vector2),
            typeof(Vector2[]),
            typeof(Vector2Int),
            typeof(Vector2Int[]),

            typeof(Vector3),
            typeof(Vector3[]),
            typeof(Vector3Int),
            typeof(Vector3Int[]),

            typeof(Quaternion),
            typeof(Quaternion[]),
            typeof(Vector4),
            typeof(Vector4[]),

            typeof(Rect),
            typeof(Rect[]),
            typeof(RectInt),
            typeof(RectInt[]),

            typeof(Bounds),
            typeof(Bounds[]),
            typeof(BoundsInt),
            typeof(BoundsInt[]),

            typeof(Ray),
            typeof(Ray[]),
            typeof(Ray2D),
            typeof(Ray2D[]),

            typeof(Matrix4x4),
            typeof(Matrix4x4[]),

            typeof(Color),
            typeof(Color[]),

            typeof(Pose),
            typeof(Pose[]),
            typeof(Plane),
            typeof(Plane[]),
            typeof(Resolution),
            typeof(Resolution[]),
        });

        #endregion Constants

        /// <summary>
        /// The size in bytes of the bytes object -> 1
        /// </summary>
        public int SizeofByte => SIZEOF_BYTE;

        /// <summary>
        /// Converts the given byte collection to a byte array.
        /// Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
        /// Using a custom provided implementation of <see cref="ICollection{T}"/> would offer an improvement.
        /// </summary>
        /// <param name="input">The source bytes.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<byte> input)
        {
            // The layout is a four-byte count followed by the raw bytes. For example, three bytes
            // become a 7-byte array holding the int 3 and then the three bytes, which
            // ReadByteArray(ref) reads back.
            int length = input.Count;
            byte[] data = new byte[SIZEOF_INT + length];
            // ToBytes(int) produces exactly SIZEOF_INT bytes in the platform's byte order, and
            // they fill the first four slots ahead of the payload.
            Buffer.BlockCopy(ToBytes(length), 0, data, 0, SIZEOF_INT);

            //Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
            //Using a custom provided implementation of ICollection<byte> would offer an improvement
            Buffer.BlockCopy(input.ToArray(), 0, data, SIZEOF_INT, length);
            return data;
        }

        /// <summary>
        /// Reads the bytes to a byte.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A byte.</returns>
        public byte ReadByte(ref ArraySegment<byte> bytes)
        {
            // Reads the byte at the current offset directly, with no length prefix. This matches
            // the single byte ParameterToBytes writes for a byte parameter.
            byte r = bytes.Array[bytes.Offset];
            // Every reader shifts the segment by the bytes it consumed, so the next reader starts
            // right after this value. Without the shift, the next call would read this byte again.
            bytes.Shift(SIZEOF_BYTE);
            return r;
        }

        /// <summary>
        /// Reads the bytes to a byte array.
        /// <remarks>Count of the byte array has to be known for this method (not like ToBytes array with count) - use the other method ReadByteArray(ArraySegment) respectively!</remarks>
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <param name="count">The count of the byte array being read.</param>
        /// <returns>A byte array.</returns>
        public byte[] ReadByteArray(ref ArraySegment<byte> bytes, int count)
        {
            // No prefix is read here, so the caller must already know count, for example from a
            // fixed-size field. A count of 0 yields an empty array and shifts nothing.
            byte[] result = new byte[count];
            // Buffer.BlockCopy checks bounds against the underlying array, not bytes.Count. It
            // throws ArgumentException only when fewer than count bytes remain in the whole array
            // after the offset.
            Buffer.BlockCopy(bytes.Array, bytes.Offset, result, 0, count);
            bytes.Shift(count);
            return result;
        }

        /// <summary>
        /// Reads the bytes to a byte array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A byte array.</returns>
        public byte[] ReadByteArray(ref ArraySegment<byte> bytes)
        {
            // Reads the four-byte count written by ToBytes(ICollection<byte>) or by the byte[]
            // branch of ParameterToBytes, then copies exactly that many bytes.
            int count = ReadInt(ref bytes);
            byte[] result = new byte[count];
            Buffer.BlockCopy(bytes.Array, bytes.Offset, result, 0, count);
            bytes.Shift(count);
            return result;
        }

        /// <summary>
        /// The size in bytes of the boolean object -> 1
        /// </summary>
        public int SizeofBool => SIZEOF_BOOL;

        /// <summary>
        /// Converts the given boolean to bytes.
        /// </summary>
        /// <param name="input">A boolean.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(bool input)
        {
            // BitConverter.GetBytes(bool) returns a single byte, 1 for true and 0 for false, which
            // matches SIZEOF_BOOL.
            return BitConverter.GetBytes(input);
        }

        /// <summary>
        /// Converts the given boolean collection to a byte array.
        /// Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
        /// Using a custom provided implementation of <see cref="ICollection{T}"/> would offer an improvement.
        /// </summary>
        /// <param name="input">The source booleans.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<bool> input)
        {
            // Same layout as the byte version: the count, then one byte per bool. Buffer.BlockCopy
            // copies the bool array's one-byte elements as they are.
            int length = input.Count;
            byte[] data = new byte[SIZEOF_INT + length];
            Buffer.BlockCopy(ToBytes(length), 0, data, 0, SIZEOF_INT);

            //Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
            //Using a custom provided implementation of ICollection<byte> would offer an improvement
            Buffer.BlockCopy(input.ToArray(), 0, data, SIZEOF_INT, length);
            return data;
        }

        /// <summary>
        /// Converts the given bytes to an boolean.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A boolean.</returns>
        public bool ReadBool(ref ArraySegment<byte> bytes)
        {
            // BitConverter.ToBoolean returns true for any nonzero byte, so only a 0 byte decodes
            // as false.
            bool result = BitConverter.ToBoolean(bytes.Array, bytes.Offset);
            bytes.Shift(SIZEOF_BOOL);
            return result;
        }

        /// <summary>
        /// Converts the given bytes to a boolean array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A boolean array.</returns>
        public bool[] ReadBoolArray(ref ArraySegment<byte> bytes)
        {
            // After the count prefix, each bool takes one byte, so the byte length to copy and
            // skip equals count. Three bools move the segment 4 + 3 = 7 bytes in total.
            int count = ReadInt(ref bytes);
            bool[] result = new bool[count];
            Buffer.BlockCopy(bytes.Array, bytes.Offset, result, 0, count);
            bytes.Shift(count);
            return result;
        }

        /// <summary>
        /// The size in bytes of the short object -> 2
        /// </summary>
        public int SizeofShort => SIZEOF_SHORT;

        /// <summary>
        /// Converts the given short to bytes.
        /// </summary>
        /// <param name="input">A short.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(short input) => BitConverter.GetBytes(input);

        /// <summary>
        /// Converts the given short collection to a byte array.
        /// Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
        /// Using a custom provided implementation of <see cref="ICollection{T}"/> would offer an improvement.
        /// </summary>
        /// <param name="input">The source shorts.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<short> input)
        {
            int length = input.Count;
            // The size is the four-byte count plus two bytes per short. For example, {1, -1} gives
            // 4 + 2 * 2 = 8 bytes.
            byte[] data = new byte[SIZEOF_INT + (SIZEOF_SHORT * length)];
            // The count fills bytes 0 to 3, so the element bytes start at offset SIZEOF_INT.
            Buffer.BlockCopy(ToBytes(length), 0, data, 0, SIZEOF_INT);

            //Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
            //Using a custom provided implementation of ICollection<byte> would offer an improvement
            Buffer.BlockCopy(input.ToArray(), 0, data, SIZEOF_INT, SIZEOF_SHORT * length);
            return data;
        }

        /// <summary>
        /// Converts the given bytes to an short.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A short.</returns>
        public short ReadShort(ref ArraySegment<byte> bytes)
        {
            // Reads two bytes at the offset with BitConverter, the same byte order that
            // ToBytes(short) wrote.
            short r = BitConverter.ToInt16(bytes.Array, bytes.Offset);
            bytes.Shift(SIZEOF_SHORT);
            return r;
        }

        /// <summary>
        /// Converts the given bytes to a short array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A short array.</returns>
        public short[] ReadShortArray(ref ArraySegment<byte> bytes)
        {
            // BlockCopy counts bytes, not elements, so count shorts need SIZEOF_SHORT * count
            // bytes. A count of 3 copies and skips 6 bytes after the 4-byte prefix.
            int count = ReadInt(ref bytes);
            short[] result = new short[count];
            Buffer.BlockCopy(bytes.Array, bytes.Offset, result, 0, SIZEOF_SHORT * count);
            bytes.Shift(SIZEOF_SHORT * count);
            return result;
        }

        /// <summary>
        /// The size in bytes of the ushort object -> 2
        /// </summary>
        public int SizeofUshort => SIZEOF_USHORT;

        /// <summary>
        /// Converts the given ushort to bytes.
        /// </summary>
        /// <param name="input">A ushort.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ushort input) => BitConverter.GetBytes(input);

        /// <summary>
        /// Converts the given ushort collection to a byte array.
        /// Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
        /// Using a custom provided implementation of <see cref="ICollection{T}"/> would offer an improvement.
        /// </summary>
        /// <param name="input">The source ushorts.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<ushort> input)
        {
            int length = input.Count;
            // Two bytes per ushort follow the count. The raw copy keeps each value's bit pattern
            // unchanged.
            byte[] data = new byte[SIZEOF_INT + (SIZEOF_USHORT * length)];
            Buffer.BlockCopy(ToBytes(length), 0, data, 0, SIZEOF_INT);

            //Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
            //Using a custom provided implementation of ICollection<byte> would offer an improvement
            Buffer.BlockCopy(input.ToArray(), 0, data, SIZEOF_INT, SIZEOF_USHORT * length);
            return data;
        }

        /// <summary>
        /// Converts the given bytes to an ushort.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A ushort.</returns>
        public ushort ReadUShort(ref ArraySegment<byte> bytes)
        {
            ushort r = BitConverter.ToUInt16(bytes.Array, bytes.Offset);
            bytes.Shift(SIZEOF_USHORT);
            return r;
        }

        /// <summary>
        /// Converts the given bytes to a ushort array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A ushort array.</returns>
        public ushort[] ReadUShortArray(ref ArraySegment<byte> bytes)
        {
            // Same count-then-block-copy pattern as the short reader, with two bytes per element.
            int count = ReadInt(ref bytes);
            ushort[] result = new ushort[count];
            Buffer.BlockCopy(bytes.Array, bytes.Offset, result, 0, SIZEOF_USHORT * count);
            bytes.Shift(SIZEOF_USHORT * count);
            return result;
        }

        /// <summary>
        /// The size in bytes of the integer object -> 4
        /// </summary>
        public int SizeofINT => SIZEOF_INT;

        /// <summary>
        /// Converts the given integer to bytes.
        /// </summary>
        /// <param name="input">A integer.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(int input) => BitConverter.GetBytes(input);

        /// <summary>
        /// Converts the given integer collection to a byte array.
        /// Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
        /// Using a custom provided implementation of <see cref="ICollection{T}"/> would offer an improvement.
        /// </summary>
        /// <param name="input">The source integers.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<int> input)
        {
            int length = input.Count;
            // The count is followed by four bytes per int. Five ints take 4 + 20 = 24 bytes.
            byte[] data = new byte[SIZEOF_INT + (SIZEOF_INT * length)];
            Buffer.BlockCopy(ToBytes(length), 0, data, 0, SIZEOF_INT);

            //Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
            //Using a custom provided implementation of ICollection<byte> would offer an improvement
            Buffer.BlockCopy(input.ToArray(), 0, data, SIZEOF_INT, SIZEOF_INT * length);
            return data;
        }

        /// <summary>
        /// Converts the given bytes to an integer.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>An int.</returns>
        public int ReadInt(ref ArraySegment<byte> bytes)
        {
            _ = $"Not enough bytes left to read from! Expected {SIZEOF_INT} but have {bytes.Count}";

            // Every length-prefixed reader in the class calls this first to decode its count.
            // BitConverter and Buffer.BlockCopy both use the machine's native byte order, so
            // writer and reader agree when both run with the same endianness.
            int r = BitConverter.ToInt32(bytes.Array, bytes.Offset);
            bytes.Shift(SIZEOF_INT);
            return r;
        }

        /// <summary>
        /// Converts the given bytes to an integer array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>An integer array.</returns>
        public int[] ReadIntArray(ref ArraySegment<byte> bytes)
        {
            // ReadInt has already consumed the four count bytes, so bytes.Offset now points at the
            // first element.
            int count = ReadInt(ref bytes);
            _ = $"Not enough bytes left to read from! Expected {SIZEOF_INT * count} but have {bytes.Count}";

            int[] result = new int[count];
            // Copies SIZEOF_INT * count bytes. For a count of 5 that is 20 bytes, so the segment
            // moves 24 bytes in total, prefix included.
            Buffer.BlockCopy(bytes.Array, bytes.Offset, result, 0, SIZEOF_INT * count);
            bytes.Shift(SIZEOF_INT * count);
            return result;
        }

        /// <summary>
        /// The size in bytes of the unsigned integer object -> 4
        /// </summary>
        public int SizeofUint => SIZEOF_UINT;

        /// <summary>
        /// Converts the given unsigend integer to bytes.
        /// </summary>
        /// <param name="input">A integer.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(uint input) => BitConverter.GetBytes(input);

        /// <summary>
        /// Converts the given unsigned integer collection to a byte array.
        /// Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
        /// Using a custom provided implementation of <see cref="ICollection{T}"/> would offer an improvement.
        /// </summary>
        /// <param name="input">The source unsigned integers.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<uint> input)
        {
            int length = input.Count;
            // Four bytes per uint follow the count, so n values take 4 + 4n bytes.
            byte[] data = new byte[SIZEOF_INT + (SIZEOF_UINT * length)];
            Buffer.BlockCopy(ToBytes(length), 0, data, 0, SIZEOF_INT);

            //Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
            //Using a custom provided implementation of ICollection<byte> would offer an improvement
            Buffer.BlockCopy(input.ToArray(), 0, data, SIZEOF_INT, SIZEOF_UINT * length);
            return data;
        }

        /// <summary>
        /// Converts the given bytes to an unsigned integer.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A unsigned int.</returns>
        public uint ReadUInt(ref ArraySegment<byte> bytes)
        {
            uint r = BitConverter.ToUInt32(bytes.Array, bytes.Offset);
            bytes.Shift(SIZEOF_UINT);
            return r;
        }

        /// <summary>
        /// Converts the given bytes to an unsigned int array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>An unsigned integer array.</returns>
        public uint[] ReadUIntArray(ref ArraySegment<byte> bytes)
        {
            // Reads the count, then copies four bytes per element straight into the uint array.
            int count = ReadInt(ref bytes);
            uint[] result = new uint[count];
            Buffer.BlockCopy(bytes.Array, bytes.Offset, result, 0, SIZEOF_UINT * count);
            bytes.Shift(SIZEOF_UINT * count);
            return result;
        }

        /// <summary>
        /// The size in bytes of the long object -> 8
        /// </summary>
        public int SizeofLong => SIZEOF_LONG;

        /// <summary>
        /// Converts the given long to bytes.
        /// </summary>
        /// <param name="input">A long.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(long input) => BitConverter.GetBytes(input);

        /// <summary>
        /// Converts the given long collection to a byte array.
        /// Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
        /// Using a custom provided implementation of <see cref="ICollection{T}"/> would offer an improvement.
        /// </summary>
        /// <param name="input">The source longs.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<long> input)
        {
            int length = input.Count;
            // Eight bytes per long follow the count. Two longs take 4 + 16 = 20 bytes.
            byte[] data = new byte[SIZEOF_INT + (SIZEOF_LONG * length)];
            Buffer.BlockCopy(ToBytes(length), 0, data, 0, SIZEOF_INT);

            //Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
            //Using a custom provided implementation of ICollection<byte> would offer an improvement
            Buffer.BlockCopy(input.ToArray(), 0, data, SIZEOF_INT, SIZEOF_LONG * length);
            return data;
        }

        /// <summary>
        /// Converts the given bytes to an long.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A long.</returns>
        public long ReadLong(ref ArraySegment<byte> bytes)
        {
            long r = BitConverter.ToInt64(bytes.Array, bytes.Offset);
            bytes.Shift(SIZEOF_LONG);
            return r;
        }

        /// <summary>
        /// Converts the given bytes to a long array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A long array.</returns>
        public long[] ReadLongArray(ref ArraySegment<byte> bytes)
        {
            // Same count-then-block-copy pattern, eight bytes per element. A count of 2 moves the
            // segment 20 bytes in total.
            int count = ReadInt(ref bytes);
            long[] result = new long[count];
            Buffer.BlockCopy(bytes.Array, bytes.Offset, result, 0, SIZEOF_LONG * count);
            bytes.Shift(SIZEOF_LONG * count);
            return result;
        }

        /// <summary>
        /// The size in bytes of the unsigned long object -> 8
        /// </summary>
        public int SizeofUlong => SIZEOF_ULONG;

        /// <summary>
        /// Converts the given ulong to bytes.
        /// </summary>
        /// <param name="input">A long.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ulong input) => BitConverter.GetBytes(input);

        /// <summary>
        /// Converts the given ulong collection to a byte array.
        /// Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
        /// Using a custom provided implementation of <see cref="ICollection{T}"/> would offer an improvement.
        /// </summary>
        /// <param name="input">The source ulongs.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<ulong> input)
        {
            int length = input.Count;
            // Eight bytes per ulong follow the count, the same size as the signed version.
            byte[] data = new byte[SIZEOF_INT + (SIZEOF_ULONG * length)];
            Buffer.BlockCopy(ToBytes(length), 0, data, 0, SIZEOF_INT);

            //Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
            //Using a custom provided implementation of ICollection<byte> would offer an improvement
            Buffer.BlockCopy(input.ToArray(), 0, data, SIZEOF_INT, SIZEOF_ULONG * length);
            return data;
        }

        /// <summary>
        /// Converts the given bytes to an ulong.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A ulong.</returns>
        public ulong ReadULong(ref ArraySegment<byte> bytes)
        {
            ulong r = BitConverter.ToUInt64(bytes.Array, bytes.Offset);
            bytes.Shift(SIZEOF_ULONG);
            return r;
        }

        /// <summary>
        /// Converts the given bytes to a ulong array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A ulong array.</returns>
        public ulong[] ReadULongArray(ref ArraySegment<byte> bytes)
        {
            int count = ReadInt(ref bytes);
            ulong[] result = new ulong[count];
            Buffer.BlockCopy(bytes.Array, bytes.Offset, result, 0, SIZEOF_ULONG * count);
            bytes.Shift(SIZEOF_ULONG * count);
            return result;
        }

        /// <summary>
        /// The size in bytes of the float object -> 4
        /// </summary>
        public int SizeofFloat => SIZEOF_FLOAT;

        /// <summary>
        /// Converts the given float to bytes.
        /// </summary>
        /// <param name="input">A float.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(float input) => BitConverter.GetBytes(input);

        /// <summary>
        /// Converts the given float collection to a byte array.
        /// Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
        /// Using a custom provided implementation of <see cref="ICollection{T}"/> would offer an improvement.
        /// </summary>
        /// <param name="input">The source floats.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<float> input)
        {
            int length = input.Count;
            // Floats are copied as their raw IEEE 754 bit patterns, so NaN and the infinities come
            // back unchanged.
            byte[] data = new byte[SIZEOF_INT + (SIZEOF_FLOAT * length)];
            Buffer.BlockCopy(ToBytes(length), 0, data, 0, SIZEOF_INT);

            //Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
            //Using a custom provided implementation of ICollection<byte> would offer an improvement
            Buffer.BlockCopy(input.ToArray(), 0, data, SIZEOF_INT, SIZEOF_FLOAT * length);
            return data;
        }

        /// <summary>
        /// Converts the given bytes to an float.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A float.</returns>
        public float ReadFloat(ref ArraySegment<byte> bytes)
        {
            // BitConverter.ToSingle reinterprets the four bytes as they are, without any rounding
            // or conversion.
            float r = BitConverter.ToSingle(bytes.Array, bytes.Offset);
            bytes.Shift(SIZEOF_FLOAT);
            return r;
        }

        /// <summary>
        /// Converts the given bytes to a float array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A float array.</returns>
        public float[] ReadFloatArray(ref ArraySegment<byte> bytes)
        {
            // After the count, 4 * count bytes are copied into the float array and skipped.
            int count = ReadInt(ref bytes);
            float[] result = new float[count];
            Buffer.BlockCopy(bytes.Array, bytes.Offset, result, 0, SIZEOF_FLOAT * count);
            bytes.Shift(SIZEOF_FLOAT * count);
            return result;
        }

        /// <summary>
        /// The size in bytes of the double object -> 8
        /// </summary>
        public int SizeofDouble => SIZEOF_DOUBLE;

        /// <summary>
        /// Converts the given double to bytes.
        /// </summary>
        /// <param name="input">A double.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(double input) => BitConverter.GetBytes(input);

        /// <summary>
        /// Converts the given double collection to a byte array.
        /// Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
        /// Using a custom provided implementation of <see cref="ICollection{T}"/> would offer an improvement.
        /// </summary>
        /// <param name="input">The source doubles.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<double> input)
        {
            int length = input.Count;
            // Eight bytes per double follow the count. Three doubles take 4 + 24 = 28 bytes.
            byte[] data = new byte[SIZEOF_INT + (SIZEOF_DOUBLE * length)];
            Buffer.BlockCopy(ToBytes(length), 0, data, 0, SIZEOF_INT);

            //Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
            //Using a custom provided implementation of ICollection<byte> would offer an improvement
            Buffer.BlockCopy(input.ToArray(), 0, data, SIZEOF_INT, SIZEOF_DOUBLE * length);
            return data;
        }

        /// <summary>
        /// Converts the given bytes to an double.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A double.</returns>
        public double ReadDouble(ref ArraySegment<byte> bytes)
        {
            // Eight raw bytes are reinterpreted as a double, matching ToBytes(double).
            double r = BitConverter.ToDouble(bytes.Array, bytes.Offset);
            bytes.Shift(SIZEOF_DOUBLE);
            return r;
        }

        /// <summary>
        /// Converts the given bytes to a double array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A double array.</returns>
        public double[] ReadDoubleArray(ref ArraySegment<byte> bytes)
        {
            // After the count, 8 * count bytes are copied into the result and skipped.
            int count = ReadInt(ref bytes);
            double[] result = new double[count];
            Buffer.BlockCopy(bytes.Array, bytes.Offset, result, 0, SIZEOF_DOUBLE * count);
            bytes.Shift(SIZEOF_DOUBLE * count);
            return result;
        }

        /// <summary>
        /// The size in bytes of the char object -> 2
        /// </summary>
        public int SizeofChar => SIZEOF_CHAR;

        /// <summary>
        /// Converts the given char to bytes.
        /// </summary>
        /// <param name="input">A char.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(char input) => BitConverter.GetBytes(input);

        /// <summary>
        /// Converts the given char collection to a byte array.
        /// Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
        /// Using a custom provided implementation of <see cref="ICollection{T}"/> would offer an improvement.
        /// </summary>
        /// <param name="input">The source chars.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<char> input)
        {
            int length = input.Count;
            // Chars are written as two-byte UTF-16 code units, unlike strings, which are written
            // as UTF-8. {'a', 'b'} takes 4 + 4 = 8 bytes.
            byte[] data = new byte[SIZEOF_INT + (SIZEOF_CHAR * length)];
            Buffer.BlockCopy(ToBytes(length), 0, data, 0, SIZEOF_INT);

            //Probably not the best solution for bigger arrays as there is an unnecessary byte array creation + 2 conversions required.
            //Using a custom provided implementation of ICollection<byte> would offer an improvement
            Buffer.BlockCopy(input.ToArray(), 0, data, SIZEOF_INT, SIZEOF_CHAR * length);
            return data;
        }

        /// <summary>
        /// Converts the given bytes to an char.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A char.</returns>
        public char ReadChar(ref ArraySegment<byte> bytes)
        {
            // BitConverter.ToChar reads a single UTF-16 code unit, so a character outside the
            // basic plane comes back as two separate chars.
            char r = BitConverter.ToChar(bytes.Array, bytes.Offset);
            bytes.Shift(SIZEOF_CHAR);
            return r;
        }

        /// <summary>
        /// Converts the given bytes to a char array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A char array.</returns>
        public char[] ReadCharArray(ref ArraySegment<byte> bytes)
        {
            // count is the number of chars, so 2 * count bytes are copied and skipped.
            int count = ReadInt(ref bytes);
            char[] result = new char[count];
            Buffer.BlockCopy(bytes.Array, bytes.Offset, result, 0, SIZEOF_CHAR * count);
            bytes.Shift(SIZEOF_CHAR * count);
            return result;
        }

        /// <summary>
        /// Converts the given string to bytes.
        /// </summary>
        /// <param name="input">A string.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(string input)
        {
            // The prefix counts UTF-8 bytes, not chars. "héllo" has 5 chars but 6 bytes, so the
            // result is 4 + 6 = 10 bytes. A null string is rejected by Encoding.UTF8.GetBytes with
            // an ArgumentNullException.
            byte[] data = Encoding.UTF8.GetBytes(input);
            byte[] count = ToBytes(data.Length);
            // The count must come before the data because ReadString reads the length first and
            // then decodes that many bytes.
            return new ByteBuffer(count, data).Array;
        }

        /// <summary>
        /// Converts the given string collection to a byte array.
        /// </summary>
        /// <param name="input">The source strings.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<string> input)
        {
            // The number of strings comes first, then each string adds its own length-prefixed
            // block. {"a", "bc"} gives 4 + (4 + 1) + (4 + 2) = 15 bytes.
            int count = input.Count;
            // A capacity of count + 1 leaves room for the prefix block plus one block per string.
            List<byte[]> result = new List<byte[]>(count + 1);
            result.Add(ToBytes(count));

            foreach (string @string in input)
            {
                result.Add(ToBytes(@string));
            }

            // The blocks go to ByteBuffer in list order, which is the order ReadStringArray
            // consumes them: count first, then each string.
            return new ByteBuffer(result.ToArray()).Array;
        }

        /// <summary>
        /// Converts the given bytes to a string.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A string.</returns>
        public string ReadString(ref ArraySegment<byte> bytes)
        {
            int length = ReadInt(ref bytes);

            // A zero length means an empty string and has no payload to skip, so returning before
            // the shift keeps the segment aligned. Any other nonpositive length takes the same
            // path and also yields "".
            if (length <= 0)
            {
                return "";
            }

            // Decodes exactly length bytes from the current offset. Any bytes after them belong to
            // the next value.
            string r = Encoding.UTF8.GetString(bytes.Array, bytes.Offset, length);

            bytes.Shift(length);

            return r;
        }

        /// <summary>
        /// Converts the given bytes to a string array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A string array.</returns>
        public string[] ReadStringArray(ref ArraySegment<byte> bytes)
        {
            // Reads the string count, then fills each slot with ReadString, which advances the
            // segment past one length-prefixed string each time.
            int count = ReadInt(ref bytes);
            string[] result = new string[count];
            for (int i = 0; i < count; i++)
            {
                string data = ReadString(ref bytes);
                result[i] = data;
            }
            return result;
        }

        /// <summary>
        /// The size in bytes of the enum object (Int32) -> 4
        /// </summary>
        public int SizeofEnumInt => SIZEOF_ENUM_INT;

        /// <summary>
        /// The size in bytes of the enum object (Byte) -> 1
        /// </summary>
        public int SizeofEnumByte => SIZEOF_ENUM_BYTE;

        /// <summary>
        /// Converts the given enum to bytes.
        /// </summary>
        /// <param name="input">A enum.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(Enum input)
        {
            // Only the value is written, with no type name, so the reader must already know the
            // enum type, as ReadEnum<T> does. ParameterToBytes uses ToBytesDynamic instead, which
            // also writes the type name.
            Type enumType = input.GetType();
            Type enumUnderlyingType = Enum.GetUnderlyingType(enumType);

            // A byte-backed enum takes one byte. Convert.ToInt32 yields the numeric value, for
            // example 3, and the cast stores it as the single byte {3}.
            if (enumUnderlyingType == TYPEOF_BYTE)
            {
                return new[] { (byte)Convert.ToInt32(input) };
            }

            // An int-backed enum takes four bytes, written through ToBytes(int).
            if (enumUnderlyingType == TYPEOF_INT)
            {
                return ToBytes(Convert.ToInt32(input));
            }

            // Underlying types other than byte and int, such as short or long, end here with an
            // ArgumentException. Every enum reader and writer in the class applies the same
            // restriction.
            throw new ArgumentException($"The enum {enumType} has a not supported underlying type {enumUnderlyingType}! Only byte or int are supported!");
        }

        /// <summary>
        /// Converts the given bytes to an enum. The encoded type is gathered from the value, therefore this method does not require to know the type.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>An enum.</returns>
        public object ReadEnumDynamic(ref ArraySegment<byte> bytes)
        {
            // Reads the assembly-qualified type name written by ToBytesDynamic(Enum, Type) and
            // resolves it with Type.GetType. A name that does not resolve gives null, and
            // Enum.GetUnderlyingType then throws ArgumentNullException.
            Type enumType = ReadType(ref bytes);
            Type enumUnderlyingType = Enum.GetUnderlyingType(enumType);

            // The value's width follows the underlying type as resolved on this side, so sender
            // and receiver must use the same enum definition.
            if (enumUnderlyingType == TYPEOF_BYTE)
            {
                byte enumValue = ReadByte(ref bytes);
                // Enum.ToObject boxes the number as the concrete enum type, so the caller receives
                // the enum value itself, not a byte or an int.
                return Enum.ToObject(enumType, enumValue);
            }

            if (enumUnderlyingType == TYPEOF_INT)
            {
                int enumValue = ReadInt(ref bytes);
                return Enum.ToObject(enumType, enumValue);
            }

            throw new ArgumentException($"The enum {enumType} has a not supported underlying type {enumUnderlyingType}! Only byte or int are supported!");
        }

        /// <summary>
        /// Converts the given enum to bytes.
        /// <remark>The the type is known at compile time it is not required to transmit it.</remark>
        /// </summary>
        /// <param name="input">A enum.</param>
        /// <param name="type">The type of the enum.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytesDynamic(Enum input, Type type)
        {
            // The layout is the type's name block (a four-byte length plus the UTF-8
            // assembly-qualified name) followed by a one- or four-byte value.
            Type enumUnderlyingType = Enum.GetUnderlyingType(type);
            // The type argument, not input.GetType(), decides which name is written.
            // ParameterToBytes passes the value's own runtime type.
            byte[] enumValue = ToBytes(type);

            if (enumUnderlyingType == TYPEOF_BYTE)
            {
                // Name block first, then one byte, which is the order ReadEnumDynamic reads them.
                return new ByteBuffer(enumValue, new[] { (byte)Convert.ToInt32(input) }).Array;
            }

            if (enumUnderlyingType == TYPEOF_INT)
            {
                return new ByteBuffer(enumValue, ToBytes(Convert.ToInt32(input))).Array;
            }

            throw new ArgumentException($"The enum {type} has a not supported underlying type {enumUnderlyingType}! Only byte or int are supported!");
        }

        /// <summary>
        /// Converts the given enum collection to a byte array.
        /// </summary>
        /// <param name="input">The source enums.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<Enum> input)
        {
            // The first element's underlying type decides the buffer size. An empty collection
            // defaults to int, which produces just the four-byte count.
            int length = input.Count;
            ByteBuffer buffer;

            // Three byte-backed values give 4 + 3 = 7 bytes, while three int-backed values give 4
            // + 12 = 16 bytes.
            Type enumUnderlyingType = length > 0 ? Enum.GetUnderlyingType(input.First().GetType()) : TYPEOF_INT;
            if (enumUnderlyingType == TYPEOF_BYTE)
            {
                // Byte-backed: the count plus one byte per value.
                buffer = new ByteBuffer(SIZEOF_INT + length);
            }
            else if (enumUnderlyingType == TYPEOF_INT)
            {
                // Int-backed: the count plus four bytes per value.
                buffer = new ByteBuffer(SIZEOF_INT + (SIZEOF_INT * length));
            }
            else
            {
                throw new ArgumentException($"The enum {input.GetType()} has a not supported underlying type {enumUnderlyingType}! Only byte or int are supported!");
            }

            // The count goes in first, then each value without a type name, which is the packed
            // layout ReadEnumArray<T> reads.
            buffer.Insert(ToBytes(length));

            foreach (Enum t in input)
            {
                // ToBytes(Enum) picks one or four bytes from each element's own underlying type.
                buffer.Insert(ToBytes(t));
            }

            return buffer.Array;
        }

        /// <summary>
        /// Converts the given bytes to an enum.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>An enum.</returns>
        public T ReadEnum<T>(ref ArraySegment<byte> bytes) where T : Enum
        {
            // T fixes the width of the read. BytesToParameter reads its tag through this method
            // with SynchronizableTypes, whose byte base makes that a one-byte read.
            Type enumType = typeof(T);
            Type enumUnderlyingType = Enum.GetUnderlyingType(enumType);

            if (enumUnderlyingType == TYPEOF_BYTE)
            {
                // ToEnum<T> from the enum utilities turns the number just read into a T.
                return ReadByte(ref bytes).ToEnum<T>();
            }

            if (enumUnderlyingType == TYPEOF_INT)
            {
                return ReadInt(ref bytes).ToEnum<T>();
            }

            throw new ArgumentException($"The enum {enumType} has a not supported underlying type {enumUnderlyingType}! Only byte or int are supported!");
        }

        /// <summary>
        /// Converts the given bytes to a enum array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A enum array.</returns>
        public T[] ReadEnumArray<T>(ref ArraySegment<byte> bytes) where T : Enum
        {
            // Reads the count, then block-copies the packed values straight into the T array:
            // length bytes for byte-backed enums, or 4 * length bytes for int-backed ones.
            int length = ReadInt(ref bytes);
            T[] result = new T[length];

            Type enumUnderlyingType = Enum.GetUnderlyingType(typeof(T));
            if (enumUnderlyingType == TYPEOF_BYTE)
            {
                Buffer.BlockCopy(bytes.Array, bytes.Offset, result, 0, length);
                bytes.Shift(length);
            }

            if (enumUnderlyingType == TYPEOF_INT)
            {
                Buffer.BlockCopy(bytes.Array, bytes.Offset, result, 0, SIZEOF_INT * length);
                bytes.Shift(SIZEOF_INT * length);
            }

            return result;
        }

        /// <summary>
        /// The size in bytes of datetime object.
        /// </summary>
        public int SizeofDatetime => SIZEOF_DATE_TIME;

        /// <summary>
        /// Converts the given <see cref="DateTime"/> to bytes.
        /// </summary>
        /// <param name="input">A <see cref="DateTime"/>.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(DateTime input) => ToBytes(input.Ticks);

        /// <summary>
        /// Converts the given <see cref="DateTime"/> collection to an byte array.
        /// </summary>
        /// <param name="input">The collection bytes.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<DateTime> input)
        {
            // Each DateTime is written as its eight-byte Ticks, so n values take 4 + 8n bytes.
            // Kind is not written, and ReadDateTime's new DateTime(ticks) comes back with
            // DateTimeKind.Unspecified.
            int length = input.Count;
            ByteBuffer buffer = new ByteBuffer(SIZEOF_INT + (SIZEOF_DATE_TIME * length));

            buffer.Insert(ToBytes(length));

            foreach (DateTime t in input)
            {
                buffer.Insert(ToBytes(t));
            }

            return buffer.Array;
        }

        /// <summary>
        /// Converts the given bytes to an datetime.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A datetime object.</returns>
        public DateTime ReadDateTime(ref ArraySegment<byte> bytes) => new DateTime(ReadLong(ref bytes));

        /// <summary>
        /// Converts the given bytes to a datetime array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A datetime array.</returns>
        public DateTime[] ReadDateTimeArray(ref ArraySegment<byte> bytes)
        {
            // Reads the count, then each element with ReadDateTime, eight bytes apiece.
            int length = ReadInt(ref bytes);
            DateTime[] result = new DateTime[length];

            for (int i = 0; i < length; i++)
            {
                result[i] = ReadDateTime(ref bytes);
            }

            return result;
        }

        /// <summary>
        /// The size in bytes of timespan object.
        /// </summary>
        public int SizeofTimeSpan => SIZEOF_TIME_SPAN;

        /// <summary>
        /// Converts the given <see cref="TimeSpan"/> to bytes.
        /// </summary>
        /// <param name="input">A <see cref="TimeSpan"/>.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(TimeSpan input) => ToBytes(input.Ticks);

        /// <summary>
        /// Converts the given <see cref="TimeSpan"/> collection to an byte array.
        /// </summary>
        /// <param name="input">The collection bytes.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<TimeSpan> input)
        {
            // A TimeSpan is stored as its Ticks, so it round-trips exactly. Two spans take 4 + 16
            // = 20 bytes.
            var length = input.Count;
            var buffer = new ByteBuffer(SIZEOF_INT + (SIZEOF_TIME_SPAN * length));

            buffer.Insert(ToBytes(length));

            foreach (var element in input)
            {
                buffer.Insert(ToBytes(element));
            }

            return buffer.Array;
        }

        /// <summary>
        /// Converts the given bytes to a Timespan.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A TimeSpan object.</returns>
        public TimeSpan ReadTimeSpan(ref ArraySegment<byte> bytes) => new TimeSpan(ReadLong(ref bytes));

        /// <summary>
        /// Converts the given bytes to a TimeSpan array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A TimeSpan array.</returns>
        public TimeSpan[] ReadTimeSpanArray(ref ArraySegment<byte> bytes)
        {
            // Reads the count, then one eight-byte tick value per element through ReadTimeSpan.
            int length = ReadInt(ref bytes);
            TimeSpan[] result = new TimeSpan[length];

            for (int i = 0; i < length; i++)
            {
                result[i] = ReadTimeSpan(ref bytes);
            }

            return result;
        }

        /// <summary>
        /// Converts the given <see cref="Type"/> to bytes.
        /// </summary>
        /// <param name="input">The <see cref="Type"/>.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(Type input)
        {
            // The assembly-qualified name lets Type.GetType on the reader find types outside the
            // calling assembly. It is written as a length-prefixed UTF-8 string.
            var name = input.AssemblyQualifiedName;
            return ToBytes(name);
        }
        /// <summary>
        /// Converts the given <see cref="Type"/> collection to an byte array.
        /// </summary>
        /// <param name="input">The collection bytes.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<Type> input)
        {
            // The names become a string array, so the string-collection overload writes the count
            // and each name. That is the same layout ReadTypeArray reads.
            var types = input.Select(t => t.AssemblyQualifiedName).ToArray();
            return ToBytes(types);
        }

        /// <summary>
        /// Converts the given bytes to a <see cref="Type"/>.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A <see cref="Type"/>.</returns>
        public Type ReadType(ref ArraySegment<byte> bytes) => Type.GetType(ReadString(ref bytes));

        /// <summary>
        /// Converts the given bytes to a <see cref="Type"/> array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A <see cref="Type"/> array.</returns>
        public Type[] ReadTypeArray(ref ArraySegment<byte> bytes)
        {
            // Each slot is resolved with Type.GetType, which returns null for a name it cannot
            // resolve. Such a slot is left null instead of the read failing.
            int length = ReadInt(ref bytes);
            Type[] result = new Type[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = ReadType(ref bytes);
            }

            return result;
        }

        /// <summary>
        /// Converts the given dictionary to an byte array.
        /// </summary>
        /// <param name="input">The dictionary.</param>
        /// <typeparam name="TKey">Dictionary key type.</typeparam>
        /// <typeparam name="TValue">Dictionary value type.</typeparam>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes<TKey, TValue>(Dictionary<TKey, TValue> input)
        {
            // Key and value types must exactly match an entry in _supportedTypes. A concrete enum
            // or a class that implements ISynchronizable does not match the Enum or
            // ISynchronizable entry.
            Type keyType = typeof(TKey);
            if (!IsSupportedType(keyType))
            {
                throw new ArgumentException($"The type {keyType} is not supported for synchronization!");
            }

            Type valueType = typeof(TValue);
            if (!IsSupportedType(valueType))
            {
                throw new ArgumentException($"The type {valueType} is not supported for synchronization!");
            }

            List<byte[]> result = new List<byte[]>();

            // Add the dictionary size
            result.Add(ToBytes(input.Count));
            // Each pair is written as key tag, key payload, value tag, value payload, so
            // ReadDictionary can decode both through BytesToParameter. A Dictionary<int,string>
            // holding {1: "a"} gives 4 + (1 + 4) + (1 + 4 + 1) = 15 bytes.
            foreach (var element in input)
            {
                // ParameterToBytes returns the one-byte tag at [0] and the payload at [1], and
                // both are added with the tag first.
                var keyParameter = ParameterToBytes(element.Key);
                result.Add(keyParameter[0]);
                result.Add(keyParameter[1]);
                var valueParameter = ParameterToBytes(element.Value);
                result.Add(valueParameter[0]);
                result.Add(valueParameter[1]);
            }

            // The blocks go to ByteBuffer in insertion order: the count, then tag and payload
            // pairs.
            return new ByteBuffer(result.ToArray()).Array;
        }

        /// <summary>
        /// Converts the given bytes to a dictionary.
        /// </summary>
        /// <param name="bytes">The bytes to be converted.</param>
        /// <typeparam name="TKey">Dictionary key type.</typeparam>
        /// <typeparam name="TValue">Dictionary value type.</typeparam>
        /// <returns>A dictionary.</returns>
        public Dictionary<TKey, TValue> ReadDictionary<TKey, TValue>(ref ArraySegment<byte> bytes)
        {
            // The writer's exact-type checks run again before any byte is read, so a rejected type
            // leaves the segment where it was.
            Type keyType = typeof(TKey);
            if (!IsSupportedType(keyType))
            {
                throw new ArgumentException($"The type {keyType} is not supported for synchronization!");
            }

            Type valueType = typeof(TValue);
            if (!IsSupportedType(valueType))
            {
                throw new ArgumentException($"The type {valueType} is not supported for synchronization!");
            }

            Dictionary<TKey, TValue> result = new Dictionary<TKey, TValue>();
            int length = ReadInt(ref bytes);
            for (int i = 0; i < length; i++)
            {
                // Each BytesToParameter result is a boxed object, and the cast unboxes or converts
                // it. A decoded value whose type is not TKey or TValue throws
                // InvalidCastException.
                TKey key = (TKey)BytesToParameter(ref bytes);
                TValue value = (TValue)BytesToParameter(ref bytes);

                // Dictionary.Add throws on a repeated key, so duplicate keys in the data make the
                // whole read fail.
                result.Add(key, value);
            }

            return result;
        }

        /// <summary>
        /// Converts the given synchronizable object to bytes.
        /// </summary>
        /// <param name="input">The synchronizable object.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ISynchronizable input) => input == null ? new byte[0] : input.ToBytes(this);

        /// <summary>
        /// Converts the given synchronizable object collection to an byte array.
        /// </summary>
        /// <param name="input">The collection bytes.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<ISynchronizable> input)
        {
            // Writes the count, then each element's own ToBytes output with no tag or type name,
            // so the reader must supply the element type, as ReadSynchronizableArray<T> does.
            // element.ToBytes is called directly, so a null element throws NullReferenceException,
            // while the single-object overload writes an empty array for null.
            var result = new List<byte[]>(input.Count + 1);
            result.Add(ToBytes(input.Count));

            foreach (var element in input)
            {
                result.Add(element.ToBytes(this));
            }

            return new ByteBuffer(result.ToArray()).Array;
        }

        /// <summary>
        /// Converts the given synchronizable object to bytes.
        /// <remark>The the type is known at compile time it is not required to transmit it.</remark>
        /// </summary>
        /// <param name="input">A synchronizable object.</param>
        /// <param name="type">The type of the synchronizable object.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytesDynamic(ISynchronizable input, Type type)
        {
            // The type's name block comes first, so ReadSynchronizableDynamic can create the
            // instance before handing it the remaining bytes.
            var synchroizationTypeBytes = ToBytes(type);
            // The payload is whatever the object's ToBytes writes with this provider. Its
            // FromBytes must consume exactly that many bytes for later values to line up.
            var inputBytes = input.ToBytes(this);
            return new ByteBuffer(synchroizationTypeBytes, inputBytes).Array;
        }

        /// <summary>
        /// Converts the given bytes to an synchronizable object. The encoded type is gathered from the value, therefore this method does not require to know the type.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>The synchronizable object.</returns>
        [NotNull]
        public ISynchronizable ReadSynchronizableDynamic(ref ArraySegment<byte> bytes)
        {
            // The type name written by ToBytesDynamic is resolved first. A null result (an
            // unresolvable name), an abstract type, or a type that does not implement
            // ISynchronizable is rejected before any instance is created.
            Type synchronizableType = ReadType(ref bytes);
            if (synchronizableType == null || synchronizableType.IsAbstract || !typeof(ISynchronizable).IsAssignableFrom(synchronizableType))
            {
                throw new ArgumentException($"The type {synchronizableType} is not a synchronizable type!");
            }

            // Activator.CreateInstance needs a public parameterless constructor. Without one it
            // throws MissingMethodException.
            var synchronizable = (ISynchronizable)Activator.CreateInstance(synchronizableType);

            // FromBytes receives this provider and the same segment by reference, so it reads its
            // own fields and leaves the segment just after them.
            synchronizable.FromBytes(this, ref bytes);
            return synchronizable;
        }

        /// <summary>
        /// Converts the given bytes to an synchronizable object.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <typeparam name="T">The synchronizable type.</typeparam>
        /// <returns>The synchronizable object.</returns>
        public T ReadSynchronizable<T>(ref ArraySegment<byte> bytes) where T : ISynchronizable, new()
        {
            // No type name is read here, so T must be the type, or a layout-compatible type, that
            // wrote the bytes.
            T synchronizable = new T();
            synchronizable.FromBytes(this, ref bytes);
            return synchronizable;
        }

        /// <summary>
        /// Converts the given bytes to a synchronizable object array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A synchronizable object array.</returns>
        public T[] ReadSynchronizableArray<T>(ref ArraySegment<byte> bytes) where T : ISynchronizable, new()
        {
            // Every element is created with new T() and fills itself from the segment, so every
            // element is decoded as T whatever concrete type wrote it.
            int length = ReadInt(ref bytes);
            T[] result = new T[length];

            for (int i = 0; i < length; i++)
            {
                T synchronizable = new T();
                synchronizable.FromBytes(this, ref bytes);
                result[i] = synchronizable;
            }

            return result;
        }

        /// <summary>
        /// The size in bytes of the Unity Vector2 object.
        /// </summary>
        public int SizeofVector2 => SIZEOF_VECTOR2; //8

        /// <summary>
        /// Converts the given Unity Vector2 to bytes.
        /// </summary>
        /// <param name="input">The Vector2.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(Vector2 input)
        {
            // The components go through the shared float buffer and are block-copied into a fresh
            // 8-byte array: x in bytes 0 to 3 and y in bytes 4 to 7.
            byte[] result = new byte[SIZEOF_VECTOR2];

            _floatBufferVector2[0] = input.x;
            _floatBufferVector2[1] = input.y;

            // The returned array is newly allocated, so later calls that reuse the scratch buffer
            // do not change it.
            Buffer.BlockCopy(_floatBufferVector2, 0, result, 0, SIZEOF_VECTOR2);

            return result;
        }

        /// <summary>
        /// Converts the given Unity Vector2 to bytes.
        /// </summary>
        /// <param name="input">The Vector2.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<Vector2> input)
        {
            int length = input.Count;
            // Preallocates the exact size: the count plus 8 bytes per vector. Three vectors take 4
            // + 24 = 28 bytes.
            ByteBuffer result = new ByteBuffer(new byte[SIZEOF_INT + (SIZEOF_VECTOR2 * length)]);

            result.Insert(ToBytes(length));

            foreach (Vector2 element in input)
            {
                result.Insert(ToBytes(element));
            }

            return result.Array;
        }

        /// <summary>
        /// Converts the given Unity Vector2 bytes to a Vector2.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Unity Vector2.</returns>
        public Vector2 ReadVector2(ref ArraySegment<byte> bytes)
        {
            // The raw bytes are copied into the scratch floats first and the vector is built from
            // them. The shift comes last, so the copy starts at this value's first byte.
            Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferVector2, 0, SIZEOF_VECTOR2);

            Vector2 result = new Vector2(_floatBufferVector2[0], _floatBufferVector2[1]);

            bytes.Shift(SIZEOF_VECTOR2);
            return result;
        }

        /// <summary>
        /// Converts the given Unity Vector2 bytes to Vector2 array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>The reading results.</returns>
        public Vector2[] ReadVector2Array(ref ArraySegment<byte> bytes)
        {
            // Each element repeats the single-value read: copy 8 bytes into the scratch buffer,
            // build the vector, then shift.
            int length = ReadInt(ref bytes);

            Vector2[] result = new Vector2[length];

            for (int i = 0; i < length; i++)
            {
                Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferVector2, 0, SIZEOF_VECTOR2);

                for (int j = 0; j < VECTOR2_COMPONENTS; j++)
                {
                    result[i] = new Vector2(_floatBufferVector2[0], _floatBufferVector2[1]);
                }

                bytes.Shift(SIZEOF_VECTOR2);
            }

            return result;
        }

        /// <summary>
        /// The size in bytes of the Unity Vector2Int object.
        /// </summary>
        public int SizeofVector2Int => SIZEOF_VECTOR2_INT; //8

        /// <summary>
        /// Converts the given Unity Vector2Int to bytes.
        /// </summary>
        /// <param name="input">The Vector2Int.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(Vector2Int input)
        {
            // Same layout as Vector2, but with two ints x and y, 8 bytes in all.
            byte[] result = new byte[SIZEOF_VECTOR2_INT];

            _intBufferVector2Int[0] = input.x;
            _intBufferVector2Int[1] = input.y;

            Buffer.BlockCopy(_intBufferVector2Int, 0, result, 0, SIZEOF_VECTOR2_INT);

            return result;
        }

        /// <summary>
        /// Converts the given Unity Vector2Int to bytes.
        /// </summary>
        /// <param name="input">The Vector2Int.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<Vector2Int> input)
        {
            int length = input.Count;
            // Preallocates 4 + 8n bytes for n vectors.
            ByteBuffer result = new ByteBuffer(new byte[SIZEOF_INT + (SIZEOF_VECTOR2_INT * length)]);

            result.Insert(ToBytes(length));

            foreach (Vector2Int element in input)
            {
                result.Insert(ToBytes(element));
            }

            return result.Array;
        }

        /// <summary>
        /// Converts the given Unity Vector2Int bytes to a Vector2Int.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Unity Vector2Int.</returns>
        public Vector2Int ReadVector2Int(ref ArraySegment<byte> bytes)
        {
            // The 8 bytes are read back as x then y.
            Buffer.BlockCopy(bytes.Array, bytes.Offset, _intBufferVector2Int, 0, SIZEOF_VECTOR2_INT);

            Vector2Int result = new Vector2Int(_intBufferVector2Int[0], _intBufferVector2Int[1]);

            bytes.Shift(SIZEOF_VECTOR2_INT);
            return result;
        }

        /// <summary>
        /// Converts the given Unity Vector2Int bytes to Vector2Int array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>The reading results.</returns>
        public Vector2Int[] ReadVector2IntArray(ref ArraySegment<byte> bytes)
        {
            // Reads the count, then 8 bytes per element through the shared int buffer.
            int length = ReadInt(ref bytes);

            Vector2Int[] result = new Vector2Int[length];

            for (int i = 0; i < length; i++)
            {
                Buffer.BlockCopy(bytes.Array, bytes.Offset, _intBufferVector2Int, 0, SIZEOF_VECTOR2_INT);

                for (int j = 0; j < VECTOR2_COMPONENTS; j++)
                {
                    result[i] = new Vector2Int(_intBufferVector2Int[0], _intBufferVector2Int[1]);
                }

                bytes.Shift(SIZEOF_VECTOR2_INT);
            }

            return result;
        }

        /// <summary>
        /// The size in bytes of the Unity Vector3 object.
        /// </summary>
        public int SizeofVector3 => SIZEOF_VECTOR3; //12

        /// <summary>
        /// Converts the given Unity Vector3 to bytes.
        /// </summary>
        /// <param name="input">The Vector3.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(Vector3 input)
        {
            // Writes the x, y, z floats, 12 bytes in all. SizeofVector3 and SIZEOF_VECTOR3 hold
            // the same value.
            byte[] result = new byte[SizeofVector3];

            _floatBufferVector3[0] = input.x;
            _floatBufferVector3[1] = input.y;
            _floatBufferVector3[2] = input.z;

            Buffer.BlockCopy(_floatBufferVector3, 0, result, 0, SizeofVector3);

            return result;
        }

        /// <summary>
        /// Converts the given Unity Vector3 collection to an byte array.
        /// </summary>
        /// <param name="input">The collection bytes.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<Vector3> input)
        {
            int length = input.Count;
            // 4 + 12n bytes, so three vectors give 40.
            ByteBuffer result = new ByteBuffer(new byte[SIZEOF_INT + (SIZEOF_VECTOR3 * length)]);

            result.Insert(ToBytes(length));

            foreach (Vector3 element in input)
            {
                result.Insert(ToBytes(element));
            }

            return result.Array;
        }

        /// <summary>
        /// Converts the given Unity Vector3 bytes to a Vector3.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Unity Vector3.</returns>
        public Vector3 ReadVector3(ref ArraySegment<byte> bytes)
        {
            // The 12 bytes are read back as x, y, z in write order.
            Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferVector3, 0, SizeofVector3);

            Vector3 result = new Vector3(_floatBufferVector3[0], _floatBufferVector3[1], _floatBufferVector3[2]);

            bytes.Shift(SIZEOF_VECTOR3);
            return result;
        }

        /// <summary>
        /// Converts the given Unity Vector3 bytes to Vector3 array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>The reading results.</returns>
        public Vector3[] ReadVector3Array(ref ArraySegment<byte> bytes)
        {
            // Reads the count, then 12 bytes per element, shifting after each vector is built.
            int length = ReadInt(ref bytes);

            Vector3[] result = new Vector3[length];

            for (int i = 0; i < length; i++)
            {
                Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferVector3, 0, SIZEOF_VECTOR3);

                result[i] = new Vector3(_floatBufferVector3[0], _floatBufferVector3[1], _floatBufferVector3[2]);

                bytes.Shift(SIZEOF_VECTOR3);
            }

            return result;
        }

        /// <summary>
        /// The size in bytes of the Unity Vector3Int object.
        /// </summary>
        public int SizeofVector3Int => SIZEOF_VECTOR3; //12

        /// <summary>
        /// Converts the given Unity Vector3Int to bytes.
        /// </summary>
        /// <param name="input">The Vector3Int.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(Vector3Int input)
        {
            // The Vector3Int indexer (0 = x, 1 = y, 2 = z) fills three ints, 12 bytes in all.
            byte[] result = new byte[SIZEOF_VECTOR3_INT];

            _intBufferVector3Int[0] = input[0];
            _intBufferVector3Int[1] = input[1];
            _intBufferVector3Int[2] = input[2];

            Buffer.BlockCopy(_intBufferVector3Int, 0, result, 0, SIZEOF_VECTOR3_INT);

            return result;
        }

        /// <summary>
        /// Converts the given Unity Vector3Int collection to an byte array.
        /// </summary>
        /// <param name="input">The collection bytes.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<Vector3Int> input)
        {
            int length = input.Count;
            // 4 + 12n bytes for n vectors.
            ByteBuffer result = new ByteBuffer(new byte[SIZEOF_INT + (SIZEOF_VECTOR3_INT * length)]);

            result.Insert(ToBytes(length));

            foreach (Vector3Int element in input)
            {
                result.Insert(ToBytes(element));
            }

            return result.Array;
        }

        /// <summary>
        /// Converts the given Unity Vector3Int bytes to a Vector3Int.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Unity Vector3Int.</returns>
        public Vector3Int ReadVector3Int(ref ArraySegment<byte> bytes)
        {
            // Ints 0 to 2 go to the Vector3Int constructor as x, y, z.
            Buffer.BlockCopy(bytes.Array, bytes.Offset, _intBufferVector3Int, 0, SIZEOF_VECTOR3_INT);

            Vector3Int result = new Vector3Int(_intBufferVector3Int[0], _intBufferVector3Int[1], _intBufferVector3Int[2]);

            bytes.Shift(SIZEOF_VECTOR3_INT);
            return result;
        }

        /// <summary>
        /// Converts the given Unity Vector3Int bytes to Vector3Int array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>The reading results.</returns>
        public Vector3Int[] ReadVector3IntArray(ref ArraySegment<byte> bytes)
        {
            // Reads the count, then 12 bytes per element.
            int length = ReadInt(ref bytes);

            Vector3Int[] result = new Vector3Int[length];

            for (int i = 0; i < length; i++)
            {
                Buffer.BlockCopy(bytes.Array, bytes.Offset, _intBufferVector3Int, 0, SIZEOF_VECTOR3_INT);

                result[i] = new Vector3Int(_intBufferVector3Int[0], _intBufferVector3Int[1], _intBufferVector3Int[2]);

                bytes.Shift(SIZEOF_VECTOR3_INT);
            }

            return result;
        }

        /// <summary>
        /// The size in bytes of the Unity Quaternion object.
        /// </summary>
        public int SizeofQuaternion => SIZEOF_QUATERNION; //16

        /// <summary>
        /// Converts the given Unity Quaternion to bytes.
        /// </summary>
        /// <param name="input">The Quaternion.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(Quaternion input)
        {
            // Written in x, y, z, w order, the same order the Quaternion constructor takes when
            // reading. The values are not normalized on either side.
            byte[] result = new byte[SizeofQuaternion];

            _floatBufferQuaternion[0] = input.x;
            _floatBufferQuaternion[1] = input.y;
            _floatBufferQuaternion[2] = input.z;
            _floatBufferQuaternion[3] = input.w;

            Buffer.BlockCopy(_floatBufferQuaternion, 0, result, 0, SIZEOF_QUATERNION);

            return result;
        }

        /// <summary>
        /// Converts the given Unity Quaternion collection to an byte array.
        /// </summary>
        /// <param name="input">The collection bytes.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<Quaternion> input)
        {
            int length = input.Count;
            // 4 + 16n bytes for n quaternions.
            ByteBuffer result = new ByteBuffer(new byte[SIZEOF_INT + (SIZEOF_QUATERNION * length)]);

            result.Insert(ToBytes(length));

            foreach (Quaternion element in input)
            {
                result.Insert(ToBytes(element));
            }

            return result.Array;
        }

        /// <summary>
        /// Converts the given Unity Quaternion bytes to a Quaternion.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Unity Quaternion.</returns>
        public Quaternion ReadQuaternion(ref ArraySegment<byte> bytes)
        {
            // The 16 bytes are read back as x, y, z, w.
            Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferQuaternion, 0, SIZEOF_QUATERNION);

            Quaternion result = new Quaternion(_floatBufferQuaternion[0], _floatBufferQuaternion[1], _floatBufferQuaternion[2], _floatBufferQuaternion[3]);

            bytes.Shift(SIZEOF_QUATERNION);
            return result;
        }

        /// <summary>
        /// Converts the given Unity Quaternion bytes to Quaternion array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>The reading results.</returns>
        public Quaternion[] ReadQuaternionArray(ref ArraySegment<byte> bytes)
        {
            // Reads the count, then 16 bytes per element through the shared quaternion buffer.
            int length = ReadInt(ref bytes);

            Quaternion[] result = new Quaternion[length];

            for (int i = 0; i < length; i++)
            {
                Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferQuaternion, 0, SIZEOF_QUATERNION);

                for (int j = 0; j < QUATERNION_COMPONENTS; j++)
                {
                    result[i] = new Quaternion(_floatBufferQuaternion[0], _floatBufferQuaternion[1], _floatBufferQuaternion[2], _floatBufferQuaternion[3]);
                }

                bytes.Shift(SIZEOF_QUATERNION);
            }

            return result;
        }

        /// <summary>
        /// The size in bytes of the Unity Vector4 object.
        /// </summary>
        public int SizeofVector4 => SIZEOF_VECTOR4; //16

        /// <summary>
        /// Converts the given Unity Vector4 to bytes.
        /// </summary>
        /// <param name="input">The Vector4.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(Vector4 input)
        {
            // Writes the x, y, z, w floats, 16 bytes in all.
            byte[] result = new byte[SizeofVector4];

            _floatBufferVector4[0] = input.x;
            _floatBufferVector4[1] = input.y;
            _floatBufferVector4[2] = input.z;
            _floatBufferVector4[3] = input.w;

            Buffer.BlockCopy(_floatBufferVector4, 0, result, 0, SIZEOF_VECTOR4);

            return result;
        }

        /// <summary>
        /// Converts the given Unity Vector4 collection to an byte array.
        /// </summary>
        /// <param name="input">The collection bytes.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<Vector4> input)
        {
            int length = input.Count;
            // 4 + 16n bytes for n vectors.
            ByteBuffer result = new ByteBuffer(new byte[SIZEOF_INT + (SIZEOF_VECTOR4 * length)]);

            result.Insert(ToBytes(length));

            foreach (Vector4 element in input)
            {
                result.Insert(ToBytes(element));
            }

            return result.Array;
        }

        /// <summary>
        /// Converts the given Unity Vector4 bytes to a Vector4.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Unity Vector4.</returns>
        public Vector4 ReadVector4(ref ArraySegment<byte> bytes)
        {
            // The four floats are read back in write order.
            Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferVector4, 0, SIZEOF_VECTOR4);

            Vector4 result = new Vector4(_floatBufferVector4[0], _floatBufferVector4[1], _floatBufferVector4[2], _floatBufferVector4[3]);

            bytes.Shift(SIZEOF_VECTOR4);
            return result;
        }

        /// <summary>
        /// Converts the given Unity Vector4 bytes to Vector4 array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>The reading results.</returns>
        public Vector4[] ReadVector4Array(ref ArraySegment<byte> bytes)
        {
            // Reads the count, then 16 bytes per element.
            int length = ReadInt(ref bytes);

            Vector4[] result = new Vector4[length];

            for (int i = 0; i < length; i++)
            {
                Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferVector4, 0, SIZEOF_VECTOR4);

                result[i] = new Vector4(_floatBufferVector4[0], _floatBufferVector4[1], _floatBufferVector4[2], _floatBufferVector4[3]);

                bytes.Shift(SIZEOF_VECTOR4);
            }

            return result;
        }

        /// <summary>
        /// The size in bytes of the Rect object.
        /// </summary>
        public int SizeofRect => SIZEOF_RECT; //16

        /// <summary>
        /// Converts the given Rect to bytes.
        /// </summary>
        /// <param name="input">The Rect.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(Rect input)
        {
            // Stored as x, y, width and height, so the Rect(x, y, width, height) constructor on
            // the reader rebuilds the value directly. Negative widths or heights are copied as
            // they are.
            byte[] result = new byte[SIZEOF_RECT];

            // Add float values
            _floatBufferRect[0] = input.x;
            _floatBufferRect[1] = input.y;
            _floatBufferRect[2] = input.width;
            _floatBufferRect[3] = input.height;

            // Copy float values
            Buffer.BlockCopy(_floatBufferRect, 0, result, 0, SIZEOF_RECT);

            return result;
        }

        /// <summary>
        /// Converts the given Rect collection to an byte array.
        /// </summary>
        /// <param name="input">The collection bytes.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<Rect> input)
        {
            int length = input.Count;
            // 4 + 16n bytes for n rects.
            ByteBuffer result = new ByteBuffer(new byte[SIZEOF_INT + (SIZEOF_RECT * length)]);

            result.Insert(ToBytes(length));

            foreach (Rect element in input)
            {
                result.Insert(ToBytes(element));
            }

            return result.Array;
        }

        /// <summary>
        /// Converts the given Unity Rect bytes to a Rect.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Unity Rect.</returns>
        public Rect ReadRect(ref ArraySegment<byte> bytes)
        {
            // Bytes 0 to 15 become x, y, width and height, in that order.
            Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferRect, 0, SIZEOF_RECT);

            Rect result = new Rect(_floatBufferRect[0], _floatBufferRect[1], _floatBufferRect[2], _floatBufferRect[3]);

            bytes.Shift(SIZEOF_RECT);
            return result;
        }

        /// <summary>
        /// Converts the given Unity Rect bytes to a Rect array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>The reading results.</returns>
        public Rect[] ReadRectArray(ref ArraySegment<byte> bytes)
        {
            // Reads the count, then 16 bytes per rect.
            int length = ReadInt(ref bytes);

            Rect[] result = new Rect[length];

            for (int i = 0; i < length; i++)
            {
                Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferRect, 0, SIZEOF_RECT);

                result[i] = new Rect(_floatBufferRect[0], _floatBufferRect[1], _floatBufferRect[2], _floatBufferRect[3]);

                bytes.Shift(SIZEOF_RECT);
            }

            return result;
        }

        /// <summary>
        /// The size in bytes of the RectInt object.
        /// </summary>
        public int SizeofRectInt => SIZEOF_RECT_INT; //16

        /// <summary>
        /// Converts the given RectInt to bytes.
        /// </summary>
        /// <param name="input">The RectInt.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(RectInt input)
        {
            // Four ints x, y, width and height, the integer counterpart of Rect.
            byte[] result = new byte[SIZEOF_RECT_INT];

            // Add int values
            _intBufferRectInt[0] = input.x;
            _intBufferRectInt[1] = input.y;
            _intBufferRectInt[2] = input.width;
            _intBufferRectInt[3] = input.height;

            // Copy int values
            Buffer.BlockCopy(_intBufferRectInt, 0, result, 0, SIZEOF_RECT_INT);

            return result;
        }

        /// <summary>
        /// Converts the given RectInt collection to an byte array.
        /// </summary>
        /// <param name="input">The collection bytes.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<RectInt> input)
        {
            int length = input.Count;
            // 4 + 16n bytes for n rects.
            ByteBuffer result = new ByteBuffer(new byte[SIZEOF_INT + (SIZEOF_RECT_INT * length)]);

            result.Insert(ToBytes(length));

            foreach (RectInt element in input)
            {
                result.Insert(ToBytes(element));
            }

            return result.Array;
        }

        /// <summary>
        /// Converts the given Unity RectInt bytes to a RectInt.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Unity RectInt.</returns>
        public RectInt ReadRectInt(ref ArraySegment<byte> bytes)
        {
            // The four ints go to the RectInt constructor in write order.
            Buffer.BlockCopy(bytes.Array, bytes.Offset, _intBufferRectInt, 0, SIZEOF_RECT_INT);

            RectInt result = new RectInt(_intBufferRectInt[0], _intBufferRectInt[1], _intBufferRectInt[2], _intBufferRectInt[3]);

            bytes.Shift(SIZEOF_RECT_INT);
            return result;
        }

        /// <summary>
        /// Converts the given Unity RectInt bytes to a RectInt array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>The reading results.</returns>
        public RectInt[] ReadRectIntArray(ref ArraySegment<byte> bytes)
        {
            int length = ReadInt(ref bytes);

            RectInt[] result = new RectInt[length];

            for (int i = 0; i < length; i++)
            {
                Buffer.BlockCopy(bytes.Array, bytes.Offset, _intBufferRectInt, 0, SIZEOF_RECT_INT);

                result[i] = new RectInt(_intBufferRectInt[0], _intBufferRectInt[1], _intBufferRectInt[2], _intBufferRectInt[3]);

                bytes.Shift(SIZEOF_RECT_INT);
            }

            return result;
        }

        /// <summary>
        /// The size in bytes of the Bounds object.
        /// </summary>
        public int SizeofBounds => SIZEOF_BOUNDS; //24

        /// <summary>
        /// Converts the given Bounds to bytes.
        /// </summary>
        /// <param name="input">The Bounds.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(Bounds input)
        {
            // Stored as the center, then the size, six floats in all. Extents, min and max are not
            // written because the reader derives them from these two.
            byte[] result = new byte[SIZEOF_BOUNDS];

            // Add float values
            Vector3 center = input.center;
            Vector3 size = input.size;
            _floatBufferBounds[0] = center.x;
            _floatBufferBounds[1] = center.y;
            _floatBufferBounds[2] = center.z;
            _floatBufferBounds[3] = size.x;
            _floatBufferBounds[4] = size.y;
            _floatBufferBounds[5] = size.z;

            // Copy float values
            Buffer.BlockCopy(_floatBufferBounds, 0, result, 0, SIZEOF_BOUNDS);

            return result;
        }

        /// <summary>
        /// Converts the given Bounds collection to an byte array.
        /// </summary>
        /// <param name="input">The collection bytes.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<Bounds> input)
        {
            int length = input.Count;
            // 4 + 24n bytes for n bounds.
            ByteBuffer result = new ByteBuffer(new byte[SIZEOF_INT + (SIZEOF_BOUNDS * length)]);

            result.Insert(ToBytes(length));

            foreach (Bounds element in input)
            {
                result.Insert(ToBytes(element));
            }

            return result.Array;
        }

        /// <summary>
        /// Converts the given Unity Bounds bytes to a Bounds.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Unity Bounds.</returns>
        public Bounds ReadBoundArray(ref ArraySegment<byte> bytes)
        {
            // The local size receives floats 0 to 2, which ToBytes(Bounds) wrote as the center,
            // and the local center receives floats 3 to 5, the size. The Bounds constructor takes
            // center first, so passing them in this order restores the original value.
            Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferBounds, 0, SIZEOF_BOUNDS);

            Vector3 size = new Vector3(_floatBufferBounds[0], _floatBufferBounds[1], _floatBufferBounds[2]);
            Vector3 center = new Vector3(_floatBufferBounds[3], _floatBufferBounds[4], _floatBufferBounds[5]);

            bytes.Shift(SIZEOF_BOUNDS);
            return new Bounds(size, center);
        }

        /// <summary>
        /// Converts the given Unity Bounds bytes to a Bounds array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>The reading results.</returns>
        public Bounds[] ReadBoundsArray(ref ArraySegment<byte> bytes)
        {
            // Same six-float layout. The locals min and max hold the written center and size, and
            // they are passed to the Bounds constructor in that center-then-size order.
            int length = ReadInt(ref bytes);

            Bounds[] result = new Bounds[length];

            Vector3 min = new Vector3();
            Vector3 max = new Vector3();

            for (int i = 0; i < length; i++)
            {
                Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferBounds, 0, SIZEOF_BOUNDS);

                min = new Vector3(_floatBufferBounds[0], _floatBufferBounds[1], _floatBufferBounds[2]);
                max = new Vector3(_floatBufferBounds[3], _floatBufferBounds[4], _floatBufferBounds[5]);
                result[i] = new Bounds(min, max);

                bytes.Shift(SIZEOF_BOUNDS);
            }

            return result;
        }

        /// <summary>
        /// The size in bytes of the BoundsInt object.
        /// </summary>
        public int SizeofBoundsInt => SIZEOF_BOUNDS_INT; //24

        /// <summary>
        /// Converts the given BoundsInt to bytes.
        /// </summary>
        /// <param name="input">The BoundsInt.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(BoundsInt input)
        {
            // Writes the position (held in the local center) and then the size, as six ints.
            byte[] result = new byte[SIZEOF_BOUNDS_INT];

            // Add int values
            Vector3Int center = input.position;
            Vector3Int size = input.size;
            _intBufferBoundsInt[0] = center.x;
            _intBufferBoundsInt[1] = center.y;
            _intBufferBoundsInt[2] = center.z;
            _intBufferBoundsInt[3] = size.x;
            _intBufferBoundsInt[4] = size.y;
            _intBufferBoundsInt[5] = size.z;

            // Copy int values
            Buffer.BlockCopy(_intBufferBoundsInt, 0, result, 0, SIZEOF_BOUNDS_INT);

            return result;
        }

        /// <summary>
        /// Converts the given BoundsInt collection to an byte array.
        /// </summary>
        /// <param name="input">The collection bytes.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<BoundsInt> input)
        {
            int length = input.Count;
            // 4 + 24n bytes for n values.
            ByteBuffer result = new ByteBuffer(new byte[SIZEOF_INT + (SIZEOF_BOUNDS_INT * length)]);

            result.Insert(ToBytes(length));

            foreach (BoundsInt element in input)
            {
                result.Insert(ToBytes(element));
            }

            return result.Array;
        }

        /// <summary>
        /// Converts the given Unity BoundsInt bytes to a BoundsInt.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Unity BoundsInt.</returns>
        public BoundsInt ReadBoundsInt(ref ArraySegment<byte> bytes)
        {
            // Ints 0 to 2 are the written position and ints 3 to 5 the size. They reach the
            // BoundsInt constructor in that order, and its first parameter is the position.
            Buffer.BlockCopy(bytes.Array, bytes.Offset, _intBufferBoundsInt, 0, SIZEOF_BOUNDS_INT);

            Vector3Int size = new Vector3Int(_intBufferBoundsInt[0], _intBufferBoundsInt[1], _intBufferBoundsInt[2]);
            Vector3Int center = new Vector3Int(_intBufferBoundsInt[3], _intBufferBoundsInt[4], _intBufferBoundsInt[5]);

            // SIZEOF_BOUNDS and SIZEOF_BOUNDS_INT are both 24, so the segment moves exactly past
            // the 24 bytes just copied.
            bytes.Shift(SIZEOF_BOUNDS);
            return new BoundsInt(size, center);
        }

        /// <summary>
        /// Converts the given Unity BoundsInt bytes to a BoundsInt array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>The reading results.</returns>
        public BoundsInt[] ReadBoundsIntArray(ref ArraySegment<byte> bytes)
        {
            // Reads the count, then 24 bytes per element. The locals min and max carry the
            // position and size into the constructor.
            int length = ReadInt(ref bytes);

            BoundsInt[] result = new BoundsInt[length];

            Vector3Int min = new Vector3Int();
            Vector3Int max = new Vector3Int();

            for (int i = 0; i < length; i++)
            {
                Buffer.BlockCopy(bytes.Array, bytes.Offset, _intBufferBoundsInt, 0, SIZEOF_BOUNDS_INT);

                min = new Vector3Int(_intBufferBoundsInt[0], _intBufferBoundsInt[1], _intBufferBoundsInt[2]);
                max = new Vector3Int(_intBufferBoundsInt[3], _intBufferBoundsInt[4], _intBufferBoundsInt[5]);
                result[i] = new BoundsInt(min, max);

                bytes.Shift(SIZEOF_BOUNDS_INT);
            }

            return result;
        }

        /// <summary>
        /// The size in bytes of the Ray object.
        /// </summary>
        public int SizeofRay => SIZEOF_RAY; //24

        /// <summary>
        /// Converts the given Ray to bytes.
        /// </summary>
        /// <param name="input">The Ray.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(Ray input)
        {
            // Writes the origin, then the direction, six floats in all.
            byte[] result = new byte[SIZEOF_RAY];

            // Add float values
            Vector3 origin = input.origin;
            Vector3 direction = input.direction;

            _floatBufferRay[0] = origin.x;
            _floatBufferRay[1] = origin.y;
            _floatBufferRay[2] = origin.z;
            _floatBufferRay[3] = direction.x;
            _floatBufferRay[4] = direction.y;
            _floatBufferRay[5] = direction.z;

            // Copy float values
            Buffer.BlockCopy(_floatBufferRay, 0, result, 0, SIZEOF_RAY);

            return result;
        }

        /// <summary>
        /// Converts the given Ray collection to an byte array.
        /// </summary>
        /// <param name="input">The collection bytes.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<Ray> input)
        {
            int length = input.Count;
            // 4 + 24n bytes for n rays.
            ByteBuffer result = new ByteBuffer(new byte[SIZEOF_INT + (SIZEOF_RAY * length)]);

            result.Insert(ToBytes(length));

            foreach (Ray element in input)
            {
                result.Insert(ToBytes(element));
            }

            return result.Array;
        }

        /// <summary>
        /// Converts the given Unity Ray bytes to a Ray.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Unity Ray.</returns>
        public Ray ReadRay(ref ArraySegment<byte> bytes)
        {
            // Floats 0 to 2 become the origin and floats 3 to 5 the direction, matching the write
            // order.
            Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferRay, 0, SIZEOF_RAY);

            Vector3 origin = new Vector3(_floatBufferRay[0], _floatBufferRay[1], _floatBufferRay[2]);
            Vector3 direction = new Vector3(_floatBufferRay[3], _floatBufferRay[4], _floatBufferRay[5]);

            bytes.Shift(SIZEOF_RAY);
            return new Ray(origin, direction);
        }

        /// <summary>
        /// Converts the given Unity Ray bytes to a Ray array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>The reading results.</returns>
        public Ray[] ReadRayArray(ref ArraySegment<byte> bytes)
        {
            // Reads the count, then 24 bytes per ray, rebuilding the origin and direction each
            // pass.
            int length = ReadInt(ref bytes);

            Ray[] result = new Ray[length];

            Vector3 origin = new Vector3();
            Vector3 direction = new Vector3();

            for (int i = 0; i < length; i++)
            {
                Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferRay, 0, SIZEOF_RAY);

                origin = new Vector3(_floatBufferRay[0], _floatBufferRay[1], _floatBufferRay[2]);
                direction = new Vector3(_floatBufferRay[3], _floatBufferRay[4], _floatBufferRay[5]);
                result[i] = new Ray(origin, direction);

                bytes.Shift(SIZEOF_RAY);
            }

            return result;
        }

        /// <summary>
        /// The size in bytes of the Ray2D object.
        /// </summary>
        public int SizeofRay2D => SIZEOF_RAY_2D; //16

        /// <summary>
        /// Converts the given Ray2D to bytes.
        /// </summary>
        /// <param name="input">The Ray2D.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(Ray2D input)
        {
            // Writes origin x and y, then direction x and y, four floats or 16 bytes.
            byte[] result = new byte[SIZEOF_RAY_2D];

            // Add float values
            Vector2 origin = input.origin;
            Vector2 direction = input.direction;

            _floatBufferRay2D[0] = origin.x;
            _floatBufferRay2D[1] = origin.y;
            _floatBufferRay2D[2] = direction.x;
            _floatBufferRay2D[3] = direction.y;

            // Copy float values
            Buffer.BlockCopy(_floatBufferRay2D, 0, result, 0, SIZEOF_RAY_2D);

            return result;
        }

        /// <summary>
        /// Converts the given Ray2D collection to an byte array.
        /// </summary>
        /// <param name="input">The collection bytes.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<Ray2D> input)
        {
            int length = input.Count;
            // 4 + 16n bytes for n rays.
            ByteBuffer result = new ByteBuffer(new byte[SIZEOF_INT + (SIZEOF_RAY_2D * length)]);

            result.Insert(ToBytes(length));

            foreach (Ray2D element in input)
            {
                result.Insert(ToBytes(element));
            }

            return result.Array;
        }

        /// <summary>
        /// Converts the given Unity Ray2D bytes to a Ray2D.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Unity Ray2D.</returns>
        public Ray2D ReadRay2D(ref ArraySegment<byte> bytes)
        {
            // Floats 0 and 1 become the origin and floats 2 and 3 the direction.
            Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferRay2D, 0, SIZEOF_RAY_2D);

            Vector2 origin = new Vector2(_floatBufferRay2D[0], _floatBufferRay2D[1]);
            Vector2 direction = new Vector2(_floatBufferRay2D[2], _floatBufferRay2D[3]);

            bytes.Shift(SIZEOF_RAY_2D);
            return new Ray2D(origin, direction);
        }

        /// <summary>
        /// Converts the given Unity Ray2D bytes to a Ray2D array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>The reading results.</returns>
        public Ray2D[] ReadRay2DArray(ref ArraySegment<byte> bytes)
        {
            // Reads the count, then 16 bytes per element.
            int length = ReadInt(ref bytes);

            Ray2D[] result = new Ray2D[length];

            Vector2 origin = new Vector2();
            Vector2 direction = new Vector2();

            for (int i = 0; i < length; i++)
            {
                Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferRay2D, 0, SIZEOF_RAY_2D);

                origin = new Vector2(_floatBufferRay2D[0], _floatBufferRay2D[1]);
                direction = new Vector2(_floatBufferRay2D[2], _floatBufferRay2D[3]);
                result[i] = new Ray2D(origin, direction);

                bytes.Shift(SIZEOF_RAY_2D);
            }

            return result;
        }

        /// <summary>
        /// The size in bytes of the Matrix4x4 object.
        /// </summary>
        public int SizeofMatrix4X4 => SIZEOF_MATRIX4_X4; //64

        /// <summary>
        /// Converts the given Matrix4x4 to bytes.
        /// </summary>
        /// <param name="input">The Matrix4x4.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(Matrix4x4 input)
        {
            // All 16 elements go through the matrix's single-index indexer. The reader uses the
            // same indexer, so the element order round-trips whatever order the indexer follows.
            byte[] data = new byte[SIZEOF_MATRIX4_X4];

            // Add float values
            for (int i = 0; i < MATRIX4_X4_COMPONENTS; i++)
            {
                _floatBufferMatrix4X4[i] = input[i];
            }

            // Copy float values
            Buffer.BlockCopy(_floatBufferMatrix4X4, 0, data, 0, SIZEOF_MATRIX4_X4);

            return data;
        }

        /// <summary>
        /// Converts the given Matrix4x4 collection to an byte array.
        /// </summary>
        /// <param name="input">The collection bytes.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<Matrix4x4> input)
        {
            int length = input.Count;
            // 4 + 64n bytes for n matrices.
            ByteBuffer buffer = new ByteBuffer(new byte[SIZEOF_INT + (SIZEOF_MATRIX4_X4 * length)]);
            buffer.Insert(ToBytes(length));

            foreach (Matrix4x4 value in input)
            {
                buffer.Insert(ToBytes(value));
            }

            return buffer.Array;
        }

        /// <summary>
        /// Converts the given bytes to a Matrix4x4.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Matrix4x4.</returns>
        public Matrix4x4 ReadMatrix4x4(ref ArraySegment<byte> bytes)
        {
            // Starts from a zero matrix and then sets all 16 elements, so none of the starting
            // zeros reach the result.
            Matrix4x4 result = new Matrix4x4();

            Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferMatrix4X4, 0, SIZEOF_MATRIX4_X4);

            for (int i = 0; i < MATRIX4_X4_COMPONENTS; i++)
            {
                result[i] = _floatBufferMatrix4X4[i];
            }

            bytes.Shift(SIZEOF_MATRIX4_X4);
            return result;
        }

        /// <summary>
        /// Converts the given bytes to a Matrix4x4 array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Matrix4x4 array.</returns>
        public Matrix4x4[] ReadMatrix4x4Array(ref ArraySegment<byte> bytes)
        {
            int length = ReadInt(ref bytes);
            Matrix4x4[] result = new Matrix4x4[length];
            // One working matrix is reused. Each pass overwrites all 16 elements, and assigning it
            // into the array copies the struct, so earlier slots keep their values.
            Matrix4x4 value = new Matrix4x4();

            for (int i = 0; i < length; i++)
            {
                Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferMatrix4X4, 0, SIZEOF_MATRIX4_X4);

                for (int j = 0; j < MATRIX4_X4_COMPONENTS; j++)
                {
                    value[j] = _floatBufferMatrix4X4[j];
                }

                result[i] = value;

                bytes.Shift(SIZEOF_MATRIX4_X4);
            }

            return result;
        }

        /// <summary>
        /// The size in bytes of the Color object.
        /// </summary>
        public int SizeofColor => SIZEOF_COLOR; //16

        /// <summary>
        /// Converts the given Unity Color to bytes.
        /// </summary>
        /// <param name="input">The Color.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(Color input)
        {
            // Writes r, g, b, a as floats. Values outside 0 to 1 are copied as they are.
            byte[] result = new byte[SIZEOF_COLOR];

            // Add float values
            _floatBufferColor[0] = input.r;
            _floatBufferColor[1] = input.g;
            _floatBufferColor[2] = input.b;
            _floatBufferColor[3] = input.a;

            // Copy float values
            Buffer.BlockCopy(_floatBufferColor, 0, result, 0, SIZEOF_COLOR);

            return result;
        }

        /// <summary>
        /// Converts the given Unity Color collection to an byte array.
        /// </summary>
        /// <param name="input">The collection bytes.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<Color> input)
        {
            int length = input.Count;
            // 4 + 16n bytes for n colors.
            ByteBuffer result = new ByteBuffer(new byte[SIZEOF_INT + (SIZEOF_COLOR * length)]);

            result.Insert(ToBytes(length));

            foreach (Color element in input)
            {
                result.Insert(ToBytes(element));
            }

            return result.Array;
        }

        /// <summary>
        /// Converts the given bytes to an Unity Color.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Unity Color.</returns>
        public Color ReadColor(ref ArraySegment<byte> bytes)
        {
            Color result;

            // The four floats are read back as r, g, b, a.
            Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferColor, 0, SIZEOF_COLOR);

            result = new Color(_floatBufferColor[0], _floatBufferColor[1], _floatBufferColor[2], _floatBufferColor[3]);
            bytes.Shift(SIZEOF_COLOR);

            return result;
        }

        /// <summary>
        /// Converts the given bytes to an Unity Color array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Unity Color array.</returns>
        public Color[] ReadColorArray(ref ArraySegment<byte> bytes)
        {
            // Reads the count, then 16 bytes per color.
            int length = ReadInt(ref bytes);
            Color[] result = new Color[length];

            for (int i = 0; i < length; i++)
            {
                Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferColor, 0, SIZEOF_COLOR);

                result[i] = new Color(_floatBufferColor[0], _floatBufferColor[1], _floatBufferColor[2], _floatBufferColor[3]);

                bytes.Shift(SIZEOF_COLOR);
            }

            return result;
        }

        /// <summary>
        /// The size in bytes of the Pose object.
        /// </summary>
        public int SizeofPose => SIZEOF_POSE; //28

        /// <summary>
        /// Converts the given Unity Pose to bytes.
        /// </summary>
        /// <param name="input">The Pose.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(Pose input)
        {
            // Position x, y, z fills floats 0 to 2 and rotation x, y, z, w fills floats 3 to 6,
            // through the Vector3 and Quaternion indexers. Seven floats make 28 bytes.
            byte[] data = new byte[SIZEOF_POSE];

            // Add float values
            Vector3 position = input.position;
            Quaternion rotation = input.rotation;
            for (int i = 0; i < VECTOR3_COMPONENTS; i++)
            {
                _floatBufferPose[i] = position[i];
            }
            for (int i = 0; i < QUATERNION_COMPONENTS; i++)
            {
                // The offset of 3 places the rotation right after the three position floats.
                _floatBufferPose[3 + i] = rotation[i];
            }

            // Copy float values
            Buffer.BlockCopy(_floatBufferPose, 0, data, 0, SIZEOF_POSE);

            return data;
        }

        /// <summary>
        /// Converts the given Unity Pose collection to an byte array.
        /// </summary>
        /// <param name="input">The collection bytes.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<Pose> input)
        {
            int length = input.Count;
            // 4 + 28n bytes for n poses.
            ByteBuffer result = new ByteBuffer(new byte[SIZEOF_INT + (SIZEOF_POSE * length)]);

            result.Insert(ToBytes(length));

            foreach (Pose element in input)
            {
                result.Insert(ToBytes(element));
            }

            return result.Array;
        }

        /// <summary>
        /// Converts the given bytes to an Unity Pose.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Unity Pose.</returns>
        public Pose ReadPose(ref ArraySegment<byte> bytes)
        {
            // Here the shift comes right after the copy. The struct is then built from the scratch
            // buffer alone, which no longer depends on the segment.
            Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferPose, 0, SIZEOF_POSE);
            bytes.Shift(SIZEOF_POSE);

            // The loops below overwrite every component, so the starting zero and identity values
            // never reach the result.
            Vector3 position = Vector3.zero;
            Quaternion rotation = Quaternion.identity;
            for (int i = 0; i < VECTOR3_COMPONENTS; i++)
            {
                // The Vector3 indexer setter writes x, y, z for i = 0, 1, 2.
                position[i] = _floatBufferPose[i];
            }
            for (int i = 0; i < QUATERNION_COMPONENTS; i++)
            {
                // The Quaternion indexer writes x, y, z, w for i = 0 to 3, matching the order
                // ToBytes(Pose) wrote.
                rotation[i] = _floatBufferPose[3 + i];
            }

            return new Pose(position, rotation);
        }

        /// <summary>
        /// Converts the given bytes to an Unity Pose array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Unity Pose array.</returns>
        public Pose[] ReadPoseArray(ref ArraySegment<byte> bytes)
        {
            int length = ReadInt(ref bytes);
            Pose[] result = new Pose[length];

            // position and rotation are reused across elements. Every component is overwritten
            // each pass, and Pose takes them by value.
            Vector3 position = Vector3.zero;
            Quaternion rotation = Quaternion.identity;

            for (int i = 0; i < length; i++)
            {
                Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferPose, 0, SIZEOF_POSE);
                bytes.Shift(SIZEOF_POSE);

                for (int j = 0; j < VECTOR3_COMPONENTS; j++)
                {
                    position[j] = _floatBufferPose[j];
                }
                for (int j = 0; j < QUATERNION_COMPONENTS; j++)
                {
                    rotation[j] = _floatBufferPose[3 + j];
                }

                result[i] = new Pose(position, rotation);
            }

            return result;
        }

        /// <summary>
        /// The size in bytes of the Unity Plane object.
        /// </summary>
        public int SizeofPlane => SIZEOF_PLANE; //16

        /// <summary>
        /// Converts the given Unity Plane to bytes.
        /// </summary>
        /// <param name="input">The Plane.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(Plane input)
        {
            // Writes the normal's x, y, z into floats 0 to 2 and the distance into float 3, 16
            // bytes in all.
            byte[] data = new byte[SIZEOF_PLANE];

            // Add float values
            Vector3 position = input.normal;
            float distance = input.distance;
            for (int i = 0; i < VECTOR3_COMPONENTS; i++)
            {
                _floatBufferPlane[i] = position[i];
            }
            _floatBufferPlane[3] = distance;

            // Copy float values
            Buffer.BlockCopy(_floatBufferPlane, 0, data, 0, SIZEOF_PLANE);

            return data;
        }

        /// <summary>
        /// Converts the given Unity Plane collection to an byte array.
        /// </summary>
        /// <param name="input">The collection bytes.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<Plane> input)
        {
            int length = input.Count;
            // 4 + 16n bytes for n planes.
            ByteBuffer result = new ByteBuffer(SIZEOF_INT + (SIZEOF_PLANE * length));

            result.Insert(ToBytes(length));

            foreach (Plane element in input)
            {
                result.Insert(ToBytes(element));
            }

            return result.Array;
        }

        /// <summary>
        /// Converts the given bytes to an Unity Plane.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Unity Plane.</returns>
        public Plane ReadPlane(ref ArraySegment<byte> bytes)
        {
            // Copies and skips 16 bytes, then rebuilds the plane from the normal and the distance.
            Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferPlane, 0, SIZEOF_PLANE);
            bytes.Shift(SIZEOF_PLANE);

            Vector3 normal = Vector3.zero;
            for (int i = 0; i < VECTOR3_COMPONENTS; i++)
            {
                // The Vector3 indexer puts floats 0 to 2 back into x, y, z.
                normal[i] = _floatBufferPlane[i];
            }
            float distance = _floatBufferPlane[3];

            return new Plane(normal, distance);
        }

        /// <summary>
        /// Converts the given bytes to an Unity Plane array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Unity Plane array.</returns>
        public Plane[] ReadPlaneArray(ref ArraySegment<byte> bytes)
        {
            // Reads the count, then one 16-byte plane per element. The normal vector is reused and
            // fully overwritten each pass.
            int length = ReadInt(ref bytes);
            Plane[] result = new Plane[length];

            Vector3 normal = Vector3.zero;
            for (int i = 0; i < length; i++)
            {
                // 4 * SIZEOF_FLOAT is 16, the same as SIZEOF_PLANE, so the copy and the shift
                // cover the same bytes.
                Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferPlane, 0, 4 * SIZEOF_FLOAT);
                bytes.Shift(SIZEOF_PLANE);

                for (int j = 0; j < VECTOR3_COMPONENTS; j++)
                {
                    normal[j] = _floatBufferPlane[j];
                }

                result[i] = new Plane(normal, _floatBufferPlane[3]);
            }

            return result;
        }

        /// <summary>
        /// The size in bytes of the Unity Resolution object.
        /// </summary>
        public int SizeofResolution => SIZEOF_RESOLUTION; // 12

        /// <summary>
        /// Converts the given Unity Resolution to bytes.
        /// </summary>
        /// <param name="input">The Resolution.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(Resolution input)
        {
            // Writes width, height and refreshRate as ints, 12 bytes in all. SIZEOF_RESOLUTION
            // reuses VECTOR3_COMPONENTS as the count of three.
            byte[] data = new byte[SIZEOF_RESOLUTION];

            // Add int values
            _floatBufferResolution[0] = input.width;
            _floatBufferResolution[1] = input.height;
            _floatBufferResolution[2] = input.refreshRate;

            // Copy int values
            Buffer.BlockCopy(_floatBufferResolution, 0, data, 0, SIZEOF_RESOLUTION);

            return data;
        }

        /// <summary>
        /// Converts the given Unity Resolution collection to an byte array.
        /// </summary>
        /// <param name="input">The collection bytes.</param>
        /// <returns>A byte array.</returns>
        public byte[] ToBytes(ICollection<Resolution> input)
        {
            int length = input.Count;
            // 4 + 12n bytes for n resolutions.
            ByteBuffer result = new ByteBuffer(new byte[SIZEOF_INT + (SIZEOF_RESOLUTION * length)]);

            result.Insert(ToBytes(length));

            foreach (Resolution element in input)
            {
                result.Insert(ToBytes(element));
            }

            return result.Array;
        }

        /// <summary>
        /// Converts the given bytes to an Unity Resolution.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Unity Resolution.</returns>
        public Resolution ReadResolution(ref ArraySegment<byte> bytes)
        {
            // The three ints are restored to width, height and refreshRate through an object
            // initializer.
            Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferResolution, 0, SIZEOF_RESOLUTION);
            bytes.Shift(SIZEOF_RESOLUTION);

            return new Resolution
            {
                width = _floatBufferResolution[0],
                height = _floatBufferResolution[1],
                refreshRate = _floatBufferResolution[2]
            };
        }

        /// <summary>
        /// Converts the given bytes to an Unity Resolution array.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <returns>A Unity Resolution array.</returns>
        public Resolution[] ReadResolutionArray(ref ArraySegment<byte> bytes)
        {
            // Reads the count, then 12 bytes per resolution.
            int length = ReadInt(ref bytes);
            Resolution[] result = new Resolution[length];

            for (int i = 0; i < length; i++)
            {
                Buffer.BlockCopy(bytes.Array, bytes.Offset, _floatBufferResolution, 0, SIZEOF_RESOLUTION);
                bytes.Shift(SIZEOF_RESOLUTION);

                result[i] = new Resolution
                {
                    width = _floatBufferResolution[0],
                    height = _floatBufferResolution[1],
                    refreshRate = _floatBufferResolution[2]
                };
            }

            return result;
        }

        /// <summary>
        /// Determines if the type is supported by this package.
        /// </summary>
        /// <param name="type"> The type to be identified.</param>
        /// <returns>The value of the operation.</returns>
        public bool IsSupportedType(Type type) => _supportedTypes.Contains(type);

        #region Unity Functions

        /// <summary>
        /// Converts the given object array to bytes - if possible.
        /// </summary>
        /// <param name="args">The given object array.</param>
        /// <exception cref="ArgumentException">If one of the object types is not supported by the serialization provider.</exception>
        /// <returns>A binaryserialized object array.</returns>
        public byte[] ArgsToBytes(object[] args)
        {
            // The layout is a four-byte argument count, then each argument's one-byte tag and its
            // payload. For {5, "hi"}: 4 (count) + 1 (tag Int, 8) + 4 + 1 (tag String, 22) + 4 + 2
            // = 16 bytes.
            List<byte[]> result = new List<byte[]>();
            result.Add(ToBytes(args.Length));

            // ParameterToBytes throws for an unsupported argument, so the method either returns
            // bytes for every argument or none at all.
            foreach (byte[][] item in args.Select(ParameterToBytes))
            {
                // The tag goes in before the payload, which is the order BytesToParameter reads
                // them.
                result.Add(item[0]);
                result.Add(item[1]);
            }

            return new ByteBuffer(result.ToArray()).Array;
        }

        /// <summary>
        /// Converts the given object to bytes - iff possible.
        /// </summary>
        /// <param name="parameter">The objects to be converted.</param>
        /// <exception cref="ArgumentException">If the object type is not supported by the serialization provider.</exception>
        /// <returns>Collection with type identifier at [0] and object data at [1].</returns>
        public byte[][] ParameterToBytes(object parameter)
        {
            // parameter.GetType() runs before any check, so a null argument fails here with a
            // NullReferenceException.
            Type type = parameter.GetType();
            byte[][] result = new byte[2][];
            SynchronizableTypes synchronizableIdentifier;

            // Enums and ISynchronizable objects are matched by pattern first. Their runtime type
            // is the concrete enum or class, which never equals the typeof(Enum) or
            // typeof(ISynchronizable) entry that IsSupportedType looks for.
            switch (parameter)
            {
                case Enum enumObject:
                    synchronizableIdentifier = SynchronizableTypes.ENUM;
                    result[0] = new[] { (byte)synchronizableIdentifier };
                    // The payload carries the enum's type name, so BytesToParameter can rebuild
                    // the concrete enum without knowing it in advance.
                    result[1] = ToBytesDynamic(enumObject, enumObject.GetType());

                    return result;

                case ISynchronizable synchronizableObject:
                    {
                        synchronizableIdentifier = SynchronizableTypes.ISynchronizable;
                        result[0] = new[] { (byte)synchronizableIdentifier };
                        // The payload starts with the concrete class name, which
                        // ReadSynchronizableDynamic uses to create the instance before calling its
                        // FromBytes.
                        result[1] = ToBytesDynamic(synchronizableObject, synchronizableObject.GetType());
                        return result;
                    }
            }

            // Every other value must match a _supportedTypes entry exactly. A List<int>, for
            // example, is rejected even though it is an ICollection<int>.
            if (!IsSupportedType(type))
            {
                throw new ArgumentException($"The type {type} is not supported for synchronization!");
            }

            // A type that passes the set check but has no _typeToByte entry throws
            // KeyNotFoundException here, so the two tables must list the same types.
            synchronizableIdentifier = _typeToByte[type];
            result[0] = new[] { (byte)synchronizableIdentifier };

            // Arrays of the integer types are cast explicitly and go to the ICollection overloads,
            // which write the count followed by the raw elements.
            if (type == TYPEOF_INT_ARRAY) result[1] = ToBytes((int[])parameter);
            else if (type == TYPEOF_UINT_ARRAY) result[1] = ToBytes((uint[])parameter);
            else if (type == TYPEOF_SHORT_ARRAY) result[1] = ToBytes((short[])parameter);
            else if (type == TYPEOF_USHORT_ARRAY) result[1] = ToBytes((ushort[])parameter);
            else if (type == TYPEOF_LONG_ARRAY) result[1] = ToBytes((long[])parameter);
            else if (type == TYPEOF_ULONG_ARRAY) result[1] = ToBytes((ulong[])parameter);
            else switch (parameter)
                {
                    // A single byte is sent as itself, one byte with no prefix, matching ReadByte.
                    case byte d:
                        result[1] = new[] { d };
                        break;
                    case byte[] d:
                        {
                            // A byte[] gets a four-byte count in front, the layout
                            // ReadByteArray(ref) expects.
                            result[1] = new ByteBuffer(ToBytes(d.Length), d).Array;
                            break;
                        }
                    // A bool becomes one byte through BitConverter.
                    case bool d:
                        {
                            result[1] = ToBytes(d);
                            break;
                        }
                    case bool[] d:
                        result[1] = ToBytes(d);
                        break;
                    case short d:
                        result[1] = ToBytes(d);
                        break;
                    case int d:
                        result[1] = ToBytes(d);
                        break;
                    case long d:
                        result[1] = ToBytes(d);
                        break;
                    case ushort d:
                        result[1] = ToBytes(d);
                        break;
                    case uint d:
                        result[1] = ToBytes(d);
                        break;
                    case ulong d:
                        result[1] = ToBytes(d);
                        break;
                    case float d:
                        result[1] = ToBytes(d);
                        break;
                    case float[] d:
                        result[1] = ToBytes(d);
                        break;
                    case double d:
                        result[1] = ToBytes(d);
                        break;
                    case double[] d:
                        result[1] = ToBytes(d);
                        break;
                    // A string is written as length-prefixed UTF-8. A string[] resolves to the
                    // ICollection<string> overload, which adds the string count in front.
                    case string d:
                        result[1] = ToBytes(d);
                        break;
                    case string[] d:
                        result[1] = ToBytes(d);
                        break;
                    case char d:
                        result[1] = ToBytes(d);
                        break;
                    case char[] d:
                        result[1] = ToBytes(d);
                        break;
                    case DateTime d:
                        result[1] = ToBytes(d);
                        break;
                    case DateTime[] d:
                        result[1] = ToBytes(d);
                        break;
                    case Vector2 d:
                        result[1] = ToBytes(d);
                        break;
                    case Vector2[] d:
                        result[1] = ToBytes(d);
                        break;
                    case Vector2Int d:
                        result[1] = ToBytes(d);
                        break;
                    case Vector2Int[] d:
                        result[1] = ToBytes(d);
                        break;
                    case Vector3 d:
                        result[1] = ToBytes(d);
                        break;
                    case Vector3[] d:
                        result[1] = ToBytes(d);
                        break;
                    case Vector3Int d:
                        result[1] = ToBytes(d);
                        break;
                    case Vector3Int[] d:
                        result[1] = ToBytes(d);
                        break;
                    case Vector4 d:
                        result[1] = ToBytes(d);
                        break;
                    case Vector4[] d:
                        result[1] = ToBytes(d);
                        break;
                    case Quaternion d:
                        result[1] = ToBytes(d);
                        break;
                    case Quaternion[] d:
                        result[1] = ToBytes(d);
                        break;
                    case Rect d:
                        result[1] = ToBytes(d);
                        break;
                    case Rect[] d:
                        result[1] = ToBytes(d);
                        break;
                    case RectInt d:
                        result[1] = ToBytes(d);
                        break;
                    case RectInt[] d:
                        result[1] = ToBytes(d);
                        break;
                    case Bounds d:
                        result[1] = ToBytes(d);
                        break;
                    case Bounds[] d:
                        result[1] = ToBytes(d);
                        break;
                    case BoundsInt d:
                        result[1] = ToBytes(d);
                        break;
                    case BoundsInt[] d:
                        result[1] = ToBytes(d);
                        break;
                    case Ray d:
                        result[1] = ToBytes(d);
                        break;
                    case Ray[] d:
                        result[1] = ToBytes(d);
                        break;
                    case Ray2D d:
                        result[1] = ToBytes(d);
                        break;
                    case Ray2D[] d:
                        result[1] = ToBytes(d);
                        break;
                    case Matrix4x4 d:
                        result[1] = ToBytes(d);
                        break;
                    case Matrix4x4[] d:
                        result[1] = ToBytes(d);
                        break;
                    case TimeSpan d:
                        result[1] = ToBytes(d);
                        break;
                    case TimeSpan[] d:
                        result[1] = ToBytes(d);
                        break;
                    // A Type[] goes through ToBytes(ICollection<Type>) as a count followed by
                    // length-prefixed assembly-qualified names.
                    case Type[] d:
                        result[1] = ToBytes(d);
                        break;
                    case Color d:
                        result[1] = ToBytes(d);
                        break;
                    case Color[] d:
                        result[1] = ToBytes(d);
                        break;
                    case Pose d:
                        result[1] = ToBytes(d);
                        break;
                    case Pose[] d:
                        result[1] = ToBytes(d);
                        break;
                    case Plane d:
                        result[1] = ToBytes(d);
                        break;
                    case Plane[] d:
                        result[1] = ToBytes(d);
                        break;
                    case Resolution d:
                        result[1] = ToBytes(d);
                        break;
                    case Resolution[] d:
                        result[1] = ToBytes(d);
                        break;
                    // Reached by a type that passed both tables but has no branch in this switch.
                    default:
                        throw new ArgumentException($"The type {parameter.GetType()} is not supported for synchronization!");
                }

            return result;
        }

        /// <summary>
        /// Converts the given bytes to a parameter.
        /// </summary>
        /// <param name="bytes">The source bytes as reference.</param>
        /// <exception cref="ArgumentOutOfRangeException">If the given byte don't match a any type or is not supported.</exception>
        /// <returns>A binaryserialized object.</returns>
        public object BytesToParameter(ref ArraySegment<byte> bytes)
        {
            // The tag is a single byte because SynchronizableTypes is byte-backed. ReadEnum reads
            // it and advances the segment before the payload reader runs.
            SynchronizableTypes type = ReadEnum<SynchronizableTypes>(ref bytes);
            switch (type)
            {
                case SynchronizableTypes.Byte:
                    return ReadByte(ref bytes);

                // ByteArray uses the count-prefixed reader, matching the byte[] branch of
                // ParameterToBytes.
                case SynchronizableTypes.ByteArray:
                    return ReadByteArray(ref bytes);

                case SynchronizableTypes.Bool:
                    return ReadBool(ref bytes);

                case SynchronizableTypes.BoolArray:
                    return ReadBoolArray(ref bytes);

                case SynchronizableTypes.Short:
                    return ReadShort(ref bytes);

                case SynchronizableTypes.ShortArray:
                    return ReadShortArray(ref bytes);

                case SynchronizableTypes.Int:
                    return ReadInt(ref bytes);

                case SynchronizableTypes.IntArray:
                    return ReadIntArray(ref bytes);

                case SynchronizableTypes.Long:
                    return ReadLong(ref bytes);

                case SynchronizableTypes.LongArray:
                    return ReadLongArray(ref bytes);

                case SynchronizableTypes.UShort:
                    return ReadUShort(ref bytes);

                case SynchronizableTypes.UShortArray:
                    return ReadUShortArray(ref bytes);

                case SynchronizableTypes.UInt:
                    return ReadUInt(ref bytes);

                case SynchronizableTypes.UIntArray:
                    return ReadUIntArray(ref bytes);

                case SynchronizableTypes.ULong:
                    return ReadULong(ref bytes);

                case SynchronizableTypes.ULongArray:
                    return ReadULongArray(ref bytes);

                case SynchronizableTypes.Float:
                    return ReadFloat(ref bytes);

                case SynchronizableTypes.FloatArray:
                    return ReadFloatArray(ref bytes);

                case SynchronizableTypes.Double:
                    return ReadDouble(ref bytes);

                case SynchronizableTypes.DoubleArray:
                    return ReadDoubleArray(ref bytes);

                case SynchronizableTypes.String:
                    return ReadString(ref bytes);

                case SynchronizableTypes.StringArray:
                    return ReadStringArray(ref bytes);

                case SynchronizableTypes.Char:
                    return ReadChar(ref bytes);

                case SynchronizableTypes.CharArray:
                    return ReadCharArray(ref bytes);

                case SynchronizableTypes.DataTime:
                    return ReadDateTime(ref bytes);

                case SynchronizableTypes.DataTimeArray:
                    return ReadDateTimeArray(ref bytes);

                case SynchronizableTypes.Vector2:
                    return ReadVector2(ref bytes);

                case SynchronizableTypes.Vector2Array:
                    return ReadVector2Array(ref bytes);

                case SynchronizableTypes.Vector2Int:
                    return ReadVector2Int(ref bytes);

                case SynchronizableTypes.Vector2IntArray:
                    return ReadVector2IntArray(ref bytes);

                case SynchronizableTypes.Vector3:
                    return ReadVector3(ref bytes);

                case SynchronizableTypes.Vector3Array:
                    return ReadVector3Array(ref bytes);

                case SynchronizableTypes.Vector3Int:
                    return ReadVector3Int(ref bytes);

                case SynchronizableTypes.Vector3IntArray:
                    return ReadVector3IntArray(ref bytes);

                case SynchronizableTypes.Vector4:
                    return ReadVector4(ref bytes);

                case SynchronizableTypes.Vector4Array:
                    return ReadVector4Array(ref bytes);

                case SynchronizableTypes.Quaternion:
                    return ReadQuaternion(ref bytes);

                case SynchronizableTypes.QuaternionArray:
                    return ReadQuaternionArray(ref bytes);

                case SynchronizableTypes.Rect:
                    return ReadRect(ref bytes);

                case SynchronizableTypes.RectArray:
                    return ReadRectArray(ref bytes);

                case SynchronizableTypes.RectInt:
                    return ReadRectInt(ref bytes);

                case SynchronizableTypes.RectIntArray:
                    return ReadRectIntArray(ref bytes);

                // The single-value Bounds reader is ReadBoundArray, while the array reader is
                // ReadBoundsArray.
                case SynchronizableTypes.Bounds:
                    return ReadBoundArray(ref bytes);

                case SynchronizableTypes.BoundsArray:
                    return ReadBoundsArray(ref bytes);

                case SynchronizableTypes.BoundsInt:
                    return ReadBoundsInt(ref bytes);

                case SynchronizableTypes.BoundsIntArray:
                    return ReadBoundsIntArray(ref bytes);

                case SynchronizableTypes.Ray:
                    return ReadRay(ref bytes);

                case SynchronizableTypes.RayArray:
                    return ReadRayArray(ref bytes);

                case SynchronizableTypes.Ray2D:
                    return ReadRay2D(ref bytes);

                case SynchronizableTypes.Ray2DArray:
                    return ReadRay2DArray(ref bytes);

                case SynchronizableTypes.Matrix4x4:
                    return ReadMatrix4x4(ref bytes);

                case SynchronizableTypes.Matrix4x4Array:
                    return ReadMatrix4x4Array(ref bytes);

                case SynchronizableTypes.TimeSpan:
                    return ReadTimeSpan(ref bytes);

                case SynchronizableTypes.TimeSpanArray:
                    return ReadTimeSpanArray(ref bytes);

                case SynchronizableTypes.TypeArray:
                    return ReadTypeArray(ref bytes);

                case SynchronizableTypes.Color:
                    return ReadColor(ref bytes);

                case SynchronizableTypes.ColorArray:
                    return ReadColorArray(ref bytes);

                case SynchronizableTypes.Pose:
                    return ReadPose(ref bytes);

                case SynchronizableTypes.PoseArray:
                    return ReadPoseArray(ref bytes);

                case SynchronizableTypes.Plane:
                    return ReadPlane(ref bytes);

                case SynchronizableTypes.PlaneArray:
                    return ReadPlaneArray(ref bytes);

                case SynchronizableTypes.Resolution:
                    return ReadResolution(ref bytes);

                case SynchronizableTypes.ResolutionArray:
                    return ReadResolutionArray(ref bytes);

                // ENUM and ISynchronizable payloads start with a type name, so these readers take
                // the concrete type from the data itself.
                case SynchronizableTypes.ENUM:
                    return ReadEnumDynamic(ref bytes);

                case SynchronizableTypes.ISynchronizable:
                    {
                        return ReadSynchronizableDynamic(ref bytes);
                    }
                // Any tag without a case here, including members of SynchronizableTypes that are
                // not handled, throws ArgumentOutOfRangeException. By then the segment has already
                // moved past the tag byte.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Converts the given bytes to an object array - if possible.
        /// </summary>
        /// <param name="bytes">The bytes to be converted.</param>
        /// <exception cref="ArgumentException">If the type cannot be rebuild as it is not possible to be transmitted.</exception>
        /// <returns>An object array with the byte information.</returns>
        public object[] BytesToArgs(ArraySegment<byte> bytes)
        {
            // The segment is passed by value, so the caller's copy is not advanced. Only this
            // method's local copy moves as each parameter is read.
            List<object> result = new List<object>();
            // The leading count written by ArgsToBytes bounds the loop, and each BytesToParameter
            // call consumes one tag and its payload.
            int parameterCount = ReadInt(ref bytes);
            for (int i = 0; i < parameterCount; i++)
            {
                object element = BytesToParameter(ref bytes);
                result.Add(element);
            }

            return result.ToArray();
        }
        #endregion
    }
}
