/*
 * Checks whether the player can construct or level up a building and shows the matching enabled or
 * disabled button. Setup runs each requirement in turn: player level, building count, level cap,
 * gold, stocked items and free carpenters. Every failed check clears the enabled flag and
 * overwrites warningMessage, so the message kept is from the last check that failed. It then shows
 * one action button, adds the back button in build mode, and places itself below the previous
 * section by lowering the shared posY. OnButtonWarning opens an OK dialog with the stored message.
 */
using UnityEngine;
using System;

public class UI_BuildingConfirmButton : MonoBehaviour
{
	[SerializeField]
	private UIButton	enableBuildButton;
	[SerializeField]
	private UIButton	disableBuildButton;
	[SerializeField]
	private UIButton	enableLvupButton;
	[SerializeField]
	private UIButton	disableLvupButton;
	[SerializeField]
	private UIButton	backButton;

	/// <summary>
	/// Text of the last requirement that failed in Setup. It is only assigned when a check fails,
	/// so it keeps its value between Setup calls.
	/// </summary>
	private string		warningMessage;

	public void Setup( ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info, bool bUpgrade )
	{
		TownMasterModel.Buildable	showBuildable	= Singleton<TownManager>.I.GetActiveBuildableInfo( data.bId );
		TownMasterModel.Buildable	nextBuildable	= Singleton<TownManager>.I.GetNextBuildableInfo( data.bId );

		bool						isEnabled		= true;

		// The player-level and building-count limits apply only to new construction, not to
		// level-up.
		if( bUpgrade == false )
		{
			if( showBuildable.level > Singleton<GlobalDataManager>.I.m_Player.status.level )
			{
				warningMessage	= string.Format(
					Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_WARNING_UNDER_BRIGADELEVEL_MSG ),
					showBuildable.level );
				isEnabled	= false;
			}

			// Fails once the number of this building already owned reaches bNum; for example, bNum
			// 2 with 2 built fails.
			if( showBuildable.bNum <= Singleton<TownManager>.I.GetBuildingCount( data.bId ) )
			{
				warningMessage	= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_WARNING_MAX_CONSTRUCTION );
				isEnabled	= false;
			}
		}

		// When the target building level is above what the active buildable entry allows, the
		// message depends on the next entry. If it needs the same player level, the message
		// reports the maximum level; otherwise it reports the rank from GetLvUpAbleUserRank.
		if( showBuildable.bLevel < info.bLevel )
		{
			if( showBuildable.level == nextBuildable.level )
			{
				warningMessage	= Singleton<MessageManager>.I.GetMessage(
					Message.Common_msg.TOWN_WARNING_MAX_LEVEL );
			}
			else
			{
				int	level	=  Singleton<TownManager>.I.GetLvUpAbleUserRank( showBuildable, nextBuildable );
				warningMessage	= string.Format(
					Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_WARNING_UNDER_BRIGADELEVEL_MSG ),
					level );
			}
			isEnabled	= false;
		}

		if( info.money > Singleton<GlobalDataManager>.I.m_Player.status.gold )
		{
			warningMessage	= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_GOLD_SHORTAGE );
			isEnabled	= false;
		}

		// Each required item must be in stock with at least the needed count. A missing stock
		// entry also counts as a shortage.
		foreach( BuildingModel.ItemInfo itemInfo in info.itemInfo )
		{
			ItemModel.Param	param	= Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(
				(ItemModel.Param o) => { return o.iId == itemInfo.iId; } );
			if( param == null || itemInfo.num > param.num )
			{
				warningMessage	= string.Format(
					Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_ITEM_SHORTAGE ) );
				isEnabled	= false;
			}
		}

		// Free carpenters are those owned minus those already working; for example, 3 owned and 2
		// working leaves 1.
		int		carpenterNum	= Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum - Singleton<TownManager>.I.GetWorkCarpenters();
		if( Singleton<TownManager>.I.GetDefaultUseCarpenterNum( info ) > carpenterNum )
		{
			warningMessage	= Singleton<MessageManager>.I.GetMessage(
				Message.Common_msg.TOWN_CARPENTER_SHORTAGE );
			isEnabled	= false;
		}

		// All five buttons are hidden first, so only the ones chosen below end up visible.
		enableBuildButton	.gameObject.SetActive( false );
		disableBuildButton	.gameObject.SetActive( false );
		enableLvupButton	.gameObject.SetActive( false );
		disableLvupButton	.gameObject.SetActive( false );
		backButton			.gameObject.SetActive( false );
		if( bUpgrade == true )
		{
			if( isEnabled == true )
			{
				enableLvupButton	.gameObject.SetActive( true );
			}
			else
			{
				disableLvupButton	.gameObject.SetActive( true );
			}
		}
		else
		{
			if( isEnabled == true )
			{
				enableBuildButton	.gameObject.SetActive( true );
			}
			else
			{
				disableBuildButton	.gameObject.SetActive( true );
			}
			backButton			.gameObject.SetActive( true );
		}

		// The button bar sits 100 units below posY but removes GetHeight (110) from it, so the
		// next section begins at posY minus 110.
		Vector3	pos	= transform.localPosition;
		pos.y	= posY - 100f;
		transform.localPosition	= pos;
		posY -= GetHeight( data, info );
	}

	/// <summary>
	/// Fixed height; the arguments are not used.
	/// </summary>
	public int GetHeight( BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		return	110;
	}

	private void OnButtonWarning()
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, warningMessage, null, false );
	}
}
