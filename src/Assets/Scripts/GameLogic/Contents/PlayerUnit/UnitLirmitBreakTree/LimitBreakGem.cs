/*
 * Tints a gem child through the hue wheel while isValid is set, and black otherwise.
 */
using UnityEngine;

public class LimitBreakGem : MonoBehaviour
{
	public GameObject gem;

	public bool isValid = false;

	private float timer = 0.0f;
	// Use this for initialization
	void Start ()
	{
		gem = this.transform.FindChild("lunesuperrare").gameObject;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( isValid == true)
		{
			// One hue cycle per timer unit; the timer pauses while the gem is invalid, so the hue
			// resumes where it stopped.
			gem.renderer.material.color = RainbowStarIcon.HsvToRgb( timer * 360.0f, 0.5f, 0.5f, 1.0f );
			timer += Singleton<TimeManager>.I.DeltaTime3D;
		}
		else
		{
			gem.renderer.material.color = Color.black;
		}
	}
}
