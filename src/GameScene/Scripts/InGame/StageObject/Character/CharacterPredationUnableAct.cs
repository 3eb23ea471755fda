/*
 * Holds a player captured by a predator character. Setup checks that both are alive and no capture
 * is running, then PredationStart stores the player's position, facing and layer, stops control,
 * removes statuses and bullets, and hides the player from hits, sight and the minimap. While
 * enabled, Update pins the player just above the predator every frame. When the predator dies or
 * is gone, PredationEnd restores layer, facing, position and control, then either blasts the
 * player or returns them through InGameManager depending on which character it is. m_isEnable
 * gates all of this, so Setup during a capture and PredationEnd outside one do nothing.
 */
using UnityEngine;
using Message;

/// <summary>よだれスキルのプレイヤー拘束の挙動.</summary>
public class CharacterPredationUnableAct : MonoBehaviour
{
	/// <summary>拘束されるプレイヤー.</summary>
	private Player m_owner = null;

	/// <summary>敵.</summary>
	private Character m_predator = null;

	/// <summary>動作有効.</summary>
	private bool m_isEnable = false;

	/// <summary>y軸回転.</summary>
	private float m_rotateY = 0;

	/// <summary>無視レイヤ.</summary>
	private int m_ignorLayer = -1;

	/// <summary>プレイヤーの座標.</summary>
	private Vector3 m_PlayerPosition = Vector3.zero;

	/// <summary>前のレイヤ.</summary>
	private int m_prevLayer = -1;

	/// <summary>エフェクトID.</summary>
	private int m_effectId = -1;

	/// <summary>捕食時の座標.</summary>
	private Vector3 m_predationPos = Vector3.zero;

	#region GETTER
	public Character Predator { get { return m_predator; } }
	public int PrevLayer { get { return m_prevLayer; } }
	public int EffectId { get { return m_effectId; } }
	public Vector3 PlayerPredationPos { get { return m_predationPos; } }
	public bool Enable { get { return m_isEnable; } }
	#endregion GETTER

	/// <summary>セットアップ.</summary>
	public void Setup(Player owner, Character predator, int effectId)
	{
		if (owner == null || predator == null)
		{
			// 情報不正
			return;
		}

		// m_isEnable stops a second Setup from overwriting the stored position and layer while a
		// capture runs.
		if (owner.IsDead() || predator.IsDead() || m_isEnable == true)
		{
			// 解放されている
			// 死んでいる
			// 既に動いている
			return;
		}
		m_owner = owner;
		m_predator = predator;
		m_effectId = effectId;
		PredationStart();
	}

	/// <summary>プレイヤーが動けないようにする</summary>
	private void PredationStart()
	{
		// 移動突進等も解除
		m_owner.Idle();

		//座標をもっておく
		m_PlayerPosition = m_owner.myTransform.position;
		//向きを覚えておく
		m_rotateY	= m_owner.myTransform.localRotation.eulerAngles.y;

		m_predationPos			 = m_PlayerPosition;
		// Fallback release point at y 0.1, used when the predator reference is gone.
		m_predationPos.y		 = 0.1f;

		// Must be stored before SetHitAndVisible(false) switches the layer to CharacterIgnore,
		// since the restore reads it back.
		m_prevLayer					 = m_owner.gameObject.layer;
		// Refreshed to 99 every frame in Update and set to -1 in PredationEnd.
		m_owner.SetInvalidChangeTime(99);

		m_owner.ActingAction = Character.ActingActionMode.Normal;
		m_owner.RemoveStatusAll(); //とにかく解除
		//飛んでるバレットとか消す
		m_owner.RemoveAllBullets(false);
		m_owner.OnStartPredation();
		m_owner.SetActiveUIName(false);

		m_owner.ActingAction = Character.ActingActionMode.Normal;

		m_owner.MoveSpeed = 0;  //移動速度を０にする
		//コントローラの動きを止める
		UserController userController = m_owner.controller as UserController;
		// Only a UserController is disabled, with its combo index and queued rolling cleared; the
		// virtual stick and skill UI are hidden as well.
		if (null != userController)
		{
			userController.NormalAttackIndex = 0;
			userController.IsInvokeNextRolling = false;
			userController.enabled = false;

			Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
			Singleton<InGameManager>.I.virtualStick.OnTouchUpArrowAction();
			Singleton<InGameManager>.I.virtualStick.HideMoveCircleForced();
			Singleton<InGameManager>.I.virtualStick.powerController.SetSkillVisible(false);
		}

		// 捕食したキャラクターのエフェクトを一つでも成功したら再生する
		// 複数回捕食してしまうと、ずっと再生しっぱなしになってしまう
		if (m_predator != null && !m_predator.IsDead())
		{
			SetHitAndVisible(false);

			// PredationNum is checked so the effect starts only for the first player this predator
			// holds; it is incremented only here.
			if (m_effectId > 0 && m_predator.PredationNum == 0)
			{
				m_predator.PlayEffect(m_effectId,"Root",Vector3.zero);
				m_predator.PredationNum++;
			}
		}
		m_owner.Idle();   //待機にする

		m_isEnable = true; // 動かない用のフラグを立てる
	}

