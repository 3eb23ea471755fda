/*
 * A falling trap whose BoxCollider switches on once it drops low enough. A Player or Friend
 * touching it plays a break effect on that character and marks the trap as hit. From then on,
 * Update pushes its parent along hitVector for hitSpeedTime seconds. A Player hit also adds to the
 * placement-object damage count in the result, plays the trap's sound and turns the collider off.
 */
#region

using UnityEngine;

#endregion

/// <summary>
/// 黒板消し
/// </summary>
public class Kokubankeshi : MonoBehaviour
{
	/// <summary>
	/// 破壊エフェクト
	/// </summary>
	public EffectController breakEffect;

	/// <summary>
	/// 罠エフェクト
	/// </summary>
	public GameObject trapEffect;

	/// <summary>
	/// 破壊エフェクトのID
	/// </summary>
	private int breakEffectId = 1736;

	/// <summary>
	/// 破壊された時の吹っ飛ばされ速度
	/// </summary>
	public Vector3 hitVector = new Vector3(0.1f, 1f, 0.1f);

	/// <summary>
	/// 破壊された時の吹っ飛ばされ時の速さ
	/// </summary>
	public float hitSpeed = 0.1f;

	/// <summary>
	/// 破壊された時の吹っ飛ばされる時間
	/// </summary>
	public float hitSpeedTime = 0.2f;

	/// <summary>
	/// 破壊されてからの経過時間
	/// </summary>
	public float hitTimer = 0f;

	/// <summary>
	/// 破壊されたかどうか
	/// </summary>
	private bool isAttacked = false;

	/// <summary>
	/// コリジョンが有効になったかどうか
	/// </summary>
	private bool enable = false;

	/// <summary>
	/// 破壊エフェクトを再生する.
	/// </summary>
	/// <param name="transform"></param>
	public void PlayBreakEffect(Transform transform)
	{
		Transform owner = transform;
		// Each call creates a new effect and replaces the stored reference; the parameter hides
		// the component's own transform.
		breakEffect = Singleton<EffectManager>.I.Create(breakEffectId, owner);
		if (breakEffect != null)
		{
			breakEffect.Parent = owner;
			breakEffect.LocalPosition = Vector3.zero;
			breakEffect.LocalScale = Vector3.one;
			breakEffect.isDependRotation = false;
		}
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		// The collider turns on once, on the first frame the object is below y 2.5 without having
		// been hit.
		if (base.transform.position.y < 2.5f && !enable && !isAttacked)
		{
			base.GetComponent<BoxCollider>().enabled = true;
			enable = true;
		}
		if (isAttacked)
		{
			hitTimer += Singleton<TimeManager>.I.DeltaTime3D;
			// The parent moves by hitVector times hitSpeed each frame, not each second; with the
			// defaults that is (0.01, 0.1, 0.01) per frame for 0.2 s.
			if (this.hitTimer < this.hitSpeedTime)
			{
				// 親の座標を移動させる.
				base.transform.parent.transform.localPosition += hitVector * hitSpeed;
			}
		}
	}

	/// <summary>
	/// コリジョンに衝突した時に呼ばれる
	/// </summary>
	protected void OnTriggerEnter(Collider collider)
	{
		if (collider.gameObject.layer == LayerMask.NameToLayer("Player") || collider.gameObject.layer == LayerMask.NameToLayer("Friend"))
		{
			// Only a Player hit counts damage, plays the sound and disables the collider; a Friend
			// hit leaves the collider on.
			if (collider.gameObject.layer == LayerMask.NameToLayer("Player"))
			{
				InGameManager.Result result = Singleton<InGameManager>.I.result;
				result.TotalDamageNumFromPlacementObject++;
				Singleton<SoundManager>.I.Play(SoundManager.SE.kokubankeshi, false, 0f);
				base.GetComponent<BoxCollider>().enabled = false;
			}

			PlayBreakEffect(collider.transform);

			isAttacked = true;
		}
	}
}
