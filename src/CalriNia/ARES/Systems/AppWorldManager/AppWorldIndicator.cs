using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.AppWorldManager
{
    /// <summary>
    /// The marker of the app world's origin. During a realignment the user moves it to the new
    /// origin and confirms (or cancels); the indicator reports that and hides itself again unless
    /// the visibility setting keeps it shown.
    /// </summary>
    public class AppWorldIndicator : MonoBehaviour
    {
        [SerializeField]
        private GameObject _visual;

        public event Action<Transform> OnConfirmPosition;

        public event Action OnCancelRealignment;

        public bool IsAligning { get; private set; }

        public AppWorldVisibility Visibility { get; private set; } = AppWorldVisibility.Hidden;

        public void StartAlignment()
        {
            IsAligning = true;
            SetVisualActive(true);
        }

        public void ConfirmAlignment()
        {
            if (!IsAligning)
            {
                return;
            }

            IsAligning = false;
            UpdateVisual();
            OnConfirmPosition?.Invoke(transform);
        }

        public void CancelAlignment()
        {
            bool wasAligning = IsAligning;
            IsAligning = false;
            UpdateVisual();
            if (wasAligning)
            {
                OnCancelRealignment?.Invoke();
            }
        }

        public void OnVisibilityChanged(AppWorldVisibility visibility)
        {
            Visibility = visibility;
            UpdateVisual();
        }

        private void UpdateVisual() => SetVisualActive(IsAligning || Visibility == AppWorldVisibility.Visible);

        private void SetVisualActive(bool isActive)
        {
            if (_visual != null)
            {
                _visual.SetActive(isActive);
            }
        }
    }
}
