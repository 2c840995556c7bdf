// Stand-in for Unity's UnityEngine.Matrix4x4 (core module): column-major 4x4 matrix with real math (TRS, inverse, projection).
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4 : IEquatable<Matrix4x4>, IFormattable
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
        {
            m00 = column0.x; m01 = column1.x; m02 = column2.x; m03 = column3.x;
            m10 = column0.y; m11 = column1.y; m12 = column2.y; m13 = column3.y;
            m20 = column0.z; m21 = column1.z; m22 = column2.z; m23 = column3.z;
            m30 = column0.w; m31 = column1.w; m32 = column2.w; m33 = column3.w;
        }

        public float this[int row, int column]
        {
            get => this[row + column * 4];
            set => this[row + column * 4] = value;
        }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
                    case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
                    case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
                    case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
                    case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
                    case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
                    case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        public static Matrix4x4 zero => new Matrix4x4();

        public static Matrix4x4 identity
        {
            get
            {
                var m = new Matrix4x4();
                m.m00 = m.m11 = m.m22 = m.m33 = 1f;
                return m;
            }
        }

        public bool isIdentity => this == identity;

        public Vector4 GetColumn(int index) => new Vector4(this[0, index], this[1, index], this[2, index], this[3, index]);
        public Vector4 GetRow(int index) => new Vector4(this[index, 0], this[index, 1], this[index, 2], this[index, 3]);

        public void SetColumn(int index, Vector4 column)
        {
            this[0, index] = column.x; this[1, index] = column.y; this[2, index] = column.z; this[3, index] = column.w;
        }

        public void SetRow(int index, Vector4 row)
        {
            this[index, 0] = row.x; this[index, 1] = row.y; this[index, 2] = row.z; this[index, 3] = row.w;
        }

        public Vector3 GetPosition() => new Vector3(m03, m13, m23);

        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            var r = new Matrix4x4();
            for (int row = 0; row < 4; row++)
                for (int col = 0; col < 4; col++)
                {
                    float s = 0f;
                    for (int k = 0; k < 4; k++) s += lhs[row, k] * rhs[k, col];
                    r[row, col] = s;
                }
            return r;
        }

        public static Vector4 operator *(Matrix4x4 lhs, Vector4 vector)
            => new Vector4(
                lhs.m00 * vector.x + lhs.m01 * vector.y + lhs.m02 * vector.z + lhs.m03 * vector.w,
                lhs.m10 * vector.x + lhs.m11 * vector.y + lhs.m12 * vector.z + lhs.m13 * vector.w,
                lhs.m20 * vector.x + lhs.m21 * vector.y + lhs.m22 * vector.z + lhs.m23 * vector.w,
                lhs.m30 * vector.x + lhs.m31 * vector.y + lhs.m32 * vector.z + lhs.m33 * vector.w);

        /// <summary>
        /// This compares all sixteen elements exactly, so any difference, however small, makes two
        /// matrices unequal. Unity's operator instead compares columns with Vector4 ==, which
        /// treats columns within a small epsilon as equal. Here isIdentity and the zero check in
        /// Inverse3DAffine both go through this exact test.
        /// </summary>
        public static bool operator ==(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            for (int i = 0; i < 16; i++) if (lhs[i] != rhs[i]) return false;
            return true;
        }

        public static bool operator !=(Matrix4x4 lhs, Matrix4x4 rhs) => !(lhs == rhs);

        public Vector3 MultiplyPoint(Vector3 point)
        {
            float x = m00 * point.x + m01 * point.y + m02 * point.z + m03;
            float y = m10 * point.x + m11 * point.y + m12 * point.z + m13;
            float z = m20 * point.x + m21 * point.y + m22 * point.z + m23;
            float w = m30 * point.x + m31 * point.y + m32 * point.z + m33;
            w = 1f / w;
            return new Vector3(x * w, y * w, z * w);
        }

        public Vector3 MultiplyPoint3x4(Vector3 point)
            => new Vector3(
                m00 * point.x + m01 * point.y + m02 * point.z + m03,
                m10 * point.x + m11 * point.y + m12 * point.z + m13,
                m20 * point.x + m21 * point.y + m22 * point.z + m23);

        public Vector3 MultiplyVector(Vector3 vector)
            => new Vector3(
                m00 * vector.x + m01 * vector.y + m02 * vector.z,
                m10 * vector.x + m11 * vector.y + m12 * vector.z,
                m20 * vector.x + m21 * vector.y + m22 * vector.z);

        public static Matrix4x4 Scale(Vector3 vector)
        {
            var m = identity;
            m.m00 = vector.x; m.m11 = vector.y; m.m22 = vector.z;
            return m;
        }

        public static Matrix4x4 Translate(Vector3 vector)
        {
            var m = identity;
            m.m03 = vector.x; m.m13 = vector.y; m.m23 = vector.z;
            return m;
        }

        public static Matrix4x4 Rotate(Quaternion q)
        {
            float x = q.x * 2f, y = q.y * 2f, z = q.z * 2f;
            float xx = q.x * x, yy = q.y * y, zz = q.z * z;
            float xy = q.x * y, xz = q.x * z, yz = q.y * z;
            float wx = q.w * x, wy = q.w * y, wz = q.w * z;
            var m = new Matrix4x4();
            m.m00 = 1f - (yy + zz); m.m10 = xy + wz; m.m20 = xz - wy; m.m30 = 0f;
            m.m01 = xy - wz; m.m11 = 1f - (xx + zz); m.m21 = yz + wx; m.m31 = 0f;
            m.m02 = xz + wy; m.m12 = yz - wx; m.m22 = 1f - (xx + yy); m.m32 = 0f;
            m.m03 = 0f; m.m13 = 0f; m.m23 = 0f; m.m33 = 1f;
            return m;
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            var m = Rotate(q);
            m.m00 *= s.x; m.m10 *= s.x; m.m20 *= s.x;
            m.m01 *= s.y; m.m11 *= s.y; m.m21 *= s.y;
            m.m02 *= s.z; m.m12 *= s.z; m.m22 *= s.z;
            m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
            return m;
        }

        public void SetTRS(Vector3 pos, Quaternion q, Vector3 s) => this = TRS(pos, q, s);

        public bool ValidTRS() => Math.Abs(determinant) > 1e-12f && m30 == 0 && m31 == 0 && m32 == 0 && m33 == 1;

        public Quaternion rotation
        {
            get
            {
                Vector3 c0 = new Vector3(m00, m10, m20).normalized;
                Vector3 c1 = new Vector3(m01, m11, m21).normalized;
                Vector3 c2 = new Vector3(m02, m12, m22).normalized;
                if (Vector3.Dot(Vector3.Cross(c0, c1), c2) < 0) c0 = -c0;
                return Quaternion.FromBasis(c0, c1, c2);
            }
        }

        public Vector3 lossyScale
        {
            get
            {
                float sx = new Vector3(m00, m10, m20).magnitude;
                float sy = new Vector3(m01, m11, m21).magnitude;
                float sz = new Vector3(m02, m12, m22).magnitude;
                if (determinant < 0) sx = -sx;
                return new Vector3(sx, sy, sz);
            }
        }

        public float determinant => Determinant(this);

        public static float Determinant(Matrix4x4 m)
        {
            float s0 = m.m00 * m.m11 - m.m10 * m.m01;
            float s1 = m.m00 * m.m12 - m.m10 * m.m02;
            float s2 = m.m00 * m.m13 - m.m10 * m.m03;
            float s3 = m.m01 * m.m12 - m.m11 * m.m02;
            float s4 = m.m01 * m.m13 - m.m11 * m.m03;
            float s5 = m.m02 * m.m13 - m.m12 * m.m03;
            float c5 = m.m22 * m.m33 - m.m32 * m.m23;
            float c4 = m.m21 * m.m33 - m.m31 * m.m23;
            float c3 = m.m21 * m.m32 - m.m31 * m.m22;
            float c2 = m.m20 * m.m33 - m.m30 * m.m23;
            float c1 = m.m20 * m.m32 - m.m30 * m.m22;
            float c0 = m.m20 * m.m31 - m.m30 * m.m21;
            return s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
        }

        public Matrix4x4 inverse => Inverse(this);

        public static Matrix4x4 Inverse(Matrix4x4 m)
        {
            float s0 = m.m00 * m.m11 - m.m10 * m.m01;
            float s1 = m.m00 * m.m12 - m.m10 * m.m02;
            float s2 = m.m00 * m.m13 - m.m10 * m.m03;
            float s3 = m.m01 * m.m12 - m.m11 * m.m02;
            float s4 = m.m01 * m.m13 - m.m11 * m.m03;
            float s5 = m.m02 * m.m13 - m.m12 * m.m03;
            float c5 = m.m22 * m.m33 - m.m32 * m.m23;
            float c4 = m.m21 * m.m33 - m.m31 * m.m23;
            float c3 = m.m21 * m.m32 - m.m31 * m.m22;
            float c2 = m.m20 * m.m33 - m.m30 * m.m23;
            float c1 = m.m20 * m.m32 - m.m30 * m.m22;
            float c0 = m.m20 * m.m31 - m.m30 * m.m21;
            float det = s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
            if (Math.Abs(det) < 1e-30f) return zero;
            float inv = 1f / det;
            var r = new Matrix4x4();
            r.m00 = (m.m11 * c5 - m.m12 * c4 + m.m13 * c3) * inv;
            r.m01 = (-m.m01 * c5 + m.m02 * c4 - m.m03 * c3) * inv;
            r.m02 = (m.m31 * s5 - m.m32 * s4 + m.m33 * s3) * inv;
            r.m03 = (-m.m21 * s5 + m.m22 * s4 - m.m23 * s3) * inv;
            r.m10 = (-m.m10 * c5 + m.m12 * c2 - m.m13 * c1) * inv;
            r.m11 = (m.m00 * c5 - m.m02 * c2 + m.m03 * c1) * inv;
            r.m12 = (-m.m30 * s5 + m.m32 * s2 - m.m33 * s1) * inv;
            r.m13 = (m.m20 * s5 - m.m22 * s2 + m.m23 * s1) * inv;
            r.m20 = (m.m10 * c4 - m.m11 * c2 + m.m13 * c0) * inv;
            r.m21 = (-m.m00 * c4 + m.m01 * c2 - m.m03 * c0) * inv;
            r.m22 = (m.m30 * s4 - m.m31 * s2 + m.m33 * s0) * inv;
            r.m23 = (-m.m20 * s4 + m.m21 * s2 - m.m23 * s0) * inv;
            r.m30 = (-m.m10 * c3 + m.m11 * c1 - m.m12 * c0) * inv;
            r.m31 = (m.m00 * c3 - m.m01 * c1 + m.m02 * c0) * inv;
            r.m32 = (-m.m30 * s3 + m.m31 * s1 - m.m32 * s0) * inv;
            r.m33 = (m.m20 * s3 - m.m21 * s1 + m.m22 * s0) * inv;
            return r;
        }

        public static bool Inverse3DAffine(Matrix4x4 input, ref Matrix4x4 result)
        {
            result = Inverse(input);
            return result != zero;
        }

        public Matrix4x4 transpose => Transpose(this);

        public static Matrix4x4 Transpose(Matrix4x4 m)
        {
            var r = new Matrix4x4();
            for (int row = 0; row < 4; row++)
                for (int col = 0; col < 4; col++)
                    r[row, col] = m[col, row];
            return r;
        }

        public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
        {
            float cotangent = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad * 0.5f);
            var m = new Matrix4x4();
            m.m00 = cotangent / aspect;
            m.m11 = cotangent;
            m.m22 = -(zFar + zNear) / (zFar - zNear);
            m.m23 = -2f * zFar * zNear / (zFar - zNear);
            m.m32 = -1f;
            return m;
        }

        public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
        {
            var m = identity;
            m.m00 = 2f / (right - left);
            m.m11 = 2f / (top - bottom);
            m.m22 = -2f / (zFar - zNear);
            m.m03 = -(right + left) / (right - left);
            m.m13 = -(top + bottom) / (top - bottom);
            m.m23 = -(zFar + zNear) / (zFar - zNear);
            return m;
        }

        public static Matrix4x4 Frustum(float left, float right, float bottom, float top, float zNear, float zFar)
        {
            var m = new Matrix4x4();
            m.m00 = 2f * zNear / (right - left);
            m.m11 = 2f * zNear / (top - bottom);
            m.m02 = (right + left) / (right - left);
            m.m12 = (top + bottom) / (top - bottom);
            m.m22 = -(zFar + zNear) / (zFar - zNear);
            m.m23 = -2f * zFar * zNear / (zFar - zNear);
            m.m32 = -1f;
            return m;
        }

        public static Matrix4x4 LookAt(Vector3 from, Vector3 to, Vector3 up)
            => TRS(from, Quaternion.LookRotation(to - from, up), Vector3.one);

        public override bool Equals(object other) => other is Matrix4x4 m && Equals(m);
        public bool Equals(Matrix4x4 other) => this == other;

        public override int GetHashCode()
        {
            int h = 17;
            for (int i = 0; i < 16; i++) h = h * 31 + this[i].GetHashCode();
            return h;
        }

        public override string ToString() => ToString(null, null);
        public string ToString(string format) => ToString(format, null);
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format)) format = "F5";
            formatProvider ??= CultureInfo.InvariantCulture.NumberFormat;
            var sb = new System.Text.StringBuilder();
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    if (c > 0) sb.Append('\t');
                    sb.Append(this[r, c].ToString(format, formatProvider));
                }
                sb.Append('\n');
            }
            return sb.ToString();
        }
    }
}
