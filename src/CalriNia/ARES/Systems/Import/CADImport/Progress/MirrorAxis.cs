namespace CalriNia.ARES.Systems.Import.CADImport.Progress
{
    /// <summary>
    /// Mirror action chosen on the loading-cube toolbar for an imported model. Which local axis it
    /// flips depends on the model's up orientation (CADImportProgressHandler).
    /// </summary>
    public enum MirrorAxis
    {
        TopBottom,
        LeftRight,
        FrontBack
    }
}
