/*
 * Spins the child named plane around the y axis every frame and pushes characters touching it
 * sideways. Start finds the plane and gives each direct child named pusher a SendCollisionToParent
 * component. A trigger stay, whether received directly or handed in through
 * RedirectedOnTriggerStay, computes a push for a living, controlled character and writes it to
 * PushVelocity.
 */
using UnityEngine;

/// <summary>
/// 回転する床. ルール10
/// </summary>
public class RotatePushingPlane : PlacementObject
{
	protected Transform tPlane;
	[SerializeField]
	protected float speed_rotate = -40.0f;
	[SerializeField]
	private float distscale = 1.0f;

	protected override void Start()
	{
		base.Start();
		
		tPlane = SearchTransform("plane");
		SetupColliders();
	}

	protected virtual void SetupColliders() {
		for (int i = 0; i < tPlane.childCount; ++i) {
			Transform t = tPlane.GetChild(i);
			if (t != null && t.gameObject.name == "pusher") {
				t.gameObject.AddComponent<SendCollisionToParent>();
			}
			
		}
	}

	protected override void Update()
	{
		base.Update();

		Rotate();

	}

	protected void Rotate()
	{
		tPlane.transform.Rotate( 0.0f, speed_rotate * Time.deltaTime, 0.0f);
	}

	/// <summary>
	/// Public entry point for forwarded trigger stays; it runs the same push logic as this object's
	/// own trigger.
	/// </summary>
	public void RedirectedOnTriggerStay(Collider collider) {
		OnTriggerStay(collider);
	}

	protected void OnTriggerStay(Collider collider)
	{
		GameObject obj = collider.gameObject;
		int layer = obj.layer;

		if (layer == LayerMask.NameToLayer("Player") || layer == LayerMask.NameToLayer("Monster") || layer == LayerMask.NameToLayer("Friend"))
		{
			Character chara = obj.GetComponent<Character>();
			if (chara == null)
			{
				return;
			}
			if (chara.IsDead())
			{
				return;
			}

			if (chara.controller == null)
			{
				return;
			}
			if (!chara.controller.IsUser() && layer == LayerMask.NameToLayer("Player"))
			{
				return;
			}

			Player player = chara as Player;
			if (player != null){
				if ( player.IsAppearing || player.IsReturning ){
					return;
				}
			}

			// Starts from the character's own movement reversed, so the tangential term below is
			// added to a velocity that opposes its input.
			Vector3 velocity = chara.MoveDirection * chara.MoveSpeed * -1f;

			//回転用のベクトル
			float distFromCenter;
			Vector3 vectorFromCenter;
			{
				//距離.足元からの距離に固定する
				Vector3 pos = chara.GetCenterPosition();
				pos.y = 0;
				// Squared distance with the character's height zeroed, so the push grows
				// quadratically: a character 2 units out gets 4 times distscale, and one 3 units
				// out gets 9 times.
				distFromCenter = (pos - transform.position).sqrMagnitude;

				//方向を計算
				Vector3 tmp = pos - transform.position;
				tmp.y = 0;
				// Rotating the center-to-character offset by -90 degrees about y turns it into a
				// tangent, so the push runs around the center rather than outward.
				Quaternion left = Quaternion.Euler(0f, -90f, 0f);
				vectorFromCenter = left * tmp;
				vectorFromCenter.Normalize();
			}

			velocity += (distFromCenter * distscale) * vectorFromCenter;
			chara.PushVelocity = velocity;
		}
	}

	/// <summary>
	/// ミニマップに表示するか
	/// </summary>
	/// <returns>true:表示する</returns>
	public override bool IsDispInMiniMap()
	{
		return false;
	}

	/// <summary>
	/// NavmeshのOnPoolに登録しないか
	/// </summary>
	/// <returns>true:しない</returns>
	public override bool IsDisableFlying()
	{
		return false;
	}
}
