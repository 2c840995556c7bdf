/*
 * Shrinks the bytes that Unity Netcode sends for common value types. For each type it offers a
 * full-precision serializer next to lossy packed forms: half floats, clamped bytes and ushorts,
 * 10-bit Euler angles packed into four bytes, fixed-point doubles, and eight bools in one byte.
 * Each serializer is one method that runs on both sides. When the BufferSerializer writes, it
 * encodes the ref value into a small local and SerializeValue sends it; when it reads,
 * SerializeValue fills that local and the reader branch decodes it back into the ref value.
 * Because the same code runs in both directions, the count, types and order of SerializeValue
 * calls make up the wire format, and every peer must agree on them. The nested structs keep a
 * full-precision Value and implement INetworkSerializable by calling one of these methods, so the
 * struct type chooses the encoding.
 */
using System;
using Unity.Collections;
using Unity.Mathematics;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;
using static UnityEngine.GraphicsBuffer;
using half = Unity.Mathematics.half;
using Math = System.Math;
using Random = System.Random;
using Unity.Profiling;

namespace UnityNetcodePerformanceTools
{
    /// <summary>
    /// Holds only static helpers and nested structs, and keeps no state that changes between calls,
    /// so any method can be called from any serialization pass.
    /// </summary>
    public static class NetcodeTypes
    {
        const string netcodeStructProfileName = "NetcodeTypesStructs";

        public static void SerializeBool<T>(BufferSerializer<T> serializer, ref bool value) where T : IReaderWriter
        {
            // SerializeValue reads or writes in place, so the reader overwrites the ref bool
            // directly. No IsWriter or IsReader branches are needed, unlike the lossy variants
            // below.
            serializer.SerializeValue(ref value);
        }

        /// <summary>
        /// Packs eight bools into one byte. value0 is carried in the most significant bit. On
        /// write, value is filled before sending. On read, it is overwritten by SerializeValue and
        /// then unpacked. The ref parameters are only assigned when reading.
        /// </summary>
        public static void SerializeBools8AsByte<T>(BufferSerializer<T> serializer, ref bool value0, ref bool value1, ref bool value2, ref bool value3, ref bool value4, ref bool value5, ref bool value6, ref bool value7) where T : IReaderWriter
        {
            // Starts at zero so the local is definitely assigned on the reader path, where
            // SerializeValue replaces it before it is unpacked.
            byte value = 0;

            // Every lossy serializer here has this shape: a default local, an IsWriter branch that
            // encodes into it, one SerializeValue call, and an IsReader branch that decodes. A
            // serializer is either writing or reading, so only one of the two branches does work
            // per call.
            if (serializer.IsWriter)
            {
                // The array order fixes the bit positions: value0 lands in bit 7 and value7 in bit
                // 0. Example: only value0 and value7 true gives 0b10000001, which is 129.
                bool[] boolValues = { value0, value1, value2, value3, value4, value5, value6, value7 };
                value = ConvertBoolArrayToByte(boolValues);
            }

            // A single byte carries all eight flags, instead of a separate SerializeValue call for
            // each flag.
            serializer.SerializeValue(ref value);

            if (serializer.IsReader)
            {
                // ConvertByteToBoolArray returns bit 7 first, so index 0 maps back to value0 and
                // the reader gets the writer's order.
                bool[] boolValues = ConvertByteToBoolArray(value);
                value0 = boolValues[0];
                value1 = boolValues[1];
                value2 = boolValues[2];
                value3 = boolValues[3];
                value4 = boolValues[4];
                value5 = boolValues[5];
                value6 = boolValues[6];
                value7 = boolValues[7];
            }
        }

        /// <summary>
        /// Sets one bit per element so that the last element lands in bit 0 and earlier elements
        /// sit in higher bits. With 8 elements, element i goes to bit 7 - i. Shorter arrays fill
        /// only the low bits, because index starts at 8 - Length.
        /// </summary>
        public static byte ConvertBoolArrayToByte(bool[] source)
        {
            byte result = 0;
            // With 8 elements index starts at 0, so element 0 targets bit 7. Example: {true,
            // false, true} starts at index 5, so the first element sets bit 2 and the third sets
            // bit 0, giving 5.
            int index = 8 - source.Length;
            foreach (bool b in source) {
                if (b)
                    result |= (byte)(1 << (7 - index));
                // Advances for false elements too, so each element keeps a fixed bit position
                // whatever the other values are.
                index++;
            }
            return result;
        }

        /// <summary>
        /// Returns bools in most-significant-first order. After the reverse, bools[0] is bit 7.
        /// This mirrors ConvertBoolArrayToByte, so eight bools survive a round trip in the same
        /// order.
        /// </summary>
        public static bool[] ConvertByteToBoolArray(byte b)
        {
            bool[] bools = new bool[8];
            for (int i = 0; i < 8; i++) {
                // Fills least significant first: bools[i] holds bit i. Example: 0x80 sets only
                // bools[7] at this point.
                bools[i] = (b & (1 << i)) != 0;
            }
            // The reverse changes the order to most significant first, so 0x80 ends with only
            // bools[0] true.
            Array.Reverse(bools);
            return bools;
        }

        public static void SerializeInt<T>(BufferSerializer<T> serializer, ref int value) where T : IReaderWriter
        {
            serializer.SerializeValue(ref value);
        }

