/*
 * Tallies five figures per player: damage dealt to non-players, healing and revives given to other
 * players, buff-panel time granted to other players, and debuffs inflicted on non-players. It then
 * picks the top player in each category for the best-play award. AddSpeaker attaches the private
 * handlers to character, status and stage events, but only on the room owner of a coop session
 * whose host is still connected. SetupPlayers must run before any of those events fire, because
 * every handler searches the array it creates. MakeSendBestPraiseResultData sets a stop flag that
 * freezes all tallies, then builds and stores the result.
 */
using UnityEngine;

public class QuestPlayingDataController {
	/// <summary>
	/// Upper bound for one player's accumulated damage; AddTotalTakeDamageValue clamps the running
	/// total to this value.
	/// </summary>
	public static readonly	long	MAX_TOTAL_DAMAGE_RANGE = 999999999999999999l;
	
	///////////////////////////////////////////////////////
	//
	// 概要
	//		ベストプレイ称号決定用に、クエストプレイ中のプレイヤーの情報から各データを抜き出す。
	//		共闘の場合は、PhotonPlayerManager のフレーム数をセットしたタイミングでクエスト終了時用の処理が入るので、
	//		いち早くベストプレイ称号決定用データの送信を行いたい場合は、PhotonPlayerManager のフレーム数をセットしたタイミングで処理を行うようにする。
	//
	///////////////////////////////////////////////////////
	
	public bool		IsCountStopFlag { get; private set; }
	
	///////////////////////////////////////////////////////
	//
	// クエストクリアのプレゼン時間中はバフ消す。
	//
	///////////////////////////////////////////////////////
	public bool		IsQuestCompleteRemoveBuffFlag { get; set; }
	
	///////////////////////////////////////////////////////
	//
	// メンバーデータ
	//
	///////////////////////////////////////////////////////
	private QuestPlayingData[] questPlayingDatas;
	
	public static Refer.QuestGameType[] NotCollectGameType = { 
							Refer.QuestGameType.Raid,
							Refer.QuestGameType.MonthlyBoss,
							Refer.QuestGameType.MonthlySeriesBoss,
							Refer.QuestGameType.DamageAttack,
							};
							
	/// <summary>
	/// Status ids whose time counts toward the buff total. Both buff-time handlers compare
	/// status.statusId with these as integers in a linear scan.
	/// </summary>
	private readonly Refer.Status[] BuffTargetList = { 
							Refer.Status.SpeedUp,
							Refer.Status.DamageDown,
							Refer.Status.Stealth,
							Refer.Status.AtkUp,
							Refer.Status.DefUp,
							Refer.Status.HitUp,
							Refer.Status.ElementDamageUp,
							Refer.Status.ElementUp,
							Refer.Status.AttackSpeedUp,
							Refer.Status.RaceKillerAdd,
							Refer.Status.SkillAtkUpTimes,
							Refer.Status.OrchestraBuff,
							Refer.Status.OrchestraAtkBuff,
							Refer.Status.OrchestraDefBuff,
							Refer.Status.OrchestraSpeedBuff,
							Refer.Status.OrchestraAtkSpeedBuff,
							Refer.Status.OrchestraDamageCutBuff,
							Refer.Status.GenericAbsorption,
							Refer.Status.ReduceChargeTimeBuff,
							Refer.Status.SkillSpDownTimes,
							Refer.Status.AbnormalAcumulationGrant,
							Refer.Status.NormalAttackDamageUp,
							Refer.Status.SprUpBuff,
							Refer.Status.CriticalUpBuff,
							Refer.Status.ShowEnemyRegist,
							Refer.Status.StatusKillerAdd,
							Refer.Status.ElementDamageCut,
							Refer.Status.FlameVeil,
							Refer.Status.CopyStatus,
							Refer.Status.CounterVeil,
							Refer.Status.RevengeDamageUp,
							Refer.Status.OrchestraLimitBreak,
							};
							
	/// <summary>
	/// Status ids that the AnyBuff handler counts as debuffs inflicted on non-player targets.
	/// </summary>
	private readonly Refer.Status[] DebuffTargetList = 	{
							Refer.Status.Poison,
							Refer.Status.SuperiorPoison,
							Refer.Status.Sleep,
							Refer.Status.Stun,
							Refer.Status.SpeedDown,
							Refer.Status.Burning,
							Refer.Status.Darkness,
							Refer.Status.Stickiness,
							Refer.Status.Shock,
							Refer.Status.Freeze,
							Refer.Status.DevilFreeze,
							Refer.Status.DebuffAtkDown,
							Refer.Status.DebuffDefDown,
							Refer.Status.DebuffAllElementDown,
							Refer.Status.Infect,
							Refer.Status.DebuffAllStatusDown,
							Refer.Status.DebuffWeakBlockDown,
							Refer.Status.TimeStop,
							Refer.Status.SuperiorSleep,
							Refer.Status.SuperiorBurning,
							Refer.Status.DontMove,
							Refer.Status.WeakDebuff,
							Refer.Status.SuperiorFaint,
							};
							
