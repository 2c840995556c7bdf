/*
 * Exposes its game object and an OnKill event that passes the killed object itself to handlers.
 */
using UnityEngine;

namespace _Absorber.Core.ObjectPool.Abstract
{
    public interface IKillable
    {
        public delegate void KillHandler(IKillable owner);

        event KillHandler OnKill;

        GameObject OwnerObject { get; }
    }
}