        /// <summary>
        /// Negative ints arrive as 0 and ints above 65535 arrive as 65535.
        /// </summary>
        public static void SerializeIntAsUshortClamped<T>(BufferSerializer<T> serializer, ref int value) where T : IReaderWriter
        {
            // Zero keeps the local assigned for the reader path. There SerializeValue overwrites
            // it with the received ushort.
            ushort unetValue = 0;
            if (serializer.IsWriter)
            {
                // Mathf.Clamp on ints returns an int already inside 0..65535, so the ushort cast
                // cannot wrap. Example: 70000 becomes 65535, and -5 becomes 0.
                unetValue = (ushort)Mathf.Clamp(value, 0, ushort.MaxValue);
            }
            // Two bytes go on the wire in place of four for a full int.
            serializer.SerializeValue(ref unetValue);
            if (serializer.IsReader)
            {
                // Widening back to int loses nothing. All loss happened at the clamp on the
                // writer.
                value = unetValue;
            }
        }

        /// <summary>
        /// Negative ints arrive as 0 and ints above 255 arrive as 255.
        /// </summary>
        public static void SerializeIntAsByteClamped<T>(BufferSerializer<T> serializer, ref int value) where T : IReaderWriter
        {
            byte unetValue = 0;

            if (serializer.IsWriter)
            {
                // The clamp runs before the cast, so values cannot wrap around. Example: 300
                // becomes 255 and 42 stays 42.
                unetValue = (byte)Mathf.Clamp(value, 0, byte.MaxValue);
            }

            // One byte goes on the wire.
            serializer.SerializeValue(ref unetValue);

            if (serializer.IsReader)
            {
                value = unetValue;
            }
        }

        public static void SerializeFloat<T>(BufferSerializer<T> serializer, ref float value) where T : IReaderWriter
        {
            {
                serializer.SerializeValue(ref value);
            }
        }

        /// <summary>
        /// Sends a float as a 16-bit half, which keeps about three significant decimal digits. The
        /// value is clamped to the half range first, so large inputs arrive as the half limit
        /// rather than infinity.
        /// </summary>
        public static void SerializeFloatAsHalf<T>(this BufferSerializer<T> serializer, ref float value) where T : IReaderWriter
        {
            {
                // The ForceNetworkSerializeByMemcpy wrapper makes the serializer copy the half's
                // raw bytes. half.zero only gives the reader path a defined starting value.
                ForceNetworkSerializeByMemcpy<half> unetValue = half.zero;
                if (serializer.IsWriter)
                {
                    // math.clamp works on floats, so the half constructor always receives a value
                    // inside its finite range. Example: 100000 becomes 65504, the largest finite
                    // half.
                    unetValue = new half(math.clamp(value, half.MinValue, half.MaxValue));
                }
                serializer.SerializeValue(ref unetValue);
                if (serializer.IsReader)
                {
                    // Value unwraps the half, and the half converts implicitly to float on
                    // assignment.
                    value = unetValue.Value;
                }
            }
        }

        /// <summary>
        /// Sends a double as a fixed-point int with 7 decimal places. Only values within about
        /// ±214.7483647 fit in an int after scaling by 10^7. The cast truncates toward zero.
        /// Example: 51.5074 becomes 515074000 and reads back as 51.5074.
        /// </summary>
        public static void SerializeDoubleAsIntLL<T>(this BufferSerializer<T> serializer, ref double value) where T : IReaderWriter
        {
            // Four bytes go on the wire in place of the eight a double would take.
            ForceNetworkSerializeByMemcpy<int> intValue = 0;
            if (serializer.IsWriter)
            {
                // Math.Pow(10, 7) is 10000000. Example: -0.12345678 scales to -1234567.8,
                // truncates to -1234567, and reads back as -0.1234567.
                intValue = (int)(value * Math.Pow(10, 7));
            }
            serializer.SerializeValue(ref intValue);
            if (serializer.IsReader)
            {
                // The explicit cast unwraps the memcpy wrapper to an int. Dividing by the double
                // power then yields a double again.
                value = ((int)intValue / Math.Pow(10, 7));
            }
        }

        /// <summary>
        /// Maps 0..1 onto 0..255 by truncation. Inputs outside 0..1 are clamped. Example: 0.5
        /// becomes 127, which reads back as about 0.498. Exactly 1 survives as 255, which reads
        /// back as 1.
        /// </summary>
        public static void SerializeFloatAsByteClamped01<T>(BufferSerializer<T> serializer, ref float value) where T : IReaderWriter
        {
            {
                byte unetValue = 0;
                if (serializer.IsWriter)
                {
                    // Clamp01 keeps the product within 0..255, so the byte cast cannot wrap.
                    // Example: 0.25 * 255 = 63.75, stored as 63 and read back as about 0.247.
                    unetValue = (byte)(Mathf.Clamp01(value) * 255);
                }
                serializer.SerializeValue(ref unetValue);
                if (serializer.IsReader)
                {
                    // Dividing by 255f maps the byte range exactly onto 0..1 at both ends, so 0
                    // and 255 decode to 0 and 1.
                    value = unetValue / 255f;
                }
            }
        }

        public static void SerializeVector3<T>(BufferSerializer<T> serializer, ref Vector3 value) where T : IReaderWriter
        {
            serializer.SerializeValue(ref value);
        }

        public static void SerializeVector3AsHalf3<T>(BufferSerializer<T> serializer, ref Vector3 value) where T : IReaderWriter
        {
            // Three halves take six bytes, in x, y, z order. Each component is clamped to the half
            // range on its own.
            SerializeFloatAsHalf(serializer, ref value.x);
            SerializeFloatAsHalf(serializer, ref value.y);
            SerializeFloatAsHalf(serializer, ref value.z);
        }

