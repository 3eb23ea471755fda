/*
 * Builds the payload sent when a quest or dungeon run completes, from an InGameManager.Result plus
 * live state on InGameManager and CoopManager. SetParameter unwraps each XorInt list into plain
 * ints, folds the destroyed-enemy list into id/count pairs, sums the remaining HP of every
 * raid-boss enemy across all stages, and fills the leader-skill, party and crusade fields only in
 * a coop session. The result constructor sets connection after SetParameter, and only when coop is
 * active. The list fields and totalRestHpOfRaidBoss accumulate, so SetParameter should run once
 * per fresh instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class QuestCompleteSendParam
{
	/// <summary>
	/// One destroyed-enemy id paired with how many times it occurs in the result's list, as
	/// produced by IdList2IdValuePairs.
	/// </summary>
	public class IdValuePair
	{
		public int id;
		public int value;
	}

	// 所持金
	public int gold;
	// 消費召喚石
	public int soul;
	// ユーザQT
	public string qt = string.Empty;
	// カードID一覧
	public List<int> cardIds = new List<int>();
	// 武器ID一覧
	public List<int> weaponIds = new List<int>();
	// オーナメントID一覧
	public List<int> ornamentIds = new List<int>();
	// アイテムID一覧
	public List<int> itemIds = new List<int>();
	// 効果のあるサバくのアイテム
	public List<int> passiveItemIds = new List<int>();
	// 撃破したエネミーのID一覧
	public List<int> destroyEnemyIds = new List<int>();
	// 撃破したエネミーのID一覧
	public List<IdValuePair> destroyEnemies = new List<IdValuePair>();
	// 破壊した置き物オブジェクトID一覧
	public List<int> destroyObjectIds = new List<int>();
	// オープンした宝箱ID一覧
	public List<int> openTreasureIds = new List<int>();
	// オープンした探索地点ID一覧
	public List<int> validSwitchObjectIds = new List<int>();
	// ダンジョン協力者のユーザID
	public List<string> partyUeIds = new List<string>();
	// ダンジョン協力者のユーザID
	public List<int> partyUserIds = new List<int>();
	// ダンジョン協力者の装備カードID
	public List<int> partyUserCardIds = new List<int>();
	// 与ダメージ回数
	public int totalDamageCount;
	// 被ダメージ回数
	public int totalAttackedDamageCount;
	// 与ダメージ量
	public int totalDamageAmount;
	// 置き物に対する与ダメージ回数
	public int totalDamageCountFromPlacementObject;
	// プレイヤー被撃退回数
	public int totalDeadCount;
	// サポートプレイヤー被撃退回数
	public int totalHelperDeadCount;
	// バッドステータス状態回数
	public int totalBadStatusCount;
	// 行動時間
	public int totalActionTime;
	// アクションスキル発動回数
	public int totalActionSkillUseCount;
	// 全体攻撃発動回数
	public int totalAllAttackUseCount;
	// 使用したアクションスキル合計
	public int totalUseActionSkillNum;
	// 使用した回復アクションスキル合計
	public int totalUseHealActionSkillNum;
	// 敵に発見された回数
	public int totalFoundByEnemyCount;
	// アクションスキルで撃破
	public bool isDestroyBossAtActionSkill;
	// 全体攻撃で撃破
	public bool isDestroyBossAtAllAttack;
	// 最大連鎖回数
	public int maxChainNum;
	// 経路ID
	public int routeId;
	// プレイ時間
	public int playingTime;
	// 休憩時間
	public int restTime;
	// クエストの種類
	public int questGameType;
	// 条件値
	public int questGameVal;
	/// <summary>
	/// Text form of the condition value, copied unchanged from the result.
	/// </summary>
	public string questStringGameVal;
	// 追加条件
	public int questOtherGameVal;
	// クリアフロア
	public int clearFloor;
	// レイドボス開催特攻レベル
	public int raidBossLevel;
	// レイドボスに与えたダメージ
	public int myDamageAmountToRaidBoss;
	// レイドボス討伐時のダメージ
	public int totalDamageAmountToRaidBoss;
	// レイドボス討伐時の残りHP
	public int totalRestHpOfRaidBoss;
	// 拠点の数
	public int totalBaseCount;
	public int gt;
	// ダンジョン報酬倍率適用委譲量ID
	public int lsId;
	// ダンジョン報酬倍率適用する委譲カードID
	public int lscId;
	// 聖戦イベントID
	public int crusadeEventId;
	// 聖戦ポイント
	public int crusadePoint;
	// 聖戦フロア
	public int crusadeFloor;
	// 宝箱を入手リスト（特定のカードを持ってクリアした場合に、限定ボーナストレジャーを獲得
	public List<int> spTreasureIds = new List<int>();
	// アクセサリーをランダムで入手したグループのリスト
	public List<int> randomDropAccessoryGroupIds = new List<int>();
	// ParamBoxをランダムで入手したIDのリスト
	public List<int> paramBoxIds = new List<int>();
	// 聖戦ユーザカードIDリスト
	public List<string> crusadeUserCardIds = new List<string>();
	// 聖戦カードHPリスト
	public List<int> crusadeCardHps = new List<int>();
	// 聖戦カードSPリスト
	public List<int> crusadeCardSps = new List<int>();

	// 通信方式
	public int connection;

	/// <summary>
	/// Leaves every field at its default and every list empty, for callers that fill the fields by
	/// hand.
	/// </summary>
	public QuestCompleteSendParam() {}

	public QuestCompleteSendParam(InGameManager.Result result)
	{
		SetParameter(result);

		// IsValid is tested first, and the && short-circuits, so CoopManager.I is only read once
		// IsValid has returned true.
		if (CoopManager.IsValid() && CoopManager.I.IsCoop)
		{
			connection = CoopManager.I.GetResultConnection();
		}
	}

	/// <summary>
	/// Shared converter that reads the plain int out of each XorInt, so
	/// List&lt;XorInt&gt;.ConvertAll gives a new List&lt;int&gt;.
	/// </summary>
	static System.Converter<XorInt, int> OnChangeFromXorInt = val => val.value;

	/// <summary>
	/// Turns one dictionary entry from IdList2IdValuePairs into an IdValuePair, with the key as id
	/// and the count as value.
	/// </summary>
	static System.Func<KeyValuePair<int, int>, IdValuePair> CreateIdValuePair = kv => new IdValuePair {
		id = kv.Key,
		value = kv.Value
	};

	/// <summary>
	/// Protected so DungeonCompleteSendParam can run the same copy without going through the base
	/// result constructor.
	/// </summary>
	protected void SetParameter(InGameManager.Result result)
	{
		gold = (int)result.gold;
		soul = (int)result.soul;
		cardIds = result.cardIds.ConvertAll(OnChangeFromXorInt);
		weaponIds = result.weaponIds.ConvertAll(OnChangeFromXorInt);
		ornamentIds = result.ornamentIds.ConvertAll(OnChangeFromXorInt);
		itemIds = result.itemIds.ConvertAll(OnChangeFromXorInt);
		passiveItemIds = result.passiveItemIds.ConvertAll(OnChangeFromXorInt);
		// Repeated ids collapse into counts here, e.g. [5, 5, 7] becomes {id 5, value 2} and {id
		// 7, value 1}.
		destroyEnemies = IdList2IdValuePairs(result.destroyEnemyIds);
		destroyObjectIds = new List<int>(result.destroyObjectIds.ConvertAll(OnChangeFromXorInt));
		openTreasureIds = new List<int>(result.openTreasureIds.ConvertAll(OnChangeFromXorInt));
		validSwitchObjectIds = new List<int>(result.validSwitchObjectIds.ConvertAll(OnChangeFromXorInt));
		// Assigns the same list reference rather than a copy, so later changes to either list show
		// up in both.
		partyUeIds = result.partyUeIds;
		totalDamageCount = (int)result.TotalDamageNum;
		totalAttackedDamageCount = (int)result.TotalAttackedDamageNum;
		totalDamageAmount = (int)result.TotalDamageAmount;
		totalDamageCountFromPlacementObject = (int)result.TotalDamageNumFromPlacementObject;
		totalDeadCount = (int)result.TotalDeadNum;
		totalHelperDeadCount = (int)result.TotalHelperDeadNum;
		totalBadStatusCount = (int)result.TotalBadStatusNum;
		totalActionTime = (int)result.TotalActionTime;
		totalUseActionSkillNum = (int)result.TotalUseActionSkillNum;
		totalUseHealActionSkillNum = (int)result.TotalUseHealActionSkillNum;
		totalFoundByEnemyCount = (int)result.TotalFoundByEnemyCount;
		maxChainNum = (int)result.MaxChainNum;
		routeId = (int)result.RouteId;
		playingTime = (int)result.PlayingTime;
		restTime = (int)result.RestTime;
		questGameType = (int)result.QuestGameType;
		questGameVal = (int)result.questGameVal;
		questStringGameVal = result.questStringGameVal;
		questOtherGameVal = (int)result.questOtherGameVal;
		clearFloor = (int)result.ClearFloorNum;
		raidBossLevel = (int)result.RaidBossLevel;
		myDamageAmountToRaidBoss = (int)result.MyDamageAmountToRaidBoss;
		totalDamageAmountToRaidBoss = (int)result.TotalDamageAmountToRaidBoss;
		totalBaseCount = (int)result.TotalBaseCount;
		// Adds onto the field's current value, so on a fresh instance it is the summed HP of every
		// raid-boss enemy in every stage, e.g. two bosses at 300 and 200 give 500.
		foreach(KeyValuePair<int, InGameManager.Stage> iter in InGameManager.I.stages)
		{
			List<InGameManager.Enemy> enemies = iter.Value.enemies;
			foreach(InGameManager.Enemy enemy in enemies)
			{
				if(enemy.data.IsRaidBoss())
					totalRestHpOfRaidBoss += (int)enemy.questData.hp;
			}
		}
		
		if ( CoopManager.IsValid() && CoopManager.I.IsCoop )
		{
			lsId = InGameManager.I.CoopLeaderSkillId;
			lscId = InGameManager.I.CoopLeaderSkillCardId;
			// Keys go to partyUserIds and Values to partyUserCardIds, so the two lists are read as
			// parallel by index; a null map leaves both empty.
			if(InGameManager.I.coopPartyIds != null)
			{
				partyUserIds.AddRange(InGameManager.I.coopPartyIds.Keys);
				partyUserCardIds.AddRange(InGameManager.I.coopPartyIds.Values);
			}
			// Nested inside the coop check, so outside coop the crusade fields stay 0 even when
			// IsCrusade is true.
			if(InGameManager.I.IsCrusade)
			{
				crusadeEventId = (int)result.crusadeEventId;
				crusadePoint = (int)result.crusadePoint;
				crusadeFloor = result.crusadeFloor;
			}
		}
		spTreasureIds = new List<int>(result.spTreasureIds.ConvertAll(OnChangeFromXorInt));
		randomDropAccessoryGroupIds = result.randomDropAccessoryGroupIds.ConvertAll(OnChangeFromXorInt);
		// Appends onto paramBoxIds with an int cast per entry, instead of replacing the list as
		// the ConvertAll lines above do.
		for(int i = 0, cnt = Util.Size(result.paramBoxIds); i < cnt; i++)
		{
			paramBoxIds.Add((int)result.paramBoxIds[i]);
		}
	}

	/// <summary>
	/// Counts how often each id appears by using a dictionary keyed on the id's int value: the
	/// first sighting stores 1 and each repeat increments it. The pairs come out in the
	/// dictionary's enumeration order, not in list order, and an empty input gives an empty list.
	/// </summary>
	private List<IdValuePair> IdList2IdValuePairs(List<XorInt> idList)
	{
		var dic = new Dictionary<int, int>();
		foreach(var id in idList)
		{
			int val;
			if( dic.TryGetValue(id, out val) )
			{
				dic[id] = ++val;
			}
			else
			{
				dic.Add(id, 1);
			}
		}

		return dic.Select(CreateIdValuePair).ToList();
	}
}

public class DungeonCompleteSendParam : QuestCompleteSendParam
{
	public int qid;
	public int hard;

	public DungeonCompleteSendParam() : base() {}

	/// <summary>
	/// Chains to the empty base constructor and runs SetParameter directly, so connection keeps its
	/// default of 0.
	/// </summary>
	public DungeonCompleteSendParam(InGameManager.Result result) : base()
	{
		SetParameter(result);
	}
}
