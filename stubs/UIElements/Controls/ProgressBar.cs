// Stand-in for Unity's UnityEngine.UIElements.ProgressBar (UI Toolkit): a progress bar.
namespace UnityEngine.UIElements
{
    public class ProgressBar : AbstractProgressBar
    {
    }
}
