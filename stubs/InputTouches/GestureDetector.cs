// A stand-in for the touch gesture library (not its code): its detector, the component a scene holds that turns the
// screen's touches into the Gesture events once a frame.
using UnityEngine;

public class GestureDetector : MonoBehaviour
{
	void Update()
	{
		Gesture.Detect();
	}
}
