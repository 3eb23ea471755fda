/*
 * Holds the user's configuration settings, together with the filter and sort enums used by the
 * list screens. Static helpers classify a filter value into its group by testing its numeric
 * range. The weapon filter groups are bounded by First/Last helper pairs, and both the Is...Filter
 * tests and the Count functions read those pairs, so moving a group's end member changes both at
 * once. Camera, frame rate and panel position settings are stored as raw floats or enums and read
 * through derived properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//======================================================================
// NAME : コンフィグ設定モデル
// CNAME: Config
//======================================================================

//----------------------------------------------------------------------
// SUMMARY: モデル本体.
public class ConfigModel : BaseModel
{
	/// <summary>
	/// Has no initializer and stays null until a Param is assigned.
	/// </summary>
	public Param result;

	//----------------------------------------------------------------------
	// SUMMARY: 設定パラメータ.
	[Serializable]
	public class Param
	{
		/// <summary>
		/// Values form numeric groups: weapons 1–10 plus RuneSaber 1001, rarity 11–20, tribe 21–27,
		/// star/memorial/quest 28–32, element 40–45. The Is...Filter_Of_FilterTypeCharacter checks
		/// depend on each group staying contiguous.
		/// </summary>
		public enum FilterTypeCharacter
		{
			Sword		= 1,	//武器種別(ソード)
			Glove		,		//武器種別(グローブ)
			Axe			,		//武器種別(アクス)
			Spear		,		//武器種別(スピア)
			Bow			,		//武器種別(ボウ)
			Rod			,		//武器種別(ロッド)
			DoubleSword	,		//武器種別(ダブルソード)
			RiderLance	,		//武器種別(ライダーランス)
			Orb			,		//武器種別(オーブ)
			/// <summary>
			/// The explicit 10 matches what the implicit count after Orb (9) would give, so the
			/// weapon range is 1 through 10.
			/// </summary>
			Berserker	= 10	,	//武器種別(バーサーカーアイアン)
			Rarity1		= 11	,	//レアリティ(★1)
			Rarity2		,		//レアリティ(★2)
			Rarity3		,		//レアリティ(★3)
			Rarity4		,		//レアリティ(★4)
			Rarity5		,		//レアリティ(★5)
			RarityEvo1	,		//レアリティ(EV★1)
			RarityEvo2	,		//レアリティ(EV★2)
			RarityEvo3	,		//レアリティ(EV★3)
			RarityEvo4	,		//レアリティ(EV★4)
			RarityEvo5	,		//レアリティ(EV★5)
			Hero		= 21	,		//種族(勇者)
			Attacker	,			//種族(アタッカー)
			Defense		,			//種族(ディフェンス)
			Balance		,			//種族(バランス)
			Technical	,			//種族（テクニカル）
			Skill		,			//種族（スキル）
			Support		,			//種族（サポート）
			/// <summary>
			/// TwoStar through Quest (28–32) are all accepted by
			/// IsEventFilter_Of_FilterTypeCharacter, including Memorial and Quest.
			/// </summary>
			TwoStar		= 28		,	//星の数(2)
			ThreeStar	= 29		,	//星の数(3)
			FourStar	= 30		,	//星の数(4)
			Memorial	= 31		,	//記念
			Quest		= 32		,	//クエスト

			ElemNone	= 40,		//属性(なし)
			ElemFire	,			//属性(火)
			ElemWater	,			//属性(水)
			ElemThunder	,			//属性(雷)
			ElemDark	,			//属性(闇)
			ElemLight	,			//属性(光)

			/// <summary>
			/// Sits far outside the 1–10 weapon range, so every weapon check tests it separately.
			/// </summary>
			RuneSaber	= 1001,		//武器種別(ルーンセイバー)
		}

		//ソート
		public enum SortOrder
		{
			Asc		= 0,
			Desc	,
		}

		public enum SortOrderAccessory
		{
			Asc		= 0,
			Desc	,
		}

		//ソートは、各項目が何かを選べるようにするので度専用の配列を作る
		public enum SortTypeWeapon
		{
			Date	= 0,	//かんり番号
			Rare	,		//レアリティ
			Level	,		//レベル
			Evol	,		//エヴォル状態
			ATK		,		//攻撃力部分
			DEF		,		//防御力部分
			HIT		,		//AIM部分
			AGI		,		//回数部分
			Total	,		//合計値
			Sell	,		//LV1売却額
			Style	,		//スタイル
			Exp		,		//経験値
			/// <summary>
			/// Max is 12, one past Exp, and works as a count rather than a sort key.
			/// </summary>
			Max		,
		}

		public enum SortTypeCharacter
		{
			Date	= 0,	//かんり番号
			Rare	,		//レアリティ
			Cost	,		//パーティ最大コスト
			Level	,		//レベル
			HP		,		//ヒットパワー部分
			SP		,		//スキルパワー部分
			ATK		,		//攻撃力部分
			DEF		,		//防御力部分
			HIT		,		//AIM部分
			Total	,		//合計値
			Exceed	,		//限界突破段階
			Love	,		//親密度
			Style	,		//スタイル
			Tribe	,		//種族
			Favorite,		//お気に入り
			Event	,		//イベント
			Element	,		//属性
			/// <summary>
			/// Max is 17, one past Element.
			/// </summary>
			Max,
		}
		public enum SortTypeEmblem
		{
			Date	= 0,	//かんり番号
			Rarity	,		//レアリティ
			Event	,		//イベント
		}

		public enum SortTypeAccessory
		{
			Date	= 0,	//かんり番号
			Rare	,		//レアリティ
			Sell	,		//LV1売却額
			NameId	,		//名前ID
			SortId	,		//ソートID
			Favorite,		//お気に入り
		}
		public enum SortTypeExBoard
		{
			Date	= 0	,	//かんり番号
			Rare	,		//レアリティ
			Cost	,		//合計値
			Hp		,		//指定要素
			Sp		,		//指定要素
			Atk		,		//指定要素
			Def		,		//指定要素
			Hit		,		//指定要素
		}

		//ソートは、各項目が何かを選べるようにするので度専用の配列を作る
		public enum SortTypeBuilding
		{
			SortId		= 0,	//かんり番号
			Acquisition	,		//取得時
			Level		,		//Lv.
			Stock		,		// 所持数
		}

		public enum SortTypeEvent
		{
			Recommend,	// おすすめ
			RestTime,	// 残り時間
			LastPlayed,	// 最終プレイ
			Popular,	// 人気度
			/// <summary>
			/// Num is 4, the number of event sort types before it.
			/// </summary>
			Num,
		}

		public enum SortTypeMonsterBook
		{
			NotEncountered	= 1,	// 未遭遇
			Encountered		,		// 遭遇
			Complete		,		// ｺﾝﾌﾟﾘｰﾄ
			Name			,		// 名称
			Lineage         ,		// Lineage
			Tribe           ,		// tribe
			WeakPoint       ,		// WeakPoint
			Resistance      ,		// Resistance
		}

		public enum SortTypeTradingCardAlbum
		{
			CardPack	= 1,	// カードパック
			Rarity		,		// レアリティ
		}

		public enum FilterTypeExBoard
		{
			/// <summary>
			/// Starts at 0, so Rarity1 through Rarity4 take the values 2 to 5.
			/// </summary>
			ExSkill		= 0,		// EXスキル装備あり	
			NonExSkill	,			// EXスキル装備なし

			Rarity1,				// ★1			
			Rarity2,				// ★2			
			Rarity3	,				// ★3			
			Rarity4,				// ★4			
		}

		public enum FilterTypeAccessory
		{
			Rarity1			= 11,		// ★1
			Rarity2			,			// ★2
			Rarity3			,			// ★3
			/// <summary>
			/// Jumps to 21, so IsRarityFilter_Of_FilterTypeAccessory (11–13) never matches SortId.
			/// </summary>
			SortId			= 21		,	// ソートID
		}

		public enum FilterTypeBuilding
		{
			Facility		= 1,		// 施設
			Training		,			// 訓練場
			Statue			,			// 銅像
			Decoration		,			// 装飾
		}

		public enum FilterTypeEmblem
		{
			Rarity1		= 0,		// ★1
			Rarity2     = 1,		// ★2
			Rarity3     = 2,		// ★3
		}

		public enum FilterTypeWeapon
		{
			Sword			= 1,	//武器種別(ソード)
			Glove			,		//武器種別(グローブ)
			Axe				,		//武器種別(アクス)
			Spear			,		//武器種別(スピア)
			Bow				,		//武器種別(ボウ)
			Rod				,		//武器種別(ロッド)
			DoubleSword		,		//武器種別(ダブルソード)
			RiderLance		,		//武器種別(ライダーランス)
			Orb				,		//武器種別(オーブ)
			/// <summary>
			/// Implicitly 10 here, so the weapon group spans 1–10, the same as FilterTypeCharacter.
			/// </summary>
			Berserker		,		//武器種別(バーサーカー)
			Rarity1			= 11,	//★1
			Rarity2			,		//★2
			Rarity3			,		//★3
			Rarity4			,		//★4
			Rarity5			,		//★5
			ElemNone		= 31,	//属性(なし)
			ElemFire		,		//属性(火)
			ElemWater		,		//属性(水)
			ElemThunder		,		//属性(雷)
			ElemDark		,		//属性(闇)
			ElemLight		,		//属性(光)
			/// <summary>
			/// Status filters run from 51 (StatNone) to 59 (StatDevilFreeze).
			/// ConvertAbnormalStateToFilterType offsets into this range.
			/// </summary>
			StatNone		= 51,	//状態異常(なし)
			StatFlame		,		//状態異常(炎上)
			StatSlow		,		//状態異常(減速)
			StatShock		,		//状態異常(感電)
			StatPoison		,		//状態異常(毒)
			StatDark		,		//状態異常(暗闇)
			StatFreeze		,		//状態異常(凍結)
			StatSleep		,		//状態異常(睡眠)
			StatDevilFreeze	,		//状態異常(Devil封印)

			RuneSaber		= 1001,	//武器種別(ルーンセイバー)
		}

		public enum FilterMainTypeWeapon
		{
			/// <summary>
			/// None is -1, so Weapon is 0 and Max is 4.
			/// </summary>
			None	= -1	,
			Weapon			,		//武器種別
			Rarity			,		//★
			Element			,		//属性
			Status			,		//状態異常
			Max				,
		}

		/// <summary>
		/// Two ranges are tested. The second is a single-value range holding only RuneSaber, so
		/// 1001 counts as a weapon while 11 does not.
		/// </summary>
		public static bool IsWeaponFilter_Of_FilterTypeCharacter( FilterTypeCharacter t )
		{
			return ( ( int )FilterTypeCharacter.Sword <= ( int )t && ( int )t <= ( int )FilterTypeCharacter.Berserker ) ||
				   ( ( int )FilterTypeCharacter.RuneSaber <= ( int )t && ( int )t <= ( int )FilterTypeCharacter.RuneSaber );
		}
		public static bool IsRarityFilter_Of_FilterTypeCharacter( FilterTypeCharacter t )
		{
			return ( ( int )FilterTypeCharacter.Rarity1 <= ( int )t && ( int )t <= ( int )FilterTypeCharacter.RarityEvo5 );
		}
		public static bool IsTribeFilter_Of_FilterTypeCharacter( FilterTypeCharacter t )
		{
			return ( ( int )FilterTypeCharacter.Hero <= ( int )t && ( int )t <= ( int )FilterTypeCharacter.Support );
		}
		public static bool IsEventFilter_Of_FilterTypeCharacter( FilterTypeCharacter t )
		{
			return ( ( int )FilterTypeCharacter.TwoStar <= ( int )t && ( int )t <= ( int )FilterTypeCharacter.Quest );
		}
		public static bool IsElementFilter_Of_FilterTypeCharacter( FilterTypeCharacter t )
		{
			return ( ( int )FilterTypeCharacter.ElemNone <= ( int )t && ( int )t <= ( int )FilterTypeCharacter.ElemLight );
		}
		/// <summary>
		/// Sleep and DevilFreeze are mapped explicitly. Any other state is shifted by StatNone
		/// (51), so a stat of 3 that is neither of those becomes 54. The result is an int, not a
		/// checked enum member.
		/// </summary>
		public static int ConvertAbnormalStateToFilterType( int stat )
		{
			switch( ( Refer.AbnormalState )stat )
			{
				case Refer.AbnormalState.Sleep		: return ( int )ConfigModel.Param.FilterTypeWeapon.StatSleep;
				case Refer.AbnormalState.DevilFreeze: return ( int )ConfigModel.Param.FilterTypeWeapon.StatDevilFreeze;
				default								: return stat + ( int )ConfigModel.Param.FilterTypeWeapon.StatNone;
			}
		}

		/// <summary>
		/// Each First/Last pair bounds one weapon filter group. The Is... tests and the Count...
		/// functions both read them.
		/// </summary>
		static FilterTypeWeapon FirstFilterTypeWeapon_Weapon() { return ( FilterTypeWeapon )FilterTypeWeapon.Sword; }
		static FilterTypeWeapon LastFilterTypeWeapon_Weapon() { return ( FilterTypeWeapon )FilterTypeWeapon.Berserker; }

		static FilterTypeWeapon FirstFilterTypeWeapon_ExtendWeapon() { return ( FilterTypeWeapon )FilterTypeWeapon.RuneSaber; }
		static FilterTypeWeapon LastFilterTypeWeapon_ExtendWeapon() { return ( FilterTypeWeapon )FilterTypeWeapon.RuneSaber; }

		static FilterTypeWeapon FirstFilterTypeWeapon_Rarity() { return ( FilterTypeWeapon )FilterTypeWeapon.Rarity1; }
		static FilterTypeWeapon LastFilterTypeWeapon_Rarity() { return ( FilterTypeWeapon )FilterTypeWeapon.Rarity5; }

		static FilterTypeWeapon FirstFilterTypeWeapon_Element() { return ( FilterTypeWeapon )FilterTypeWeapon.ElemNone; }
		static FilterTypeWeapon LastFilterTypeWeapon_Element() { return ( FilterTypeWeapon )FilterTypeWeapon.ElemLight; }

		static FilterTypeWeapon FirstFilterTypeWeapon_Status() { return ( FilterTypeWeapon )FilterTypeWeapon.StatNone; }
		static FilterTypeWeapon LastFilterTypeWeapon_Status() { return ( FilterTypeWeapon )FilterTypeWeapon.StatDevilFreeze; }

		public static bool IsWeaponFilter_Of_FilterTypeWeapon( FilterTypeWeapon t )
		{
			// Enum values compare by their underlying ints, so this is the same range test as in
			// the character version.
			return ( FirstFilterTypeWeapon_Weapon()		<= t && t <= LastFilterTypeWeapon_Weapon() ) ||
				   ( FirstFilterTypeWeapon_ExtendWeapon()	<= t && t <= LastFilterTypeWeapon_ExtendWeapon() );
		}
		public static bool IsRarityFilter_Of_FilterTypeWeapon( FilterTypeWeapon t )
		{
			return ( FirstFilterTypeWeapon_Rarity() <= t && t <= LastFilterTypeWeapon_Rarity() );
		}
		public static bool IsElementFilter_Of_FilterTypeWeapon( FilterTypeWeapon t )
		{
			return ( FirstFilterTypeWeapon_Element() <= t && t <= LastFilterTypeWeapon_Element() );
		}
		public static bool IsStatusFilter_Of_FilterTypeWeapon( FilterTypeWeapon t )
		{
			return ( FirstFilterTypeWeapon_Status() <= t && t <= LastFilterTypeWeapon_Status() );
		}

		/// <summary>
		/// None, Max and any other value fall to the default and give 0.
		/// </summary>
		public static int CountWeaponTypeFilter( FilterMainTypeWeapon type )
		{
			switch( type )
			{
				case FilterMainTypeWeapon.Weapon		:	return CountWeaponTypeFilter_Weapon();
				case FilterMainTypeWeapon.Rarity	:	return CountWeaponTypeFilter_Rarity();
				case FilterMainTypeWeapon.Element	:	return CountWeaponTypeFilter_Element();
				case FilterMainTypeWeapon.Status	:	return CountWeaponTypeFilter_Status();
				default								:	return 0;
			}

		}

		static int CountWeaponTypeFilter_Weapon()
		{
			// Berserker 10 − Sword 1 + 1 = 10, plus RuneSaber 1001 − 1001 + 1 = 1, giving 11.
			int countW = ( int )LastFilterTypeWeapon_Weapon()		- ( int )FirstFilterTypeWeapon_Weapon() + 1;
			int countE = ( int )LastFilterTypeWeapon_ExtendWeapon() - ( int )FirstFilterTypeWeapon_ExtendWeapon() + 1;
			return countW + countE;
		}

		static int CountWeaponTypeFilter_Rarity()
		{
			// Rarity5 15 − Rarity1 11 + 1 = 5.
			return ( int )LastFilterTypeWeapon_Rarity() - ( int )FirstFilterTypeWeapon_Rarity() + 1;
		}

		static int CountWeaponTypeFilter_Element()
		{
			// ElemLight 36 − ElemNone 31 + 1 = 6.
			return ( int )LastFilterTypeWeapon_Element() - ( int )FirstFilterTypeWeapon_Element() + 1;
		}

		static int CountWeaponTypeFilter_Status()
		{
			// StatDevilFreeze 59 − StatNone 51 + 1 = 9.
			return ( int )LastFilterTypeWeapon_Status() - ( int )FirstFilterTypeWeapon_Status() + 1;
		}

		public static bool IsRarityFilter_Of_FilterTypeAccessory( FilterTypeAccessory t )
		{
			// Covers 11–13 only. SortId (21) is excluded.
			return ( ( int )FilterTypeAccessory.Rarity1 <= ( int )t && ( int )t <= ( int )FilterTypeAccessory.Rarity3 );
		}

		//==============================================================
		// enum
		public enum HandednessType
		{
			R,
			L,
		}
		public enum CommunicationType
		{
			Emotion,	// 感情表現
			Stamp,		// スタンプ
		}
		public enum NoHelperLocation
		{
			Down,	// 下
			Up,		// 上
		}
		public enum BuildingFilterSortConfigs
		{
			ShowMaxLevelOnly,				// 最大だけ見る
			ShowWithoutMaxLevel,			// 最大は見ない
			ShowEnableLevelUpOnly,			// レベルアップ可能だけ表示
			Max,
		}

		public enum GraphicsModeType
		{
			Performance,							// パフォ改善モード
			Quality,								// ハイクオリティモード
			Lowest,									// 最低クオリティモード(Android推奨)
			Max,
		}

		public enum CameraRotateType
		{
			None,
			S,
			M,
			L,
			Max,
		}
		public enum CameraShakeType
		{
			None,
			S,
			M,
			L,
			Max,
		}
		public enum CameraSlideType
		{
			None,
			S,
			M,
			L,
			Max,
		}

		public enum FriendIconPos
		{
			R,
			L,
			/// <summary>
			/// Unknown (-1) means no explicit choice; IsFriendIconLeft then falls back to
			/// handedness.
			/// </summary>
			Unknown = -1,
		}
		public enum MiniMapPos
		{
			R,
			L,
			Unknown = -1,
		}

		public enum FilterTypeMonsterBook
		{
			NotEncountered	= 1,	// 未遭遇
			Encountered		,		// 遭遇
			Complete		,		// ｺﾝﾌﾟﾘｰﾄ
		}

		//==============================================================
		// member
		/// <summary>
		/// お気に入りキャラクターだけを表示するか
		/// </summary>
		public bool showFavoriteCharaOnly;
		/// <summary>
		/// 施設のレベルアップが可能かどうかで絞り込みをするか
		/// </summary>
		public bool showEnableLevelUpBuildingOnly;
		/// <summary>
		/// レベルMAXだけを表示するか
		/// </summary>
		public bool isShowMaxLevelOnly;
		/// <summary>
		/// レベルMAXは表示しないか
		/// </summary>
		public bool isShowWithoutMaxLevel;
		/// <summary>
		/// カメラスライド量
		/// </summary>
		public float cameraSlide = .0f;
		/// <summary>
		/// カメラズームを行う
		/// </summary>
		public bool cameraZoom = false;


		public HandednessType handednessType;			//!< 左右持ち
		public CommunicationType commyunicationType;	//!< コミュニケーション種別
		public NoHelperLocation noHelperLocation;

		//!< BGM音量
		public float volumeBgm = .5f;
		//!< SE音量
		public float volumeSe = .7f;
		//!< ボイス音量
		public float volumeVoice = 1f;
		/// <summary>
		/// Sound effect assets load only while low memory mode is off.
		/// </summary>
		public bool IsSEAssetLoad { get { return !isLowMemoryMode; } }

		/// <summary>
		/// Each 0–1 slider is scaled by 3 and rounded, then cast to its enum: 1/3 gives 1 (S), 0.5
		/// gives 1.5, which rounds to 2 (M), and 1 gives 3 (L).
		/// </summary>
		public CameraRotateType CameraRotate { get { return ( CameraRotateType )Mathf.RoundToInt( cameraRotate * 3 ); } }
		public CameraShakeType CameraShake { get { return ( CameraShakeType )Mathf.RoundToInt( cameraShake * 3 ); } }
		public CameraSlideType CameraSlide { get { return ( CameraSlideType )Mathf.RoundToInt( cameraSlide * 3 ); } }
		/// <summary>
		/// Defaults map to S for rotation, L for shake (1 × 3 = 3) and None for slide (0).
		/// </summary>
		public float cameraRotate = 1f / 3;
		public float cameraShake = 1f;
		public bool cameraAttackHitZoomIn = true;
		public float cameraDefaultDistanceRate = 1f;							//!< カメラデフォルト距離 指定[1, 2]

		public List<string> SE_VOICES = new List< string >();					//!< SE&VOICE一覧

		public FriendIconPos friendIcon = FriendIconPos.Unknown;
		/// <summary>
		/// An explicit L or R setting wins. With Unknown, the icon goes left only when
		/// handednessType is L.
		/// </summary>
		public bool IsFriendIconLeft
		{
			get { return this.friendIcon != FriendIconPos.Unknown ? this.friendIcon == FriendIconPos.L :
	                                                                this.handednessType == HandednessType.L; }
		}

		public MiniMapPos miniMap = MiniMapPos.Unknown;
		public bool IsMiniMapLeft
		{
			// Same fallback rule as IsFriendIconLeft, applied to the mini map.
			get { return this.miniMap != MiniMapPos.Unknown ? this.miniMap == MiniMapPos.L :
	                                                          this.handednessType == HandednessType.L; }
		}
		public float sliderMonsterAdviceFrequency = 1.0f;						//!< 設定スライダーからのみ触れる頻度
		public bool isValidSkillProduction = true;								//!< スキル関連演出 true : 有効 / false : 無効
		public bool doAggregateDamage = true;									//!< 与ダメージ集計/技ダメージ集計 true : 実施 / false : 未実施
		public bool isVisibleWeakResist = true;									//!< 弱点バッジ/耐性バッジ表示 true : 表示 / false : 非表示

		public bool isShowCoopPatyFollow = true;								//!< 協力者のフレンド状況を表示 true
		public bool doAggregateCriticalDamage = true;
		public bool doAggregateDamageDigit = true;

		public float qualityFPS = 1f;											//!< クオリティ モードの際にFPS

		const float QualityFPS_Min = 30f;
		const float QualityFPS_Max = 60f;

		/// <summary>
		/// Computes 30 + 30 × qualityFPS and truncates toward zero: the default 1 gives 60, 0.5
		/// gives 45 and 0 gives 30.
		/// </summary>
		public int GetTargetFrameRate()
		{
			return ( int )( QualityFPS_Min + QualityFPS_Min * this.qualityFPS );
		}

		public GraphicsModeType graphicsMode = GraphicsModeType.Quality;		//!< グラフィック品質

		/// <summary>
		/// レンダリングを全て行うかどうか
		/// </summary>
		public bool IsRenderingAll {
			// True only in Quality mode with low memory mode off. Performance or Lowest mode gives
			// false regardless of memory mode.
			get
			{
				return this.graphicsMode == GraphicsModeType.Quality && !this.isLowMemoryMode;
			}
		}

		public bool isLowMemoryMode = false;									//!< アプリケーションのメモリを最低限にするモード

		public bool isAlwaysRandomMatching = false;								//!< コインバトルを必ずランダムに受ける

		//有効/無効 通知設定
		public NotificationSettingSet jewelGeneratorNotificationAm = new NotificationSettingSet();						//!< jewelGenerator 早朝通知
		public NotificationSettingSet jewelGeneratorNotificationPm = new NotificationSettingSet();						//!< jewelGenerator 午後通知
		public string lastJewelGenerateTime			=  "3000/08/23 00:00:00";	//!< jewelGenerator 最終生成時刻

		/// <summary>
		/// Of the three notification sets, only the AP recovery one starts enabled.
		/// </summary>
		public NotificationSettingSet actionPointNotification = new NotificationSettingSet(){ enable = true };		//!< 通知設定-AP回復
	    public bool isLowMultiMode = true;									    //!< Multiアプリでラグ対策するモード

		public bool isTownSaveCameraPos = false;                                //!< タウンでカメラ位置を保存するかどうか
		public bool isTownFastLoad = false;                                     //!< タウンのファストロードをする場合のみtrue
	}

    /// <summary>
    /// Per-notification settings: an enable flag, an hour and minute, and a tick count stored as a
    /// string.
    /// </summary>
    [Serializable]
    public class NotificationSettingSet {
        public bool enable;
        public int hour;
        public int minute;
        public string ticks = "0";
        public long Ticks {
            // Parses the string on every read. The default "0" gives 0, and a non-numeric string
            // makes long.Parse throw a FormatException.
            get { return long.Parse( this.ticks ); }
        }
    }
}