        /// <summary>
        /// Maps each component from -1..1 onto 0..255. Components outside that range are clamped,
        /// so this suits direction vectors and not positions. Zero encodes as 127 and reads back as
        /// about -0.0039, not exactly 0.
        /// </summary>
        public static void SerializeVector3AsClampedByte3<T>(BufferSerializer<T> serializer, ref Vector3 direction) where T : IReaderWriter
        {
            {
                byte x = 0;
                byte y = 0;
                byte z = 0;
                if (serializer.IsWriter)
                {
                    // Adding 1 and halving shifts -1..1 into 0..1, and the result is then scaled
                    // to 0..255 with truncation. Example: 0.5 gives 0.75 * 255 = 191.25, stored as
                    // 191.
                    x = (byte)(Mathf.Clamp01((direction.x + 1f) / 2f) * 255);
                    y = (byte)(Mathf.Clamp01((direction.y + 1f) / 2f) * 255);
                    z = (byte)(Mathf.Clamp01((direction.z + 1f) / 2f) * 255);
                }
                // The order of these three calls is the wire layout. A peer that uses a different
                // order would decode the axes swapped.
                serializer.SerializeValue(ref x);
                serializer.SerializeValue(ref y);
                serializer.SerializeValue(ref z);
                if (serializer.IsReader)
                {
                    // This is the inverse mapping. Example: 191 / 255 is 0.749; subtract 0.5 and
                    // double it to get about 0.498 for an original 0.5.
                    direction.x = (x / 255f - 0.5f) * 2;
                    direction.y = (y / 255f - 0.5f) * 2;
                    direction.z = (z / 255f - 0.5f) * 2;
                }
            }
        }

        /// <summary>
        /// Only x and z are sent. On read, y is always set to 0.
        /// </summary>
        public static void SerializeVector3AsClampedXZByte2<T>(BufferSerializer<T> serializer, ref Vector3 direction) where T : IReaderWriter
        {
            {
                byte x = 0;
                byte z = 0;
                if (serializer.IsWriter)
                {
                    // Uses the same mapping as SerializeVector3AsClampedByte3, but y is skipped,
                    // so only two bytes go on the wire.
                    x = (byte)(Mathf.Clamp01((direction.x + 1f) / 2f) * 255);
                    z = (byte)(Mathf.Clamp01((direction.z + 1f) / 2f) * 255);
                }
                serializer.SerializeValue(ref x);
                serializer.SerializeValue(ref z);
                if (serializer.IsReader)
                {
                    direction.x = (x / 255f - 0.5f) * 2;
                    direction.y = 0;
                    direction.z = (z / 255f - 0.5f) * 2;
                }
            }
        }

        public static void SerializeVector2<T>(BufferSerializer<T> serializer, ref Vector2 value) where T : IReaderWriter
        {
            serializer.SerializeValue(ref value);
        }

        public static void SerializeVector2AsHalf2<T>(this BufferSerializer<T> serializer, ref Vector2 value) where T : IReaderWriter
        {
            // Two halves take four bytes, x then y, and each is clamped to the half range on its
            // own.
            SerializeFloatAsHalf(serializer, ref value.x);
            SerializeFloatAsHalf(serializer, ref value.y);
        }

        /// <summary>
        /// Uses the same -1..1 to byte mapping as SerializeVector3AsClampedByte3.
        /// </summary>
        public static void SerializeVector2AsClampedByte2<T>(BufferSerializer<T> serializer, ref Vector2 direction) where T : IReaderWriter
        {
            {
                byte x = 0;
                byte y = 0;
                if (serializer.IsWriter)
                {
                    // Example: -0.5 becomes 0.25 * 255 = 63.75, stored as 63, which decodes to
                    // about -0.506.
                    x = (byte)(Mathf.Clamp01((direction.x + 1f) / 2f) * 255);
                    y = (byte)(Mathf.Clamp01((direction.y + 1f) / 2f) * 255);
                }
                serializer.SerializeValue(ref x);
                serializer.SerializeValue(ref y);
                if (serializer.IsReader)
                {
                    direction.x = (x / 255f - 0.5f) * 2;
                    direction.y = (y / 255f - 0.5f) * 2;
                }
            }
        }

        public static void SerializeColor<T>(BufferSerializer<T> serializer, ref Color value) where T : IReaderWriter
        {
            serializer.SerializeValue(ref value);
        }

        /// <summary>
        /// Sends each channel as one byte, clamped to 0..1. HDR values above 1 arrive as 1.
        /// </summary>
        public static void SerializeColorAsByte4Clamped<T>(BufferSerializer<T> serializer, ref Color value) where T : IReaderWriter
        {
            // Four one-byte channels in r, g, b, a order. Example: r = 0.5 is stored as 127 and
            // read back as about 0.498.
            SerializeFloatAsByteClamped01(serializer, ref value.r);
            SerializeFloatAsByteClamped01(serializer, ref value.g);
            SerializeFloatAsByteClamped01(serializer, ref value.b);
            SerializeFloatAsByteClamped01(serializer, ref value.a);
        }

        /// <summary>
        /// Alpha is not sent. The reader always sets it to 1, so transparency is lost.
        /// </summary>
        public static void SerializeColorAsByte3RGBClamped<T>(this BufferSerializer<T> serializer, ref Color value) where T : IReaderWriter
        {
            // Three bytes go on the wire. The writer leaves the alpha of its own Color untouched
            // and sends nothing for it.
            SerializeFloatAsByteClamped01(serializer, ref value.r);
            SerializeFloatAsByteClamped01(serializer, ref value.g);
            SerializeFloatAsByteClamped01(serializer, ref value.b);
            if (serializer.IsReader)
            {
                value.a = 1;
            }
        }

