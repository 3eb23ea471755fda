/// <summary>
/// Outcome of a path calculation; NotCalculated is zero, so it is the default value.
/// </summary>
public enum PathCompleteState {
    NotCalculated = 0,
    Error,
    Complete,
    Partial
}
