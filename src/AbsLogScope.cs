/// <summary>
/// What the [AbsLog] logger generator writes around a class's methods; None writes nothing.
/// </summary>
public enum AbsLogScope
{
    None
}
