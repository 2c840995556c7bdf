/*
 * A settings asset for multi-user modules with no fields of its own, so its sanity check always
 * returns true.
 */
namespace CalriNia.Services.MultiUser
{
    using UnityEngine;

    /// <summary>
    /// Order 51 sorts this menu entry after the local and cloud profile entries, which use order
    /// 31.
    /// </summary>
    [CreateAssetMenu(
    menuName = "CalriNia/Services/Multi-User Service/MultiUserModulesProfile",
    fileName = "DefaultMultiUserModulesProfile",
    order = 51)]
    [HelpURL(
        "https://docs.example/multi-user-service-setup#MultiUserModulesProfile")]
    public class MultiUserModulesProfile : ScriptableObject
    {
        public bool RunSanityCheck()
        {
            return true;
        }
    }
}
