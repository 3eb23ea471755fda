/** How much path logging to do */
public enum PathLog {
    /** No logging, but graph will still be scanned */
    None,
    /** Logs basic info, fast */
    Normal,
    /** Log everything, very slow (+100% time slower than Normal for larger graphs) */
    Heavy,
    /** Log some info in game. Only the last path request will be logged (for performance reasons).
        \since 3.8.4 */
    InGame,
    /** Log only errors */
    OnlyErrors
}
