/*
 * ScriptableObject asset for the live-stream panels. It holds the panel reference, a
 * RenderTexture, and a Texture2D named for the disconnected state.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Isar Integration/Isar Overlay LiveStream Handler GUI Profile", fileName = "IsarOverlayPanelHandlerGUIProfile", order = 9)]
    public class IsarOverlayLiveStreamHandlerGUIProfile : IsarOverlayPanelHandlerGUIProfile
    {
        [SerializeField]
        private IsarOverlayPanel _panel;
        [SerializeField]
        private RenderTexture _isarStreamTexture;
        [SerializeField]
        private Texture2D _isarDisconnectedStreamTexture;
        public override IsarOverlayPanel Panel => _panel;
        /// <summary>
        /// The XR controller assigns this RenderTexture as the streaming camera's target.
        /// </summary>
        public RenderTexture IsarStreamTexture => _isarStreamTexture;
        public Texture2D IsarDisconnectedStreamTexture => _isarDisconnectedStreamTexture;
    }
}
