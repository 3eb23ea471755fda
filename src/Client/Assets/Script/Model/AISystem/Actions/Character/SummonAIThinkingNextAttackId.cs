/*
 * Decides a summon character's next action by filling an integer output parameter with a skill id
 * or a normal-attack id, and setting two bool parameters: return to idle, and whether the chosen
 * skill helps allies. OnEnter first resolves those parameters and resets both flags. It then reads
 * the owner's usable action skills and sorts each skill's hit data into support patterns. Heal,
 * status recovery, enhance, ally buff and self buff are checked in that order, and the first that
 * finds a valid target supplies the candidates and sets isSupport. Otherwise the candidates are
 * attack skills, or the AI returns to idle if isSupportOnly is set. A forced or support pick takes
 * the best-scoring candidate; any other pick goes through the inherited selection, with a normal
 * attack as the fallback.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AISystem.Actions {
	/// <summary>
	/// The fields isSupport, returnIdleParam and selectSupportSkill are shared between OnEnter and
	/// its helpers during one run, so the helpers depend on InitializeParameter having run first.
	/// </summary>
	[System.Serializable]
	[Category("Character")]
	public class SummonAIThinkingNextAttackId : PlayableAIThinkingNextAttackId {

		/// <summary>
		/// Groups the positions of hit entries (indexes into the first attack's hitDatas list) that
		/// share one SkillPattern. checkOrderNo grows in ascending order because indexes are
		/// appended while the scan moves forward.
		/// </summary>
		protected class CheckSkillParam{
			public SkillPattern skillPattern = SkillPattern.Other;
			public List<int> checkOrderNo = new List<int>();
		}

		/// <summary>
		/// One usable action skill, its table row, and its pattern groups sorted by ascending
		/// pattern value. An empty group list means no support effect was recognised, so the skill
		/// only counts as an attack.
		/// </summary>
		protected class CheckActionSkillData{
			public FriendThinkingNextAttackId.ActionSkill skillData;
			public ActionSkillTable.Data tableData;
			public List<CheckSkillParam> chackSkillParamList = new List<CheckSkillParam>();
		}

		/// <summary>
		/// The numeric values set the priority: both sorts order ascending, so HealTeam (0) comes
		/// first and Other (12) last. Changing a value changes which skill and which group are
		/// considered first.
		/// </summary>
		protected enum SkillPattern{
			HealTeam			=  0,	//味方全体回復
			HealWithoutMyself	=  1,	//回復(味方のみ)
			HealMyself			=  2,	//回復(自己のみ)
			EnhanceTeam			=  3,	//味方全体強化
			EnhanceWithoutMyself=  4,	//強化(味方のみ)
			EnhanceMyself		=  5,	//強化(自己のみ)
			StatusRecoveryTeam	=  6,	//状態回復(味方全体)
			StatusRecoveryWithoutMyself = 7, //状態回復(味方のみ)
			StatusRecoveryMyself= 8,	//状態回復（自身のみ）
			BuffTeam			=  9,	//味方全体バフ
			BuffWithoutMyself	= 10,	//バフ(味方のみ)
			BuffMyself			= 11,	//バフ(自己のみ)
			Other				= 12,	//上記合致しない行動
		}

		/// <summary>
		/// Slot 1 is read before slot 0, so its entry is appended first, before the pattern sort
		/// runs.
		/// </summary>
		protected static readonly int[] CHECK_SKILL_SLOT		= {1, 0};			// 確認するアクションスキルスロット
		/// <summary>
		/// The comparison is strict, so a character at exactly 0.7 of their HP is still a heal
		/// target and one at 0.71 is not.
		/// </summary>
		protected static readonly float HP_HEAL_RATE			= 0.7f;				// 残りHPがこの割合以下なら回復
		/// <summary>
		/// An orchestra buff with less than this much timer left fails IsEnableBuffCondition.
		/// </summary>
		protected static readonly float ORCHESTRA_TIME_LIMIT	= 5f;				// オーケストラバフ猶予時間

		/// <summary>
		/// Cleared at the start of each GetEnableActionSkillList call and set only when one of the
		/// five support checks succeeds. OnEnter reads it to choose the scored pick.
		/// </summary>
		protected bool	isSupport;					//このAIの行動が援護系かを格納
		/// <summary>
		/// When set and no support check succeeds, the AI sets the return-idle flag instead of
		/// considering attack skills.
		/// </summary>
		public	bool	isSupportOnly;				//援護のみを使用するAIフラグ
		/// <summary>
		/// When set, the best-scoring candidate is always used, and an empty candidate list makes
		/// the AI go idle rather than attack normally.
		/// </summary>
		public bool		isForcePlaySkill;			//必ず使用するAIフラグ

		// 所持している行動パターンに「帰る」が含まれているか確認するパラメータのパス
		[StoreParameterAttribute(true, typeof(BoolParameter))]
		public string returnIdleParamater;
		/// <summary>
		/// Resolved from returnIdleParamater on first use and cached for later runs.
		/// </summary>
		protected BoolParameter returnIdleParam;

		[StoreParameterAttribute(true, typeof(BoolParameter))]
		public string selectSupportSkillParamater;
		/// <summary>
		/// Resolved from selectSupportSkillParamater on first use and cached. It receives the
		/// result of IsSupportFriendsSkill whenever a skill is chosen.
		/// </summary>
		protected BoolParameter selectSupportSkill;

		/// <summary>
		/// Every path ends in Finish(), including the early exits. On those exits, flags already
		/// written by InitializeParameter or GetEnableActionSkillList keep their values.
		/// </summary>
		public override void OnEnter() {
			//パラメータ初期化確認
			if(!InitializeParameter()) {
				Finish();
				return;
			}

			// プレイヤー取得
			Player p = GetOwnerPlayer();
			if(p == null) {
				Finish();
				return;
			}

			//使用できる行動スキルリスト取得
			List<CheckActionSkillData> checkList = CreateSelectableActionSkillList(p);

			//使用できる行動リスト生成
			List<FriendThinkingNextAttackId.ActionSkill> skillLs = GetEnableActionSkillList(checkList);
			// A null list happens only on the support-only path, where returnIdleParam has already
			// been set to true.
			if(skillLs == null) {
				Finish();
				return;
			}

			// If a support category matched, the candidates are only that category's skills, and
			// they are ranked by score instead of going through GetNextActionSkill.
			if(isForcePlaySkill || isSupport) {
				FriendThinkingNextAttackId.ActionSkill forcePlaySkill = GetForcePlayActionSkill(skillLs);
				if(forcePlaySkill != null) {
					// 選択されたスキルが援護系かを格納
					selectSupportSkill.Value = IsSupportFriendsSkill(checkList, forcePlaySkill);
					// 行動スキルを決定
					SetupSkill(intParam, ActionSkillTable.Datas[forcePlaySkill.id].skillId);
				}else {
					// An empty list means idle for a forced AI; otherwise the combo-based normal
					// attack is used.
					if(isForcePlaySkill) {
						// 待機行動を行う
						returnIdleParam.Value = true;
					}else {
						// 通常行動を設定する
						SetupNormalAttack(intParam, p.GetNormalAttackSkillId(GetComboNum(p)));
					}
				}
			}else {
				//行動スキル選択
				FriendThinkingNextAttackId.ActionSkill skillData = GetNextActionSkill(skillLs);
				// Both the selection and the attack check are inherited. If either gives nothing
				// usable, the normal attack for the current combo count is set.
				if(skillData != null && CanAttackActionSkill(p, skillData)) {
					// 選択されたスキルが援護系かを格納
					selectSupportSkill.Value = IsSupportFriendsSkill(checkList, skillData);
					//行動スキルを決定
					SetupSkill(intParam, ActionSkillTable.Datas[skillData.id].skillId);
				}else {
					// 通常行動を設定する
					SetupNormalAttack(intParam, p.GetNormalAttackSkillId(GetComboNum(p)));
				}
			}

			//AI思考終了
			Finish();
		}

		//パラメータ初期化チェック
		protected bool InitializeParameter() {
			// The output int parameter is checked first, then the two flags. A missing parameter,
			// or one of the wrong type, makes OnEnter finish without choosing an action.
			BaseParameter param;
			// 出力変数が無ければ、中断
			param = owner.GetParameter(outputIntParameter);
			if(param == null) { return false; }
			// An "as" cast returns null when the parameter is of another type, and this is treated
			// the same as a missing parameter.
			intParam = param as IntParameter;
			if(intParam == null) { return false; }

			// 帰るチェック
			if(InitializeReturnIdleFlagValue()) {
				returnIdleParam.Value = false;
			}else {
				return false;
			}

			// 援護系かチェック
			if(InitializeSelectSupportSkillFlagValue()) {
				selectSupportSkill.Value = false;
			}else {
				return false;
			}
			return true;
		}

		//使用可能な行動スキルのスキルリスト取得
		protected List<FriendThinkingNextAttackId.ActionSkill> GetEnableActionSkillList(List<CheckActionSkillData> skillList) {
			List<FriendThinkingNextAttackId.ActionSkill> enableList = new List<FriendThinkingNextAttackId.ActionSkill>();
			// The else-if chain stops at the first check that returns true, so a heal target beats
			// any buff target. Example: if an ally is below 70% HP and a buff also applies, only
			// the heal skills become candidates.
			isSupport = false;

			// 回復系をリストアップ
			if(CheckHpHealSkill(skillList, ref enableList)) {	
			// 状態回復系をリストアップ
			}else if(CheckStatusRecoverySkill(skillList, ref enableList)) {	
			// 強化系をリストアップ
			}else if(CheckEnhanceSkill(skillList, ref enableList)) {
			// 味方にかけるバフ系をリストアップ
			}else if(CheckBuffFriendsSkill(skillList, ref enableList)) {
			// 自身にかけるバフ系をリストアップ
			}else if(CheckBuffMyselfSkill(skillList, ref enableList)) {	
			}else {
				// 援護のみを使用するAIの場合
				if(isSupportOnly) {
					// 「帰る」を行う
					returnIdleParam.Value = true;
					// Returning null tells OnEnter to finish at once, with the idle flag already
					// set.
					return null;
				}else {
					// 攻撃行動をリストアップ
					CreateAttackActionSkillList(skillList, ref enableList);
				}
				// The attack path leaves isSupport false. The list may be empty if every usable
				// skill is in the heal or reinforcement category.
				return enableList;
			}

			// 回復、状態回復、強化、バフとチェックした場合は援護と判断する
			isSupport = true;
			// Only a check that returned true reaches here. Each such check has added at least one
			// skill, so this list is never empty.
			return enableList;
		}

		//使用できる行動スキルリスト取得
		protected List<CheckActionSkillData> CreateSelectableActionSkillList(Player p) {
			// Holds only skills that are usable now and not banned, from the slots in
			// CHECK_SKILL_SLOT.
			List<CheckActionSkillData> checkActionSkillList = new List<CheckActionSkillData>();

			// 現在使用できるアクションスキルのみ格納
			for (int i=0; i<CHECK_SKILL_SLOT.Length; i++) {
				AddActionSkillList(ref checkActionSkillList, p, CHECK_SKILL_SLOT[i], Player.ActionSkillStatus.Normal);
			}

			//パターンによってソートする
			if(checkActionSkillList.Count > 1) {
				// Skills with no pattern groups sort after all others; the rest compare by their
				// first group, which is already their lowest pattern. Example: A with HealTeam
				// (0), B with BuffMyself (11) and C with no groups end up as A, B, C.
				checkActionSkillList.Sort(delegate(CheckActionSkillData a, CheckActionSkillData b)
              
					{	
					// ソースに値が入ってるか
						if (a.chackSkillParamList.Count == 0 && b.chackSkillParamList.Count == 0) 
						return 0;
					// ターゲットに値が入ってるか
						if (a.chackSkillParamList.Count == 0)
						return 1;
					// ソースに値が入ってるか
						if (b.chackSkillParamList.Count == 0)
						return -1;

						return a.chackSkillParamList[0].skillPattern.CompareTo(b.chackSkillParamList[0].skillPattern);
					});
			}
			return checkActionSkillList;
		}

		// アクションスキルの行動スキル追加
		private CheckActionSkillData AddActionSkillList(ref List<CheckActionSkillData> checkActionSkillList, Player p, int slotNo, Player.ActionSkillStatus slotStatus) {
			// Only the slot's skill in the Normal status is read; an empty slot adds nothing.
			ActionSkillTable.Data data = p.GetActionSkillData(slotNo, slotStatus);

			// 行動スキルが無ければ中断
			if(data == null) { return null; }

			// 使用可能かチェック
			if(!IsSkillEnable(p, data.skillId, slotNo) || p.IsSkillBan(slotNo)) { return null; }

			// The candidate keeps a reference to the owner player, which the target checks later
			// use to tell "self" apart from other allies.
			CheckActionSkillData skillParam = new CheckActionSkillData();
			skillParam.tableData = data;
			skillParam.skillData = new FriendThinkingNextAttackId.ActionSkill();
			skillParam.skillData.id = data.skillId;
			skillParam.skillData.player = p;

			//コンボ用の攻撃IDを取得
			int atkId = ActionSkillTable.Datas[skillParam.tableData.skillId].attackIds[0];

			// 参照しやすいように攻撃判定を格納キャッシュ
			List<AttackTable.HitData> hitDatas = AttackTable.Datas[atkId].hitDatas;

			int hitDataLength = hitDatas.Count;
			//アクションスキル独自効果再チェック防止用
			List<int> effectHitDataList = new List<int>(); 
			// These are reused on every pass of the hit loop; only the pattern is set again on
			// each pass.
			SkillPattern attackCollisionPattern	= SkillPattern.Other;
			int checkSkillListLength 			= 0;
			bool isFindList						 = false;

			//攻撃判定をチェック
			for(int j = 0; j < hitDataLength; j++) {
				//対象スキルが複数回重複して格納しないようにチェックリストに格納
				if(hitDatas[j].effect == (int)Refer.Status.Resurrection) {
					// statVal1 of a Resurrection hit is recorded as the index of another hit to
					// skip. If it equals the current index, that hit is skipped as well.
					effectHitDataList.Add(hitDatas[j].statVal1);
				//対象スキルが複数回重複して格納しないようにチェックリストに格納(相対値指定ver)
				}else if(hitDatas[j].effect == (int)Refer.Status.ShadowCloneBuff_Relative){
					// Marks the next num2 hits after this one for skipping. Example: at j=4 with
					// num2=2, indexes 5 and 6 are skipped.
					for (int k = 1; k <= hitDatas[j].num2; k++) {
						effectHitDataList.Add(j+k);
					}
				}

				//対象スキルが複数回重複して格納しないようにチェックリストに格納
				if (effectHitDataList.Count > 0 && effectHitDataList.Contains(j)) {
					// Skipped hits join no group, so they never influence targeting or buff
					// checks.
					continue;
				}

				// 強化カテゴリのスキルは強化として扱う
				if(skillParam.tableData.category == Refer.ActionSkillCategory.Reinforcement) {
					if (!IsReinforcementEffectId(hitDatas[j], skillParam.skillData.player)) {
						continue;
					}
					// Target value 1 maps to the Myself pattern, 2 to Team and 3 to WithoutMyself.
					// Any other target value drops the hit. The same mapping is used in every
					// branch below.
					if(hitDatas[j].target == 1) {
						attackCollisionPattern = SkillPattern.EnhanceMyself;
					}else if(hitDatas[j].target == 2){
						attackCollisionPattern = SkillPattern.EnhanceTeam;				
					}else if(hitDatas[j].target == 3){
						attackCollisionPattern = SkillPattern.EnhanceWithoutMyself;				
					}else { continue; }
				}	else if(IsHealAttackCollision(hitDatas[j])) {
					if(hitDatas[j].target == 1) {
						attackCollisionPattern = SkillPattern.HealMyself;
					}else if(hitDatas[j].target == 2){
						attackCollisionPattern = SkillPattern.HealTeam;				
					}else if(hitDatas[j].target == 3){
						attackCollisionPattern = SkillPattern.HealWithoutMyself;				
					}else { continue; }
				}else if(IsStatusRecoveryAttackCollision(hitDatas[j])) {
					if(hitDatas[j].target == 1) {
						attackCollisionPattern = SkillPattern.StatusRecoveryMyself;
					}else if(hitDatas[j].target == 2){
						attackCollisionPattern = SkillPattern.StatusRecoveryTeam;				
					}else if(hitDatas[j].target == 3){
						attackCollisionPattern = SkillPattern.StatusRecoveryWithoutMyself;				
					}else { continue; }
				}else if(IsReinforcementEffectId(hitDatas[j], skillParam.skillData.player)) {
					if(hitDatas[j].target == 1) {
						attackCollisionPattern = SkillPattern.BuffMyself;
					}else if(hitDatas[j].target == 2){
						attackCollisionPattern = SkillPattern.BuffTeam;				
					}else if(hitDatas[j].target == 3){
						attackCollisionPattern = SkillPattern.BuffWithoutMyself;				
					}else { continue; }
				}else { continue; }

				// 攻撃判定リストに同じパターンが既にあれば格納
				checkSkillListLength = skillParam.chackSkillParamList.Count;
				// Despite the name, true means no group with this pattern exists yet, so a new
				// group has to be created.
				isFindList = true;
				for (int k = 0; k < checkSkillListLength; k++) {
					if(skillParam.chackSkillParamList[k].skillPattern == attackCollisionPattern){
						// Hits with the same pattern share one group, so a skill has at most one
						// group per pattern.
						skillParam.chackSkillParamList[k].checkOrderNo.Add(j);
						isFindList = false;
						break;
					}
				}

				// 攻撃判定リストにないので追加
				if(isFindList){
					CheckSkillParam param 		= new CheckSkillParam();
					param.skillPattern 			= attackCollisionPattern;
					param.checkOrderNo.Add(j);
					skillParam.chackSkillParamList.Add(param);
				}
			}

			//検索したパターンから優先的に発動するようにソート
			if(skillParam.chackSkillParamList.Count > 1) {
				// After this sort, group [0] holds the highest-priority pattern, which the outer
				// sort in CreateSelectableActionSkillList relies on.
				skillParam.chackSkillParamList.Sort(delegate(CheckSkillParam a, CheckSkillParam b)
					{	return a.skillPattern.CompareTo(b.skillPattern);});
			}

			// The entry is added even when it has no groups, so attack-only skills stay available
			// to CreateAttackActionSkillList.
			checkActionSkillList.Add(skillParam);

			return skillParam;
		}

		// 回復を行う対象として有効かどうかを判定
		protected bool IsEnableHeal(Character chara) {

			// 瀕死なら無効
			if(chara.IsDead()) { return false; }

			// 回復不可ならHP 回復値の低下を受けているならHP回復不可
			if(!chara.CanHeal()) { return false; }

			// 回復禁止の状態なら回復を行わないので無効とする
			CharacterStatusDebuffHealEnhanceBlock block = chara.GetStatus(Refer.Status.DebuffHealEnhanceBlock) as CharacterStatusDebuffHealEnhanceBlock;
			// A heal block counts only when the status object reports that it blocks healing.
			if(block != null && block.BlockableHeal()) { return false; }

			//  回復を行わないフラグがついてるか(他ハンデキャップパラメータがついている場合HP回復効果が反転するのでチャックしない)
			var character = chara as Player;
			// Only Player characters carry handicapParam. A "no HP recovery" handicap, or any
			// reverse-heal setting, rules the character out.
			if(character != null && character.handicapParam != null) { 
				if(character.handicapParam.IsHandicapNotHpRecover || character.handicapParam.ReverseHeal != null) { return false; }				
			}

			//Hpが所定の割合以上なら回復を行わない
			if(chara.HpRate > HP_HEAL_RATE) { return false; }

			// Example: a living, healable character with no block and an HpRate of 0.5 passes,
			// because 0.5 is not above 0.7.
			return true;
		}
		
		//HP回復スキルのチェック
		protected bool CheckHpHealSkill(List<CheckActionSkillData> checklist, ref List<FriendThinkingNextAttackId.ActionSkill> skillList) {
			// For each usable skill and each of its heal groups, the skill is appended once that
			// group finds a valid target. A skill with several heal groups can therefore be
			// appended once for each group that matches.
			bool isSkillAdd 		= false;
			int skillListLength		= checklist.Count;
			int checkSkillLength	= 0;

			// 友人一覧取得
			List<Character> friends = Singleton<CharacterManager>.I.GetActiveFriends();
			int friendCount = friends.Count;

			//使用できるアクションスキルの中に、回復対象が存在するかをチェック
			for (int i = 0; i < skillListLength; i++) {
				checkSkillLength = checklist[i].chackSkillParamList.Count;
				for (int j = 0; j < checkSkillLength; j++) {
				//HPが最大以下のキャラがいるかチェック
				//味方全体回復
					if(checklist[i].chackSkillParamList[j].skillPattern == SkillPattern.HealTeam) {
						for (int k = 0; k < friendCount; k++) {
							if(IsEnableHeal(friends[k])) {
								// The break stops at the first valid target, since one target is
								// enough for the skill to qualify.
								skillList.Add(checklist[i].skillData);
								isSkillAdd = true;
								break;
							}
						}
					//回復(味方のみ)
					}else if(checklist[i].chackSkillParamList[j].skillPattern == SkillPattern.HealWithoutMyself){
						for (int k = 0; k < friendCount; k++) {
							if(friends[k] == checklist[i].skillData.player) {
								continue;
							}

							if(IsEnableHeal(friends[k])) {
								skillList.Add(checklist[i].skillData);
								isSkillAdd = true;
								break;
							}
						}
					//回復(自分のみ)
					}else if(checklist[i].chackSkillParamList[j].skillPattern == SkillPattern.HealMyself){
						// A Myself pattern only tests the owner player stored on the candidate.
						if (IsEnableHeal(checklist[i].skillData.player)) {
							skillList.Add(checklist[i].skillData);
							isSkillAdd = true;
						}
					}
				}
			}
			return isSkillAdd;
		}

		//強化(味方状態保護以外)
		public bool IsReinforcementEffectId(AttackTable.HitData hitData, Player p) {
			// The first switch accepts these statuses whatever their effect value.
			// ShadowCloneStand and the two skill-count statuses have their own conditions.
			var statusID = (Refer.Status)hitData.effect;

			// 効果値に関わらず判定する状態
			switch(statusID) {
			case Refer.Status.AttackInsideRectField:
			case Refer.Status.ShadowCloneAutoStand:
			case Refer.Status.ShootBulletField:
			case Refer.Status.ShadowCloneLongAtkStand:
			case Refer.Status.StatusKillerAdd:
			case Refer.Status.AtkUpDependOnHp:
			case Refer.Status.SpDamageBarrier:
			case Refer.Status.MonsterRegen:
			case Refer.Status.DefenceChangeDamageBarrier:
			case Refer.Status.AttackRect:
			case Refer.Status.ShadowCloneFunnelCharge:
			case Refer.Status.AttackInChargeStand:
			case Refer.Status.ShootBulletLevelup:
			case Refer.Status.ChargeShootBullet:
			case Refer.Status.ShadowCloneRound:
			case Refer.Status.SimpleRegen:
			case Refer.Status.SimpleSPRegen:
			case Refer.Status.ShadowCloneChase:
			case Refer.Status.CounterAttackBuff:
			case Refer.Status.Absorption:
			case Refer.Status.GenericAbsorption:
			case Refer.Status.ShadowCloneFunnelAuto:
			case Refer.Status.ShootVarietyBulletLevelup:
			case Refer.Status.AttackInAtkChargeStand:
			case Refer.Status.ShootInAtkChargeStand:
			case Refer.Status.Immortal:
			case Refer.Status.ChargeAndAutoShootStand:
			case Refer.Status.BerserkGaugeUpBuff:
			case Refer.Status.SpMax:
			case Refer.Status.ChargeAndGuardStand:
			case Refer.Status.ChainChaseStand:
			case Refer.Status.ShootInChargeStand:
			case Refer.Status.SkillBall:
			case Refer.Status.TerrainEffect:
			case Refer.Status.ElementDamageCut:
			case Refer.Status.PartyRegen:
			case Refer.Status.PartySPRegen:
			case Refer.Status.RoundBullet:
			case Refer.Status.SummonsMonster:
			case Refer.Status.DamageBarrierHeal:
			case Refer.Status.TreasureHunting:
			case Refer.Status.Regen:
			case Refer.Status.ElementDamageUp:
			case Refer.Status.AtkUpTimes:
			case Refer.Status.AttackInsideField:
			case Refer.Status.ShadowCloneFunnelAutoDownClear:
			case Refer.Status.ShadowCloneFunnelRevise:
			case Refer.Status.ShadowCloneOrbStand:
			case Refer.Status.AutoMode:
			case Refer.Status.SpUnreduced:
			case Refer.Status.ChargeAndAutoAttackAlma:
			case Refer.Status.SongDiffuser:
			case Refer.Status.AttackInsideStepUpField:
				return true;
			case Refer.Status.ShadowCloneStand:       // 影分身(着地)
				// 既に着地系の状態にあるなら無効
				for(int i = 0, max = Player.STAND_STATUS.Length; i < max; i++) {
					// If any status listed in Player.STAND_STATUS is already present as a
					// shadow-clone stand, another stand is not counted as an enhancement.
					if((p.GetStatus(Player.STAND_STATUS[i]) as CharacterStatusShadowCloneStand) != null) { return false; }
				}
				return true;
			case Refer.Status.SkillAtkUpTimes:      // スキル使用回数分攻撃力上昇
			case Refer.Status.SkillSpDownTimes:     // スキル使用回数分SP消費減少
				// These two count unless num0 equals 1.
				return hitData.num0 != 1;
			}

			// 効果値が設定されているなら無効
			if(hitData.value != 0) { return false; }

			// Only reached with an effect value of 0; any other value has already returned false.
			switch(statusID) {
			case Refer.Status.RevengeBarrier:
			case Refer.Status.OrchestraBuff:
			case Refer.Status.OrchestraAtkBuff:
			case Refer.Status.OrchestraDefBuff:
			case Refer.Status.OrchestraSpeedBuff:
			case Refer.Status.OrchestraAtkSpeedBuff:
			case Refer.Status.OrchestraDamageCutBuff:
			case Refer.Status.ShadowCloneFunnel:
			case Refer.Status.Resurrection:
			case Refer.Status.Transform:
			case Refer.Status.StatusBarrier:
			case Refer.Status.MentalConcentration:
			case Refer.Status.ChangeNormalAttack:
			case Refer.Status.RaceRevengeBarrier:
			case Refer.Status.SuperParamUp:
			case Refer.Status.NormalAttackDamageUp:
			case Refer.Status.DamageBarrierLongRange:
			case Refer.Status.AccumulationDamageBarrier:
			case Refer.Status.SprUpBuff:
			case Refer.Status.CriticalUpBuff:
			case Refer.Status.ShowEnemyRegist:
			case Refer.Status.AttackDrain:
			case Refer.Status.Smart:
			case Refer.Status.DamageCut:
			case Refer.Status.ShadowClone:
			case Refer.Status.ElementUp:
			case Refer.Status.AttackSpeedUp:
			case Refer.Status.MentalUpsage:
			case Refer.Status.NogateAttackBarrier:
			case Refer.Status.ShieldLevelBuff:
			case Refer.Status.DamageBarrierOfDefence:
			case Refer.Status.AbnormalAcumulationGrant:
			case Refer.Status.DamageBarrier:
			case Refer.Status.HealUp:
			case Refer.Status.RaceKillerAdd:
			case Refer.Status.AtkUp:
			case Refer.Status.DefUp:
			case Refer.Status.HitUp:
			case Refer.Status.DamageDown:
			case Refer.Status.DamageReflection:
			case Refer.Status.Stealth:
			case Refer.Status.MultiBuff:
			case Refer.Status.ModeChange:
			case Refer.Status.DoubleSwordPursuitSuccessBuff:
			case Refer.Status.FlyBuff:
			case Refer.Status.CarryingStyleChange:
			case Refer.Status.ShieldGuard:
			case Refer.Status.DebuffGrant:
			case Refer.Status.BulletCloneFunnel:
			case Refer.Status.ShadowCloneFunnelDownClear:
			case Refer.Status.ChangeSubWeaponType:
			case Refer.Status.SpecialStatusUp:
			case Refer.Status.MentalConcentrationLv2:
			case Refer.Status.StatusDownBarrier:
				return true;
			case Refer.Status.ReduceChargeTimeBuff:
				// Counts only when num1 is positive.
				return hitData.num1 > 0;
			case Refer.Status.ForceTarget:
				// ターゲットがいる場合のみ有効
				return p.targetObject != null;
			case Refer.Status.SpeedUp:
				// Counts only when num1 is above 5: 6 passes and 5 does not.
				return hitData.num1 > 5;
			default:
				return false;
			}
		}

		// 回復攻撃判定かどうかを判別する
		public bool IsHealAttackCollision(AttackTable.HitData hitData) {
			// Only these two statuses count as healing, whatever their values.
			var statusID = (Refer.Status)hitData.effect;
			switch(statusID) {
			case Refer.Status.Heal:
			case Refer.Status.Heal_StageEnemyParam:
				return true;
			default:
				return false;
			}
		}

		// 状態回復攻撃判定かどうかを判別する
		public bool IsStatusRecoveryAttackCollision(AttackTable.HitData hitData) {
			var statusID = (Refer.Status)hitData.effect;
			if(statusID != Refer.Status.StatusRecovery) { return false; }
			// A StatusRecovery hit counts only when num0 is -3; any other num0 is not treated as
			// status recovery.
			return hitData.num0 == -3;
		}

		//強化(バフ)を行う対象として有効かどうかを判定
		protected bool IsEnableBuff(Character chara, Dictionary<int, AttackTable.HitData> checkStatusList) {
			// 瀕死なら無効
			if(chara.IsDead()) { return false; }

			// 強化禁止効果を受けてたら無効
			CharacterStatusDebuffHealEnhanceBlock block = chara.GetStatus(Refer.Status.DebuffHealEnhanceBlock) as CharacterStatusDebuffHealEnhanceBlock;
			// A block counts only when it reports that it blocks enhancement.
			if(block != null && block.BlockableEnhance()) { return false; }

			//味方ステータス状態取得
			CharacterStatus[] characterStatus = chara.GetStatusList();

			//ループ最適化を行うためListにstatusIdとhitDataを格納
			List<int> idList = checkStatusList.Keys.ToList();
			// A Dictionary enumerates Keys and Values in matching order, so index n in both lists
			// refers to the same entry.
			List<AttackTable.HitData> hitDataList = checkStatusList.Values.ToList();

			int statusLength = characterStatus.Length;
			int hitDataLength = checkStatusList.Count;

			// Works as the scan index, and only moves forward when nothing was removed. Example:
			// with ids [A, B, C] where B is blocked, the index stays at 1 after B is removed and
			// then checks C.
			int removeCount = 0;

			//バフ時無視条件チェック
			while(removeCount < hitDataLength) {
				if(IsDisableBuffCondition(chara, idList[removeCount], hitDataList[removeCount])) {
					idList.Remove(idList[removeCount]);
					hitDataList.Remove(hitDataList[removeCount]);
					hitDataLength--;
					continue;
				}
				removeCount++;
			}

			// 格納数が0個なら終了
			if(hitDataLength == 0) { return false; }

			//ステータスバフ条件チェック
			for(int i = 0; i < statusLength; i++) {
				if(characterStatus[i] == null) { continue;}
				for(int j = 0; j < hitDataLength; j++) {
					if(idList[j] != characterStatus[i].statusId) {continue; }
					if(IsEnableBuffCondition(chara, idList[j])) {
						idList.Remove(idList[j]);
						hitDataList.Remove(hitDataList[j]);
						hitDataLength --;
						break;
					}else {
						return true;
					}
				}
				// 格納数が0個なら終了
				if(hitDataLength == 0) { return false; }

			}
			// True when at least one candidate buff is not already on the character. Example: for
			// candidates AtkUp and DefUp on a character that already has AtkUp, DefUp remains, so
			// the result is true.
			return hitDataLength > 0;
		}

		// バフ条件で使用可能か
		protected bool IsEnableBuffCondition(Character chara, int statusId) {
			// オーケストラバフの場合は特別な条件が必要
			if(statusId == (int)Refer.Status.OrchestraBuff) {
				// An orchestra buff counts as already applied only when it exists, its point value
				// is at least 100 and its timer is at least ORCHESTRA_TIME_LIMIT. Every other
				// status counts as applied whenever it is present.
				var buff = chara.GetStatus(Refer.Status.OrchestraBuff) as CharacterStatusOrchestraBuff;
				// オーケストラ持ちではないので無効
				if(buff == null) { return false; }
				// 合奏ポイントが満タンでないなら無効
				if(buff.parameter.OrchestraPoint < 100) { return false; }
				// バフ時間が規定値以下なら無効
				if(buff.timer < ORCHESTRA_TIME_LIMIT) { return false; } 

				return true;
			}
			return true;
		}

		// バフ無視条件を満たしてるか
		protected bool IsDisableBuffCondition(Character chara, int statusId, AttackTable.HitData hitData) {

			// 効果対象の状態異常になっているなら無効
			if(chara.IsBlockStatus((Refer.Status)hitData.effect)) { return true; }

			// 復活時に復活回数が対象キャラの復活回数と同じだったら無効
			if(statusId == (int)Refer.Status.Resurrection && //復活
				chara.ResurrectionCount >= CharacterStatusResurrection.GetResurrectionCount(hitData)) {
				// Resurrection is dropped once the character's ResurrectionCount has reached the
				// count taken from the hit data.
				return true;
			}

			return false;
		}

		// effectIdをstatusIdに適したものに変換する
		protected int ConvertEffectToStatusId(int effectId) {

			// Merges related effects into one status id, so that they collapse to a single key in
			// CheckBuffSkill's dictionary and match the ids found on characters.
			switch(effectId) {
			// コンバーターは対応するパラメータ上昇にまとめる
			case (int)Refer.Status.AtkUpByEnemyHealthConverter_100:
				return (int) Refer.Status.AtkUp;
			case (int)Refer.Status.SpeedUpByEnemyHealthConverter_100:
				return (int) Refer.Status.SpeedUp;
				// オーケストラバフ以下の場合はオーケストラバフにまとめる
			case (int)Refer.Status.OrchestraAtkBuff:
			case (int)Refer.Status.OrchestraDefBuff:
			case (int)Refer.Status.OrchestraSpeedBuff:
			case (int)Refer.Status.OrchestraAtkSpeedBuff:
			case (int)Refer.Status.OrchestraDamageCutBuff:
				return (int)Refer.Status.OrchestraBuff;
			}
			return effectId;
		}

		// 指定したタイプのバフ系をリストアップ
		protected bool CheckBuffSkill(
			List<CheckActionSkillData> checklist,
			System.Func<SkillPattern, bool> isIgnoreType,
			bool checkMyself,
			bool checkFriend,
			bool checkWithoutMyself,
			ref List<FriendThinkingNextAttackId.ActionSkill> skillList){
			// isIgnoreType picks which patterns this call looks at. The three flags pick target
			// values 1 (owner only), 2 (all allies) and 3 (allies other than the owner).
			Dictionary<int, AttackTable.HitData> targetList	= new Dictionary<int, AttackTable.HitData>();
			List<FriendThinkingNextAttackId.ActionSkill> skillLs = new List<FriendThinkingNextAttackId.ActionSkill>();
			List<AttackTable.HitData> hitDataList	= null;
			List<Character> friends		= Singleton<CharacterManager>.I.GetActiveFriends();
			int friendCount 			= friends.Count;
			int checkSkillSize 			= checklist.Count;
			int skillParamSize			= 0;
			int hitDataCount			= 0;
			int atkID					= 0;
			bool isSkillAdd				= false;

			// 所持スキルを確認
			for(int i = 0; i < checkSkillSize; i++) {
				skillParamSize 			= checklist[i].chackSkillParamList.Count;

				// パターンを確認
				for(int k = 0; k < skillParamSize; k++) {

					// 無視するタイプならスキップ
					if(isIgnoreType(checklist[i].chackSkillParamList[k].skillPattern)) {
						continue;
					}

					// 攻撃判定取得
					atkID 		= ActionSkillTable.Datas[checklist[i].tableData.skillId].attackIds[0];

					// バフのみに効果のある攻撃判定をチェック
					hitDataList = AttackTable.Datas[atkID].hitDatas;
					hitDataCount 	= checklist[i].chackSkillParamList[k].checkOrderNo.Count;

					// The lambda captures i and k and is called at once within the same iteration,
					// so it always sees the current skill and group.
					System.Action<int, System.Func<Character, bool>> setNextActionSkill = (targetNo, ignoreCase) => {
						targetList.Clear();
						// 対象の攻撃判定を集める
						int statusID = 0;
						for(int j = 0; j < hitDataCount; j++) {
							// Each group already contains hits of a single target value, so only
							// the call whose targetNo matches the group collects anything. The
							// other calls return at the empty check.
							if(hitDataList[checklist[i].chackSkillParamList[k].checkOrderNo[j]].target != targetNo) {
								continue;
							}
							// Hits that convert to the same status id are stored only once, and
							// the first one found is kept.
							statusID = ConvertEffectToStatusId(hitDataList[checklist[i].chackSkillParamList[k].checkOrderNo[j]].effect);
							// 同じステータスIDがあれば無視
							if(!targetList.ContainsKey(statusID)) {
								targetList.Add(statusID, hitDataList[checklist[i].chackSkillParamList[k].checkOrderNo[j]]);
							}
						}

						// 攻撃判定0個なら他行動に影響しないので条件満たす判定ではないと判断 
						if(targetList.Count == 0) { return; }

						// 味方ごとにバフが有効か判定
						for(int j = 0; j < friendCount; j++) {
							// The ignore predicate removes characters that are outside this target
							// scope before the buff test.
							if(ignoreCase(friends[j])) { continue;}
							// The Contains check keeps a skill from being added twice, even when
							// several allies or groups qualify it.
							if(IsEnableBuff(friends[j], targetList) && !skillLs.Contains(checklist[i].skillData)) {
								skillLs.Add(checklist[i].skillData);
								isSkillAdd = true;
							}
						}
					};

					// (自己のみ)
					if(checkMyself) {
						// Target 1 applies only to the owner, so every other character is ignored.
						setNextActionSkill(1, (chara) => { return (chara != checklist[i].skillData.player); });
					}

					// 味方全体
					if(checkFriend) {
						// Target 2 covers all active friends, so no one is ignored.
						setNextActionSkill(2, (chara) => { return (false); });
					}

					// (味方のみ)
					if(checkWithoutMyself) {
						// Target 3 covers allies other than the owner, so only the owner is
						// ignored.
						setNextActionSkill(3, (chara) => { return (chara == checklist[i].skillData.player); });
					}
				}
			}
			// The caller's list is replaced rather than appended to. On failure the caller is left
			// holding a new empty list.
			skillList = skillLs;
			return isSkillAdd;
		}

		// 強化スキルのチェック
		protected bool CheckEnhanceSkill(
			List<CheckActionSkillData> checklist,
			ref List<FriendThinkingNextAttackId.ActionSkill> skillList) {
			// Enhance patterns come only from reinforcement-category skills, and all three target
			// scopes are checked.
			return CheckBuffSkill(checklist, 
				(ptn) => { return (ptn != SkillPattern.EnhanceMyself && ptn != SkillPattern.EnhanceTeam && ptn != SkillPattern.EnhanceWithoutMyself); },
				true, true, true, ref skillList);
		}

		//味方に対する状態異常回復を行う対象として有効かどうかを判定
		protected bool IsEnableStatusRecovery(Character chara, CheckActionSkillData checkSkill) {
			// 瀕死なら無効
			if(chara.IsDead()) { return false; }

			// 対象が状態異常を持つならチェック
			if(chara.HaveBadStatus()) {
				// 攻撃判定取得
				int atkID 		= ActionSkillTable.Datas[checkSkill.tableData.skillId].attackIds[0];
				// 参照しやすいように攻撃判定を格納キャッシュ
				List<AttackTable.HitData> hitDatas = AttackTable.Datas[atkID].hitDatas;
				// The check only needs the skill to hold some qualifying StatusRecovery hit among
				// its groups; which bad status the character has is not compared.
				int skillParamCount = checkSkill.chackSkillParamList.Count;
				int chackOrderCount;
				for(int j = 0; j < skillParamCount; j++) {
					chackOrderCount = checkSkill.chackSkillParamList[j].checkOrderNo.Count;
					// 状態異常回復の攻撃判定が含まれているか
					for(int k = 0; k < chackOrderCount; k++) {
						if(IsStatusRecoveryAttackCollision(hitDatas[checkSkill.chackSkillParamList[j].checkOrderNo[k]])) {
							// 状態異常回復の攻撃判定があるなら有効
							return true;
						}
					}
				}
			}
			// Dead characters and characters without a bad status always give false.
			return false;
		}

		// 状態回復スキルのチェック
		protected bool CheckStatusRecoverySkill(
			List<CheckActionSkillData> checklist,
			ref List<FriendThinkingNextAttackId.ActionSkill> skillList) {
			// Follows the same loop as CheckHpHealSkill, with IsEnableStatusRecovery as the target
			// test. A skill is appended once for each group that finds a target.
			bool isSkillAdd 		= false;
			int skillListLength		= checklist.Count;
			int checkSkillLength	= 0;

			// 友人一覧取得
			List<Character> friends = Singleton<CharacterManager>.I.GetActiveFriends();
			int friendCount = friends.Count;

			//使用できるアクションスキルの中に、状態異常を持っている味方対象が存在するかをチェック
			for (int i = 0; i < skillListLength; i++) {
				checkSkillLength = checklist[i].chackSkillParamList.Count;
				for (int j = 0; j < checkSkillLength; j++) {
				//状態異常状態が存在する味方は存在するかチェック
				//状態異常回復(味方)
					if(checklist[i].chackSkillParamList[j].skillPattern == SkillPattern.StatusRecoveryTeam) {
						for (int k = 0; k < friendCount; k++) {
							if(IsEnableStatusRecovery(friends[k], checklist[i])) {
								skillList.Add(checklist[i].skillData);
								isSkillAdd = true;
								break;
							}
						}
					//状態異常回復(味方のみ)
					}else if(checklist[i].chackSkillParamList[j].skillPattern == SkillPattern.StatusRecoveryWithoutMyself){
						for (int k = 0; k < friendCount; k++) {
							if(friends[k] == checklist[i].skillData.player) {
								continue;
							}
							if(IsEnableStatusRecovery(friends[k], checklist[i])) {
								skillList.Add(checklist[i].skillData);
								isSkillAdd = true;
								break;
							}
						}
					//状態異常回復(自分のみ)
					}else if(checklist[i].chackSkillParamList[j].skillPattern == SkillPattern.StatusRecoveryMyself){
						if (IsEnableStatusRecovery(checklist[i].skillData.player, checklist[i])) {
							skillList.Add(checklist[i].skillData);
							isSkillAdd = true;
						}
					}
				}
			}
			return isSkillAdd;
		}

		// 味方へのバフスキルのチェック
		protected bool CheckBuffFriendsSkill(
			List<CheckActionSkillData> checklist,
				ref List<FriendThinkingNextAttackId.ActionSkill> skillList) {
			// Only ally-reaching buff patterns are checked, so self-only buffs wait for
			// CheckBuffMyselfSkill.
			return CheckBuffSkill(checklist,
				(ptn) => { return (ptn != SkillPattern.BuffTeam && ptn != SkillPattern.BuffWithoutMyself); },
				false, true, true, ref skillList);
		}

		// 自分自身へのバフスキルのチェック
		protected bool CheckBuffMyselfSkill(
			List<CheckActionSkillData> checklist,
				ref List<FriendThinkingNextAttackId.ActionSkill> skillList) {
			// Only the owner is tested, using BuffMyself groups.
			return CheckBuffSkill(checklist,
				(ptn) => { return (ptn != SkillPattern.BuffMyself); },
				true, false, false, ref skillList);
		}

		// 支援・回復系以外の攻撃スキルのチェック
		protected void CreateAttackActionSkillList(
			List<CheckActionSkillData> checklist,
			ref List<FriendThinkingNextAttackId.ActionSkill> skillList) {
			// When this runs, the list is empty, because the failed buff checks replaced it with
			// their empty lists.
			int checkSkillSize 			= checklist.Count;
			Refer.ActionSkillCategory actionCategory;

			for(int i = 0; i < checkSkillSize; i++) {
				actionCategory = checklist[i].tableData.category;
				//回復系のスキルは使わない
				//強化系のスキルは使わない
				if(actionCategory == Refer.ActionSkillCategory.Heal 
				|| actionCategory == Refer.ActionSkillCategory.Reinforcement) {
					// Heal and reinforcement categories are left out by category alone, whatever
					// patterns their hits produced.
					continue;
				}

				//絶対に使わない条件でなければ、ListにAdd
				skillList.Add(checklist[i].skillData);
			}
		}


		//パラメータ初期化 チャック(かえる)
		protected bool InitializeReturnIdleFlagValue() {
			// The parameter path is resolved only while the cached reference is null. A failed
			// lookup leaves it null, so the next run tries again.
			if(returnIdleParam == null) {
				BaseParameter param = owner.GetParameter(returnIdleParamater);
				if(param == null) { return false; }
				returnIdleParam = param as BoolParameter;
				if(returnIdleParam == null) { return false; }
			}
			return true;
		}

		//パラメータ初期化 チャック(支援型)
		protected bool InitializeSelectSupportSkillFlagValue() {
			// Same lazy resolution as the return-idle flag, using selectSupportSkillParamater.
			if(selectSupportSkill == null) {
				BaseParameter param = owner.GetParameter(selectSupportSkillParamater);
				if(param == null) { return false; }
				selectSupportSkill = param as BoolParameter;
				if(selectSupportSkill == null) { return false; }
			}
			return true;
		}

		//必ず発動するスキルを選択
		protected FriendThinkingNextAttackId.ActionSkill GetForcePlayActionSkill(List<FriendThinkingNextAttackId.ActionSkill> skills) {
			// An empty list returns null, which callers treat as "go idle" or "attack normally".
			int skillCnt = skills.Count;
			// スキル数が0なら未選択(待機)を返す
			if(skillCnt == 0) { return null; }

			// 複数あれば最適なものを選ぶ
			if(skillCnt > 1) {
				// スコア計算
				for(int i = 0; i < skillCnt; i++) {
					skills[i].CalcScore();
				}

				// スコア順に並び変え
				skills.Sort((a,b) => b.score - a.score);
			}
			// A single candidate is returned without calculating a score.
			return skills[0];
		}

		//援護系かどうかチェック
		protected bool IsSupportFriendsSkill(List<CheckActionSkillData> skillList, FriendThinkingNextAttackId.ActionSkill selectSkill) {
			// The chosen skill is found by reference among the checked entries, so it has to be
			// the same ActionSkill object created in AddActionSkillList.
			for(int i = 0, max = skillList.Count; i < max; i++) {
				if(skillList[i].skillData != selectSkill) {
					continue;
				}
				for(int j = 0, imax = skillList[i].chackSkillParamList.Count; j < imax; j++) {
					// True as soon as a group has a Team or WithoutMyself pattern, meaning the
					// skill reaches allies. Self-only groups and Other are skipped.
					switch(skillList[i].chackSkillParamList[j].skillPattern) {
					case SkillPattern.BuffMyself:
					case SkillPattern.EnhanceMyself:
					case SkillPattern.HealMyself:
					case SkillPattern.StatusRecoveryMyself:
					case SkillPattern.Other:
						continue;
					default:
						return true;
					}
				}
			}
			// False also covers a skill that was not found and an attack-only skill with no
			// groups.
			return false;
		}
	}
}
