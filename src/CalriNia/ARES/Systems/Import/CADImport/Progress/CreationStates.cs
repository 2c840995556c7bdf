namespace CalriNia.ARES.Systems.Import.CADImport.Progress
{
    /// <summary>
    /// Steps of a model import, in the order they run; each has a standard text in the progress profile.
    /// </summary>
    public enum CreationStates
    {
        Import,
        TreeCreation,
        TreeInitialization,
        TreeReady,
        VisualizerReady,
        SelectionInitialization,
        ReadyToApply
    }
}
