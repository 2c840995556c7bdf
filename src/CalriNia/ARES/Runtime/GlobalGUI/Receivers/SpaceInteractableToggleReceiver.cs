using System;
using Microsoft.MixedReality.Toolkit.UI;

namespace CalriNia.ARES.Runtime.GlobalGUI.Receivers
{
  /// <summary>
  /// Watches an Interactable's toggle state and reports each change of IsToggled.
  /// </summary>
  public class SpaceInteractableToggleReceiver
  {
    private readonly Interactable _interactable;
    private bool _lastState;

    public event Action<bool> ToggleStateChanged;

    public SpaceInteractableToggleReceiver(Interactable interactable)
    {
      _interactable = interactable;
      _lastState = interactable.IsToggled;
    }

    /// <summary>
    /// Compares the current IsToggled with the last one seen and raises ToggleStateChanged once
    /// per change.
    /// </summary>
    public void Poll()
    {
      if (_interactable.IsToggled == _lastState)
        return;
      _lastState = _interactable.IsToggled;
      ToggleStateChanged?.Invoke(_lastState);
    }
  }
}
