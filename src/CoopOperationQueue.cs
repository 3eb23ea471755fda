/*
 * Makes the CoopOperationQueue component reachable through the static SharedQueue, which Awake
 * sets from its own component. It stays null until Awake runs.
 */
using UnityEngine;

/// <summary>
/// CoopOperationQueue.
/// シングルトンではないが、static経由で呼びたいという後発の制約。良くない設計。
/// </summary>
public class CoopOperationQueue : OperationQueue {

	private static CoopOperationQueue _sharedQueue;

	public CoopOperationQueue() {

	}

	public static CoopOperationQueue SharedQueue {
		get {
			return _sharedQueue;
		}
	}

	// Use this for initialization
	void Awake () {
		_sharedQueue = GetComponent<CoopOperationQueue>();
	}
}