	//
	//===========================================================
	//
	// コンストラクタ
	//
	//===========================================================
	//
	
	public QuestPlayingDataController() {
		questPlayingDatas = null;
		BestData = null;
		// Only the stage's revive event is hooked here, and only if the stage singleton already
		// exists. Characters and statuses are hooked through the other AddSpeaker overloads.
		if ( Singleton<StageManager>.IsValid() == true ) {
			AddSpeaker( Singleton<StageManager>.I );
		}
		IsCountStopFlag = false;
		IsQuestCompleteRemoveBuffFlag = false;
	}
	
	//
	//===========================================================
	//
	// 構造体
	//
	//===========================================================
	//
	
	public struct QuestPlayingData {
		public Player	player;										// プレイヤー
		public long		totalTakeDamageValue;						// プレイヤーが与えたダメージの合計
		public long		totalTakeHealValue;							// 他プレイヤーからの回復量合計
		public int		totalTakeReviveCount;						// 他プレイヤーからの復活回数
		public float	totalTakeBuffTime;							// 他プレイヤーからのバフパネル効果時間合計
		public int		totalTakeDebuffCount;						// 他プレイヤーからのデバフ数
	}
	
	/// <summary>
	/// Holds the winning slot and winning value for each of the five categories. A slot of -1 with
	/// a value of 0 means no player scored above zero in that category.
	/// </summary>
	[System.Serializable]
	public struct	BestPraiseResultData {
		public	int			bestAttackPlayerSlotNo;					// プレイヤーのダメージ最大数
		public	long		bestTotalTakeDamageValue;
		
		public	int			bestHealerPlayerSlotNo;					// プレイヤーの回復数の最大数
		public	long		bestTotalTakeHealValue;

		public	int			bestReviverPlayerSlotNo;				// プレイヤーの復活数の最大数
		public	int			bestTotalTakeReviveCount;

		public	int			bestBufferPlayerSlotNo;					// プレイヤーのバフパネル効果時間合計の最大数
		public	float		bestTotalTakeBuffTime;				

		public	int			bestDebufferPlayerSlotNo;				// プレイヤーのデバフ数の最大数
		public	int			bestTotalTakeDebuffCount;
		
		public BestPraiseResultData( int defaultSlotNo )
		{
			bestAttackPlayerSlotNo = defaultSlotNo;
			bestHealerPlayerSlotNo = defaultSlotNo;
			bestReviverPlayerSlotNo = defaultSlotNo;
			bestBufferPlayerSlotNo = defaultSlotNo;
			bestDebufferPlayerSlotNo = defaultSlotNo;
			bestTotalTakeDamageValue = 0;
			bestTotalTakeHealValue = 0;
			bestTotalTakeReviveCount = 0;
			bestTotalTakeBuffTime = 0.0f;
			bestTotalTakeDebuffCount = 0;
		}
	}
	
	/// <summary>
	/// Stays null until MakeSendBestPraiseResultData builds a result, and also stays null when that
	/// method returns early.
	/// </summary>
	public BestPraiseResultData? BestData { get; set; }

	//
	//===========================================================
	//
	// 初期化
	//
	//===========================================================
	//

	public void		SetupPlayers( Player[] players ) {
		// Array index equals the position in players, and that position is what
		// GetTakeActionPlayerId returns. A null entry stays a default struct with a null player
		// and all-zero tallies.
		int totalPlayerNum = players.Length;
		
		questPlayingDatas = new QuestPlayingData[ totalPlayerNum ];
		
		for( int playerNo = 0; playerNo < totalPlayerNum; playerNo++ ) {
			if ( players[ playerNo ] == null ) {
				continue;
			}
			questPlayingDatas[ playerNo ] = new QuestPlayingData();
			questPlayingDatas[ playerNo ].player = players[ playerNo ];
		}
	}
	
	//
	//===========================================================
	//
	// 各データを調べるための Add 関数
	//
	//===========================================================
	//
	
