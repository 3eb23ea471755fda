/*
 * Describes one quest sortie restriction and decides whether a unit or a whole deck breaks it.
 * mainType picks the rule, and subType and checkVal carry its parameters; IsUnitRestricted
 * dispatches on the type to an Available* check, and IsDeckRestricted applies that to every hand
 * unit or, for CARD_LEVEL_INCLUDE, to the deck as a whole. Composite types nest restrictions in
 * subType: RESTRICT_COMPOSITION2 parses them with CreateFromFormat into fresh instances, while
 * RESTRICT_COMPOSITION caches parsed groups and temporarily swaps this instance's own mainType and
 * subType while evaluating each entry. Most Available* methods return true when the unit passes,
 * but IsUnitRestricted passes the NOR, FIXED_NUMBER and RESTRICT_COMPOSITION2 results through
 * unnegated, so there true means restricted.
 */
using System.Collections.Generic;

public class QuestRestrict
{
	#region enum
	public enum LinkSceneType
	{
		None,		// リンク先シーンなし
		World,		// ワールドマップ
	}
	#endregion // enum
	#region inner class
	/// <summary>
	/// One RESTRICT_COMPOSITION group, mapping a main type to its comma-joined subType values.
	/// </summary>
	private class CompositRestrict
	{
		public Dictionary<int, string> restricts;
		public CompositRestrict()
		{
			restricts = new Dictionary<int, string>();
		}
	}

	/// <summary>
	/// One parsed card entry; rarity is set only by AvailableCardIDLevelRarity.
	/// </summary>
	private class CardLevel
	{
		public int card;
		public int level;
		public int rarity;
	}
	#endregion // inner class

	/// @brief 変更した場合はサーバ側も変更が必要
	public enum RestrictMainType
	{
        NONE = 0,                   // ************************  制限なし
        WEAPON_ONLY = 1,            // サーバで使用(param1に指定した武器属性のみ出撃可能制限)
        COST = 2,                   // サーバで使用(param1のコスト以下カード出撃可能制限)
        RARITY = 3,                 // サーバで使用(param1のレアリティのカード使用不可制限、Newの為param1のレアリティ以下は全部使用不可となる)
        CARD_LEVEL_ONLY = 4,        // サーバで使用(param1にIDを指定し出撃可能(プライド消費欄に入らない)カードを、param2で指定したレベル以上で所持していない場合、出撃不可)
        TRIBE_ONLY = 5,             // サーバで使用(param1に指定した種族持ちのカードのみ出撃可能制限)
        WEAPON_UNIQUE_ONLY = 6,     // サーバで使用(param1に指定した武器属性ユニーク制限)
        WEAPON_TRIBE_ONLY = 7,      // サーバで使用(param1に指定した武器属性、もしくは種族持ちのカードのみ出撃可能制限)
        CARD_ID_LEVEL_RARITY = 8,   // サーバで使用(param1に指定したIDを持つカードをlevel以下rarity以下を所持していない場合、出撃不可)
        FORSTER_RARITY = 9,         // サーバで使用(param1に指定したフォースター動画付イベントカードのみ出撃可能制限)
        CARD_NOR = 10,              // サーバで使用(param1に指定したカード持ちのカードのみ出撃可能制限、OR)
        WEAPON_NOR = 11,            // サーバで使用(param1に指定した武器属性持ちのカードのみ出撃可能制限、OR)
        TRIBE_NOR = 12,             // サーバで使用(param1に指定した種族持ちのカードのみ出撃可能制限、OR)
        FORSTER_NOR = 13,           // サーバで使用(param1に指定したフォースターイベントカードのみ出撃可能制限、OR)
        FIXED_NUMBER = 14,          // サーバで使用(param1に（出撃個数制限）絶対出撃可能枚数制限)
        CARD_LEVEL_INCLUDE = 15,    // サーバで使用(param1にIDを指定し出撃可能(プライド消費欄に入らない)カードを、param2で指定したレベル以上で所持していない場合、出撃不可（編成リスト中に一人居ればOKにする）)
        DIFF_WEAPON_ATTRIBUTE = 16, // サーバで使用(4人パーティ全員が別々の武器属性を装備する)
        WEAPON_TRIBE_NOR = 17,      // サーバで使用(param1に指定した武器属性、もしくは種族持ちのカードのみ出撃可能制限、OR)
        CARD_COUNT = 18,            // サーバで使用(param1にIDを指定し出撃可能カードを、param2で指定した枚数以上所持していない場合、出撃不可）
        NPC_COUNT = 19,             // サーバで使用(param1に指定したNPCカード持ちのカードを、param2で指定した枚数以上所持していない場合、出撃不可）
		RESTRICT_COMPOSITION = 99, // 複合抽選 ClientOnly Format(Type/[SubType]::[CheckValue][,Type/[SubType]::[CheckValue][,...]]) PipeはOR PeriodはAND Commaは特殊
		RESTRICT_COMPOSITION2 = 100, // 複合条件 Format(制限パターン1#制限パターン2#…) 制限パターン=制限1|制限2|…
	}