        public static void SerializeQuaternion<T>(BufferSerializer<T> serializer, ref Quaternion value) where T : IReaderWriter
        {
            serializer.SerializeValue(ref value);
        }

        /// <summary>
        /// Sends each quaternion component as a half. Components stay within -1..1 for unit
        /// rotations, so half precision applies fully.
        /// </summary>
        public static void SerializeQuaternionAsHalf4<T>(BufferSerializer<T> serializer, ref Quaternion value) where T : IReaderWriter
        {
            // Four halves take eight bytes, in x, y, z, w order. Decoded components are used as
            // they arrive, with no renormalization, so the result can be slightly off unit length.
            SerializeFloatAsHalf(serializer, ref value.x);
            SerializeFloatAsHalf(serializer, ref value.y);
            SerializeFloatAsHalf(serializer, ref value.z);
            SerializeFloatAsHalf(serializer, ref value.w);
        }

        /// <summary>
        /// Maps each Euler angle from 0..360 onto 0..65535 by truncation, which is about 0.0055
        /// degrees per step. Example: 180 degrees becomes 32767, which reads back as about 179.997.
        /// </summary>
        public static void SerializeQuaternionAsEulerUshort3<T>(BufferSerializer<T> serializer, ref Quaternion value) where T : IReaderWriter
        {
            // Declared without a value. The writer fills it from the rotation, and the reader
            // assigns every component before using it.
            Vector3 eulerAngles;
            ushort rotationX = 0;
            ushort rotationY = 0;
            ushort rotationZ = 0;
            if (serializer.IsWriter)
            {
                eulerAngles = value.eulerAngles;
                // eulerAngles already lie in 0..360. The % keeps the scaled value inside the
                // ushort range.
                rotationX = (ushort)((eulerAngles.x % 360f) / 360f * ushort.MaxValue);
                rotationY = (ushort)((eulerAngles.y % 360f) / 360f * ushort.MaxValue);
                rotationZ = (ushort)((eulerAngles.z % 360f) / 360f * ushort.MaxValue);
            }
            // Three ushorts take six bytes, in x, y, z order, and the reader consumes them in the
            // same order.
            serializer.SerializeValue(ref rotationX);
            serializer.SerializeValue(ref rotationY);
            serializer.SerializeValue(ref rotationZ);
            if (serializer.IsReader)
            {
                // Dividing by 65535 maps the top code back to 360, the same angle as 0. Example:
                // 90 degrees was stored as 16383, which decodes to about 89.996.
                eulerAngles.x = rotationX / (float)ushort.MaxValue * 360f;
                eulerAngles.y = rotationY / (float)ushort.MaxValue * 360f;
                eulerAngles.z = rotationZ / (float)ushort.MaxValue * 360f;
                // The rotation is rebuilt from the decoded angles, not from quaternion components,
                // so it comes back within the quantization step of the original.
                value = Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
            }
        }

        /// <summary>
        /// Sends a rotation as three 10-bit Euler angles in four bytes. The writer and the reader
        /// must serialize the four bytes in the same order.
        /// </summary>
        public static void SerializeQuaternionAsEulerByte4<T>(BufferSerializer<T> serializer, ref Quaternion value) where T : IReaderWriter
        {
            // All four start at zero so that the reader path has assigned locals before
            // SerializeValue fills them.
            byte xTrim = 0;
            byte yTrim = 0;
            byte zTrim = 0;
            byte extension = 0;
            if (serializer.IsWriter)
            {
                // The packing fills all four bytes in one call. Extension carries the two top bits
                // of each angle.
                QuaternionToEulerByte4(value, out xTrim, out yTrim, out zTrim, out extension);
            }
            // Four bytes in total, compared with six for the ushort Euler form and three for the
            // byte Euler form.
            serializer.SerializeValue(ref xTrim);
            serializer.SerializeValue(ref yTrim);
            serializer.SerializeValue(ref zTrim);
            serializer.SerializeValue(ref extension);
            if (serializer.IsReader)
            {
                value = QuaternionFromEulerByte4(xTrim, yTrim, zTrim, extension);
            }
        }

        /// <summary>
        /// Maps each Euler angle from 0..360 onto 0..255 by truncation, about 1.4 degrees per step.
        /// Example: 180 degrees becomes 127, which reads back as about 179.3. A stored 255 decodes
        /// to 360, the same rotation as 0.
        /// </summary>
        public static void SerializeQuaternionAsEulerByte3<T>(BufferSerializer<T> serializer, ref Quaternion value) where T : IReaderWriter
        {
            Vector3 eulerAngles;
            byte rotationX = 0;
            byte rotationY = 0;
            byte rotationZ = 0;
            if (serializer.IsWriter)
            {
                eulerAngles = value.eulerAngles;
                // Example: 45 degrees gives 45 / 360 * 255 = 31.875, stored as 31.
                rotationX = (byte)((eulerAngles.x % 360f) / 360f * 255);
                rotationY = (byte)((eulerAngles.y % 360f) / 360f * 255);
                rotationZ = (byte)((eulerAngles.z % 360f) / 360f * 255);
            }
            // Three bytes go on the wire, in x, y, z order.
            serializer.SerializeValue(ref rotationX);
            serializer.SerializeValue(ref rotationY);
            serializer.SerializeValue(ref rotationZ);
            if (serializer.IsReader)
            {
                // Example: 31 decodes to 31 / 255 * 360, about 43.8 degrees. Truncation on the
                // writer always pulls angles down, by up to one step.
                eulerAngles.x = rotationX / 255f * 360f;
                eulerAngles.y = rotationY / 255f * 360f;
                eulerAngles.z = rotationZ / 255f * 360f;
                value = Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
            }
        }

