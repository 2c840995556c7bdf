/*
 * A Unity asset, created from the editor's Create menu, that stores a single prefab reference,
 * ConstructionSpacePrefab.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Scene Management/Scene Management Profile", fileName = "ARESSceneManagementProfile", order = 18)]
    public class SceneManagementProfile : ScriptableObject
    {
        public GameObject ConstructionSpacePrefab;
    }
}