	private void Awake()
	{
		// Unity returns -1 when no layer has this name.
		m_ignorLayer = LayerMask.NameToLayer("CharacterIgnore");
	}

	private void Update()
	{
		if (m_isEnable == false)
		{
			return;
		}
		//位置固定
		if (m_ignorLayer != m_owner.gameObject.layer && m_owner.gameObject.layer != m_prevLayer)
		{
			m_prevLayer = m_owner.gameObject.layer;
			SetHitAndVisible(false);
		}

		if (m_predator != null)
		{
			if (m_predator.IsDead())
			{
				// The release point is the predator's last position, raised by 0.1.
				m_PlayerPosition = m_predator.myTransform.position + (Vector3.up * 0.1f);
				PredationEnd();
			}
			else
			{
				m_owner.SetInvalidChangeTime(99);
				// Reapplied every frame so the player follows the predator.
				m_owner.myTransform.position = m_predator.myTransform.position + (Vector3.up * 0.1f);
				m_PlayerPosition = m_owner.myTransform.position;
			}
		}
		else
		{
			//あんまこないと思うが
			m_PlayerPosition = PlayerPredationPos;
			PredationEnd();
		}
	}

	public void PredationEnd()
	{
		// Skipped when no capture is running or InGameManager is gone, so a second call does
		// nothing.
		if (Singleton<InGameManager>.IsValid() == false || m_isEnable == false)
		{
			return;
		}

		m_owner.SetInvalidChangeTime(-1);
		m_owner.ActingAction = Character.ActingActionMode.None;
		//コントローラの動きを有効にする
		UserController userController = m_owner.controller as UserController;
		if (null != userController)
		{
			userController.enabled = true;
		}
		// Restores the facing saved at capture, keeping only the y angle.
		m_owner.myTransform.localRotation = Quaternion.Euler(0.0f, m_rotateY, 0.0f);
		m_owner.TargetRotate = Quaternion.Euler(0.0f, m_rotateY, 0.0f);
		m_owner.myTransform.position = m_PlayerPosition;
		m_owner.LostTarget();  //捕食されていた相手を凍結
		m_owner.OnEndPredation();

		SetHitAndVisible(true);
		//キャラ変更処理内で消滅もさせる
		bool isFinishPredationEffect = false;
		if (IsPlayerBlast() == true)
		{
			m_owner.DamageBlast(Vector3.zero);
		}
		else
		{
			bool isMyChara = true;
			// Outside coop, the character is treated as the local one.
			if (Singleton<CoopManager>.I.IsCoop == true)
			{
				isMyChara = Singleton<CoopManager>.I.IsMyChara(m_owner.PlayerSlotNo);
				if (isMyChara == false &&
					Singleton<CoopManager>.I.IsCoop2p == true &&
					Singleton<CoopManager>.I.buddyPlayerSlotNo != m_owner.PlayerSlotNo)
				{
					// フェードが必要ない 2P coop ではキャラ変更処理が完了しない場合があるため、ここで非表示にする
					isFinishPredationEffect = (Singleton<StageManager>.I.StateContext.CurrentState.GetID() != 3)
												|| Singleton<CoopManager>.I.IsSinglePlayer();
				}
			}

			if (isMyChara == true)
			{
				// A living player is returned through InGameManager, using blast-and-return when
				// the stage state id is 3; one with no Hp left dies with IsActiveOffInDead set.
				if (0 < m_owner.Hp)
				{
					if (Singleton<StageManager>.I.StateContext.CurrentState.GetID() == 3)
					{
						Singleton<InGameManager>.I.DamageBlastAndReturnPlayer(m_owner, Vector3.zero);
					}
					else
					{
						m_owner.Idle();
						Singleton<InGameManager>.I.PreReturnPlayer(m_owner);
						m_owner.OnCompleteCharaChangeReturn(true);
					}
				}
				else
				{
					m_owner.IsActiveOffInDead = true;
					m_owner.Death();
				}
			}
		}

		if (Singleton<CoopManager>.I.IsCoop == true &&
			Singleton<CoopManager>.I.IsMyChara(m_owner.PlayerSlotNo) == true)
		{
			Singleton<CoopManager>.I.CloseCoopDialogs();
		}

		// Cleared before deactivating so Update stops acting on this capture.
		m_isEnable = false;
		if (isFinishPredationEffect == true)
		{
			m_owner.gameObject.SetActive(false);
		}
	}

