// Stand-in for Unity's UnityEngine.UIElements.IStyleValue (UI Toolkit): a style value or a keyword.
namespace UnityEngine.UIElements
{
    public interface IStyleValue<T>
    {
        T value { get; set; }
        StyleKeyword keyword { get; set; }
    }
}
