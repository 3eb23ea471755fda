/*
 * Counts down to a forced death and draws the remaining seconds as two image digits over a looping
 * effect. Setup borrows two ImageNumber objects from the object cache, but only when not in co-op
 * or when the owner is the local original. PlayEffect finds the effect's "root" transform, and
 * UpdateTimer projects that root from the 3D camera into the 2D UI to place the digits. When time
 * runs out, OnTimeupStatus kills the owner if it is not in an action or warp state, broadcasts the
 * death in co-op and shows an end effect. The enable, disable and destroy handlers show, hide and
 * release the digits.
 */
using UnityEngine;
using System;

//============================================================================================
// Class
//============================================================================================
public class CharacterStatusCountdownDeath : CharacterStatus
{
//定数
	//永続エフェクトID
	public const int LOOP_EFFECT_ID = 8361;

	//終了エフェクトID
	public const int END_EFFECT_ID = 8359;


//変数
	//ルート
	private Transform numberRoot;
	//数字描写の右側管理
	private ImageNumber rightNumber;
	//数字描写の左側管理
	private ImageNumber leftNumber;

// メソッド
	//セットアップ
	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		//セットアップ
		base.Setup( owner, hit, LOOP_EFFECT_ID );

		statusId = (int)Refer.Status.CTD;


