namespace CalriNia.Assembly.Core.Definitions.Compatibility
{
    /// <summary>
    /// Returns the result of compatibility validation of assets or training files.
    /// </summary>
    public enum CompatibilityResult
    {
        /// <summary>No operation runned yet.</summary>
        Undetermined = 0,
        /// <summary>Found an exact version match.</summary>
        Compatible = 1,
        /// <summary>Found unexact version match in file or asset version.</summary>
        VersionMismatch = 2,
        /// <summary>Could not find other broken content dependencies in file or asset.</summary>
        BrokenReference = 3,
        /// <summary>Failed to locate verion information in file or asset, may be corrupted.</summary>
        UnknownVersion = 4,
        /// <summary>Incompatible IncompatibleContentVersionError occurred.</summary>
        Incompatible = 5
    }
}
