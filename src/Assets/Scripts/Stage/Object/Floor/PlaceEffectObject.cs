/*
 * A floor-placed effect area that hurts non-enemy players who enter it, using an attack looked up
 * in AttackTable by the placement's atkId. SetupQuestData gives the area int.MaxValue HP. If there
 * is no generate data or the atkId is unknown, it marks the area for removal instead.
 * AddCharaFromCollider filters each entering character, then either deals an attack box hit or
 * asks InGameManager to remove the place effect. A child named base has its texture tiled along
 * the object's z scale, and the tiling is recomputed whenever the scale changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// クラス設置効果用クラス
/// </summary>
public class PlaceEffectObject : PlacementObject
{
	///////////////////////////////////////////////////////////// define

	///////////////////////////////////////////////////////////// delegate

	///////////////////////////////////////////////////////////// const
	// 削除する自己時間
	const float collisionLifeTime = 1.0f;
	///////////////////////////////////////////////////////////// static

	///////////////////////////////////////////////////////////// variable

	// 攻撃データを参照するid
	[SerializeField]
	private int atkId;
	AttackTable.Data attackData;

	private AngleArea angleArea;

	// このフラグがたてば削除
	private bool removeFlag = false;

	private int effectId = -1;		// 表示するエフェクトオブジェクトの取得

	private Vector3 baseScale = Vector3.one;
	// 液体についているのエフェクトに使われるオブジェkトの参照
	private GameObject baseObj = null;

	///////////////////////////////////////////////////////////// function

	#region MonoBehaviour functions
	/// <summary>
	/// Awake
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		DoesKillShadowClone = false;
	}
	#endregion
	
	public override void SetupQuestData( InGameManager.PlacementObject data )
	{
		base.SetupQuestData(data);
		// HP is set to int.MaxValue and Death is overridden with an empty body, so running out of
		// HP runs no death handling here.
		Hp     = MaxHp    = int.MaxValue;

		InGameManager.PlacementObject placementData = this.baseData as InGameManager.PlacementObject;
		// removeFlag does not destroy anything by itself. It turns the next qualifying player
		// entry into a removal request in AddCharaFromCollider.
		if( placementData.generateData == null )
		{
			// 削除フラグを立てる
			removeFlag = true;
			return;
		}
		// 飛び道具版
		atkId = placementData.generateData.atkId;

		// 効果テーブルに指定IDのデータ情報を持っているか
		if( !AttackTable.Datas.ContainsKey(atkId) )
		{
			// 削除フラグを立てる
			removeFlag = true;
			return;
		}

		attackData = AttackTable.Datas[atkId];

		// エフェクトIDを設定
		SetEffectId();
		SetSe();
	}
	
	/// <summary>
	/// Initially.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// 液体についているエフェクトの参照
		Transform tmp = transform.FindChild("base");
		if(tmp != null)
		{
			baseObj    = tmp.gameObject;
			baseScale  = Vector3.one;
			// Tiling is applied once here with the current scale, which also records that scale,
			// so Update only restretches after a change.
			StretchTexture();
		}
	}

	/// <summary>
	/// 新Update
	/// </summary>
	void NewUpdate()
	{
	}
	
	/// <summary>
	/// Update.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		if(baseScale != transform.localScale && baseObj != null)
		{
			StretchTexture();
		}
	}

	/// <summary>
	/// ストレッチテクスチャ(引き伸ばして)
	/// </summary>
	void StretchTexture()
	{ 
		// Tilingを指定
		baseObj.renderer.material.SetTextureScale("_MainTex",new Vector2(transform.localScale.z,1.0f));
		// U tiling follows localScale.z and V stays 1. Example: a z scale of 3 repeats the texture
		// three times along U. Recording the scale here keeps Update from restretching every
		// frame.
		baseScale = transform.localScale;
	}

	/// <summary>
	/// エフェクトIDの設定
	/// </summary>
	private int SetEffectId()
	{
		if(effectId > 0)
		{
			return effectId;
		}

		if(attackData == null)
		{
			effectId = -1;
			return effectId;
		}

		return effectId;
	}

	private void SetSe()
	{
		if(attackData == null)
		{
			return;
		}
	}

	/// <summary>
	/// 一定時間待機する
	/// </summary>
	IEnumerator ResetAttackedFlag()
	{
		yield return new WaitForSeconds(collisionLifeTime);
	}

	/// <summary>
	/// オーバーライド　体力が無くなってしまっても復活
	/// </summary>
	public override void Death()
	{
	}

	#region InTriggerEnter

	/// <summary>
	/// The base trigger handler is not called, so entry is handled only by AddCharaFromCollider.
	/// </summary>
	protected override void OnTriggerEnter(Collider collider)
	{
		// 当たり判定にきた時点で攻撃する
		AddCharaFromCollider(collider);
	}

	/// <summary>
	/// コライダーから抜けた時に呼ばれる
	/// </summary>
	/// <param name="collider"></param>
	void OnTriggerExit( Collider collider )
	{
	}

	/// <summary>
	/// コライダーに入ったプレイヤーへ攻撃する
	/// </summary>
	/// <param name="collider"></param>
	public void AddCharaFromCollider(Collider collider)
	{
		// ここでコライダーに入ったオブジェクトの判定に入る
		GameObject obj = collider.gameObject;

		int layer = obj.layer;
		// Only colliders on the CharacterPusher layer are handled, and the character is reached
		// through their CharacterPushListener.
		if( layer == LayerMask.NameToLayer("CharacterPusher") )
		{
			CharacterPushListener pushListener = obj.GetComponent<CharacterPushListener>();
			Character chara = pushListener.parentChara;
			// プレイヤーでなかった場合は諦める
			Player player = chara as Player;
			if( player == null )
			{
				return;
			}
			// 敵だった場合は諦める
			if( player.IsEnemy() )
			{
				return;
			}
			// 死亡していたら諦める
			if( player.IsDead() )
			{
				return;
			}
			// 助っ人だったら諦める
			if( Singleton<CharacterManager>.I.IsHelper(chara) == true ) {
				return ;
			}
			// 2人プレイのバディだったら諦める
			if( Singleton<CoopManager>.I.IsCoop2p ) {
				// In two-player co-op, the buddy is looked up by slot number in
				// InGameManager.players and skipped.
				Player buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo] ;
				if( chara == buddyPlayer ) {
					return ;
				}
			}
			// 出現中、帰還中ならはじく
			if( player.IsReturning || player.IsAppearing )
			{
				return;
			}

			if( removeFlag )
			{
				// 発生物削除
				if( Singleton<CoopManager>.I.IsCoop4 )
				{
					// When removal is marked, a four-player co-op session removes the effect only
					// for this character. Otherwise it is removed for all players.
					Singleton<InGameManager>.I.RemovePlaceEffectOnePlayer(chara);
				}
				else
				{
					Singleton<InGameManager>.I.RemovePlaceEffectAllPlayer();
				}
			}
			else
			{
				if( attackData == null )
				{
					return;
				}
				// A new box collision is built from this object and attackData, with index 0, and
				// passed to BeHurt on every accepted entry.
				AttackCollision atkCollision = AttackCollision.CreateAttackBoxCollision( this, gameObject, attackData, 0 );

				player.BeHurt( this.gameObject, atkCollision );
			}
		}
	}
	#endregion
}
