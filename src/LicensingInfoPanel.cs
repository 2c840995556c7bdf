/*
 * Shows a licensing result panel. ShowSuccessPanel and ShowErrorPanel tint the background with the
 * success or error colour (green or red by default), set the message and reveal the content
 * object. The close button hides it again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LicensingInfoPanel : MonoBehaviour
{
    public TextMeshProUGUI Text;
    public GameObject Content;

    public Image BackgroundImage;

    public Color SuccessColor = Color.green;
    public Color ErrorColor = Color.red;

    public Button CloseButton;

    private void Awake()
    {
        // The listener added here is removed in OnDestroy, so the button keeps no handler for a
        // destroyed panel.
        CloseButton.onClick.AddListener(CloseButton_Clicked);
    }

    private void OnDestroy()
    {
        CloseButton.onClick.RemoveListener(CloseButton_Clicked);
    }

    private void CloseButton_Clicked()
    {
        Content.SetActive(false);
    }

    public void ShowSuccessPanel(string text)
    {
        ShowInfo(text, InfoType.Success);
    }

    public void ShowErrorPanel(string text)
    {
        ShowInfo(text, InfoType.Error);
    }

    private enum InfoType
    {
        Success,
        Error
    };

    private void ShowInfo(string infoText, InfoType type)
    {
        // A null or empty message leaves the panel's colour, text and visibility unchanged.
        if (string.IsNullOrEmpty(infoText))
        {
            return;
        }

        switch (type)
        {
            case InfoType.Success:
                BackgroundImage.color = SuccessColor;
                break;
            case InfoType.Error:
                BackgroundImage.color = ErrorColor;
                break;
            default:
                Debug.LogWarning("Unexpected licensing info type!", this);
                break;
        }

        Text.text = infoText;
        Content.SetActive(true);
    }
}
