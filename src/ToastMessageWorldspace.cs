using System;
using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// A short message shown in front of the user for a while, then hidden again. A new message
/// replaces the one on show.
/// </summary>
public class ToastMessageWorldspace : MonoBehaviour
{
    [SerializeField]
    private TextMeshPro _messageText;

    [SerializeField]
    private Color _defaultColor = Color.white;

    private Coroutine _hideRoutine;

    public string CurrentMessage { get; private set; }

    public bool IsShowing { get; private set; }

    public void Show(string message, Color? color = null, float duration = 3f, Action onFinish = null)
    {
        CurrentMessage = message;
        IsShowing = true;
        if (_messageText != null)
        {
            _messageText.text = message;
            _messageText.color = color ?? _defaultColor;
        }

        gameObject.SetActive(true);

        if (_hideRoutine != null)
        {
            StopCoroutine(_hideRoutine);
        }

        _hideRoutine = StartCoroutine(HideAfter(duration, onFinish));
    }

    private IEnumerator HideAfter(float duration, Action onFinish)
    {
        yield return new WaitForSeconds(duration);
        IsShowing = false;
        _hideRoutine = null;
        gameObject.SetActive(false);
        onFinish?.Invoke();
    }
}
