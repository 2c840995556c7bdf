/*
 * Component that tags a GameObject with a string identifier set in the Inspector, readable but not
 * writable from code.
 */
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.UserInterface
{
    [System.Serializable]
    public class MenuAnchor : MonoBehaviour
    {
        [SerializeField]
        private string _identifier;
        public string Identifier => _identifier;
    }
}
