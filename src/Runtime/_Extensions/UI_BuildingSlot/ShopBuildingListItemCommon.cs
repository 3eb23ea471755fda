/*
 * Base class for shop list rows. It holds the visible-range bounds, with the same defaults as
 * ShopBuildingListItem, and the tutorial flag. Its two Setup overloads do nothing here, so
 * subclasses override the ones they use.
 */
using UnityEngine;
using System;


public class ShopBuildListItemCommon : MonoBehaviour
{
	protected float					dispPosMax = 225;
	protected float					dispPosMin = -675;
	protected bool					isTutorial			= false;

	public float DispPosMax{ get { return this.dispPosMax; } set { this.dispPosMax = value; }}
	public float DispPosMin{ get { return this.dispPosMin; } set { this.dispPosMin = value; }}

	public virtual void Setup (Building building, ShopMenu.Category category, Action<GameObject> onNotify){

	}
	public virtual void Setup (ShopTownBuildingList.BuildingData data, ShopMenu.Category category, Action<GameObject> onNotify){
		
	}

	// ------------------------------------------------------------------------------------------
	public virtual void SetTutorialEnable( bool bEnable )
	{
		//----------------------
		// チュートリアル中はボタン
		// の入力を制限しなければならない
		isTutorial = bEnable;

	}
	// ------------------------------------------------------------------------------------------
}
