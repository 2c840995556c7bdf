/*
 * Displays a map symbol tooltip that follows its owner on the map and shows a name, a unit count,
 * a colored background and a loading bar. The owner comes from SetOwner or, at KillableStart, from
 * the nearest parent IKillable. When the owner is a UniversalMapLocatable, KillableStart
 * subscribes OnPropertiesUpdated to its property changes and applies them at once. KillableDestroy
 * removes that handler, stops position and rotation matching, and restores scale and color so a
 * pooled instance can be reused.
 */
using System;
using _Absorber.App.Components.Render;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.ObjectPool.BasicComponents;
using _Absorber.Core.Services.Logging.Utility;
using _Absorber.Infrastructure.Jobs.LateUpdateJobs;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.App.Markers.Utility;
using JobIt.Runtime.Impl.JobScheduler;
using JobScheduler = JobIt.Runtime.Impl.JobScheduler;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using TMPro;
using UnityEngine;
using _Absorber.Core.Network.MapLocatable;

namespace _Absorber.App.MapLocatables.Tooltip
{
    [AbsLog(AbsLogProfileKeys.MarkerTooltips)]
    public class NatoTooltip : MonoBehaviour, ITooltip, IKillableComponent, IProgress<float>
    {
        [SerializeField]
        private GameObject boundsBox;
        [SerializeField]
        private Transform loadingBarBackPlate;
        [SerializeField]
        private Transform loadingBarFill;
        [SerializeField]
        private MatchPosition matchPosition;
        [SerializeField]
        private PointToPointLineRender pointToPoint;
        [SerializeField]
        private TextMeshPro nameLabel;
        [SerializeField]
        private TextMeshPro unitLabel;
        [SerializeField]
        private KillableSpriteRenderer frameSprite;
        [SerializeField]
        private KillableSpriteRenderer iconSprite;
        [SerializeField]
        private MeshRenderer tooltipBackground;
        /// <summary>
        /// Vertical offset above the followed transform, passed to matchPosition in KillableStart.
        /// </summary>
        [SerializeField]
        private float scalingFactorY = 0.15f;
        /// <summary>
        /// Set only when a MatchRotationJob element was registered, so KillableDestroy withdraws
        /// only what KillableStart added.
        /// </summary>
        private bool _hasBoundingBox;
        private IKillable _owner;
        private UniversalMapLocatable _ownerLocatable;
        private ModelScaleToZoom _modelScaleToZoom;
        /// <summary>
        /// Smallest X scale of the loading bar fill for any progress above zero.
        /// </summary>
        private const float MinSizeOfCircleInShader = 0.2f;
        private const float DefaultScaleFullValue = 1f;
        /// <summary>
        /// Stays grey when there is no background renderer; otherwise Awake replaces it with the
        /// shared material's color, which KillableDestroy restores.
        /// </summary>
        private Color _defaultColor = Color.grey;

        #region ITooltip Implementation

        public GameObject GameObject => gameObject;

        public string TooltipLabel
        {
            get => nameLabel.text;
            set => nameLabel.text = value;
        }

        public bool UseNumberPlate
        {
            get => unitLabel.enabled;
            set => unitLabel.enabled = value;
        }

        public string UnitNumberPlateText
        {
            get => unitLabel.text;
            // An empty or null value hides the plate, and any other text shows it.
            set
            {
                unitLabel.text = value;
                UseNumberPlate = !string.IsNullOrEmpty(value);
            }
        }

        private void Awake()
        {
            _modelScaleToZoom = GetComponent<ModelScaleToZoom>();
            if (tooltipBackground != null)
            {
                _defaultColor = tooltipBackground.sharedMaterial.color;
            }
        }

        public void SetOwner(IKillable owner)
        {
            _owner = owner;
            // Stays null for owners that are not UniversalMapLocatable, which sends KillableStart
            // down the plain-transform branch.
            _ownerLocatable = _owner as UniversalMapLocatable;
            if (_ownerLocatable != null)
            {
                _ownerLocatable.RegisterMapLocatableComponent(this,true);
            }
        }

        public void SetFrame(Sprite sprite)
        {
            frameSprite.SpriteRenderer.sprite = sprite;
            frameSprite.SpriteRenderer.sortingOrder = 0;
        }

        public void SetIconSprite(Sprite sprite)
        {
            iconSprite.SpriteRenderer.sprite = sprite;
            iconSprite.SpriteRenderer.sortingOrder = 1;
        }

        #endregion

        /// <summary>
        /// Progress of exactly 0 hides the fill, and any other value shows it. Mathf.Lerp clamps f
        /// to 0..1, so 0.5 gives scale 0.6, 1 gives 1, and negative values give 0.2.
        /// </summary>
        public void Report(float f)
        {
            if (loadingBarFill == null || loadingBarBackPlate == null)
            {
                return;
            }

            // Hiding the fill at zero keeps an idle bar from showing the minimum-size stub.
            if (f == 0)
            {
                loadingBarFill.gameObject.SetActive(false);
                return;
            }

            loadingBarFill.gameObject.SetActive(true);
            var newScaleValue = Mathf.Lerp(MinSizeOfCircleInShader, DefaultScaleFullValue, f);


            loadingBarFill.localScale = new Vector3(newScaleValue, 1f, 1f);
        }