		// Other co-op players' copies of the character draw no digits; only the local original or
		// a non-co-op game does.
		bool isCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
		bool isLocalCoop = isCoop && (owner != null) && owner.IsOriginal;
		//通常時
		//他CO-OPユーザーであっても自分のキャラは描写する
		if(isCoop == false || isLocalCoop) {
			//数字表示設定
			if( rightNumber == null ) {
				// The null checks mean each digit is borrowed once and reused across repeated
				// Setup calls.
				CachedObject obj = CachedObjectManager.I.BorrowObject( Resources.Load( "Common/Prefabs/ImageNumber" ) as GameObject );
				rightNumber = obj as ImageNumber;
				rightNumber.SetColor( Color.grey );
			}
			if( leftNumber == null ) {
				CachedObject obj = CachedObjectManager.I.BorrowObject( Resources.Load( "Common/Prefabs/ImageNumber" ) as GameObject );
				leftNumber = obj as ImageNumber;
				leftNumber.SetColor( Color.grey );
			}

			rightNumber.transform.parent = InGameManager.I.InGameUI.transform;
			leftNumber.transform.parent = InGameManager.I.InGameUI.transform;
			// InitTransform sets the local scale to zero, so the digits stay invisible until
			// UpdateTimer gives them a scale.
			InitTransform( rightNumber.transform );
			InitTransform( leftNumber.transform );
		}
	}


	//爆発までの時間取得
	protected override float GetEffectTime()
	{
		// The countdown length is hit.Num1 itself, with no default fallback.
		return hit.Num1;
	}


	//タイマー部分の更新
	protected override void UpdateTimer()
    {
		bool isCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
		bool isLocalCoop = isCoop && (owner != null) && owner.IsOriginal;
		// numberRoot exists only after PlayEffect finds it, so no digits are drawn before then.
		if(numberRoot != null && rightNumber != null && leftNumber != null) {
			//通常時
			//他CO-OPユーザーであっても自分のキャラは描写する
			if(isCoop == false || isLocalCoop) {
				//数字の描写
				int unit1 = (timer > 0) ? (int)(timer % 10) : 0;
				// The timer splits into digits. A timer of 23.7 gives unit1 = 3 and unit10 = 2, so
				// both digits show; 7.4 gives 7 and 0, and the left digit is hidden.
				int unit10 = (timer > 0) ? (int)(timer / 10) : 0;
				float drawScale = numberRoot.localScale.x * StageManager.I.HpBarScale;

				bool isDouble = (unit10 > 0);

				//右側描写
				rightNumber.Setup( unit1 );
				rightNumber.transform.localScale = new Vector3( drawScale, drawScale, drawScale );
				Vector3 point = CameraManager.I.root3D.camera.WorldToViewportPoint( numberRoot.transform.position );
				// With two digits, the right digit moves 0.02 × drawScale viewport units right and
				// the left one moves the same amount left, so the pair is centred on the root.
				point.x += (isDouble == false) ? 0f : 0.02f*drawScale;
				Vector3 drawPoint = CameraManager.I.root2D.ViewportToWorldPoint( point );
				// z is zeroed so the digits sit on the 2D UI plane.
				drawPoint.z = 0;
				rightNumber.transform.position = drawPoint;

				//2桁目以降を描写
				if( isDouble ) {
					leftNumber.Setup( unit10 );
					leftNumber.transform.localScale = new Vector3( drawScale, drawScale, drawScale );
					point = CameraManager.I.root3D.camera.WorldToViewportPoint( numberRoot.transform.position );
					point.x -= 0.02f*drawScale;
					drawPoint = CameraManager.I.root2D.ViewportToWorldPoint( point );
					drawPoint.z = 0;
					leftNumber.transform.position = drawPoint;
				} else {
					// Only the left digit is hidden here; OnEnable reactivates both.
					leftNumber.gameObject.SetActive( false );
				}
			}
		}

        // The digits show the timer value from before base.UpdateTimer runs this frame.
        base.UpdateTimer();
	}



	//タイマーが0になって強制終了する場合の処理
	public override bool OnTimeupStatus()
	{
		// flag is true only when the current state ID is none of Action, StandbyCannonWarp,
		// CannonWarp or Warp; the next line also excludes the standby-warp and warp state classes.
		bool flag = !(Character.StateID.Action == (Character.StateID)owner.StateContext.CurrentState.GetID() ||
					(Character.StateID.StandbyCannonWarp == (Character.StateID)owner.StateContext.CurrentState.GetID() ||
					Character.StateID.CannonWarp == (Character.StateID)owner.StateContext.CurrentState.GetID()) ||
					Character.StateID.Warp == (Character.StateID)owner.StateContext.CurrentState.GetID());

		flag &= !(owner.StateContext.CurrentState is CharacterStateStandbyWarp || owner.StateContext.CurrentState is CharacterStateWarp);
		
		
		// Death needs an allowed state, a timer at or below zero and an enabled controller;
		// otherwise nothing ends here and the check repeats on later calls.
		if( flag && IsEndWithoutStateId() )
		{
			//パッシブスキルによる状態変化無効。
			bool isPassiveCancel = false;
			Player owner_player = this.owner as Player;
			// An invincible passive skill on a Player owner skips the death, the packet and End.
			isPassiveCancel |= (owner_player != null) && owner_player.IsInvinciblePassiveSkill();
			if( isPassiveCancel == false ) {
				//死亡カウント0で死亡
				owner.ForceDeath();
				// The packet carries the owner's stage object id and whether it can die.
				if( CoopManager.IsSynchronize ) {
					Coop_Model_CountDownDeath model = new Coop_Model_CountDownDeath();

					model.dest_object_id = StageManager.I.GetStageObjectId( owner );
					model.CanDeath = owner.CanDeath();

					CoopManager.I.SendInGameEventPacketBroadcast( model );
				}

				//親が生きている場合は終了エフェクト生成
				if( owner != null ) {
					EffectManager.I.Create( END_EFFECT_ID, owner.transform );
				}

				//自己破壊
				End();
			}
		}

		// The method returns true whether or not the owner died.
		return true;
	}


	//エフェクト再生
	protected override void PlayEffect( int id )
	{
		base.PlayEffect( id );

		//ルート取得
		if(numberRoot == null && effect != null) {
			// The root is looked up only once per effect; OnDisable clears it so that a later
			// PlayEffect finds it again.
			numberRoot = effect.transform.Find( "root" );
		}
	}


	//ゲームオブジェクトアクティブ時に行う処理
	protected override void OnEnable()
	{
		base.OnEnable();

		if( rightNumber != null && leftNumber != null ) {
			rightNumber.gameObject.SetActive( true );
			leftNumber.gameObject.SetActive( true );
		}
	}


	//ゲームオブジェクトアクティブ解除時に行う処理
	protected override void OnDisable()
	{
		if( rightNumber != null && leftNumber != null ) {
			rightNumber.gameObject.SetActive( false );
			leftNumber.gameObject.SetActive( false );
			// numberRoot is cleared only when both digits exist.
			numberRoot = null;
		}

		base.OnDisable();
	}


	//コルーチン破棄
	protected override void OnDestroy()
	{
		// Each digit's transform is reset and the digit is released and deactivated. The
		// references are then dropped so the enable and disable handlers skip it.
		if( rightNumber != null && leftNumber != null ) {
			InitTransform( rightNumber.transform );
			InitTransform( leftNumber.transform );
			rightNumber.Release();
			leftNumber.Release();
			rightNumber.gameObject.SetActive( false );
			leftNumber.gameObject.SetActive( false );
			rightNumber = null;
			leftNumber = null;
		}
	}



	//途中で解除が可能かどうか
	public override bool IsCancel()
	{
		// The countdown cannot be cancelled partway.
		return false;
	}


	// トランスフォームの初期化
	private void InitTransform( Transform trans )
	{
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = Vector3.zero;
	}

    /// <summary>
    /// ステイト無しでも終了するか判定する。
    /// </summary>
    /// <returns>true：終了する。</returns>
    public bool IsEndWithoutStateId() {
        // A missing or disabled controller stops the countdown from ending here, even at zero.
        return (this.timer <= 0f && ( owner.controller != null && owner.controller.enabled ) );
    }

}