        /// <summary>
        /// Scales each Euler angle from 0..360 to 0..1023, since 360 * 2.8416667 is about 1023.
        /// Rounding gives about 0.35 degrees per step. Example: 90 degrees * 2.8416667 = 255.75,
        /// which rounds to 256.
        /// </summary>
        public static void QuaternionToEulerByte4(Quaternion rotation, out byte xTrim, out byte yTrim, out byte zTrim, out byte extension)
        {
            // Each eulerAngles component is in degrees below 360. After scaling it stays within
            // the 0..1023 that Int3To4Bytes10Bit accepts, since 360 scales to about 1023.
            Vector3 eulerrotate = rotation.eulerAngles;
            // This must equal the constant in QuaternionFromEulerByte4, or decoded angles will be
            // scaled wrongly.
            var normalisationConstant = 2.8416667f;
            // RoundToInt rounds to the nearest step instead of truncating, so each axis is off by
            // at most half a step. Example: 270 * 2.8416667 = 767.25, stored as 767.
            var xr = Mathf.RoundToInt(eulerrotate.x * normalisationConstant);
            var yr = Mathf.RoundToInt(eulerrotate.y * normalisationConstant);
            var zr = Mathf.RoundToInt(eulerrotate.z * normalisationConstant);
            Int3To4Bytes10Bit(xr, yr, zr, out xTrim, out yTrim, out zTrim, out extension);
        }

        /// <summary>
        /// Divides by the same constant used when encoding. Example: 256 / 2.8416667 is about 90.09
        /// degrees, so a round trip may be off by up to about 0.18 degrees per axis.
        /// </summary>
        public static Quaternion QuaternionFromEulerByte4(byte xTrim, byte yTrim, byte zTrim, byte extension)
        {
            // Unpacks the four bytes into three integers in 0..1023, one per axis.
            Int3From4Bytes10Bit(xTrim, yTrim, zTrim, extension, out var xr, out var yr, out var zr);
            Vector3 eulerrotate = Vector3.zero;
            // Must match the constant in QuaternionToEulerByte4.
            var normalisationConstant = 2.8416667f;
            eulerrotate.x = xr / normalisationConstant;
            eulerrotate.y = yr / normalisationConstant;
            eulerrotate.z = zr / normalisationConstant;
            // Example: 767 / 2.8416667 is about 269.91 degrees for an original 270. The highest
            // code, 1023, decodes to about 360.
            return Quaternion.Euler(eulerrotate);
        }

        /// <summary>
        /// Packs three ints into four bytes, 10 bits each. Each value is clamped to 0..1023, so
        /// negatives become 0 and anything above 1023 becomes 1023. The low 8 bits go into the
        /// matching trim byte. Bits 8-9 go into extension: x in bits 0-1, y in bits 2-3, z in bits
        /// 4-5. Bits 6-7 are always zero. For example, x = 700 (0x2BC) gives xTrim 0xBC (188) and
        /// extension bits 0-1 equal to 2.
        /// </summary>
        public static void Int3To4Bytes10Bit(int x, int y, int z, out byte xTrim, out byte yTrim, out byte zTrim, out byte extension)
        {
            // Clamping first ensures each value fits in 10 bits, so the shifts below never spill
            // bits into a neighbouring field of extension.
            x = Mathf.Clamp(x, 0, 1023);
            y = Mathf.Clamp(y, 0, 1023);
            z = Mathf.Clamp(z, 0, 1023);
            // The byte cast keeps only the low 8 bits. The two high bits are carried separately in
            // extension below.
            xTrim = (byte)x;
            yTrim = (byte)y;
            zTrim = (byte)z;

            extension = 0;
            int extensionX = 0;
            int extensionY = 0;
            int extensionZ = 0;
            extensionX = x;
            // Shifting right by 8 leaves only bits 8-9, a value from 0 to 3, already in place for
            // x.
            extensionX >>= 8;
            extensionY = y;
            extensionY >>= 8;
            // Moves y's high bits to bits 2-3. Example: y = 1023 gives 3, which shifts to 12.
            extensionY <<= 2;
            extensionZ = z;
            extensionZ >>= 8;
            // Moves z's high bits to bits 4-5. Example: z = 512 gives 2, which shifts to 32.
            extensionZ <<= 4;
            // The three fields never overlap, so OR joins them without loss. With x = 700, y =
            // 1023 and z = 512, extension = 2 | 12 | 32 = 46.
            extension = (byte)(extensionX | extensionY | extensionZ);
        }
        /// <summary>
        /// Reverses Int3To4Bytes10Bit. Each value is rebuilt as trim + 256 * its two extension
        /// bits. That holds because BitConverter reads the two-byte array in machine byte order,
        /// which gives low byte first on little-endian hosts. Example: trim 188 with extension bits
        /// 2 gives 188 + 512 = 700.
        /// </summary>
        public static void Int3From4Bytes10Bit(byte xTrim, byte yTrim, byte zTrim, byte extension, out int x, out int y, out int z)
        {
            // 00000000 00000000 00000000 000000xx
            int missingbitx = 3 & extension;
            // Places the trim byte first and the two high bits second, so the trim byte becomes
            // the low byte of the ushort.
            byte[] xconvert = { xTrim, (byte)missingbitx };
            // The high byte is at most 3, so the ushort is in 0..1023. It widens to int on
            // assignment.
            x = BitConverter.ToUInt16(xconvert);

            // Mask 12 selects bits 2-3 of extension, which hold y's high bits.
            int missingbity = 12 & extension;
            // Shifts y's bits down to 0..3 so they form the high byte directly. Example: 46 & 12 =
            // 12, which shifts to 3.
            missingbity >>= 2;
            byte[] yconvert = { yTrim, (byte)missingbity };
            // Example: yTrim 255 with a high byte of 3 gives 255 + 768 = 1023.
            y = BitConverter.ToUInt16(yconvert);

            // Mask 48 selects bits 4-5 of extension, which hold z's high bits.
            int missingbitz = 48 & extension;
            // Example: 46 & 48 = 32, which shifts to 2. With zTrim 0 that gives 512.
            missingbitz >>= 4;
            byte[] zconvert = { zTrim, (byte)missingbitz };
            z = BitConverter.ToUInt16(zconvert);
        }

