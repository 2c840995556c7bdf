using System.Threading.Tasks;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.Assembly.Utilities
{
    /// <summary>
    /// Disables and afterwards enables it's own interactable shortly after being clicked.
    /// Uses 0.1s delay by default to wait for routines that are called the same frame as this script.
    /// 
    /// Attention: Be especially careful with recursion when using this script!
    /// </summary>
    public class TemporalInteractionBlocker : MonoBehaviour
    {
        static float DisableDelay = 0.1f;
        static float DisableDuration = 0.25f;

        private Interactable _interactable;
        private int _blockCount;
        private bool _restoreState;

        private void Awake()
        {
            _interactable = GetComponent<Interactable>();
            _interactable.OnClick.AddListener(TemporalDisabled);
        }

        private async void TemporalDisabled()
        {
            // Waits first so that other click handlers in the same frame see the interactable
            // still enabled; 0.1 s becomes 100 ms.
            await Task.Delay((int)(DisableDelay * 1000));

            // The state is read after the delay, so if a handler disabled the button it stays
            // disabled afterwards.
            if (_blockCount++ == 0)
                _restoreState = _interactable.IsEnabled;
            _interactable.IsEnabled = false;

            await Task.Delay((int)(DisableDuration * 1000));
            if (--_blockCount == 0)
                _interactable.IsEnabled = _restoreState;
        }
    }
}
