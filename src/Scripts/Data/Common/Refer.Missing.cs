// Refer の別版で使われていた定義（呼び出し側に合わせた分）
public partial class Refer
{
	/// <summary>
	/// Members without explicit values start at 0, so NO_ACCEPT is 0 and ACCEPT is 1.
	/// </summary>
	public enum AcceptLostBoost
	{
		NO_ACCEPT,
		ACCEPT
	}

	public enum ActionSkillSubType
	{
		None,
		JobSword
	}

	public enum BuildType
	{
		None,
		Town_Center,
		Town_Ajito,
		Basement,
		FloorQ13
	}

	/// <summary>溜め段階（-1 は溜め無し）</summary>
	public enum ChargeMode
	{
		/// <summary>
		/// NONE is set to -1, so Charge0 is 0 and Full is 4.
		/// </summary>
		NONE = -1,
		Charge0,
		Charge1,
		Charge2,
		Charge3,
		Full
	}

	public enum DropDirectionType
	{
		UPPER,
		SELF_DIR,
		REVERSE_SELF_DIR,
		TARGET_DIR,
		REVERSE_TARGET_DIR
	}

	/// <summary>属性（ElementType と同じ並び）</summary>
	public enum ElementalType
	{
		/// <summary>
		/// Each value is cast from ElementType, so a change to ElementType's numbering carries over
		/// here.
		/// </summary>
		Fire = (int)ElementType.Fire,
		Water = (int)ElementType.Water,
		Thunder = (int)ElementType.Thunder,
		Dark = (int)ElementType.Dark,
		Light = (int)ElementType.Light
	}

	/// <summary>敵スキル番号（monsterData.skillId1～12 に対応）</summary>
	public enum EnemySkillNo
	{
		/// <summary>
		/// Numbering starts at 1, so SKILL1 to SKILL12 equal 1 to 12 and no member is 0.
		/// </summary>
		SKILL1 = 1,
		SKILL2,
		SKILL3,
		SKILL4,
		SKILL5,
		SKILL6,
		SKILL7,
		SKILL8,
		SKILL9,
		SKILL10,
		SKILL11,
		SKILL12
	}

	public enum EnemyExcludeType
	{
		None,
		ExcludeEnable
	}

	public enum EpisodeSituation
	{
		None,
		Story,
		BossPowerUp
	}

	public enum ExcludeType
	{
		None,
		ALL,
		DeadLook
	}

	/// <summary>hit.effect（状態ID）のうち回復系</summary>
	public static class Effect
	{
		/// <summary>
		/// These are int constants taken from Status, so they compare directly with an int effect
		/// ID.
		/// </summary>
		public const int Heal = (int)Status.Heal;
		public const int SpHeal = (int)Status.SpHeal;
		public const int BurstGaugeHeal = (int)Status.BurstGaugeHeal;
	}

	/// <summary>hit.effect（状態ID）のうち吹き飛ばし系</summary>
	public enum HitEffect
	{
		/// <summary>
		/// The values come from Status, so a hit.effect ID can be cast to this enum directly.
		/// </summary>
		ResKnockOver = (int)Status.KnockBack,
		Blast = (int)Status.Blast,
		Upper = (int)Status.Upper
	}

	/// <summary>床スイッチ感知パラメータ "TrgObj:id1:id2..." の並び（0 番目はキー）</summary>
	public enum ParamFloorSwitchObjSenserForPlacementObjIdx
	{
		/// <summary>
		/// Index 1 is the first object ID after the key, so in "TrgObj:12:34" it selects 12.
		/// </summary>
		DEF_TRGOBJ_OBJID = 1
	}

	public enum PassiveSkillChangeParameterUpCategory
	{
		AtkUp,
		DefUp,
		HitUp,
		SpdUp,
		AtkSpdUp,
		DamageOff
	}

	public enum PassiveSkillCondition
	{
		None,
		Pinch,
		Enough
	}

	public enum PassiveSkillElementBlock
	{
		None,
		/// <summary>
		/// Apart from None, the members take ElementType's numbers, so they compare directly with
		/// an element value.
		/// </summary>
		FireInvalid = (int)ElementType.Fire,
		WaterInvalid = (int)ElementType.Water,
		ThunderInvalid = (int)ElementType.Thunder
	}

