// Stand-in for Unity's UnityEngine.Collision (physics module): what OnCollision* receives; only the host or tests raise it (no simulation).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collision
    {
        readonly ContactPoint[] m_Contacts;

        public Collision() : this(null, Vector3.zero, new ContactPoint[0]) { }

        public Collision(Collider collider, Vector3 relativeVelocity, ContactPoint[] contacts)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            m_Contacts = contacts ?? new ContactPoint[0];
        }

        public Vector3 relativeVelocity { get; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        /// <summary>
        /// Always null here; Unity gives the ArticulationBody that was hit, if any.
        /// </summary>
        public ArticulationBody articulationBody => null;
        public Component body => (Component)rigidbody ?? collider;
        public Collider collider { get; }
        public Transform transform => collider != null ? collider.transform : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public int contactCount => m_Contacts.Length;
        public ContactPoint[] contacts => (ContactPoint[])m_Contacts.Clone();
        public Vector3 impulse { get; set; }

        public ContactPoint GetContact(int index) => m_Contacts[index];

        public int GetContacts(ContactPoint[] contacts)
        {
            int n = System.Math.Min(contacts.Length, m_Contacts.Length);
            System.Array.Copy(m_Contacts, contacts, n);
            return n;
        }

        public int GetContacts(List<ContactPoint> contacts)
        {
            contacts.Clear();
            contacts.AddRange(m_Contacts);
            return m_Contacts.Length;
        }
    }
}
