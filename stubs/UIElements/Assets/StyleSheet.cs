// Stand-in for Unity's UnityEngine.UIElements.StyleSheet (UI Toolkit): a USS asset; the stand-in does not parse or apply rules.
namespace UnityEngine.UIElements
{
    public class StyleSheet : ScriptableObject
    {
        public bool importedWithErrors { get; internal set; }
        public bool importedWithWarnings { get; internal set; }
        public int contentHash { get; set; }
    }
}
