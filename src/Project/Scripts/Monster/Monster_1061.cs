/*
 * Runs a boss that grabs a character, plays a tap-based quick time event (QTE) for the grabbed
 * local player, and picks the follow-up action from the result. A separate stand HP absorbs hits
 * while the boss is not downed: each hit lowers it by an amount set per weapon attribute in the AI
 * parameters, and at zero the mode switches to DOWN_TYPE so later hits reach the base damage path.
 * The action start and end callbacks set the flags m_KeepCatch and m_eatMotion, and Update polls
 * the judge component each frame through CatchUpdate. In synchronized play the room owner
 * broadcasts stand HP and a grabbed guest broadcasts its QTE result; HandleCoopEvent stores both.
 * SetupQTE must run in Start before any catch, because it creates the icons and caches the tables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AISystem;

/// <summary>
/// モンスター：マンイーター 第1話ボス
/// </summary>
public class Monster_1061 : MiddleMonster
{
	/// <summary>
	/// Value of m_modeType that marks the downed state. While it is set, Damage passes hits to the
	/// base, and neither catch completion nor QTE action overrides run.
	/// </summary>
	private const int DOWN_TYPE = 2; //!< ダウン処理.
	/// <summary>
	/// Clip played on the grabbed character during Catch_Keep. It is loaded at runtime if that
	/// character does not already list it.
	/// </summary>
	private const string CATCH_ANIM = "anm_00000142";
	/// <summary>
	/// Packet key for stand HP. It must match between SendIntParam and HandleCoopEvent.
	/// </summary>
	private const string STAND_KEY = "stand";
	/// <summary>
	/// Packet key for the grabbed guest's QTE result, read in HandleCoopEvent.
	/// </summary>
	private const string QTE_KEY = "qte";
	/// <summary>
	/// Countdown in seconds used when the event table gives no start wait. If judging has not begun
	/// when the countdown runs out, the QTE is finished without a result.
	/// </summary>
	private const float EVENT_WAIT_TIME = 10.0f;
	/// <summary>
	/// Vertical local position of the QTE icons under the UI logo root.
	/// </summary>
	private const float EVENT_QTE_POSY = -400.0f;

	/// <summary>
	/// Action numbers passed to GetEnemySkillId to get skill ids. Catch, Catch_Keep and Eat_Chara
	/// end through ActionEndExec instead of the base.
	/// </summary>
	protected enum MonsterAction
	{
		Catch = 1,
		Catch_Keep = 2,
		Eat_Chara = 3,
		QTE_Failed = 4,
		Down = 5,
		StandUp = 6,
	}

	/// <summary>
	/// モンスターアクション実行オブジェクト
	/// </summary>
	protected string[] ExecActionObjectName = {
		"CatchCompleteCheck",
		"StartQTEJudge",
		"SetHitMode",
		"DamageCatchParamOrdering",
		"SetNoCatchFlagAndReleaseAllCatchCharacter",
	};

	/// <summary>
	/// モンスターのみが共有するパラメータ
	/// </summary>
	private int m_StandHp;
	/// <summary>
	/// Refills m_StandHp when the StandUp action starts.
	/// </summary>
	private int m_StandMaxHp;
	/// <summary>
	/// ModeType read from the AI controller. Restored into m_modeType on StandUp.
	/// </summary>
	private int m_DefaultType;
	/// <summary>
	/// Current mode. DOWN_TYPE means downed, and Monster_1062 reads 0 as the normal walk.
	/// </summary>
	protected int m_modeType;
	/// <summary>
	/// True from the start of Catch_Keep until it ends. CatchUpdate does nothing while this is
	/// false.
	/// </summary>
	private bool m_KeepCatch;
	/// <summary>
	/// SetQTEParameter replaces this with hitDatas[0].num0, and CreateEventJudge copies it into
	/// every judge's requiredNum.
	/// </summary>
	private int m_CatchReleaseTap = 5;//! 正解しQTEを終えるのに必要なタップの数
	private bool m_eatMotion = false;	//! 食べるアニメーションである
	/// <summary>
	/// Stays null until SetAIParam finds an EnemyAIController with a runtime controller. Update
	/// retries every frame while it is null.
	/// </summary>
	private AIRuntimeController m_aiRunTimeController;
	private IntParameter modeTypaParameter;
	/// <summary>
	/// Five damage amounts, indexed 0 none, 1 slash, 2 beat, 3 stab, 4 magic, and picked by weapon
	/// attribute. A missing parameter leaves its entry at 0, which StandDamage raises to 1.
	/// </summary>
	private int[] m_DmgParameterArray;
	/// <summary>
	/// QTE result carried by the last QTE_KEY packet.
	/// </summary>
	private bool m_GuestQTESuccess;
	/// <summary>
	/// Set when a QTE_KEY packet arrives. Cleared when Catch starts and when the host consumes it
	/// in QTEActionEndProc.
	/// </summary>
	private bool m_ReceiveData;
	/// <summary>
	/// Set only when the AI parameters were fetched late from Update. It makes the next
	/// QTEActionEndProc return false once and then clears itself.
	/// </summary>
	private bool m_DisconnectHost;

	/// <summary>
	/// 他のモンスターからQTEが受けれるように
	/// </summary>
	private int m_CashQteId;
	private bool mPlayableQTE = false;	//! 現在のキャラクターが捕まれているユーザーであるか
	/// <summary>
	/// Set by CatchCompleteCheck, and by StartQTEEventJudge on a guest that sets up the QTE itself.
	/// Cleared by FinishQTEEevnt.
	/// </summary>
	private bool m_IsCatchExec = false;	//! つかみ実処理を行ったら

	/// <summary>
	/// QTEイベント情報
	/// </summary>
	private QuestGenerateModel.QuickTimeEventInfo		m_eventInfo = null;		//! 発生テーブル
	/// <summary>
	/// Event tables taken from the stage generate data. Null if the stage has no QTE.
	/// </summary>
	private List<QuestGenerateModel.QuickTimeEventInfo>	m_qteEventInfoList;		//! ロードしているイベント情報
	/// <summary>
	/// Command resources, looked up by commandId.
	/// </summary>
	private List<QuestGenerateModel.CommandEventResourceInfo> m_qteCommandResourceList;	//! ロードしている指示情報
	/// <summary>
	/// Commands that share the order value of the group being judged now.
	/// </summary>
	private List<QuestGenerateModel.QuickTimeEventInfo.CommandInfo> m_currentCommands = new List<QuestGenerateModel.QuickTimeEventInfo.CommandInfo>();
	/// <summary>
	/// Number of commands used up across all groups, compared against MaxCommandCount.
	/// </summary>
	private int	m_currentIndex	= 0;
	/// <summary>
	/// Position inside m_currentCommands, which is also the icon slot of the active judge.
	/// </summary>
	private int m_commandIndex	= 0;
	/// <summary>
	/// Pre-judge countdown in seconds. FinishQTEEevnt sets it to -1 so the countdown stops.
	/// </summary>
	private float m_startWaitTime = 0.0f;
	/// <summary>
	/// Five icon slots. Commands in a group beyond the fifth are never shown or judged.
	/// </summary>
	private UI_InGameQuickTimeEvent[]		m_eventIconList = new UI_InGameQuickTimeEvent[5];
	/// <summary>
	/// Result of the most recent judge. It becomes the final QTE result when NextStep finishes.
	/// </summary>
	private bool m_IsSuccess	= false;
	/// <summary>
	/// True from StartQTEEvent until FinishQTEEevnt.
	/// </summary>
	private bool m_IsEventTime	= false;
	/// <summary>
	/// True while judges are running, from StartQTEEventJudge until EndQTEJudge.
	/// </summary>
	private bool m_IsEventJudge = false;

	public Monster_1061()
	{
	}

	/// <summary>
	/// 現在キャラクターが、掴まれているプレイヤーであるか？
	/// </summary>
	/// <returns>The catch owner character.</returns>
	private bool IsCatchOwnerCharacter()
	{
		// Looks only at the first character of the first catch entry. It counts as the owner when
		// it has a UserController, meaning the local player is the one held.
		List<Character> chara_list = GetCatchCharacterLists();
		if (chara_list == null) {
			return false;
		}

		return chara_list[0].gameObject.GetComponent<UserController>() != null;
	}

	private bool IsCatchAICharacter()
	{
		List<Character> characters = GetCatchCharacterLists();
		if (characters == null) {
			return false;
		}

		// True when the held character is a playable AI.
		return characters[0].IsPlayableAI;
	}

	private List<Character> GetCatchCharacterLists()
	{
		// Returns null instead of an empty list, so callers can index [0] after a single null
		// check.
		if (catchParams.Count <= 0) {
			return null;
		}
		List<Character> chara_list = catchParams [0].Characters;
		if (chara_list == null || chara_list.Count == 0) {
			return null;
		}
		return chara_list;
	}
	
	protected bool IsDeathCatchCharacter()
	{
		List<Character> chara_list = GetCatchCharacterLists();
		if (chara_list == null) {
			return false;
		}
		// True once the held character's HP has reached zero or below.
		return chara_list[0].Hp <= 0;
	}

	private bool IsInValidActionEnd(int id)
	{
		// A skill matching any of these three ends through ActionEndExec. That method has no
		// branch for Catch, so the end of Catch triggers nothing here.
		return (id == GetEnemySkillId((int)MonsterAction.Catch))
				|| (id == GetEnemySkillId((int)MonsterAction.Catch_Keep))
				|| (id == GetEnemySkillId((int)MonsterAction.Eat_Chara));
	}

	private bool IsTargetAction(int id, MonsterAction target)
	{
		return id == GetEnemySkillId((int)target);
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		// クエスト情報を格納
		m_StandHp = GetMonsterBarrierLife();
		// The barrier life is the stand HP, and its starting value is kept so StandUp can refill
		// it.
		m_StandMaxHp = m_StandHp;

		// クイックタイムイベントのデータロード
		SetupQTE();

        // AIパラメータ取得
		SetAIParam();
    }

	protected override void SetupShadow()
	{
		// Searches for the Root shadow only on first setup.
		if (shadows.Count == 0) {
			SearchShadows(new string[] {"Root"}, myTransform, ref shadows);
		}
		base.SetupShadow(0.9f, false, false);
	}

	protected override void Update()
	{
		// Runs the QTE polling and the eat-rotation override after base.Update each frame.
		base.Update();

		// QTE中の時の処理
		CatchUpdate();

		// つかみ中で食べるアニメーション中は回転方向を変更しない
		UpdateCatchPlayerRotation();

        // AIパラメータが取得出来なかった場合取得し直す
        if (m_aiRunTimeController == null)
        {
            // A late fetch passes true, which sets m_DisconnectHost.
            SetAIParam(true);
        }
    }

	/// <summary>
	/// Destroying the icons and finishing the event also restores the pause button and unhooks
	/// OnTouchUp from Gesture.
	/// </summary>
	protected override void OnDestroy()
	{
		// Iconは消しとく
		DestroyIcon();

		// QTEが失敗した場合も終了
		FinishQTEEevnt();

		base.OnDestroy();
	}

	/// <summary>
	/// Run時はWalkを再生
	/// </summary>
	public override void PlayMotionRun()
	{
		// Running always plays the walk motion.
		PlayMotionWalk();
	}
	
	protected override void PlayCamera()
	{
		// QTEつかみの中フラグでやっている。
		// カメラへの登録処理を掴み中キャラクター以外が処理していたので、
		// つかみキャラクターのみ実行するように修正
		if (!IsCatchOwnerCharacter()) {
			// Only the instance whose held character is the local user registers the camera.
			return;
		}
		base.PlayCamera();
	}

	/// <summary>
	/// モンスタースキル実行時の処理項目
	/// </summary>
	/// <returns>The execute action object name.</returns>
	public override string[] ForceExecActionObjectName()
	{
		return ExecActionObjectName;
	}

	/// <summary>
	/// つかみ開始時のコールバック
	/// </summary>
	/// <param name="target">Target.</param>
	public override void OnStartCatchTarget (Character target)
	{
		// For a user-controlled target: turns off its character controller, turns on gravity,
		// clears IsBindOnlyCatch, and blocks character switching. Then the base catch runs.
		if (target != null) {
			if (target.controller as UserController != null) {
				// コライダー無効
				target.characterController.enabled = false;
				target.IsGravity = true;
				// 武器だけコライダーが無効にならないので
				target.IsBindOnlyCatch = false;

				// 1キャラ操作を変更できないようにする
				if (InGameManager.IsValid())
					InGameManager.I.IsValidCharaChange = false;
			}
		}
		base.OnStartCatchTarget(target);
	}

    /// <summary>
    /// Reads ModeType and the five damage parameters from the AI controller. It returns early and
    /// changes nothing if either controller is missing. On a successful read it allocates a new
    /// damage array each call.
    /// </summary>
    private void SetAIParam(bool isDisconnect = false)
    {
        // AI設定
        EnemyAIController aic = controller as EnemyAIController;
        if (aic == null)
        {
            return;
        }
        m_aiRunTimeController = aic.aiRuntimeController;

        if (m_aiRunTimeController == null)
        {
            return;
        }
        modeTypaParameter = (IntParameter)aic.aiRuntimeController.controller.GetParameter("ModeType");
        if (modeTypaParameter != null) {
            m_modeType = modeTypaParameter.Value;
			m_DefaultType = modeTypaParameter.Value;
		}
		// Index order here must match WeaponAttribute values, because GetAttributeDamage indexes
		// with them directly.
		m_DmgParameterArray = new int[5];
		IntParameter none_dmg = (IntParameter)aic.aiRuntimeController.controller.GetParameter("NoneDmg");
		if (none_dmg != null) {
			m_DmgParameterArray [0] = none_dmg.Value;
		}

		IntParameter slash_dmg = (IntParameter)aic.aiRuntimeController.controller.GetParameter("SlashDmg");
		if (slash_dmg != null) {
			m_DmgParameterArray [1] = slash_dmg.Value;
		}

		IntParameter beat_dmg = (IntParameter)aic.aiRuntimeController.controller.GetParameter("BeatDmg");
		if (beat_dmg != null) {
			m_DmgParameterArray [2] = beat_dmg.Value;
		}

		IntParameter stab_dmg = (IntParameter)aic.aiRuntimeController.controller.GetParameter("StabDmg");
		if (stab_dmg != null) {
			m_DmgParameterArray [3] = stab_dmg.Value;
		}

		IntParameter magic_dmg = (IntParameter)aic.aiRuntimeController.controller.GetParameter("MagicParam");
		if (magic_dmg != null) {
			m_DmgParameterArray [4] = magic_dmg.Value;
		}

		if ( isDisconnect ) {
			m_DisconnectHost = true;
		}
    }

	/// <summary>
	/// アクション開始時のコールバック
	/// </summary>
	/// <param name="skill">Skill.</param>
	public override void OnActionStart(ActionSkillTable.Data skill)
	{
		// Runs before the base so the catch flags and QTE parameters are set when the base
		// processes the skill.
		ActionStartExec(skill);

		// パラメータを初期化してベース側を行う
		base.OnActionStart(skill);
	}

	/// <summary>
	/// アクション終了時のコールバック
	/// </summary>
	/// <param name="skill">Skill.</param>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		// 通常実行では無いアクションID だけ切り替え
		if (IsInValidActionEnd(skill.skillId)) {
			// The three catch-related skills skip the base end and go through ActionEndExec.
			ActionEndExec(skill);
		}
		else {
			// 通常行動として行う
			base.OnActionEnd(skill);
		}
	}

	/// <summary>
	/// Sets state for each MonsterAction the moment its skill starts.
	/// </summary>
	private void ActionStartExec(ActionSkillTable.Data skill)
	{
		if (IsTargetAction(skill.skillId, MonsterAction.Catch)) {
			
			// 選択開始時に初期化を行う
			m_ReceiveData = false;
			// 追加パラメータからQTEテーブルIDを読み込み
			int attack_id = skill.attackIds [0];
			if (AttackTable.Datas.ContainsKey(attack_id)) {
				SetQTEParameter(AttackTable.Datas[attack_id]);
			}
			
		} else if (IsTargetAction(skill.skillId, MonsterAction.Catch_Keep)) {
			// Animationメモリが許容しきれてないので、キャラクターのインスタンスをまたぐものは最初に呼ぶ仕組みにする
			m_KeepCatch = true;
			// Starts the held character's catch animation and turns it toward the weak point.
			SetCatchCharacterState();
		} else if (IsTargetAction(skill.skillId, MonsterAction.Eat_Chara)) {
			m_eatMotion = true;
        } else if (IsTargetAction(skill.skillId, MonsterAction.Down)) {
            // Only a guest in synchronized play finishes the QTE when Down starts.
            if (CoopManager.IsSynchronize && !Singleton<CoopManager>.I.IsRoomOwner()) {
                //キャッチアクションを行っていた時にダウン状態になった場合、QTE終了処理を実行
                FinishQTEEevnt();
            }
        } else if (IsTargetAction(skill.skillId, MonsterAction.StandUp)) {
			// 立ち上がりでステータスを初期化
			m_modeType = m_DefaultType;
			// StandUp restores the starting mode and refills stand HP, so the next knockdown again
			// needs m_StandMaxHp of damage.
			m_StandHp = m_StandMaxHp;
		}
	}

	private void ActionEndExec(ActionSkillTable.Data skill)
	{
		// Ending Catch_Keep closes the QTE. Then QTEActionEndProc either forces a follow-up action
		// (true) or leaves the normal end to the base (false).
		if (IsTargetAction(skill.skillId, MonsterAction.Catch_Keep)) {
			// キャッチアクションが終了していたらQTE終了をここで行う、次のアニメーションは切り離れたタイミングで選択したアニメーションを再生する
			FinishQTEEevnt();
			m_KeepCatch = false;

			// アニメーションをQTE選択結果に上書きする
			if (!QTEActionEndProc()) {
				base.OnActionEnd(skill);
			}
		}
		else if (IsTargetAction(skill.skillId, MonsterAction.Eat_Chara)) {
			// 食べる動作は済んだ
			m_eatMotion = false;

			// After eating, the rotation override stops and the normal end runs.
			base.OnActionEnd(skill);
		}
	}

	/// <summary>
	/// 待機開始.
	/// </summary>
	public override void OnIdleStart()
	{
		// つかんでいたら離す
		ReleaseAllCatchCharacter(false);

		// 基本行動
		base.OnIdleStart();
	}

	/// <summary>
	/// Plays CATCH_ANIM on the held character. If the clip is not registered yet, it is loaded
	/// through ResourceManager, added, and played when the load finishes; a null asset skips it.
	/// </summary>
	private void SetCatchCharacterState()
	{
		List<Character> chara = GetCatchCharacterLists();
		if (chara == null) {
			return;
		}
		
		if (!chara[0].animationNames.Contains(CATCH_ANIM)) {
			string name = CATCH_ANIM;
			string path = CharacterManager.GetPlayerAnimationPath(name);
			StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, (anim_asset) =>
			                                                      {
				if(anim_asset == null) return;
				chara[0].AddAnimationClip( Singleton<CharacterManager>.I.LoadCharacterAnimation(name));
				chara[0].animation.Stop();
				chara[0].animation.Play(name);
			} ));
		}
		else {
			chara[0].animation.Stop();
			chara[0].animation.Play(CATCH_ANIM);
		}

		// Points from the held character to the weak point. y is dropped so only the yaw changes.
		Vector3 direction = GetWeakPointTransform ().position - chara [0].myTransform.position;
		direction.y = 0; //!< 高さ情報は破棄する
		chara[0].TargetRotate = Util.LookRotation(direction);

	}

	/// <summary>
	/// QuickTime更新処理
	/// </summary>
	private void CatchUpdate()
	{
		// Runs only while Catch_Keep is active.
		if (!m_KeepCatch) {
			return;
		}

		// When the judge reports its end: stores the result, removes the judge, and calls
		// NextStep, through the icon's result display if that icon is visible or directly if not.
		if ( m_IsEventJudge ) {
			QuickTimeEventBase judge = base.gameObject.GetComponent<QuickTimeEventBase>();
			if ( judge != null ) {
				if ( judge.IsJudgeEnd() ) {
					m_IsSuccess = judge.IsSuccess();
					DestroyJudge();

					if ( m_eventIconList[m_commandIndex].gameObject.activeSelf ) {
						m_eventIconList[m_commandIndex].ResultStart(m_IsSuccess, ()=>NextStep(),0.3f);
					}
					else {
						NextStep();
					}
				}
			}
		}
		else if ( m_IsEventTime && m_startWaitTime > 0.0f ) {
			// Counts the start wait down while the event is open but judging has not begun. For
			// example, startWaitTime 500 gives 5 seconds, and the event is finished once the
			// countdown drops below zero.
			m_startWaitTime -= Singleton<TimeManager>.I.DeltaTime3D;
			if ( m_startWaitTime < 0.0f ){
				FinishQTEEevnt();
			}
		}

		// Each frame the flag stays set in synchronized play, the result received from the grabbed
		// guest is applied.
		if ( CoopManager.IsSynchronize && m_ReceiveData ) {
			QuickTimeEventInputComplete( m_GuestQTESuccess );
		}
	}

	/// <summary>
	/// つかんだプレイヤーが、モンスターのオーナーの場合
	/// 回転を、つかんだ状態の物に無理矢理する
	/// </summary>
	private void UpdateCatchPlayerRotation()
	{
		// While eating, the held character is forced to face the same way as the catch transform,
		// overriding any other turning.
		if (!m_eatMotion) {
			return;
		}

		List<Character> chara = GetCatchCharacterLists();
		if (chara == null) {
			return;
		}

		// 食べるアクションである限りキーとなるトランスフォームの回転に追従する
		Quaternion rotate = catchParams[0].CatchTransform.rotation;


		//  回転方向を無理矢理変更
		chara[0].TargetRotate = rotate;
	}

	/// <summary>
	/// つかみ完了時にQTEを開始し、指定アクションへ遷移する
	/// </summary>
	/// <param name="args">Arguments.</param>
	protected void CatchCompleteCheck(object[] args)
	{
		// Expects args[0] as an int skill number and args[1] as a bool QTE switch. With no held
		// character or in the downed mode it returns without starting a QTE or forcing an action.
		if (catchParams.Count == 0) {
			return;
		}
		// QTEが無い場合は行わずに矯正遷移
		if ( catchParams[0].Characters.Count == 0 || m_modeType == DOWN_TYPE ) {
			return;
		}


		int activeid = (int)args [0];
		bool isuseQTE = (bool)args [1];
		
		// Starts the QTE only on the held local user, then forces the given action through
		// ForcePlayEnemyActionCheck.
		SetUpIsCatchingQTE(isuseQTE);

		ForcePlayEnemyActionCheck (activeid);
		m_IsCatchExec = true;
	}

	protected void StartQTEJudge()
	{


		// Starts judging only when the local user is the one held.
		mPlayableQTE = IsCatchOwnerCharacter();
		if (mPlayableQTE == true) {

			StartQTEEventJudge(this);
		}
	}

	/// <summary>
	/// つかみステートを矯正終了する
	/// </summary>
	/// <param name="args">Arguments.</param>
	protected void SetNoCatchFlagAndReleaseAllCatchCharacter(object[] args)
	{
		// Expects args[0] as a float wait time and args[1] as a bool. Each held character gets
		// SetNotChatch(wait_time) before all are released.
		float wait_time = (float)args[0];
		bool is_alive = (bool)args[1];

		List<Character> chara_list = GetCatchCharacterLists ();
		if (chara_list == null) {
			return;
		}
		for (int i = 0; i < chara_list.Count; ++i) {
			chara_list [i].SetNotChatch (wait_time);
		}
		ReleaseAllCatchCharacter (is_alive);
	}

	private void ForcePlayEnemyActionCheck(int targetSkillNo)
	{
		// オリジナルかスタンドアロンでないと強制的に演出を行わない。
		if(!IsOriginal && !IsStandalone)
		{
			return;
		}
		ForcePlayEnemyAction(targetSkillNo);
	}

	private int GetAttributeDamage(StageObject attacker)
	{
		// Returns 1 if the AI damage parameters were never read.
		if (m_DmgParameterArray == null) {
			return 1;
		}

		Player player = attacker as Player;
		if (player == null) {
			// Attackers that are not players, and players with no weapon, use the NoneDmg value.
			return m_DmgParameterArray[0];
		}

		if (player.EquipWeapon == null) {
			return m_DmgParameterArray [0];
		}

		// WeaponAttribute is cast to an index, so it must be 0 to 4.
		return m_DmgParameterArray[(int)player.EquipWeapon.WeaponAttribute];
	}

	private void StandDamage(int damageValue)
	{
		// Raises zero or negative damage to 1. For example, stand HP 3 takes hits of 0, 0 and 1
		// (each counted as 1), and goes down on the third.
		if (damageValue <= 0) {
			damageValue = 1;
		}
		m_StandHp -= damageValue;

		// HP is not clamped at zero. Reaching it sends OnStandDown and switches to DOWN_TYPE.
		if (m_StandHp <= 0) {
			// ダウンイベントの発生
			OnMessageTrriger("OnStandDown");
			m_modeType = DOWN_TYPE;
		}
	}

	/// <summary>
	/// A synchronized guest hands every hit to the base. Otherwise, outside the downed mode, hits
	/// only lower stand HP and return 0, and the owner broadcasts the new stand HP.
	/// </summary>
	public override int Damage(DamageData damage)
	{
		if ( CoopManager.IsSynchronize && !Singleton<CoopManager>.I.IsRoomOwner() ) {
			return base.Damage (damage);
		}

		// ダウン中では無い場合
		if ( m_modeType != DOWN_TYPE ) {
			// スタンダウンHP残量減少
			// 食らった属性から減少量を計算
			int damageValue = GetAttributeDamage( damage.Attacker );
			StandDamage( damageValue );
			if ( CoopManager.IsSynchronize && Singleton<CoopManager>.I.IsRoomOwner() ) {
				SendIntParam( STAND_KEY, m_StandHp );
			}
			return 0;
		}
		return base.Damage ( damage );
	}

	/// <summary>
	/// モンスター状態量の送信
	/// </summary>
	private void SendIntParam(string key, int value)
	{
		// Broadcasts an integer state with this monster's stage object id so other clients can
		// route it back here.
		Coop_Model_MonsterParameterInt model = new Coop_Model_MonsterParameterInt();
		model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( this );
		model.Key = key;
		model.IntegerValue = value;
		Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_MonsterParameterInt>(model);
	}

	/// <summary>
	/// モンスター状態フラグの送信
	/// </summary>
	private void SendBoolParam(string key, bool flag)
	{
		Coop_Model_MonsterParameterBool model = new Coop_Model_MonsterParameterBool();
		model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( this );
		model.Key = key;
		model.BoolValue = flag;
		Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_MonsterParameterBool>(model);
	}

	/// <summary>
	/// オンライン処理
	/// </summary>
	public override bool HandleCoopEvent( Coop_Model_Base model )
	{
		// Returns true for both parameter packet types even when the key does not match. Other
		// packet types go to the base.
		switch (model.packet_type) {
		case PACKET_TYPE.MONSTER_PARAMETER_INT:
			Coop_Model_MonsterParameterInt int_model = model as Coop_Model_MonsterParameterInt;
			if ( int_model != null && int_model.Key==STAND_KEY ) {
				m_StandHp = int_model.IntegerValue;
			}
			break;
		case PACKET_TYPE.MONSTER_PARAMETER_BOOL:
			Coop_Model_MonsterParameterBool bool_model = model as Coop_Model_MonsterParameterBool;
			if ( bool_model != null && bool_model.Key==QTE_KEY ) {
				m_ReceiveData = true;
				m_GuestQTESuccess = bool_model.BoolValue;
			}
			break;
		default:
			return base.HandleCoopEvent (model);
		}
		return true;
	}

	//////////////////////////////
	// ＱＴＥイベント
	//////////////////////////////
	/// <summary>
	/// QTEイベント最大回数
	/// </summary>
	/// <returns></returns>
	private int MaxCommandCount()
	{
		// A commandCount of zero or less means all commands. For example, six commands with
		// commandCount 0 give 6, and with commandCount 3 give 3.
		return (m_eventInfo.commandCount <= 0) ? m_eventInfo.commands.Count : m_eventInfo.commandCount;
	}

	/// <summary>
	/// QTEチェック中か？
	/// </summary>
	/// <returns></returns>
	private bool IsActiveQTE()
	{
		// Both flags together mean judges are running inside an open event.
		return m_IsEventTime && m_IsEventJudge;
	}

	/// <summary>
	/// QTEイベント情報の有無
	/// </summary>
	/// <returns></returns>
	private bool IsEventInfo()
	{
		// Both tables are present only if SetupQTE found QTE data for the stage.
		return m_qteEventInfoList != null && m_qteCommandResourceList != null;
	}

	/// <summary>
	/// QTEイベントが終了しているかの判定
	/// </summary>
	/// <returns></returns>
	private bool IsEndCommand()
	{
		// With no event table selected, the sequence counts as already ended.
		return m_eventInfo != null ? m_currentIndex >= MaxCommandCount() : true;
	}

	/// <summary>
	/// Ｑｔｅの生成
	/// </summary>
	private void SetupQTE()
	{
		// Only for stages that have QTE data: creates five hidden icon instances under the UI logo
		// root and caches the event and command tables.
		if(InGameManager.I.generate.IsQuickTimeEvent())
		{
			for (int i = 0; i < m_eventIconList.Length; ++i) {
				UI_InGameQuickTimeEvent ui_event = (GameObject.Instantiate (Resources.Load ("UI/Prefabs/UI_InGameQuickTimeEvent")) as GameObject).GetComponent<UI_InGameQuickTimeEvent> ();
				ui_event.gameObject.SetActive (false);
				ui_event.transform.parent = Singleton<UIManager>.I.UILogoRoot.transform;
				ui_event.transform.localPosition = Vector3.zero;
				ui_event.transform.localScale = Vector3.one;
				m_eventIconList [i] = ui_event;
			}
			m_qteEventInfoList = InGameManager.I.generate.quickTimeEvents;
			m_qteCommandResourceList = InGameManager.I.generate.commandResources;
		}
	}

	/// <summary>
	/// 攻撃形態からQTE情報選択
	/// </summary>
	private void SetQTEParameter( AttackTable.Data data )
	{
		// Takes the tap count from the first hit data of the catch attack and caches the skill's
		// QTE id.
		m_CatchReleaseTap = data.hitDatas[0].num0;
		m_CashQteId = GetActionSkillQuickTimeEventId();
	}

	/// <summary>
	/// モンスター設定QTEの選択
	/// </summary>
	private void SetMonsterQTEEvent( int qteId )
	{
		// Selects from the table by m_CashQteId. If no id matches, the previous m_eventInfo stays.
		if ( IsActiveQTE() || !IsEventInfo() ) {
			return ;
		}
		QuestGenerateModel.QuickTimeEventInfo eventInfo = null;
		for (int i = 0; i < m_qteEventInfoList.Count; ++i)
		{
			if (m_qteEventInfoList[i].id == m_CashQteId) {
				eventInfo = m_qteEventInfoList[i];
				break;
			}
		}
		if (eventInfo != null)
		{
			m_eventInfo = eventInfo;
			// ソートしておく
			m_eventInfo.commands.Sort(
				delegate (QuestGenerateModel.QuickTimeEventInfo.CommandInfo a, QuestGenerateModel.QuickTimeEventInfo.CommandInfo b) {
				// Sorts the shared list in place: ascending order, and within the same order,
				// higher weight first. For example, (1,w2), (1,w5), (0,w1) becomes (0,w1), (1,w5),
				// (1,w2).
				return (a.order != b.order) ? a.order - b.order : b.weight - a.weight;
			});
		}
	}

	private void SetUpIsCatchingQTE(bool useqte = false)
	{
		// Only the held local user opens the event.
		mPlayableQTE = IsCatchOwnerCharacter();
		if(mPlayableQTE == true)
		{
			if(useqte)
			{
				// 実際にイベントを始める
				StartQTEEvent();
				// 他のモンスターから流用が出来るように一応取ってトコ
				if( m_CashQteId == 0 ) {
					m_CashQteId = GetActionSkillQuickTimeEventId();
				}
				// モンスター設定QTEの選択
				SetMonsterQTEEvent( m_CashQteId );
			}
		}
	}

	/// <summary>
	/// QTE開始
	/// </summary>
	private void StartQTEEvent()
	{
		// m_IsEventTime keeps the touch handler from being added twice.
		if ( m_IsEventTime || !IsEventInfo() ) {
			return ;
		}

		// QTE中にDOT死した時の処理
		List<Character> chara_list = GetCatchCharacterLists();
		if (chara_list != null) {
			Player chara = chara_list[0] as Player;
			if (chara != null) {
				// QTE中にDOT死したらプレイヤーが残っているので、ここで強制的に外す
				chara.RemoveStatusAll ();
			}
		}

		m_IsEventTime = true;
		// A table value of 300 gives 3 seconds. Zero or no table gives EVENT_WAIT_TIME.
		m_startWaitTime = ( (m_eventInfo == null || m_eventInfo.startWaitTime <= 0) ? EVENT_WAIT_TIME : (m_eventInfo.startWaitTime * 0.01f) );

		InGameManager.I.InGameUI.pauseButton.SetActive (false);

		// ログ表示を消す
		InGameManager.I.InGameUI.CleanupEventLogs();
		// スキル演出の受付を不許可に
		InGameManager.I.InGameUI.ResetSkillCutIn ();


		// Removed again in FinishQTEEevnt.
		Gesture.onTouchUpE += OnTouchUp;
	}

	/// <summary>
	/// QTE判定開始
	/// </summary>
	private void StartQTEEventJudge( Monster owern=null )
	{
		// A synchronized guest that has not run the catch setup does it here with the QTE on.
		if ( CoopManager.IsSynchronize && !Singleton<CoopManager>.I.IsRoomOwner() ) {
			if ( !m_IsCatchExec ) {
				SetUpIsCatchingQTE(true);
				m_IsCatchExec = true;
			}
		}

		// Needs an open event with a selected table and no judging already running.
		if ( !m_IsEventTime || m_IsEventJudge || m_eventInfo == null ) {
			return ;
		}

		m_currentIndex = 0;
		m_IsEventJudge = true;
		// Starts from the first command with no success recorded, then shows the first group.
		m_IsSuccess = false ;

		SetQTENextIcon();
	}

	private void CreateEventJudge( QuestGenerateModel.CommandEventResourceInfo command )
	{
		// Any earlier judge is removed first, so at most one judge component exists. The shared
		// resource's requiredNum is overwritten with the tap count.
		DestroyJudge();
		command.requiredNum = m_CatchReleaseTap;

		// The judge is tied to the icon in the current slot, or to no icon when the slot index is
		// past the array.
		QuickTimeEventMultyTap judge = base.gameObject.AddComponent<QuickTimeEventMultyTap>();
		if ( judge != null ) {
			judge.ExistValidPlayer = true;
			judge.ValidCoopMode = true;
			judge.EventUI = (m_commandIndex < m_eventIconList.Length) ? m_eventIconList[m_commandIndex] : null;
			judge.StartJudge( command );
		}
	}

	private void NextStep()
	{
		IconOff();

		int nextCommandIndex = m_commandIndex+1;
		QuestGenerateModel.QuickTimeEventInfo.CommandInfo currentCommand = m_currentCommands [m_commandIndex];
		// Finishes when every command is used up and the group has no next command within the icon
		// slots, or when a failed command has isContinue 0. For example, in a group of two, a
		// success on the first moves on to the second judge.
		if ( ( IsEndCommand() && !( nextCommandIndex < m_currentCommands.Count && nextCommandIndex < m_eventIconList.Length ) ) || ( currentCommand.isContinue == 0 && !m_IsSuccess ) ) {
			// QTE 0~1 が来るので
			if ( IsDeathCatchCharacter() ) {
				// プレイヤーが死んだ場合は殺す
				m_IsSuccess = false;
			}
			QuickTimeEventInputComplete( m_IsSuccess );
			FinishQTEEevnt();

			// QTE結果を送信して終了させる
			if ( CoopManager.IsSynchronize && !Singleton<CoopManager>.I.IsRoomOwner() ) {
				if ( IsCatchOwnerCharacter() ) {
					SendBoolParam( QTE_KEY, m_IsSuccess );
				}
			}
		}
		else if ( nextCommandIndex < m_currentCommands.Count && nextCommandIndex < m_eventIconList.Length ) {
			// Moves to the next command in the same group, which also moves to the next icon slot.
			m_commandIndex++;
			
			QuestGenerateModel.CommandEventResourceInfo command_event = m_qteCommandResourceList.Find(o => o.id == m_currentCommands[m_commandIndex].commandId);
			if ( command_event != null ) {
				CreateEventJudge( command_event );
			}
		}
		else {
			// Group done with commands still left, so the next order group starts.
			SetQTENextIcon();
		}
	}
	
	private void DestroyJudge()
	{
		// Ends the judge before removing its component.
		QuickTimeEventBase judge = base.gameObject.GetComponent<QuickTimeEventBase>();
		if ( judge != null ) {
			judge.EndJudge();
			GameObject.Destroy( judge );
		}
	}
	
	/// <summary>
	/// Can run more than once: removing a handler that was never added has no effect, and the flags
	/// are simply reset again.
	/// </summary>
	private void FinishQTEEevnt()
	{
		// カメラをモンスターに戻す
		EndCameraSelf();
		
		EndQTEJudge();
		m_IsEventTime = false;
		m_IsCatchExec = false;
		// A negative value stops the countdown in CatchUpdate.
		m_startWaitTime = -1.0f;

		
		if ( InGameManager.IsValid() )
		{
			InGameManager.I.InGameUI.pauseButton.SetActive (true);
		}

		Gesture.onTouchUpE -= OnTouchUp;
	}

	private void EndQTEJudge()
	{
		// Stops judging, hides the icons and removes the judge.
		m_IsEventJudge = false;
		
		IconOff();
		DestroyJudge();
	}

	/// <summary>
	/// QTEアクション終了後の処理
	/// </summary>
	/// <returns><c>true</c>, if QT eaction end was proced, <c>false</c> otherwise.</returns>
	private bool QTEActionEndProc()
	{
		// 強制矯正遷移アクションである
		if (m_modeType == DOWN_TYPE) {
			return false;
		}

		List<Character> chara_list = GetCatchCharacterLists();
		if (chara_list == null) {
			return false;
		}

		if ( m_DisconnectHost ) {
			m_DisconnectHost = false;
			return false;
		}

		if (CoopManager.IsSynchronize)
		{
			// A multiplayer host that already received the guest's result leaves the action alone,
			// because the result was applied through CatchUpdate.
			if ( Singleton<CoopManager>.I.IsRoomOwner() && !Singleton<CoopManager>.I.IsSinglePlay ) {
				// ホスト
				if ( m_ReceiveData ) {
					// アクション上書きを行わない
					// 他キャラクター側ですでにQTE終了からの遷移で上書きを行っている
					m_ReceiveData = false;
					return false;
				}
				else {
					// 他キャラ情報が無い為、自キャラ情報で上書きを行う
					if ( !IsCatchOwnerCharacter() ) {
						// Without a guest result, the host forces skill 2 when the held character
						// is not the local user, and skill 4 when it is an AI.
						ForcePlayEnemyActionCheck(2);
					}
					if ( IsCatchAICharacter() ) {
						ForcePlayEnemyActionCheck(4);
					}
				}
			}
			else if ( Singleton<CoopManager>.I.IsSinglePlay && !IsCatchOwnerCharacter() ) {
				// In single play and offline, a held character that is not the local user leads to
				// skill 4. A held local user returns true with no forced action here.
				ForcePlayEnemyActionCheck(4);
			}
		}
		else if (!IsCatchOwnerCharacter())
		{
			// 強制矯正遷移アクションへ
			ForcePlayEnemyActionCheck(4);
		}

		return true;
	}

	/// <summary>
	/// [QuickTimeEvent]入力完了時のコールバック
	/// </summary>
	/// <param name="isSuccess"></param>
	private void QuickTimeEventInputComplete(bool isSuccess)
	{
		// In synchronized play the event is closed before the result is applied.
		if (CoopManager.IsSynchronize) {
			// ゲスト側はこの選択メソッドが二回呼ばれる
			FinishQTEEevnt();
		}

		if (isSuccess) {
			OnCompleteSuccessQTE();
		}
		else {
			OnCompleteFailedQTE();
		}
	}

	private void SetQTENextIcon()
	{
		// Stops once every command has been used.
		if ( m_currentIndex >= MaxCommandCount() ) {
			return;
		}

		QuestGenerateModel.QuickTimeEventInfo.CommandInfo command = m_eventInfo.commands[m_currentIndex];
		// Takes all commands that share the order of the next unused one. Because the list is
		// sorted, m_currentIndex then jumps past the whole group.
		m_currentCommands = m_eventInfo.commands.FindAll(o => o.order == command.order); //orderが同じもの
		if ( m_currentCommands.Count <= 0 ) {
			return;
		}

		m_currentIndex += m_currentCommands.Count;
		m_commandIndex = 0;

		int eventIconCount = m_eventIconList.Length;
		int iconCount = m_currentCommands.Count <= eventIconCount ? m_currentCommands.Count : eventIconCount;

		// Centres the row. For example, 2 icons give left -120 and x positions -120 and 120.
		float left = - 240.0f * (iconCount-1) * 0.5f; //1アイコン横サイズ:240

		float iconEndTime = 0.0f;
		for (int i = 0; i < m_currentCommands.Count; ++i) {

			if ( i >= eventIconCount ) {
				break;
			}

			QuestGenerateModel.CommandEventResourceInfo command_event = m_qteCommandResourceList.Find(o => o.id == m_currentCommands[i].commandId);
			if ( command_event != null ) {
				iconEndTime += (command_event.Time * m_eventInfo.CommandTimeConf);

				// i is always below eventIconCount here, so the modulo leaves it unchanged.
				float pos_x = left + (i % eventIconCount) * 240;
				UI_InGameQuickTimeEvent icon = m_eventIconList[i];
				icon.transform.localPosition = new Vector3( pos_x, EVENT_QTE_POSY, 0.0f);
				icon.gameObject.SetActive (true);
				
				icon.StartIcon(command_event );
			}
		}

		// The first command of the group is judged first.
		QuestGenerateModel.CommandEventResourceInfo current_command = m_qteCommandResourceList.Find(o => o.id == m_currentCommands[0].commandId);

		CreateEventJudge( current_command );
	}
	
	private void IconOff()
	{
		// Hides the icons but keeps them for reuse.
		for (int i = 0; i < m_eventIconList.Length; ++i) {
			if ( m_eventIconList[i] != null ) {
				m_eventIconList [i].gameObject.SetActive (false);
			}
		}
	}

	private void DestroyIcon()
	{
		// Destroys the icon objects, which the monster created in SetupQTE.
		for (int i = 0; i < m_eventIconList.Length; ++i) {
			UI_InGameQuickTimeEvent ui_event = m_eventIconList [i];
			if ( ui_event != null ) {
				GameObject.Destroy(ui_event.gameObject);
			}
		}
	}

	/// <summary>
	/// タッチアップ
	/// </summary>
	/// <param name="pos">タッチ座標</param>
	private void OnTouchUp(Vector2 pos) {
		// While the event is open, each touch release hides the virtual stick and the move
		// indicator.
		if ( m_IsEventTime && InGameManager.IsValid() ) {
			// 仮想スティックを消す
			InGameManager.I.virtualStick.SetVirtualStickDisp(false);
			// 移動インジケータを消す
			InGameManager.I.virtualStick.HideMoveCircleForced();
		}
	}
}
