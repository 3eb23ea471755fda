/*
 * Makes a touch-held attack status that raises a held effect through levels while draining the
 * player's SP. Setup reads its tuning from the hit data and creates level 0. In co-op, Update runs
 * its logic only on the original or standalone character. There it raises the level after
 * needTimeForLevelup, drains SP every decrementSpTime, and finishes on empty SP, on the helper
 * rules, or when the touch is released after being held for needTapTime. Each level rebuilds the
 * effect with a ShadowCloneAttackRect field and a looping sound, and finishing plays the player
 * state's tap action for the reached level. Level and finish changes are broadcast, and remote
 * copies apply them in OnCoopEvent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterStatusLevelupAttackRect : CharacterStatusTouchSkill
{
	[SerializeField]
	private int katamariEffectId;
	[SerializeField]
	private int burstEffectId;
	[SerializeField]
	private float needTapTime = 1.0f;
	/// <summary>
	/// These are children of the effect, one per level from 0 to 2. Only the child whose index
	/// equals currentLevel is left active.
	/// </summary>
	private static readonly string[] katamariEffectChildren = new string[] { "snowball_x1", "snowball_x2", "snowball_x4", };
	[SerializeField]
	private float decrementSpTime = 1.0f;
	[SerializeField]
	private float removeKatamariWaitTime = 0.2f;

	// ロジック用のメンバ変数
	[SerializeField]
	private int currentLevel;
	[SerializeField]
	private float needTimeForLevelup;
	private List<string> SEs;
	private EffectController katamariEffect;
	private ShadowCloneAttackRect shadowCloneAttackInsideField;

	private bool isTap;
	private float tapTimer;
	private bool isFinish;
	private float decrementSpTimer;
	private float levelupTimer;

	// 家具用メンバ変数
	protected int skillId = -1;

	/// <summary>
	/// 家具用メソッド
	/// </summary>
	public void SetSkillId(int Id)
	{
		skillId = Id;
	}

	protected override Refer.Status GetStatusId()
	{
		return Refer.Status.LevelupAttackRect;
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit);
		if(0 < hit.num0) { katamariEffectId = hit.num0; }
		// num1, num2 and statVal1 are in milliseconds (for example, 1500 becomes 1.5). A statVal1
		// of 0 is accepted but stops levelling, because Update requires a positive time.
		if(0 < hit.num1) { needTapTime = hit.num1 / 1000.0f; }
		if(0 < hit.num2) { decrementSpTime = hit.num2 / 1000.0f; }
		if(0 <= hit.statVal1) { needTimeForLevelup = hit.statVal1 / 1000.0f; }
		if(0 < hit.statVal2) { SEs = GetSeNameList(hit.statVal2); }

		currentLevel = 0;
		tapTimer = 0;
		isTap = false;
		isFinish = false;
		decrementSpTimer = 0;
		levelupTimer = 0;

		CreateKatamari(hit);
	}

	protected override void OnTouchDown(Vector2 pos)
	{
		isTap = true;
		// Each new touch restarts the hold measurement.
		tapTimer = 0f;
	}

	protected override void OnTouchUp(Vector2 pos)
	{
		isTap = false;
	}

	protected virtual bool IsValid() 
	{
		if(base.IsValid() == false)
		{
			return false;
		}
		return true;
	}

	protected override void Update()
	{
		base.Update();
		if(isFinish) { return; }

		// Remote copies skip the local logic and change level only through OnCoopEvent.
		if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop )
		{
			if(owner.IsOriginal == false && owner.IsStandalone == false )
			{
				//協力の場合は同期データを使用する
				return;
			}
		}

		// レベル上昇処理
		if(shadowCloneAttackInsideField != null && 0 < needTimeForLevelup)
		{
			levelupTimer += Singleton<TimeManager>.I.DeltaTime3D;
			if(needTimeForLevelup <= levelupTimer)
			{
				if(LevelupKatamari())
				{
					levelupTimer = 0;

					if(CoopManager.IsSynchronize)
					{
						if (owner.IsOriginal || owner.IsStandalone)
						{
							Coop_Model_CharacterStatusLevelupAttackRect coopModel = new Coop_Model_CharacterStatusLevelupAttackRect(this.owner, (int)GetStatusId());
							coopModel.currentLevel = currentLevel;
							coopModel.finish = false;
							Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(coopModel, true, null);
						}
					}
				}
				else
				{
					// No further level exists in the hit data, so -1 stops later attempts. Helpers
					// also finish on this.
					needTimeForLevelup = -1;
				}
			}
		}

		// SP減少処理
		decrementSpTimer += Singleton<TimeManager>.I.DeltaTime3D;
		if(decrementSpTime <= decrementSpTimer)
		{
			decrementSpTimer = 0;
			Player player = this.owner as Player;
			if(player != null)
			{
				// One SP is drained per interval. Advanced jobs scale the drain by spRate, for
				// example spRate 150 gives floor(-150 / 100) = -2.
				int val = -1;

				if(owner.IsAdvancedJob())
				{
					//【上級職】技発動時のSP消費倍率
					val = Mathf.FloorToInt((val * Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfo.spRate) / 100.0f);
				}
				player.AddSp(val, true, false);
				if(CoopManager.IsSynchronize)
				{
					Coop_Model_Sp coopModel = new Coop_Model_Sp(val);
					coopModel.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(player);
					if(player.IsOriginal)
					{
						Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(coopModel, false, null);
					}
				}
				if(player.Sp <= 0)
				{
					ChangeFinishAction();
					return;
				}
			}
		}

		//NPCとかは自動キャンセル
		if (Singleton<CharacterManager>.I.IsHelper(owner))
		{
			if (owner.TargetObject == null)
			{
				ChangeFinishAction();
				return;
			}

			if (needTimeForLevelup <= 0)
			{
				ChangeFinishAction();
				return;
			}
			return;
		}

		// キャンセル処理
		if(isTap) {
			// The action finishes only when the touch is released after being held for at least
			// needTapTime. An earlier release does nothing until the next hold.
			tapTimer += Singleton<TimeManager>.I.DeltaTime3D;
		} else {
			if(needTapTime <= tapTimer) {
				ChangeFinishAction();
				tapTimer = 0;
			}
		}
	}

	public override void End()
	{
		// force destroys the effect immediately instead of after removeKatamariWaitTime.
		ChangeFinishAction(true);

		base.End();
	}

	protected override void OnDestroy()
	{
		DestroyKatamari();
		base.OnDestroy();
	}

	private AttackTable.HitData GetHitData(int lv)
	{
		if (!AttackTable.Datas.ContainsKey(this.hit.attackId)) { return null; }
		// Hit data is laid out in blocks, one block per level, each starting at that level's
		// status entry and spanning 2 + value entries. For example, with orderId 3 and a level 0
		// value of 2, level 1 starts at index 7. The method returns null when the index is out of
		// range or the entry belongs to a different status.
		int n = this.hit.orderId;
		for (int i = 0; i < lv; ++i) {
			if (AttackTable.Datas[this.hit.attackId].hitDatas.Count <= n) { return null; }
			AttackTable.HitData _hit = AttackTable.Datas[this.hit.attackId].hitDatas[n];
			n += (2 + _hit.value);
		}
		if (AttackTable.Datas[this.hit.attackId].hitDatas.Count <= n) { return null; }
		AttackTable.HitData hit = AttackTable.Datas[this.hit.attackId].hitDatas[n];
		if (hit == null) { return null; }
		if (hit.effect != (int)GetStatusId()) { return null; }
		return hit;
	}

	private bool CreateKatamari(AttackTable.HitData hit)
	{
		// An id of 0 creates neither the effect nor the field. The field then stays null, which
		// also stops levelling in Update.
		if(katamariEffectId == 0) { return false; }

		katamariEffect = Singleton<EffectManager>.I.Create(katamariEffectId, owner.transform);
		if(null == katamariEffect) { return false; }
		// The effect opts out of the manager's own tracking and auto-destroy.
		katamariEffect.isManaged = false;
		katamariEffect.IsAutoDestroy = false;

		for(int i=0; i<katamariEffectChildren.Length; ++i) {
			Transform effectChild = katamariEffect.myTransform.Find(katamariEffectChildren[i]);
			if(null == effectChild) { continue; }
			// Only the child for the current level is shown.
			effectChild.gameObject.SetActive((i == currentLevel));
		}

		ShadowCloneAttackInsideField.Builder<ShadowCloneAttackRect> builder = new ShadowCloneAttackInsideField.Builder<ShadowCloneAttackRect>();

		builder.SetOwner(owner)
			.SetBurstEffectId(burstEffectId)
			.SetEffectController(katamariEffect)
			.SetSkillId(skillId)
			.SetOrderIdNum(hit.value);

		shadowCloneAttackInsideField = builder.AddComponentTo(katamariEffect.gameObject);
		if (null == shadowCloneAttackInsideField) { return false; }
		// The field is given the entries that follow this level's status entry, and hit.value of
		// them is passed as the count.
		shadowCloneAttackInsideField.Setup(hit.attackId, hit.orderId + 1);

		// The loop sound for the current level uses SEs index 0 to 2.
		PlaySE(currentLevel, true);
		return true;
	}

	private bool DestroyKatamari()
	{
		if(shadowCloneAttackInsideField != null) {
			Destroy(shadowCloneAttackInsideField);
			shadowCloneAttackInsideField = null;
		}
		StopSE();
		return true;
	}

	private bool SetKatamariLevel(int lv)
	{
		// Levels only increase, so repeated or older levels from co-op events are ignored.
		if(lv <= currentLevel) { return false; }

		AttackTable.HitData hit = GetHitData(lv);
		if(hit == null) { return false; }

		DestroyKatamari();

		currentLevel = lv;
		if(0 <= hit.statVal1) {
			needTimeForLevelup = hit.statVal1 / 1000.0f;
		}

		// Index 3 is a one-shot level-up sound, played before the next level's loop starts.
		PlaySE(3, false);
		return CreateKatamari(hit);
	}

	private bool LevelupKatamari()
	{
		return SetKatamariLevel(currentLevel+1);
	}

	private void ChangeFinishAction(bool force=false)
	{
		// isFinish makes the finish run at most once and also stops Update.
		if(isFinish) { return; }

		PlayerStateAction state = owner.StateContext.CurrentState as PlayerStateAction;
		if(state != null) {
			state.ActionObjectTable.DestroyAllEffects(owner);
			state.PlayTapActionObject(currentLevel);
			if (force == true)
			{
				DestroyKatamari();
			}
			else
			{
				StartCoroutine("DestroyKatamariCoroutine");
			}
			isFinish = true;

			if(CoopManager.IsSynchronize)
			{
				if (owner.IsOriginal || owner.IsStandalone)
				{
					Coop_Model_CharacterStatusLevelupAttackRect coopModel = new Coop_Model_CharacterStatusLevelupAttackRect(this.owner, (int)GetStatusId());
					coopModel.currentLevel = currentLevel;
					coopModel.finish = true;
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(coopModel, true, null);
				}
			}
		} else {
			// Outside a player action state, the effect is only cleaned up. isFinish stays false,
			// so a later call can still finish.
			DestroyKatamari();
		}
	}

	private IEnumerator DestroyKatamariCoroutine()
	{
		yield return new WaitForSeconds(this.removeKatamariWaitTime);
		DestroyKatamari();
	}

	bool PlaySE(int index, bool loop)
	{
		if (SEs == null) { return false; }
		if (SEs.Count <= index) { return false; }
		// SE再生
		// 連鎖音用の特殊処理
		return Singleton<SoundManager>.I.PlaySplitSE(SEs[index], loop, 0f, false, (loop ? true : false), -1f);
	}

	void StopSE()
	{
		if (SEs == null) { return; }
		foreach (string seName in SEs)
		{
			// The jingle is stopped whenever any of this status's sound names is playing.
			if (Singleton<SoundManager>.I.IsPlayingJingle(seName))
			{
				Singleton<SoundManager>.I.StopJingle();
			}
		}
	}

	public override bool OnCoopEvent(Coop_Model_CharacterStatusEvent model)
	{
		if (!Singleton<CoopManager>.IsValid() || !Singleton<CoopManager>.I.IsCoop)
		{
			return false;
		}

		Coop_Model_CharacterStatusLevelupAttackRect model_HiyokoschirlArea = model as Coop_Model_CharacterStatusLevelupAttackRect;
		if (model_HiyokoschirlArea == null)
		{
			return false;
		}

		//同期データを計算し、同期する
		if (owner.IsOriginal || owner.IsStandalone)
		{
			return false;
		}

		SetKatamariLevel(model_HiyokoschirlArea.currentLevel);

		if (model_HiyokoschirlArea.finish == true)
		{
			ChangeFinishAction();
		}

		return true;
	}

	public static void GetEffectIds(QuestGenerateModel.Attack.HitInfo hitInfo, List<int> ids)
	{
		if (0 < hitInfo.num0) { ids.Add(hitInfo.num0); }
	}

	public static List<string> GetSeNameList(int n)
	{
		List<string> seNameList = new List<string>();
		string name = SoundManager.GetSeName(n);
		// Builds four names with the suffixes _0 to _3, matching the three level loops and the
		// level-up sound.
		for (int i = 0; i < 4; ++i) {
			seNameList.Add(name + "_" + i.ToString());
		}
		return seNameList;
	}

	public static void GetSeNameList(QuestGenerateModel.Attack.HitInfo hitInfo, List<string> o_seNameList)
	{
		if (0 < hitInfo.statVal2) {
			List<string> list = GetSeNameList(hitInfo.statVal2);
			foreach(string name in list) {
				o_seNameList.Add(name);
			}
		}
	}
}
