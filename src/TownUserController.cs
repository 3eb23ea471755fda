/*
 * Handles the town player's touch input. A single-finger touch drives movement through the virtual
 * stick, and touch-up ends it. A short tap on open ground makes the player wave at the current
 * target NPC, which turns and greets back. In the museum portal basement the target balloon is
 * handled specially, and greeting depends on the tutorial and the TownManager state. Input with
 * more than one finger is skipped in all three touch handlers.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// タウン内でプレイヤーキャラクター操作をするスクリプト
/// </summary>
public class TownUserController : UserControllerBase
{
	/// <summary>
	/// The building whose balloon was created, so the balloon can be removed once the target
	/// changes.
	/// </summary>
	protected GameObject m_currentTarget;

	protected override void Awake()
	{
		base.Awake();
		
		targetMode = TargetMode.FrontFriend;
		// The museum portal uses OwnerHandling instead of FrontFriend targeting.
		if (Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.MuseumPortal)
		{
			targetMode = TargetMode.OwnerHandling;
		}
	}
	
	protected override void OnTouch(Vector2 pos)
	{
		// ピンチ動作の可能性があるのでタッチの操作ではスキップ
		if (Input.touchCount > 1)
		{
			return;
		}
		ControlOnTouch();
	}
	
	protected override void OnTouchUp(Vector2 pos)
	{
		// ピンチ動作の可能性があるのでタッチアップの操作ではスキップ
		if (Input.touchCount > 1)
		{
			return;
		}
		ControlOnTouchUp();
	}
	
	
	/// <summary>
	/// タウン拠点内で、クリックするとキャラクター（NPC）と挨拶するメソッド
	/// </summary>
	protected override void OnShortTap(Vector2 pos)
	{
		// The greeting goes to owner.TargetObject, not to what was tapped; tapping a character
		// itself does nothing.
		TownCharacter targetChara  = Singleton<TownManager>.I.RaycastCharacter(pos);
		if (targetChara != null)
		{
			// キャラクターをタップした場合は処理しない
			return;
		}
		
		// ピンチ動作の可能性があるのでワンタッチの操作ではスキップ
		if (Input.touchCount > 1)
		{
			return;
		}
		// A tap that hit a UI collider is ignored.
		if (UICamera.lastHit.collider != null)
		{
			return;
		}
		
		// 待機中以外は処理しない
		if (!(owner.StateContext.CurrentState is CharacterStateIdle))
		{
			return;
		}
		
		// 挨拶 : プレイヤーの武器や行動の変更を行う
		TownCharacter townChara = owner.TargetObject as TownCharacter;
		if (townChara != null)
		{
			// A target already playing an action is not greeted.
			if(townChara.StateContext.CurrentState is CharacterStateAction) {
				return;
			}
			if(Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.MuseumPortal)
			{
				if (Singleton<GlobalDataManager>.I.tutorialMuseumTutorial)	// チュートリアルの時はターゲットに「！」は出さない
				{
					return;
				}
				// 博物館での建物表示切り替え時はターゲットに「！」は出さない
				var state = Singleton<TownManager>.I.State.CurrentState;
				// In the museum, greeting happens only in the Walking state; a null state also
				// allows it.
				if (state != null && state.GetID() != (int)TownManager.StateID.Walking)
				{
					return;
				}
			}
			Player player = owner as Player;
			Vector3 distanceVector = townChara.myTransform.position - owner.myTransform.position;//向かい合わせる
			// Height is ignored so the player only turns horizontally.
			distanceVector.y = 0;
			owner.TargetRotate = Util.LookRotation(distanceVector);
			CharacterStateAction skillAction  = player.PlayEmotion (Refer.EmotionType.Handwaving, true);
			skillAction.isLookTarget = true;//振り向きフレグ
			// The negated vector makes the NPC face the player.
			StartCoroutine( Greet( townChara, -distanceVector, 1.0f ) );
		}
	}
	
	/// <summary>
	/// With a delay of 1.0, the NPC goes idle at once, turns after 0.5 s and greets after another
	/// 0.5 s.
	/// </summary>
	private IEnumerator Greet( TownCharacter tc, Vector3 dir, float delay )
	{
		tc.Idle();
		yield return new WaitForSeconds( delay * 0.5f );
		tc.TargetRotate = Util.LookRotation( dir );
		yield return new WaitForSeconds( delay * 0.5f );
		tc.Greet();
	}

	/// <summary>
	/// 最初に動いた時の操作
	/// </summary>
	private void ControlOnTouch()
	{
		if (IsInvalidOnTouch()) //無効なら終了
		{
			virtualStick.SetVirtualStickDisp(false);
			return;
		}

		// タッチ座標がスティック理想座標から近いか
		Vector3 dirsur = virtualStick.StickDirection;
		// A stick direction shorter than 20 stops the player without changing the stick display.
		if (dirsur.magnitude < 20f)
		{
			player.MoveSpeed = 0f;
			return;
		}
		// While the acting mode is Normal, touches do not move the player.
		if (player.ActingAction == Character.ActingActionMode.Normal)
		{
			return;
		}
		// スティックの位置指定
		virtualStick.UpdatePowerStick();

		// 移動処理
		Move();

		//スティック表示処理
		if (!virtualStick.IsDispVirtualStick)
		{
			virtualStick.SetVirtualStickDisp(true);
		}
	}

	private void ControlOnTouchUp()
	{
		//移動矢印終了処理
		virtualStick.OnTouchUpArrowAction();
		
		int state = player.StateContext.CurrentState.GetID();
		// Only moving or idle players are set idle; other states, such as actions, are left to
		// finish.
		if (state == (int)Character.StateID.MoveToTarget || state == (int)Character.StateID.Idle)
		{
			player.Idle();
		}
	}
	
	protected override void UpdateTargetEffect()
	{
		// 博物館の時はメッセージ「！」を出さないように、ここで個別処理
		if (Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.MuseumPortal)
		{
			// In the museum, a balloon is made only for building targets and only while none
			// exists; other targets get the base effect unless the museum tutorial is active.
			if (Singleton<TownManager>.I.targetBalloonObject == null)
			{
				if (owner.TargetObject != null)
				{
					var building = owner.targetObject.transform.GetComponent<Building>();
					if (building != null)
					{
						// 建物ならメッセージ出す
						Singleton<TownManager>.I.InstantiateTargetBalloon(building);
						m_currentTarget = owner.targetObject.gameObject;
					}
					else if (!Singleton<GlobalDataManager>.I.tutorialMuseumTutorial)	// チュートリアルの時はターゲットに「！」は出さない
					{
						// 建物以外ならメッセージだけ出して終了
						base.UpdateTargetEffect();
					}
				}
			}
			else
			{
				// ターゲットすら無くなったらメッセージ消す
				bool noTarget = false;
				if (owner.TargetObject == null)
				{
					noTarget = true;
				}
				else if (m_currentTarget != owner.TargetObject.gameObject)
				{
					noTarget = true;
				}
				
				// The balloon is removed when the target is gone or is no longer the object saved
				// in m_currentTarget.
				if (noTarget)
				{
					Singleton<TownManager>.I.DeleteTargetBalloon();
				}
			}
		}
		else
		{
			base.UpdateTargetEffect();
		}
	}
}
