// Stand-in for Unity's UnityEngine.Localization.SmartFormat.Core.Extensions.ISelectorInfo (Unity Localization): the placeholder selector being evaluated.
namespace UnityEngine.Localization.SmartFormat.Core.Extensions
{
    public interface ISelectorInfo
    {
        string SelectorText { get; }
        object CurrentValue { get; }
    }
}
