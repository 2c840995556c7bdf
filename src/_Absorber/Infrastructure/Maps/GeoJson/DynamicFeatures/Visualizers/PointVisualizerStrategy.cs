using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Infrastructure.Jobs.Utils.JobWrappers;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using TMPro;
using Unity.Collections;
using UnityEngine;
using ZLogger;


namespace _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures.Visualizers
{
    [AbsLog]
    public class PointVisualizerStrategy : BaseFeatureVisualizationStrategy
    {
        #region Variables

        /// <summary>
        /// Scaled by the name scale, so the label and what it contains grow together.
        /// </summary>
        [SerializeField]
        private GameObject scaleContainer;
        [SerializeField]
        private TMP_Text nameLabel;

        [SerializeField]
        private Renderer backplateRenderer;
        [SerializeField]
        private Renderer pinRenderer;

        private MaterialPropertyBlock _backplatePropertyBlock;
        private MaterialPropertyBlock _pinPropertyBlock;

        private const float DefaultPadding = 1f;
        
        private static readonly int ColorProperty = Shader.PropertyToID("_Color");
        
        #endregion
        
        #region Constants

        private static readonly Vector3 DefaultSize = new(25f, 5f, 1f);

        #endregion

        #region Unity Callbacks

        public override void Awake()
        {
            base.Awake();

            _backplatePropertyBlock = new MaterialPropertyBlock();
            _pinPropertyBlock = new MaterialPropertyBlock();
        }

        #endregion

        #region Actions

        protected override void UpdateVisualsInternal()
        {
            if (Feature is null)
            {
                return;
            }
            
            FixedString64Bytes name = Feature.Properties.NameProperty.Name;
            // The text is set only when it changed, which avoids relayouting the label every
            // update.
            if (nameLabel.text != name.ToString())
            {
                nameLabel.text = name.ToString();
            }

            // Example: a name scale of 2 doubles the container.
            scaleContainer.transform.localScale = Vector3.one * Feature.Properties.NameProperty.Scale;

            Color backplateColor = Feature.Properties.ColorProperty.Color1;
            
            backplateRenderer.gameObject.SetActive(true);

            _backplatePropertyBlock.SetColor(ColorProperty, backplateColor);
            backplateRenderer.SetPropertyBlock(_backplatePropertyBlock);

            // White is used for the pin when no second color is set.
            _pinPropertyBlock.SetColor(ColorProperty, Feature.Properties.ColorProperty.Color2Used ? Feature.Properties.ColorProperty.Color2 : Color.white);
            pinRenderer.SetPropertyBlock(_pinPropertyBlock);
            
            // The label size is ready only after layout, so the backplate is sized on the next
            // frame.
            RecalcSize(destroyCancellationToken).Forget();
        }

        protected override void BuildVisuals()
        {
            if (Feature is null)
            {
                return;
            }
            
            UpdateVisuals();
        }

        protected override void CleanVisuals()
        {
            // Clearing the property blocks lets a reused object start from its material's own
            // colors.
            _backplatePropertyBlock.Clear();
            _pinPropertyBlock.Clear();

            // Container's X and Y axis both map to the next container down's sizing variables
            backplateRenderer.transform.parent.localScale = DefaultSize;
        }
        
        private async UniTaskVoid RecalcSize(CancellationToken token)
        {
            // Very rarely, if moving units (probably from movement causing the transform change here) and the unit's text physically has not changed through out two updates, this will not compute changes.
            // This happens because the mouse is waiting on the next frame for changes to propagate and the event system is locked during the respective frame.
            // The sizing doesn't change in this case, so if you reuse this method and it relies on transform information, YOU'LL NEED TO GET THE RESPECTIVE INFO BEFORE THE AWAIT.
            await UniTask.NextFrame(token);
            // A cancelled token usually throws from the await; this check also stops sizing when
            // cancellation lands after it finishes.
            if (token.IsCancellationRequested)
            {
                return;
            }

            // Thank you Unity. For those confused by what is occurring here: The rect transform has a WIDTH/HEIGHT but no SCALE/strechiness.
            float width = Mathf.Min(nameLabel.preferredWidth, nameLabel.rectTransform.rect.width) + DefaultPadding;
            float height = Mathf.Min(nameLabel.preferredHeight, nameLabel.rectTransform.rect.height) + DefaultPadding;

            backplateRenderer.transform.parent.localScale = new Vector3(width, height, DefaultPadding);
        } 

        #endregion

        #region Utilities

        [NotNull]
        private static ILogger Logger => _loggerLazy.Value;

        private static System.Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<PointVisualizerStrategy>);

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(ZLog.GetLogger<PointVisualizerStrategy>);
            }
        } 

        #endregion
    }
}