	public void		AddSpeaker( Character speaker ) {
		// Without this condition no handler is attached, so on any other machine every tally stays
		// at zero.
		if ( Singleton<CoopManager>.IsValid() == true &&
			Singleton<CoopManager>.I.IsRoomOwner() == true &&
			Singleton<CoopManager>.I.IsDisconnectHost == false ) {
			speaker.AnyDamage += AddTotalTakeDamageValue;
			// AnyBuff feeds the debuff counter, not buff time; buff time comes from the
			// CharacterStatus overload.
			speaker.AnyBuff += AddTotalTakeBuffCount;
			speaker.AnyHeal += AddTotalTakeHealValue;
			speaker.AnyRevive += AddTotalTakeReviveCount;
		}
	}
	
	public void		AddSpeaker( StageManager speaker ) {
		if ( Singleton<CoopManager>.IsValid() == true &&
			Singleton<CoopManager>.I.IsRoomOwner() == true &&
			Singleton<CoopManager>.I.IsDisconnectHost == false ) {
			speaker.TakeRevive += AddTotalTakeReviveCount;
		}
	}
	
	public void		AddSpeaker( CharacterStatus speaker ) {
		if ( Singleton<CoopManager>.IsValid() == true &&
			Singleton<CoopManager>.I.IsRoomOwner() == true &&
			Singleton<CoopManager>.I.IsDisconnectHost == false ) {
			// EndStatus events add a full status time through AddTotalBuffTime, and
			// ChangeStatusAdder events add a time difference through AddCulcBuffTimeDiff.
			speaker.EndStatus += AddTotalBuffTime;
			speaker.ChangeStatusAdder += AddCulcBuffTimeDiff;
		}
	}
	
	/// <summary>
	/// 総ダメージ量を計算する
	/// </summary>
	/// <param name="owner">被ダメージを受けたオブジェクト</param>
	/// <param name="attacker">ダメージを与えたオブジェクト</param>
	/// <param name="damage">ダメージ量</param>
	private void	AddTotalTakeDamageValue ( StageObject owner, StageObject attacker, DamageData damage ) {
		// Once MakeSendBestPraiseResultData sets the stop flag, every handler returns at its first
		// check, so nothing after the result is built is counted.
		if ( IsCountStopFlag == true ) {
			return;
		}
        
        // 値がおかしい場合は何もしない
		if ( owner == null || attacker == null || damage == null ) {
			return;
		}
		
		// プレイヤーへのダメージは無視(プレイヤーが与えたダメージを調査したいので)
		if ( owner is Player) {
			return;
		}
		
        // ダメージを与えた(与えれる)PlayerのDataを取得する
        // 諸々の判定をするのが面倒なので、無しで
		int playerNo = GetTakeActionPlayerId( attacker );
		
		// Any attacker not found in the array built by SetupPlayers gets -1 and its damage is
		// ignored.
		if ( playerNo < 0 ) {
			return;
		}

        // HP割合ダメージの場合はHPbarのゲージの全長に置き換えて、ゲージ計算をする
		int totalDamageValue = 0;
		// HP-rate damage counts its HpRateDamageValue alone. Otherwise physical and elemental
		// damage are added, for example 120 + 30 adds 150.
		if ( damage.IsHpRateDamage == true ) {
			totalDamageValue = damage.HpRateDamageValue;
		} else {
			totalDamageValue = damage.DamageValue + damage.ElementDamageValue;
		}
						
		// Summed as a long before the clamp, so a total already at the cap plus 150 stays at
		// MAX_TOTAL_DAMAGE_RANGE.
		long totalTargetTakeDamageValue =  questPlayingDatas[ playerNo ].totalTakeDamageValue + totalDamageValue;
		if ( totalTargetTakeDamageValue > MAX_TOTAL_DAMAGE_RANGE ) {
			totalTargetTakeDamageValue = MAX_TOTAL_DAMAGE_RANGE;
		}
		questPlayingDatas[ playerNo ].totalTakeDamageValue = totalTargetTakeDamageValue;
	}
	
	///////////////////////////////////////////////////////
	//
	// 他プレイヤーからの回復量合計
	//
	///////////////////////////////////////////////////////
	private void	AddTotalTakeHealValue( StageObject owner, StageObject healer, int healValue, bool overflow ) {
		if ( IsCountStopFlag == true ) {
			return;
		}
		
		// A heal of zero or less is ignored. Only heals landing on a player from a different
		// character count.
		if ( owner == null || healer == null || healValue <= 0 ) {
			return;
		}
		
		if ( ( owner is Player) == false ) {
			return;
		}
		
		if ( owner == healer ) {
			return;
		}
		
		int playerNo = GetTakeActionPlayerId( healer );
		
		if ( playerNo < 0 ) {
			return;
		}
		
		// オーバーフローしているかで実際の回復量を調べるか
		int takeHealValue = healValue;
		// Without overflow, only the missing HP counts: healing 500 into a player at 800 of 1000
		// HP adds 200. With overflow set, the full healValue is added.
		if ( overflow == false ) {
			int moreHpValue = owner.MaxHp - owner.Hp;
			takeHealValue = Mathf.Min( healValue, moreHpValue );
		}
		questPlayingDatas[ playerNo ].totalTakeHealValue += takeHealValue;
	}
	
