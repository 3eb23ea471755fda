/*
 * Runs a player's attack or skill action on top of the shared character action state. Setup reads
 * a per-action cap on burst gauge gain from the hit data, and OnEnter copies this action's charge
 * values to the player, starts the skill recast, then plays voices and charge effects and fires
 * any shadow clone or stand statuses. The burst cap and running total are read and updated through
 * IsBurstGaugeLimited, GetBurstGaugeLimit and AddTotalBurstHealVal. OnExit passes this skill id to
 * the next action state. ForceExecFunction changes the sub weapon and re-runs area-creating
 * ordering actions when the orb level rises.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerStateAction : CharacterStateAction
{
	//=========================================================================
	// メンバ変数群
	//=========================================================================
	private int   actionChargeMode = -1;
	private float actionUpRate;
	private bool  playSkillVoice = true;
	private Player player;

	/// <summary>
	/// Stays -1 until Setup finds a matching hit; IsBurstGaugeLimited treats any value of 0 or less
	/// as no limit.
	/// </summary>
	private int   m_limitBurstHealVal  = -1;  // このアクチュアルアクションによる、バーストゲージ上昇量制限値（これを超えられない）
	private int   m_totalBurstHealVal;        // このアクチュアルアクションによる、バーストゲージ上昇量の合計（超過不可）

	/// <summary> ランダムな値に設定されます、各主人公/敵視点用の役割がありえます。 </summary>
	public int RandomValue;

	/// <summary>
	/// Holds an executer together with the ordering action it belongs to.
	/// </summary>
	public class ForceExecData {
		public OrderingActionTable.Executer executer;
		public OrderingAction orderingAction;

		public ForceExecData(OrderingActionTable.Executer e, OrderingAction a) {
			executer = e;
			orderingAction = a;
		}
	}

	/// <summary>
	/// Starts at -1 and is written by the preceding PlayerStateAction's OnExit with that action's
	/// SkillId.
	/// </summary>
	public int PrevActionSkillId = -1;

	//=========================================================================
	// プロパティ群
	//=========================================================================

	public float ActionUpRate {
		set{ actionUpRate = value; }
		get{ return actionUpRate; }
	}

	/// <summary>
	/// OnEnter requires this to be above zero before any charge effect plays, and copies it to the
	/// player.
	/// </summary>
	public float ActionUpRateToTheEnd {
		get; set;
	}

	/// <summary>おまけ攻撃が有効か無効か。</summary>
	public bool FunnelAttackEnable { get; set; }


	/// <summary>
	/// -1 means no charge; OnEnter matches it against 0 to 4 per weapon, and the funnel block
	/// counts any value above -1 as charged.
	/// </summary>
	public int ActionChargeMode {
		set{ actionChargeMode = value; }
		get{ return actionChargeMode; }
	}

	public bool PlaySkillVoice {
		set{ playSkillVoice = value; }
		get{ return playSkillVoice; }
	}

	//=========================================================================
	// コンストラクタ
	//=========================================================================
	public PlayerStateAction(Player p) : base(p) { }


	//=========================================================================
	// publicメンバ
	//=========================================================================
	public override void Setup(int skillId)
	{
		// The base call runs first; the hit data read next comes from the action at
		// nowPlayingActionId.
		base.Setup(skillId);
		var action = actions[nowPlayingActionId];
		var actionTable = action.data;

		SetupBurstGaugeLimit(actionTable.hitDatas);
	}

	/// <summary>
	/// Takes num0 of the first hit whose effect equals EffectID as the limit; the break ignores
	/// later matches, and with no match the field keeps its current value.
	/// </summary>
	private void SetupBurstGaugeLimit(List<AttackTable.HitData> datas)
	{
		foreach (var hit in datas)
		{
			const int EffectID = 282;
			if (hit.effect == EffectID)
			{
				m_limitBurstHealVal = hit.num0;
				break;
			}
		}
	}

	//-------------------------------------------------------------------------

	public override void OnEnter(IState prev_state)
	{
		base.OnEnter(prev_state);

		// Both the recast timer and the action-skill branch below read this table entry.
		var actionSkillTable = ActionSkillTable.Datas[this.skillId];

		// player is null when the owner is not a Player.
		player = owner as Player;

		// スキルリキャスト時間の開始
		if (null != player)
		{
			// Copies this action's charge values onto the player, then starts the recast from the
			// skill table entry.
			player.ActionUpRate        = this.ActionUpRate;
			player.ActionUpRateToTheEnd= this.ActionUpRateToTheEnd;
			player.ActionChargeMode    = this.ActionChargeMode;
			player.SetSkillRecastTime( actionSkillTable );


			// 次回ローリング発動フラグを解除
			var uc = player.controller as UserController;
			// Clears a queued roll; owners whose controller is not a UserController skip this.
			if(uc != null) uc.IsInvokeNextRolling = false;
		}

		// 攻撃ごとにボイスを再生
		if (actionSkillTable.IsActionSkill())
		{
			// Defaults to true; setting PlaySkillVoice false silences the skill voice only, not
			// the charge effects.
			if ( PlaySkillVoice ) {
				if (null != player)
				{
					player.PlayVoice(SoundManager.VoiceType.Skill);
				}
				else
				{
					owner.PlayVoice(SoundManager.VoiceType.Skill);
				}
			}

			// A charge effect needs ActionUpRateToTheEnd above zero plus a weapon-specific mode:
			// Sword, RiderLance and RuneSaber accept any mode except -1, Glove, Spear, Rod and
			// DoubleSword only mode 2, and Axe, Bow and Berserker choose the effect from the mode.
			switch(player.EquipWeapon.type) {
			case Refer.WeaponType.Sword:
				if (-1 != ActionChargeMode && 0.0f < ActionUpRateToTheEnd) {
					player.PlayEffect(EffectManager.Effect.ChargeActionAttack1, player.name, Vector3.zero);
				}
				break;

			case Refer.WeaponType.Glove:
				if (2 == ActionChargeMode && 0.0f < ActionUpRateToTheEnd) {
					player.PlayEffect(EffectManager.Effect.ChargeActionAttack1, player.name, Vector3.zero);
				}
				break;

			case Refer.WeaponType.Axe:
				if (-1 != ActionChargeMode && 0.0f < ActionUpRateToTheEnd) {
					// Modes 0, 1 and 2 map to ChargeActionAttack1, 2 and 3; other modes play
					// nothing.
					switch(ActionChargeMode) {
					case 0:
						player.PlayEffect(EffectManager.Effect.ChargeActionAttack1, player.name, Vector3.zero);
						break;
					case 1:
						player.PlayEffect(EffectManager.Effect.ChargeActionAttack2, player.name, Vector3.zero);
						break;
					case 2:
						player.PlayEffect(EffectManager.Effect.ChargeActionAttack3, player.name, Vector3.zero);
						break;
					}
				}
				break;

			case Refer.WeaponType.Spear:
				if (2 == ActionChargeMode && 0.0f < ActionUpRateToTheEnd) {
					player.PlayEffect(EffectManager.Effect.ChargeActionAttack1, player.name, Vector3.zero);
				}
				break;

			case Refer.WeaponType.Rod:
				if (2 == ActionChargeMode && 0.0f < ActionUpRateToTheEnd) {
					player.PlayEffect(EffectManager.Effect.ChargeActionAttack1, player.name, Vector3.zero);
				}
				break;

			case Refer.WeaponType.Bow:
				if (-1 != ActionChargeMode && 0.0f < ActionUpRateToTheEnd) {
					// Modes 0 to 3 map to ChargeActionAttack0 to 3, and mode 4 reuses
					// ChargeActionAttack3.
					switch(ActionChargeMode) {
					case 0:
						player.PlayEffect(EffectManager.Effect.ChargeActionAttack0, player.name, Vector3.zero);
						break;
					case 1:
						player.PlayEffect(EffectManager.Effect.ChargeActionAttack1, player.name, Vector3.zero);
						break;
					case 2:
						player.PlayEffect(EffectManager.Effect.ChargeActionAttack2, player.name, Vector3.zero);
						break;
					case 3:
						player.PlayEffect(EffectManager.Effect.ChargeActionAttack3, player.name, Vector3.zero);
						break;
					case 4:
						player.PlayEffect(EffectManager.Effect.ChargeActionAttack3, player.name, Vector3.zero);
						break;
					}
				}
				break;

			case Refer.WeaponType.DoubleSword:
				if (2 == ActionChargeMode && 0.0f < ActionUpRateToTheEnd) {
					player.PlayEffect(EffectManager.Effect.ChargeActionAttack1, player.name, Vector3.zero);
				}
				break;

			case Refer.WeaponType.RiderLance:
				if (-1 != ActionChargeMode && 0.0f < ActionUpRateToTheEnd) {
					player.PlayEffect(EffectManager.Effect.ChargeActionAttack1, player.name, Vector3.zero);
				}
				break;

			case Refer.WeaponType.Berserker:
				if (-1 != ActionChargeMode && 0.0f < ActionUpRateToTheEnd) {
					// Modes 0 to 3 map one to one onto ChargeActionAttack0 to 3.
					switch(ActionChargeMode) {
					case 0:
						player.PlayEffect(EffectManager.Effect.ChargeActionAttack0, player.name, Vector3.zero);
						break;
					case 1:
						player.PlayEffect(EffectManager.Effect.ChargeActionAttack1, player.name, Vector3.zero);
						break;
					case 2:
						player.PlayEffect(EffectManager.Effect.ChargeActionAttack2, player.name, Vector3.zero);
						break;
					case 3:
						player.PlayEffect(EffectManager.Effect.ChargeActionAttack3, player.name, Vector3.zero);
						break;
					}
				}
				break;

			case Refer.WeaponType.RuneSaber:
				if (-1 != ActionChargeMode && 0.0f < ActionUpRateToTheEnd) {
					player.PlayEffect(EffectManager.Effect.ChargeActionAttack1, player.name, Vector3.zero);
				}
				break;

			default:
				break;
			}
		}
		// ゲージ技の場合にランダムアタックボイス
		else if (Random.Range(0, 100) < 10) {
			// The int overload of Random.Range excludes its upper bound, so the roll above gives 0
			// to 99 and only 0 to 9 pass, a 10% chance. The second roll picks Attack2 for 50 to 99
			// and Attack1 for 0 to 49.
			SoundManager.VoiceType[] voices = { SoundManager.VoiceType.Attack1, SoundManager.VoiceType.Attack2 };
			owner.PlayVoice(voices[Random.Range(0, 100) >= 50 ? 1 : 0]);
		}

		// Bow and Rod keep IsFirstAttack; every other weapon clears it on entering an action.
		switch (player.EquipWeapon.type) {
		case Refer.WeaponType.Bow:
		case Refer.WeaponType.Rod:
			break;

		default:
			player.IsFirstAttack = false;
			break;
		}
		

		if (FunnelAttackEnable) {

			{
				// Only one of ShadowCloneFunnel or ShadowCloneFunnelDownClear attacks: the second
				// is tried just when the first status is absent.
				var st = player.GetStatus(Refer.Status.ShadowCloneFunnel) as CharacterStatusShadowCloneFunnel;
				if ( null != st ) {
					st.Attack(skillId, SkillType);
				}
				else
				{
					st = player.GetStatus(Refer.Status.ShadowCloneFunnelDownClear) as CharacterStatusShadowCloneFunnelDownClear;
					if ( null != st ) {
						st.Attack(skillId, SkillType);
					}
				}
			}

			{
				// The Revise status attacks independently of the two above.
				var st = player.GetStatus(Refer.Status.ShadowCloneFunnelRevise) as CharacterStatusShadowCloneFunnelRevise;
				if ( null != st ) {
					st.Attack(skillId, SkillType);
				}
			}

			// Only the first stand status found in STAND_STATUS attacks; this Attack takes
			// SkillType before skillId.
			for( int i = 0, max = Player.STAND_STATUS.Length; i < max; ++i )
			{
				var st = player.GetStatus(Player.STAND_STATUS[i]) as CharacterStatusShadowCloneStand;
				if ( null != st ) {
					st.Attack(SkillType, skillId);
					break;
				}
			}
			var hasCha = (actionChargeMode > -1);
			{
				var st = player.GetStatus(Refer.Status.ChargeAndGuardStand) as CharacterStatusGuardInStand;
				if ( null != st ) {
					// A charged normal action plants a Plot guard and an action skill keeps a
					// guard tied to skillId; an uncharged normal action does neither.
					if ( SkillType == SKILL_TYPE.CHARA_ACTION_NORMAL && hasCha ) {
						st.Guard(CharacterStatusGuardInStand.Type.Plot);
					}
					// アクション攻撃時、継続防護
					else if ( SkillType == SKILL_TYPE.CHARA_ACTION_SKIL ) {
						st.Guard(CharacterStatusGuardInStand.Type.Keep, skillId);
					}
				}
			}
		}

		// 協力プレイのパペットでなければ乱数を生成
		if (!Singleton<CoopManager>.IsValid() || !Singleton<CoopManager>.I.IsCoop || !owner.IsPuppet) {

			// Skipped only when coop is active and the owner is a puppet, which keeps the value
			// already held. The int overload excludes the upper bound, giving 0 to int.MaxValue-2.
			RandomValue = Random.Range(0, int.MaxValue-1);
		}

	}

	/// <summary> アクチュアル全体回数制限アクションに設定されているかどうか </summary>
	public bool IsBurstGaugeLimited()
	{
		// A limit of 0 and the default -1 both count as unlimited.
		return (m_limitBurstHealVal > 0);
	}

	/// <summary> アクチュアル全体回数制限アクションの残り許容範囲取得 </summary>
	/// <returns> 残り回数が枯渇して0以下だったら 0 を返す </returns>
	public int GetBurstGaugeLimit()
	{
		// Example: limit 100 and total 30 give 70; a total of 120 gives -20, clamped to 0.
		return Mathf.Max(0, m_limitBurstHealVal - m_totalBurstHealVal);
	}

	/// <summary> アクチュアル全体回数制限アクションの消費回数カウント用 </summary>
	public void AddTotalBurstHealVal(int gaugeVal)
	{
		// Adds without clamping; once the total passes the limit, GetBurstGaugeLimit reports 0.
		m_totalBurstHealVal += gaugeVal;
	}

	//-------------------------------------------------------------------------
	public override void OnExit(IState next_state)
	{
		base.OnExit(next_state);

		// 直前に使用されたスキルIDを記録
		var ps = next_state as PlayerStateAction;
		if ( null != ps )
		{
			// Only a next state that is itself a PlayerStateAction receives this id.
			ps.PrevActionSkillId = this.SkillId;
		}
	}

	/// <summary> ボタン押した瞬間から強制修正処理をかける関数 </summary>
	protected override void ForceExecFunction()
	{
		base.ForceExecFunction();
		CharacterStateAction.Action forceAction = null;
		// Looks in every action for the last ChaingeSubWeaponType or ChaingeSubWeaponType2 call;
		// an action with a null aot ends the method at once, so nothing is re-executed even if an
		// earlier action qualified.
		foreach(var a in actions) {
			if (null == a.aot) return;

			var args = a.aot.FindLastFunctionArgs(new string[] { "ChaingeSubWeaponType", "ChaingeSubWeaponType2" });
			if (1 <= args.Count) {
				// Missing trailing args default to orb 0, time 0, force true and charge true; each
				// arg must be a boxed value of exactly the cast type, or unboxing throws
				// InvalidCastException.
				int   id     = (int)args[0];
				int   nextOrb = 2 <= args.Count ? (int)args[1] : 0;
				float time   = 3 <= args.Count ? (float)args[2] : 0.0f;
				var   force  = 4 <= args.Count ? (bool)args[3] : true;
				var   charge = 5 <= args.Count ? (bool)args[4] : true;

				if (0 <= id && player != null) {
					// 現在のオーブレベルを取得
					int currentOrbLvl = player.GetWeaponTypeOrbLevel();

					// The level is read before the change so the comparison sees the old level.
					// Example: level 1 with nextOrb 2 selects this action, nextOrb 1 does not. A
					// later qualifying action replaces an earlier one.
					if (player.ChaingeSubWeaponType(id,
													true,   // ChangeAttackType
													nextOrb,
													time,
													force,
													charge) && player.IsChangingChanger())

						// レベルが上昇する場合
						if (nextOrb > currentOrbLvl)
						{
							forceAction = a;
						}

				}
			}
		}

		if (forceAction != null)
		{
			var execers = forceAction.aot.GetAllExecData();
			foreach (var exe in execers)
			{
				// Re-runs only the ordering actions whose message mentions CreateAngleArea or
				// AttackInsideArea, on the player's object with the executer's stored args.
				if (exe.orderingAction.messageSingleString.Contains("CreateAngleArea")
				 || exe.orderingAction.messageSingleString.Contains("AttackInsideArea")
				   )
				{	
					// 今のレベルで強制修正をかける
					exe.orderingAction.OnExec(player.gameObject, exe.executer.args.ToArray());
				}
			}
		}
	}
}
