/*
 * Keeps a text label over its tree item: each frame it projects the item's position through the
 * item's camera into the viewport, back through the 2D camera, and scales it by zoom, height on
 * screen and scaleEnd.
 */
using UnityEngine;

public class UI_GuildSkillTreeItemLabel : MonoBehaviour {

	public Camera parentCamera;
	public UI_GuildSkillTreeItem parent;
	public UISprite bg;
	public UILabel text;
	private float zoomRate = 1.0f;
	public float scaleEnd = 1.0f;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 pPos = parent.parentCamera.WorldToViewportPoint(parent.transform.position);
		Vector3 vec =  parentCamera.ViewportToWorldPoint (pPos);
		vec.z = 0;

		transform.position = vec;

		float zoomScale = Mathf.Lerp(-1.6f, 4.0f, zoomRate);
		pPos.z = 0.0f; //追随先と同一面に
		// Shrinks labels in the upper half of the view: viewport y 0.75 gives 0.5, and y 1 or
		// higher gives 0, which hides the background.
		float mag = 1.0f - Mathf.Clamp01( (pPos.y - 0.5f) * 2 );	
	
		zoomScale *= mag;
		zoomScale *= this.scaleEnd;

		zoomScale = Mathf.Max(0f, zoomScale);

		if(zoomScale <= 0) {
			bg.gameObject.SetActive(false);
			transform.localScale = Vector3.one * zoomScale;
		}
		else {		
			bg.gameObject.SetActive(true);
			bg.width = text.width + 16;
			transform.localScale = Vector3.one * zoomScale;
		}
		

	}

	public void SetZoomRate(float rate) {
		zoomRate = rate;
	}

	public void SetLookPos(Vector3 pos) {
	}

}
