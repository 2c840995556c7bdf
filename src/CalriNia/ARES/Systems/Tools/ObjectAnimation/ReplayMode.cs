namespace CalriNia.ARES.Systems.Tools.ObjectAnimation
{
    /// <summary>
    /// How animation clips are replayed: one clip once, one clip in a loop, or all clips in a loop.
    /// </summary>
    public enum ReplayMode
    {
        PlayClip,
        LoopClip,
        LoopAll
    }
}
