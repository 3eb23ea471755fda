/// <summary>
/// Stages of a path request in declared order; Created, being zero, is the default.
/// </summary>
public enum PathState {
    Created,
    PathQueue,
    Processing,
    ReturnQueue,
    Returned
}