	public enum PassiveSkillStatusBlock
	{
		/// <summary>
		/// None is 0 and the rest count up, from BurningInvalid 1 to StickinessInvalid 16.
		/// </summary>
		None,
		BurningInvalid,
		SlowInvalid,
		ShockInvalid,
		PoisonInvalid,
		DarkInvalid,
		FreezeInvalid,
		StunInvalid,
		SpPoisonInvalid,
		SkillBanInvalid,
		ConversionInvalid,
		ConfusionInvalid,
		ChocolateCoveredInvalid,
		HpSpControlInvalid,
		InfectInvalid,
		SleepInvalid,
		StickinessInvalid
	}

	public enum QuestHard
	{
		EASY
	}

	public enum SkillType
	{
		Action,
		Auto
	}

	public enum SsTalkReadType
	{
		NORMAL,
		SKIPPED
	}

	public enum StageEnemyAppear
	{
		None,
		AppearDesignateByBattle,
		AppearDesignateByKill,
		AppearDesignateByKillAndIncludeBattle
	}

	/// <summary>状態ID（キャラクターの Idle/Action/Move は Character.StateID と同じ並び）</summary>
	public enum State
	{
		/// <summary>
		/// Idle, Action and Move are 0, 1 and 2, matching CharacterState.ID. From Working (3) on,
		/// the numbers no longer match ID's states, where 3 is MoveToTarget.
		/// </summary>
		Idle,
		Action,
		Move,
		Working,
		JumpBuilding,
		Boss,
		ResultBegin
	}

	public enum Target
	{
		SELF = (int)AttackTarget.Myself
	}

	/// <summary>建築数の種別: 建設中の建物の status（BuiltBuildingModel.GetStatusInteger: Construct + 10*地下、部屋は roomSale + 2*部屋番号）</summary>
	public enum TownStatusType
	{
		/// <summary>
		/// By the formula in the summary, a room with number 2 has status 30 + 2·2 = 34.
		/// </summary>
		town = 0,
		ajito = 10,
		roomSale = 30
	}

	/// <summary>キャラクターのステート（GetID の値、CharacterState.ID と同じ番号）</summary>
	public enum CharacterFSM
	{
		/// <summary>
		/// With ID.Max at 49, PlayerStateType runs from 49 to CATCHED_RELEASE at 53, so Poison is
		/// 54, the first value past the player states.
		/// </summary>
		Poison = (int)CharacterState.PlayerStateType.CATCHED_RELEASE + 1	// 値は src/ から不明（ID.Max から始まるプレイヤー・モンスター固有のステートと重ならない値）
	}

	/// <summary>リトライの種類（RequestSendForm.retryType の値、0 は指定なし）</summary>
	public enum RetryType
	{
		BOSS = 1	// 値は src/ から不明（全滅時のボスからのリトライ）
	}

	/// <summary>特殊攻撃のインデックス（GetSpecialAttackSkillIndex の値、SpecialActionType と同じ番号）</summary>
	public enum SkillSpecialAttackIndex
	{
		/// <summary>
		/// Takes SpecialActionType.Max, so it follows directly after the last known special attack
		/// index.
		/// </summary>
		StyleAbsolute = (int)SpecialActionType.Max	// 値は src/ から不明（既知の特殊攻撃の後に続けた）
	}

	/// <summary>ステータスID（CharacterStatus.RealStatausId の値、Status と同じ番号）</summary>
	public static class StatusId
	{
		/// <summary>
		/// Takes Status.Max, one past the last known status.
		/// </summary>
		public const int FrankTruth = (int)Status.Max;	// 「忌憚なき真実」 値は src/ から不明（既知のステータスの後に続けた）
	}

	/// <summary>ヒットの種類（AttackTable.HitData.type と比べる）</summary>
	public enum WeakType
	{
		/// <summary>
		/// DAMAGE is the only member, so its value is 0.
		/// </summary>
		DAMAGE,	// 値は src/ から不明
	}
}
