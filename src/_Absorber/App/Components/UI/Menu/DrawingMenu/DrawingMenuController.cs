/*
 * Forwards drawing settings from UI events to every DrawingTool under this object. It listens for
 * ChangeDrawingColor and ChangeDrawingPointSize events on the shared UI event handler and applies
 * each value to all collected tools. Subscriptions are made in Awake and removed in OnDestroy, so
 * the handler drops its references when this object is destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Network.Tools;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.DrawingMenu
{
    public class DrawingMenuController : SerializedMonoBehaviour
    {
        [SerializeField] private TMP_Text pointSizeValue = null!;
        [SerializeField] private float minPointSize = 0;
        [SerializeField] private float maxPointSize = 5;
        
        private List<DrawingTool> drawingTools = null!;

        private void Awake()
        {
            // Tools are gathered once here, so DrawingTools added under this object later are not
            // updated.
            drawingTools = GetComponentsInChildren<DrawingTool>().ToList();
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.ChangeDrawingColor, SetDrawingColor);
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.ChangeDrawingPointSize, SetDrawingPointSize);
        }

        private void OnDestroy()
        {
            AbsorberUIEventHandler.Instance.UnsubscribeToEvent(EventUIType.ChangeDrawingColor, SetDrawingColor);
            AbsorberUIEventHandler.Instance.UnsubscribeToEvent(EventUIType.ChangeDrawingPointSize, SetDrawingPointSize);
        }

        private void SetDrawingPointSize(AbsorberUIEventData eventData)
        {
            if (eventData.Type != EventUIType.ChangeDrawingPointSize)
            {
                return;
            }

            // Data is boxed, and a payload that isn't a float is ignored rather than cast.
            if (!(eventData.Data is float))
            {
                return;
            }
            
            // Maps a normalized value onto the min to max range. With the defaults 0 and 5, a
            // value of 0.4 gives 2 and a value of 1 gives 5. Values outside 0 to 1 are not
            // clamped.
            var size = (maxPointSize - minPointSize) * (float)eventData.Data + minPointSize;
            // The label shows the mapped size, not the normalized value.
            pointSizeValue.text = size.ToString();
            
            foreach (var drawingTool in drawingTools)
            {
                drawingTool.UpdateSize(size);
            }
        }

        private void SetDrawingColor(AbsorberUIEventData eventData)
        {
            if (eventData.Type != EventUIType.ChangeDrawingColor)
            {
                return;
            }

            // Same boxed-type guard as for point size; only a Color payload reaches the tools.
            if (!(eventData.Data is Color))
            {
                return;
            }
            
            foreach (var drawingTool in drawingTools)
            {
                drawingTool.UpdateColour((Color)eventData.Data);
            }
        }
    }
}
