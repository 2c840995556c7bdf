/*
 * Gives components a hook that starts the asynchronous FireEffect in Awake without awaiting it, so
 * each subclass only supplies the effect body.
 */
using _Absorber.Core.Network.Utils ;
using Cysharp.Threading.Tasks;
using Sirenix.OdinInspector;
using UnityEngine;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.Network.Tools
{
    public abstract class AbsorberEffect : SerializedMonoBehaviour
    {
        void Awake() => 
            FireEffect().Forget();
        protected abstract UniTaskVoid FireEffect();
    }
}
