// Stand-in for Unity's UnityEngine.UIElements.UIDocument (UI Toolkit): the component that shows a VisualTreeAsset in a panel; its root joins the panel while it is enabled, and it runs the panel each frame.
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public sealed class UIDocument : MonoBehaviour
    {
        [SerializeField] private PanelSettings m_PanelSettings;
        [SerializeField] private VisualTreeAsset sourceAsset;
        [SerializeField] private float m_SortingOrder;

        private TemplateContainer _root;

        public PanelSettings panelSettings
        {
            get => m_PanelSettings;
            set
            {
                if (m_PanelSettings == value)
                    return;
                Detach();
                m_PanelSettings = value;
                if (_root != null && isActiveAndEnabled)
                    Attach();
            }
        }

        public VisualTreeAsset visualTreeAsset
        {
            get => sourceAsset;
            set
            {
                sourceAsset = value;
                if (_root != null)
                    RecreateUI();
            }
        }

        public float sortingOrder
        {
            get => m_SortingOrder;
            // Only stored in this stub. Nothing orders document roots by it, while Unity's
            // UIDocument re-sorts the document in its panel when this changes.
            set => m_SortingOrder = value;
        }

        /// <summary>
        /// Never assigned here, so it is always null. Unity sets it to the UIDocument on a parent
        /// GameObject, so that the child's root joins the parent's tree.
        /// </summary>
        public UIDocument parentUI { get; private set; }

        public VisualElement rootVisualElement
        {
            get
            {
                if (_root == null)
                    RecreateUI();
                return _root;
            }
        }

        public IRuntimePanel runtimePanel => m_PanelSettings?.panel;

        private void RecreateUI()
        {
            bool attached = _root != null && _root.panel != null;
            Detach();
            _root = new TemplateContainer(sourceAsset != null ? sourceAsset.name : name)
            {
                pickingMode = PickingMode.Ignore
            };
            _root.AddToClassList("unity-ui-document__root");
            sourceAsset?.CloneTree(_root);
            if (attached || isActiveAndEnabled)
                Attach();
        }

        private void Attach()
        {
            if (_root == null || m_PanelSettings == null)
                return;
            RuntimePanel panel = m_PanelSettings.panel;
            if (_root.parent != panel.visualTree)
                panel.visualTree.Add(_root);
            m_PanelSettings.updatingDocument ??= this;
        }

        private void Detach()
        {
            _root?.RemoveFromHierarchy();
            if (m_PanelSettings != null && m_PanelSettings.updatingDocument == this)
                m_PanelSettings.updatingDocument = null;
        }

        private void OnEnable()
        {
            if (_root == null)
                RecreateUI();
            else
                Attach();
        }

        private void OnDisable()
        {
            Detach();
        }

        private void Update()
        {
            if (m_PanelSettings == null)
                return;
            m_PanelSettings.updatingDocument ??= this;
            if (m_PanelSettings.updatingDocument == this)
                m_PanelSettings.panel.Update();
        }
    }
}
