/*
 * Scale bar driven by the active map: after the map loads, every frame it converts a round number
 * of real meters to scene units and nudges that number until the bar length lies between 0.05 and
 * 0.25 units. The label shows the chosen distance, and subclasses draw the bar through
 * UpdateVisual. The loop stops when the object is destroyed.
 */
using System;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;

namespace _Absorber.App.Ruler
{
    public class RulerBase : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI scaledNumber;
        [SerializeField]
        private TextMeshProUGUI headerUGUI;

        private float metersToConvert = 1000;
        private float scale;

        protected virtual void Awake()
        {
        }

        // Start is called before the first frame update
        private async void Start()
        {
            // The conversion below depends on a loaded map, so nothing runs before it is valid.
            await UniTask.WaitUntil(() => ActiveMap.IsValidAndLoaded);

            LocationMapService.Instance.RealWorldMetersToUnityMeters(metersToConvert);
            UpdateScaleProcess(destroyCancellationToken).Forget();
        }

        private async UniTaskVoid UpdateScaleProcess(System.Threading.CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                await UniTask.NextFrame(cancellationToken);
                UpdateScale();
            }
        }

        /// <summary>
        /// One step per frame: starting at 1000 m with a scale of 0.03, the value starts with 1, so
        /// it becomes 5000 m and 0.15 units and shows "5km". The steps follow 1, 2, 5, 10 upward
        /// (x5 then x2) and 10, 5, 2, 1 downward (x0.5 then x0.2).
        /// </summary>
        private void UpdateScale()
        {
            scale = LocationMapService.Instance.RealWorldMetersToUnityMeters(metersToConvert);

            float multiplier = 1f;

            if (scale < 0.05f)
            {
                multiplier = StartsWithOne((int)metersToConvert) ? 5f : 2f;
            }
            else if (scale > 0.25f)
            {
                multiplier = StartsWithOne((int)metersToConvert) ? .5f : 0.2f;
            }

            metersToConvert *= multiplier;
            scale *= multiplier;

            // Below 1000 the meters print as they are; otherwise they show as whole kilometers.
            if (metersToConvert < 1000)
                scaledNumber.text = metersToConvert + "m";
            else
                scaledNumber.text = (metersToConvert / 1000f).ToString("f0") + "km";

            UpdateVisual(scale);
        }

        public void SetHeaderText(string header)
        {
            if (headerUGUI != null)
            {
                headerUGUI.text = header;
            }
        }

        protected virtual void UpdateVisual(float scale)
        {
        }

        /// <summary>
        /// Divides by ten until one digit is left: 1500 becomes 1, so it returns true; 250 becomes
        /// 2.
        /// </summary>
        private bool StartsWithOne(int num)
        {
            while (num > 9)
            {
                num /= 10;
            }

            return num == 1;
        }
    }
}
