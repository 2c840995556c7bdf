/*
 * Gives a map locatable a data holder for a text label, which writes the label into the first
 * TMP_Text under the locatable's render container.
 */
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using TMPro;
using UnityEngine;

namespace _Absorber.App.Components.Absorber.Model.Components
{
    [CreateAssetMenu(fileName = "LocationMarker", menuName =  "ScriptableObjects/Factory/Components/LocationMarker", order = 1)]
    public class LocationMarkerComponent : MapLocatableComponent
    {
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            mapLocatable.gameObject.AddComponent<LocationMarkerDataContainer>();
        }

        public class LocationMarkerDataContainer : MonoBehaviour
        {
            [SerializeField] private string _text;

            public void SetText(string value)
            {
                _text = value;
                // This lookup works because the holder is added to the same GameObject as the
                // UniversalMapLocatable; the text is also kept in the serialized field.
                GetComponent<UniversalMapLocatable>().RenderContainer.GetComponentInChildren<TMP_Text>().text = _text;
            }
        }
    }
}