	///////////////////////////////////////////////////////
	//
	// 他プレイヤーからの復活回数合計
	//
	///////////////////////////////////////////////////////
	private void	AddTotalTakeReviveCount( StageObject owner, StageObject reviver ) {
		if ( IsCountStopFlag == true ) {
			return;
		}
		
		if ( owner == null || reviver == null ) {
			return;
		}
		
		// Only revives of a player by a different character count, adding one per event.
		if ( ( owner is Player ) == false ) {
			return;
		}
		
		if ( owner == reviver ) {
			return;
		}
		
		int playerNo = GetTakeActionPlayerId( reviver );
		
		if ( playerNo < 0 ) {
			return;
		}
		questPlayingDatas[ playerNo ].totalTakeReviveCount++;
	}
	
	///////////////////////////////////////////////////////
	//
	// バフパネル効果時間の合計
	// デバフは効いた回数を見たいので、FriendAI からの影響だけ(これはプレイヤーからの影響とFriendAIからの影響を分けられない)
	//
	///////////////////////////////////////////////////////
	// 付与する最初のタイミングでの合計(消えて付与し直されたらその分足す)
	private void	AddTotalBuffTime( StageObject owner, StageObject statusAdder, CharacterStatus status, float statusTime ) {
		if ( IsCountStopFlag == true ) {
			return;
		}
		
		// This handler also requires status.hit, which the time-difference handler does not check.
		if ( owner == null || statusAdder == null || status == null || status.hit == null ) {
			return;
		}
		
		// プレイヤー以外は無視(フレンドAIのバフパネルは除外したいので、元がプレイヤーからのバフ効果のみを判定したいので)
		if ( ( owner is Player) == false ) {
			return;
		}
		
		if ( owner == statusAdder ) {
			return;
		}
		
		int playerNo = GetTakeActionPlayerId( statusAdder );
		
		if ( playerNo < 0 ) {
			return;
		}
				
		// Only statuses in BuffTargetList add time. The break stops at the first match, so one
		// event adds its time once.
		for( int loop = BuffTargetList.Length, buffCount = 0; buffCount < loop; buffCount++ ) {
			// バフパネルに該当していれば時間を足す
			if ( (int)BuffTargetList[ buffCount ] == status.statusId ) {
				questPlayingDatas[ playerNo ].totalTakeBuffTime += statusTime;
				break;
			}
		}
	}
	// 残り時間が変更された時の合計
	private void	AddCulcBuffTimeDiff( StageObject owner, StageObject statusAdder, CharacterStatus status, float diffTime ) {
		if ( IsCountStopFlag == true ) {
			return;
		}
		
		if ( owner == null || statusAdder == null || status == null ) {
			return;
		}
		
		// プレイヤー以外は無視(フレンドAIのバフパネルは除外したいので、元がプレイヤーからのバフ効果のみを判定したいので)
		if ( ( owner is Player) == false ) {
			return;
		}
		
		if ( owner == statusAdder ) {
			return;
		}
		
		int playerNo = GetTakeActionPlayerId( statusAdder );
		
		if ( playerNo < 0 ) {
			return;
		}
		
		for( int loop = BuffTargetList.Length, buffCount = 0; buffCount < loop; buffCount++ ) {
			// バフパネルに該当していれば時間を足す
			if ( (int)BuffTargetList[ buffCount ] == status.statusId ) {
				// diffTime is added as given, so a negative difference lowers the recorded buff
				// time.
				questPlayingDatas[ playerNo ].totalTakeBuffTime += diffTime;
				break;
			}
		}
		
	}
	
	///////////////////////////////////////////////////////
	//
	// 他プレイヤーからのデバフ数
	//
	///////////////////////////////////////////////////////
	private void	AddTotalTakeBuffCount( StageObject owner, StageObject buffer, CharacterStatus charaStatus ) {
		if ( IsCountStopFlag == true ) {
			return;
		}
		
		if ( owner == null || buffer == null || charaStatus == null ) {
			return;
		}
		
		// プレイヤーへの付与は無視(デバフを付与した回数を調査したいので)
		if ( ( owner is Player ) == true ) {
			return;
		}
		
		int playerNo = GetTakeActionPlayerId( buffer );
		
		if ( playerNo < 0 ) {
			return;
		}
		
		// Each matching event adds exactly one, whatever the debuff's duration.
		for( int loop = DebuffTargetList.Length, debuffCount = 0; debuffCount < loop; debuffCount++ ) {
			// デバフに該当していれば回数を足す
			if ( (int)DebuffTargetList[ debuffCount ] == charaStatus.statusId ) {
				questPlayingDatas[ playerNo ].totalTakeDebuffCount++;
				break;
			}
		}
	}
	
