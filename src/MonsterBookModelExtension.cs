/*
 * Extension helpers for monster book data. Resolve replaces a missing monster list with an empty
 * one. The state queries scan each monster's info states, and the getters return fields or pass
 * them to the race, status-block, size and thumbnail helpers.
 */
using System.Collections.Generic;
using MonsterBookExtension;

/// <summary>
/// モンスター図鑑のモデル拡張
/// </summary>
public static class MonsterBookModelExtension
{
	/// <summary>
	/// 受信したモンスター一覧を使える状態にする
	/// </summary>
	public static MonsterBook.MonsterListModel Resolve(this MonsterBook.MonsterListModel model)
	{
		// After this, callers can loop over monsterList without a null check. The same model is
		// returned so calls can be chained.
		if (model.result.monsterList == null) {
			model.result.monsterList = new List<MonsterBook.MonsterInfo>();
		}
		return model;
	}

	/// <summary>
	/// 遭遇済みか (解放済みの情報がある、または討伐済み)
	/// </summary>
	public static bool IsEncountered(this MonsterBook.MonsterInfo info)
	{
		// A kill counts as an encounter even if every info entry is still locked.
		if (info.destroyNum > 0) {
			return true;
		}
		// Without a kill, one entry in any state other than Lock is enough. For example, a single
		// Unread entry counts as an encounter.
		for (int i = 0, size = Util.Size(info.infoStateList); i < size; i++) {
			if (info.infoStateList[i].state != (int)MonsterBook.MonsterInfo.InfoState.State.Lock) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 未読の情報があるか
	/// </summary>
	public static bool IsNew(this MonsterBook.MonsterInfo info)
	{
		for (int i = 0, size = Util.Size(info.infoStateList); i < size; i++) {
			// Only Unread entries count, so a monster whose entries are all read or locked is not
			// new.
			if (info.infoStateList[i].state == (int)MonsterBook.MonsterInfo.InfoState.State.Unread) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 未読の情報を既読にする
	/// </summary>
	public static void SetAsRead(this MonsterBook.MonsterInfo info)
	{
		for (int i = 0, size = Util.Size(info.infoStateList); i < size; i++) {
			if (info.infoStateList[i].state == (int)MonsterBook.MonsterInfo.InfoState.State.Unread) {
				// Only Unread entries change. Both Unread and Readed differ from Lock, so this
				// never changes the result of IsEncountered.
				info.infoStateList[i].state = (int)MonsterBook.MonsterInfo.InfoState.State.Readed;
			}
		}
	}

	public static string GetName(this MonsterBook.MonsterInfo info)
	{
		return info.name;
	}

	public static string GetDescription(this MonsterBook.MonsterInfo info)
	{
		return info.description;
	}

	public static string GetDestroyNum(this MonsterBook.MonsterInfo info)
	{
		return info.destroyNum.ToString();
	}

	/// <summary>
	/// 種族名 (スラッシュ区切り)
	/// </summary>
	public static string GetMonsterRace(this MonsterBook.MonsterInfo info)
	{
		return MonsterBookHelper.MonsterData.RaceData.GetMonsterRaceTypeText(info);
	}

	/// <summary>
	/// 無効な状態異常 (カンマ区切り)
	/// </summary>
	public static string GetStatusBlock(this MonsterBook.MonsterInfo info)
	{
		return MonsterBookHelper.MonsterData.StatusBlockData.GetAbnormalStateText(info);
	}

	/// <summary>
	/// モデルIDから取り出したサイズ
	/// </summary>
	public static Monster.SizeType GetSize(this MonsterBook.MonsterInfo info)
	{
		return MonsterUtility.GetSizeType(info.modelId).Fix();
	}

	/// <summary>
	/// 一覧のサムネイルのアセットパス
	/// </summary>
	public static List<string> GetThumbnailAssetsPath(this List<MonsterBook.MonsterInfo> monsterList)
	{
		// Gives one path per monster, in the same order as the list.
		return monsterList.ConvertAll(info => AssetModel.Monster.GetThumbnailAssetPath(info.id));
	}
}
