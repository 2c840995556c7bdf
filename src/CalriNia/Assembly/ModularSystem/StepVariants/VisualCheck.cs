/*
 * Provides a step that shows a tooltip label with text and a message-type icon. Init applies the
 * default label text; the overload also applies custom text and an icon texture. Setting the text
 * auto-sizes the TextMeshPro between 18 and the requested size and writes the result back to the
 * tooltip. The icon is then hidden until the object is active for one more frame, and AlignIcon
 * moves it to the background's left edge. A token tied to the object's destruction stops the
 * waits.
 */
using System.Xml.Serialization;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using CalriNia.Assembly.ModularSystem.Core;
using CalriNia.Assembly.ModularSystem.Core.Definitions;
using CalriNia.Assembly.Utilities;
using JetBrains.Annotations;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using TMPro;
using UnityEngine;
using System.Threading;
using System.Threading.Tasks;


namespace CalriNia.Assembly.ModularSystem.StepVariants
{
    public class VisualCheck : Step
    {
        internal const string DEFAULT_LABEL_TEXT = "Visual Check";
        internal const MessageType DEFAULT_MESSAGE_TYPE = MessageType.Warning;

        [field: SerializeField]
        public ToolTip LabelToolTip { get; private set; }
        [field: SerializeField]
        public Transform TipBackgroundTransform { get; private set; }
        [field: SerializeField]
        public Transform IconTransform { get; private set; }
        [SerializeField]
        private Texture[] _messageTypeIcons;
        public GameObject ToolTipTarget;
        public VisualCheckData CustomData => (VisualCheckData)Data;
        /// <summary>
        /// Cancelled when this component is destroyed, which ends any pending label update.
        /// </summary>
        private CancellationToken _cancellationToken;

        public override void Init(StepData data, int correctIndex)
        {
            // Taken before base.Init so that the label update started below can already be
            // cancelled.
            _cancellationToken = this.GetCancellationTokenOnDestroy();
            
            base.Init(data, correctIndex);

            Data.GameObjectReference = ToolTipTarget;
            Data = new VisualCheckData(Data);

            ResetToolTipLabelText();

            IsInitialized = true;
        }
        
        /// <summary>
        /// Runs the normal Init, which starts the default label, and then applies the given text
        /// and icon.
        /// </summary>
        public void Init(VisualCheckData visualCheckData ,int correctIndex ,string textToShow, MessageType messageType)
        {
            Init(visualCheckData,correctIndex);
            UpdateVisuals(textToShow,messageType);
        }

        /// <summary>
        /// Text that fails IsValid leaves the label and data unchanged, but the icon is still
        /// adjusted.
        /// </summary>
        private void UpdateVisuals(string textToShow, MessageType messageType)
        {
            if (textToShow.IsValid())
            {
                CustomData.TextToBeShown = textToShow;
                SetToolTipLabelTextAsync(new TextLabelProperties { Text = textToShow });
                Data = CustomData;
            }

            AdjustIcon(messageType);
        }

        /// <summary>
        /// Auto-sizing can only shrink the text, to no less than 18. Its result is copied back as
        /// an int after one more yield, so 24.7 becomes 24.
        /// </summary>
        private async void SetToolTipLabelTextAsync(TextLabelProperties textLabelProperties)
        {
            LabelToolTip.ToolTipText = textLabelProperties.Text;
            LabelToolTip.FontSize = textLabelProperties.FontSize;
            
            await Task.Yield();
            
            var textMesh = LabelToolTip.GetComponentInChildren<TextMeshPro>();
            if (textMesh != null)
            {
                Debug.Log($"Applying Auto-sizing..", textMesh.gameObject);
                textMesh.enableAutoSizing = true;
                textMesh.fontSizeMin = 18;
                textMesh.fontSizeMax = textLabelProperties.FontSize;

                textMesh.ForceMeshUpdate();
                await Task.Yield();
                    
                Debug.Log($"Applying adjusted Font Size ({textMesh.fontSize}) to ToolTip..", textMesh.gameObject);
                LabelToolTip.FontSize = (int)textMesh.fontSize;
            }

            IconTransform.gameObject.SetActive(false);

            // Wait until Panel is fully expanded and then wait 1 more Frame to realign icon
            try
            {
                // Waits for the object to be active, then one LastPostLateUpdate frame, so the
                // background scale has settled before the icon is measured.
                await UniTask.WaitUntil(() => gameObject.activeInHierarchy, PlayerLoopTiming.Update, _cancellationToken);
                await UniTask.DelayFrame(1, PlayerLoopTiming.LastPostLateUpdate, _cancellationToken);
            }
            catch(System.OperationCanceledException)
            {
                Debug.LogWarning("Visual Check ToolTip Text update was cancelled by a Token..");
                return;
            }
            
            AlignIcon();
        }

