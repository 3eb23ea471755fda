using UnityEngine;

/// <summary>
/// Both Unity callbacks are empty, so this component does nothing at runtime.
/// </summary>
public class LogoItemBoost : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