	private void SetHitAndVisible(bool enable)
	{
		if (m_owner == null)
		{
			return;
		}

		//当たり判定、視認可能
		if (enable)
		{
			// Restores the layer stored at capture or updated in Update.
			m_owner.gameObject.layer = PrevLayer;
			// Expects a child named HitForOtherChara on the owner.
			m_owner.transform.FindChild("HitForOtherChara").gameObject.SetActive(true);
			m_owner.SetVisible(true);
			m_owner.IsTargetable = true;
			m_owner.IsGravity = true;
		}
		else
		{
			m_owner.gameObject.layer = m_ignorLayer;
			m_owner.transform.FindChild("HitForOtherChara").gameObject.SetActive(false);
			m_owner.SetVisible(false);
			m_owner.IsTargetable = false;
			m_owner.IsGravity = false;
		}
		Singleton<InGameManager>.I.InGameUI.MiniMap.SetCharaMarkVisible(m_owner, enable);
	}

	/// <summary>プレイヤーキャラが捕食された場合、即座に殺してしまうキャラ.</summary>
	private bool IsPlayerBlast()
	{
		// True for the local character, in all-AI or domination modes, for slot 4 or a plural
		// helper outside coop, and for the summoned player. In coop it is also true for a
		// standalone character in 4-player coop or in the buddy slot of 2P coop; every other case
		// is false.
		if (m_owner == null)
		{
			return false;
		}
		if (m_owner == Singleton<CharacterManager>.I.myChara)
		{
			return true;
		}
		if (Singleton<InGameManager>.I.IsAllPlayableModeAI() || Singleton<InGameManager>.I.IsDominationMode())
		{
			return true;
		}
		if (false == Singleton<CoopManager>.I.IsCoop)
		{
			if (m_owner.PlayerSlotNo == 4 || Singleton<InGameManager>.I.CheckPluralHelper(m_owner.PlayerSlotNo))
			{
				return true;
			}
		}
		if (m_owner == Singleton<CharacterManager>.I.SummonPlayer)
		{
			return true;
		}
		if (Singleton<CoopManager>.I.IsCoop && m_owner.IsStandalone)
		{
			if (Singleton<CoopManager>.I.IsCoop4)
			{
				return true;
			}
			else if (Singleton<CoopManager>.I.IsCoop2p &&
					 m_owner.PlayerSlotNo == Singleton<CoopManager>.I.buddyPlayerSlotNo)
			{
				return true;
			}
		}

		return false;
	}
}