        private void ResetToolTipLabelText()
        {
            SetToolTipLabelTextAsync(new TextLabelProperties { Text = DEFAULT_LABEL_TEXT });
        }

        /// <summary>
        /// Puts the icon at x = -(half the background's x scale - icon width × icon x scale × 1.5).
        /// For example, background scale 0.2 and mesh width 0.02 at scale 1 give -(0.1 - 0.03) =
        /// -0.07.
        /// </summary>
        private void AlignIcon()
        {
            var icon = IconTransform;
            var tipBackground = TipBackgroundTransform;

            var tipBaseScale = tipBackground.localScale.x * 0.5f;

            if (!icon.TryGetComponent<MeshFilter>(out var mesh) || mesh.sharedMesh == null || mesh.sharedMesh.vertexCount < 0)
            {
                Debug.LogError("Could not retrieve Icon size from the Mesh..", IconTransform);
                return;
            }
            MeshFilter iconMesh = mesh;
            var iconMeshSizeX = iconMesh.sharedMesh.bounds.size.x * icon.localScale.x * 1.5f;
            var newIconX = tipBaseScale - iconMeshSizeX;
            newIconX *= -1;

            icon.localPosition = icon.localPosition.SetX(newIconX);
            icon.gameObject.SetActive(true);
        }

        private void AdjustIcon(MessageType messageType)
        {
            // Expects one texture fewer than the enum has values.
            if(_messageTypeIcons == null || _messageTypeIcons.Length != System.Enum.GetValues(typeof(MessageType)).Length-1)
            {
                Debug.LogError("There are not all Textures for possible MessageTypes set in the Prefab - Skipping the Icon adjustments..", gameObject);
                return;
            }

            // Undefined uses the texture at index 1; any other value uses its integer value as the
            // index.
            var newMessageTypeIcon = messageType == MessageType.Undefined ? _messageTypeIcons[1] : _messageTypeIcons[(int)messageType];
            
            if(IconTransform.TryGetComponent<MeshRenderer>(out var meshRenderer))
                meshRenderer.material.mainTexture = newMessageTypeIcon;
        }
    }
    
    [System.Serializable, XmlRoot(Namespace = "VisualCheckData")]
    public class VisualCheckData : StepData
    {
        /// <summary>
        /// Defaults to the standard label text and is written as a nullable XML element.
        /// </summary>
        [field: SerializeField, XmlElement("TextToBeShown", IsNullable = true)]
        public string TextToBeShown { get; set; } = VisualCheck.DEFAULT_LABEL_TEXT;

        [field: SerializeField, XmlElement("MessageType", IsNullable = true)]
        public MessageType? MessageTypeToDisplay { get; set; } = VisualCheck.DEFAULT_MESSAGE_TYPE;

        public VisualCheckData() { }

        /// <summary>
        /// Copies text and message type only when the source is itself VisualCheckData; otherwise
        /// the defaults remain.
        /// </summary>
        public VisualCheckData(StepData data)
        {
            CorrectIndex = data.CorrectIndex;
            GameObjectReference = data.GameObjectReference;
            PoseData = data.PoseData;
            if (data is VisualCheckData visualCheckData)
            {
                TextToBeShown = visualCheckData.TextToBeShown;
                MessageTypeToDisplay = visualCheckData.MessageTypeToDisplay;
            }
        }
    }
}
