namespace CalriNia.ARES.GlobalGUI.HeaderTabs
{
    /// <summary>
    /// A header of tabs, built from the tab contents of its profile.
    /// </summary>
    public interface ICalriNiaGUIHeader
    {
        ARESHeaderProfile HeaderProfile { get; set; }

        void Initialize();

        void UpdateHeader();

        void SetTabSelected(int index, bool invokeTabAction = false);
    }
}
