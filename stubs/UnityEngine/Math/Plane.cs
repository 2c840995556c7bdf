// Stand-in for Unity's UnityEngine.Plane (core module): plane with real ray/point tests.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Plane : IFormattable
    {
        Vector3 m_Normal;
        float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        public Plane(Vector3 inNormal, float d)
        {
            m_Normal = inNormal.normalized;
            m_Distance = d;
        }

        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            m_Normal = Vector3.Normalize(Vector3.Cross(b - a, c - a));
            m_Distance = -Vector3.Dot(m_Normal, a);
        }

        public Vector3 normal { get => m_Normal; set => m_Normal = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }

        public Plane flipped => new Plane(-m_Normal, -m_Distance);

        public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        public void Set3Points(Vector3 a, Vector3 b, Vector3 c) => this = new Plane(a, b, c);

        public void Flip() { m_Normal = -m_Normal; m_Distance = -m_Distance; }

        public void Translate(Vector3 translation) => m_Distance += Vector3.Dot(m_Normal, translation);

        public static Plane Translate(Plane plane, Vector3 translation) => new Plane(plane.m_Normal, plane.m_Distance + Vector3.Dot(plane.m_Normal, translation));

        public Vector3 ClosestPointOnPlane(Vector3 point) => point - m_Normal * GetDistanceToPoint(point);

        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(m_Normal, point) + m_Distance;

        public bool GetSide(Vector3 point) => GetDistanceToPoint(point) > 0.0f;

        public bool SameSide(Vector3 inPt0, Vector3 inPt1)
        {
            float d0 = GetDistanceToPoint(inPt0), d1 = GetDistanceToPoint(inPt1);
            return (d0 > 0 && d1 > 0) || (d0 <= 0 && d1 <= 0);
        }

        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_Normal);
            float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Math.Abs(vdot) < Mathf.Epsilon)
            {
                enter = 0.0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0.0f;
        }

        public override string ToString() => ToString(null, null);
        public string ToString(string format) => ToString(format, null);
        /// <summary>
        /// When format is null or empty, this stub formats distance with the float's general format
        /// and the current culture, unlike Unity, which falls back to "F2" and the invariant
        /// culture before formatting.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
            => $"(normal:{m_Normal.ToString(format, formatProvider)}, distance:{m_Distance.ToString(format, formatProvider)})";
    }
}