        /// <summary>
        /// Copies the Guid's raw 16 bytes by memcpy.
        /// </summary>
        public static void SerializeGuid<T>(BufferSerializer<T> serializer, ref Guid guid) where T : IReaderWriter
        {
            // Guid.Empty only initializes the reader path; SerializeValue replaces it there. On
            // the writer it is overwritten first.
            ForceNetworkSerializeByMemcpy<Guid> value = Guid.Empty;
            if (serializer.IsWriter)
            {
                value = guid;
            }
            serializer.SerializeValue(ref value);
            if (serializer.IsReader)
            {
                guid = value.Value;
            }
        }

        /// <summary>
        /// The wrapper structs below store the full-precision local value. Equals compares that
        /// local value, not the reduced wire form, so two values that encode identically can still
        /// compare unequal.
        /// </summary>
        public struct BoolNetcode : INetworkSerializable, IEquatable<BoolNetcode>
        {
            public bool Value;

            public BoolNetcode(bool value)
            {
                Value = value;
            }

            public bool Equals(BoolNetcode other)
            {
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeBool(serializer, ref Value);
            }

            /// <summary>
            /// Implicit conversions both ways let code assign a plain bool to this wrapper and read
            /// one back without touching Value.
            /// </summary>
            public static implicit operator BoolNetcode(bool value) => new BoolNetcode(value);
            public static implicit operator bool(BoolNetcode value) => value.Value;
        }

        /// <summary>
        /// Holds eight separate flags as fields. NetworkSerialize packs them into one byte, with
        /// Value0 in the top bit.
        /// </summary>
        public struct Bools8NetcodeByte : INetworkSerializable, IEquatable<Bools8NetcodeByte>
        {
            public bool Value0;
            public bool Value1;
            public bool Value2;
            public bool Value3;
            public bool Value4;
            public bool Value5;
            public bool Value6;
            public bool Value7;

            public Bools8NetcodeByte(bool value0, bool value1, bool value2, bool value3, bool value4, bool value5, bool value6, bool value7)
            {
                Value0 = value0;
                Value1 = value1;
                Value2 = value2;
                Value3 = value3;
                Value4 = value4;
                Value5 = value5;
                Value6 = value6;
                Value7 = value7;
            }

            public bool Equals(Bools8NetcodeByte other)
            {
                // Equal only when all eight flags match pairwise.
                return Value0 == other.Value0 && Value1 == other.Value1 && Value2 == other.Value2
                    && Value3 == other.Value3 && Value4 == other.Value4 && Value5 == other.Value5
                    && Value6 == other.Value6 && Value7 == other.Value7;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                // Passes each field by ref, so the reader path writes the unpacked flags straight
                // into this struct instance.
                SerializeBools8AsByte(serializer, ref Value0, ref Value1, ref Value2, ref Value3, ref Value4, ref Value5, ref Value6, ref Value7);
            }
        }

        /// <summary>
        /// Sends the full four-byte int, so the receiver's Value equals the sender's.
        /// </summary>
        public struct IntNetcode : INetworkSerializable, IEquatable<IntNetcode>
        {
            public int Value;

            public IntNetcode(int value)
            {
                Value = value;
            }

            public bool Equals(IntNetcode other)
            {
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeInt(serializer, ref Value);
            }

            public static implicit operator IntNetcode(int value) => new IntNetcode(value);
            public static implicit operator int(IntNetcode value) => value.Value;
        }

        /// <summary>
        /// Keeps a full int locally but sends two bytes. After a round trip, the receiver's Value
        /// is within 0..65535 even when the sender held a negative or larger number. No implicit
        /// conversions are declared, so callers construct it explicitly.
        /// </summary>
        public struct IntNetcodeUshortClamped : INetworkSerializable, IEquatable<IntNetcodeUshortClamped>
        {
            public int Value;

            public IntNetcodeUshortClamped(int value)
            {
                Value = value;
            }

            public bool Equals(IntNetcodeUshortClamped other)
            {
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeIntAsUshortClamped(serializer, ref Value);
            }
        }

        /// <summary>
        /// Keeps a full int locally but sends one byte. The receiver's Value always ends up within
        /// 0..255.
        /// </summary>
        public struct IntNetcodeByteClamped : INetworkSerializable, IEquatable<IntNetcodeByteClamped>
        {
            public int Value;

            public IntNetcodeByteClamped(int value)
            {
                Value = value;
            }

            public bool Equals(IntNetcodeByteClamped other)
            {
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeIntAsByteClamped(serializer, ref Value);
            }
        }

