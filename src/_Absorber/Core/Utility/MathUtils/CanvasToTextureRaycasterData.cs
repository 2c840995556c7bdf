/*
 * Holds the runtime-only link between a UI panel and the texture a camera renders into it, and
 * converts pointer positions and movements from screen pixels into that texture's pixels.
 * PanelRect, RenderRect and TargetTexture are set from outside and are not saved with the asset.
 * Awake clears them, and each conversion returns its input unchanged when the values it needs are
 * missing.
 */
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;

namespace _Absorber.Core.Utility.MathUtils
{
    [CreateAssetMenu(fileName = "CanvasToMapRaycasterData", menuName = "ScriptableObjects/CanvasToMapRaycasterData")]
    [AbsLog]
    public class CanvasToTextureRaycasterData : ScriptableObject
    {
        [field: System.NonSerialized] public Rect? PanelRect { get; set; }
        [field: System.NonSerialized] public Rect? RenderRect { get; set; }
        
        [field: System.NonSerialized]
        public Texture TargetTexture { get; set; }

        /// <summary>
        /// TargetTexture counts as present only while it is a live Unity object.
        /// </summary>
        public bool HasData => PanelRect.HasValue && RenderRect.HasValue && TargetTexture;
        
        public void Awake()
        {
            PanelRect = null;
            RenderRect = null;
            TargetTexture = null;
        }

        public static CanvasToTextureRaycasterData PrimaryData;

        public Vector2 TransformScreenPointToRenderPoint(Vector2 screenPos)
        {
            return TransformScreenPointToRenderPoint(screenPos, Vector2.zero);
        }
        
        /// <summary>
        /// Scales the screen point to panel size, flips y, takes its fraction across RenderRect
        /// with v flipped back, then spreads the 0..1 range over the texture's width and height and
        /// adds offset. E.g. panel point (480, 270) after the flip, with RenderRect from (240, 135)
        /// to (720, 405), gives uv (0.5, 0.5), which is (256, 256) on a 512x512 texture.
        /// </summary>
        public Vector2 TransformScreenPointToRenderPoint(Vector2 screenPos, Vector2 offset)
        {
            if (!HasData)
            {
                return screenPos;
            }

            Vector2 panelRectSize = PanelRect.Value.size;
            Vector2 screenSize = new Vector2(Screen.width, Screen.height);

            Vector2 screenPosOnPanel = VectorUtils.CastRangeVector2(screenPos, Vector2.zero, screenSize, Vector2.zero, panelRectSize);
            // Flips y so it is measured from the panel's top edge.
            screenPosOnPanel.y = panelRectSize.y - screenPosOnPanel.y;
            
            Vector2 targetMin = RenderRect.Value.min;
            Vector2 targetMax = RenderRect.Value.max;

            Vector2 uv0 = new Vector2((screenPosOnPanel.x - targetMin.x) / (targetMax.x - targetMin.x), 1 - (screenPosOnPanel.y - targetMin.y) / (targetMax.y - targetMin.y));
            
            Vector2 computedPoint = VectorUtils.CastRangeVector2(uv0, Vector2.zero, Vector2.one, Vector2.zero, new Vector2(TargetTexture.width, TargetTexture.height));

            return computedPoint + offset;
        }
        
        /// <summary>
        /// Scales a movement by screen size over RenderRect size, e.g. a 1920-wide screen over a
        /// 480-wide rect turns dx 2 into 8; only RenderRect is needed here.
        /// </summary>
        public Vector2 TransformScreenPointToRenderPointDelta(Vector2 screenPos)
        {
            if (!RenderRect.HasValue)
            {
                return screenPos;
            }

            Vector2 renderRectSize = RenderRect.Value.size;

            return new Vector2(screenPos.x * (Screen.width/renderRectSize.x), screenPos.y * (Screen.height/renderRectSize.y));
        }

        #region Logging

        /// <summary>
        /// Replaces a logger created in an earlier play session, since static fields can survive
        /// when domain reload is skipped.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if(_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger<CanvasToTextureRaycasterData>());
            }
        }
        
        static ILogger Logger => _loggerLazy.Value;
        static System.Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<CanvasToTextureRaycasterData>());
        #endregion
    }
}
