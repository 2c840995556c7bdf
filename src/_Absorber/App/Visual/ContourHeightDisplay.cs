/*
 * Shows the major and minor contour-line intervals while contour lines are switched on. A
 * MapContourToggle UI event with a bool payload shows or hides both labels and the button image. A
 * true value starts a loop that recomputes the intervals from the map zoom every frame, and false
 * cancels that loop through the shared cts. OnDestroy also cancels the loop.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Microsoft.Maps.Unity;
using Microsoft.MixedReality.Toolkit.UI;
using Sirenix.OdinInspector;
using TMPro;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.ActiveMap;
using UnityEngine;

namespace _Absorber.App.Visual
{
public class ContourHeightDisplay : SerializedMonoBehaviour
{

	[SerializeField]
	private TextMeshPro majorLabel;

	[SerializeField]
	private TextMeshPro minorLabel;

	MapContourLineLayer contourLayer;

	CancellationTokenSource cts;

    [SerializeField]
    private ButtonConfigHelper configImage;



    void Awake()
    {
        contourLayer = ActiveMap.Current.GetComponent<MapContourLineLayer>();
        // This subscription is paired with the unsubscribe in OnDestroy, so a destroyed display no
        // longer receives toggle events.
        AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.MapContourToggle, UpdateContourLinesText);
    }

    private void OnDestroy()
    {
        AbsorberUIEventHandler.Instance.UnsubscribeToEvent(EventUIType.MapContourToggle, UpdateContourLinesText);
        cts?.Cancel();
    }

    async UniTaskVoid UpdateLoop()
    {
        // If the active map has no contour layer, the loop ends at once and the labels keep their
        // previous text.
        if (contourLayer != null)
        {
            while (!cts.IsCancellationRequested)
            {
                // zoom level 20 has the smallest interval (confirmed)
                float majorInterval = (float)(contourLayer.MajorIntervalAltitudeInMeters * 
                    Math.Pow(2, 20 - Mathf.RoundToInt(ActiveMap.Current.GetZoomLevel())));
                // The interval doubles for each zoom level below 20. For example, a 10 m interval
                // at zoom 17.6 rounds to level 18, giving 10 * 2^2 = 40, shown as "40m".
                majorLabel.text = majorInterval.ToString() + "m";
                var subdivision =
                    BreakDouble(majorInterval / contourLayer.NumMinorIntervalSections);
                minorLabel.text = subdivision + "m";
                await UniTask.NextFrame();
            }
        }
    }

    private void UpdateContourLinesText(AbsorberUIEventData eventData)
    {
        // A payload that is not a bool is ignored, and visibility stays as it was.
        if (eventData.Data is not bool state) return;
        majorLabel.gameObject.SetActive(state);
        minorLabel.gameObject.SetActive(state);
        configImage.gameObject.SetActive(state);
        if (state)
        {
            // Each true event creates a fresh source, so a new loop is not cancelled by a token
            // from an earlier false event.
            cts = new();
            UpdateLoop().Forget();
        }
        else
        {
            cts?.Cancel();
        }
    }

    // hide decimals after two places if the numbers after it are zeroes
    internal static string BreakDouble(double number)
    {
        const string formatter = "0.##";
        // For example, 40 becomes "40", 12.5 becomes "12.5", and 40 / 3 becomes "13.33".
        return number.ToString(formatter);
    }
}
}
