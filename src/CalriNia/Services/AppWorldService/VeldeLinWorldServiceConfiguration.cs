/*
 * Profile, creatable from the asset menu, that supplies the prefab the world service instantiates
 * and the position offset used when spawning it.
 */
using CalriNia.VeldeLin.Core.Services;
using UnityEngine;

namespace CalriNia.Services.AppWorldService
{
    [CreateAssetMenu(fileName = "VeldeLinWorldServiceConfiguration", menuName = "CalriNia/Services/App World Service/App World Service Configuration", order = 4)]
    public class VeldeLinWorldServiceConfiguration : BaseVeldeLinWorldServiceConfiguration
    {
        public Vector3 SpawnPositionOffset;
        public AppWorld AppWorldPrefab;
    }    
}
