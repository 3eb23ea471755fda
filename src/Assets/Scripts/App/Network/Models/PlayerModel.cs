/*
 * Keeps the player's owned items and decks, and links each deck unit to the card, weapon,
 * accessories and EX board fragments it has equipped by matching ids against the stock lists. The
 * stock lists must be filled before RefreshDeck runs, because linking only reads them. UpdateCard,
 * UpdateWeapon, RefreshStockCards and UpdateDeckUnitInfo relink every deck after changing data.
 * SetStockCards and SetDecks only replace the lists. Assigning stockItems raises
 * OnStockItemUpdated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// プレイヤー情報
public class PlayerModel : BaseModel
{
	// デッキのユニットに所持カード・武器・アクセサリー・EXボードを結び付ける
	public static void RefreshDeck(PlayerModel.Param player, DeckModel.Param deck)
	{
		// A null player or deck does nothing, and the units keep whatever links they had before.
		if (player == null || deck == null) return;
		foreach (var unit in deck.units)
		{
			// Find gives null when no owned card has this ucId. That null Card then also skips the
			// EX board step below.
			unit.Card = player.stockCards.Find(c => c.ucId == unit.ucId);
			unit.Weapon = player.stockWeapons.Find(w => w.uwId == unit.uwId);
			var uaIds = unit.CreateUaidArray();
			// Takes every owned accessory whose uaId appears in the unit's id array, or an empty
			// list if none match.
			unit.Accessories = player.stockAccessories.FindAll(a => Array.IndexOf(uaIds, a.uaId) >= 0);
			// Slots are written only when the card was found and the board is open. Otherwise the
			// existing ExBoard contents stay as they were.
			if (unit.Card != null && player.info != null && player.info.IsOpenExBoard)
			{
				for (int i = 0; i < UnitExBoardModel.SlotNum; ++i)
				{
					// Slot i gets the owned fragment whose UfId equals the card's equipped id for
					// slot i, or null if no fragment matches.
					unit.ExBoard.SetExBoard(i, player.stockFragments.Find(e => e.UfId == unit.Card.GetEquipExBoardId(i)));
				}
			}
		}
	}

	public static void RefreshDecks(PlayerModel.Param player, List<DeckModel.Param> decks)
	{
		if (decks == null) return;
		foreach (var deck in decks) RefreshDeck(player, deck);
	}

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public UserStatusModel.AddParameter addParameter;
		public AdvancedJobItemModel.Param advancedJobItemInfo;
		public UserStatusModel.BadgeParam badgeStatus;
		public List<CrusadeCardModel> crusadeCards = new List<CrusadeCardModel>();

		public DeckModel.Param CurrentDeck
		{
			// Gives null when status is missing or deckNo is out of range. For example, deckNo 3
			// with 3 decks gives null.
			get { return (status != null && status.deckNo >= 0 && status.deckNo < decks.Count) ? decks[status.deckNo] : null; }
		}

		public ExploreModel.Param currentExplore;
		public List<DeckModel.Param> decks = new List<DeckModel.Param>();
		public UserStatusModel.GuildAddParam guildAddParam;
		public UserStatusModel.GuildAddQuestBonus guildAddQuestBonus;
		public UserInfoModel.Param info = new UserInfoModel.Param();
		public bool IsEnableCardTrade;
		public bool IsEnableWeaponSkill;
		public bool IsEnableWeaponTrade;

		public event Action<PlayerModel.Param> OnStockItemUpdated;

		// 所持アイテム（更新時に通知する）
		private List<ItemModel.Param> m_StockItems = new List<ItemModel.Param>();
		public List<ItemModel.Param> stockItems
		{
			get { return m_StockItems; }
			set
			{
				// A null assignment is stored as an empty list. The event fires only through this
				// setter, not when the list is changed in place.
				m_StockItems = value ?? new List<ItemModel.Param>();
				if (OnStockItemUpdated != null) OnStockItemUpdated(this);
			}
		}

		public UserStatusModel.Param status;
		public List<AccessoryModel.Param> stockAccessories = new List<AccessoryModel.Param>();
		public List<CardModel.Param> stockCards = new List<CardModel.Param>();
		public List<ExBoardModel.Param> stockFragments = new List<ExBoardModel.Param>();
		public List<WeaponModel.Param> stockWeapons = new List<WeaponModel.Param>();
		public List<AccessoryModel.Param> storageAccessories = new List<AccessoryModel.Param>();
		public List<WeaponModel.Param> storageWeapons = new List<WeaponModel.Param>();
		public TownModel.Param town = new TownModel.Param();
		public int WeaponWarehouseOpenLevel;

		// 主人公ユニット（1:主人公 2:ヒロイン）: デッキの中でカードの heroFlag がその番号のユニット（TownManager の住人の読み込みと同じ）
		public UnitModel.Param GetHeroUnit(int heroNo)
		{
			foreach (DeckModel.Param deck in decks)
			{
				// Decks are searched in order, and the first unit whose linked card has this
				// heroFlag wins. Units without a linked card are skipped.
				UnitModel.Param unit = deck.units.Find(o => o.Card != null && o.Card.heroFlag == heroNo);
				if (unit != null) return unit;
			}
			return null;
		}

		public int GetStockItemNum(int iId)
		{
			var item = stockItems.Find(i => i.iId == iId);
			// Gives 0 when the item is not owned. Only the first entry with this iId is read.
			return item == null ? 0 : item.num;
		}

		public int GetWeaponTicketNum()
		{
			int num = 0;
			foreach (var item in stockItems)
			{
				// Adds up every weapon-ticket entry. For example, entries of 3 and 2 give 5.
				if (item.itemType == (int)ItemModel.Param.ItemType.WEAPON_TICKET) num += item.num;
			}
			return num;
		}

		public bool HasBuildTimeShortenTicket()
		{
			return stockItems.Exists(i => i.itemType == (int)ItemModel.Param.ItemType.TownBuildTicket && i.num > 0);
		}

		public bool IsCurrentCostOver()
		{
			var deck = CurrentDeck;
			if (deck == null || status == null) return false;
			int cost = 0;
			foreach (var unit in deck.HandUnits)
			{
				// Only HandUnits count, and only through linked cards, so the total is right only
				// after the decks have been refreshed.
				if (unit.Card != null) cost += unit.Card.cost;
			}
			// The check is strict: a cost equal to maxCost is not over.
			return cost > status.maxCost;
		}

		public void RefreshDecks() { PlayerModel.RefreshDecks(this, decks); }

		public void RefreshStockCards(List<CardModel.Param> cards)
		{
			SetStockCards(cards);
			RefreshDecks();
		}

		public void SetAdvancedJobItem(AdvancedJobItemModel.Param info)
		{
			if (info != null) advancedJobItemInfo = info;
		}

		public void SetDecks(List<DeckModel.Param> newDecks)
		{
			if (newDecks == null) return;
			// Only replaces the list and does not relink; UpdateDeckUnitInfo does both.
			decks = newDecks;
		}

		public void SetStockCards(List<CardModel.Param> cards)
		{
			if (cards == null) return;
			stockCards = cards;
		}

		public void UpdateCard(CardModel.Param card)
		{
			if (card == null) return;
			int index = stockCards.FindIndex(c => c.ucId == card.ucId);
			// Replaces the entry with the same ucId or appends a new one. Relinking then points
			// units at the new object.
			if (index >= 0) stockCards[index] = card; else stockCards.Add(card);
			RefreshDecks();
		}

		// 1ユニットの装備情報を所持品から補完する
		public void UpdateDeckUnitEquipmentInfo(UnitModel.Param unit)
		{
			if (unit == null) return;
			// Wraps the unit in a temporary deck so RefreshDeck can be reused. That deck is not
			// stored anywhere.
			var deck = new DeckModel.Param();
			deck.units.Add(unit);
			PlayerModel.RefreshDeck(this, deck);
		}

		public void UpdateDeckUnitInfo(List<DeckModel.Param> newDecks)
		{
			SetDecks(newDecks);
			RefreshDecks();
		}

		public void UpdateWeapon(WeaponModel.Param weapon)
		{
			if (weapon == null) return;
			int index = stockWeapons.FindIndex(w => w.uwId == weapon.uwId);
			// Same replace-or-append and relink steps as UpdateCard, matched by uwId.
			if (index >= 0) stockWeapons[index] = weapon; else stockWeapons.Add(weapon);
			RefreshDecks();
		}
	}

	public class StockCardModel
	{
	}

	public class Deck
	{
	}
}