	//
	// プレイヤー番号の取得
	//
	
	private int		GetTakeActionPlayerId( StageObject taker ) {
		// Linear search by reference that returns the first matching index, or -1. It throws if
		// SetupPlayers has not run, because the array is still null.
		int playerNo = -1;
		
		for ( int loop = questPlayingDatas.Length, playerCount = 0; playerCount < loop; playerCount++ ) {
			if ( questPlayingDatas[ playerCount ].player == taker ) {
				playerNo = playerCount;
				break;
			}
		}
		
		if ( playerNo < 0 ) {
			return -1;
		}
		
		return playerNo;	
	}
	
	//
	//===========================================================
	//
	// 送信用データセット
	//
	//===========================================================
	//
	
	/// <summary>
	/// ベストプレイ称号の送信結果データを生成する。
	/// 送信した瞬間以降から行われる行為はダメージ計算には含まない。
	/// 
	/// 共闘の場合は、各プレイヤーのフレーム数が同じタイミングで、フレーム数をセットするタイミングでデータが送信されるので、StageManager の処理が飛んでこないものとしていい。
	/// </summary>
	/// <returns>The send best praise result data.</returns>
	public BestPraiseResultData?	MakeSendBestPraiseResultData() {
		// The flag is set before the early return, so tallies freeze even when no result is
		// produced.
		IsCountStopFlag = true;
		
		// データのある機器がなければ、送信自体を行わない。
		if ( Singleton<CoopManager>.I.IsDisconnectHost == true && Singleton<CoopManager>.I.IsRoomOwner() == false ) {
			return null;
		}
		
		BestData = MakeBestPraiseResultData();
		
		// BestData was just assigned, so Value always succeeds here; the nullable return exists
		// for the early null.
		return BestData.Value;
	}
	
	//
	//
	//
	private BestPraiseResultData MakeBestPraiseResultData() {
		// Every slot starts at -1 and every value at 0, and the comparisons are strict. A category
		// where all players have zero therefore keeps slot -1, and on a tie the earliest player in
		// array order wins. For example, damages of 300, 500 and 500 pick the second player.
		BestPraiseResultData bestData = new BestPraiseResultData( -1 );
		
		for( int loop = questPlayingDatas.Length, playerNo = 0; playerNo < loop; playerNo++ ) {
			int slotNo = Singleton<InGameManager>.I.GetPlayerSlotNo( questPlayingDatas[ playerNo ].player );
			
			if ( bestData.bestTotalTakeDamageValue < questPlayingDatas[ playerNo ].totalTakeDamageValue ) {
				bestData.bestAttackPlayerSlotNo			= slotNo;
				bestData.bestTotalTakeDamageValue		= questPlayingDatas[ playerNo ].totalTakeDamageValue;
			}
			if ( bestData.bestTotalTakeHealValue < questPlayingDatas[ playerNo ].totalTakeHealValue ) {
				bestData.bestHealerPlayerSlotNo			= slotNo;
				bestData.bestTotalTakeHealValue			= questPlayingDatas[ playerNo ].totalTakeHealValue;
			}
			if ( bestData.bestTotalTakeReviveCount < questPlayingDatas[ playerNo ].totalTakeReviveCount ) {
				bestData.bestReviverPlayerSlotNo		= slotNo;
				bestData.bestTotalTakeReviveCount		= questPlayingDatas[ playerNo ].totalTakeReviveCount;
			}
			if ( bestData.bestTotalTakeBuffTime < questPlayingDatas[ playerNo ].totalTakeBuffTime ) {
				bestData.bestBufferPlayerSlotNo			= slotNo;
				bestData.bestTotalTakeBuffTime			= questPlayingDatas[ playerNo ].totalTakeBuffTime;
			}
			if ( bestData.bestTotalTakeDebuffCount < questPlayingDatas[ playerNo ].totalTakeDebuffCount ) {
				bestData.bestDebufferPlayerSlotNo		= slotNo;
				bestData.bestTotalTakeDebuffCount		= questPlayingDatas[ playerNo ].totalTakeDebuffCount;
			}
		}
		return bestData;
	}
}