	public int id;				// ID
	/// <summary>
	/// Stored as a raw int and read through MainType; values outside the enum fall to the default
	/// branch of each switch and restrict nothing.
	/// </summary>
	public int mainType;		// メイン制限テーブル
	/// <summary>
	/// Its format depends on the main type, such as comma-separated ids, id,level pairs,
	/// keyword-tagged lists, or nested composite text.
	/// </summary>
	public string subType = string.Empty;		// サブ制限テーブル（配列）
	public int checkVal;		// 代入値
	public string text = string.Empty;

	// クエスト条件未満で遷移ボタンによるプレイヤーの設定が必要な画面へ移動制限するかの制限（flase）か否か
	public int lockLinkType;			// 制限タイプ (0=制限なし true)   /== 1=制限あり
	public string lockLinkValues = string.Empty;		// 各種の値（ver2=ルーン,3=）
	public string lockDialog = string.Empty;			// 制限値を満たさない場合のダイアログ文のID

	/// <summary>
	/// Groups parsed from subType by SetupCompositRestriction; filled on the first
	/// RESTRICT_COMPOSITION check and reused afterward.
	/// </summary>
	private List<CompositRestrict> compositRestrictList = new List<CompositRestrict>();

	/// <summary>
	/// Splits lockLinkValues on ':' and keeps only parseable ints, e.g. "3:x:5" gives [3, 5]; null
	/// or empty gives an empty list.
	/// </summary>
	public List<int> GetLockLinkValueList() {
		List<int> ret = new List<int>();
		if( string.IsNullOrEmpty(lockLinkValues)) {
			return ret;
		}
		string[] values = lockLinkValues.Split(':');
		for( int i=0; i<values.Length; i++) {
			int m = 0;
			if( int.TryParse( values[i], out m)) {
				ret.Add(m);
			}
		}
		return ret;
	}

	/// <summary>
	/// Returns false only when lockLinkType is 1, the type is CARD_LEVEL_ONLY or
	/// CARD_LEVEL_INCLUDE, and the player's stock holds every listed card id; levels are not
	/// compared here, and an empty parsed list also returns false.
	/// </summary>
	public bool IsValidLockLink() {
		if( lockLinkType == 1) {
			if( MainType == RestrictMainType.CARD_LEVEL_ONLY ||		// 必ず所持している必要があるカード番号
				MainType == RestrictMainType.CARD_LEVEL_INCLUDE) {	// 必ず所持しているひとりが必要なカード番号
				List<CardLevel> cardLevels = CreateCardLevelList();
				if( cardLevels == null) {
					return true;		// 無いので条件満たしたもの
				}
				for( int i=0; i<cardLevels.Count; i++) {
					if( Singleton<GlobalDataManager>.I.m_Player.stockCards.Find( o => o.cardId == cardLevels[i].card ) == null) {
						return true;		// 所持していないカードがある
					}
				}
				return false;
			}
		}
		return true;			// 条件を考慮しない場合は制限を満たしたもの
	}

