/*
 * Singleton that sets and shows or hides text on a world-space TextMeshPro label, and exposes a
 * worldspace toast component for other code.
 */
using TMPro;
using UnityEngine;
using UtilityBox;

public class HudNotification : Singleton2<HudNotification>
{
    [SerializeField]
    private TextMeshPro _hudText;
    [SerializeField]
    private ToastMessageWorldspace _toastMessageWorldspace;

    public ToastMessageWorldspace ToastMessageWorldspace
    {
        get => _toastMessageWorldspace;
        set => _toastMessageWorldspace = value;
    }
    public void SetHudText(string text)
    {
        _hudText.text = text;
    }

    public void EnableHudText(bool enable)
    {
        // Returns without error when the label reference is missing; SetHudText has no such guard.
        if (_hudText == null || _hudText.gameObject == null)
        {
            return;
        }

        _hudText.gameObject.SetActive(enable);
    }
}
