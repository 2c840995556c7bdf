namespace evdarex {

/// <summary>
/// Continuity that a model-check continuity problem found lacking, as the native enum numbers it.
/// </summary>
public enum ModelCheck_Continuity : int {
}

}