	/// <summary>
	/// Any lockLinkType other than 1 yields no target scene.
	/// </summary>
	public OutGameManager.Scene GetLockLinkScene() {
		if( lockLinkType == 1) {
			return OutGameManager.Scene.RuneDriver;			// ver3 ソードダンス育成連動
		}
		return OutGameManager.Scene.None;
	}



	public RestrictMainType MainType
	{
		get
		{
			return (RestrictMainType)mainType;
		}
	}

	/// @brief フォーマット文字列から出撃制限データを生成
	public static QuestRestrict CreateFromFormat(string format)
	{
		// Expects "mainType:subType:checkVal"; e.g. "14::4" gives FIXED_NUMBER with an empty
		// subType and checkVal 4. Any other part count, or a non-integer first or last part,
		// yields null.
		if (string.IsNullOrEmpty(format))
			return null;

		var formats = format.Split(':');
		if (formats.Length != 3)
			return null;

		var restrict = new QuestRestrict();
		var bSucceed = true;
		// &= runs both TryParse calls and fails the whole parse if either fails.
		bSucceed &= int.TryParse(formats[0], out restrict.mainType);
		bSucceed &= int.TryParse(formats[2], out restrict.checkVal);
		restrict.subType = formats[1];

		if (bSucceed)
			return restrict;
		return null;
	}

	/// @brief 使用可能な武器属性のリストを返す
	public List<Refer.WeaponType> AvailableWeaponTypes
	{
		get
		{
			// Parses subType as comma-separated ints cast to WeaponType, dropping non-numeric
			// parts; an empty subType gives an empty list, so WEAPON_ONLY then restricts every
			// unit.
			var weaponTypes = new List<Refer.WeaponType>();
			var types = subType.Split(',');
			foreach (var weaponType in types)
			{
				var temp = 0;
				if (int.TryParse(weaponType, out temp))
					weaponTypes.Add((Refer.WeaponType)temp);
			}
			return weaponTypes;
		}
	}

	/// @brief コスト以下制限
	public bool AvailableCost(UnitModel.Param unit, UnitModel.Param[] deckUnits)
	{
		if(MainType != RestrictMainType.COST)
			return true;

		// The selected unit's cost is always counted; outside 4-player co-op the other deck units
		// are added, skipping nulls and any unit with the same cId so a unit already in the deck
		// is not counted twice. E.g. checkVal 10, unit 4, others 3 and 2: sum 9, allowed; with 4
		// instead of 2 the sum is 11, not allowed.
		int sum = unit.Card.cost;
		if (!Singleton<CoopManager>.I.IsCoop4) // 4人協力では一人ずつクエストにいけるので、全ユニットのコスト合計ではない
		{
			for (int i = 0; i < deckUnits.Length; ++i)
			{
				var temp = deckUnits[i];
				if (temp == null)
					continue;
				if (temp.Card.cId == unit.Card.cId) // 選択中はスキップ
					continue;

				sum += temp.Card.cost;
			}
		}

		var bAvailable = checkVal >= sum;
		return bAvailable;
	}

	/// @brief レアリティ制限
	public bool AvailableRarity(UnitModel.Param unit)
	{
		if(MainType != RestrictMainType.RARITY)
			return true;

		// Allowed when the card's rarity is at most checkVal.
		var bAvailable = checkVal >= unit.Card.rarity;
		return bAvailable;
	}

	// 出撃人数制限
	public bool AvailableFixedNumber(RestrictMainType type, UnitModel.Param[] deckUnits)
	{
		// Checks the passed type rather than MainType.
		if (type != RestrictMainType.FIXED_NUMBER)
			return true;

		int length = 0;
	    for (int i = 0; i < deckUnits.Length; ++i)
	    {
			if (deckUnits[i] != null) {
				length++;
			}
	    }

		// True means the count of non-null units differs from checkVal, and IsUnitRestricted
		// returns it unnegated; e.g. checkVal 4 with three filled slots is restricted.
		return checkVal != length;
	}

