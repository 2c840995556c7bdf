// Stand-in for Unity's UnityEngine.UIElements.VisualElement (UI Toolkit): element tree, names, classes, inline style, enabled/visible state, events, scheduling; no layout or drawing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    public partial class VisualElement : Focusable, ITransform
    {
        public static readonly string disabledUssClassName = "unity-disabled";

        private static uint s_NextControlId;

        private string _name = string.Empty;
        private readonly List<string> _classList = new List<string>();
        private readonly List<VisualElement> _children = new List<VisualElement>();
        private InlineStyle _inlineStyle;
        private ResolvedStyle _resolvedStyle;
        private VisualElementScheduler _scheduler;
        private Rect _layout;
        private bool _enabledSelf = true;
        private IPanel _panel;
        private LanguageDirection _languageDirection = LanguageDirection.Inherit;
        private Dictionary<string, object> _properties;
        private Dictionary<BindingId, Binding> _bindings;
        private Vector3 _position;
        private Quaternion _rotation = Quaternion.identity;
        private Vector3 _scale = Vector3.one;

        internal readonly uint controlid = ++s_NextControlId;
        internal bool isDirtyRepaint = true;
        internal bool pendingFirstLayout;

        public VisualElement()
        {
            hierarchy = new Hierarchy(this);
            focusable = false;
            pickingMode = PickingMode.Position;
        }

        // ---------- identity ----------

        public string name
        {
            get => _name;
            set => _name = value ?? string.Empty;
        }

        public string viewDataKey { get; set; }

        public object userData { get; set; }

        public object dataSource { get; set; }

        public Type dataSourceType { get; set; }

        public string tooltip { get; set; }

        public PickingMode pickingMode { get; set; }

        public UsageHints usageHints { get; set; }

        // ---------- class list ----------

        public IEnumerable<string> GetClasses() => _classList;

        public void AddToClassList(string className)
        {
            if (string.IsNullOrEmpty(className) || _classList.Contains(className))
                return;
            _classList.Add(className);
            IncrementVersion();
        }

        public void RemoveFromClassList(string className)
        {
            if (_classList.Remove(className))
                IncrementVersion();
        }

        public void ToggleInClassList(string className)
        {
            if (ClassListContains(className))
                RemoveFromClassList(className);
            else
                AddToClassList(className);
        }

        public void EnableInClassList(string className, bool enable)
        {
            if (enable)
                AddToClassList(className);
            else
                RemoveFromClassList(className);
        }

        public bool ClassListContains(string cls) => _classList.Contains(cls);

        public void ClearClassList()
        {
            if (_classList.Count == 0)
                return;
            _classList.Clear();
            IncrementVersion();
        }

        /// <summary>
        /// Class changes here only flag a repaint, and nothing recomputes styles from USS
        /// selectors. In Unity, the version change makes the element's style be resolved again
        /// against its style sheets.
        /// </summary>
        private void IncrementVersion() => MarkDirtyRepaint();

        // ---------- hierarchy ----------

        public Hierarchy hierarchy { get; }

        public VisualElement parent { get; private set; }

        public virtual VisualElement contentContainer => this;

        public IPanel panel => _panel;

        public VisualElement visualTreeAssetSource { get; internal set; }

        public int childCount => contentContainer == this ? _children.Count : contentContainer.childCount;

        public VisualElement this[int key] => contentContainer == this ? _children[key] : contentContainer[key];

        public IEnumerable<VisualElement> Children() => contentContainer == this ? _children.ToArray() : contentContainer.Children();

        public void Add(VisualElement child)
        {
            if (child == null)
                return;
            if (contentContainer == this)
                hierarchy.Add(child);
            else
                contentContainer?.Add(child);
        }

        public void Insert(int index, VisualElement element)
        {
            if (element == null)
                return;
            if (contentContainer == this)
                hierarchy.Insert(index, element);
            else
                contentContainer?.Insert(index, element);
        }

        public void Remove(VisualElement element)
        {
            if (contentContainer == this)
                hierarchy.Remove(element);
            else
                contentContainer?.Remove(element);
        }

        public void RemoveAt(int index)
        {
            if (contentContainer == this)
                hierarchy.RemoveAt(index);
            else
                contentContainer?.RemoveAt(index);
        }

        public void Clear()
        {
            if (contentContainer == this)
                hierarchy.Clear();
            else
                contentContainer?.Clear();
        }

        public VisualElement ElementAt(int index) => this[index];

        public int IndexOf(VisualElement element) => contentContainer == this ? _children.IndexOf(element) : contentContainer.IndexOf(element);

        public void Sort(Comparison<VisualElement> comp)
        {
            if (contentContainer == this)
                hierarchy.Sort(comp);
            else
                contentContainer?.Sort(comp);
        }

        public void RemoveFromHierarchy()
        {
            parent?.hierarchy.Remove(this);
        }

        public T GetFirstOfType<T>() where T : class
        {
            if (this is T self)
                return self;
            return GetFirstAncestorOfType<T>();
        }

        public T GetFirstAncestorOfType<T>() where T : class
        {
            for (VisualElement p = parent; p != null; p = p.parent)
            {
                if (p is T t)
                    return t;
            }
            return null;
        }

        public bool Contains(VisualElement child)
        {
            // The walk starts at the child itself, so e.Contains(e) is true here. Unity's Contains
            // starts from the child's parent and returns false for the element itself.
            for (VisualElement e = child; e != null; e = e.parent)
            {
                if (e == this)
                    return true;
            }
            return false;
        }

        public VisualElement FindCommonAncestor(VisualElement other)
        {
            if (other == null)
                return null;
            var mine = new HashSet<VisualElement>();
            for (VisualElement e = this; e != null; e = e.parent)
                mine.Add(e);
            for (VisualElement e = other; e != null; e = e.parent)
            {
                if (mine.Contains(e))
                    return e;
            }
            return null;
        }

        public object FindAncestorUserData()
        {
            for (VisualElement p = parent; p != null; p = p.parent)
            {
                if (p.userData != null)
                    return p.userData;
            }
            return null;
        }

        public void BringToFront()
        {
            if (parent == null)
                return;
            List<VisualElement> siblings = parent._children;
            siblings.Remove(this);
            siblings.Add(this);
        }

        public void SendToBack()
        {
            if (parent == null)
                return;
            List<VisualElement> siblings = parent._children;
            siblings.Remove(this);
            siblings.Insert(0, this);
        }

        public void PlaceBehind(VisualElement sibling)
        {
            if (sibling == null || sibling.parent != parent || parent == null)
                throw new ArgumentException("Cannot place an element behind an element that is not a sibling.");
            List<VisualElement> siblings = parent._children;
            siblings.Remove(this);
            siblings.Insert(siblings.IndexOf(sibling), this);
        }

        public void PlaceInFront(VisualElement sibling)
        {
            if (sibling == null || sibling.parent != parent || parent == null)
                throw new ArgumentException("Cannot place an element in front of an element that is not a sibling.");
            List<VisualElement> siblings = parent._children;
            siblings.Remove(this);
            siblings.Insert(siblings.IndexOf(sibling) + 1, this);
        }

        internal override CallbackEventHandler EventParent => parent;

        public override FocusController focusController => _panel?.focusController;

        public override bool canGrabFocus => focusable && enabledInHierarchy && _panel != null && visible && resolvedStyle.display != DisplayStyle.None;

        internal void SetPanel(IPanel newPanel)
        {
            if (_panel == newPanel)
                return;
            IPanel old = _panel;
            if (old != null)
            {
                using (DetachFromPanelEvent e = DetachFromPanelEvent.GetPooled(old, newPanel))
                {
                    e.target = this;
                    SendEvent(e);
                }
                if (old.focusController?.focusedElement == this)
                    old.focusController.ClearFocus();
                if (newPanel == null)
                    PointerCaptureHelper.ReleaseAll(this);
            }
            _panel = newPanel;
            foreach (VisualElement child in _children.ToArray())
                child.SetPanel(newPanel);
            if (newPanel != null)
            {
                isDirtyRepaint = true;
                pendingFirstLayout = true;
                using (AttachToPanelEvent e = AttachToPanelEvent.GetPooled(old, newPanel))
                {
                    e.target = this;
                    SendEvent(e);
                }
            }
        }

        public class Hierarchy
        {
            private readonly VisualElement _owner;

            internal Hierarchy(VisualElement owner)
            {
                _owner = owner;
            }

            public VisualElement parent => _owner.parent;

            public int childCount => _owner._children.Count;

            public VisualElement this[int key] => _owner._children[key];

            public void Add(VisualElement child) => Insert(_owner._children.Count, child);

            public void Insert(int index, VisualElement child)
            {
                if (child == null)
                    throw new ArgumentNullException(nameof(child));
                if (child == _owner)
                    throw new ArgumentException("Cannot insert element as its own child");
                if (child.parent == _owner)
                {
                    int current = _owner._children.IndexOf(child);
                    _owner._children.RemoveAt(current);
                    if (current < index)
                        index--;
                    _owner._children.Insert(Math.Min(index, _owner._children.Count), child);
                    return;
                }
                child.RemoveFromHierarchy();
                // An out-of-range index is clamped here, so -1 inserts first and 99 appends. In
                // Unity, an index outside 0..childCount throws ArgumentOutOfRangeException.
                _owner._children.Insert(Math.Min(Math.Max(index, 0), _owner._children.Count), child);
                child.parent = _owner;
                child.SetPanel(_owner._panel);
                _owner.MarkDirtyRepaint();
            }

            public void Remove(VisualElement child)
            {
                if (child == null)
                    throw new ArgumentNullException(nameof(child));
                if (child.parent != _owner)
                    throw new ArgumentException("This VisualElement is not my child");
                RemoveAt(_owner._children.IndexOf(child));
            }

            public void RemoveAt(int index)
            {
                if (index < 0 || index >= _owner._children.Count)
                    throw new ArgumentOutOfRangeException(nameof(index));
                VisualElement child = _owner._children[index];
                _owner._children.RemoveAt(index);
                child.parent = null;
                child.SetPanel(null);
                _owner.MarkDirtyRepaint();
            }

            public void Clear()
            {
                while (_owner._children.Count > 0)
                    RemoveAt(_owner._children.Count - 1);
            }

            public int IndexOf(VisualElement element) => _owner._children.IndexOf(element);

            public VisualElement ElementAt(int index) => this[index];

            public IEnumerable<VisualElement> Children() => _owner._children.ToArray();

            public void Sort(Comparison<VisualElement> comp)
            {
                _owner._children.Sort(comp);
            }
        }

        // ---------- style ----------

        public IStyle style => _inlineStyle ??= new InlineStyle(this);

        public IResolvedStyle resolvedStyle => _resolvedStyle ??= new ResolvedStyle(this);

        public ICustomStyle customStyle { get; internal set; } = new CustomStyleStore();

        public VisualElementStyleSheetSet styleSheets => new VisualElementStyleSheetSet(this);

        public LanguageDirection languageDirection
        {
            get => _languageDirection;
            set
            {
                _languageDirection = value;
                MarkDirtyRepaint();
            }
        }

        internal LanguageDirection localLanguageDirection
        {
            get
            {
                for (VisualElement e = this; e != null; e = e.parent)
                {
                    if (e._languageDirection != LanguageDirection.Inherit)
                        return e._languageDirection;
                }
                return LanguageDirection.LTR;
            }
        }

        // ---------- pseudo states (checked) ----------

        internal bool isChecked { get; private set; }

        internal void pseudoCheckedAdd()
        {
            isChecked = true;
        }

        internal void pseudoCheckedRemove()
        {
            isChecked = false;
        }

        // ---------- enabled / visible ----------

        public bool enabledSelf => _enabledSelf;

        public bool enabledInHierarchy => _enabledSelf && (parent == null || parent.enabledInHierarchy);

        public void SetEnabled(bool value)
        {
            if (_enabledSelf == value)
                return;
            _enabledSelf = value;
            // Only this element's class list changes; descendants get neither the disabled class
            // nor a state change, and enabledInHierarchy walks the ancestors on each read instead.
            // Unity pushes the disabled state down to the children.
            EnableInClassList(disabledUssClassName, !value);
        }

        public bool visible
        {
            get => resolvedStyle.visibility == Visibility.Visible;
            set => style.visibility = value ? Visibility.Visible : Visibility.Hidden;
        }

        // ---------- geometry (no layout engine: taken from the inline style, or set by the host) ----------

        public Rect layout
        {
            get => _layout;
            internal set => SetLayout(value);
        }

        /// <summary>Lets the host or tests give the element a rect, as a layout pass would; sends GeometryChangedEvent.</summary>
        internal void SetLayout(Rect value)
        {
            if (_layout == value)
                return;
            Rect old = _layout;
            _layout = value;
            if (_panel != null)
            {
                pendingFirstLayout = false;
                // GeometryChangedEvent goes out at once, inside the setter, whenever the element
                // is on a panel. Unity sends it after the panel's layout pass.
                using (GeometryChangedEvent e = GeometryChangedEvent.GetPooled(old, value))
                {
                    e.target = this;
                    SendEvent(e);
                }
            }
        }

        internal void OnInlineGeometryStyleChanged()
        {
            IStyle s = style;
            float x = Pixels(s.left, _layout.x);
            float y = Pixels(s.top, _layout.y);
            float w = Pixels(s.width, _layout.width);
            float h = Pixels(s.height, _layout.height);
            if (s.display.keyword == StyleKeyword.Undefined && s.display.value == DisplayStyle.None)
            {
                w = 0f;
                h = 0f;
            }
            SetLayout(new Rect(x, y, w, h));
            MarkDirtyRepaint();
        }

        private float Pixels(StyleLength v, float current)
        {
            if (v.keyword != StyleKeyword.Undefined || v.value.IsAuto() || v.value.IsNone())
                return current;
            if (v.value.unit == LengthUnit.Percent)
                return parent != null ? parent._layout.width * v.value.value / 100f : current;
            return v.value.value;
        }

        /// <summary>
        /// Padding and border are not subtracted, so contentRect is the whole layout size at the
        /// origin. In Unity, it is the rect inside padding and border.
        /// </summary>
        public Rect contentRect => new Rect(0f, 0f, _layout.width, _layout.height);

        public Rect localBound => new Rect(_layout.x + _position.x, _layout.y + _position.y, _layout.width * _scale.x, _layout.height * _scale.y);

        public Rect worldBound
        {
            get
            {
                Vector2 origin = LocalToWorld(Vector2.zero);
                return new Rect(origin.x, origin.y, _layout.width * _scale.x, _layout.height * _scale.y);
            }
        }

        public Matrix4x4 worldTransform => Matrix4x4.TRS((Vector3)LocalToWorld(Vector2.zero), _rotation, _scale);

        public Vector2 LocalToWorld(Vector2 p)
        {
            for (VisualElement e = this; e != null; e = e.parent)
            {
                // Each level scales from its own top-left corner, then adds its layout position
                // and translate, and rotation is ignored. Unity uses the full transform around its
                // transform-origin, which is the centre by default. Example: scale 2, layout x 10,
                // point x 5 gives 20 here.
                p = new Vector2(p.x * e._scale.x + e._layout.x + e._position.x, p.y * e._scale.y + e._layout.y + e._position.y);
            }
            return p;
        }

        public Rect LocalToWorld(Rect r)
        {
            Vector2 min = LocalToWorld(r.min);
            Vector2 max = LocalToWorld(r.max);
            return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
        }

        public Vector2 WorldToLocal(Vector2 p)
        {
            var chain = new List<VisualElement>();
            for (VisualElement e = this; e != null; e = e.parent)
                chain.Add(e);
            for (int i = chain.Count - 1; i >= 0; i--)
            {
                VisualElement e = chain[i];
                p = new Vector2((p.x - e._layout.x - e._position.x) / (e._scale.x == 0f ? 1f : e._scale.x),
                    (p.y - e._layout.y - e._position.y) / (e._scale.y == 0f ? 1f : e._scale.y));
            }
            return p;
        }

        public Rect WorldToLocal(Rect r)
        {
            Vector2 min = WorldToLocal(r.min);
            Vector2 max = WorldToLocal(r.max);
            return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
        }

        public virtual bool ContainsPoint(Vector2 localPoint) => contentRect.Contains(localPoint);

        public virtual bool Overlaps(Rect rectangle) => contentRect.Overlaps(rectangle, true);

        // ---------- ITransform ----------

        public ITransform transform => this;

        Vector3 ITransform.position
        {
            get => _position;
            set => _position = value;
        }

        Quaternion ITransform.rotation
        {
            get => _rotation;
            set => _rotation = value;
        }

        Vector3 ITransform.scale
        {
            get => _scale;
            set => _scale = value;
        }

        Matrix4x4 ITransform.matrix => Matrix4x4.TRS(_position, _rotation, _scale);

        // ---------- drawing hooks (no drawing: generateVisualContent runs on the panel's repaint pass) ----------

        public Action<MeshGenerationContext> generateVisualContent { get; set; }

        public void MarkDirtyRepaint()
        {
            isDirtyRepaint = true;
        }

        /// <summary>
        /// The panel's layout pass for an element that joined the panel: its custom styles are resolved
        /// and its first geometry is reported (the stand-in has no layout engine, so the rect is the one
        /// the inline style or host gave it).
        /// </summary>
        internal void ResolveAfterAttach()
        {
            if (!pendingFirstLayout)
                return;
            pendingFirstLayout = false;
            using (CustomStyleResolvedEvent e = CustomStyleResolvedEvent.GetPooled())
            {
                e.target = this;
                SendEvent(e);
            }
            using (GeometryChangedEvent e = GeometryChangedEvent.GetPooled(Rect.zero, _layout))
            {
                e.target = this;
                SendEvent(e);
            }
        }

        internal void Repaint()
        {
            if (!isDirtyRepaint)
                return;
            isDirtyRepaint = false;
            generateVisualContent?.Invoke(new MeshGenerationContext(this));
        }

        // ---------- schedule ----------

        public IVisualElementScheduler schedule => _scheduler ??= new VisualElementScheduler(this);

        // ---------- properties ----------

        internal object GetProperty(string key) => _properties != null && _properties.TryGetValue(key, out object v) ? v : null;

        internal void SetProperty(string key, object value) => (_properties ??= new Dictionary<string, object>())[key] = value;

        // ---------- data binding ----------

        public void SetBinding(BindingId bindingId, Binding binding)
        {
            if (binding == null)
            {
                ClearBinding(bindingId);
                return;
            }
            _bindings ??= new Dictionary<BindingId, Binding>();
            if (_bindings.TryGetValue(bindingId, out Binding old) && old != binding)
                old.OnDeactivated(this, bindingId);
            _bindings[bindingId] = binding;
            binding.OnActivated(this, bindingId);
        }

        public Binding GetBinding(BindingId bindingId) => _bindings != null && _bindings.TryGetValue(bindingId, out Binding b) ? b : null;

        public bool TryGetBinding(BindingId bindingId, out Binding binding)
        {
            binding = GetBinding(bindingId);
            return binding != null;
        }

        public void ClearBinding(BindingId bindingId)
        {
            if (_bindings != null && _bindings.TryGetValue(bindingId, out Binding b))
            {
                _bindings.Remove(bindingId);
                b.OnDeactivated(this, bindingId);
            }
        }

        public void ClearBindings()
        {
            if (_bindings == null)
                return;
            foreach (BindingId id in _bindings.Keys.ToArray())
                ClearBinding(id);
        }

        public event EventHandler<BindablePropertyChangedEventArgs> propertyChanged;

        protected void NotifyPropertyChanged(in BindingId property)
        {
            propertyChanged?.Invoke(this, new BindablePropertyChangedEventArgs(property));
        }

        // ---------- events ----------

        public override void HandleEvent(EventBase evt)
        {
            if (evt == null)
                return;
            // Disabled elements get no callbacks at target or while bubbling/trickling,
            // but still get attach/detach and geometry events.
            if (!enabledInHierarchy && !(evt is IPanelChangedEvent) && !(evt is GeometryChangedEvent)
                && (evt.propagationPhase == PropagationPhase.AtTarget || evt.propagationPhase == PropagationPhase.BubbleUp || evt.propagationPhase == PropagationPhase.TrickleDown))
                return;
            base.HandleEvent(evt);
        }

        public override string ToString() => GetType().Name + " " + name;

        [Serializable]
        public class UxmlSerializedData : UnityEngine.UIElements.UxmlSerializedData
        {
            [SerializeField] private string name;
            [SerializeField, UxmlIgnore, HideInInspector] private UxmlAttributeFlags name_UxmlAttributeFlags;
            [SerializeField] private bool enabled = true;
            [SerializeField, UxmlIgnore, HideInInspector] private UxmlAttributeFlags enabled_UxmlAttributeFlags;
            [SerializeField] private PickingMode pickingMode;
            [SerializeField, UxmlIgnore, HideInInspector] private UxmlAttributeFlags pickingMode_UxmlAttributeFlags;
            [SerializeField] private string tooltip;
            [SerializeField, UxmlIgnore, HideInInspector] private UxmlAttributeFlags tooltip_UxmlAttributeFlags;
            [SerializeField] private bool focusable;
            [SerializeField, UxmlIgnore, HideInInspector] private UxmlAttributeFlags focusable_UxmlAttributeFlags;
            [SerializeField] private string[] classList;

            public override object CreateInstance() => new VisualElement();

            /// <summary>
            /// Only name, enabled state, picking mode, tooltip, focusable and classes are read
            /// here. Unity's serialized data also carries attributes such as view-data-key,
            /// tabindex and inline style.
            /// </summary>
            public override void Deserialize(object obj)
            {
                var e = (VisualElement)obj;
                if (ShouldWriteAttributeValue(name_UxmlAttributeFlags))
                    e.name = name;
                if (ShouldWriteAttributeValue(enabled_UxmlAttributeFlags))
                    e.SetEnabled(enabled);
                if (ShouldWriteAttributeValue(pickingMode_UxmlAttributeFlags))
                    e.pickingMode = pickingMode;
                if (ShouldWriteAttributeValue(tooltip_UxmlAttributeFlags))
                    e.tooltip = tooltip;
                if (ShouldWriteAttributeValue(focusable_UxmlAttributeFlags))
                    e.focusable = focusable;
                if (classList != null)
                {
                    foreach (string c in classList)
                        e.AddToClassList(c);
                }
            }
        }
    }
}
