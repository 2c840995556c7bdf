/*
 * Shows the altitude-aware distance between two map locatables as whole meters in a text element.
 * It refreshes every frame only while the tape is grabbed and both targets are set. Start fills in
 * a missing first target from a parent and a missing text element from a child.
 */
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using TMPro;
using UnityEngine;

namespace _Absorber.App.Components.Absorber.Model
{
    public class MeasuringTapeDisplayGhost : MonoBehaviour
    {
        [SerializeField] protected TMP_Text _textElement;
        
        public MapLocatable Target1;
        public MapLocatable Target2;
        public bool IsGrabbed;

        protected virtual void Start()
        {
            if (Target1 == null)
            {
                Target1 = GetComponentInParent<MapLocatable>();
            }

            if (_textElement == null)
            {
                _textElement = GetComponentInChildren<TMP_Text>();
            }
        }

        private void Update()
        {
            if (Target1 == null || Target2 == null)
            {
                return;
            }

            // Without a grab the text keeps its last value instead of tracking moving targets.
            if (!IsGrabbed)
            {
                return;
            }
            
            SetDisplay();
        }

        public void ManualRefresh(Location loc1, Location loc2)
        {
            SetDisplay(loc1, loc2);
        }

        protected virtual void SetDisplay()
        {            
            var result = ConversionHelper.GetDistanceBetweenLocationsWithAltitude(Target1.MapCoords, Target2.MapCoords);

            // ToString("0") rounds to a whole number, so 12.6 shows as "13m".
            _textElement.text = result.ToString("0") + "m";   
        }

        protected virtual void SetDisplay(Location loc1, Location loc2)
        {
            
        }
    }
}
