/*
 * Request body for the bulk favorite update: a storage number and the uaIds of accessories marked
 * favorite. SetupParam clears the ids first, and null input leaves them empty.
 */
using System.Collections.Generic;

// アクセサリのお気に入り一括変更
public class AccessoryUpdateFavoriteSendParam
{
	public int storageNo;
	public List<string> userAccessoryIds = new List<string>();	// お気に入りのアクセサリ

	public void SetupParam(int storageNo, List<AccessoryModel.Param> accessories)
	{
		this.storageNo = storageNo;
		userAccessoryIds.Clear();
		if (accessories == null) return;
		foreach (AccessoryModel.Param acs in accessories)
		{
			if (acs != null && acs.favorite) userAccessoryIds.Add(acs.uaId);
		}
	}
}
