/*
 * Part monster that belongs to a Monster_2166 parent. On Start, if it was spawned by the
 * CharaGroup trigger and its AI number is 0, it finds the parent at cluster offset 1. It then dies
 * when the parent dies and moves to spawn point 100 or 101, depending on whether the parent
 * reports it as the first part. While the parent is alive, Death does not kill the part: it
 * refills HP, hides the HP bar and starts the parent's down phase. Targetability decides both
 * whether the part can be damaged and whether it counts as stealthed, and the parent's
 * DisableThinkingEnable flag decides whether bad statuses can stop its thinking.
 */
using UnityEngine;

/// <summary>
/// 兼次
/// </summary>
public class Monster_2167 : BossMonster {
	#region CONSTANT
	/// <summary>
	/// AIからAction開始をさせるためのMessage
	/// </summary>
	private static readonly string ON_MESSAGE_START_ACTION = "OnStartAction";

	/// <summary>
	/// 初回PartsかどうかのKey
	/// </summary>
	private static readonly string key_first_pair = "key_first_pair";
	#endregion CONSTANT

	#region MemberValue
	/// <summary>
	/// AIDefenceとして実行するActionObject一覧
	/// </summary>
	private static readonly string[] execActionObjectName = new string[] {
		// CharacterStateAction
		"SetTargetable",
		"ReturnStartPosition",

		"SetHitMode",
		"SetEnableCage",
		"SetNodeActive"
	};

	/// <summary>
	/// AI思考を無効にするか
	/// </summary>
	public bool DisableThinkingEnable { get; set; }

	/// <summary>
	/// パーツかどうかの値 AI
	/// </summary>
	private static readonly int PARTS_AI = 0;

	/// <summary>
	/// ペアモンスターのspawnID
	/// </summary>
	private static readonly int[] pair_spawn_ids = new int[] { 100, 101 };

	/// <summary>
	/// 初期位置
	/// </summary>
	private Vector3 m_startPosition = Vector3.zero;

	/// <summary>
	/// 初期回転
	/// </summary>
	private Quaternion m_startRotate = Quaternion.identity;

	/// <summary>
	/// 親モンスター
	/// </summary>
	private Monster_2166 m_parentMonster;

	#endregion MemberValue

	/// <summary>
	/// Character Can Running Function
	/// </summary>
	public override bool CanRunning() { return false; }

	protected override void SetupShadow()
	{
		// Shadows are searched on the two part nodes only while the list is empty. The base setup
		// runs with size 2.0.
		if (this.shadows.Count == 0) {
			string[] nodeNames = new string[] { "R_Parts", "L_Parts" };
			SearchShadows(nodeNames, this.myTransform, ref this.shadows);
		}
		base.SetupShadow(2.0f);
	}

	/// <summary>
	/// AIDefence Action 前に実行するActionObjectの名前配列を取得します。
	/// </summary>
	/// <returns></returns>
	public override string[] ForceExecActionObjectName()
	{
		// Returns the shared static list of AI-defence action objects.
		return execActionObjectName;
	}

	/// <summary>
	/// 初期処理
	/// </summary>
	protected override void Start()
	{
		// SetPartsMonster runs before the start pose is recorded, so ReturnStartPosition goes back
		// to the spawn point the part was moved to, not to its original placement.
		base.Start();

		// パーツとして設定する
		SetPartsMonster();

		// 初期値情報を取得
		m_startPosition = transform.position;
		m_startRotate = transform.rotation;
	}

	/// <summary>
	/// パーツとして設定
	/// </summary>
	private void SetPartsMonster()
	{
		// SpawnTriggerがPartsのSpawnかの判定
		if (stageEnemyData.data.appear == (int)Refer.SpawnTrigger.CharaGroup &&
		    // Partsの番号で分岐させる
		    MonsterAi == PARTS_AI) 
		{
			// 親を検索する
			Monster monster = MonsterUtility.GetMonsterFromOffsetClusterId(stageEnemyData, 1);
			// A monster found at offset 1 that is not a Monster_2166 is ignored, and the part then
			// acts on its own with no parent.
			Monster_2166 parent = monster as Monster_2166;
			if (parent != null)
			{
				m_parentMonster = parent;
				// When the parent dies this calls Death. That call only reaches base.Death if
				// BackToParent then sees the parent as dead.
				m_parentMonster.OnDead += () => { this.Death(); };		// 親が死んだら、パーツ側も死亡させる

				// 初回の召喚かで出現位置を変える
                bool isFirst = m_parentMonster.IsFirstSummonParts();
				SetParameter(key_first_pair, isFirst);
                PositionToSpawnPoint((isFirst) ? pair_spawn_ids[0] : pair_spawn_ids[1]);
			}
		}
	}

	public override void StopAppeal()
	{
		// 親がいる場合はAIにAction開始を送る
		if (m_parentMonster != null)
		{
			// With a parent, the appeal end is handed to the AI as the message "OnStartAction"
			// instead of the base behaviour.
			OnMessageTrriger(ON_MESSAGE_START_ACTION);
		}
		else
		{
			base.StopAppeal();
		}
	}

