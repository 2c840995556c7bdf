/*
 * Switches an object between two sets of movement components: the map-space smooth damp plus the
 * position match, or the world-space smooth damp on its own. The two sets are never enabled
 * together. On wake, authority goes to the map pair.
 */
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Maps.Utility;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables
{
    public class ChaserController : MonoBehaviour, IKillableComponent
    {
        [SerializeField] public MapLocatableSmoothDampen mapDamp;
        [SerializeField] public MatchPosition mapMatch;
        [SerializeField] public MapLocatableSmoothDampen worldDamp;

        void IKillableComponent.KillableAwake()
        {
            SetAuthority(true);
        }

        public void SetAuthority(bool isMap)
        {
            mapDamp.enabled = isMap;
            mapMatch.enabled = isMap;
            worldDamp.enabled = !isMap;
        }

        public void SetChasing(bool isChasing)
        {
            // Only the map damp is touched here, so the world damp's chasing setting is unchanged.
            mapDamp.DisableChasing = !isChasing;
        }
    }
}
