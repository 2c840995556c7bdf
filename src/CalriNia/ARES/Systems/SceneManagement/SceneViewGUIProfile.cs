/*
 * A ScriptableObject asset that references the scene view prefabs: the detachable window, the
 * pending panels for saving and exporting, and the save warning.
 */
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    [CreateAssetMenu(fileName = "SceneViewGUIProfile", menuName = "CalriNia/ARES/Systems/Scene View/Scene View GUI Profile", order = 19)]
    public class SceneViewGUIProfile : BaseCalnoDexGUIProfile
    {
        public SceneViewGUIPanel DetachableWindow;
        public SceneSavingPendingPanelHandler SceneSavingPendingPanel;
        public SceneSavingPendingPanelHandler SceneExportingPendingPanel;
        public SceneSaveWarning SceneSaveWarningPanel;
    }
}