	/// @brief CARD_LEVEL用のcsvパースのみの処理を切り出し
	private List<CardLevel> CreateCardLevelList()
	{
		// Reads subType as alternating id,level values; index advances even when a part fails to
		// parse, so that part still takes its slot. E.g. "101,5,102,8" gives (101,5) and (102,8);
		// "101,5,102" leaves counts 2 and 1 and returns null; an empty subType returns an empty
		// list, not null.
		var result = new List<CardLevel>();

		// idを取り出し
		var cardList = new List<int>();
		var lvList = new List<int>();
		var cardsAndLevels = subType.Split(',');
		for(int i = 0, index = 0; i < cardsAndLevels.Length; index++, i++)
		{
			var weaponType = cardsAndLevels[i];
			var parseRet = 0;
			if(int.TryParse(weaponType, out parseRet))
			{
				switch (index % 2)
				{
				case 0:
					cardList.Add(parseRet);
					break;
				case 1:
					lvList.Add(parseRet);
					break;
				default:
					break;
				}
			}
		}

		// カードidとレベルが一致していない場合、不正
		if(cardList.Count != lvList.Count)
		{
			return null;
		}

	    for (int i = 0; i < cardList.Count; i++)
	    {
		    var unit = new CardLevel();
		    unit.card = cardList[i];
		    unit.level = lvList[i];
			result.Add(unit);
	    }

		return result;
	}

	/// @brief カードレベル制限
	public bool AvailableCardLevel(UnitModel.Param unit)
	{
		// A malformed list passes every unit; otherwise the unit's cId must be listed with a level
		// at or below unit.Level, so an empty list passes none. E.g. "101,5": card 101 at level 7
		// passes, at level 3 fails, and card 102 fails.
		var cardLevels = CreateCardLevelList();
		if(cardLevels == null)
		{
			return true;
		}

		var bAvailable = cardLevels.Find(o => o.card == unit.Card.cId && o.level <= unit.Level) != null;
		return bAvailable;
	}

