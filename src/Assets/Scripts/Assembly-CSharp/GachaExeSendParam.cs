/*
 * Builds the request for a gacha draw. Create takes the gacha id and crystal cost from a
 * GachaMaster, the player's current crystal count from the global player status, and a new token.
 */
using System;

public class GachaExeSendParam
{
	public int id;

	public int nowCrystal;

	public int useCrystal;

	public string token;

	public int campaignId;

	/// <summary>
	/// Private, so instances come only from Create.
	/// </summary>
	private GachaExeSendParam()
	{
	}

	public static GachaExeSendParam Create(GachaMaster gachaMaster)
	{
		GachaExeSendParam gachaExeSendParam = new GachaExeSendParam();
		gachaExeSendParam.id = gachaMaster.id;
		gachaExeSendParam.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
		gachaExeSendParam.useCrystal = gachaMaster.crystalNum;
		// Format "N" gives 32 hex digits with no hyphens, and every Create call makes a new token.
		gachaExeSendParam.token = Guid.NewGuid().ToString("N");
		// Set to 0 when the gacha has no campaign info.
		gachaExeSendParam.campaignId = ((gachaMaster.campaignGachaInfo != null) ? gachaMaster.campaignGachaInfo.campaignId : 0);
		return gachaExeSendParam;
	}
}
