/*
 * Model holding a single player parameter record, which stays null until assigned.
 */
using UnityEngine;

namespace EquipmentSet
{
	public class MasterDataModel : ModelBase
	{
		/// <summary>
		/// プレイヤー情報
		/// </summary>
		public PlayerModel.Param player = null;
	}
}
