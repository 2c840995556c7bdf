/*
 * Switches keyboard themes in a test scene. It reinitializes the keyboard, hides the fifth child
 * of every child of this object, then shows that child only for the target.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.Keyboards
{
    public class ThemesChangerForTest : MonoBehaviour
    {
        public KeyboardManager keyboardManager;

        public void SelectTheme(int target)
        {
            keyboardManager.InitKeyboard();

            for (int i = 0; i < transform.childCount; i++)
            {
                // Each child here must have at least five children, or GetChild throws.
                transform.GetChild(i).GetChild(4).gameObject.SetActive(false);
            }

            transform.GetChild(target).GetChild(4).gameObject.SetActive(true);
        }
    }
}
