/*
 * Parent boss that works together with paired Monster_2167 parts. In Start it becomes
 * untargetable, turns on perfect-hit damage, and spawns its parts through pop-enemy parameter key
 * 1 at spawn points "100" and "101". An avoid-instant-death behaviour holds its HP at 1; when that
 * triggers it tells the AI to begin anger. RemoveAvoidInstantDeath later drops the behaviour and
 * heals to full, and only after that does OnStartAngry actually go through.
 * SendMessageToPartsMonster messages every part and records which parts keep thinking, and
 * StopAllCharacter leaves exactly those parts unfrozen.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 兼次(両足直澄まで)
/// </summary>
public class Monster_2166 : BossMonster {
	#region CONSTANT
	/// <summary>
	/// 怒り開始した時に送る Message
	/// </summary>
	private static readonly string ON_MESSAGE_ANGRY_START = "OnAngryStart";
	/// <summary>
	/// ダウン開始時に送る Message
	/// </summary>
	private static readonly string ON_MESSAGE_DOWN_START = "OnDownStart";
	/// <summary>
	/// 子モンスターに収束を送る Message
	/// </summary>
	private static readonly string ON_MESSAGE_BACK_TO_PARENT = "OnBackToParent";

	/// <summary>
	/// 子モンスターにステージ復帰を送る Message
	/// </summary>
	private static readonly string ON_MESSAGE_RETURN_TO_STAGE = "OnReturnToStage";


	/// <summary>
	/// Perfectダメージ有効確認のKey
	/// </summary>
	private static readonly string key_perfect_damage = "key_perfect_damage";

	/// <summary>
	/// 子モンスターのPopEnemyParamのキー
	/// </summary>
	private static readonly int key_pair_monsterId = 1;

	/// <summary>
	/// 初回PartsかのKey
	/// </summary>
	private static readonly string key_first_pair = "key_first_pair";

	/// <summary>
	/// ペア生成のspawnID
	/// </summary>
	private static readonly string[] pair_spawn_ids = new string[] { "100", "101" };
	#endregion CONSTANT

	#region MemberValue
	/// <summary>
	/// AIDefenceとして実行するActionObject一覧
	/// </summary>
	private static readonly string[] execActionObjectName = new string[] {
		// CharacterStateAction
		"SetTargetable",
		// ObjectMonster
		"PartsMonsterReturnToStage",
		// ActionSetParameterOrderingBool
		"SetParameterBoolOrdering",

		// Monster
		// SetActionByHp
		"即死回避削除",

		// BossMonsterStop
		"怒り発動",
		"怒り解除",

        "玉を再起動させる"

	};

	/// <summary>
	/// 強制的に実行するアクション追加オブジェクト名を取得する
	/// </summary>
	/// <returns>アクション追加オブジェクト名配列</returns>
	public override string[] ForceExecActionObjectName()
	{
		// Returns the shared static list of AI-defence action objects.
		return execActionObjectName;
	}

	// 高速化させるモーション
	public override string[] GetSpeedUpMotionNameList() { return new string[] { GetMotionNameWithMotionList(3), GetMotionNameWithMotionList(4) }; }

	/// <summary>
	/// Rebuilt on every call to SendMessageToPartsMonster. StopAllCharacter reads it.
	/// </summary>
	private List<Character> m_notStopCharacters = new List<Character>();

	#endregion MemberValue

	/// <summary>
	/// 怒りエフェクトの親アタッチ位置を取得
	/// </summary>
	public override Transform AngryEffectParent { get { return GetTargetCursorTransform(); }}

	/// <summary>
	/// Anger is blocked until RemoveAvoidInstantDeath sets the behaviour field to null.
	/// </summary>
	protected override void OnStartAngry()
	{
		// 即死回避が有効な間は怒りモードにしない
		if(behaviourAvoidInstantDeath == null) {
			base.OnStartAngry();
		}
	}

	protected override void Start()
	{
		base.Start();

		// Starts untargetable, and IsStealth reports true for as long as that lasts.
		SetTargetable(false);
		this.SetParameter(key_perfect_damage, true);
		// One pop slot is configured under key 1 and spawn points are assigned before the parts
		// are popped. Each spawned part then asks IsFirstSummonParts to choose its spawn point.
		SetupPopEnemyParam(key_pair_monsterId, 1);
		SetPopEnemyParamSpawnPoints(key_pair_monsterId, pair_spawn_ids);

		PopEnemyWithPopEnemyParam(key_pair_monsterId);

		// Avoid-instant-death stops at 1 HP.
		SetAvoidInstantDeathTargetHp(1);
	}

	public override void SetupBehaviour()
	{
		base.SetupBehaviour();
		// 行動挙動の作成
		behaviourAvoidInstantDeath = CreateBehaviour(MonsterBehaviour.BehaviourType.AvoidInstantDeath) as MonsterBehaviourAvoidInstantDeath;
		behaviourAtkSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.AtkSpeed) as MonsterBehaviourAtkSpeed;
	}

	/// <summary>
	/// Idle-stun, walk and run all play the idle motion, so this boss never shows movement
	/// animations.
	/// </summary>
	public override void PlayMotionIdleStun()
	{
		PlayMotionIdle();
	}
	public override void PlayMotionWalk()
	{
		PlayMotionIdle();
	}
	public override void PlayMotionRun()
	{
		PlayMotionIdle();
	}

	/// <summary>
	/// Avoiding death is the signal to the AI to start the anger phase.
	/// </summary>
	public override void OnAvoidInstantDeath()
	{
		OnMessageTrriger(ON_MESSAGE_ANGRY_START);
	}

	/// <summary>
	/// ダウンの開始時に呼ばれる
	/// </summary>
	public void OnDownStart()
	{
		// 子モンスターを呼び戻す
		SendMessageToPartsMonster(ON_MESSAGE_BACK_TO_PARENT, false);

		// The parts are recalled, with thinking left on, before this boss's own AI gets the down
		// message.
		OnMessageTrriger(ON_MESSAGE_DOWN_START);
	}

	/// <summary>
	/// 即死回避を外す
	/// </summary>
	private void RemoveAvoidInstantDeath()
	{
		// The field is set to null as well as the behaviour being removed, because OnStartAngry
		// checks the field. A full MaxHp heal follows.
		RemoveBehaviour(MonsterBehaviour.BehaviourType.AvoidInstantDeath);
		behaviourAvoidInstantDeath = null;

		// 最大HP分回復
        var hd = new HealData((int)MaxHp, false, null, Refer.AttackTarget.Myself, false, false, true);
		Heal(hd);
	}

	/// <summary>
	/// ダメージ処理
	/// </summary>
	/// <param name="damage">Damage情報</param>
	public override int Damage(DamageData damage)
	{
		// While key_perfect_damage is true, every hit counts as perfect and plays the
		// perfect-damage sound effect.
		if (GetParameter<bool>(key_perfect_damage))
		{
			//Perfect相当でダメージ判定を受ける
            damage.SetPerfect(this);
            damage.HitSE = SoundManager.SE.parfect_damaged;
		}
		return base.Damage(damage);
	}

	/// <summary>
	/// パーツモンスターを強制的にステージに戻す
	/// </summary>
	private void PartsMonsterReturnToStage()
	{
		// Passing true turns on the parts' DisableThinkingEnable and leaves m_notStopCharacters
		// empty, so a later StopAllCharacter freezes every part.
		SendMessageToPartsMonster(ON_MESSAGE_RETURN_TO_STAGE, true);
	}

	/// <summary>
	/// 弾発射
	/// </summary>
	/// <param name="args">The arguments.</param>
	/// <returns></returns>
	protected override BulletController ShootImpl(object[] args)
	{
		// bullet使用弾
		int useBullet = (int)args[0];
		// Argument layout: 0 bullet, 1 number of ways, 2 angle between ways, 3 base angle, 4
		// direction string, 5 Vector3, and optionally 6 a spread half-range.
		int nWay = (int)args[1];
		float wayAngle = (float)args[2];
		float angle = (float)args[3];
		string shotDirection = (string)args[4];

		// バラつき角指定
		float wayHalfRange;
		// When the spread is given, the angle is drawn at random around the base angle. For
		// example, angle 30 with spread 10 gives a value from 20 to 40.
		if(args.Length > 6) {
			wayHalfRange = (float)args[6];
			angle = UnityEngine.Random.Range(angle - wayHalfRange, angle + wayHalfRange);
		}

		// The extra shot settings are fixed here (false, 0, 10, false, false), so the AI can only
		// control the values taken from args.
		BulletController bc = Shoot(
			useBullet,
			nWay,
			wayAngle,
			angle,
			shotDirection,
			(UnityEngine.Vector3)args[5],
			false, 0f, 10f,
			false, false);

		return bc;
	}

	/// <summary>
	/// 子モンスターのMonsterにメッセージを送る
	/// </summary>
	/// <param name="_message">メッセージ名</param>
	private void SendMessageToPartsMonster(string _message, bool _disableThinkingEnable)
	{
		// The exemption list is cleared on every send, so only the most recent message decides
		// which parts StopAllCharacter leaves running.
		m_notStopCharacters.Clear();

		var partsParam = GetPopEnemyParam(key_pair_monsterId);
		if (partsParam != null)
		{
			var pop = partsParam.GetPopEnemy();
			for (int i = 0, size = Util.Size(pop); i < size; ++i)
			{
				// Popped enemies that are not Monster_2167 are skipped and get no message.
				var partsMonster = pop[i] as Monster_2167;
				if (partsMonster != null)
				{
					partsMonster.DisableThinkingEnable = _disableThinkingEnable;
					if (!_disableThinkingEnable)
					{
						m_notStopCharacters.Add(partsMonster);
					}
					partsMonster.OnMessageTrriger(_message);
				}
			}
		}
	}

	/// <summary>
	/// 初回のPartsの召喚かを判定する
	/// @return 初回ならTrue
	/// </summary>
	public bool IsFirstSummonParts()
	{
		// Returns true only on the first call after the flag was last false. The flag is set on
		// every call, so the first part gets true and every later part gets false.
		var isFirst = !GetParameter<bool>(key_first_pair);
		SetParameter(key_first_pair, true);
		return isFirst;
	}

	/// <summary>
	/// Left empty so the exclamation mark never shows for this boss.
	/// </summary>
	public override void ShowExplamationMark()
	{
	}

	public override bool IsStealth()
	{
		return !IsTargetable;
	}

	protected override void StopAllCharacter(float time)
	{
		// The timer freezes characters but leaves out those recorded by the last
		// SendMessageToPartsMonster call.
		var action = new StopCharacterTimer(this, true, true);
		action.AddNotStopCharacters(m_notStopCharacters);
		StartActionTimer(action, time);
	}
}
