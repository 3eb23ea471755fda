/*
 * Shows the shop's category picker. Open enables the requested category cells and marks the house,
 * training and decoration cells as new when a listed building is not yet recorded as built. It
 * also counts buildings waiting for batch creation, slides the cells in and starts the tutorial
 * hint. A chosen category goes back through the callback given to Open, and the shop menu's back
 * key is turned off at that moment and on again by the next Open. Close hides the panel and
 * destroys the finger and talk objects this component created.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class UI_ShopCategory : MonoBehaviour
{
	[SerializeField]
	private UIGrid		m_Grid;

	[SerializeField]
	private GameObject	houseObject;
	[SerializeField]
	private GameObject	houseNewObject;

	[SerializeField]
	private GameObject	trainingObject;
	[SerializeField]
	private GameObject	trainingNewObject;

	[SerializeField]
	private GameObject	decoObject;
	[SerializeField]
	private UISprite	decoImgSprite;
	[SerializeField]
	private GameObject	decoNewObject;
	[SerializeField]
	private GameObject	decoComingSoonObject;

	[SerializeField]
	private GameObject	storageObject;
	[SerializeField]
	private GameObject	storageBatchObject;
	[SerializeField]
	private UILabel		storageBatchNumLabel;

	[SerializeField]
	private GameObject	characterObject;

	/// <summary>
	/// Set by each Open and read by the new-badge checks; when it is null the three badges keep
	/// whatever state they already had.
	/// </summary>
	[NonSerialized]
	public List<BuildingModel.Param> shopBuildingParamList;

	private Action<ShopMenu.Category> onCallbackDelegater;

	/// <summary>
	/// Cells enabled by the last SetupCategoryCell, in the order of the requested categories;
	/// OpenMenuCoroutine slides them in this order.
	/// </summary>
	private List<GameObject> m_ActiveCellList = new List<GameObject>();

	/// <summary>
	/// At most one talk and one finger instance are held: each Create method destroys the previous
	/// one first, and Close destroys both.
	/// </summary>
	private UI_SimpleTalk m_SimpleTalk = null;
	private UI_Finger m_Finger = null;


	public void Open( List<BuildingModel.Param> buildingParamList, Action<ShopMenu.Category> onCallback, ShopMenu.Category[] targetCategoryList, bool isNeedNew )
	{
		shopBuildingParamList = buildingParamList;
		onCallbackDelegater = onCallback;

		gameObject.SetActive( true );

		// Whatever state the decoration cell had before, Open shows it with its normal sprites and
		// a clickable button and collider, and hides the coming-soon mark.
		decoComingSoonObject.SetActive( false );

		UISprite decoSprite = decoObject.GetComponent<UISprite>();
		decoSprite.spriteName = "pl_town_category";
		decoImgSprite.spriteName = "icn_decoration";
		UIButton btn = decoObject.GetComponent<UIButton>();
		btn.collider.enabled = btn.enabled = true;

		SetupCategoryCell( targetCategoryList );

		SetShopMenuBackKeyEnable( true );

		// For categories 2, 3 and 4 (the house, training and decoration cells), a badge shows only
		// when isNeedNew is true and at least one listed building with a non-empty save name is
		// not yet recorded as built. When enableShopList is 0, only entries with a non-zero shop
		// value are considered.
		if ( shopBuildingParamList != null )
		{
			// 「生活」カテゴリの「new」検査
			{
				bool isActiveNew = false;
				List<BuildingModel.Param> relateList = null;

				if ( Singleton<TownManager>.I.Data.enableShopList == 0 )
				{
					relateList = shopBuildingParamList.FindAll( ( BuildingModel.Param o ) => o.category == 2 && 0 != o.shop );
				}
				else
				{
					relateList = shopBuildingParamList.FindAll( ( BuildingModel.Param o ) => o.category == 2 );
				}

				foreach ( BuildingModel.Param param in relateList )
				{
					string saveName = UI_BuildingConfirm.GetBuildingItemSaveName( param.bId );
					if ( string.IsNullOrEmpty( saveName ) )
					{
						continue;
					}

					if ( !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownBuilding( saveName ) )
					{
						// isNeedNew decides the result, so when it is false the badge stays off
						// even after an unbuilt building is found.
						isActiveNew = isNeedNew;
						break;
					}
				}
				houseNewObject.SetActive( isActiveNew );
			}

			// 「訓練」カテゴリの「new」検査
			{
				bool isActiveNew = false;
				List<BuildingModel.Param> relateList = null;

				if ( Singleton<TownManager>.I.Data.enableShopList == 0 )
				{
					relateList = shopBuildingParamList.FindAll( ( BuildingModel.Param o ) => o.category == 3 && 0 != o.shop );
				}
				else
				{
					relateList = shopBuildingParamList.FindAll( ( BuildingModel.Param o ) => o.category == 3 );
				}

				foreach ( BuildingModel.Param param in relateList )
				{
					string saveName = UI_BuildingConfirm.GetBuildingItemSaveName( param.bId );
					if ( string.IsNullOrEmpty( saveName ) )
					{
						continue;
					}

					if ( !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownBuilding( saveName ) )
					{
						isActiveNew = isNeedNew;
						break;
					}
				}
				trainingNewObject.SetActive( isActiveNew );
			}

			// 「装飾」カテゴリの「new」検査
			{
				bool isActiveNew = false;
				List<BuildingModel.Param> relateList = null;

				if ( Singleton<TownManager>.I.Data.enableShopList == 0 )
				{
					relateList = shopBuildingParamList.FindAll( ( BuildingModel.Param o ) => o.category == 4 && 0 != o.shop );
				}
				else
				{
					relateList = shopBuildingParamList.FindAll( ( BuildingModel.Param o ) => o.category == 4 );
				}

				foreach ( BuildingModel.Param param in relateList )
				{
					string saveName = UI_BuildingConfirm.GetBuildingItemSaveName( param.bId );
					if ( string.IsNullOrEmpty( saveName ) )
					{
						continue;
					}

					if ( !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownBuilding( saveName ) )
					{
						isActiveNew = isNeedNew;
						break;
					}
				}
				decoNewObject.SetActive( isActiveNew );
			}
		}

		// 一括作成ボタンの数
		int buildingCountOutsideStorageMax = 0;
		// Sums, over the kept buildings, how many more the town holds than the save data records,
		// with outside-storage copies removed from both counts. Ids missing from the building
		// master are skipped, and each keepList entry adds its own difference. Example:
		// GetBuildingCount 5, outside storage 2 and saved count 3 give 3 held against 1 saved,
		// which adds 2.
		foreach ( TownModel.KeepInfo keepInfo in Singleton<GlobalDataManager>.I.m_Player.town.keepList )
		{
			BuildingModel.Param buildingMasterParam = null;
			Singleton<GlobalDataManager>.I.buildingMaster.TryGetValue( keepInfo.bId, out buildingMasterParam );
			if ( buildingMasterParam == null )
			{
				continue;
			}

			int townBuildingOutsideStorageCount = Singleton<TownManager>.I.GetBuildingCountOutsideStorage( buildingMasterParam.bId );
			int townBuildingPossessionNum = Singleton<TownManager>.I.GetBuildingCount( buildingMasterParam.bId ) - townBuildingOutsideStorageCount;
			// Both counts are clamped at zero, so an outside-storage count larger than either
			// total cannot produce a negative difference.
			if ( townBuildingPossessionNum < 0 )
			{
				townBuildingPossessionNum = 0;
			}

			int savedBuildingPossessionNum = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetTownBuildingHaveNum( buildingMasterParam.bId ) - townBuildingOutsideStorageCount;
			if ( savedBuildingPossessionNum < 0 )
			{
				savedBuildingPossessionNum = 0;
			}

			if ( townBuildingPossessionNum > savedBuildingPossessionNum )
			{
				buildingCountOutsideStorageMax = buildingCountOutsideStorageMax + ( townBuildingPossessionNum - savedBuildingPossessionNum );
			}
		}
		// 一括作成ボタンの表示非表示
		if ( 0 >= buildingCountOutsideStorageMax )
		{
			storageBatchObject.SetActive( false );
		}
		else
		{
			storageBatchObject.SetActive( true );
			storageBatchNumLabel.text = buildingCountOutsideStorageMax.ToString();
		}

		// 開くアニメを開始
		StartCoroutine( OpenMenuCoroutine() );

		// チュートリアル演出
		TutorialProc();
	}

	/// <summary>
	/// Hides all five cells and then re-enables only the requested ones, so the order of
	/// targetCategoryList sets the slide-in order. A category with no cell here, such as Resource,
	/// is ignored, and a repeated category adds its cell to the list twice.
	/// </summary>
	private void SetupCategoryCell( ShopMenu.Category[] targetCategoryList )
	{
		// 有効なセルを保持するリストをクリア
		m_ActiveCellList.Clear();

		// 無効化しておく
		houseObject.SetActive( false );
		trainingObject.SetActive( false );
		decoObject.SetActive( false );
		storageObject.SetActive( false );
		characterObject.SetActive( false );

		for( int i=0; i<targetCategoryList.Length; i++ )
		{
			switch( targetCategoryList[i] )
			{
				case ShopMenu.Category.House:
					houseObject.SetActive( true );
					m_ActiveCellList.Add( houseObject );
				break;
				case ShopMenu.Category.Training:
					trainingObject.SetActive( true );
					m_ActiveCellList.Add( trainingObject );
				break;
				case ShopMenu.Category.Decoration:
					decoObject.SetActive( true );
					m_ActiveCellList.Add( decoObject );
				break;
				case ShopMenu.Category.Storage:
					storageObject.SetActive( true );
					m_ActiveCellList.Add( storageObject );
				break;
				case ShopMenu.Category.Character:
					characterObject.SetActive( true );
					m_ActiveCellList.Add( characterObject );
				break;
				default:
				break;
			}
		}

		// 並び替え
		m_Grid.Reposition();
	}

	/// <summary>
	/// Stops any earlier "open" tweens first so that a repeated Open does not leave an older slide
	/// running. The frame waits let that stop, and then the 960-unit offset, take effect before the
	/// new tweens start.
	/// </summary>
	private IEnumerator OpenMenuCoroutine()
	{
		// 開いている途中で閉じる操作が来ても反映させない
		for( int i=0; i<m_ActiveCellList.Count; i++ )
		{
			iTween.StopByName( m_ActiveCellList[i], "open" );
		}
		yield return null;

		// 画面外に持っていく
		for( int i=0; i<m_ActiveCellList.Count; i++ )
		{
			m_ActiveCellList[i].transform.localPosition += Vector3.right * 960.0f;
		}
		yield return null;

		// 所定の位置に戻す
		for( int i=0; i<m_ActiveCellList.Count; i++ )
		{
			// Cells start 0.1 s apart and each moves for 0.2 s, so with three cells the last one
			// starts at 0.2 s and settles at 0.4 s. Every cell returns to local x 0.
			float delay = 0.1f * i;
			iTween.MoveTo( m_ActiveCellList[i], iTween.Hash( "name", "open", "x", 0.0f, "islocal", true, "time", 0.2f, "delay", delay, "easetype", iTween.EaseType.linear ) );
		}
	}

	public void Close()
	{
		gameObject.SetActive( false );
		DestroyFinger();
		DestroySimpleTalk();
	}


	#region -- Callback Methods --

	/// <summary>
	/// Each button handler turns off the shop menu's back key before it reports its category, and
	/// does nothing while no callback is set.
	/// </summary>
	private void OnButtonHouse()
	{
		if ( onCallbackDelegater != null )
		{
			SetShopMenuBackKeyEnable( false );
			onCallbackDelegater.Invoke( ShopMenu.Category.House );
		}
	}

	private void OnButtonDeco()
	{
		if ( onCallbackDelegater != null )
		{
			SetShopMenuBackKeyEnable( false );
			onCallbackDelegater.Invoke( ShopMenu.Category.Decoration );
		}
	}

	private void OnButtonResource()
	{
		if ( onCallbackDelegater != null )
		{
			SetShopMenuBackKeyEnable( false );
			onCallbackDelegater.Invoke( ShopMenu.Category.Resource );
		}
	}

	private void OnButtonStorage()
	{
		if ( onCallbackDelegater != null )
		{
			SetShopMenuBackKeyEnable( false );
			onCallbackDelegater.Invoke( ShopMenu.Category.Storage );
		}
	}

	private void OnButtonTraining()
	{
		if ( onCallbackDelegater != null )
		{
			SetShopMenuBackKeyEnable( false );
			onCallbackDelegater.Invoke( ShopMenu.Category.Training );
		}
	}

	private void OnButtonCharacter()
	{
		if ( onCallbackDelegater != null )
		{
			SetShopMenuBackKeyEnable( false );
			onCallbackDelegater.Invoke( ShopMenu.Category.Character );
		}
	}

	#endregion


	#region SimpleTalk / Finger

	private void SetShopMenuBackKeyEnable( bool isEnable )
	{
		Singleton<TownManager>.I.MainMenu.ShopMenu.SetBackKeyEnable( isEnable );
	}

	/// <summary>
	/// Loads the prefab from Resources and parents it under the given object. Local scale is then
	/// reset to one, because assigning a parent this way keeps the world scale and would otherwise
	/// leave a compensating local scale.
	/// </summary>
	private UI_SimpleTalk CreateSimpleTalk( GameObject parent )
	{
		DestroySimpleTalk();

		GameObject go = Instantiate( Resources.Load( "UI/Prefabs/UI_SimpleTalk" ) ) as GameObject;
		go.transform.parent = parent.transform;
		go.transform.localScale = Vector3.one;
		m_SimpleTalk = go.GetComponent<UI_SimpleTalk>();

		return m_SimpleTalk;
	}

	private void DestroySimpleTalk()
	{
		if ( m_SimpleTalk != null )
		{
			Destroy( m_SimpleTalk.gameObject );
			m_SimpleTalk = null;
		}
	}

	private UI_Finger CreateFinger( GameObject parent )
	{
		DestroyFinger();

		GameObject go = Instantiate( Resources.Load( "UI/Prefabs/UI_Finger" ) ) as GameObject;
		go.transform.parent = parent.transform;
		go.transform.localScale = Vector3.one;
		// The finger is also centred on its parent, which TutorialProc passes as the house cell.
		go.transform.localPosition = Vector3.zero;
		m_Finger = go.GetComponent<UI_Finger>();

		return m_Finger;
	}

	private void DestroyFinger()
	{
		if ( m_Finger != null )
		{
			Destroy( m_Finger.gameObject );
			m_Finger = null;
		}
	}

	#endregion


	/// <summary>
	/// Points the finger at the house cell while the build-start tutorial is active and otherwise
	/// removes any finger still present.
	/// </summary>
	private void TutorialProc()
	{
		if ( Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildStartTutorial() )
		{
			CreateFinger( houseObject );
		}
		else
		{
			DestroyFinger();
		}
	}
}
