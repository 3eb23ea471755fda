/*
 * Puts a shell in front of this boss's HP. While shell HP is above zero, each damaging hit is cut
 * to 1 and its element damage is dropped. Body HP is left untouched, one shell point is removed
 * instead, and the HP bar shows the shell's fraction. Shell HP starts at the barrier life.
 * Comma-separated step rates from an AI string parameter mark thresholds where shell HP is held
 * and the BreakShell trigger is sent to the AI. In co-op, only the room owner (or a solo game)
 * changes shell HP and broadcasts it. Other clients apply the received value in HandleCoopEvent
 * and rerun the same threshold and bar update.
 */
using UnityEngine;
using System.Collections.Generic;

public class Monster_2097 : BossMonster
{
	private const string KEY_SHELL_HP_CURRENT = "ShellHp";
	private const string KEY_SHELL_STEP = "ShellStep";

	private AIRuntimeController aiRuntimeController;

	/// <summary>
	/// Static map from packet key to handler number, built on the first parameter packet and shared
	/// by every instance; its single entry maps the shell HP key to 0.
	/// </summary>
	private static Dictionary<string, int> enk;

	////////////////////////////////////////////////////////////////////////////
	// member variables
	////////////////////////////////////////////////////////////////////////////

	readonly string KEY_SHELL_CURRENT_STEP = "ShellStep";
	readonly string KEY_SHELL_STEP_HP_RATE = "ShellStepHp";
	/// <summary>
	/// UpdateShellStep sends this to the AI whenever shell HP is at or below the threshold of the
	/// current step.
	/// </summary>
	readonly string TRIGGER_NAME_SHELLBREAK = "BreakShell";
	readonly int SHELL_DAMAGE_VAL = 1;			// 1ヒットあたり減る甲殻のHP

	/// <summary>
	/// Stays -1 until Start, so IsEnableShell is false and normal damage rules apply before then
	/// and again once shell HP reaches 0.
	/// </summary>
	int shellHp = -1;
	int shellHpMax = -1;
	/// <summary>
	/// Step thresholds as fractions of shellHpMax from 0 to 1, indexed by the step number read from
	/// the ShellStep parameter; replaced whenever FetchAIInfo reaches the runtime controller.
	/// </summary>
	List<float> shellStepHpRateList = new List<float>(3);

	////////////////////////////////////////////////////////////////////////////
	// Monobehaviour functions
	////////////////////////////////////////////////////////////////////////////

	protected override void Start()
	{
		base.Start();
		// May find no AI controller yet; Update keeps retrying until aiRuntimeController is set.
		FetchAIInfo();

		// シェルHPのセットアップ
		shellHpMax = GetMonsterBarrierLife();
		shellHp = shellHpMax;
	}

	protected override void Update()
	{
		base.Update();

		// Retrying stops once a runtime controller is found, and that same call reads the step
		// rates.
		if (aiRuntimeController == null)
		{
			// AI情報が取れていない場合は再取得のトライをする
			FetchAIInfo();
		}
	}

	////////////////////////////////////////////////////////////////////////////
	// Overrides
	////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// 挙動作成処理
	/// </summary>
	public override void SetupBehaviour()
	{
		behaviours.Clear();
		// QTEは1回のみなのでインスタンス化しておく
		behaviourQTE = CreateBehaviour(MonsterBehaviour.BehaviourType.QTE) as MonsterBehaviourQTE;
	}

	/// <summary>
	/// HPビューを設定します
	/// </summary>
	protected override void SetHpSlider()
	{
		if (hpBar == null)
		{
			return;
		}

		if (IsEnableShell())
		{
			// シェルが有効な間はシェルのHPを表示する
			if (shellHp <= 0)
			{
				hpBar.fillAmount = 0f;
			}
			else
			{
				// Example: shellHp 15 of shellHpMax 20 fills the bar to 0.75; the check on
				// shellHpMax avoids a divide by zero.
				hpBar.fillAmount = (shellHpMax > 0) ? (float)shellHp / (float)shellHpMax : 0f;
			}
			return;
		}
		base.SetHpSlider();
	}

	protected override void ReceiveDamage(DamageData damage, int damageValue, int elementDamageValue)
	{
		if (IsEnableShell())
		{
			// 防御上昇中はダメージに1固定補正が入る
			if (damageValue > 0 || elementDamageValue > 0)
			{
				// Example: a hit of 350 with 120 element becomes 1 and 0; a hit with no damage of
				// either kind stays at 0.
				damageValue = 1;
			}
			// 防御上昇中は属性ダメージを無視
			elementDamageValue = 0;
		}
		base.ReceiveDamage(damage, damageValue, elementDamageValue);
	}

