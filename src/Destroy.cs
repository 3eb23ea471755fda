/*
 * Destroys its own GameObject time seconds after Start runs.
 */
using UnityEngine;

public class DestroyTimer : MonoBehaviour
{
	public float time;
	
	void Start() {
		Destroy(gameObject, time);
	}
}
