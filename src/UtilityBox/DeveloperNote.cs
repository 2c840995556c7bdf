/*
 * Stores a free-text note edited in a three-to-five-line inspector box.
 */
using UnityEngine;

namespace UtilityBox{
    public class DeveloperNote : MonoBehaviour
    {
        [TextArea(3,5)]
        public string devNote = "";
    }
}
