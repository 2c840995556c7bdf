namespace evdarex {

/// <summary>
/// Sub-type of a model-check problem, as the native enum numbers it.
/// </summary>
public enum ModelCheck_ProblemType : int {
}

}
