namespace evdarex {

/// <summary>
/// Severity of a model-check problem, as the native enum numbers it.
/// </summary>
public enum ModelCheck_ErrorLevel : int {
}

}
