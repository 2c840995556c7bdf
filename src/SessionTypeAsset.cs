/*
 * Asset, created from the editor asset menu, that stores a single session connection type value.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "CalriNia/ARES/Build Configuration/SessionTypeAsset", fileName = "DefaultSessionTypeAsset", order = 0)]
public class SessionTypeAsset : ScriptableObject
{
    [SerializeField]
    public CalriNia.ARES.Systems.MultiUser.SessionHandler.SessionConnectionType Type;
}
