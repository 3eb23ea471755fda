/*
 * Request for a card's detail together with its weapon skills, built from a unit.
 */
using System.Linq;

public class DeckUserCardDetailWeaponSkillSendParam : DeckUserCardDetailSendParam
{
	public int wId;

	public int[] aIds;

	public static DeckUserCardDetailWeaponSkillSendParam Create(UnitModel.Param param)
	{
		return new DeckUserCardDetailWeaponSkillSendParam
		{
			ucId = param.Card.ucId,
			npc = ((!param.isNpc) ? 0 : 1),
			wId = param.Weapon.wId,
			aIds = ((!param.HasAccessoriesCache()) ? new int[]
			{
				-1
			} : param.Accessories.Select((AccessoryModel.Param a) => a.aId).ToArray<int>())
		};
	}
}
