/*
 * A blocking marker for quest stages. Setup reads the object's generation data: if it is already
 * marked destroyed the object is hidden, otherwise it starts a looping block effect and reads a
 * '|'-separated list of key:value pairs that turn the dialog and breakdown behaviours on. When the
 * local, living player enters the trigger, the dialog and/or the breakdown runs. In co-op,
 * breakdown broadcasts an integer packet so that other clients run the same BreakdownProcess
 * through HandleCoopEvent. Setting hp to -1 records the destroyed state so that a later setup
 * hides the object.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class DialogBlockObject : PlacementObject
{
	/// <summary>
	/// Keys matched against the left side of each key:value pair in the generation variable.
	/// </summary>
	private const string ENABLE_SHOW_DAIALOG_TOKEN = "dialogText";
	private const string ENABLE_BREAKDOWN_TOKEN = "break";

	/// <summary>
	/// Positions within one "key:value" pair after splitting on ':'.
	/// </summary>
	private const int OPTION_INDEX_TOKEN = 0;
	private const int OPTION_INDEX_VALUE = 1;

	/// <summary>
	/// Integer payload that marks a breakdown packet; HandleCoopEvent compares incoming values
	/// against it.
	/// </summary>
	private const int SEND_VALUE_BREAK_TRIGGER = 100;

	//ブロックエフェクトID
	private const int BLOCK_EFFECT_ID = 15105;
	//破壊エフェクトID
	private const int BREAKDOWN_EFFECT_ID = 15106;
	//破壊時SE名
	private const string BREAKDOWN_SOUND_NAME = "dl_obj_darkaura";

	//通行不能フラグ
	private bool m_disableHit = false;

	//ダイアログ表示フラグ
	private bool m_showDialog = false;
	//破壊フラグ
	private bool m_breakdown = false;

	/// <summary>
	/// Handle to the looping block effect, kept so it can be removed on breakdown or destroy.
	/// </summary>
	private EffectController m_blockEffect = null;


	private string m_dialogText = string.Empty;
	protected override void Start()
	{
		base.Start();

		//テキスト設定
		m_dialogText = GetTalkEventName();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		//エフェクト破棄
		DestroyBlockEffect();
	}

	/// <summary>
	/// If generateData is null, no effect is created and both flags stay false, so OnTriggerEnter
	/// does nothing visible.
	/// </summary>
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		InGameManager.PlacementObject placementData = baseData as InGameManager.PlacementObject;
		if (placementData.generateData == null)
		{
			return;
		}
		//破壊済み
		if (placementData.generateData.hp < 0)
		{
			gameObject.SetActive(false);
			return;
		}

		CreateBlockEffect();
		// For example, "dialogText:1|break:1" turns on both the dialog and the breakdown.
		InitFlagsForVariable(placementData.generateData.variable);
	}

	protected override void OnTriggerEnter(Collider collider)
	{
		if (!Singleton<StageManager>.I.IsPlaying())
		{
			return;
		}

		//すでに処理済みのためスルー
		if (m_disableHit)
		{
			return;
		}

		if (IsDisableTarget(collider))
		{
			return;
		}

		// The dialog runs before the breakdown. When both flags are on, ShowMessageDialog leaves
		// m_disableHit false so that the guard in BreakdownProcess does not skip.
		if (m_showDialog)
		{
			ShowMessageDialog();
		}

		if (m_breakdown)
		{
			Breakdown();
		}
	}

	//onprintセットアップ経由での起動フラグ設定
	private void InitFlagsForVariable(string variable)
	{
		//何も設定がなければスルー
		if (string.IsNullOrEmpty(variable))
		{
			return;
		}

		// Trace for "dialogText:1|break:0": the pairs give ["dialogText","1"] and ["break","0"],
		// so m_showDialog becomes true and m_breakdown false. Any value other than 1 clears a
		// flag, and a later pair with the same key overrides an earlier one.
		string[] tokens = variable.Split(new char[] { '|' });
		int value = 0;
		string[] option = null;
		for (int i = 0, count = tokens.Length; i < count; i++)
		{
			option = tokens[i].Split(new char[] { ':' });

			//数値でなければ飛ばす
			if (!int.TryParse(option[OPTION_INDEX_VALUE], out value))
			{
				continue;
			}

			// Keys that match neither constant are ignored.
			switch (option[OPTION_INDEX_TOKEN])
			{
				//ダイアログ開始
				case ENABLE_SHOW_DAIALOG_TOKEN:
					{
						//COOP中は開かない
						if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
						{
							// This continue skips to the next pair, so in co-op m_showDialog keeps
							// its current value.
							continue;
						}

						m_showDialog = (value == 1);
					}
					break;
				//破壊可能フラグ
				case ENABLE_BREAKDOWN_TOKEN:
					{
						m_breakdown = (value == 1);
					}
					break;
			}
		}
	}
	//ブロックエフェクト生成
	private void CreateBlockEffect()
	{
		// Removes any earlier effect first, so repeated setup does not leave an orphaned effect
		// playing.
		DestroyBlockEffect();

		m_blockEffect = PlayEffect(BLOCK_EFFECT_ID);
	}
	//ブロックエフェクト破棄
	private void DestroyBlockEffect()
	{
		if (m_blockEffect == null)
		{
			return;
		}

		Singleton<EffectManager>.I.Destroy(m_blockEffect, true);
		m_blockEffect = null;
	}

	//呼び出した人がプレイヤー以外orプレイヤーが死んでいたら無効
	private bool IsDisableTarget(Collider collider)
	{
		GameObject target = collider.gameObject;
		// Only colliders on the character pusher layer can trigger the block.
		if (target.layer != LayerMask.NameToLayer("CharacterPusher"))
		{
			return true;
		}

		//プレイヤー情報取得
		CharacterPushListener parent = target.GetComponent<CharacterPushListener>();
		if(parent == null)
		{
			return true;
		}
		Player player = parent.parentChara as Player;
		if (player == null)
		{
			return true;
		}

		//死んでいれば発動しない
		if (player.IsDead())
		{
			return true;
		}

		//操作キャラがプレイヤー以外なら発動しない
		if (player != Singleton<CharacterManager>.I.myChara)
		{
			return true;
		}

		//戻り中・出現中は現在使用していないのですべて無視する
		if (player.IsReturning || player.IsAppearing)
		{
			return true;
		}

		return false;
	}

	//ダイアログウィンドウを表示する
	private void ShowMessageDialog()
	{
		//次回触られないよう通行不能設定する（破壊する時は破壊処理で設定する）
		m_disableHit = !m_breakdown;

		// The assignment just above blocks further touches only when no breakdown follows;
		// otherwise BreakdownProcess sets the flag itself.
		Singleton<InGameManager>.I.ShowMessageDialog(m_dialogText);
	}

	//自分から破壊する
	protected void Breakdown()
	{
		// In co-op the packet is broadcast before the local breakdown runs; receivers pass it to
		// HandleCoopEvent.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			Coop_Model_Integer req = new Coop_Model_Integer();
			req.IntegerValue = SEND_VALUE_BREAK_TRIGGER;
			// Tells receivers which stage object the packet is for.
			req.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Integer>(req, true);
		}

		BreakdownProcess();
	}

	//同期用の破壊処理
	private void BreakdownProcess()
	{
		// This guard makes breakdown run once, whether it comes from a local touch or from a
		// received packet.
		if (m_disableHit)
		{
			return;
		}

		//次回触られないよう通行不能設定する
		m_disableHit = true;
		DestroyBlockEffect();
		PlayEffect(BREAKDOWN_EFFECT_ID);

		Singleton<SoundManager>.I.PlaySplitSE(BREAKDOWN_SOUND_NAME);

		//ここで消去
		gameObject.SetActive(false);

		// hp is set to -1 below so that SetupQuestData later treats the object as already
		// destroyed.
		InGameManager.PlacementObject placementData = baseData as InGameManager.PlacementObject;
		if (placementData.generateData == null)
		{
			return;
		}

		//破壊済みフラグ設定
		placementData.generateData.hp = -1;
	}
	
	/// <summary>
	/// INTEGER packets with other values are ignored but still return true; all other packet types
	/// go to the base handler.
	/// </summary>
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch (model.packet_type)
		{
			case PACKET_TYPE.INTEGER:
				{
					Coop_Model_Integer req	= model as Coop_Model_Integer;
					switch (req.IntegerValue)
					{
						//同期用の破壊処理
						case SEND_VALUE_BREAK_TRIGGER:
							{
								BreakdownProcess();
							}
							break;
					}
				}
				break;

			default:
				{
					return base.HandleCoopEvent(model);
				}
		}
		return true;
	}

	//preloadAssetPathリストを返す
	public static List<string> GetPreloadPaths()
	{
		// Assets that must be loaded before the block effect, the breakdown effect and the
		// breakdown sound are played.
		List<string> result = new List<string>();

		result.Add(AssetModel.Effect.GetAssetPath(BLOCK_EFFECT_ID));
		result.Add(AssetModel.Effect.GetAssetPath(BREAKDOWN_EFFECT_ID));
		result.Add(AssetModel.Sound.GetAssetPath(BREAKDOWN_SOUND_NAME));
		return result;
	}
}
