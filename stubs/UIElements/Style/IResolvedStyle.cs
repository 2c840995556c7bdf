// Stand-in for Unity's UnityEngine.UIElements.IResolvedStyle (UI Toolkit): the computed style of an element.
namespace UnityEngine.UIElements
{
    public interface IResolvedStyle
    {
        Align alignContent { get; }
        Align alignItems { get; }
        Align alignSelf { get; }
        Color backgroundColor { get; }
        Background backgroundImage { get; }
        float borderBottomWidth { get; }
        float borderLeftWidth { get; }
        float borderRightWidth { get; }
        float borderTopWidth { get; }
        float bottom { get; }
        Color color { get; }
        DisplayStyle display { get; }
        float flexGrow { get; }
        float flexShrink { get; }
        FlexDirection flexDirection { get; }
        float fontSize { get; }
        float height { get; }
        Justify justifyContent { get; }
        float left { get; }
        float marginBottom { get; }
        float marginLeft { get; }
        float marginRight { get; }
        float marginTop { get; }
        float opacity { get; }
        float paddingBottom { get; }
        float paddingLeft { get; }
        float paddingRight { get; }
        float paddingTop { get; }
        Position position { get; }
        float right { get; }
        Rotate rotate { get; }
        Scale scale { get; }
        float top { get; }
        Translate translate { get; }
        Color unityBackgroundImageTintColor { get; }
        Visibility visibility { get; }
        float width { get; }
        StyleFloat maxHeight { get; }
        StyleFloat maxWidth { get; }
        StyleFloat minHeight { get; }
        StyleFloat minWidth { get; }
    }
}
