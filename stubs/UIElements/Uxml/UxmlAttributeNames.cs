// Stand-in for Unity's UnityEngine.UIElements.UxmlAttributeNames (UI Toolkit): a property name and its UXML attribute name.
namespace UnityEngine.UIElements
{
    public struct UxmlAttributeNames
    {
        public string fieldName;
        public string uxmlName;
        public System.Type typeReference;
        public string[] obsoleteNames;

        public UxmlAttributeNames(string fieldName, string uxmlName, System.Type typeReference = null, params string[] obsoleteNames)
        {
            this.fieldName = fieldName;
            this.uxmlName = uxmlName;
            this.typeReference = typeReference;
            this.obsoleteNames = obsoleteNames;
        }
    }
}
