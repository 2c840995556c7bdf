/*
 * Shows a feature's name label: scales it by the name scale, updates the text only when it
 * differs, and registers the label as visible only for a positive scale and a non-blank name.
 */
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Network.Primatives;
using Microsoft.Extensions.Logging;
using TMPro;
using Unity.Collections;
using UnityEngine;
namespace _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures.Visualizers {
  public class VisualizerStrategyLabelContainer : MonoBehaviour {
    [SerializeField] private GameObject scaleContainer;
    [SerializeField] private TMP_Text nameLabel;
    [SerializeField] private RenderLayerElement renderLayer;
    public void LoadFeatureProperties(DynamicFeatureProperties properties) {
      scaleContainer.transform.localScale = Vector3.one * properties.NameProperty.Scale;
      var name = properties.NameProperty.Name;
      if (nameLabel.text != name.ToString()) {
        nameLabel.text = name.ToString();
      }

      // The label is hidden when the scale is zero or negative, or when the name is empty or a
      // single space. A name of two spaces still counts as visible.
      var nameHidden = properties.NameProperty.Scale <= 0f || properties.NameProperty.Name.ToString() is null or "" or " " ;
      renderLayer.SetElementStatus(!nameHidden, this);
    }
  }
}
