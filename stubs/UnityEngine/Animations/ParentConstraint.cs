// Stand-in for Unity's UnityEngine.Animations.ParentConstraint (animation module): while active, moves its object to follow the weighted
// world pose of its sources (with per-source offsets); evaluated by the frame loop after Update, before LateUpdate.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Animations
{
    public sealed class ParentConstraint : Behaviour, IConstraint
    {
        readonly List<ConstraintSource> m_Sources = new List<ConstraintSource>();
        readonly List<Vector3> m_TranslationOffsets = new List<Vector3>();
        readonly List<Vector3> m_RotationOffsets = new List<Vector3>();

        static readonly List<ParentConstraint> s_All = new List<ParentConstraint>();

        public ParentConstraint() { s_All.Add(this); }

        public float weight { get; set; } = 1f;
        public bool constraintActive { get; set; }
        public bool locked { get; set; }
        public int sourceCount => m_Sources.Count;
        public Vector3 translationAtRest { get; set; }
        public Vector3 rotationAtRest { get; set; }
        public Axis translationAxis { get; set; } = Axis.X | Axis.Y | Axis.Z;
        public Axis rotationAxis { get; set; } = Axis.X | Axis.Y | Axis.Z;

        public Vector3[] translationOffsets
        {
            get => m_TranslationOffsets.ToArray();
            set { m_TranslationOffsets.Clear(); m_TranslationOffsets.AddRange(value ?? new Vector3[0]); Pad(); }
        }

        public Vector3[] rotationOffsets
        {
            get => m_RotationOffsets.ToArray();
            set { m_RotationOffsets.Clear(); m_RotationOffsets.AddRange(value ?? new Vector3[0]); Pad(); }
        }

        void Pad()
        {
            while (m_TranslationOffsets.Count < m_Sources.Count) m_TranslationOffsets.Add(Vector3.zero);
            while (m_RotationOffsets.Count < m_Sources.Count) m_RotationOffsets.Add(Vector3.zero);
        }

        public int AddSource(ConstraintSource source)
        {
            m_Sources.Add(source);
            Pad();
            return m_Sources.Count - 1;
        }

        public void RemoveSource(int index)
        {
            m_Sources.RemoveAt(index);
            if (index < m_TranslationOffsets.Count) m_TranslationOffsets.RemoveAt(index);
            if (index < m_RotationOffsets.Count) m_RotationOffsets.RemoveAt(index);
        }

        public ConstraintSource GetSource(int index) => m_Sources[index];
        public void SetSource(int index, ConstraintSource source) => m_Sources[index] = source;
        public void GetSources(List<ConstraintSource> sources) { sources.Clear(); sources.AddRange(m_Sources); }
        public void SetSources(List<ConstraintSource> sources) { m_Sources.Clear(); m_Sources.AddRange(sources); Pad(); }

        public Vector3 GetTranslationOffset(int index) => m_TranslationOffsets[index];
        public void SetTranslationOffset(int index, Vector3 value) { Pad(); m_TranslationOffsets[index] = value; }
        public Vector3 GetRotationOffset(int index) => m_RotationOffsets[index];
        public void SetRotationOffset(int index, Vector3 value) { Pad(); m_RotationOffsets[index] = value; }

        /// <summary>Applies the constraint to its transform (what Unity's constraint pass does each frame).</summary>
        internal void Evaluate()
        {
            // At weight zero or below this returns and leaves the object where it is, while Unity
            // moves it to translationAtRest and rotationAtRest.
            if (!constraintActive || !isActiveAndEnabled || weight <= 0f) return;
            float total = 0f;
            Vector3 pos = Vector3.zero;
            Quaternion rot = Quaternion.identity;
            bool first = true;
            for (int i = 0; i < m_Sources.Count; i++)
            {
                var s = m_Sources[i];
                if (s.sourceTransform == null || s.weight <= 0f) continue;
                Quaternion sr = s.sourceTransform.rotation;
                Vector3 p = s.sourceTransform.position + sr * (i < m_TranslationOffsets.Count ? m_TranslationOffsets[i] : Vector3.zero);
                Quaternion r = sr * Quaternion.Euler(i < m_RotationOffsets.Count ? m_RotationOffsets[i] : Vector3.zero);
                total += s.weight;
                pos += p * s.weight;
                rot = first ? r : Quaternion.Slerp(rot, r, s.weight / total);
                first = false;
            }
            if (total <= 0f) return;
            pos /= total;
            Vector3 restPos = transform.parent != null ? transform.parent.TransformPoint(translationAtRest) : translationAtRest;
            Vector3 current = transform.position;
            Vector3 target = Vector3.Lerp(restPos, pos, weight);
            transform.position = new Vector3(
                (translationAxis & Axis.X) != 0 ? target.x : current.x,
                (translationAxis & Axis.Y) != 0 ? target.y : current.y,
                (translationAxis & Axis.Z) != 0 ? target.z : current.z);
            Quaternion targetRot = Quaternion.Slerp(Quaternion.Euler(rotationAtRest), rot, weight);
            if (rotationAxis == (Axis.X | Axis.Y | Axis.Z)) transform.rotation = targetRot;
            else
            {
                Vector3 ce = transform.eulerAngles, te = targetRot.eulerAngles;
                transform.eulerAngles = new Vector3(
                    (rotationAxis & Axis.X) != 0 ? te.x : ce.x,
                    (rotationAxis & Axis.Y) != 0 ? te.y : ce.y,
                    (rotationAxis & Axis.Z) != 0 ? te.z : ce.z);
            }
        }

        internal static void EvaluateAll()
        {
            s_All.RemoveAll(c => c.m_Destroyed);
            foreach (var c in s_All.ToArray()) c.Evaluate();
        }
    }
}
