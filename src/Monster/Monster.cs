/*
 * Extends Monster with skill and attack table lookups, status and visibility handling, effect and
 * sound triggers, and instant repositioning and facing helpers used by action events. Static
 * helpers walk a quest's monster list and map each monster id to a script number with GetScriptNo.
 * They use that number to gather effect ids, bullet prefab ids, sound names and camera animation
 * names from the monsterEffects and monsterActions maps and from loaded action tables. The
 * object[]-taking methods unpack positional arguments and forward to typed overloads. The
 * ...OfCondition handlers also run a ...Judg hook that returns false here, so they act only in
 * subclasses that override it. Warp moves all pass a direction delegate to
 * MoveToTargetImmediately_Impl, which caps the step length and moves through the character
 * controller.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Monster : Character, ICatchable
{
	/// <summary>
	/// EnemyAttackを取得
	/// </summary>
	public AttackTable.Data GetEnemyAttackDataWithEnemySkillNo(int no)
	{
		// Only the first entry of the skill's attackIds is looked up. Null comes back when the
		// skill number has no skill data or when that attack id is absent from AttackTable.
		ActionSkillTable.Data skillData = GetEnemyActionSkillDataWithEnemySkillNo(no);
		if (skillData == null)
			return null;
		int attackId = skillData.attackIds[0];
		if (!AttackTable.Datas.ContainsKey(attackId))
			return null;
		return AttackTable.Datas[attackId];
	}

	/// <summary>
	/// EnemtSkillNoから攻撃判定のrangeを返却する
	/// </summary>
	public float GetEnemySkillRangeWithEnemySkillNo(int no)
	{
		// Falls back to 0 when the skill number resolves to no skill data, so callers get a zero
		// range rather than null.
		ActionSkillTable.Data skillData = GetEnemyActionSkillDataWithEnemySkillNo(no);
		if (skillData == null)
			return 0.0f;
		return skillData.range;
	}

	/// <summary>
	/// 攻撃速度設定
	/// </summary>
	public void SetupAttackSpeedRate(float rate)
	{
		AttackSpeedRate = rate;
	}

	/// <summary>
	/// モーション変更の影響を受けるmotionのみにアニメーションスピードを設定
	/// </summary>
	public override void SetupMotionSpeed(float speed)
	{
		if (animation == null)
			return;
		// Only motions accepted by IsSpeedUpEnableMotion get the new speed; others keep theirs.
		// The speed is multiplied by DeltaTime3DScale, so speed 1.2 with a scale of 0.5 plays at
		// 0.6.
		foreach (AnimationState s in animation) {
			if (IsSpeedUpEnableMotion(s.name)) {

				s.speed = speed * DeltaTime3DScale;
			}
		}
	}
	
	/// <summary>
	/// ミニマップに表示するかどうか
	/// </summary>
	public override bool IsDisplayMinimap()
	{
		// Hidden monsters, monsters with no state context yet, and monsters in the warp state stay
		// off the minimap before the base rules are consulted.
		if (!IsVisible) {
			return false;
		}
		if (StateContext == null || StateContext.CurrentState is MonsterStateWarp) {
			return false;
		}

		return base.IsDisplayMinimap();
	}

	/// <summary>
	/// ダメージ処理
	/// </summary>
	public override void Status(StatusData status)
	{
		// Incoming status is dropped before the base handler runs in three cases: a debuff while
		// debuffs are disabled, an active QTE, or an active Chase behaviour.
		if (!IsDebuffEnabled && IsDebuff(status))
		{
			return;
		}

		if (behaviourQTE != null && behaviourQTE.IsActiveQTE)
		{
			return;
		}

		if (HasBehaviour(MonsterBehaviour.BehaviourType.Chase))
		{
			return;
		}

		base.Status(status);
	}

	/// <summary>
	/// ステータス追加処理
	/// </summary>
	public override CharacterStatus AddStatus(CharacterStatus status)
	{
		// Darkness saves the current target mode so RemoveStatus can restore it. It then limits
		// targeting to InsideHate, drops the current target and shrinks the sensor radius to 2.
		if (status is CharacterStatusDarkness)
		{
			originalTargetMode = controller.targetMode;
			controller.targetMode = ControllerBase.TargetMode.InsideHate;
			LostTarget();
			SensorArea.radius = 2;
		}
		return base.AddStatus(status);
	}

	/// <summary>
	/// ステータス除去処理
	/// </summary>
	public override void RemoveStatus(CharacterStatus status)
	{
		if (status is CharacterStatusDarkness)
		{
			// Undoes the Darkness setup from AddStatus. The saved target mode returns, and the
			// sensor radius is recomputed by GetSensorRadius rather than restored from a stored
			// value.
			controller.targetMode = originalTargetMode;
			SensorArea.radius = GetSensorRadius();
		}
		base.RemoveStatus(status);
	}

	/// <summary>
	/// ノックバックするか
	/// </summary>
	protected override bool CanKnockBack()
	{
		// A monster in the mode-change state never knocks back; other states defer to the base
		// rule.
		if (StateContext.CurrentState is MonsterStateModeChange)
		{
			return false;
		}
		return base.CanKnockBack();
	}

	/// <summary>
	/// 強制攻撃モードにする
	/// </summary>
	public void SetForceAttackMode(bool isEnable)
	{
		isForceAttackMode = isEnable;
	}

	/// <summary>
	/// エフェクトの再生
	/// </summary>
	public EffectController PlayEffect(Effect effect, string parent_node_name = null, Vector3 offset = default(Vector3))
	{
		// Casts the Effect enum to its int id and forwards to the base overload.
		return base.PlayEffect ((int)effect, parent_node_name, offset);
	}
	
	/// <summary>
	/// エフェクトの停止
	/// </summary>
	public void StopEffect(Effect effect)
	{
		base.StopEffect ((int)effect);
	}

	/// <summary>
	/// テレポート用の当たり判定生成
	/// </summary>
	protected void CreateTelepoCollision()
	{
		// The collider object is parented to myTransform at zero offset and unit scale so it
		// follows the monster. When characterController is null, the empty child is still created
		// but gets no collider or rigidbody.
		GameObject obj = new GameObject("TelepoCollider");
		obj.transform.parent = myTransform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;

		if (null != characterController) {
			// The capsule copies the character controller's height, radius and center, is solid
			// rather than a trigger, and sits on the Telepo layer.
			CapsuleCollider collider = obj.AddComponent<CapsuleCollider>();
			collider.isTrigger = false;
			collider.height = characterController.height;
			collider.radius = characterController.radius;
			collider.center = characterController.center;

			obj.gameObject.layer = LayerMask.NameToLayer("Telepo");

			// テレポ用のプレイヤーに合わせるためのRigidbody追加
			Rigidbody rig = obj.AddComponent<Rigidbody>();
			// Kinematic with gravity off, so physics never moves it; it only follows the parent.
			rig.useGravity = false;
			rig.isKinematic = true;
		}
	}

	/// <summary>
	/// スクリプトNoを取得する
	/// </summary>
	/// <returns>The script no.</returns>
	/// <param name="monsterId">Monster identifier.</param>
	public static int GetScriptNo(int monsterId)
	{
		// Splits the id into its top part (id / 10000000) and the three digits just above the last
		// one. Example: 21234560 gives sizeType 2 and no = 2123456 % 1000 = 456, so the script
		// number is 2 * 1000 + 456 = 2456.
		SizeType sizeType = (SizeType)(monsterId / 10000000);
		int no = (monsterId / 10) % 1000;
		
		int scriptNo = ((int)sizeType) * 1000 + no;
		return scriptNo;
	}

	/// <summary>
	/// エフェクトIDリスト
	/// </summary>
	public static List<int> GetEffectIds(QuestGenerateModel.Param quest)
	{
		List<int> ids = new List<int>();
		// Without a valid CharacterManager the list comes back empty, since action tables are
		// loaded through it.
		if (!Singleton<CharacterManager>.IsValid())
		{
			return ids;
		}
		bool query_respawn = false;
		bool range_query = false;
		foreach (QuestGenerateModel.Monster data in quest.monsters)
		{
			// These flags only record whether any monster has the matching block type. Each flag
			// adds its fixed id once at the end, however many monsters match.
			if (!query_respawn && data.blockType == (int)Refer.BlockType.Fat)
			{
				query_respawn = true;
			}
			if (!range_query && data.blockType == (int)Refer.BlockType.SquareRoot)
			{
				range_query = true;
			}
			// Effects are gathered per script number, so monsters sharing a script contribute
			// duplicate ids; the list is not de-duplicated.
			int no = GetScriptNo(data.id);
			if (monsterEffects.ContainsKey(no))
			{
				ids.AddRange(monsterEffects[no]);
			}
			if (monsterActions.ContainsKey(no))
			{
				string[] actionNames = monsterActions[no];
				int arySize = actionNames.Length;
				for (int i = 0; i < arySize; ++i) 
				{
					string actionName = actionNames[i];
					// Each action name is loaded as an ActionObjectTable. Names that load as
					// something else or fail to load are skipped.
					ActionObjectTable actionObj = Singleton<CharacterManager>.I.LoadAction(actionName) as ActionObjectTable;
					if (actionObj != null)
					{
						ids.AddRange(actionObj.GetEffectIds());
					}
				}
			}
		}
		// Stage-level effect ids from the quest's stage data are appended after all monster ids.
		ids.AddRange(MonsterEffectIdFactory.CreateEffectIdGetterList(quest.stageDatas));

		if (query_respawn)
		{
			ids.Add(9650);
		}
		if (range_query)
		{
			ids.Add(14281);
		}
		return ids;
	}
	
	/// <summary>
	/// 武器プレファブIDリスト
	/// </summary>
	public static List<int> GetWeaponPrefabIds(QuestGenerateModel.Param quest)
	{
		List<int> ids = new List<int>();
		if (!Singleton<CharacterManager>.IsValid()) {
			return ids;
		}
		foreach (var data in quest.monsters) {
			int no = GetScriptNo(data.id);
			if (monsterActions.ContainsKey(no)) {
				string[] actionNames = monsterActions[no];
				for (int i = 0; i < actionNames.Length; ++i) {
					string actionName = actionNames[i];
					ActionObjectTable actionObj = Singleton<CharacterManager>.I.LoadAction(actionName) as ActionObjectTable;
					if (actionObj != null) {
						ids.AddRange(actionObj.GetBulletPrefabIds());
					}
				}
			}

			// GetExtendWeaponPrefabIds appends extra prefab ids for each monster into the same
			// list, after that monster's action bullet ids.
			GetExtendWeaponPrefabIds(data, ids);
		}
		return ids;
	}

	/// <summary>
	/// SE名リスト
	/// </summary>
	public static void GetSeNameList(QuestGenerateModel.Param quest, List<string> o_seNameList)
	{
		// Appends into the caller's list rather than returning one. Nothing is cleared, so names
		// accumulate across calls.
		if (!Singleton<CharacterManager>.IsValid()) {
			return;
		}
		foreach (var data in quest.monsters) {
			int no = GetScriptNo(data.id);
			if (monsterActions.ContainsKey(no)) {
				string[] actionNames = monsterActions[no];
				int arySize = actionNames.Length;
				for (int i = 0; i < arySize; ++i) {
					string actionName = actionNames[i];
					ActionObjectTable actionObj = Singleton<CharacterManager>.I.LoadAction(actionName) as ActionObjectTable;
					if (actionObj != null) {
						actionObj.GetSeNameList(o_seNameList);
					}
				}
			}
			// Extra sound names for each monster come after the names from its action tables.
			GetExtendSENames(data, o_seNameList);
		}
	}

	/// <summary>
	/// カメラ演出アニメーション名リスト
	/// </summary>
	public static List<string> GetCameraNameList(QuestGenerateModel.Param quest)
	{
		List<string> cameraNameList = new List<string>();
		
		if (!Singleton<CharacterManager>.IsValid()) {
			return cameraNameList;
		}
		foreach (QuestGenerateModel.Monster data in quest.monsters) {
			int no = GetScriptNo(data.id);
			if (monsterActions.ContainsKey(no)) {
				string[] actionNames = monsterActions[no];
				int arySize = actionNames.Length;
				for (int i = 0; i < arySize; ++i) {
					string actionName = actionNames[i];
					ActionObjectTable actionObj = Singleton<CharacterManager>.I.LoadAction(actionName) as ActionObjectTable;
					if (actionObj != null) {
						actionObj.GetCameraAnimationNameList(cameraNameList);
					}
				}
			}
			// Beyond the action tables, the monster's own skills are followed to their attacks'
			// action tables to collect more camera names.
			if (MonsterTable.Datas.ContainsKey(data.id))
			{
				MonsterTable.Data monsterTable = MonsterTable.Datas[data.id];
				// The skill list is copied, so adding the appear and death skills leaves the table
				// data unchanged. The boss camera skill is added only when its id is positive.
				List<int> skills = new List<int>(monsterTable.skills);
				skills.Add(monsterTable.appearSkillId);
				skills.Add(monsterTable.deathSkillId);
				if (0 < monsterTable.bossCameraSkillId)
				{
					skills.Add(monsterTable.bossCameraSkillId);
				}
				for (int j = 0, size = skills.Count; j < size; ++j)
				{
					int skillId = skills[j];
					if (ActionSkillTable.Datas.ContainsKey(skillId))
					{
						ActionSkillTable.Data skillTable = ActionSkillTable.Datas[skillId];
						List<int> attackIds = skillTable.attackIds;
						for (int i = 0; i < attackIds.Count; ++i)
						{
							// Attack ids missing from AttackTable and actions that fail to load
							// are skipped instead of ending the scan.
							if (!AttackTable.Datas.ContainsKey(attackIds[i]))
							{
								continue;
							}
							AttackTable.Data attackTable = AttackTable.Datas[attackIds[i]];
							string actionName = attackTable.actionId;
							ActionObjectTable actionObj = Singleton<CharacterManager>.I.LoadAction(actionName) as ActionObjectTable;
							if (actionObj == null)
							{
								continue;
							}
							actionObj.GetCameraAnimationNameList(cameraNameList);
						}
					}
				}
			}
		}
		return cameraNameList;
	}

	/// <summary>
	/// モンスターのモデルを生成するかどうか
	/// </summary>
	public static bool IsCreateModel(int monsterId)
	{
		// Looks at the thousands digit of the monster id. Example: 12345678 / 1000 = 12345, and
		// 12345 % 10 = 5; the model is skipped only when that digit equals BranchType.FIXED.
		if (monsterId / 1000 % 10 == (int)BranchType.FIXED)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// モンスターの設定からモデルがアニメーションするかどうかチェック
	/// </summary>
	/// <param name="monsterId">モンスターID</param>
	/// <param name="modelId">モデルID</param>
	/// <returns>アニメーションするならtrue</returns>
	public static bool IsAnimationModel(int monsterId, int modelId)
	{
		// モンスターIDが正しくてモデルIDが0ならアニメーションしない
		if (0 < monsterId && modelId == 0)
		{
			return false;
		}
		// Here the digit comes from modelId / 10000000; for example 123456789 gives 12 % 10 = 2. A
		// match with BranchType.FIXED means no animation. A non-positive monsterId with modelId 0
		// skips the first rule and is judged here.
		if ((modelId / 10000000) % 10 == (int)BranchType.FIXED)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// 共通AIか判断
	/// </summary>
	public bool IsCommonAI()
	{
		return AssetModel.Monster.IsCommonAI(MonsterAi);
	}

	/// <summary>
	/// 集団にモンスターの攻撃を直接当てる
	/// </summary>
	/// <param name="hitId">hitId.</param>
	public void MonsterDirectAttackForGroup(int hitId)
	{
		// Needs a current attack to build hit boxes from, and a valid CharacterManager to find the
		// group.
		if (null == currentAttack) {
			return;
		}
		if (!Singleton<CharacterManager>.IsValid()) {
			return;
		}
		List<Character> chras = Singleton<CharacterManager>.I.GetEnemiesFromGroup(stageEnemyData.data.group);
		foreach (Character chara in chras)
		{
			// Each enemy in this monster's stage group gets a box collision built at its own
			// position for 0.1 seconds and is hurt by it directly.
			AttackCollision attack = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, hitId, chara.myTransform.position, Vector3.zero, string.Empty, 0.1f);
			if (null != attack)
			{
				chara.BeHurt(chara.gameObject, attack);
			}
		}
	}

	/// <summary>
	/// アクション中のエフェクト再生の条件イベント
	/// </summary>
	protected virtual void PlayEffectActionOfCondition(object[] args)
	{
		// Only acts while the current state is a CharacterStateAction, whose ActionObjectTable is
		// later used to register effects.
		if (StateContext == null || StateContext.CurrentState == null) {
			return;
		}
		CharacterStateAction stateAction = StateContext.CurrentState as CharacterStateAction;
		if (stateAction == null)
			return;

		// Expected args are the effect id, the node path, the local position, and whether the
		// effect stops when the action transitions. The casts run before the judge, so wrongly
		// typed args throw even when the effect would be rejected.
		int effectId = (int)args[0];
		string nodePath = (string)args [1];
		Vector3 localPos = (Vector3)args[2];
		bool isStopOnTransition = (bool)args [3];

		// The base judge returns false, so this class plays no effect here; subclasses enable it
		// by overriding.
		if( !PlayEffectActionOfConditionJudg( args ) )
			return;

		//エフェクト生成。
		EffectController effCtrl = PlayEffect (effectId, nodePath, localPos);
		if (effCtrl != null) {
			// The local position is set again on the controller after creation, before default
			// playback starts.
			effCtrl.LocalPosition = localPos;
			effCtrl.PlayDefault();

			//アクションが終了したエフェクトを止める場合、ActionObjectTableにエフェクトコントローラーを登録しておく
			if( isStopOnTransition )
			{
				ActionObjectTable actionTable = stateAction.ActionObjectTable;
				if(actionTable != null)
				{
					// Registered effects are tied to the action table so they can be stopped when
					// the action ends. Without a table the effect simply keeps playing.
					actionTable.AddActionEffectController( effCtrl );
				}
			}
		}
	}

	/// <summary>
	/// PlayEffectActionOfConditionのイベント判定
	/// </summary>
	protected virtual bool PlayEffectActionOfConditionJudg(object[] args)
	{
		return false;
	}

	/// <summary>
	/// アクション中の攻撃判定作成のイベント
	/// </summary>
	protected virtual void CreateAttackActionOfCondition(object[] args)
	{
		if (null == currentAttack) {
			return;
		}
		if (StateContext == null || StateContext.CurrentState == null) {
			return;
		}

		// Expected args are the hit data index, offset, origin, node name and duration. The index
		// must be below currentAttack.hitDatas.Count.
		int no = (int)args[0];
		Vector3 offset = (Vector3)args[1];
		Vector3 origin = (Vector3)args[2];
		string node = (string)args[3];
		float duration = (float)args[4];

		if (currentAttack.hitDatas.Count <= no) {
			return;
		}
		CharacterStateAction stateAction = StateContext.CurrentState as CharacterStateAction;
		if (stateAction == null)
			return;
		
		// As with effects, the base judge returns false, so the collision is only created in
		// overriding subclasses.
		if (!CreateAttackActionOfConditionJudg (args)) {
			return;
		}

		AttackCollision attack = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, no, origin, offset, node, duration);
		if (null != attack)
		{
			var skill = stateAction.Skill;
			if (skill != null)
			{
				// When the state has a skill, its sure-hit flag, hit-rolling flag and id are
				// copied onto the new collision.
				attack.attack.IsSurehit = skill.isCertainlyHit;
				attack.attack.IsHitRolling = skill.isHitRolling;
				attack.skillId = skill.skillId;
			}
		}
	}
	
	/// <summary>
	/// CreateAttackActionOfConditionのイベント判定
	/// </summary>
	protected virtual bool CreateAttackActionOfConditionJudg(object[] args)
	{
		return false;
	}

	/// <summary>
	/// 指定のSEを再生
	/// </summary>
	protected virtual void PlaySeActionOfCondition(object[] args)
	{
		string cueSheetName = (string)args[0];
		// The cue sheet name is read first. The base judge returns false, so sounds play only when
		// a subclass overrides it.
		if (!PlaySeActionOfconditionJudg (args)) {
			return;
		}
		Singleton<SoundManager>.I.PlaySplitSE(cueSheetName, false);
	}
	
	/// <summary>
	/// PlaySeActionOfConditionのイベント判定
	/// </summary>
	protected virtual bool PlaySeActionOfconditionJudg(object[] args)
	{
		return false;
	}

	// デストロイオブジェクトの攻撃回数取得
	protected int GetDtBarrierAttackNum(DamageData damage)
	{
		// Defaults to one hit. A Player attacker with a positive DtBarrierAttackVal replaces it,
		// so non-player attackers and zero or negative values all count as 1.
		int attackNum = 1;
		Player attacker = damage.Attacker as Player;
		if (attacker != null && 0 < attacker.DtBarrierAttackVal)
		{
			attackNum = attacker.DtBarrierAttackVal;
		}
		return attackNum;
	}

	/// <summary>
	/// 影の有効設定
	/// </summary>
	protected void SetActiveShadowRoot(bool enable)
	{
		if (ShadowRoot == null)
		{
			return;
		}
		ShadowRoot.SetActive(enable);
	}
	
	/// <summary>
	/// ターゲット回転のリセット
	/// </summary>
	public void InitTargetRotate()
	{
		// Makes the stored target rotation match the current facing, so later rotation toward
		// TargetRotate does not turn the monster.
		TargetRotate = myTransform.rotation;
	}
	
	/// <summary>
	/// ターゲットの回転に即時変更
	/// </summary>
	public void ForceTargetRotate ()
	{
		ForceChoiceCharacterRotate_Impl (TargetObject);
	}

	/// <summary>
	/// 任意に設定したキャラを即座に向く（未設定なら何もしない）
	/// </summary>
	public void ForceChoiceCharacterRotate ()
	{
		// Reads the target stored under ParameterKey_ChoiceTarget; a missing target makes the call
		// do nothing.
		StageObject targetObj = GetParameter<StageObject> (ParameterKey_ChoiceTarget);
		ForceChoiceCharacterRotate_Impl (targetObj);
	}

	private void ForceChoiceCharacterRotate_Impl (StageObject target)
	{
		if (target == null) {
			return;
		}
		// Height is ignored so the monster only turns around the vertical axis. A zero horizontal
		// offset leaves the rotation unchanged, since LookRotation needs a non-zero direction.
		Vector3 vec = target.myTransform.position - myTransform.position;
		vec.y = 0.0f;
		if (vec == Vector3.zero) {
			return;
		}
		Quaternion quat = Quaternion.LookRotation (vec);
		myTransform.rotation = quat;
		// Both the transform and TargetRotate are set, so later rotation toward TargetRotate does
		// not turn the new facing back.
		TargetRotate = quat;
	}

	/// <summary>
	/// ノードの有効無効
	/// </summary>
	/// <param name="args">Arguments.</param>
	protected void SetNodeActive(object[] args)
	{
		// Expected args are the node name, then the active flag.
		string name = (string)args[0];
		bool enable = (bool)args[1];
		SetNodeActive (name, enable);
	}
	
	/// <summary>
	/// ノードの有効無効
	/// </summary>
	protected void SetNodeActive(string name, bool enable)
	{
		// A name that matches no node is ignored.
		Transform trans = SearchTransform(name, true);
		if (trans != null)
		{
			trans.gameObject.SetActive(enable);
		}
	}

	/// <summary>
	/// 移動方向を決める関数を渡してモンスターをワープ移動
	/// </summary>
	protected void MoveToTargetImmediately_Impl(System.Func<Vector3> getVelocity)
	{
		if (null == characterController) {
			return;
		}

		if( getVelocity == null ) {
			return;
		}

		// 秒間の移動速度をベースに移動距離を算出
		Vector3 velocity = getVelocity() ;
		// The delegate's result is used as one step, capped at DEFAULT_WARP_MOVE_RATE in length
		// while keeping its direction. With a rate of 5, a step of (6, 0, 8), which has length 10,
		// becomes (3, 0, 4); shorter steps pass unchanged. Comparing squared lengths avoids a
		// square root.
		float moveRate = DEFAULT_WARP_MOVE_RATE;
		if( moveRate * moveRate <= velocity.sqrMagnitude ) {
			velocity = velocity.normalized * moveRate;
		}

		// Moving through the character controller lets collisions stop the warp short.
		characterController.Move( velocity );
	}

	/// <summary>
	/// スポーン地点に向けてモンスターを即座にワープ移動
	/// </summary>
	protected virtual void MoveToSpawnPointImmediately()
    {
		// Does nothing without stage enemy data or without a spawn point for its id.
		if( stageEnemyData == null ) return ;

		// スポーンポイントを参照
		EnemySpawnPoint spawn = Singleton<StageManager>.I.GetEnemySpawnPoint( stageEnemyData.spawnPointId ) ;
		if( spawn == null ) return ;
        
		// 移動方向を決める関数を渡して、ワープ移動
		MoveToTargetImmediately_Impl( delegate()
		{			
			// スポーンポイントの位置ベクトル作成
			Vector3 vec = spawn.transform.position - myTransform.position;
			vec.y = 0.0f;
			return vec ;
		}) ;
	}
	
	/// <summary>
	/// スポーン地点にモンスターを即座にセット
	/// スポーンポイントの位置、回転を反映
	/// </summary>
	private void MoveToSpawnPoint()
	{
		// Unlike MoveToSpawnPointImmediately, this sets position and rotation directly, so walls
		// do not stop it and the facing matches the spawn point.
		EnemySpawnPoint spawn = null;
		if (stageEnemyData != null) {
			spawn = Singleton<StageManager>.I.GetEnemySpawnPoint(stageEnemyData.spawnPointId);
		}
		
		if (spawn != null) {
			myTransform.position = spawn.transform.position;
			myTransform.rotation = spawn.transform.rotation;
			TargetRotate = spawn.transform.rotation;
		}
	}
	
	/// <summary>
	/// イベントにモンスターを即座にセット
	/// イベントの位置を反映
	/// </summary>
	protected void MoveToStageEventImmediately(int eventId)
	{
		if (!Singleton<StageManager>.IsValid()) {
			return;
		}
		StageEvent stageEvent = Singleton<StageManager>.I.GetStageEvent(eventId);
		
		if (stageEvent == null) {
			return;
		}

		// Position is set straight on the transform, which bypasses the character controller's
		// collision.
		myTransform.position = stageEvent.transform.position;
	}	
	
	/// <summary>
	/// プレイヤーキャラをイベントに即座にセット
	/// イベントの位置を反映
	/// </summary>
	protected void PlayerMoveToStageEventImmediately(int eventId)
	{
		if (!Singleton<StageManager>.IsValid()) {
			return;
		}
		StageEvent stageEvent = Singleton<StageManager>.I.GetStageEvent(eventId);
		
		if (stageEvent == null) {
			return;
		}

		// The player is skipped when missing, dead, resurrecting, inactive or without a character
		// controller.
		Character chara = Singleton<CharacterManager>.I.myChara;
		if (chara == null || chara.IsDead() || chara.IsResurrection() ||
			chara.gameObject.activeSelf == false || chara.characterController == null) {
			return;
		}
		chara.myTransform.position = stageEvent.transform.position;
	}
	
	/// <summary>
	/// モンスターとプレイヤーキャラの向きを向かい合わせる
	/// </summary>
	protected void FaceEachOtherImmediately()
	{
		if (IsDead()) {
			return;
		}
		Character chara = Singleton<CharacterManager>.I.myChara;
		if (chara == null || chara.IsDead() || chara.IsResurrection() ||
			chara.gameObject.activeSelf == false || chara.characterController == null) {
			return;
		}
		
		// The horizontal offset from monster to player sets the monster's facing, and its negation
		// turns the player toward the monster. Both TargetRotate values are set so neither turns
		// back.
		Vector3 vec = chara.myTransform.position - myTransform.position;
		vec.y = 0f;

		Quaternion quat = Util.LookRotation(vec);
		TargetRotate = quat;
		myTransform.rotation = quat;

		vec *= -1f;
		quat = Util.LookRotation(vec);
		chara.TargetRotate = quat;
		chara.transform.rotation = quat;
	}

	/// <summary>
	/// ターゲットに座標を即座にセット
	/// </summary>
	protected void MoveToTargetImmediately()
    {
		// 移動方向を決める関数を渡して、ワープ移動
		MoveToTargetImmediately_Impl( delegate()
		{
			// With no target the delegate returns zero, so the controller moves by nothing.
			Vector3 vec = Vector3.zero;
			if (TargetObject != null) {
				vec = TargetObject.myTransform.position - myTransform.position;
				vec.y = 0;
			}
			return vec ;
		}) ;
	}

	/// <summary>
	/// ターゲットに横移動にセット
	/// </summary>
	protected void MoveToTargetImmediatelySide()
    {
		MoveToChoiceTargetImmediatelySide_Impl(TargetObject);
	}

	/// <summary>
	/// 任意に指定したキャラに横移動でセットする（未設定なら何もしない）
	/// </summary>
	protected void MoveToChoiceTargetImmediatelySide()
	{
		StageObject targetObj = GetParameter<StageObject> (ParameterKey_ChoiceTarget);
		MoveToChoiceTargetImmediatelySide_Impl(targetObj);
	}

	/// <summary>
	/// 指定したキャラに横移動でセット
	/// </summary>
	protected void MoveToChoiceTargetImmediatelySide_Impl(StageObject target)
	{
		if( target == null ) return ;

		// 移動方向を決める関数を渡して、ワープ移動
		MoveToTargetImmediately_Impl( delegate()
		{		
			// 方向ベクトル作成
			Vector3 vec = target.myTransform.position - myTransform.position;
			vec.y = 0;
			// 移動方向のベクトルをモンスター同士の当たり判定幅分、定数倍（退化ベクトルはこの時点でkillしてるのでチェックそのまま実行でＯＫ）
			vec = vec - vec.normalized * ( target.GetRadius() + GetRadius() ) ;
			return vec ;
		} ) ;
	}

	/// <summary>
	/// ターゲットに逆方向にワープ
	/// </summary>
	protected void MoveToTargetImmediatelyBack()
	{
		MoveToChoiceTargetImmediatelyBack_Impl(TargetObject);
	}

	/// <summary>
	/// 任意に指定したキャラに逆方向にワープ
	/// </summary>
	protected void MoveToChoiceTargetImmediatelyBack_Impl(StageObject target)
	{
		if( target == null ) return ;

		// 移動方向を決める関数を渡して、ワープ移動
		MoveToTargetImmediately_Impl( delegate()
		{
			Vector3 vec = Vector3.zero;
			// 方向ベクトル作成
			vec = target.myTransform.position - myTransform.position;
			vec.y = 0;

			// 移動方向のベクトルをモンスター同士の当たり判定幅分、定数倍（退化ベクトルはこの時点でkillしてるのでチェックそのまま実行でＯＫ）
			vec = vec + vec.normalized * ( target.GetRadius() + GetRadius() ) ;
			return vec;
		}) ;
	}

	/// <summary>
	/// 慎重に周囲を見回す
	/// </summary>
	/// <param name="idleTime">Idleの時間.</param>
	/// <param name="speed">移動速度.</param>
	/// <param name="isRight">true:右周り,false:左周り.</param>
	/// <param name="isRotationSlerp">true:Idle中の回転を補間にする,false:属性ルールで回転制御.</param>
	public virtual MonsterStateCautionIdle CautionMove(float idleTime, float speed, bool isRight, bool isRotationSlerp)
	{
		// Replaces the current state with a caution idle state built from the arguments, and
		// returns that state.
		MonsterStateCautionIdle state = new MonsterStateCautionIdle(this, idleTime, speed, isRight, isRotationSlerp);
		StateContext.SetState(state, true);
		return state;
	}

	/// <summary>
	/// ターゲットを軸に回る移動
	/// </summary>
	public void MoveCirculate(object[] args)
	{
		// Reuses the MoveCirculateParam component on the object or adds one, so repeated calls
		// overwrite the same settings.
		MoveCirculateParam param = gameObject.GetComponent<MoveCirculateParam>();
		if (param == null)
		{
			param = gameObject.AddComponent<MoveCirculateParam>();
		}
		param.Owner = this;
		// Expected args are turn right, move time, speed, walk flag, dash flag, radius, rotation
		// slerp flag, center position, and whether to use the target position.
		param.IsRight = (bool)args[0];
		param.MoveTime = (float)args[1];
		// Move time is divided by the attack speed rate; with time 3 and rate 2 the move lasts
		// 1.5.
		if (AttackSpeedRate != 1.0f)
		{
			param.MoveTime /= AttackSpeedRate;
		}
		param.MoveSpeed = (float)args[2];
		bool isWalk = (bool)args[3];
		bool isDash = (bool)args[4];
		
		// Walk takes priority over dash, and either one replaces the given speed. Otherwise the
		// given speed is scaled by GetMoveSpeedRate.
		if (isWalk) {
			param.MoveSpeed = GetWalkSpeed() ;
		} else if (isDash) {
			param.MoveSpeed = GetRunSpeed() ;
		}else {
			param.MoveSpeed *= GetMoveSpeedRate();
		}
		
		param.Radius = (float)args[5];
		param.IsRotationSlerp = (bool)args[6];
		param.CenterPos = (Vector3)args[7];
		param.IsTargetPos = (bool)args[8];
		param.StartMove();
	}

	/// <summary>
	/// ターゲットを軸に回る移動
	/// </summary>
	public MonsterStateMoveCirculate MoveCirculate(MoveCirculateParam param)
	{
		MonsterStateMoveCirculate state = new MonsterStateMoveCirculate(this, param);
		StateContext.SetState(state, true);
		return state;
	}

	/// <summary>
	/// ターゲットを軸に回る移動を終了
	/// </summary>
	public void StopMoveCirculate()
	{
		// Without the component there is no circulating move to stop, so nothing happens.
		MoveCirculateParam param = gameObject.GetComponent<MoveCirculateParam>();
		if (param != null)
		{
			param.StopMove();
		}
	}

	/// <summary>
	/// 表示を切り替える
	/// </summary>
	public void Visible(bool enable)
	{
		// Repeated calls with the same value do nothing.
		if (IsVisible == enable) {
			return;
		}

		IsVisible = enable;
		// Order matters here. When showing, rendering comes on before the hit and shadow settings;
		// when hiding, the HP bar and rendering go off after them.
		if (enable) {
			SetShowRender(enable);
		}
		IsTargetable = enable;
		SetHitMode(enable);
		if (ShadowRoot != null)
		{
			ShadowRoot.SetActive(enable);
		}
		
		if (!enable) {
			HideHpBar();
			SetShowRender(enable);
		}
		
		SetStatusEffectVisible(enable);
	}
	
	/// <summary>
	/// ランダムにまっすぐに移動
	/// </summary>
	public void RandomMoveStraightLine(object[] args)
	{
		// Expected args are the min and max speed, then the min and max angle.
		float minSpeed = (float)args[0];
		float maxSpeed = (float)args[1];
		float minAngle = (float)args[2];
		float maxAngle = (float)args[3];
		RandomMoveStraightLine (minSpeed, maxSpeed, minAngle, maxAngle);
	}

	/// <summary>
	/// ランダムにまっすぐに移動
	/// </summary>
	/// <param name="minSpeed">最小スピード.</param>
	/// <param name="maxSpeed">最大スピード.</param>
	/// <param name="minAngle">最小角度.</param>
	/// <param name="maxAngle">最大角度.</param>
	public void RandomMoveStraightLine(float minSpeed, float maxSpeed, float minAngle, float maxAngle)
	{
		// Speed and yaw angle are drawn independently from their float ranges with Unity's random.
		MoveStraightLine(UnityEngine.Random.Range(minSpeed, maxSpeed), UnityEngine.Random.Range(minAngle, maxAngle));
	}
		
	/// <summary>
	/// まっすぐに移動
	/// </summary>
	protected void MoveStraightLine(object[] args)
	{
		float speed = (float)args[0];
		float angle = (float)args[1];
		MoveStraightLine(speed, angle);
	}
		
	/// <summary>
	/// まっすぐに移動
	/// </summary>
	public void MoveStraightLine(float speed, float angle)
	{
		// Only affects a current action state. The angle is a yaw in degrees around the vertical
		// axis.
		CharacterStateAction stateAction = StateContext.CurrentState as CharacterStateAction;
		if (stateAction == null)
			return;
		stateAction.moveSpeed = speed;
		stateAction.moveRotation = Quaternion.Euler (0, angle, 0);
	}
	
	/// <summary>
	/// バリア展開完了時のタイムアップ処理
	/// </summary>
	public virtual void OnCompleteBarrierTimeUp()
	{
		OnMessageTrriger("OnCompleteBarrierTimeUp");
	}
	
	/// <summary>
	/// バリアブレイク時に起こる事
	/// </summary>
	public virtual void OnCompleteBarrierBreak()
	{
		OnMessageTrriger("OnCompleteBarrierBreak");
	}
	
	/// <summary>
	/// バリア展開時の
	/// デバフを受けない属性を返す
	/// </summary>
	public StageObject.Defence GetMonsterBarrierDefence()
	{
		// Returns null when no defence-change damage barrier status is present.
		CharacterStatusDefenceChangeDamageBarrier defence = GetDefenceChangeDamageBarrier();
		if (defence != null)
		{
			return defence.Defence;
		}
		return null;
	}

	/// <summary>
	/// バリア残HPを返す
	/// </summary>
	public virtual int GetMonsterBarrierLife()
	{
		if (stageEnemyData != null)
		{
			// The barrier hp from stage data is cast to int; without stage data 0 is returned.
			return (int)stageEnemyData.param.barrierHp;
		}
		
		return 0;
	}

	/// <summary>
	/// エーテル量を返す
	/// </summary>
	public virtual int GetMonsterAether()
	{
		if (stageEnemyData != null)
		{
			return (int)stageEnemyData.param.aether;
		}
		
		return 0;
	}
	
	/// <summary>
	/// モーションにメッセージを送ったようにする
	/// </summary>
	public void OnMessageTrriger(string message)
	{
		// The message goes to the enemy AI controller, if the controller is one, and then to the
		// overridable hook, which does nothing here.
		EnemyAIController aiController = controller as EnemyAIController;
		if (aiController != null)
		{
			aiController.OnMessageTrriger(message);
		}
		OnMessageTriggerImpl(message);
	}
	
	/// <summary>
	/// 実装
	/// </summary>
	/// <param name="message">Message.</param>
	protected virtual void OnMessageTriggerImpl(string message)
	{
		
	}

	/// <summary>
	/// モンスターからのバレット攻撃の順序を指定して投下
	/// 状態は固定なので、MonsterStateEventやMonsterStateCounterでは、使用しないように
	/// </summary>
	/// <param name="args">Arguments.</param>
	protected virtual void MonsterDropBulletOrdering(object[] args)
	{
		// Expected args are bullet no, drop range max, delay, delay range max, wait, wait range
		// max and attack no. The shot aims at the current target with priority active.
		int no = (int)args[0];
		float dropRangeMax = (float)args[1];
		int delay = (int)args[2];
		float delayRangeMax = (float)args[3];
		int wait = (int)args[4];
		float waitRangeMax = (float)args[5];
		int attackNo = (int)args[6];

		MonsterDropBullet(TargetObject, no, dropRangeMax, delay, delayRangeMax, wait, waitRangeMax, attackNo, true);
	}
	
	/// <summary>
	/// モンスターからのバレット攻撃の順序(外部接触優先対象への攻撃)を指定して投下
	/// 状態は固定なので、MonsterStateEventやMonsterStateCounterでは、使用しないように
	/// </summary>
	/// <param name="args">Arguments.</param>
	protected void MonsterDropBulletOrderingWithPriority(object[] args)
	{
		int baseNo = (int)args[0];
		float dropRangeMax = (float)args[1];
		int baseDelay = (int)args[2];
		float delayRangeMax = (float)args[3];
		int baseWait = (int)args[4];
		float waitRangeMax = (float)args[5];
		int attackNo = (int)args[6];
		// Args beyond index 6 are optional and read by array length. Priority active defaults to
		// true; multi-targeting, sorting and sound-before-drop default to false; the sound and
		// effect lead times default to 0.
		bool isActivePriority = (args.Length <= 7) ? true : (bool)args[7];
		bool multiTargeting = (args.Length > 8) ? (bool)args[8] : false;
		float prevCallSe = (args.Length <= 9) ? 0f : (float)args[9];
		float prevCallEffect = (args.Length <= 10) ? 0f : (float)args[10];
		bool isSortByPriority = (args.Length > 11) ? (bool)args[11] : false;
		bool isCallSePrevDrop = (args.Length > 12) ? (bool)args[12] : false;
		
		//全ターゲット(無条件で当たり判定付与対象を)狙う指定
		if(multiTargeting) {
			// Multi-targeting fires one drop at every shootable target and leaves their priorities
			// unchanged.
			foreach(Character target in GetShootableTargets())
				MonsterDropBullet(target, baseNo, dropRangeMax, baseDelay, delayRangeMax, baseWait, waitRangeMax, attackNo, isActivePriority,
					prevCallSe, prevCallEffect, isCallSePrevDrop);
		}
		//優先判定対象狙い
		else
		{
			StageObject targetObject = TargetObject;
			if (isSortByPriority) {
				var targets = GetShootableTargets();
				if (targets.Count > 1) {
					// Sorts ascending by TargetPriority. The difference is scaled by 100 and
					// truncated, so priorities closer than 0.01 compare equal. With no shootable
					// target, the current target is kept.
					targets.Sort((Character a, Character b) => (int)((a.TargetPriority - b.TargetPriority) * 100)); // 昇順で並び替え
				}
				if (targets.Count > 0) {
					targetObject = targets[0];
				}
			}
			MonsterDropBullet(targetObject, baseNo, dropRangeMax, baseDelay, delayRangeMax, baseWait, waitRangeMax, attackNo, isActivePriority,
				prevCallSe, prevCallEffect, isCallSePrevDrop);
			Character chara = targetObject as Character;
			// The chosen character's priority becomes 3, so with sorting it falls behind any
			// target whose priority is below 3 on the next call.
			if(chara != null) chara.TargetPriority = 3f;
		}
	}
	
	/// <summary>
	/// モンスターからのランダムにターゲットの効果範囲にバレット攻撃の順序を指定して投下
	/// 状態は固定なので、MonsterStateEventやMonsterStateCounterでは、使用しないように
	/// </summary>
	/// <param name="args">Arguments.</param>
	protected virtual void MonsterRandomDropBulletOrdering(object[] args)
	{
		int no = (int)args[0];
		float dropRangeMax = (float)args[1];
		int delay = (int)args[2];
		float delayRangeMax = (float)args[3];
		int wait = (int)args[4];
		float waitRangeMax = (float)args[5];
		int attackNo = (int)args[6];
		int range = (int)args[7];
		// The optional ninth arg chooses whether the random offset is applied around targetObject
		// instead of the monster itself.
		bool isTargetPosition = Util.Size(args) > 8 ? (bool)args[8] : false;

		BulletController bullet = MonsterDropBullet(TargetObject, no, dropRangeMax, delay, delayRangeMax, wait, waitRangeMax, attackNo, true);
		if (bullet != null)
		{
			int randX, randZ;
			// Prefers the monster's own System.Random when present. Both sources exclude the upper
			// bound, so a range of 3 gives offsets from -3 to 2 on each axis.
			System.Random randomProxy = GetRandom();
			if (randomProxy != null) {
				randX = randomProxy.Next(-range, range);
				randZ = randomProxy.Next(-range, range);
			} else {
				randX = UnityEngine.Random.Range(-range, range);
				randZ = UnityEngine.Random.Range(-range, range);
			}
			Vector3 dest = gameObject.transform.position;
			if (isTargetPosition && targetObject != null) {
				dest = targetObject.gameObject.transform.position;
			}
			dest.x += randX;
			dest.z += randZ;
			// The bullet's height is kept; only its x and z are moved.
			dest.y = bullet.gameObject.transform.position.y;
			bullet.gameObject.transform.position = dest;
		}
	}
}
