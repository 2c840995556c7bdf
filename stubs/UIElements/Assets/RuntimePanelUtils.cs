// Stand-in for Unity's UnityEngine.UIElements.RuntimePanelUtils (UI Toolkit): converts screen and world positions into panel positions.
namespace UnityEngine.UIElements
{
    public static class RuntimePanelUtils
    {
        public static Vector2 ScreenToPanel(IPanel panel, Vector2 screenPosition)
        {
            // Screen space has y up from the bottom; panel space has y down from the top.
            float panelScale = 1f;
            if (panel is RuntimePanel rp && rp.panelSettings != null && rp.panelSettings.scale > 0f)
                panelScale = rp.panelSettings.scale;
            return new Vector2(screenPosition.x, Screen.height - screenPosition.y) / panelScale;
        }

        public static Vector2 CameraTransformWorldToPanel(IPanel panel, Vector3 worldPosition, Camera camera)
        {
            Vector2 screen = camera.WorldToScreenPoint(worldPosition);
            return ScreenToPanel(panel, screen);
        }
    }
}
