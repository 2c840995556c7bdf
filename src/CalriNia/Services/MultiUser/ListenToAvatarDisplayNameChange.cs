/*
 * Spawns one prefab under an avatar's head anchor while its display name contains a set substring,
 * and destroys that prefab otherwise.
 */
using UnityEngine;

namespace CalriNia.Services.MultiUser
{
    public class ListenToAvatarDisplayNameChange : MonoBehaviour
    {
        [SerializeField] GameObject _prefabToSpawn;
        [SerializeField] string _nameForSpawning;

        /// <summary>
        /// There is a single instance per listener, so a second matching avatar gets nothing while
        /// one already exists.
        /// </summary>
        GameObject _instance;

        public void OnNameChange(string displayname, CalriNiaMultiUserAvatar avatar)
        {
            if (displayname.Contains(_nameForSpawning))
            {
                if (_instance)
                {
                    return;
                }

                _instance = Instantiate(_prefabToSpawn, avatar.HeadAnchor);
            }
            else
            {
                if (!_instance)
                {
                    return;
                }

                Destroy(_instance);
            }
        }
    }
}