        /// <summary>
        /// Sends the full four-byte float, with no loss.
        /// </summary>
        public struct FloatNetcode : INetworkSerializable, IEquatable<FloatNetcode>
        {
            public float Value;

            public FloatNetcode(float value)
            {
                Value = value;
            }

            public bool Equals(FloatNetcode other)
            {
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeFloat(serializer, ref Value);
            }

            public static implicit operator FloatNetcode(float value) => new FloatNetcode(value);
            public static implicit operator float(FloatNetcode value) => value.Value;
        }

        /// <summary>
        /// Sends two bytes. The receiver's Value is the half-rounded number, while the sender keeps
        /// its original float.
        /// </summary>
        public struct FloatNetcodeHalf : INetworkSerializable, IEquatable<FloatNetcodeHalf>
        {
            public float Value;

            public FloatNetcodeHalf(float value)
            {
                Value = value;
            }

            public bool Equals(FloatNetcodeHalf other)
            {
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeFloatAsHalf(serializer, ref Value);
            }

            public static implicit operator FloatNetcodeHalf(float value) => new FloatNetcodeHalf(value);
            public static implicit operator float(FloatNetcodeHalf value) => value.Value;
        }

        /// <summary>
        /// Sends one byte. The receiver's Value is one of 256 evenly spaced steps in 0..1.
        /// </summary>
        public struct FloatNetcodeByteClamped01 : INetworkSerializable, IEquatable<FloatNetcodeByteClamped01>
        {
            public float Value;

            public FloatNetcodeByteClamped01(float value)
            {
                Value = value;
            }

            public bool Equals(FloatNetcodeByteClamped01 other)
            {
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeFloatAsByteClamped01(serializer, ref Value);
            }

            public static implicit operator FloatNetcodeByteClamped01(float value) => new FloatNetcodeByteClamped01(value);
            public static implicit operator float(FloatNetcodeByteClamped01 value) => value.Value;
        }

        public struct Vector3Netcode : INetworkSerializable, IEquatable<Vector3Netcode>
        {
            public Vector3 Value;

            public Vector3Netcode(Vector3 value)
            {
                Value = value;
            }

            public bool Equals(Vector3Netcode other)
            {
                // Unity's Vector3 operator == compares approximately, so vectors that differ only
                // very slightly count as equal here.
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeVector3(serializer, ref Value);
            }

            public static implicit operator Vector3Netcode(Vector3 value) => new Vector3Netcode(value);
            public static implicit operator Vector3(Vector3Netcode value) => value.Value;
        }

        /// <summary>
        /// Sends six bytes, one half per component.
        /// </summary>
        public struct Vector3NetcodeHalf3 : INetworkSerializable, IEquatable<Vector3NetcodeHalf3>
        {
            public Vector3 Value;

            public Vector3NetcodeHalf3(Vector3 value)
            {
                Value = value;
            }

            public bool Equals(Vector3NetcodeHalf3 other)
            {
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeVector3AsHalf3(serializer, ref Value);
            }

            public static implicit operator Vector3NetcodeHalf3(Vector3 value) => new Vector3NetcodeHalf3(value);
            public static implicit operator Vector3(Vector3NetcodeHalf3 value) => value.Value;
        }

        /// <summary>
        /// Sends three bytes. Components outside -1..1 arrive clamped to that range.
        /// </summary>
        public struct Vector3NetcodeClampedByte3 : INetworkSerializable, IEquatable<Vector3NetcodeClampedByte3>
        {
            public Vector3 Value;

            public Vector3NetcodeClampedByte3(Vector3 value)
            {
                Value = value;
            }

            public bool Equals(Vector3NetcodeClampedByte3 other)
            {
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeVector3AsClampedByte3(serializer, ref Value);
            }

            public static implicit operator Vector3NetcodeClampedByte3(Vector3 value) => new Vector3NetcodeClampedByte3(value);
            public static implicit operator Vector3(Vector3NetcodeClampedByte3 value) => value.Value;
        }

        /// <summary>
        /// Sends the full Vector2. Unlike the Vector3 wrappers, no implicit conversions are
        /// declared for it.
        /// </summary>
        public struct Vector2Netcode : INetworkSerializable, IEquatable<Vector2Netcode>
        {
            public Vector2 Value;

            public Vector2Netcode(Vector2 value)
            {
                Value = value;
            }

            public bool Equals(Vector2Netcode other)
            {
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeVector2(serializer, ref Value);
            }
        }

        /// <summary>
        /// Sends four bytes, one half per component.
        /// </summary>
        public struct Vector2NetcodeHalf2 : INetworkSerializable, IEquatable<Vector2NetcodeHalf2>
        {
            public Vector2 Value;

            public Vector2NetcodeHalf2(Vector2 value)
            {
                Value = value;
            }

            public bool Equals(Vector2NetcodeHalf2 other)
            {
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeVector2AsHalf2(serializer, ref Value);
            }
        }

        /// <summary>
        /// Sends two bytes, one per component, with each component clamped to -1..1.
        /// </summary>
        public struct Vector2NetcodeClampedByte2 : INetworkSerializable, IEquatable<Vector2NetcodeClampedByte2>
        {
            public Vector2 Value;

            /// <summary>
            /// Takes a Vector3. The assignment converts it to Vector2, which drops z.
            /// </summary>
            public Vector2NetcodeClampedByte2(Vector3 value)
            {
                Value = value;
            }

            public bool Equals(Vector2NetcodeClampedByte2 other)
            {
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeVector2AsClampedByte2(serializer, ref Value);
            }
        }

