using System.Collections.Generic;
using System.Linq;
using _Absorber.Infrastructure.Managers.Network.Tools;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.Infrastructure.Utility.EffectsMapper
{
    /// <summary>
    /// Maps munition detonation data to corresponding GameObjects.
    /// </summary>
    [CreateAssetMenu(fileName = "MunitionDetonationMapper", menuName = "ScriptableObjects/MunitionDetonationMapper")]
    public class MunitionDetonationMapper : SerializedScriptableObject
    {
        [SerializeField] private List<AbsorberEffect> munitionDetonation = new List<AbsorberEffect>();

        /// <summary>
        /// Retrieves the GameObject of the effect with the specified name.
        /// </summary>
        /// <param name="name">The name of the effect to compare against the effect objects.</param>
        /// <returns>The GameObject associated with the effect name, or null if no match is found.</returns>
        public GameObject GetMunitionObject(string name)
        {
            // Matches on the effect's object name with exact, case-sensitive comparison; when
            // names repeat, the first entry in the list wins.
            var munitionDetonationObject = munitionDetonation
                .FirstOrDefault(e => e.name == name);

            // Returns null both when no effect matches and when the matched entry is null.
            if (munitionDetonationObject != null)
            {
                return munitionDetonationObject.gameObject;
            }

            return null;
        }
    }
}
