/*
 * Animates a warp arrow: Start loops its material alpha between full and zero every second and
 * spins it -360 degrees on x every four seconds.
 */
using UnityEngine;

public class WarpArrow : MonoBehaviour
{
    public void SetupEvil()
    {
        // Evil variant: tint the arrow and add the EvilWarp prefab as a sibling at the parent's
        // origin.
        renderer.material.color = new Color(47f/255f, 0f, 68f/255f, 1f);
        var obj = (GameObject)Instantiate(Resources.Load("Common/Prefabs/EvilWarp"));
        obj.transform.parent = transform.parent;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
    }

	private void Start()
	{
		var color = renderer.material.color;
		iTween.ColorTo(gameObject, iTween.Hash(
			"color"		, new Color(color.r, color.g, color.b, 0.0f),
			"time"		, 1.0f,
			"looptype"	, iTween.LoopType.pingPong
			));
		
		iTween.RotateAdd(gameObject, iTween.Hash(
			"x"		, -360f,
			"time" 	, 4.0f,
			"looptype"	, iTween.LoopType.loop,
			"easetype"	, iTween.EaseType.linear
			));
	}
}