        public struct ColorNetcode : INetworkSerializable, IEquatable<ColorNetcode>
        {
            public Color Value;

            public ColorNetcode(Color value)
            {
                Value = value;
            }

            public bool Equals(ColorNetcode other)
            {
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeColor(serializer, ref Value);
            }
        }

        /// <summary>
        /// Sends four bytes. The implicit conversions let a Color be assigned to this wrapper
        /// directly and read back directly.
        /// </summary>
        public struct ColorNetcodeByte4Clamped : INetworkSerializable, IEquatable<ColorNetcodeByte4Clamped>
        {
            public Color Value;

            public ColorNetcodeByte4Clamped(Color value)
            {
                Value = value;
            }

            public bool Equals(ColorNetcodeByte4Clamped other)
            {
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeColorAsByte4Clamped(serializer, ref Value);
            }

            public static implicit operator Color(ColorNetcodeByte4Clamped value) => value.Value;
            public static implicit operator ColorNetcodeByte4Clamped(Color value) => new ColorNetcodeByte4Clamped(value);
        }

        /// <summary>
        /// Sends three bytes. The receiver's alpha is set to 1 whatever alpha the sender held.
        /// </summary>
        public struct ColorNetcodeByte3RGBClamped : INetworkSerializable, IEquatable<ColorNetcodeByte3RGBClamped>
        {
            public Color Value;

            public ColorNetcodeByte3RGBClamped(Color value)
            {
                Value = value;
            }

            public bool Equals(ColorNetcodeByte3RGBClamped other)
            {
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeColorAsByte3RGBClamped(serializer, ref Value);
            }
        }

        public struct QuaternionNetcode : INetworkSerializable, IEquatable<QuaternionNetcode>
        {
            public Quaternion Value;

            public QuaternionNetcode(Quaternion value)
            {
                Value = value;
            }

            public bool Equals(QuaternionNetcode other)
            {
                // Unity's Quaternion operator == tests whether the dot product is close to 1, so
                // nearly identical rotations compare equal.
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeQuaternion(serializer, ref Value);
            }
        }

        /// <summary>
        /// Sends eight bytes, one half per component.
        /// </summary>
        public struct QuaternionNetcodeHalf4 : INetworkSerializable, IEquatable<QuaternionNetcodeHalf4>
        {
            public Quaternion Value;

            public QuaternionNetcodeHalf4(Quaternion value)
            {
                Value = value;
            }

            public bool Equals(QuaternionNetcodeHalf4 other)
            {
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeQuaternionAsHalf4(serializer, ref Value);
            }
        }

        /// <summary>
        /// Sends six bytes, one ushort per Euler axis.
        /// </summary>
        public struct QuaternionNetcodeEulerUshort3 : INetworkSerializable, IEquatable<QuaternionNetcodeEulerUshort3>
        {
            public Quaternion Value;

            public QuaternionNetcodeEulerUshort3(Quaternion value)
            {
                Value = value;
            }

            public bool Equals(QuaternionNetcodeEulerUshort3 other)
            {
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeQuaternionAsEulerUshort3(serializer, ref Value);
            }

            public static implicit operator QuaternionNetcodeEulerUshort3(Quaternion value) => new QuaternionNetcodeEulerUshort3(value);
            public static implicit operator Quaternion(QuaternionNetcodeEulerUshort3 value) => value.Value;
        }

        /// <summary>
        /// Sends four bytes: three trim bytes and one extension byte with the high bits.
        /// </summary>
        public struct QuaternionNetcodeEulerByte4 : INetworkSerializable, IEquatable<QuaternionNetcodeEulerByte4>
        {
            public Quaternion Value;

            public QuaternionNetcodeEulerByte4(Quaternion value)
            {
                Value = value;
            }

            public bool Equals(QuaternionNetcodeEulerByte4 other)
            {
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeQuaternionAsEulerByte4(serializer, ref Value);
            }

            public static implicit operator QuaternionNetcodeEulerByte4(Quaternion value) => new QuaternionNetcodeEulerByte4(value);
            public static implicit operator Quaternion(QuaternionNetcodeEulerByte4 value) => value.Value;
        }

        /// <summary>
        /// Sends three bytes, one per Euler axis, at about 1.4 degrees per step.
        /// </summary>
        public struct QuaternionNetcodeEulerByte3 : INetworkSerializable, IEquatable<QuaternionNetcodeEulerByte3>
        {
            public Quaternion Value;

            public QuaternionNetcodeEulerByte3(Quaternion value)
            {
                Value = value;
            }

            public bool Equals(QuaternionNetcodeEulerByte3 other)
            {
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeQuaternionAsEulerByte3(serializer, ref Value);
            }

            public static implicit operator QuaternionNetcodeEulerByte3(Quaternion value) => new QuaternionNetcodeEulerByte3(value);
            public static implicit operator Quaternion(QuaternionNetcodeEulerByte3 value) => value.Value;
        }

        /// <summary>
        /// Sends all sixteen bytes of the Guid, so the receiver's Value equals the sender's
        /// exactly.
        /// </summary>
        public struct GuidNetcode : INetworkSerializable, IEquatable<GuidNetcode>
        {
            public Guid Value;

            public GuidNetcode(Guid value)
            {
                Value = value;
            }

            public bool Equals(GuidNetcode other)
            {
                return Value == other.Value;
            }

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
            {
                SerializeGuid(serializer, ref Value);
            }

            public static implicit operator GuidNetcode(Guid value) => new GuidNetcode(value);
            public static implicit operator Guid(GuidNetcode value) => value.Value;
        }
    }
}
