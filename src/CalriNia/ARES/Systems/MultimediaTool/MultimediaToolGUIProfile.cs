using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultimediaTool
{
    /// <summary>
    /// Represents a profile for the multimedia tool's graphical user interface (GUI).
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/ARES/Content Creator/Multimedia Panel GUI Profile",
        fileName = "MultimediaPanelGUIProfile")]
    public class MultimediaToolGUIProfile : BaseCalnoDexGUIProfile
    {
        #region SERIALIZED_FIELDS

        /// <summary>
        /// The prefab object associated with the multimedia tool GUI.
        /// </summary>
        public MultimediaToolGUIElement prefab;

        #endregion
    }
}
