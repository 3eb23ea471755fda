/*
 * Fills the confirmation label and reports whether the action may go ahead. Setup first places the
 * label 6 units below posY and lowers posY by the label height plus 16. It then checks the same
 * requirements as the button bar, in a fixed order, and stops at the first failure to show its
 * message. If nothing fails, it shows the level-up or construction confirmation text.
 */
using UnityEngine;

public class UI_BuildingConfirmComment : MonoBehaviour
{
	[SerializeField]
	private UILabel commentLabel;

	public bool Setup( ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info, bool bUpgrade )
	{
		TownMasterModel.Buildable	showBuildable	= Singleton<TownManager>.I.GetActiveBuildableInfo( data.bId );
		TownMasterModel.Buildable	nextBuildable	= Singleton<TownManager>.I.GetNextBuildableInfo( data.bId );

		Vector3	pos	= transform.localPosition;
		pos.y	= posY - 6.0f;
		transform.localPosition	= pos;
		// GetHeight adds 10 to the label height, so a 40-unit label lowers posY by 56.
		posY	-= GetHeight( data, info ) + 6;

		if( bUpgrade == false )
		{
			if( showBuildable.level > Singleton<GlobalDataManager>.I.m_Player.status.level )
			{
				commentLabel.text	= string.Format(
					Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_WARNING_UNDER_BRIGADELEVEL_MSG ),
					showBuildable.level );
				return	false;
			}

			if( showBuildable.bNum <= Singleton<TownManager>.I.GetBuildingCount( data.bId ) )
			{
				commentLabel.text	= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_WARNING_MAX_CONSTRUCTION );
				return	false;
			}
		}

		// Over the level limit: the max-level text is shown when the next entry needs the same
		// player level; otherwise the next entry's required level is shown.
		if( showBuildable.bLevel < info.bLevel )
		{
			if( showBuildable.level == nextBuildable.level )
			{
				commentLabel.text	= Singleton<MessageManager>.I.GetMessage(
					Message.Common_msg.TOWN_WARNING_MAX_LEVEL );
			}
			else
			{
				commentLabel.text	= string.Format(
					Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_WARNING_UNDER_BRIGADELEVEL_MSG ),
					nextBuildable.level );
			}
			return	false;
		}

		if( info.money > Singleton<GlobalDataManager>.I.m_Player.status.gold )
		{
			commentLabel.text	= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_GOLD_SHORTAGE );
			return	false;
		}

		// A crystal shortage sets its message yet returns true, and the item check below is then
		// skipped.
		if( info.crystal > Singleton<GlobalDataManager>.I.m_Player.status.crystal )
		{
			commentLabel.text	= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_CRYSTAL_SHORTAGE );
			return	true;
		}

		foreach( BuildingModel.ItemInfo itemInfo in info.itemInfo )
		{
			ItemModel.Param	param	= Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(
				( ItemModel.Param o ) => { return o.iId == itemInfo.iId; } );
			// A missing stock entry counts as a shortage, as does holding too few items.
			if( param == null || itemInfo.num > param.num )
			{
				commentLabel.text	= string.Format(
					Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_ITEM_SHORTAGE ) );
				return	false;
			}
		}

		if( bUpgrade == true )
		{
			commentLabel.text	= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_LVUP_CONFIRM );
		}
		else
		{
			commentLabel.text	= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_CONSTRUCT_CONFIRM );
		}
		return	true;
	}

	public int GetHeight( BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		// The label height truncated to an integer, plus 10.
		return	(int)commentLabel.localSize.y + 10;
	}
}
