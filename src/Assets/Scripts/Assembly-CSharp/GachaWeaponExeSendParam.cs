/*
 * Builds the weapon gacha draw request from a GachaWeaponInfoModel.Param.Info. It takes the gacha
 * id, crystal cost and campaign id from that info, and the current crystal count from the global
 * player status.
 */
using System;

public class GachaWeaponExeSendParam
{
	public int gId;

	public int nowCrystal;

	public int useCrystal;

	public string token;

	public int campaignId;

	private GachaWeaponExeSendParam()
	{
	}

	public static GachaWeaponExeSendParam Create(GachaWeaponInfoModel.Param.Info gachaInfo)
	{
		GachaWeaponExeSendParam gachaWeaponExeSendParam = new GachaWeaponExeSendParam();
		gachaWeaponExeSendParam.gId = gachaInfo.id;
		gachaWeaponExeSendParam.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
		gachaWeaponExeSendParam.useCrystal = gachaInfo.CrystalNum;
		// Every Create call makes a new 32-hex-digit token.
		gachaWeaponExeSendParam.token = Guid.NewGuid().ToString("N");
		// Set to 0 when the gacha has no campaign info.
		gachaWeaponExeSendParam.campaignId = ((gachaInfo.campaignGachaInfo != null) ? gachaInfo.campaignGachaInfo.campaignId : 0);
		return gachaWeaponExeSendParam;
	}
}
