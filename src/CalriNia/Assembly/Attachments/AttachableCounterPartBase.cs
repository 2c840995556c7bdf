/*
 * Stands in for the target place of an attachable part and tells whether that part is attached
 * there. It finds its part by scanning the scene for the Attachable whose OriginalInstance is this
 * counterpart's OriginalInstance, and derives the part type, occupancy and current counterpart
 * from that result. Highlighting recolors every material of the MeshRenderer and shows it, and
 * unhighlighting restores the colors captured in Awake.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.Utilities;
using CalriNia.VeldeLin.Utilities.ComponentUtils;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CalriNia.Assembly.Attachments
{
    public class AttachableCounterPartBase : IdentifiableBehaviour
    {

        /// <summary>
        /// Each read of OriginalClonedPart searches all Attachable objects, inactive ones included,
        /// so this property, IsOccupied and CurrentCounterpart each repeat that search.
        /// </summary>
        public AttachedPartType AttachableType => OriginalClonedPart != null ? OriginalClonedPart.AttachableType
            : AttachedPartType.Unspecified;

        /// <summary>
        /// The gameObject the this remaining Counterpart was initialized from.
        /// </summary>
        public virtual GameObject OriginalInstance => gameObject;

        /// <summary>
        /// The <see cref="Attachable"/> that was cloned from this Counterpart's OriginalInstance.
        /// </summary>
        public Attachable OriginalClonedPart => OriginalInstance != null ? Object.FindObjectsOfType<Attachable>(true)
            .ToList().Find(match => match.OriginalInstance == OriginalInstance) : null;

        /// <summary>
        /// True when this object was correctly initialized from a given <see cref="OriginalInstance"/>
        /// </summary>
        public bool HasOriginalClonedPart =>
            OriginalInstance != null && OriginalClonedPart != null && OriginalClonedPart.OriginalInstance == OriginalInstance;

        /// <summary>
        /// Returns the cloned part only while it reports IsAttached; an unattached or missing part
        /// gives null.
        /// </summary>
        public virtual Attachable CurrentCounterpart => IsOccupied ? OriginalClonedPart : null;

        public virtual bool IsOccupied => OriginalClonedPart != null && OriginalClonedPart.IsAttached;

        public bool IsPreAssembled { get; protected set; }

        public Attachable PreassembledRoot { get; protected set; }

        /// <summary>
        /// The index of this Counterpart along the correct order of assembly.
        /// </summary>
        internal int Index = -1;

        private List<Color> _originalColors = new List<Color>();

        [field: SerializeField]
        public bool IsHighlighted { get; private set; } = false;

        [field: SerializeField]
        public ProximityPoseData ProximityPoseData { get; private set; }

        private MeshRenderer _meshRenderer;

        private void Awake()
        {
            _meshRenderer = gameObject.GetComponent<MeshRenderer>();
            // Colors are stored per material slot, and UnHighlight restores them by the same
            // index.
            _originalColors = _meshRenderer.materials.Select(material => material.color).ToList();
        }

        internal void SetPreassembledState(Attachable preassembledRoot)
        {
            IsPreAssembled = true;
            PreassembledRoot = preassembledRoot;
            // Passing false keeps the local pose, so the counterpart moves to the same local
            // offset under the root.
            transform.SetParent(preassembledRoot.transform, false);
        }

        private void SetColor(Color color)
        {
            foreach (var material in _meshRenderer.materials)
            {
                material.color = color;
            }
        }

        internal void Highlight(Color? customHighlightColor = null)
        {
            // Repeat calls return here, so a second call with another color changes nothing until
            // UnHighlight runs.
            if (IsHighlighted) return;

            IsHighlighted = true;

            foreach (var material in _meshRenderer.materials)
            {
                material.color = customHighlightColor ?? ColorHelper.HighlightColor;
            }
            // Enabling the renderer makes a hidden counterpart visible while it is highlighted.
            _meshRenderer.enabled = true;
        }

        internal virtual void UnHighlight(bool hideObject = true)
        {
            if (IsHighlighted == false) return;

            // With hideObject false the renderer stays visible, showing the restored original
            // colors.
            if (hideObject)
                _meshRenderer.enabled = false;

            for (var i = 0; i < _meshRenderer.materials.Length; i++)
            {
                _meshRenderer.materials[i].color = _originalColors[i];
            }

            IsHighlighted = false;
        }
    }
}
