using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UtilityBox;

/// <summary>
/// Static helpers for UI pointer checks, button listener wiring and placing UI elements at world
/// positions.
/// </summary>
public static class UGuiUtil
{
    public static bool IsPointerOverUIElement()
    {
        return IsPointerOverUIElement(GetEventSystemRaycastResults());
    }
    /// <summary>
    /// Returns true at the first hit whose object is on the layer named "UI". Hits on other layers
    /// are ignored, and an empty list gives false.
    /// </summary>
    public static bool IsPointerOverUIElement(List<RaycastResult> eventSystemRaysastResults)
    {
        for (int index = 0; index < eventSystemRaysastResults.Count; index++)
        {
            RaycastResult curRaysastResult = eventSystemRaysastResults[index];
            if (curRaysastResult.gameObject.layer == LayerMask.NameToLayer("UI"))
            {
                return true;
            }
        }

        return false;
    }

    private static List<RaycastResult> GetEventSystemRaycastResults()
    {
        // Builds a new pointer event at the current mouse position on each call.
        // EventSystem.current must be set.
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = Input.mousePosition;
        List<RaycastResult> raysastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, raysastResults);
        return raysastResults;
    }

    public static bool IsPointerOverGameObject()
    {
        // Searches the scene for the first EventSystem on every call instead of using
        // EventSystem.current.
        EventSystem curEventSystem = (EventSystem)UnityEngine.Object.FindObjectOfType(typeof(EventSystem));
        return curEventSystem.IsPointerOverGameObject();
    }

    /// <summary>
    /// Extension form for arrays; forwards to the params version below.
    /// </summary>
    public static void AddBtnOnClickListeners(this ButtonAction[] source)
    {
        AddButtonsOnClickListeners(source);
    }
    public static void RemoveBtnOnClickListeners(this ButtonAction[] source)
    {
        RemoveButtonsOnClickListeners(source);
    }
    /// <summary>
    /// Each ButtonAction does its own null checks, but the array itself must not be null.
    /// </summary>
    public static void AddButtonsOnClickListeners(params ButtonAction[] btnActions)
    {
        for (int i = 0; i < btnActions.Length; i++)
        {
            btnActions[i].AddListener();
        }
    }
    public static void RemoveButtonsOnClickListeners(params ButtonAction[] btnActions)
    {
        for (int i = 0; i < btnActions.Length; i++)
        {
            btnActions[i].RemoveListener();
        }
    }

    /// <summary>
    /// Expects a direct child named "Placeholder" that holds a legacy Text component.
    /// </summary>
    public static Text GetInputFieldPlaceholderText(Component inputField)
    {
        return inputField.transform.Find("Placeholder").GetComponent<Text>();
    }

    /// <summary>
    /// When using RenderMode.Overlay and you are trying to set element (RectTransform) on some 3D worldspace you realize it's not as easy as you thought.
    /// This method returns Screen Space Coordinate of world-space position.
    /// We can set this value to rect.position to put any UI element based on world space transform position.
    /// </summary>
    /// <returns>The screen space coordinate.</returns>
    /// <param name="worldspacePos">Worldspace position.</param>
    /// <param name="sceneCamera">Scene camera.</param>
    public static Vector2 GetScreenSpaceCoordinate(this Vector3 worldspacePos, Camera sceneCamera = null)
    {
        // Falls back to Camera.main when no camera is passed.
        if (sceneCamera == null)
        {
            sceneCamera = Camera.main;
        }
        Vector3 pos = sceneCamera.WorldToScreenPoint(worldspacePos);
        // With Screen.height 1080, a screen y of 100 becomes 980. The depth in z is dropped when
        // the result is returned as a Vector2.
        pos = pos.SetY(Screen.height - pos.y); //since Screen Space its Y value reverse. SetY is extension method.
        return pos;
    }


}

/// <summary>
/// Great if you dont want to show off AddListener and RemoveListener in your class
/// </summary>
public class ButtonAction
{
    public Button m_button;
    public UnityEngine.Events.UnityAction m_action;
    public ButtonAction (Button button, UnityEngine.Events.UnityAction action)
    {
        m_button = button;
        m_action = action;
    }
    /// <summary>
    /// Does nothing when the button or the action is null. debugLog is passed on to the null check.
    /// </summary>
    public void AddListener(bool debugLog = true)
    {
        if (m_button.IsNull(debugLog)) return;
        if (m_action.IsNull(debugLog)) return;
        m_button.onClick.AddListener(m_action);
    }
    /// <summary>
    /// UnityEvent removes only the same delegate that was added, so m_action should not be replaced
    /// between AddListener and RemoveListener.
    /// </summary>
    public void RemoveListener(bool debugLog = true)
    {
        if (m_button.IsNull(debugLog)) return;
        if (m_action.IsNull(debugLog)) return;
        m_button.onClick.RemoveListener(m_action);
    }
}
