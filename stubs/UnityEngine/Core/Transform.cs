// Stand-in for Unity's UnityEngine.Transform (core module): scene-graph transform (parent/children, local and world TRS with real math), no rendering.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Vector3 m_LocalPosition = Vector3.zero;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;
        Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        protected internal Transform() { }

        internal void CopyFrom(Transform other)
        {
            m_LocalPosition = other.m_LocalPosition;
            m_LocalRotation = other.m_LocalRotation;
            m_LocalScale = other.m_LocalScale;
            m_Parent = other.m_Parent;
            if (m_Parent != null)
            {
                int i = m_Parent.m_Children.IndexOf(other);
                if (i >= 0) m_Parent.m_Children[i] = this;
            }
            m_Children.AddRange(other.m_Children);
            foreach (var c in m_Children) c.m_Parent = this;
            other.m_Children.Clear();
        }

        internal void CopyLocalFrom(Transform other)
        {
            m_LocalPosition = other.m_LocalPosition;
            m_LocalRotation = other.m_LocalRotation;
            m_LocalScale = other.m_LocalScale;
            CopyEngineStateFrom(other);
        }

        internal void AttachChildRaw(Transform child)
        {
            child.m_Parent = this;
            m_Children.Add(child);
        }

        internal IEnumerable<Transform> Children() => m_Children.ToArray();

        public bool hasChanged { get; set; } = true;

        public int hierarchyCount => CountDescendants(this) + 1;

        /// <summary>
        /// Only stored here and never used; in Unity it sizes the transform hierarchy's buffer.
        /// </summary>
        public int hierarchyCapacity { get; set; }

        static int CountDescendants(Transform t)
        {
            int n = 0;
            foreach (var c in t.m_Children) n += 1 + CountDescendants(c);
            return n;
        }

        void Changed()
        {
            hasChanged = true;
            foreach (var c in m_Children) c.Changed();
            OnTransformChangedInternal();
        }

        internal virtual void OnTransformChangedInternal() { }

        // ---- local ----

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set { m_LocalPosition = value; Changed(); }
        }

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set { m_LocalRotation = Quaternion.Normalize(value); Changed(); }
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set { m_LocalScale = value; Changed(); }
        }

        public Vector3 localEulerAngles
        {
            get => m_LocalRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        // ---- world ----

        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(m_LocalPosition);
            set => localPosition = m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value);
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale
        {
            get
            {
                if (m_Parent == null) return m_LocalScale;
                Matrix4x4 m = Matrix4x4.Rotate(Quaternion.Inverse(rotation)) * localToWorldMatrix;
                return new Vector3(m.m00, m.m11, m.m22);
            }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.rotation = rotation;
            this.position = position;
        }

        public void SetLocalPositionAndRotation(Vector3 localPosition, Quaternion localRotation)
        {
            m_LocalRotation = Quaternion.Normalize(localRotation);
            m_LocalPosition = localPosition;
            Changed();
        }

        public void GetPositionAndRotation(out Vector3 position, out Quaternion rotation)
        {
            position = this.position;
            rotation = this.rotation;
        }

        public void GetLocalPositionAndRotation(out Vector3 localPosition, out Quaternion localRotation)
        {
            localPosition = m_LocalPosition;
            localRotation = m_LocalRotation;
        }

        // ---- hierarchy ----

        public Transform parent
        {
            get => m_Parent;
            // Unity logs a warning when this setter is used on a RectTransform, pointing to
            // SetParent with worldPositionStays false; this stub reparents without a warning,
            // keeping the world pose.
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount => m_Children.Count;

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_Parent) return;
            if (ReferenceEquals(parent, null) == false && parent.m_Destroyed) parent = null;
            for (var t = parent; t != null; t = t.m_Parent)
                if (t == this)
                {
                    Debug.LogError("Cannot make a transform a child of itself or of one of its children.");
                    return;
                }

            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject != null && gameObject.activeInHierarchy;
            var oldParent = m_Parent;

            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else gameObject?.m_Scene.RemoveRoot(gameObject);

            m_Parent = parent;
            if (parent != null)
            {
                parent.m_Children.Add(this);
                if (gameObject != null)
                {
                    var sceneOfParent = parent.root.gameObject.m_Scene;
                    SetSceneRecursive(sceneOfParent);
                }
            }
            else if (gameObject != null)
            {
                var s = oldParent != null ? oldParent.root.gameObject.m_Scene : gameObject.m_Scene;
                gameObject.m_Scene = s;
                s.AddRoot(gameObject);
            }

            if (worldPositionStays)
            {
                if (parent == null)
                {
                    m_LocalPosition = worldPos;
                    m_LocalRotation = worldRot;
                    m_LocalScale = worldScale;
                }
                else
                {
                    m_LocalPosition = parent.worldToLocalMatrix.MultiplyPoint3x4(worldPos);
                    m_LocalRotation = Quaternion.Normalize(Quaternion.Inverse(parent.rotation) * worldRot);
                    Vector3 ps = parent.lossyScale;
                    m_LocalScale = new Vector3(
                        ps.x != 0 ? worldScale.x / ps.x : worldScale.x,
                        ps.y != 0 ? worldScale.y / ps.y : worldScale.y,
                        ps.z != 0 ? worldScale.z / ps.z : worldScale.z);
                }
            }
            Changed();
            OnParentChangedInternal();

            bool nowActive = gameObject != null && gameObject.activeInHierarchy;
            if (gameObject != null && wasActive != nowActive)
                Lifecycle.ActiveInHierarchyChanged(gameObject, nowActive);
            if (gameObject != null)
                Lifecycle.ParentChanged(this);
        }

        internal virtual void OnParentChangedInternal() { }

        void SetSceneRecursive(SceneManagement.Scene scene)
        {
            gameObject.m_Scene = scene;
            foreach (var c in m_Children) c.SetSceneRecursive(scene);
        }

        internal void RemoveFromParentForDestroy()
        {
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
                m_Parent = null;
            }
            else gameObject?.m_Scene.RemoveRoot(gameObject);
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        [Obsolete] public int GetChildCount() => m_Children.Count;

        public int GetSiblingIndex()
        {
            if (m_Parent != null) return m_Parent.m_Children.IndexOf(this);
            return gameObject != null ? gameObject.m_Scene.RootIndexOf(gameObject) : 0;
        }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent != null)
            {
                var list = m_Parent.m_Children;
                list.Remove(this);
                list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
            }
            else gameObject?.m_Scene.SetRootIndex(gameObject, index);
            Lifecycle.ChildrenOrderChanged(this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void DetachChildren()
        {
            foreach (var c in m_Children.ToArray()) c.SetParent(null, true);
        }

        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t.m_Parent)
                if (t == parent) return true;
            return false;
        }

        public Transform Find(string n)
        {
            if (n == null) throw new ArgumentNullException("Name cannot be null");
            var parts = n.Split('/');
            Transform current = this;
            foreach (var part in parts)
            {
                if (part == "") continue;
                if (part == "..") { current = current.m_Parent; if (current == null) return null; continue; }
                Transform next = null;
                foreach (var c in current.m_Children)
                    if (c.gameObject != null && c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        [Obsolete] public Transform FindChild(string n) => Find(n);

        /// <summary>
        /// Enumerates a copy taken at the start, so reparenting children inside a foreach still
        /// visits each one once; Unity's enumerator reads the live child list by index, where that
        /// skips children.
        /// </summary>
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        // ---- space conversions ----

        public Vector3 TransformPoint(Vector3 position) => localToWorldMatrix.MultiplyPoint3x4(position);
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 position) => worldToLocalMatrix.MultiplyPoint3x4(position);
        public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public Vector3 TransformDirection(float x, float y, float z) => TransformDirection(new Vector3(x, y, z));
        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;
        public Vector3 InverseTransformDirection(float x, float y, float z) => InverseTransformDirection(new Vector3(x, y, z));
        public Vector3 TransformVector(Vector3 vector) => localToWorldMatrix.MultiplyVector(vector);
        public Vector3 TransformVector(float x, float y, float z) => TransformVector(new Vector3(x, y, z));
        public Vector3 InverseTransformVector(Vector3 vector) => worldToLocalMatrix.MultiplyVector(vector);
        public Vector3 InverseTransformVector(float x, float y, float z) => InverseTransformVector(new Vector3(x, y, z));

        // ---- movement ----

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);

        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World) position += translation;
            else position += TransformDirection(translation);
        }

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
        public void Translate(float x, float y, float z, Space relativeTo) => Translate(new Vector3(x, y, z), relativeTo);

        public void Translate(Vector3 translation, Transform relativeTo)
        {
            if (relativeTo != null) position += relativeTo.TransformDirection(translation);
            else position += translation;
        }

        public void Translate(float x, float y, float z, Transform relativeTo) => Translate(new Vector3(x, y, z), relativeTo);

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers.x, eulers.y, eulers.z);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = rotation * (Quaternion.Inverse(rotation) * q * rotation);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);

        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            Vector3 pos = position;
            position = point + q * (pos - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) => LookAt(target, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) { if (target != null) LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0) rotation = Quaternion.LookRotation(dir, worldUp);
        }
    }
}