	/// @brief カード指定数制限
	public bool AvailableCardLevelContain(UnitModel.Param[] deckUnits)
	{
		// A malformed list returns false, which IsDeckRestricted turns into restricted.
		var cardLevels = CreateCardLevelList();
		if (cardLevels == null)
		{
			return false;
		}

		// 編成中のカードのレベルがどれか一つ満たしていればよい
		for (int j = 0; j < cardLevels.Count; j++)
		{
			var condition = cardLevels[j];

			// Compares against Card.level rather than unit.Level, and dereferences every entry, so
			// deckUnits must not contain null.
			for (int i = 0; i < deckUnits.Length; i++)
			{
				if (condition.card == deckUnits[i].Card.cId && condition.level <= deckUnits[i].Card.level)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// @brief 種族一致制限
	public bool AvailableTribe(UnitModel.Param unit)
	{
		// Allowed when the unit has any listed tribe; an empty or non-numeric subType allows
		// nothing.
		var tribes = new List<int>();
		var types = subType.Split(',');
		foreach (var temp in types)
		{
			var _num = 0;
			if (int.TryParse(temp, out _num))

				tribes.Add(_num);
		}
		
		var bWithIn = false;
		foreach (var tribe in tribes)
		{
			if (unit.Card.IsTribe(tribe))
			{
				bWithIn = true;
				break;
			}
		}
		return bWithIn;
	}

	/// @brief 武器属性ユニーク制限
	public bool AvailableWeaponUnique(UnitModel.Param unit, UnitModel.Param[] deck, UnitModel.Param target = null)
	{
		// A null deck reports not allowed.
		if (deck == null)
			return false;

		bool bAvailable = true;
        if (Singleton<CoopManager>.I.IsCoop4) // 4人協力では一人ずつクエストにいけるので、武器属性ないない
        {
        }
        else
        {
            // Not allowed when another deck unit with a different cId shares the unit's
            // WeaponType, unless that unit is target, the card being swapped out. E.g. deck A
            // (sword) and B (bow): adding sword C is refused because of A, but replacing A with C
            // and target A is allowed.
            for (int i = 0; i < deck.Length; ++i)
            {
                var temp = deck[i];
                if (temp == null)
                    continue;
                if (temp.Card.cId == unit.Card.cId) // 選択中はスキップ
                    continue;

                if (temp.Card.WeaponType == unit.Card.WeaponType)
                {
                    if (target != null && temp.Card.cId == target.Card.cId) // 入れ替えなど同じカードを考慮
                        continue;

                    bAvailable = false;
                }
            }
        }
		return bAvailable;
	}

	/// @brief 武器属性もしくは種族一致制限
	public bool AvailableWeaponTribe(UnitModel.Param unit)
	{
		if (MainType != RestrictMainType.WEAPON_TRIBE_ONLY && MainType != RestrictMainType.WEAPON_TRIBE_NOR)
		{
			return true;
		}

		// "weapon"の後は武器属性、"tribe"の後は種族

		var weaponTypes = new List<Refer.WeaponType>();
		var tribes = new List<int>();
	    bool isWeapon = false;
	    bool isTribe = false;

		// Reads a keyword-tagged list: numbers after "weapon" are weapon types, numbers after
		// "tribe" are tribes, and any other word stops collecting. E.g. "weapon,1,2,tribe,7" gives
		// weapons [1,2] and tribes [7]; numbers before any keyword are ignored.
		var types = subType.Split(',');
		for(int i = 0; i < types.Length; i++)
		{
			var weaponType = types[i];
			var parseRet = 0;
			if(int.TryParse(weaponType, out parseRet))
			{
				if(isWeapon)
				{
					weaponTypes.Add((Refer.WeaponType)parseRet);
			    }

				if(isTribe)
				{
					tribes.Add(parseRet);
				}
			}
			else
			{
				isWeapon = false;
				isTribe = false;

				switch(weaponType)
				{
					case "weapon":
						isWeapon = true;
						break;
					case "tribe":
						isTribe = true;
						break;
				}
			}
		}
		// Allowed when either the weapon type or any listed tribe matches.
		return weaponTypes.Contains(unit.Card.WeaponType) || tribes.Exists(tribe => unit.Card.IsTribe(tribe));
	}

	/// @brief カードID、レベル、レアリティ制限
	public bool AvailableCardIDLevelRarity(UnitModel.Param unit)
	{
		if( MainType != RestrictMainType.CARD_ID_LEVEL_RARITY) {
			return true;
		}

		List<CardLevel> result = new List<CardLevel>();

		// idを取り出し
		List<int> cardList = new List<int>();
		List<int> lvList = new List<int>();
		List<int> rareList = new List<int>();
		var cardsAndLevelsAndRare = subType.Split(',');
		// Reads id,level,rarity triples, with the same slot counting as CreateCardLevelList, so an
		// unparseable part still uses up its position.
		for( int i=0,index=0; i<cardsAndLevelsAndRare.Length; i++, index++) {
			var weaponType = cardsAndLevelsAndRare[i];
			int parseRet = 0;
			if( int.TryParse( weaponType, out parseRet ) == false) {
				continue;
			}
			switch( index % 3) {
			case 0:	cardList.Add(parseRet);		break;
			case 1:	lvList.Add(parseRet);		break;
			case 2:	rareList.Add(parseRet);		break;
			}
		}

		// カードidとレベル、レアリティが一致していない場合、不正
		if (cardList.Count != lvList.Count) {
			// Mismatched counts let every unit through.
			return true;
		}
		if( cardList.Count != rareList.Count) {
			return true;
		}

		for( int i=0; i<cardList.Count; i++) {
			CardLevel cardLevel = new CardLevel();
			cardLevel.card = cardList[i];
			cardLevel.level = lvList[i];
			cardLevel.rarity = rareList[i];
			result.Add(cardLevel);
		}

		// Needs cId equal, the entry's level at or below unit.Level, and rarity equal exactly;
		// e.g. "101,5,3" accepts card 101 at level 6 with rarity 3 but not with rarity 4.
		bool bRet = result.Find( o => o.card == unit.Card.cId && o.level <= unit.Level && o.rarity == unit.Card.rarity) != null;
		return bRet;
	}

	/// @brief フォースターレアリティ制限
	public bool AvailableForsterRarity(UnitModel.Param unit)
	{
		// Allowed when the card matches any listed event type; an empty list allows nothing.
		var forsterEvents = new List<int>();
		var forsterTypes = subType.Split(',');
		foreach (var temp in forsterTypes)
		{
			var _num = 0;
			if (int.TryParse(temp, out _num))

				forsterEvents.Add(_num);
		}
		
		var bAllow = false;
		foreach (var forsterEvent in forsterEvents)
		{
			if (unit.Card.IsEventType(forsterEvent))
			{
				bAllow = true;
				break;
			}
		}
		return bAllow;
	}

	/// @brief カード一致制限
	public bool AvailableCard(UnitModel.Param unit)
	{
		// True when the unit's cId appears in the comma list; CARD_NOR returns this unnegated, so
		// listed cards are restricted.
		var cards = subType.Split(',');
		for (var i = 0; i < cards.Length; i++)
		{
			var cardId = 0;
			if (int.TryParse(cards[i], out cardId))
			{
				if (cardId == unit.Card.cId)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// @brief 複合条件2 ex.) IsUnitRestricted(unit, deck.HandUnits.ToArray()) or IsUnitRestricted(unit, deck.HandUnits.ToArray())
	public bool AvailableComposite2(UnitModel.Param unit, UnitModel.Param[] deckUnits, bool isIgnoreFixedNumber, UnitModel.Param target = null)
	{
		if (MainType != RestrictMainType.RESTRICT_COMPOSITION2)
		{
			return true;
		}

		// Returns true when restricted: subType splits on '#' into patterns, a pattern restricts
		// only when every parsed entry in it restricts, and any restricting pattern restricts the
		// unit. Unparseable entries are skipped, so a pattern with none left restricts. E.g.
		// "2::5|3::4#14::4" restricts a unit whose cost sum exceeds 5 and whose rarity exceeds 4,
		// or whose deck does not hold exactly 4 units. Entries are reparsed into new instances on
		// every call.
		bool isRestricted = false;

		string[] patternList = subType.Split('#');
		foreach( string pattern in patternList) {
			string[] resList = pattern.Split('|');
			QuestRestrict[] restricts = new QuestRestrict[resList.Length];
			for( int i=0; i<resList.Length; i++) {
				restricts[i] = QuestRestrict.CreateFromFormat(resList[i]);
			}
			bool isRestrictedPattern = true;
			for( int j=0; j<restricts.Length; j++) {
				if( restricts[j] == null) {
					continue;
				}
				// The ignore flag is forwarded, so FIXED_NUMBER and DIFF_WEAPON_ATTRIBUTE entries
				// count as not restricting when it is set.
				isRestrictedPattern &= restricts[j].IsUnitRestricted(unit, deckUnits, isIgnoreFixedNumber, target);
			}
			isRestricted |= isRestrictedPattern;
		}

		return isRestricted;
	}

	/// @brief 複合条件 ex.) IsUnitRestricted(unit, deck.HandUnits.ToArray()) or IsUnitRestricted(unit, deck.HandUnits.ToArray())
	public bool AvailableComposite(UnitModel.Param unit, UnitModel.Param[] deckUnits)
	{
		if (MainType != RestrictMainType.RESTRICT_COMPOSITION)
		{
			return true;
		}

		// Parses only once; since subType is restored afterward, later calls reuse the cached
		// groups.
		if (compositRestrictList.Count <= 0)
		{
			SetupCompositRestriction(subType);
		}

		// いったんオリジナルに戻しておく
		var origMainType = 99;			// クライアントで独自に作った条件
		var origSubType = string.Copy(subType);

		bool ret = false, complete = false;
		// Each group is an OR of its entries: the first entry that restricts the unit moves on to
		// the next group. A group where no entry restricts ends the loop and the method returns
		// true, meaning allowed; if every group has a restricting entry it returns false. While
		// looping, mainType and subType hold the current entry so the nested IsUnitRestricted
		// dispatches on it.
		foreach (CompositRestrict composit in compositRestrictList)
		{
			foreach (var k in composit.restricts.Keys)
			{
				mainType = k;
				subType = composit.restricts.GetValueOrDefault(k);

				// いずれかを満たせば次
				ret = IsUnitRestricted(unit, deckUnits);
				if (ret) break;
			}

			// 一つも満たさない条件があれば抜ける
			if (!ret)
			{
				complete = true;
				break;
			}
		}

		// のこす
		mainType = origMainType;
		subType = origSubType;

		return complete;
	}

	/// @brief 複合制限の解析
	private void SetupCompositRestriction( string str)
	{
		// Groups split on ',', entries within a group on ' ', and each entry is "type/value"; a
		// repeated type within a group has its values joined with ','. E.g. "1/2 3/5 1/4,5/7"
		// gives {1:"2,4", 3:"5"} and {5:"7"}. int.Parse throws on a non-numeric type, and an entry
		// without '/' throws when reading _param[1].
		compositRestrictList.Clear();

		string[] restrictes = str.Split(',');
		foreach( var originRyle in restrictes) {
			CompositRestrict composit = new CompositRestrict();

			string[] restrict = originRyle.Split(' ');
			foreach (var temp in restrict)
			{
				string[] _param = temp.Split('/');
				var _i = int.Parse(_param[0]);

				if (!composit.restricts.ContainsKey(_i))
				{
					composit.restricts.Add(_i, _param[1]);
				}
				else
				{
					composit.restricts[_i] = composit.restricts[_i] + "," + _param[1];
				}
			}

			compositRestrictList.Add( composit);
		}
	}

	/// パーティーキャラクター属性揃えるクエスト
	private bool AvailableDifferentWeaponAttributeParty(UnitModel.Param[] deckUnits)
	{
		List<int> isAttributes = new List<int>();

		// Allowed only when every non-null unit has a weapon attribute from 1 to 4 and no two
		// share one; e.g. attributes 1,3,2 pass, while 1,3,1 or any 0 fail.
		int maxLength = deckUnits.Length;
		bool bRet = true;
		for (int i = 0; i < maxLength; ++i)
		{
			UnitModel.Param temp = deckUnits[i];
			if (temp == null) continue;

			int attr = (int)temp.Weapon.WeaponAttribute;
			if (attr <= 0 || attr >= 5)
			{
				bRet = false;
				break;
			}
			if (isAttributes.Contains(attr))
			{
				bRet = false;
				break;
			}
			isAttributes.Add(attr);
		}
		return bRet;
	}

	// 必要なキャラクター数を返す
	public int GetNeedPartyCharaNum()
	{
		// FIXED_NUMBER itself wins; otherwise the first FIXED_NUMBER entry inside a
		// RESTRICT_COMPOSITION2 is used, and anything else returns 0.
		if( MainType == RestrictMainType.FIXED_NUMBER)
		{
			return checkVal;
		}

		// 複合制限から特別に取得
		var quest = GetSelectTypeComposite2( RestrictMainType.FIXED_NUMBER);
		if(quest != null)
		{
			return quest.checkVal;
		}
		return 0;
	}

	/// @brief 出撃ユニットの制限を調べる
	public bool IsUnitRestricted(UnitModel.Param unit, DeckModel.Param deck)
	{
		return IsUnitRestricted(unit, deck.HandUnits.ToArray());
	}

	/// @brief 出撃ユニットの制限を調べる
	public bool IsUnitRestricted(UnitModel.Param unit, UnitModel.Param[] deckUnits, bool isIgnoreRestrictType = false, UnitModel.Param target = null)
	{
		// True means restricted. The ONLY-style types negate their Available check, while the NOR
		// types return their match directly, so a matching unit is restricted. CARD_LEVEL_INCLUDE
		// has no case here and is handled by IsDeckRestricted.
		switch (MainType)
		{
			//制限なし
			default:
			case RestrictMainType.NONE:
				break;

			//武器属性
			case RestrictMainType.WEAPON_ONLY:
				return !AvailableWeaponTypes.Contains(unit.Card.WeaponType);

			case RestrictMainType.COST:
				return !AvailableCost(unit, deckUnits);

			case RestrictMainType.RARITY:
				return !AvailableRarity(unit);

			case RestrictMainType.CARD_LEVEL_ONLY: //必ず所持している必要があるカード番号
				return !AvailableCardLevel(unit);

			case RestrictMainType.TRIBE_ONLY:	// 種族一致制限
				return !AvailableTribe(unit);

			case RestrictMainType.WEAPON_UNIQUE_ONLY: // 同じ武器属性が存在しては行けない
				return !AvailableWeaponUnique(unit, deckUnits, target);

			case RestrictMainType.WEAPON_TRIBE_ONLY: // 武器か種族の一致
				return !AvailableWeaponTribe(unit);

			case RestrictMainType.CARD_ID_LEVEL_RARITY: // カードID、レベル、レアリティをAND条件で満たしているか
				return !AvailableCardIDLevelRarity(unit);

			case RestrictMainType.FORSTER_RARITY:
				return !AvailableForsterRarity(unit);

			case RestrictMainType.RESTRICT_COMPOSITION:
				return !AvailableComposite(unit, deckUnits);

			case RestrictMainType.RESTRICT_COMPOSITION2:
				return AvailableComposite2(unit, deckUnits, isIgnoreRestrictType, target);

			case RestrictMainType.CARD_NOR: // カード一致OR
				return AvailableCard(unit);

			case RestrictMainType.WEAPON_NOR: // 武器一致OR
				return AvailableWeaponTypes.Contains(unit.Card.WeaponType);

			case RestrictMainType.TRIBE_NOR: //種族一致OR
				return AvailableTribe(unit);

			case RestrictMainType.FORSTER_NOR:
				return AvailableForsterRarity(unit);
			case RestrictMainType.FIXED_NUMBER:
				// The ignore flag skips the deck-wide count and weapon-attribute rules during
				// per-unit checks.
				if( isIgnoreRestrictType) {
					return false;
				}
				return AvailableFixedNumber(MainType, deckUnits);

			case RestrictMainType.DIFF_WEAPON_ATTRIBUTE:
				if( isIgnoreRestrictType) {
					return false;
				}
				return !AvailableDifferentWeaponAttributeParty(deckUnits);

			case RestrictMainType.WEAPON_TRIBE_NOR: // 武器か種族の一致OR
				return AvailableWeaponTribe(unit);
		}
		return false;
	}

	/// @brief デッキ制限
	public bool IsDeckRestricted(DeckModel.Param deck)
	{
		// CARD_LEVEL_INCLUDE is judged on the whole hand; any other type above NONE restricts the
		// deck when any single hand unit is restricted.
		switch (MainType)
		{
		//制限なし
		default:
		case RestrictMainType.NONE:
			break;

		case RestrictMainType.CARD_LEVEL_INCLUDE:
			return !AvailableCardLevelContain(deck.HandUnits.ToArray());
		}

		if(MainType > RestrictMainType.NONE)
		{
			foreach( var unit in deck.HandUnits) {
				if( IsUnitRestricted( unit, deck)) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Also searches inside RESTRICT_COMPOSITION2 text; RESTRICT_COMPOSITION content is not
	/// searched.
	/// </summary>
	public bool IsSelectRestrictType(RestrictMainType _type) {
		if( MainType == _type) {
			return true;
		}

		// 複合制限なら
		if( MainType == RestrictMainType.RESTRICT_COMPOSITION2) {
			return GetSelectTypeComposite2(_type) != null;
		}
		return false;
	}

	// 複合制限から特定の制限のみ抜き出して返却する
	public QuestRestrict GetSelectTypeComposite2( RestrictMainType _type) {
		if( MainType != RestrictMainType.RESTRICT_COMPOSITION2) {
			return null;
		}

		string[] patternList = subType.Split('#');
		foreach( string pattern in patternList) {
			string[] resList = pattern.Split('|');
			QuestRestrict[] restricts = new QuestRestrict[resList.Length];
			for( int i=0; i<resList.Length; i++) {
				restricts[i] = QuestRestrict.CreateFromFormat(resList[i]);
				if( restricts[i] != null && restricts[i].MainType == _type) {
					return restricts[i];
				}
			}
		}

		return null;
	}
}
