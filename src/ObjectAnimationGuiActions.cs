using CalriNia.VeldeLin.Core.GUI;

/// <summary>
/// Adds nothing to CalriNiaGUIActions and serves as a separate type for the animation panel.
/// </summary>
public class ObjectAnimationGuiActions:CalriNiaGUIActions
{
}
