using UnityEngine;

public class LogoTrigger : MonoBehaviour {
    public System.Action onComplete = null;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Fires onComplete once and removes itself when the legacy Animation stops playing.
        if (animation.isPlaying == false)
        {
            if (onComplete != null)
            {
                onComplete();
            }
            Object.Destroy(gameObject);
        }
    }
}
