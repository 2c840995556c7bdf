// Part of the UnityEngine stand-in: trigger contacts, the one part of the physics step it plays. After each fixed step's
// FixedUpdate, two active colliders of which one is a trigger and one has a Rigidbody get OnTriggerEnter when their world bounds
// begin to overlap and OnTriggerExit when they stop, sent to the scripts of each collider's object (and of its Rigidbody's object).
// No forces, collisions or contact points.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class TriggerContacts
    {
        static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        internal static void Step()
        {
            var colliders = Object.LiveObjects().OfType<Collider>().Where(c => c.Active)
                .Select(c => (collider: c, body: c.attachedRigidbody, bounds: c.bounds)).ToArray();
            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    if (!a.collider.isTrigger && !b.collider.isTrigger || a.body == null && b.body == null || a.body == b.body) continue;
                    if (a.bounds.Intersects(b.bounds)) touching.Add((a.collider, b.collider));
                }
            var before = s_Touching;
            s_Touching = touching;
            foreach (var pair in touching.Where(p => !before.Contains(p)).ToArray()) Send(pair, "OnTriggerEnter");
            // A collider that was disabled or destroyed leaves its contacts without a message.
            foreach (var pair in before.Where(p => !touching.Contains(p) && p.Item1.Active && p.Item2.Active).ToArray()) Send(pair, "OnTriggerExit");
        }

        static void Send((Collider, Collider) pair, string message)
        {
            Send(pair.Item1, pair.Item2, message);
            Send(pair.Item2, pair.Item1, message);
        }

        static void Send(Collider collider, Collider other, string message)
        {
            if (!collider.Active || !other.Active) return;
            var receivers = collider.gameObject.GetComponents<MonoBehaviour>().AsEnumerable();
            var body = collider.attachedRigidbody;
            if (body != null && body.gameObject != collider.gameObject) receivers = receivers.Concat(body.gameObject.GetComponents<MonoBehaviour>());
            foreach (var receiver in receivers.ToArray())
                if (!receiver.m_Destroyed && receiver.m_Awoken) Messages.Call(receiver, message, other);
        }
    }
}
