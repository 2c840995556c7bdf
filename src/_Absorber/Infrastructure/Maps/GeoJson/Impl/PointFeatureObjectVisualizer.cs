/*
 * Shows a point feature as a text label on a coloured backplate. Awake stores the label's starting
 * scale and offset. CreateVisualization filters out unparsed, empty or invalid names and then
 * starts SetupLabel, which scales, colours and fills the label and shows it one frame later.
 * KillVisualization cancels any pending setup, then hides and clears the label and backplate.
 */
using System.Threading;
using _Absorber.Core.Extensions;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Maps.Locations;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using Cysharp.Threading.Tasks;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using TMPro;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.GeoJson.Impl
{
    [AbsLog]
    public partial class PointFeatureObjectVisualizer : FeatureObjectVisualizer
    {
        [SerializeField]
        private TMP_Text nameLabel;

        [SerializeField]
        private Renderer backplateRenderer;

        private static readonly int MainColor = Shader.PropertyToID("_Color");
        private const float DefaultScale = 1;

        /// <summary>
        /// Baselines captured in Awake, so each setup scales from the prefab values and never from
        /// earlier scaling.
        /// </summary>
        private Vector3 _initScale;
        private Vector3 _initOffset;
        /// <summary>
        /// Cancelled on kill or destroy so that a label still waiting for its frame is not shown
        /// afterwards.
        /// </summary>
        private CancellationTokenSource _killed;

        protected override void Awake()
        {
            base.Awake();
            _initScale = nameLabel.transform.localScale;
            _initOffset = nameLabel.transform.localPosition;
        }

        protected override void CreateVisualization(IFeature feature)
        {
            // A FeatureName equal to the type's name marks a feature whose name could not be read.
            if (FeatureName == GetType().ToString())
            {
                Logger.Warning(this, "Could not parse a Point Feature!");
                return;
            }

            // Created only after the check above, so _killed can be null at kill time, and
            // KillVisualization allows for that.
            _killed = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
            if (ContainsArabic(FeatureName))
                FeatureName = VisualizerProperties.NameProperty.NameEnglish;

            if (string.IsNullOrEmpty(FeatureName))
                return;

            if (!IsValidLabelText(FeatureName))
            {
                Logger.Debug(this, "Feature " + FeatureName + " is not valid text. It will not be displayed!");
                return;
            }

            SetupLabel(_killed.Token).Forget();
        }

        protected override void UpdateVisualizationGeometry()
        {
        }


        private async UniTaskVoid SetupLabel(CancellationToken token)
        {
            // Hebrew names are laid out right to left.
            nameLabel.isRightToLeftText = ContainsHebrew(FeatureName); 
            nameLabel.text = FeatureName;
            nameLabel.gameObject.name = FeatureName;
            float scale = VisualizerProperties.ScaleMultiplier;
            // For example, a scale multiplier of 2 with a starting scale of (1,1,1) gives (2,2,2).
            nameLabel.transform.localScale = (DefaultScale * scale) * _initScale; //Scale is compounded by the Scale multiplier of the feature collection that contains it.
            nameLabel.transform.localPosition = (DefaultScale * scale) * _initOffset;   //Offset is compounded by the Scale multiplier of the feature collection that contains it.
            ColorLabel();
            // Activation waits one frame after the label is prepared. The token check then skips
            // it if the visualization was killed in the meantime.
            await UniTask.NextFrame(token);

            if (token.IsCancellationRequested)
                return;

            nameLabel.gameObject.SetActive(true);
        }

        private void ColorLabel()   //Colors Tooltip
        {
            // A fill opacity of zero hides the backplate instead of colouring it.
            if (VisualizerProperties.FillProperty.FillOpacity == 0) //Invisible text is impossible
            {
                backplateRenderer.gameObject.SetActive(false);
                return;
            }

            backplateRenderer.gameObject.SetActive(true);
            MatProperties.SetColor(MainColor, VisualizerProperties.FillProperty.Fill);
            backplateRenderer.SetPropertyBlock(MatProperties);
        }

        protected override void KillVisualization()
        {
            _killed?.Cancel();
            _killed = null;

            nameLabel.SetText(string.Empty);
            nameLabel.gameObject.name = "TextLabel";
            nameLabel.gameObject.SetActive(false);
            backplateRenderer.gameObject.SetActive(false);
        }
    }
}
