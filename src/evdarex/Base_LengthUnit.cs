namespace evdarex {

/// <summary>
/// Length unit of a reader or writer, as the native enum numbers it.
/// </summary>
public enum Base_LengthUnit : int {
}

}
