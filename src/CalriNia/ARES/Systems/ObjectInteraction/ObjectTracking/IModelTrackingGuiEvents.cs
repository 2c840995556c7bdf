/*
 * Unity events for the model tracking GUI: three parameterless apply, cancel and reset events, and
 * two bool events for the 2D mode and keep-upright toggles.
 */
using UnityEngine.Events;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public interface IModelTrackingGuiEvents
    {
        UnityEvent OnApplyTracking { get; }
        UnityEvent OnCancelTracking { get; }
        UnityEvent OnResetTracking { get; }

        UnityEvent<bool> OnToggle2DMode { get; }
        UnityEvent<bool> OnToggleKeepUpright { get; }
    }
}
