/*
 * Draws a minimap marker for one Character. Each frame it enables the sprite only when the
 * character is active, flagged for the minimap and the cursor is not hidden. It then updates the
 * posture through the base class and draws the user-controlled character's marker at full size and
 * all others at 75%. Positions are pinned inside a circle tied to the sprite size.
 */
using UnityEngine;

public class CharaPosCursor : MiniMapCursorBase
{
	private Character parentCharacter;
	private exSprite spr;

	public Character ParentCharacter {
		get {
			return parentCharacter;
		}

		set {
			parentCharacter = value;
		}
	}

	void Awake() {
		this.spr = GetComponent<exSprite> ();
	}

	void Update ()
	{
		if (null == parentCharacter) {
			return;
		}

		// Posture still updates when IsDisplayMinimap is false; only an inactive character or
		// isHide stops it.
		spr.enabled = parentCharacter.gameObject.activeInHierarchy && parentCharacter.IsDisplayMinimap() && !isHide;

		if(!parentCharacter.gameObject.activeInHierarchy || isHide)
		{
			return;
		}


		UpdatePosture(parentCharacter.gameObject);

		if(parentCharacter.controller != null && parentCharacter.controller.IsUser())
		{
			spr.scale = Vector2.one;
		}
		else
		{
			spr.scale = Vector2.one * 0.75f;
		}
	}

	protected override void SetRotation(Quaternion quaternion)
	{
		spr.transform.rotation = quaternion;
	}

	/// <summary>
	///  キャラクターの座標をカーソルの座標に反映させる
	/// </summary>
	/// <param name="parent"></param>
	protected override void UpdatePosturePosition(GameObject parent)
	{
		Vector3 dir2d = GetDistance2d(parent);

		float sizeRate = 0.8f;

		// Radius is 80% of half the sprite width. With width 100 the limit is 40, so an offset of
		// (60,80) is scaled to (24,32).
		float limit = this.spr_size.x * 0.5f * sizeRate;
		float sqrMag = dir2d.sqrMagnitude;
		if (sqrMag > limit * limit)
		{
			dir2d = dir2d / Mathf.Sqrt(sqrMag) * limit;
			spr.transform.localPosition = new Vector3(dir2d.x, dir2d.y, spr.transform.localPosition.z);
		}
		else
		{
			// Inside the circle each axis is already within the limit, so the clamp leaves the
			// offset unchanged.
			spr.transform.localPosition = new Vector3(
				Mathf.Clamp(dir2d.x, -limit, limit),
				Mathf.Clamp(dir2d.y, -limit, limit),
				spr.transform.localPosition.z);
		}
	}

	public override void SetVisible(bool isShow)
	{
		base.SetVisible(isShow);

		// spr is null until Awake runs.
		if(null != spr)
		{
			spr.enabled = isShow;
		}
	}
}
