/*
 * Holds the JSON shapes for co-op room calls: each Request class is a body paired with its
 * endpoint path, and result carries the room reply, including the lobby with its slots and each
 * slot's UserInfo. UserInfo's lookup helpers resolve equipment ids against the arrays the server
 * sends, with different fallbacks when nothing matches: the single card, null, or a default
 * weapon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 協力プレイのルーム情報
public class RoomModel : BaseModel
{
	/// <summary>
	/// Starts non-null, so a reply with no result field, or the error model NetworkManager builds
	/// on failure, still has a Param to read.
	/// </summary>
	public Param result = new Param();

	public class RequestCreate
	{
		public int filterTag;
		public int gameType;
		public int hard;
		public int isGuild;
		public bool isMutualFollow;
		public bool isPublished;
		public int messageType;
		public string partyNumber;
		public int questId;
		public string token;
		public int userLobbyId;
		/// <summary>
		/// Static fields are not serialized by System.Text.Json, so path never ends up in the
		/// posted body.
		/// </summary>
		public static string path = "ajax/room/create";
	}

	public class RequestJoin
	{
		public int gameType;
		public int hard;
		public int locationId;
		public string partyNumber;
		public int questId;
		public static string path = "ajax/room/join";
	}

	public class RequestJoinDirect
	{
		public string partyNumber;
		public static string path = "ajax/room/joindirect";
	}

	public class RequestJoinWithCode
	{
		public int gameType;
		public string inviteMultiCode;
		public int isRematch;
		public int isRoomSearch;
		public static string path = "ajax/room/joinwithcode";
	}

	public class RequestJoinRandomQuest
	{
		public int gameType;
		public int hard;
		public bool isMutualFollow;
		public bool isRandom;
		public int questId;
		public static string path = "ajax/room/joinrandomquest";
	}

	public class RequestJoinRandomDifficulty
	{
		public int difficulty;
		public int gameType;
		public bool isRandom;
		public int locationId;
		public static string path = "ajax/room/joinrandomdifficulty";
	}

	public class RequestLeave
	{
		public int gameType;
		public string id;
		public static string path = "ajax/room/leave";
	}

	public class RequestRoomInfo
	{
		public int gameType;
		public string id;
		public int questId;
		public static string path = "ajax/room/info";
	}

	public class RematchApply
	{
		public string inviteCode;
		public static string path = "ajax/room/rematchapply";
	}

	[Serializable]
	public class Param
	{
		public RoomModel.CampaignMessageData campaignMessageData;
		public CoopQuestInfo coopQuestInfo;

		public int gameType;
		/// <summary>
		/// A plain cast: a gameType with no matching CoopManager.GameType member still yields that
		/// number as the enum value instead of an error.
		/// </summary>
		public CoopManager.GameType GameType { get { return (CoopManager.GameType)gameType; } }

		public bool IsEnableSuspendResume;
		public bool isUseMessagePack;
		public LocationModel.Param locationInfo;
		public string message;
		public RoomModel.PublishInfo publishInfo;
		public QuestModel.Param questInfo;
		public CoopQuestModel.RaidBoss raidBoss;
		public string roomAssetPath;
		public SelfKick selfKick;
		/// <summary>
		/// Starts non-null, but an explicit null in the reply replaces it with null.
		/// </summary>
		public RoomModel.UserLobby userLobby = new RoomModel.UserLobby();

		public class CoopQuestInfo
		{
			public CoopQuestModel.Mission coopEventList;
			public CoopQuestModel.Mission coopList;
			public CoopQuestModel.Quest coopQuest;
		}

		public class SelfKick
		{
			public float alert;
			public float disconnect;
		}
	}

	public class SlotInfo
	{
		public RoomModel.SlotInfo.CardGroupEffect crdGrpEffct;
		public RoomModel.SlotInfo.Status status;
		public RoomModel.UserInfo userInfo;

		public class CardGroupEffect
		{
			public int effectId;
			public string seName;
		}
		/// <summary>
		/// Read from JSON by number in declaration order, so a status of 2 becomes APPLIED and 3
		/// becomes READY.
		/// </summary>
		public enum Status
		{
			NONE,
			WAITING,
			APPLIED,
			READY,
		}
	}

	public class UserLobby
	{
		public ChangeInfo changeInfo;
		public int createPartyVersion;
		public int filterTag;
		public int hard;
		public string hostComment;
		public int hostUserId;
		public string id;
		public string inviteLink;
		public bool isEvent;

		public int openRandom;
		/// <summary>
		/// True only for exactly 1; a value of 2 reads as not open.
		/// </summary>
		public bool IsOpendRandom { get { return openRandom == 1; } }

		public bool isQuestSync;
		public string message;
		public string notice;
		public int openTwitter;
		public string partyNumber;
		public int questId;
		public List<RoomModel.SlotInfo> slotInfos = new List<RoomModel.SlotInfo>();
		public string wsHost;
		public List<int> wsPorts = new List<int>();
		/// <summary>
		/// Both a null and an empty link count as absent.
		/// </summary>
		public bool isExistInviteLink() { return !string.IsNullOrEmpty(inviteLink); }

		public class ChangeInfo
		{
			public CoopQuestModel.Mission coopEventList;
			public CoopQuestModel.Mission coopList;
			public CoopQuestModel.Quest coopQuest;
		}
	}

	public class UserInfo
	{
		public AccessoryModel.Param[] accessories;
		public int bpLevel;
		public string bpName;
		public CardModel.Param card;
		public CardModel.Param[] cards;
		public EmblemModel.Info emblem;
		public RoomModel.Equipment equipment;
		public RoomModel.Equipment[] equipments;
		public ExBoardModel.Param[] fragments;
		public List<StampModel.StampReceiveParam> ingameStampDeck = new List<StampModel.StampReceiveParam>();
		public int isFollower;
		public int isFollowing;
		public int isMutualFollow;
		public int level;
		public List<StampModel.StampReceiveParam> lobbyStampDeck = new List<StampModel.StampReceiveParam>();
		public string name;
		public string token;
		public int userId;
		public WeaponModel.Param weapon;
		public WeaponModel.Param[] weapons;

		/// <summary>
		/// Returns a new list, empty when either array is null; the result follows the order of
		/// accessories, not of uaIds, and an id listed twice still adds its accessory once.
		/// </summary>
		public List<AccessoryModel.Param> GetAccessories(string[] uaIds)
		{
			var ret = new List<AccessoryModel.Param>();
			if (accessories == null || uaIds == null) return ret;
			foreach (var a in accessories) if (Array.IndexOf(uaIds, a.uaId) >= 0) ret.Add(a);
			return ret;
		}

		/// <summary>
		/// Returns the first card whose ucId matches; with no match or no cards array it falls back
		/// to the single card field, which may itself be null.
		/// </summary>
		public CardModel.Param GetCard(string ucId)
		{
			if (cards != null)
			{
				foreach (var c in cards) if (c.ucId == ucId) return c;
			}
			return card;
		}

		// 4人協力では equipment の装着アクセサリー
		public List<AccessoryModel.Param> GetCoop4Accessories()
		{
			// All five slots are passed, empty ones as null, so GetAccessories does the matching.
			return equipment == null ? new List<AccessoryModel.Param>() : GetAccessories(equipment.CreateUaIdArray());
		}

		/// <summary>
		/// Unlike GetCard, there is no single-value fallback here: no match gives null.
		/// </summary>
		public ExBoardModel.Param GetExBoard(string ufId)
		{
			if (fragments != null)
			{
				foreach (var f in fragments) if (f.ufId == ufId) return f;
			}
			return null;
		}

		/// <summary>
		/// A miss falls back to the default weapon for weaponType, not to the single weapon field.
		/// </summary>
		public WeaponModel.Param GetWeapon(string uwId, Refer.WeaponType weaponType)
		{
			if (weapons != null)
			{
				foreach (var w in weapons) if (w.uwId == uwId) return w;
			}
			return WeaponModel.GetDefaultWeapon(weaponType);
		}
	}

	public class CampaignMessageData
	{
		public List<string> messages = new List<string>();
	}

	public class PublishInfo
	{
		public int availableNum;
		public int slotState1;
		public int slotState2;
		public int slotState3;
	}

	public class Equipment
	{
		public string eid;
		public string ucid;
		public string uwid;

		public string uaid;
		public string uaid2;
		public string uaid3;
		public string uaid4;
		public string uaid5;
		/// <summary>
		/// Always five entries in slot order, uaid through uaid5, with empty slots left null.
		/// </summary>
		public string[] CreateUaIdArray() { return new string[] { uaid, uaid2, uaid3, uaid4, uaid5 }; }
	}
}
