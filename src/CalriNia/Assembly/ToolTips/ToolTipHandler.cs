/*
 * Drives one tool tip label that shows a step number next to its target and colours it by
 * assembled state. Awake caches the components, the background renderer and the default
 * iridescence, then sets the initialized flag, which the async setters wait for. Binding an
 * Attachable places the label at the part's centre point and subscribes to its index, attach and
 * detach events. Those events feed SetToolTip, MarkAsAttached and MarkAsDetached.
 * HandleOrderVisibility decides whether the label is active, and Destroy unbinds the part and asks
 * for removal.
 */
using System;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Attachments.Screws;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.Assembly.ToolTips
{
    public class ToolTipHandler : MonoBehaviour
    {
        [field: SerializeField] internal ToolTip ToolTip { get; private set; }
        [field: SerializeField] internal ToolTipConnector ToolTipConnector { get; private set; }
        [field: SerializeField] internal MeshRenderer MeshRenderer { get; private set; }

        private bool _showOrder = true;
        internal int? Index;

        private const string IRIDESCENCE_INTENSITY = "_IridescenceIntensity";
        private const float Y_OFFSET = -0.03f;
        private const float X_OFFSET = 0.05f;
        private const float Z_OFFSET = 0.02f;
        private int _iridescenceIntensityProperty;
        private float _iridescenceDefaultIntensity;

        /// <summary>
        /// True when the part reports itself attached, or when it is a Screw whose
        /// CurrentCounterPart is set. A null Attachable gives false.
        /// </summary>
        internal bool IsAttached => (Attachable != null && Attachable.IsAttached) ||
                                    (Attachable != null
                                     && typeof(Screw).IsAssignableFrom(Attachable.GetType())
                                     && ((Screw)Attachable).CurrentCounterPart != null);

        [field: SerializeField] public Attachable Attachable { get; internal set; }
        [SerializeField] internal ToolTipDisplaySetting DisplaySetting = ToolTipDisplaySetting.Undefined;
        public bool IsManaged { get; internal set; }

        [SerializeField] private bool _isInitialized;
        /// <summary>
        /// Awake sets _isInitialized, but this stays false until DisplaySetting holds something
        /// other than Undefined.
        /// </summary>
        public bool IsInitialized => _isInitialized && !(DisplaySetting == ToolTipDisplaySetting.Undefined);

        public event Action<ToolTipHandler> OnDisplaySettingChanged;
        internal event Action<ToolTipHandler> OnDestructionRequested;

        private void Awake()
        {
            ToolTip = GetComponent<ToolTip>();
            ToolTipConnector = GetComponent<ToolTipConnector>();
            MeshRenderer = GetComponent<ToolTipBackgroundMesh>().BackgroundRenderer;

            _iridescenceIntensityProperty = Shader.PropertyToID(IRIDESCENCE_INTENSITY);
            // Reading .material gives this renderer its own material instance, so later colour and
            // intensity changes affect only this label. The value read here is what MarkAsDetached
            // restores.
            _iridescenceDefaultIntensity = MeshRenderer.material.GetFloat(_iridescenceIntensityProperty);

            _isInitialized = true;
        }

        private void UpdateOrderVisibilityState(object sender, bool e)
        {
            _showOrder = e;
        }

        internal async Task SetTargetAttachableAsync(Attachable attachable, bool fullSetup = true)
        {
            if (!_isInitialized)
            {
                await UniTask.WaitUntil(() => _isInitialized);
            }

            // Releases the previous part first, so that its events no longer update this label.
            if (Attachable != null)
            {
                Attachable.ToolTipHandler = null;
                UnsubscribeEvents();
            }

            if (attachable != null)
            {
                Attachable = attachable;

                // With fullSetup false, the label keeps its parent and position and the part's
                // ToolTipHandler is not set. Only events, colour and text are bound.
                if (fullSetup)
                {
                    attachable.ToolTipHandler = this;
                    ToolTip.transform.parent = attachable.transform;
                    ToolTipConnector.Target = attachable.CenterPoint;
                    // The label goes 0.03 below the target and is shifted sideways by a random
                    // amount in [-0.05, 0.05]. For example, a target at (1, 2, 0) may give (1.04,
                    // 1.97, 0).
                    ToolTip.transform.position = ToolTipConnector.Target.transform.position + Vector3.up * Y_OFFSET +
                                                 Vector3.right * UnityEngine.Random.Range(-X_OFFSET, X_OFFSET);
                }

                SubscribeEvents();

                if (attachable.IsAttached)
                {
                    MarkAsAttached();
                }
                else
                {
                    MarkAsDetached();
                }

                SetToolTip(attachable.CorrectIndex);
            }
            else
            {
                SetToolTip(null);
            }
        }

        /// <summary>
        /// Binds the label to any GameObject without subscribing to events. It parents the label to
        /// the target's parent and pushes it 0.02 along the label's forward axis. Being async void,
        /// it cannot be awaited by callers.
        /// </summary>
        internal async void SetTargetGameObjectAsync(GameObject targetGo, int index)
        {
            if (!_isInitialized)
            {
                await UniTask.WaitUntil(() => _isInitialized);
            }

            ToolTip.transform.parent = targetGo.transform.parent;
            ToolTipConnector.Target = targetGo;
            ToolTip.transform.position = ToolTipConnector.Target.transform.position +
                                         Vector3.up * Y_OFFSET +
                                         Vector3.right * UnityEngine.Random.Range(-X_OFFSET, X_OFFSET) +
                                         ToolTip.transform.forward * Z_OFFSET;
            SetToolTip(index);
        }

        private void SubscribeEvents()
        {
            Attachable.IndexChanged += UpdateToolTip;
            Attachable.Attached += MarkAsAttached;
            Attachable.Detached += MarkAsDetached;
        }

        private void UnsubscribeEvents()
        {
            Attachable.IndexChanged -= UpdateToolTip;
            Attachable.Attached -= MarkAsAttached;
            Attachable.Detached -= MarkAsDetached;
        }

        /// <summary>
        /// Outside training mode the styling is left unchanged. The optional parameters let this
        /// serve both as an event handler and as a direct call.
        /// </summary>
        private void MarkAsAttached(object sender = null, Attachable e = null)
        {
            if (Attachable != null && !Attachable.IsTrainingMode)
            {
                return;
            }

            var material = MeshRenderer.material;
            material.SetFloat(_iridescenceIntensityProperty, 0);
            material.color = ColorHelper.ToolTipAssembled;

            HandleOrderVisibility(_showOrder, true);
        }

        internal void MarkAsDetached(object sender = null, Attachable e = null)
        {
            if (Attachable != null && !Attachable.IsTrainingMode)
            {
                return;
            }

            var material = MeshRenderer.material;
            material.SetFloat(_iridescenceIntensityProperty, _iridescenceDefaultIntensity);
            material.color = ColorHelper.ToolTipUnassembled;

            HandleOrderVisibility(_showOrder, false);
        }

        internal void HandleOrderVisibility(bool showOrder, bool isAttached, ToolTipDisplaySetting? displaySetting = null)
        {
            if (!_isInitialized || this == null || gameObject == null)
            {
                return;
            }

            // The change event fires when a setting is passed or when the order flag differs.
            // SetToolTip always passes DisplaySetting, so it always fires the event.
            if (displaySetting.HasValue || _showOrder != showOrder)
            {
                _showOrder = showOrder;
                DisplaySetting = displaySetting ?? DisplaySetting;
                OnDisplaySettingChanged?.Invoke(this);
            }

            var isActive = ToolTipManager.GetDisplayStatus(isAttached, DisplaySetting);
            gameObject.SetActive(isActive);

            // Screws are always assembled after Attachables, require Index-change event call upon Screw index change
            if (_showOrder
                && Attachable != null
                && Attachable.Difficulty == TrainingDifficulty.Easy
                && Attachable.IsNextInOrder
                && Attachable.AttachableType != AttachedPartType.Screw)
            {
                // In Easy difficulty with order shown, the part next in order keeps its label
                // visible whatever the display setting says, unless it is a screw.
                gameObject.SetActive(true);
            }
        }
        
        private void UpdateToolTip(object sender, int newIndex)
        {
            SetToolTip(newIndex);
        }

        internal void SetToolTip(int? newIndex, int? subIndex = null)
        {
            if (!_isInitialized || this == null || gameObject == null)
            {
                return;
            }

            // Null, zero and negative indexes hide the label and set its text to "N.A.".
            if (newIndex == null || newIndex <= 0)
            {
                gameObject.SetActive(false);
                ToolTip.ToolTipText = "N.A.";
                return;
            }

            HandleOrderVisibility(_showOrder, IsAttached, DisplaySetting);
            // Index 3 with sub-index 2 gives "3.2". Without a sub-index the text is "3.", with a
            // trailing dot.
            ToolTip.ToolTipText = $"{newIndex}.{(subIndex.HasValue ? subIndex.ToString() : string.Empty)}";
        }

        /// <summary>
        /// The active state comes from the caller instead of from HandleOrderVisibility, and no
        /// display-setting event is raised. The label shows only if enabledState is true and the
        /// index is positive.
        /// </summary>
        internal void SetToolTip(bool enabledState, int? newIndex, int? subIndex = null)
        {
            if (this == null || !_isInitialized)
            {
                return;
            }

            var emptyToolTip = newIndex == null || newIndex <= 0;
            ToolTip.ToolTipText = emptyToolTip ? "N.A." : $"{newIndex}.{(subIndex.HasValue ? subIndex.ToString() : string.Empty)}";

            // Warns only for an explicit zero or negative index; null hides the label silently.
            if (emptyToolTip && newIndex.HasValue)
            {
                Debug.LogWarning($"Trying to set an invalid Index (<i>'{(newIndex.HasValue ? newIndex.Value.ToString() : "null")}'</i>) to this ToolTip, disabling it instead..",
                    gameObject);
            }

            gameObject.SetActive(enabledState && !emptyToolTip);
        }

        internal void Destroy()
        {
            // Clearing the flag first makes later SetToolTip and HandleOrderVisibility calls
            // return early. This method does not destroy the GameObject; removal is left to
            // OnDestructionRequested subscribers.
            _isInitialized = false;
            if (Attachable != null)
            {
                UnsubscribeEvents();
            }
            OnDestructionRequested?.Invoke(this);
        }
    }
}
