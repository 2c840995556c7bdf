// Stand-in for Unity's Unity.Profiling.ProfilerCategory (profiler module): named categories.
namespace Unity.Profiling
{
    public readonly struct ProfilerCategory
    {
        readonly string m_Name;

        public ProfilerCategory(string categoryName) { m_Name = categoryName; }

        public string Name => m_Name;

        public static ProfilerCategory Render => new ProfilerCategory("Render");
        public static ProfilerCategory Scripts => new ProfilerCategory("Scripts");
        public static ProfilerCategory Gui => new ProfilerCategory("GUI");
        public static ProfilerCategory Physics => new ProfilerCategory("Physics");
        public static ProfilerCategory Animation => new ProfilerCategory("Animation");
        public static ProfilerCategory Ai => new ProfilerCategory("AI");
        public static ProfilerCategory Audio => new ProfilerCategory("Audio");
        public static ProfilerCategory Video => new ProfilerCategory("Video");
        public static ProfilerCategory Particles => new ProfilerCategory("Particles");
        public static ProfilerCategory Lighting => new ProfilerCategory("Lighting");
        public static ProfilerCategory Network => new ProfilerCategory("Network");
        public static ProfilerCategory Loading => new ProfilerCategory("Loading");
        public static ProfilerCategory Vr => new ProfilerCategory("VR");
        public static ProfilerCategory Input => new ProfilerCategory("Input");
        public static ProfilerCategory Memory => new ProfilerCategory("Memory");
        public static ProfilerCategory VirtualTexturing => new ProfilerCategory("Virtual Texturing");
        public static ProfilerCategory FileIO => new ProfilerCategory("File IO");
        public static ProfilerCategory Internal => new ProfilerCategory("Internal");

        public override string ToString() => m_Name;

        /// <summary>
        /// The value here is the name's string hash cut to 16 bits, so distinct names can share
        /// one; Unity returns the category's own registered id.
        /// </summary>
        public static implicit operator ushort(ProfilerCategory category) => (ushort)(category.m_Name?.GetHashCode() ?? 0);
    }
}
