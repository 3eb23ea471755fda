/*
 * Dungeon deck-list response. Each DungeonPartyInfo groups the decks, boss info and restriction of
 * one party. Param gathers decks across parties, finds the party that holds a given unit, and
 * builds the prefab path for the team title. IsRestrict decides whether a party's first deck can
 * be used.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DungeonDeckListModel : BaseModel
{
	public class Param
	{
		public List<DungeonDeckListModel.DungeonPartyInfo> dungeonInfo;

		public List<CardModel.Param> cards;

		public List<CardModel.Param> rentalCardList;

		public List<WeaponModel.Param> rentalWeaponList;

		public string teamAsset = "dungeon_bb4_team_title";

		public string helpButtonText = string.Empty;

		public string helpUrl = string.Empty;

		public string dialogText = string.Empty;

		/// <summary>
		/// Concatenates the deck lists of all parties in party order, so decks from several parties
		/// end up in one flat list.
		/// </summary>
		public List<DeckModel.Param> GetAllDeckModel()
		{
			List<DeckModel.Param> list = new List<DeckModel.Param>();
			for (int i = 0; i < Util.Size(this.dungeonInfo); i++) {
				list.AddRange(this.dungeonInfo[i].deck);
			}
			return list;
		}

		/// <summary>
		/// Returns the first party whose decks hold a hand unit with the same ucId as _unit, or
		/// null when no party matches.
		/// </summary>
		public DungeonDeckListModel.DungeonPartyInfo GetPartyInfo(UnitModel.Param _unit)
		{
			for (int i = 0; i < Util.Size(this.dungeonInfo); i++) {
				DeckModel.Param param = this.dungeonInfo[i].deck.Find((DeckModel.Param o) => o.ExistsHandUnit((UnitModel.Param e) => e.ucId == _unit.ucId));
				if (param != null) {
					return this.dungeonInfo[i];
				}
			}
			return null;
		}

		public string GetTeamAssetPath()
		{
			if (string.IsNullOrEmpty(this.teamAsset)) {
				return string.Empty;
			}
			// The default teamAsset gives "OutGame/Dungeon/dungeon_bb4_team_title.prefab".
			return "OutGame/Dungeon/" + this.teamAsset + ".prefab";
		}
	}

	public class DungeonPartyInfo
	{
		public int eventDeckId;

		public string deckNameList = string.Empty;

		public string dungeonFloor = string.Empty;

		public List<DeckModel.Param> deck;

		public List<MonsterBook.MonsterInfo> bossMonsterInfo;

		public QuestRestrict restrict;

		public string handicapText = string.Empty;

		public DeckModel.Param Deck
		{
			get
			{
				// Only the first deck counts as the party's deck; it is null when the list is
				// empty.
				return this.deck.FirstOrDefault<DeckModel.Param>();
			}
		}

		public bool IsRestrict()
		{
			// True when there are no decks, when the first deck has no hand units, or when the
			// restriction rejects it. The deck-count check runs first, so Deck is only read once
			// the list is known to be non-empty.
			return Util.Size(this.deck) <= 0 || (Util.Size(this.Deck.HandUnits) <= 0 || (this.restrict != null && this.restrict.IsDeckRestricted(this.Deck)));
		}
	}

	public class PostParameter
	{
		public int qid;

		public int hard;
	}

	public DungeonDeckListModel.Param result;

	public static readonly string URL = "ajax/dungeon/challenge-deck-list";
}
