using UnityEngine;

	/** Value for number of threads to use.
	 * Negative values are interpreted relative to the number of cores on the CPU.
	 * A value of zero disables multithreading.
	 */

public enum ThreadCount {
    AutomaticLowLoad = -1,
    AutomaticHighLoad = -2,
    None = 0,
    /// <summary>
    /// From One upward, each value equals its thread count, up to Eight.
    /// </summary>
    One = 1,
    Two = 2,
    Three = 3,
    Four = 4,
    Five = 5,
    Six = 6,
    Seven = 7,
    Eight = 8
}
