/*
 * Drives an MRTK scroll control. A click on the up or down Interactable raises ScrollUp or
 * ScrollDown, plus ScrollValueChanged with a zero vector. Holding a button for holdTime starts an
 * async loop that keeps triggering its click, with gaps read from holdingCurve. The loop runs
 * until the touch ends, the button goes inactive or another hold starts. OnEnable attaches these
 * hooks and OnDisable removes them. UpdateScrollBar separately sizes and places a bar transform
 * from item counts.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using _Absorber.App.Components.UI.Receiver.Abstract;
using _Absorber.Core.Extensions.Logging;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Events;
using ZLogger;

namespace _Absorber.MRTK2App.Menus.Scroller
{
  [AbsLog]
  public class ScrollerMRTK : MonoBehaviour, IGenericScroller
  {
    [SerializeField] private Interactable upButton;

    [SerializeField] private Interactable downButton;

    [SerializeField] private Transform scrollBar;

    [SerializeField] private float holdTime = 0.5f;

    /// <summary>
    /// Maps scaled elapsed hold time to the delay in seconds before the next repeat: 0.25 s at the
    /// start, easing to 0.05 s at time 1.
    /// </summary>
    [SerializeField] private AnimationCurve holdingCurve = AnimationCurve.EaseInOut(0, 0.25f, 1, 0.05f);

    [SerializeField] [Range(0, 10)] private float scrollSpeed = 10f;

    /// <summary>
    /// Keeps the exact lambda added for each button, because RemoveListener needs the same delegate
    /// instance.
    /// </summary>
    private readonly Dictionary<Interactable, UnityAction> _hookedEvents = new();

    private CancellationTokenSource _continuousButtonPressSource;

    [UsedImplicitly]
    public event Action ScrollUp;

    [UsedImplicitly]
    public event Action ScrollDown;

    [UsedImplicitly]
    public event Action<Vector2> ScrollValueChanged;

    private void OnEnable()
    {
      upButton.OnClick.AddListener(OnScrollUp);
      downButton.OnClick.AddListener(OnScrollDown);

      HookContinuousPress(upButton);
      HookContinuousPress(downButton);
    }

    private void OnDisable()
    {
      upButton.OnClick.RemoveListener(OnScrollUp);
      downButton.OnClick.RemoveListener(OnScrollDown);

      UnhookContinuousPress(upButton);
      UnhookContinuousPress(downButton);
    }

    private void OnDestroy()
    {
      StopButtonHold();
      _hookedEvents.Clear();
    }

    [UsedImplicitly]
    public void SetUpState(bool state)
    {
      upButton.IsEnabled = state;
    }

    [UsedImplicitly]
    public void SetDownState(bool state)
    {
      downButton.IsEnabled = state;
    }

    [UsedImplicitly]
    public void UpdateScrollBar(int maxItems, int viewSize, int currentPosition)
    {
      if (scrollBar == null)
      {
        return;
      }

      var scale = 1f;

      if (maxItems != 0)
      {
        // Bar height is the visible share of items, so 5 of 20 gives 0.25; with maxItems 0 the bar
        // keeps full height.
        scale = Mathf.Clamp01(viewSize / (float)maxItems);
      }

      scrollBar.localScale = new Vector3(1f, scale, 0f);

      // When maxItems equals viewSize, 0/0 gives NaN, which becomes 0; a positive position gives
      // infinity, which is clamped to 1.
      var lerpVal = currentPosition / (float)(maxItems - viewSize);

      if (float.IsNaN(lerpVal))
      {
        lerpVal = 0;
      }

      lerpVal = Mathf.Clamp01(lerpVal);

      // The centre runs from 0.5 − scale/2 at position 0 down to its negative at the end. Example:
      // scale 0.25 at position 15 of 15 gives yOffset 0.375, so local y is −0.375.
      var yOffset = (1f - scale) * lerpVal - (0.5f - scale / 2f);

      scrollBar.localPosition = new Vector3(0, -yOffset, 0f);
    }

    [UsedImplicitly]
    public void SetVisibleState(bool isVisible)
    {
      scrollBar.gameObject.SetActive(isVisible);
    }

    private void HookContinuousPress(Interactable button)
    {
      var receiver = button.GetReceiver<InteractableOnHoldReceiver>();

      if (receiver == null)
      {
        receiver = button.AddReceiver<InteractableOnHoldReceiver>();
      }

      // Only the first enable adds a hold listener; later enables keep the stored action.
      if (!_hookedEvents.ContainsKey(button))
      {
        UnityAction action = () => StartButtonHold(button);

        receiver.OnHold.AddListener(action);

        _hookedEvents.TryAdd(button, action);
      }

      receiver.HoldTime = holdTime;

      var releaseReceiver = button.GetReceiver<InteractableOnTouchReceiver>();

      if (releaseReceiver == null)
      {
        releaseReceiver = button.AddReceiver<InteractableOnTouchReceiver>();
      }

      // The method group compares equal to the one removed in UnhookContinuousPress, so each
      // enable adds one listener and each disable removes it.
      releaseReceiver.OnTouchEnd.AddListener(StopButtonHold);
    }

    private void UnhookContinuousPress(Interactable button)
    {
      var receiver = button.GetReceiver<InteractableOnHoldReceiver>();

      if (receiver != null && _hookedEvents.TryGetValue(button, out var hookedEvent))
      {
        receiver.OnHold.RemoveListener(hookedEvent);
        _hookedEvents.Remove(button);
      }

      var releaseReceiver = button.GetReceiver<InteractableOnTouchReceiver>();

      if (releaseReceiver != null)
      {
        releaseReceiver.OnTouchEnd.RemoveListener(StopButtonHold);
      }
    }

    private void StartButtonHold(Interactable button)
    {
      // Any earlier loop is cancelled and its source released before a new source replaces it.
      StopButtonHold();
      _continuousButtonPressSource = new CancellationTokenSource();

      HoldButton(button, _continuousButtonPressSource.Token).Forget();
    }

    private void StopButtonHold()
    {
      _continuousButtonPressSource?.Cancel();
      // Disposing and clearing the source makes a second call do nothing.
      _continuousButtonPressSource?.Dispose();
      _continuousButtonPressSource = null;
    }

    private async UniTaskVoid HoldButton(Interactable button, CancellationToken token)
    {
      var elapsedTime = 0f;

      while (!token.IsCancellationRequested && button.gameObject.activeInHierarchy)
      {
        button.TriggerOnClick(false);
        // Each repeat adds one frame's deltaTime times scrollSpeed, not the delay length. At 0.016
        // s and speed 10, each repeat adds 0.16, so the curve reaches its end after about seven
        // repeats.
        elapsedTime += Time.deltaTime * scrollSpeed;

        // The delay follows scaled time and is checked in Update; cancellation ends it.
        await UniTask.Delay(
          TimeSpan.FromSeconds(holdingCurve.Evaluate(elapsedTime)),
          false,
          PlayerLoopTiming.Update,
          token);
      }

      // Reached when the loop condition fails, such as the button going inactive; a cancellation
      // during the delay ends the method with an exception before this line.
      button.GetReceiver<InteractableOnPressReceiver>().OnRelease.Invoke();
    }

    private void OnScrollUp()
    {
      ScrollUp?.Invoke();

      ScrollValueChanged
        ?.Invoke(Vector2.zero);
    }

    private void OnScrollDown()
    {
      ScrollDown?.Invoke();

      ScrollValueChanged
        ?.Invoke(Vector2.zero);
    }

    #region Logger

    private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<ScrollerMRTK>);
    private static ILogger Logger => _loggerLazy.Value;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void OnRuntimeInitializeOnLoadMethod()
    {
      // Replaces a logger created earlier, since static fields can keep it across play sessions.
      if (_loggerLazy.IsValueCreated)
      {
        _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<ScrollerMRTK>);
      }
    }

    #endregion
  }
}