        /// <summary>
        /// Runs once from KillableStart and again on each property update of the owner locatable.
        /// </summary>
        private void OnPropertiesUpdated()
        {
            //update properties bound to this
            if (_ownerLocatable == null)
            {
                return;
            }

            var nameProperty = _ownerLocatable.LocatableProperties.GetValueOfProperty<MapLocatableNameProperty>();
            if (nameProperty is not null)
            {
                // A name property with a null Name clears the label instead of keeping the old
                // text.
                nameLabel.text = nameProperty.Name ?? string.Empty;
            }
            var colorProperty = _ownerLocatable.LocatableProperties.GetValueOfProperty<MapLocatableColorProperty>();
            if (colorProperty is not null)
            {
                // A default (all-zero) color is skipped, so the background keeps its previous
                // color.
                if (colorProperty.Color != default)
                {
                    SetTooltipColor(colorProperty.Color);
                }
            }
            var unitCountProperty = _ownerLocatable.LocatableProperties.GetValueOfProperty<MapLocatableCountProperty>();
            // A missing count property counts as 0, which hides the plate.
            SetUnitNumberPlate(unitCountProperty?.Count ?? 0);
        }

        private void SetUnitNumberPlate(int units)
        {
            // Counts of 0 or 1 give empty text, which hides the plate, while 3 gives "3".
            var text = units <= 1 ? string.Empty : $"{units}";
            UnitNumberPlateText = text;
        }

        private void SetTooltipColor(Color color)
        {
            if (tooltipBackground == null)
            {
                return;
            }

            // Writing through material rather than sharedMaterial gives this renderer its own
            // material copy, so tooltips sharing the asset keep their color.
            tooltipBackground.material.color = color;
        }

        #region Implementation of IKillableComponent

        void IKillableComponent.KillableStart()
        {
            // Keeps an owner already given by SetOwner; otherwise searches parents, inactive ones
            // included.
            _owner ??= GetComponentInParent<IKillable>(true);
            if (_ownerLocatable == null)
            {
                _ownerLocatable = _owner as UniversalMapLocatable;
            }
            Transform anchorPoint;
            Transform chaserContainerRef;
            if (_ownerLocatable != null)
            {
                _ownerLocatable.LocatableProperties.OnPropertiesUpdated += OnPropertiesUpdated;
                OnPropertiesUpdated();
                
                // Follows the render model's top anchor when a model exists, otherwise the chaser
                // container.
                var matchTransform = _ownerLocatable.RenderModel != null
                    ? _ownerLocatable.RenderModel.TopAnchorPoint
                    : _ownerLocatable.ChaserContainer.transform;
                matchPosition.SetTarget(matchTransform, new Vector3(0f, scalingFactorY, 0f));
                anchorPoint = _ownerLocatable.RenderContainer.transform;
                chaserContainerRef = _ownerLocatable.ChaserContainer.transform;
                _ownerLocatable.RegisterMapLocatableComponent(this, true);
            } else
            {
                matchPosition.SetTarget(_owner.OwnerObject.transform, new Vector3(0f, scalingFactorY, 0f));
                anchorPoint = _owner.OwnerObject.transform;
                chaserContainerRef = _owner.OwnerObject.transform;
            }

            if (_modelScaleToZoom != null)
            {
                _modelScaleToZoom.enabled = true;
            }

            matchPosition.MatchType = MatchLogic.Position;
            matchPosition.enabled = true;


            if (boundsBox != null)
            {
                // Keeps boundsBox rotated to match the render container, with the Y axis zeroed.
                var matchElement = new _Absorber.Core.Jobs.Structs.MatchRotationJobElement
                {
                    child = boundsBox.transform,
                    parent = anchorPoint,
                    isLocal = false,
                    axis = _Absorber.Core.Jobs.Utility.ZeroedAxis.Y
                };
                // This instance is the registration key, which KillableDestroy passes to Withdraw.
                JobScheduler.UpdateJobScheduler.Register<MatchRotationJob,
                    _Absorber.Core.Jobs.Structs.MatchRotationJobElement>(this,
                    matchElement);
                _hasBoundingBox = true;
            }

            pointToPoint.Point1 = chaserContainerRef;
            if (loadingBarFill != null)
            {
                // The bar starts hidden until Report receives a nonzero value.
                loadingBarFill.gameObject.SetActive(false);
            }
        }

        void IKillableComponent.KillableDestroy()
        {
            matchPosition.enabled = false;
            if (_hasBoundingBox)
            {
                JobScheduler.UpdateJobScheduler.Withdraw<MatchRotationJob,
                    _Absorber.Core.Jobs.Structs.MatchRotationJobElement>(this);
            }

            if (_ownerLocatable != null)
            {
                // This must run before _ownerLocatable is nulled below, or the handler could no
                // longer be removed.
                _ownerLocatable.LocatableProperties.OnPropertiesUpdated -= OnPropertiesUpdated;
            }

            if (unitLabel != null)
            {
                unitLabel.enabled = false;
            }

            _owner = null;
            _ownerLocatable = null;

            if (_modelScaleToZoom != null)
            {
                _modelScaleToZoom.enabled = false;
            }

            // With a ModelScaleToZoom the scale is zeroed, and without one it is reset to one.
            transform.localScale = _modelScaleToZoom == null ? Vector3.one : Vector3.zero;
            SetTooltipColor(_defaultColor);
        }

        #endregion

        #region Logger

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Runs before the first scene loads; if a logger was already created, the Lazy is
            // replaced so the next Logger access builds a new one.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<NatoTooltip>());
            }
        }

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<NatoTooltip>());
        private static ILogger Logger => _loggerLazy.Value;

        #endregion
    }
}
