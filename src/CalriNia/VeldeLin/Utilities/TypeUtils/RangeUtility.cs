/*
 * Defines serializable min/value/max triples for floats and ints, with no check that Value lies
 * between Min and Max. They map to and from Unity vectors as x = Min, y = Value, z = Max, and
 * ToString formats through that vector.
 */
using System;
using UnityEngine;

namespace CalriNia.VeldeLin.Utilities.TypeUtils
{
    /// <summary>
    /// Use this lightweight simple struct to make ranges.
    /// </summary>
    [Serializable]
    public struct RangeFloat {

        /// <summary>
        /// Each read builds a new range with Min 0, Value 0 and Max 1.
        /// </summary>
        public static RangeFloat ZeroToOne {get {return new RangeFloat(0, 0, 1);}}

        public float Min;
        public float Value;
        public float Max;

        public RangeFloat(float min, float value, float max) {
            Min = min;
            Value = value;
            Max = max;
        }

        public static implicit operator RangeFloat(Vector3 v) {
            return new RangeFloat(v.x, v.y, v.z);
        }

        public static explicit operator Vector3(RangeFloat r) {
            return new Vector3(r.Min, r.Value, r.Max);
        }

        public override string ToString()
        {
            return ((Vector3)this).ToString();
        }

        public string ToString(string value)
        {
            return ((Vector3)this).ToString(value);
        }
    }


    /// <summary>
    /// Use this lightweight simple struct to make int ranges.
    /// </summary>
    [Serializable]
    public struct RangeInt {

        /// <summary>
        /// Each read builds a new range with Min 0, Value 0 and Max 10.
        /// </summary>
        public static RangeInt ZeroToTen {get {return new RangeInt(0, 0, 10);}}

        public int Min;
        public int Value;
        public int Max;

        public RangeInt(int min, int value, int max) {
            Min = min;
            Value = value;
            Max = max;
        }

        public static implicit operator RangeInt(Vector3 v) {
            // The casts truncate toward zero: (1.9, -2.7, 10.2) becomes Min 1, Value -2, Max 10.
            return new RangeInt((int)v.x, (int)v.y, (int)v.z);
        }

        public static explicit operator Vector3Int(RangeInt r) {
            return new Vector3Int(r.Min, r.Value, r.Max);
        }

        /// <summary>
        /// Implicit, so a RangeInt can be passed wherever a RangeFloat is expected.
        /// </summary>
        public static implicit operator RangeFloat(RangeInt r) {
            return new RangeFloat(r.Min, r.Value, r.Max);
        }

        public override string ToString()
        {
            return ((Vector3Int)this).ToString();
        }

        public string ToString(string value)
        {
            return ((Vector3Int)this).ToString(value);
        }
    }

}