	/// <summary>
	/// HP加算処理
	/// </summary>
	public override int AddHp(int num, bool forceHeal = false, bool isStopRecoveryLimiter = false)
	{
		// Only damage is intercepted; heals with num 0 or above reach base HP even while the shell
		// is up.
		if (num < 0 && IsEnableShell())
		{
			// ダメージを受けたかつ防御上昇中の場合はShp(Shell Hp)にダメージが適応される
			if (!CoopManager.IsSynchronize || CoopManager.IsSynchronize && Singleton<CoopManager>.I.IsRoomOwner())
			{
				// Clients that are not the room owner remove nothing here and wait for the owner's
				// ShellHp packet, but still return 0.
				DamageShell(SHELL_DAMAGE_VAL);
				// 値を送信
				SendParameterInt(KEY_SHELL_HP_CURRENT, shellHp);
			}
			return 0;
		}
		return base.AddHp(num, forceHeal);
	}
	/// <summary>
	/// アクションスキル終了時
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		SetHitMode(true);
		base.OnActionEnd(skill);
	}

	public override void OnStartCatchTarget(Character target)
	{
		base.OnStartCatchTarget(target);

		if (target == null)
		{
			return;
		}

		// Turns the caught target to face the weak point; zeroing y keeps the rotation horizontal,
		// so only the heading changes.
		Vector3 diff = GetWeakPointTransform(null).position - target.myTransform.position;
		diff.y = 0f;
		Character target2 = target;
		Quaternion quaternion = Util.LookRotation(diff);
		target.myTransform.rotation = quaternion;
		target2.TargetRotate = quaternion;
	}

	protected override void SetupShadow()
	{
		// 影を未取得の場合は取得
		if (shadows.Count == 0)
		{
			// 影として追加するパーツ（頭の影を表示しないために"Root"だけ取得）
			string[] blobShadowTargetParts = new string[]
			{
				"Root",
			};
			SearchShadows(blobShadowTargetParts, myTransform, ref shadows);
		}

		// 影設定
		base.SetupShadow(3f);
	}

	////////////////////////////////////////////////////////////////////////////
	// Functions
	////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// AIの設定の情報の取得処理
	/// </summary>
	void FetchAIInfo(bool isDisconnect = false)
	{
		// check EnemyAIController
		EnemyAIController AIController = controller as EnemyAIController;
		if (AIController == null)
		{
			return;
		}

		// get aiRuntimeController
		aiRuntimeController = AIController.aiRuntimeController;
		if (aiRuntimeController == null)
		{
			return;
		}

		// シェルHP判定に必要な情報をAIのParameterから取得
		// (取得失敗時は"")
		string keyVal = string.Empty;
		AISystem.StringParameter tmpParam = (AISystem.StringParameter)aiRuntimeController.controller.GetParameter(KEY_SHELL_STEP_HP_RATE);
		if (tmpParam != null)
		{
			keyVal = tmpParam.Value;
		}

		// リストを作る前に領域を初期化
		shellStepHpRateList.Clear();
		shellStepHpRateList = GetShellStepHpRateList(keyVal);
	}

	/// <summary>
	/// シェルステップのHPRate取得処理
	/// AIのパラメータが渡されるため、
	/// UnityTools側のパーサを通せない
	/// </summary>
	/// <returns>パースした行列</returns>
	List<float> GetShellStepHpRateList(string str)
	{
		List<float> list = new List<float>(3);

		if (string.IsNullOrEmpty(str))
		{
			return list;
		}
		string[] strArr = str.Split(',');
		// 不具合有の場合
		if (strArr == null || strArr.Length < 1)
		{
			return list;
		}
		// Example: "0.5,x,1.5,0.25" gives [0.5, 0, 0.25]. TryParse leaves 0 for the bad entry,
		// which is kept. The value 1.5 is out of range and dropped, which shifts later rates to
		// lower step indexes.
		for (int cnt = 0; cnt < strArr.Length; cnt++)
		{
			float val = 0f;
			float.TryParse(strArr[cnt], out val);
			if (val >= 0f && val <= 1f)
			{
				list.Add(val);
			}
		}
		return list;
	}
	/// <summary>
	/// 次のシェルステップの切り替わりHP取得処理
	/// </summary>
	int GetNextShellStepHpVal(int step)
	{
		float val = -1f;	// マイナス値は無効値
		// Any step outside the list keeps val at -1, which gives a negative threshold when
		// shellHpMax is positive and so means no further step.
		if (shellStepHpRateList != null && shellStepHpRateList.Count > 0 && shellStepHpRateList.Count > step && step > -1)
		{
			val = shellStepHpRateList[step];
		}
		// Example: rates [0.5, 0.25], shellHpMax 20 and step 1 give floor(0.25 * 20) = 5.
		return Mathf.FloorToInt(val * shellHpMax);
	}
	/// <summary>
	/// シェルにダメージを与えます
	/// </summary>
	/// <param name="dmg"></param>
	void DamageShell(int dmg)
	{
		// shellHpは0を下回らない & ダメージを与える
		shellHp = Mathf.Clamp(shellHp - dmg, 0, shellHpMax);
		// 防御上昇が解除されるなら防御上昇終了の情報を送る
		UpdateShellInfo();
	}

	/// <summary>
	/// 防御情報を(ある場合)更新します
	/// </summary>
	void UpdateShellInfo()
	{
		// 現在のステップの情報を取得
		int step = this.GetParameter<int>(KEY_SHELL_CURRENT_STEP);
		// Example with threshold 10: a hit taking shell HP from 11 to 10 sets it to 10, and
		// UpdateShellStep sends BreakShell. While the step parameter still reports that step,
		// later hits are set back to 10 and send it again. A received value below 10 is raised to
		// 10.
		int nextStepHp = GetNextShellStepHpVal(step);
		// 次のステップのHPがある場合はHPをセットしてデータ更新
		if (shellHp <= nextStepHp && nextStepHp >= 0)
		{
			shellHp = nextStepHp;
			UpdateShellStep();
		}

		// 防具HPゲージを表示
		ShowHpBar(3f);
		// 防具HPゲージを更新
		SetHpSlider();
	}

	#region AIとのデータ連携
	/// <summary>
	/// シェルのHPステップの更新
	/// </summary>
	void UpdateShellStep()
	{
		// 防御上昇が解除されるなら防御上昇終了の情報を送る
		if (!CoopManager.IsSynchronize || CoopManager.IsSynchronize && Singleton<CoopManager>.I.IsRoomOwner())
		{
			// 非AI接続検査
			if (aiRuntimeController != null)
			{
				// シェルのStepを切り替えるイベントを送る
				OnMessageTrriger(TRIGGER_NAME_SHELLBREAK);
			}
		}
	}
	#endregion

	#region Message
	////////////////////////////////////////////////////////////////////////////
	// Message
	////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// 防御上昇中かを返します
	/// </summary>
	/// <returns></returns>
	bool IsEnableShell()
	{
		return shellHp > 0;
	}

	/// <summary>
	/// 待機
	/// </summary>
	private void Idle()
	{
		base.Idle(false);
	}
	#endregion

	static readonly string[] execActionObjectName = new string[]
	{
		"SetHitMode",
		"SetNodeActive",
		"EndQuickTimeEvent"
	};

	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}

	#region Coop

	void SendParameterInt(string key, int val)
	{
		if (CoopManager.IsSynchronize == true && stageEnemyData != null)
		{
			Coop_Model_MonsterParameterInt recvData = new Coop_Model_MonsterParameterInt();
			recvData.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			recvData.Key = key;
			recvData.IntegerValue = val;
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(recvData);
		}
	}

	/// <summary>
	/// Packageを受け取りここで処理が分岐する場合はtrueを返して終了する
	/// </summary>
	/// <param name="model"></param>
	/// <returns></returns>
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		// Returns true only for an int parameter packet whose key is in enk; every other packet,
		// including unknown keys, goes to base.
		if (model != null)
		{
			switch (model.packet_type)
			{
			case PACKET_TYPE.MONSTER_PARAMETER_INT:
				{
					Coop_Model_MonsterParameterInt recvData = model as Coop_Model_MonsterParameterInt;
					if (recvData != null)
					{
						int val = recvData.IntegerValue;
						string key = recvData.Key;
						if (key != null)
						{
							if (enk == null)
							{
								enk = new Dictionary<string, int>(1)
								{
									{ KEY_SHELL_HP_CURRENT,	0 },
								};
							}
							int tmp;
							if (enk.TryGetValue(key, out tmp))
							{
								// 防御用
								if (tmp == 0)
								{
									// Takes the owner's value as is, then reruns the threshold
									// check and bar update, which can raise it to the current
									// step's threshold.
									shellHp = val;
									// 防具HPゲージを更新
									UpdateShellInfo();
									return true;
								}
							}
						}
					}
					break;
				}
			}
		}
		return base.HandleCoopEvent(model);
	}
	#endregion
}
