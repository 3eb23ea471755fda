/*
 * A pickup bomb that can fly along an iTween curve to an end point. A touch from any non-monster
 * character, or a coop hit, calls onHitCallback with this object and then destroys it. Bullet
 * counting covers only this type, the disabled time comes from player settings, and it never
 * reports a skill as playing.
 */
using System;
using UnityEngine;

/// <summary>
/// かぼちゃ爆弾 アイテム取得用
/// </summary>
public class PumpkinBombGetItem : PumpkinBombPlaySkill
{
	/// <summary>
	/// ヒット時コールバック
	/// prefab破棄前に呼ぶ
	/// </summary>
	public Action<GameObject> onHitCallback;

	/// <summary>
	/// 終了位置保存用
	/// </summary>
	private Vector3 endPosition = Vector3.zero;

	/// <summary>
	/// 弾の数を数える
	/// </summary>
	protected override int CheckBulletNum()
	{
		return CheckBulletCount<PumpkinBombGetItem>();
	}

	/// <summary>
	/// 取得不可能な時間
	/// </summary>
	protected override float GetDisableTime()
	{
		return Singleton<GlobalDataManager>.I.m_Player.info.pumpkinBombHealDisableTime;
	}

	/// <summary>
	/// ヒット時
	/// </summary>
	protected override void Hit( Character character )
	{
		if( character == null )
		{
			return;
		}

		// モンスターには効果なし
		var monster = character as Monster;
		// Monsters pass through; the pickup stays.
		if( monster != null )
		{
			return;
		}

		// ヒットしたObjを通知
		if (onHitCallback != null)
		{
			onHitCallback( gameObject );
		}

		Destroy( gameObject );
	}

	/// <summary>
	/// スキル発動中か
	/// </summary>
	protected override bool IsSkillPlaying( Player player )
	{
		return false;
	}

	/// <summary>
	/// 終着地点を設定
	/// </summary>
	public void SetEndPosition( Vector3 endPos, iTween.EaseType easeType, float time = 3f, float p2scale = 1.0f, float p3scale = 1.0f )
	{
		endPosition = endPos;

		// The path goes forward by 2 times p2scale, then to the midpoint between that point and
		// the end, raised by p3scale. For example, from the origin facing +z, with an end at
		// (0,0,10) and scales of 1, the path is (0,0,2), (0,1,6), (0,0,10).
		Vector3 p2 = transform.position + transform.forward * 2 * p2scale;
		Vector3 p1 = p2 + ( endPos - p2 ) * 0.5f;

		var movePath = new Vector3[]
		{
			transform.position,
			p2,
			p1 + transform.up * p3scale,
			endPos
		};

		iTween.MoveTo
		(
			gameObject,
			iTween.Hash
			(
				"path", movePath,
				"islocal", false,
				"movetopath", false,
				"time", time,
				"easetype", easeType,
				"oncomplete", "OnComplete"
			)
		);
	}

	/// <summary>
	/// 完了時
	/// </summary>
	private void OnComplete()
	{
		// iTween calls this by name when the path ends; it snaps exactly onto the end and clears
		// the rotation.
		transform.position = endPosition;
		transform.rotation = Quaternion.identity;
	}

	/// <summary>
	/// ヒット時（コープ用）
	/// </summary>
	protected override void CoopModeHitProcess()
	{
		// ヒットしたObjを通知
		if (onHitCallback != null)
		{
			onHitCallback( gameObject );
		}

		Destroy( gameObject );
	}
}
