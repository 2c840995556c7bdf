namespace _Absorber.App.MenuPriority.Abstract
{
    /// <summary>
    /// A menu stacked by the priority menu manager: placed at its stacking slot (0 is the front)
    /// and released from its placement when it leaves the stack.
    /// </summary>
    public interface IPriorityMenu
    {
        void UpdatePosition(int index);
        void ResetSolver();
    }
}
