/*
 * Lets the player choose how many free carpenters to put on a construction or level-up, and passes
 * the choice to buildingConfirm. If IsValid fails, Setup hides the panel and sends the default
 * count. Otherwise it caps the available count at the master maximum, starts the choice at 1 (or 0
 * if none are free) and places itself on posY. The plus and minus buttons go to OnButton, and
 * UpdateCarpenterInfo then refreshes the labels, the button states and the value held by
 * buildingConfirm.
 */
using UnityEngine;

public class UI_BuildingConfirmCarpenter : MonoBehaviour
{
	[SerializeField]
	private UI_BuildingConfirm	buildingConfirm;
	[SerializeField]
	private UISprite	carpenterSprite;
	[SerializeField]
	private	UILabel		numMaxLabel;
	[SerializeField]
	private	UILabel		numValueLabel;
	[SerializeField]
	private	UIButton	minusButton;
	[SerializeField]
	private	UIButton	plusButton;

	/// <summary>
	/// These hold the current choice, the capped number of available carpenters and the master cap.
	/// Setup replaces them when the panel is shown.
	/// </summary>
	private int	useCarpenterNum			= 1;
	private int	canUseCarpenterNum		= 2;
	private int	canUseCarpenterNumMax	= 3;

	private void OnButton( GameObject buttonObj )
	{
		int	surplusNum	= canUseCarpenterNum - useCarpenterNum;

		switch( buttonObj.name )
		{
		case "Button Count +":
			// Increments only while free carpenters remain. For example, with 3 available and a
			// cap of 3, the choice goes from 1 to 2 to 3, then stops at surplus 0.
			if( 0 < surplusNum && surplusNum < canUseCarpenterNumMax )
			{
				++useCarpenterNum;
			}
			break;
		case "Button Count -":
			// This button never takes the choice below 1.
			if( 1< useCarpenterNum )
			{
				--useCarpenterNum;
			}
			break;
		}

		UpdateCarpenterInfo();
	}

	public void Setup( ref float posY, BuildingModel.BuildingInfo info, bool isLevelUp )
	{
		if( !IsValid( info ) )
		{
			useCarpenterNum	= Singleton<TownManager>.I.GetDefaultUseCarpenterNum( info );
			buildingConfirm.SetUseCarpenterNum( useCarpenterNum );
			gameObject.SetActive( false );
			return;
		}

		canUseCarpenterNumMax	= Singleton<GlobalDataManager>.I.townMaster.useCarpenterNumMax;
		canUseCarpenterNum	= Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum - Singleton<TownManager>.I.GetWorkCarpenters();
		// The available count is capped; for example, 5 free carpenters with a master cap of 3
		// gives 3.
		if( canUseCarpenterNumMax < canUseCarpenterNum )
		{
			canUseCarpenterNum	= canUseCarpenterNumMax;
		}
		useCarpenterNum	= 0 >= canUseCarpenterNum ? 0 : 1;
		gameObject.SetActive( true );
		UpdateCarpenterInfo();

		Vector3	pos	= transform.localPosition;
		pos.y	= posY;
		transform.localPosition	= pos;
		posY -= GetHeight( info );
	}

	// 大工設定があるか？ 非表示になるか
	public bool IsValid( BuildingModel.BuildingInfo info )
	{
		// The chooser is hidden in four cases: the master cap allows at most one carpenter, the
		// cost includes crystal, the target building level is below 2, or the build time is zero.
		if( Singleton<GlobalDataManager>.I.townMaster.useCarpenterNumMax <= 1
		|| info.crystal > 0 || info.bLevel < 2 || info.time == 0 )
		{
			return	false;
		}

		return	true;
	}

	public int GetHeight( BuildingModel.BuildingInfo info )
	{
		// As in Setup, invalid info resets the choice to the default, passes it to buildingConfirm
		// and hides the panel. Calling GetHeight therefore has these side effects.
		if( !IsValid( info ) )
		{
			useCarpenterNum	= Singleton<TownManager>.I.GetDefaultUseCarpenterNum( info );
			buildingConfirm.SetUseCarpenterNum( useCarpenterNum );
			gameObject.SetActive( false );
			return	0;
		}

		return	carpenterSprite.GetComponent<UISprite>().height + 7;
	}

	public void UpdateCarpenterInfo()
	{
		// The surplus is taken before the clamp below. The plus button is enabled while the
		// surplus is positive, and the minus button while more than one carpenter is chosen.
		int	surplusNum	= canUseCarpenterNum - useCarpenterNum;
		if( 0 > useCarpenterNum )
		{
			useCarpenterNum	= 0;
		}
		else if( Singleton<GlobalDataManager>.I.townMaster.useCarpenterNumMax < useCarpenterNum ) 
		{
			useCarpenterNum	= Singleton<GlobalDataManager>.I.townMaster.useCarpenterNumMax;
		}
		numValueLabel.text	= useCarpenterNum.ToString();
		numMaxLabel.text	= canUseCarpenterNum.ToString();
		plusButton.isEnabled		= plusButton.collider	.enabled	= 0 < surplusNum;
		minusButton.isEnabled		= minusButton.collider	.enabled	= 1 < useCarpenterNum;
		buildingConfirm.SetUseCarpenterNum( useCarpenterNum );
	}
}
