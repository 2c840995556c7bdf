// Stand-in for Unity's UnityEngine.UIElements.VisualTreeAsset (UI Toolkit): a UXML asset; built in code as a tree of nodes, each made from UXML serialized data or an element type with attribute values.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.UIElements
{
    public class VisualTreeAsset : ScriptableObject
    {
        /// <summary>One element of the asset.</summary>
        public sealed class Node
        {
            public UxmlSerializedData data;
            public Type elementType;
            public string elementName;
            public List<string> classes = new List<string>();
            public Dictionary<string, object> attributes = new Dictionary<string, object>();
            public List<Node> children = new List<Node>();
            public VisualTreeAsset template;
        }

        public List<Node> roots { get; } = new List<Node>();

        public List<StyleSheet> stylesheets { get; } = new List<StyleSheet>();

        public int contentHash { get; set; }

        public TemplateContainer Instantiate()
        {
            var container = new TemplateContainer(name) { templateSource = this };
            CloneTree(container);
            return container;
        }

        public TemplateContainer Instantiate(string bindingPath)
        {
            // The binding path is ignored in this stub. Unity's VisualTreeAsset gives it to the
            // returned container as its bindingPath.
            return Instantiate();
        }

        public TemplateContainer CloneTree() => Instantiate();

        public void CloneTree(VisualElement target)
        {
            CloneTree(target, out _, out _);
        }

        public void CloneTree(VisualElement target, out int firstElementIndex, out int elementAddedCount)
        {
            firstElementIndex = target?.childCount ?? 0;
            elementAddedCount = 0;
            if (target == null)
                return;
            foreach (StyleSheet sheet in stylesheets)
                target.styleSheets.Add(sheet);
            foreach (Node node in roots)
            {
                target.Add(Create(node));
                elementAddedCount++;
            }
        }

        private static VisualElement Create(Node node)
        {
            VisualElement e;
            if (node.template != null)
                e = node.template.Instantiate();
            else if (node.data != null)
                e = (VisualElement)node.data.CreateInstance();
            else
                e = (VisualElement)Activator.CreateInstance(node.elementType ?? typeof(VisualElement));
            node.data?.Deserialize(e);
            if (!string.IsNullOrEmpty(node.elementName))
                e.name = node.elementName;
            foreach (string c in node.classes)
                e.AddToClassList(c);
            foreach (KeyValuePair<string, object> kv in node.attributes)
                SetAttribute(e, kv.Key, kv.Value);
            foreach (Node child in node.children)
                e.Add(Create(child));
            return e;
        }

        private static void SetAttribute(VisualElement e, string attribute, object value)
        {
            string plain = attribute.Replace("-", string.Empty);
            foreach (PropertyInfo p in e.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanWrite)
                    continue;
                var attr = p.GetCustomAttribute<UxmlAttributeAttribute>();
                bool match = attr?.name == attribute || string.Equals(p.Name, plain, StringComparison.OrdinalIgnoreCase);
                if (!match)
                    continue;
                object v = value;
                if (v is string s && p.PropertyType != typeof(string))
                    v = p.PropertyType.IsEnum ? Enum.Parse(p.PropertyType, s, true) : Convert.ChangeType(s, p.PropertyType, System.Globalization.CultureInfo.InvariantCulture);
                p.SetValue(e, UxmlSerializedDataUtility.CopySerialized(v));
                return;
            }
        }
    }
}
