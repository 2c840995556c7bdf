// Stand-in for Unity's UnityEngine.UIElements.Label (UI Toolkit): a text element for labels.
namespace UnityEngine.UIElements
{
    public class Label : TextElement
    {
        public new static readonly string ussClassName = "unity-label";

        public Label() : this(string.Empty) { }

        public Label(string text)
        {
            AddToClassList(ussClassName);
            this.text = text;
        }

        [System.Serializable]
        public new class UxmlSerializedData : TextElement.UxmlSerializedData
        {
            public override object CreateInstance() => new Label();
        }
    }
}
