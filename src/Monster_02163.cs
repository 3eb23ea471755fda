/*
 * Boss that fights through AI-driven actions and three side mechanisms. A hidden child search-area
 * object, switched on only between StartSearchPlayer and EndSearchPlayer, sets m_isFoundPlayer and
 * skips the running action when it spots a player. SetDamageOne spawns an effect and makes
 * incoming hits perfect until OnActionEnd turns it off. The AI parameter ParameterKey_StopDamage
 * zeroes all damage and takes priority over the perfect-hit state. LockOnShoot temporarily
 * switches to owner-handled targeting to fire at one chosen player, and the catch skill switches
 * to catch targeting until that action ends.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 絡新婦
/// </summary>
public class Monster_2163 : BossMonster {
	/// <summary>
	/// AIDefence Action 前に実行するActionObjectの名前配列
	/// </summary>
	private string[] execActionObjectName = new string[] {
		"SetTargetable",
		"SetHitMode",
		"Visible",
		"SetupRotateSpeed",
		"SetParameterBoolOrdering",
		"モンスターパラメータBool設定"
	};

	#region PARAMETER

	/// <summary>
	/// ダメージ停止中: bool
	/// </summary>
	private const string PARAMETER_KEY_STOP_DAMAGE = "ParameterKey_StopDamage";

	/// <summary>
	/// 待機行動中: bool
	/// </summary>
	private const string PARAMETER_KEY_WAIT_IDLE = "ParameterKey_WaitIdle";

	#endregion PARAMETER

	#region CONSTANT
	/// <summary>
	/// プレイヤーを索敵した時に発生するエフェクトのIndex:SelectParticleId
	/// </summary>
	enum SelectParticleIdIndex
	{
		Player1 = 0,
		Player2 = 1,
		Player3 = 2,
		Player4 = 3
	}

	/// <summary>
	/// 攻撃IDの識別番号 EnumSkillId
	/// </summary>
	enum cAttackIdIndex
	{
		/// <summary>
		/// Index passed to GetEnemySkillId to find the catch skill's id. OnActionStart, OnActionEnd
		/// and OnActionEndRelease each compare against that id.
		/// </summary>
		Catch = 4,					// プレイヤー捕獲
	}

	/// <summary>
	/// 攻撃IDの識別番号 EnumSkillId
	/// </summary>
	enum dOneAttackIdIndex
	{
		CatchSuccess = 5,			// プレイヤーを捕まえるのに成功した時
	}

	/// <summary>
	/// 防御無視攻撃中に発生しているエフェクトID
	/// </summary>
	private const int DAMAGE_ONE_EFFECT = 17634;
	#endregion CONSTANT

	#region MemberValue
	/// <summary>
	/// 防御無視攻撃中に発生しているエフェクト
	/// </summary>
	private EffectController m_damageOneEffect;

	/// <summary>
	/// プレイヤーの索敵エリア
	/// </summary>
	private Monster_PlayerSearchArea playerSearchArea;

	/// <summary>
	/// プレイヤーを見つけたか
	/// </summary>
	private bool m_isFoundPlayer;
	/// <summary>
	/// 防御無視攻撃中か
	/// </summary>
	private bool m_isPlayingDamageOneSkill;

	#endregion MemberValue
	/// <summary>
	/// AIDefence Action 前に実行するActionObjectの名前配列を取得します。
	/// </summary>
	/// <returns></returns>
	public override string[] ForceExecActionObjectName()
	{
		// Returns this instance's own array, not a static one.
		return this.execActionObjectName;
	}

	protected override void SetupShadow()
	{
		// Shadow nodes are searched only while the list is still empty, so repeated setups reuse
		// what was found. The base setup then runs with size 1.6.
		if (this.shadows.Count == 0) {
			string[] nodeNames = new string[] { "Spine" };
			SearchShadows(nodeNames, this.myTransform, ref this.shadows);
		}
		base.SetupShadow(1.6f);
	}

	protected override void Awake()
	{
		base.Awake();


		// The search area lives on an unnamed child object under this monster and starts inactive,
		// so it detects nothing until StartSearchPlayer switches it on.
		var obj = new GameObject();
		this.playerSearchArea = obj.AddComponent<Monster_PlayerSearchArea>();
		obj.transform.parent = this.gameObject.transform;
		obj.SetActive(false);

		// プレイヤーの目視発見イベントを登録
		this.playerSearchArea.OnFindPlayer = () => {
			// The flag is set before the skip call because SkipCurrentActionBySearchPlayer(true)
			// only goes ahead when m_isFoundPlayer equals its argument.
			this.m_isFoundPlayer = true;
			this.SkipCurrentActionBySearchPlayer(true);
		};
	}
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// AIControllerのパラメータ変更
		this.SetParameter(PARAMETER_KEY_STOP_DAMAGE, false);
		// Both AI parameters start as false, so damage is taken normally and the wait-idle state
		// is off until the AI changes them.
		this.SetParameter(PARAMETER_KEY_WAIT_IDLE, false);
	}
	/// <summary>
	/// ロックオン射撃ターゲットを限定する
	/// </summary>
	/// <param name="args"></param>
	public void LockOnShoot(object[] args)
	{
		// args[0] is the player index, and everything after it becomes the bullet arguments. For
		// example, args {1, a, b} in two-player coop targets the buddy slot and fires with {a, b}.
		int index = (int)args[0];

		// ターゲットキャラクター抽出
		Character tgChara = null;

		// How the target is chosen. In four-player coop the index reads the players array if it is
		// in range. In other coop modes 0 means the current slot and 1 means the buddy slot. Solo
		// play accepts only 0, which means my own character. Any other index leaves the target
		// null, and no shot is fired.
		if(CoopManager.IsValid() && CoopManager.I.IsCoop) {
			if(CoopManager.I.IsCoop4) {
				if(InGameManager.I.players.Length > index) {
					tgChara = InGameManager.I.players[index];
				}
			}
			else {
				if(index == 0) {
					tgChara = InGameManager.I.players[InGameManager.I.CurrentCharacterSlotNo];
				}
				else if(index == 1) {
					tgChara = InGameManager.I.players[CoopManager.I.buddyPlayerSlotNo];
				}
			}
		}
		else {
			if (index == 0) {
				tgChara = CharacterManager.I.myChara;
			}
		}

		// OwnerHadlingターゲット変更
		if (tgChara != null && tgChara.SummonsOwner == null) {
			this.controller.targetMode = ControllerBase.TargetMode.OwnerHandling;
			this.OwnerHandlingTargetObject = tgChara;
			this.TargetObject = tgChara;
			// The AI re-thinks after the target is forced, so the shot that follows aims at the
			// chosen player.
			this.controller.Thinking();

			// 残りの要素を新しい配列に格納する
			List<object> newArgs = new List<object>();
			newArgs.AddRange(args);
			newArgs.RemoveAt(0);

			object[] targetArgs = newArgs.ToArray();
			// GD用Shootを起動
			MonsterDropBulletOrderingWithPriority(targetArgs);
		}

		// 切り替え
		this.controller.targetMode = ControllerBase.TargetMode.MaxHate;
		this.OwnerHandlingTargetObject = null;
	}

	/// <summary>
	/// 防御無視攻撃のエフェクトと状態を切り替える
	/// </summary>
	public void SetDamageOne(bool isActive)
	{
		// Enabling creates the effect on statusTransform at zero offset and rotation. Disabling
		// destroys whatever effect the field holds and clears the state.
		if (isActive == true) {
			// エフェクト生成
			this.m_damageOneEffect = EffectManager.I.Create(DAMAGE_ONE_EFFECT, statusTransform);
			this.m_damageOneEffect.Parent = statusTransform;
			this.m_damageOneEffect.LocalPosition = Vector3.zero;
			this.m_damageOneEffect.LocalRotation = Quaternion.identity;
			// 防御無視攻撃状態にする
			this.m_isPlayingDamageOneSkill = true;
		}
		else {
			// エフェクト削除
			EffectManager.I.Destroy(this.m_damageOneEffect, true);
			this.m_damageOneEffect = null;
			// 解除
			this.m_isPlayingDamageOneSkill = false;
		}
	}

	/// <summary>
	/// プレイヤーを探知開始
	/// </summary>
	public void StartSearchPlayer(object[] args)
	{
		// 初期化
		this.m_isFoundPlayer = false;

		// Arguments are, in order: box centre, box size, particle id and time in milliseconds.
		// Each cast throws if the AI passes a different type.
		var center = (Vector3) args[0];
		var size = (Vector3) args[1];
		int particleId = (int) args[2];
		int timeMSec = (int) args[3];
		this.playerSearchArea.boxCollider.center = center;
		this.playerSearchArea.boxCollider.size = size;
		// Detection is set up around the boss target-cursor transform. Setup runs before the
		// object is activated, so detection starts with the new box and timing.
		this.playerSearchArea.Setup(GetTargetCursorTransform(), particleId, timeMSec);	// BossMonsterのTargetCursorをTargetとして判定する
		this.playerSearchArea.gameObject.SetActive(true);
	}

	/// <summary>
	/// プレイヤーを探知終了
	/// </summary>
	public void EndSearchPlayer()
	{
		this.playerSearchArea.gameObject.SetActive(false);
	}

	/// <summary>
	/// 捕獲できる状態かを判定します。
	/// </summary>
	/// <returns></returns>
	public override bool IsCatchTarget()
	{
		// The parameterless check delegates to the base overload with argument 0.
		return IsCatchTarget(0);
	}

	/// <summary>
	/// ターゲットを見失った位置情報を同期する
	/// </summary>
	private void SyncLostTargetPosition()
	{

		// マルチプレイ
		if(CoopManager.IsSynchronize && CoopManager.I.IsRoomOwner()) {

			var paramPos = new Coop_Model_Position();
			paramPos.position = this.myTransform.position;
			paramPos.direction = this.myTransform.rotation.eulerAngles.y;
			paramPos.dest_object_id = StageManager.I.GetStageObjectId(this);
			CoopManager.I.SendInGameEventPacketBroadcast(paramPos, true);
		}
	}


	/// <summary>
	/// プレイヤーを見つけたことによって行動をスキップします。
	/// </summary>
	public void SkipCurrentActionBySearchPlayer(bool isFoundPlayer)
	{
		// 割り込み行動フラグが食い違う場合は処理しない
		if (this.m_isFoundPlayer != isFoundPlayer || this.StateContext == null) return;

		CharacterStateAction state = this.StateContext.CurrentState as CharacterStateAction;
		if (state != null)
		{
			// Only action states can be skipped. In any other state the call does nothing.
			StartCoroutine(SkipCurrentAction(state, 0));
		}
	}

	/// <summary>
	/// 行動開始
	/// </summary>
	/// <param name="skill">スキル</param>
	public override void OnActionStart(ActionSkillTable.Data skill)
	{
		base.OnActionStart(skill);

		// For the catch skill, targeting switches to NearEnemyCheckCatch. OnActionEnd switches it
		// back to MaxHate.
		if (skill.skillId == GetEnemySkillId((int)cAttackIdIndex.Catch)){
			// プレイヤー捕獲する場合、ターゲットを変更
			this.controller.targetMode = ControllerBase.TargetMode.NearEnemyCheckCatch;
		}
	}

	/// <summary>
	/// 行動終了
	/// </summary>
	/// <param name="skill">終了した行動スキル</param>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		// At the end of every action: player search stops, the perfect-hit state is cleared, catch
		// targeting is undone, and rotation speed goes back to its default.
		base.OnActionEnd(skill);

		// プレイヤー索敵終了
		this.EndSearchPlayer();

		// 防御無視攻撃中だった場合は解除
		if (m_isPlayingDamageOneSkill) {
			SetDamageOne(false);
		}

		// プレイヤー捕獲の行動を終わった場合、元のターゲットに変更
		if (skill.skillId == GetEnemySkillId((int)cAttackIdIndex.Catch)){
			this.controller.targetMode = ControllerBase.TargetMode.MaxHate;
		}

		// 回転速度をデフォルトに戻す
		RotateSpeed = GetDefaultRotateSpeed();
	}

	/// <summary>
	/// 行動終了時にAIの割り込み停止
	/// プレイヤー捕獲のスキルでは処理しない
	/// @param skill 終了したアクション情報
	/// </summary>
	protected override void OnActionEndRelease(ActionSkillTable.Data skill)
	{
		// The catch skill skips the base release of the AI interrupt. A null skill, or any other
		// skill, goes through the base release.
		if (skill != null)
		{
			int catchSkillId = GetEnemySkillId((int)cAttackIdIndex.Catch);
			if (catchSkillId == skill.skillId)
			{
				// プレイヤー捕獲の行動を終わった場合は何もしない
				return;
			}
		}
		base.OnActionEndRelease(skill);
	}

	/// <summary>
	/// ダメージを与える
	/// </summary>
	/// <param name="damage">ダメージ情報</param>
	/// <returns>死亡したか</returns>
	public override int Damage(DamageData damage)
	{
		// When stop-damage is on, the hit is guarded and both damage values are set to 0. Only
		// when it is off can the perfect-hit state apply.
		bool isStopDamage = GetParameter<bool>(PARAMETER_KEY_STOP_DAMAGE);

		if (isStopDamage)
		{
			damage.IsGuard = true;
			damage.DamageValue = 0;
			damage.ElementDamageValue = 0;
		}
		// 防御無視攻撃中の場合は強制貫通を与える
		else if (this.m_isPlayingDamageOneSkill) {
			damage.SetPerfect(this);
		}

		// Base呼び出し
		return base.Damage(damage);
	}
}
