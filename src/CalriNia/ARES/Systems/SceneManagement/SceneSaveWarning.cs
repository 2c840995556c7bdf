/*
 * A warning dialog that exposes its confirm and cancel actions publicly so the code showing it can
 * bind them; FormerlySerializedAs keeps values saved under the old field names.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SceneSaveWarning : CalriNiaGUIElement
    {
        #region Content

        [FormerlySerializedAs("_confirmButton")] public CalriNiaAction ConfirmButton;
        [FormerlySerializedAs("_cancelButton")] public CalriNiaAction CancelButton;

        #endregion
    }
}