	/// <summary>
	/// 強制的に死亡
	/// </summary>
	public override void Death()
	{
		// 親へ通知する
		if (BackToParent()) {
			// Death is taken over while the parent is alive: the part stays alive and the parent
			// goes down.
			return;
		}

		base.Death();
	}

	/// <summary>
	/// 親モンスターに戻る
	/// </summary>
	private bool BackToParent() {

		// 親がいない、または死亡している場合
		if (m_parentMonster == null || m_parentMonster.IsDead()) {
			// With no parent, or a dead parent, the normal death goes ahead.
			return false;
		}
		
		// HPを全快にする
		ResetHp();

		// 親モンスターのダウンを開始する
		m_parentMonster.OnDownStart();
		// Returning true tells Death to skip the base death.
		return true;
	}

	/// <summary>
	/// ターゲット可能状態にする
	/// </summary>
	/// <param name="enable"></param>
	public override void SetTargetable(bool enable)
	{
		// The two flags are always kept opposite. The base method is not called.
		IsTargetable = enable;
		IsNonTarget = !enable;
	}
	/// <summary>
	/// ダメージを受けれるかの確認
	/// </summary>
	/// <param name="hitObj">攻撃を当ててきたGameObject</param>
	/// <param name="ac">攻撃データ</param>
	/// <returns>ダメージを受けれる場合はtrue: ダメージを受けれない場合はfalse</returns>
	protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
	{
		// ターゲット不可の場合はダメージを受けない
		if (!this.IsTargetable)
		{
			// An untargetable part takes no damage, whatever the base check would say.
			return false;
		}
		return base.IsDamageableState(hitObj, ac);
	}

	/// <summary>
	/// 状態異常により思考を無効にするかを判定します
	/// </summary>
	/// <returns>思考を無効にする場合はtrue</returns>
	public override bool IsDisableThinkingByBadStatus()
	{
		// 思考無効が指示されていない場合は判定しない
		if (!DisableThinkingEnable) {
			// Unless the parent has set this flag through SendMessageToPartsMonster, bad statuses
			// never disable this part's thinking.
			return false;
		}

		return base.IsDisableThinkingByBadStatus();
	}

	/// <summary>
	/// 初期位置に戻る処理
	/// </summary>
	private void ReturnStartPosition()
	{
		// A dead part is not moved back.
		if (IsDead())
		{
			return;
		}

		// The start rotation is also written to TargetRotate, so the turn logic does not rotate
		// the part away from the restored pose.
		this.myTransform.position = m_startPosition;
		var rot = m_startRotate;
		this.myTransform.rotation = rot;
		this.TargetRotate = rot;
	}

	/// <summary>
	/// HPを回復するだけではなく、HPバーを非表示にする
	/// </summary>
	private void ResetHp()
	{
		// Adds MaxHp, which refills HP completely, and then hides the HP bar.
		AddHp(MaxHp, false, false);
		HideHpBar();
	}

	/// <summary>
	/// 移動・回転のイージング
	/// </summary>
	private void MoveRotateEasing(object[] args)
	{
		// Arguments are three floats: easing time in milliseconds, movement scale and rotation
		// scale. A different type throws.
		float easingTeimMilSec = (float)args[0];
		float vecScala = (float)args[1];
		float rotScala = (float)args[2];
		// Easing only starts while the current state is an action state. Otherwise the call does
		// nothing.
		CharacterStateAction state = this.StateContext.CurrentState as CharacterStateAction;
		if (state == null) { return; }
		state.StartMoveRotateEasing(easingTeimMilSec, vecScala, rotScala);
	}

	/// <summary>
	/// SpawnPosにポジションを動かす
	/// @param _spawnId 動かす位置情報
	/// </summary>
	private void PositionToSpawnPoint(int _spawnId)
	{
		// An unknown spawn id leaves the position unchanged. A found point sets position, rotation
		// and TargetRotate.
		EnemySpawnPoint spawn = StageManager.I.GetEnemySpawnPoint(_spawnId);
		if (spawn != null) {
			myTransform.position = spawn.transform.position;
			var rot = spawn.transform.rotation;
			myTransform.rotation = rot;
			TargetRotate = rot;
		}
	}

	public override bool IsShowNameBossAppear()
	{
		//親が存在する場合は名前を出さない
		if (m_parentMonster != null) {
			// While a parent exists, the boss name is not shown on appearance.
			return false;
		}
		return true;
	}

	public override void ShowExplamationMark()
	{
		//親が存在する場合はビックリ演出出さない
		if (m_parentMonster != null) {
			// While a parent exists, the exclamation effect is not shown.
			return;
		}

		base.ShowExplamationMark();
	}

	public override bool IsStealth()
	{
		// The part counts as stealthed whenever it is untargetable.
		return !IsTargetable;
	}
}
