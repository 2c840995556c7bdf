/*
 * Toggles the compass by calling its OnEnable or OnDisable directly, which also subscribes or
 * unsubscribes it. Each frame it writes the heading, rounded to whole degrees, into the tooltip,
 * for example 123.6 as 124.
 */
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace _Absorber.App.Components.UI.HUD
{
   public class HUDController : MonoBehaviour
   {
      [SerializeField]
      private CompassController compass;

      [SerializeField]
      private ToolTip toolTip;

      public void ToggleCompass()
      {
         if (compass.IsVisible)
         {
            compass.OnDisable();
         }
         else
         {
            compass.OnEnable();
         }
      }

      public void Update()
      {
         toolTip.ToolTipText = $"{compass.Direction:F0}�";
      }
   }
}
