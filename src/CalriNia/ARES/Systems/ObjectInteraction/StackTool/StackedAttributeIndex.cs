namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    /// <summary>
    /// Which element of the stack tool a synchronized selection index stands for: 1 is the base
    /// element, 2 the element stacked onto it (as StackingSelectionViewModel reads them).
    /// </summary>
    public enum StackedAttributeIndex
    {
        None = 0,
        Base = 1,
        Stacked = 2,
    }
}
