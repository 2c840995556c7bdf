namespace CalriNia.Assembly.Core
{   
    // ReSharper disable once InconsistentNaming
    // ReSharper disable once UnusedMember.Global
    internal enum ToolTipDisplaySetting
    {
        /// <summary>
        /// No member has value 0, so a default-initialized field matches none of them.
        /// </summary>
        Undefined = -1,
        ShowAttached = 1,
        HideAll = 3,
    }
}
