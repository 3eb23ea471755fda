/*
 * Handles the building side of the town scene through the TownManager singleton. It creates and
 * places buildings, checks materials and free carpenters, and tests grid placement against
 * existing buildings and the master region data. It also turns remaining build time into display
 * strings, looks up buildable levels, sends building actions to town states or scene changes, and
 * tears the scene down. The `buildings` list is shared state: Build appends to it once a model has
 * loaded, DestroyBuilding and DestroyAllBuilding remove from it, and IsEnablePlacement and
 * GetInsideBuilding scan it. Remaining time is always a parsed rest time minus the local time
 * elapsed since updatedTime.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public partial class TownManager : Singleton<TownManager>
{
	/// <summary>
	/// Assigns both out values on every path: a non-empty scriptName selects the extBuilding prefab
	/// plus a component added by name, and an empty one selects the plain Building prefab with its
	/// own Building component.
	/// </summary>
	private void InstantiateBuildingByScriptName( string scriptName, out GameObject newBuilding, out Building building )
	{
		//--------------------------------------------------------
		// アニメーションが制御可能な可動建築物に対応するため、
		// スクリプトを可変にしました。
		//--------------------------------------------------------
		if (scriptName != string.Empty)
		{
			newBuilding = UnityEngine.Object.Instantiate(Resources.Load("Building/Prefabs/extBuilding")) as GameObject;
			// The component type is resolved from the string at run time, so scriptName must name
			// a Building-derived class; otherwise the `as` cast below leaves building null.
			newBuilding.AddComponent( scriptName );
			
			building = newBuilding.GetComponent( scriptName ) as Building;
		}
		else
		{
			
			newBuilding = UnityEngine.Object.Instantiate(Resources.Load("Building/Prefabs/Building")) as GameObject;
			building = newBuilding.GetComponent<Building>();
		}
	}
	
	/// <summary>
	///  建物を作成します. 
	/// </summary>
	public IEnumerator Build( int level, BuildingModel.Param data, int posX, int posZ, int direction, Action<Building> onComplete )
	{
		GameObject new_building = null;
		Building building;
		// The object is parented under buildingRoot at the origin with no rotation; its real grid
		// position is applied only in the model-loaded callback further down.
		InstantiateBuildingByScriptName( data.scriptName, out new_building, out building );
		
		new_building.transform.parent = buildingRoot.transform;
		new_building.transform.position = Vector3.zero;
		new_building.transform.rotation = Quaternion.Euler(0, 0, 0);
		
		// This level row is used only to pick the model id passed to CoroutineCreateModelObject.
		BuildingModel.BuildingInfo info = data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == level);
		
		building.Level 		= level;
		building.Data 		= data;
		
		building.GridX 		= data.gridX;
		building.GridZ 		= data.gridZ;
		
		building.IsTargetable = false;
		// The int argument is cast straight to TownDirectionType, and the model is rotated to
		// match before any model object exists.
		building.DirectionType = (Refer.TownDirectionType)direction;
		building.RotateModelObject();
		
		//Union情報
		TownMasterModel.UnionInfo union_info = Singleton<GlobalDataManager>.I.townMaster.GetUnionData( data.bId );
		building.UnionInfo = union_info;
		
		// trade_shop情報
		TownMasterModel.TradeShopInfo trade_shop_info = Singleton<GlobalDataManager>.I.townMaster.cityTradeShopBuildingMasterArr.Find(o => o.bId == data.bId );
		building.trade_shop_info = trade_shop_info;
		
		building.CreateNotificationBalloon();
		
		building.UpdateBuildingActionInfo();
		building.OnBuiltSingle();
		
		// The coroutine waits until the model object has been created, and only then does the
		// callback set the grid position and add the building to `buildings`.
		yield return StartCoroutine( building.CoroutineCreateModelObject(
			info.GetModelId(Data.shipThemeOrder),
			true, // 後始末の対象とする
			(retObj) => {
				
				building.SetPosition(posX, posZ);
				buildings.Add(building);
				building.UpdatePosition(1.0f, true);
				
				// モデル生成の完了用ハンドラがセットされていれば呼び出し.
				if (onComplete != null)
				{
					// onComplete runs after the building is in `buildings`, so placement checks
					// made from the handler already see it.
					onComplete(building);
				}
			}
		));
	}
	
	
	public static System.DateTime GetNowDateTime()
	{
		return System.DateTime.Now;
	}
	
	/// <summary>
	/// Parsing is strict and culture-invariant; a string not exactly in this pattern makes
	/// ParseExact throw a FormatException.
	/// </summary>
	public static System.DateTime GetDateTimeFromString(string timeString)
	{
		return System.DateTime.ParseExact(timeString, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
	}
	
	/// <summary>
	/// Writes at most two units, starting from the largest non-zero one, into a shared static
	/// StringBuilder that is reset on each call. Example: 1 day 0 h 20 min gives days then minutes,
	/// because hours are skipped as zero. Example: 2 h 0 min 0 s gives hours then "0" seconds.
	/// </summary>
	public static string GetRemainingTimeString(TimeSpan time)
	{
		// 2つ以上の単位が使われたらそこで終る為の変数.
		int coutUnit			= 0;
		
		// 使う前に以前のを削除しないと中に残ったままになっていた.
		m_remainingTimeStringBuilder.Length	= 0;
		
		if (0 < time.Days)
		{
			m_remainingTimeStringBuilder.Append(time.Days).Append(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_DAY));
			++coutUnit;
		}
		
		if (2 > coutUnit && 0 < time.Hours)
		{
			m_remainingTimeStringBuilder.Append(time.Hours).Append(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_HOUR));
			++coutUnit;
		}
		
		if (2 > coutUnit && 0 < time.Minutes)
		{
			m_remainingTimeStringBuilder.Append(time.Minutes).Append(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_MINUTE));
			++coutUnit;
		}
		
		// Seconds are appended whenever fewer than two units were written, even when they are
		// zero, so TimeSpan.Zero still yields "0" plus the seconds unit.
		if (2 > coutUnit)
		{
			m_remainingTimeStringBuilder.Append(time.Seconds).Append(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_SECOND));
		}
		
		return m_remainingTimeStringBuilder.ToString();
	}
	
	/// <summary>
	/// Returns an empty string for a null target or a null Info, and otherwise defers to the
	/// BuiltBuildingInfo overload.
	/// </summary>
	public static string GetBuildingRemainingTimeStr(Building _target)
	{
		if( _target == null || _target.Info == null )
		{
			return string.Empty;
		}
		
		TownModel.BuiltBuildingInfo info	= _target.Info;
		return GetBuildingRemainingTimeStr(info);
	}
	
	public static string GetBuildingRemainingTimeStr(TownModel.BuiltBuildingInfo info)
	{
		if( info == null )
		{
			return string.Empty;
		}
		
		TimeSpan span = TimeSpan.Parse(info.buildRestTime);
		// Remaining time is the rest time minus the local ticks elapsed since updatedTime.
		// Example: a rest of "01:30:00" updated 40 minutes ago leaves 50 minutes, which formats as
		// minutes then 0 seconds.
		TimeSpan time = span - new TimeSpan(DateTime.Now.Ticks - info.updatedTime.Ticks);
		if (time < TimeSpan.Zero)
		{
			time = TimeSpan.Zero;
		}
		
		return GetRemainingTimeString(time);
	}
	
	/// <summary>
	/// Checks crystal, then gold, then each required item, and stops at the first shortfall with
	/// one OK dialog. A level with no master row returns false without any dialog.
	/// </summary>
	public bool CheckBuildingMaterial(BuildingModel.Param data, int level)
	{
		BuildingModel.BuildingInfo info = data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == level);
		if (info == null)
		{
			return false;
		}
		
		if (Singleton<GlobalDataManager>.I.m_Player.status.crystal < info.crystal)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
										  Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CRYSTAL_SHORTAGE),
										  null);
			return false;
		}
		if (Singleton<GlobalDataManager>.I.m_Player.status.gold < info.money)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
										  Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_GOLD_SHORTAGE),
										  null);
			return false;
		}
		
		// An item the player does not hold at all counts as a shortage, the same as holding too
		// few.
		foreach (BuildingModel.ItemInfo itemInfo in info.itemInfo)
		{
			ItemModel.Param param = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(o => o.iId == itemInfo.iId);
			if (param == null || param.num < itemInfo.num)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
											  Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_ITEM_SHORTAGE),
											  null);
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Runs the same checks in the same order as CheckBuildingMaterial but opens no dialog, and
	/// takes the level row directly, so a null row just returns false.
	/// </summary>
	public bool CheckBuildingMaterialWithoutDialog(BuildingModel.BuildingInfo info)
	{
		if ( info == null )
		{
			return false;
		}
		if (Singleton<GlobalDataManager>.I.m_Player.status.crystal < info.crystal)
		{
			return false;
		}
		if (Singleton<GlobalDataManager>.I.m_Player.status.gold < info.money)
		{
			return false;
		}
		
		for(int i=0, iMax = info.itemInfo.Count; i < iMax; i++)
		{
			BuildingModel.ItemInfo itemInfo = info.itemInfo[i];
			ItemModel.Param param = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(o => o.iId == itemInfo.iId);
			if (param == null || param.num < itemInfo.num)
			{
				return false;
			}
		}
		
		return true;
	}

	/// ビルダーの数を返す
	public int GetWorkCarpenters()
	{
		// The total adds two sources: carpenters in carpenterList that are not returning, plus the
		// useCarpenterNum of each built entry still under construction.
		int num = 0;
		
		foreach (Character character in carpenterList)
		{
			// This direct cast requires every character in carpenterList to have a
			// TownCarpenterController; any other controller throws InvalidCastException.
			TownCarpenterController carpenter = (TownCarpenterController)character.controller;
			if (carpenter.Step == TownCarpenterController.StepID.ReturnToAjito ||
				carpenter.Step == TownCarpenterController.StepID.ReturnToCenter)
			{
				continue;
			}
			
			++num;
		}
		
		//-------------------------------------
		//建設中の建物で使用している建築数
		//-------------------------------------
		if (Data != null)
		{
			List<int> types = new List<int>();
			// basement picks which status codes count. 0 gives town plus the room slots, 1 gives
			// ajito plus the room slots, and 3 gives both minus the current roomNo. Any other
			// value adds nothing, so only walking carpenters count.
			if (Data.basement == 0)
			{
				types.Add((int)Refer.TownStatusType.town);
				for (int i = 0; i <= Data.roomMaxNo; ++i)
				{
					// Room status codes step by 2 from roomSale, so roomMaxNo 2 yields roomSale,
					// roomSale+2 and roomSale+4.
					types.Add((int)Refer.TownStatusType.roomSale + (2 * i));
				}
			}
			else if (Data.basement == 1)
			{
				types.Add((int)Refer.TownStatusType.ajito);
				for (int i = 0; i <= Data.roomMaxNo; ++i)
				{
					types.Add((int)Refer.TownStatusType.roomSale + (2 * i));
				}
			}
			else if (Data.basement == 3)
			{
				types.Add((int)Refer.TownStatusType.ajito);
				types.Add((int)Refer.TownStatusType.town);
				for (int i = 0; i <= Data.roomMaxNo; ++i)
				{
					if (i == Data.roomNo) { continue; }
					types.Add((int)Refer.TownStatusType.roomSale + (2 * i));
				}
			}
			for (int i = 0; i < types.Count; ++i)
			{
				for (int j = 0, jMax = Data.userCityBuildingArr.Count; j < jMax; ++j)
				{
					TownModel.BuiltBuildingInfo bInfo = Data.userCityBuildingArr[j];
					if (bInfo.status != types[i]) { continue; }

					TimeSpan span = TimeSpan.Parse(bInfo.buildRestTime);
					TimeSpan time = span - new TimeSpan(DateTime.Now.Ticks - bInfo.updatedTime.Ticks);
					// Only a strictly positive remaining time holds carpenters; a build whose time
					// has run out stops counting even if its status is unchanged.
					if (time.TotalSeconds > 0)
					{
						num += bInfo.useCarpenterNum;
					}
				}
			}
		}
		
		return num;
	}
	
	public bool CheckCarpentersFree()
	{
		// Having as many carpenters working as owned already counts as a shortage. Example: 3
		// owned and 3 working shows the dialog, while 3 owned and 2 working returns true.
		if (Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum <= GetWorkCarpenters())
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
										  Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CARPENTER_SHORTAGE),
										  null);
			return false;
		}
		
		return true;
	}
	
	public int GetCarpenterCount()
	{
		return carpenterList.Count;
	}
	
	/// 建築士の数から、デフォルトで適用する建築士の数を算出
	public int GetDefaultUseCarpenterNum( BuildingModel.BuildingInfo info )
	{
		// The master carpenter count is clamped to 0..1: 0 stays 0, negatives become 0, and 1 or
		// more becomes 1.
		return Mathf.Clamp( info.carpenterNum, 0, 1 );
	}

	
	/// 建物を撤去します. 
	public void DestroyBuilding(Building target)
	{
		if (null != target)
		{
			// Deselection and model teardown happen before the list removal and the deferred
			// Object.Destroy, so selection state never refers to a building that has already been
			// removed.
			CancelSelectBuilding(target);
			target.DestroyModelObject();
			buildings.Remove(target);
			Destroy(target.gameObject);
		}
	}
	
	public void DestroyAllBuilding( bool bAll = true )
	{
		// A new list is built and swapped in instead of removing inside the foreach, which would
		// invalidate the enumerator. With bAll false, buildings whose bId matches one of the four
		// kept types survive; everything else is destroyed.
		List<Building>	new_buildings = new List<Building>();
		
		foreach (Building building in buildings)
		{
			if(bAll == false)
			{
				if( building.Data.bId == (int)Refer.BuildType.Town_Center )
				{
					new_buildings.Add(building);
					continue;
				}
				else if( building.Data.bId == (int)Refer.BuildType.Town_Ajito )
				{
					new_buildings.Add(building);
					continue;
				}
				else if( building.Data.bId == (int)Refer.BuildType.Basement )
				{
					new_buildings.Add(building);
					continue;
				}
				else if( building.Data.bId == (int)Refer.BuildType.FloorQ13 )
				{
					new_buildings.Add(building);
					continue;
				}
			}
			
			Destroy(building.gameObject);
		}
		
		buildings = new_buildings;
	}
	
	/// 町で行うアクションを決定し、必要であればシーンを移動します. 
	public void ChangeScene(NextScene next)
	{
		// nextScene is stored before the state switch, so it is already set when TownStateCleanup
		// begins.
		nextScene = next;
		
		IState next_state = null;
		
		next_state = new TownStateCleanup(this);
		state.SetState(next_state);
	}
	
	/// <summary>
	///  町で行うアクションを決定し、必要であればシーンを移動します. 
	/// </summary>
	public void OnAction(Building target)
	{
		//---------------------------------
		// 無効な行動である場合は弾く
		//---------------------------------
		if (null == target) { return; }
		
		//---------------------------------
		// ロックされている場合は弾く
		//---------------------------------
		if (!MainMenu.EnableAction) { return; }
		
		
		// Android での HWバックキー押下判定
		MainMenu.SetBackKeyEnabled(false);
		
		//---------------------------------
		// 消して完了する場合はここで完了
		//---------------------------------
		if (target.Data.actionMode == (int)ActionMode.InGalleryExit ||
			target.Data.actionMode == (int)ActionMode.InMarathonExit)
		{
			// These exit modes skip the move state. OnActionComplete has no case for them, so it
			// only re-enables the back key; the deselect and ScreenOutUI below still run.
			OnActionComplete(target);
		}
		//---------------------------------
		// 実行モードに移行
		//---------------------------------
		else	// 移動実行
		{
			// All other modes go through TownStateActionMove, and OnActionComplete is not called
			// here, so the back key stays disabled until it is.
			TownStateActionMove state = null;
			state = new TownStateActionMove(this);
			state.ActionBuilding = target;
			// The local `state` shadows the field, so `this.state` is needed to reach the state
			// machine.
			this.state.SetState(state);
		}
		
		
		//--------------------------
		// 選択を解除しておく
		//--------------------------
		SelectBuilding(null);
		// 操作UIは消しておく.
		ScreenOutUI(1.0f, true );
	}
	
	/// 町で行うアクションを完了し、必要であればシーン移動させます. 
	public void OnActionComplete(Building target)
	{
		//--------------------------
		// AndroidのHWバックキー有効
		//--------------------------
		MainMenu.SetBackKeyEnabled(true);
		
		// The back key is re-enabled before the null check, so even a null target restores it.
		if (null == target) { return; }
		
		// Action modes with no case below do nothing beyond re-enabling the back key.
		switch ((ActionMode)target.Data.actionMode)
		{
			case ActionMode.InAjitoMove: 
				{
					InHouseMoveParam param = (InHouseMoveParam)target.Data.actionParam;
					// InAjitoMove changes scene only when the action parameter is Town; any other
					// parameter does nothing.
					if (param == InHouseMoveParam.Town)
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
					}
				}
				break;
			case ActionMode.InBathMove:
				{
					TownStateInTheBath state = null;
					state = new TownStateInTheBath(this);
					state.targetBuilding = target;
					State.SetState(state);
				}
				break;
			case ActionMode.InBasementMove:
			{
				// 平常モードなら開店モードへ、開店モードなら平常モードへ。
				if (Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.Basement)
				{
					// Any current type other than Basement, such as Gallery or MuseumPortal, is
					// switched to Basement by the else branch. The Town scene is then reloaded
					// with the new type.
					Singleton<GlobalDataManager>.I.m_CurrentBasementType = TownModel.BasementType.Floor;
				}
				else
				{
					Singleton<GlobalDataManager>.I.m_CurrentBasementType = TownModel.BasementType.Basement;
				}
				SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
			}
				break;
				
			case ActionMode.InMuseumPortalMove:
			{
				// ポータル部屋に移動.
				Singleton<GlobalDataManager>.I.m_CurrentBasementType = TownModel.BasementType.MuseumPortal;
				SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
			}
				break;
			
			case ActionMode.InMuseumExit:
			{
				// プレイヤールームに戻る.
				Singleton<GlobalDataManager>.I.m_CurrentBasementType = TownModel.BasementType.Basement;
				SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
			}
				break;
				
			case ActionMode.InMuseumBase:
			{
				// ミュージアムの演出直前.
				string	key = GlobalDataManager.TALK_MUSEUM_APPEAR;
				// The switch to TownStateMuseumTheaterAppear happens only in the talk's close
				// callback, and CityBases is made untargetable at that moment.
				m_Talk = Singleton<UIManager>.I.CommonUI.OpenTalk(key, gameObject, Singleton<TownManager>.I.Data.bgmName, delegate ()
				{
					CityBases.IsTargetable = false;
					IState next = null;
					next = new TownStateMuseumTheaterAppear(this);
					state.SetState(next);
				});
			}
				break;
				
			case ActionMode.InGalleryMove:
			{
				// The current basement type is saved before switching to Gallery, so
				// lastBasementTypeBeforeGallery holds the type the gallery was entered from.
				lastBasementTypeBeforeGallery = Singleton<GlobalDataManager>.I.m_CurrentBasementType;
				Singleton<GlobalDataManager>.I.m_CurrentBasementType = TownModel.BasementType.Gallery;
				SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
			}
				break;
				
			case ActionMode.InGalleryNextRoom:
			{
				// Next and previous room modes call MoveGalleryRoom with true and false
				// respectively and do not change scene here.
				MoveGalleryRoom(true);
			}
				break;
				
			case ActionMode.InGalleryPreRoom:
			{
				MoveGalleryRoom(false);
			}
				break;
		}
	}

	public void Save()
	{
	}

	// -----------------------------------------------
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	protected override void OnDestroy()
	{
		// Teardown order ends with base.OnDestroy after all owned objects, effects and resources
		// are released.
		Destroy(fieldPanel);
		Destroy(TownPanel);
		Destroy(OverAllObject);
		DestroyAllCitizen();
		DestroyAllBuilding();
		StopSetupASync();
		if (Singleton<PathFindingManager>.IsValid())
		{
			Singleton<PathFindingManager>.I.CleanupGridGraph();
		}
		
		// レイヤーの衝突を有効に戻す
		Physics.IgnoreLayerCollision( LayerMask.NameToLayer("Friend"), LayerMask.NameToLayer("StageObject"), false );
		
		if (null != skyModel) { Destroy(skyModel); }
		skyModel = null;
		if (null != shipModel) { Destroy(shipModel); }
		shipModel = null;
		if (null != fieldMode) { Destroy(fieldMode); }
		fieldMode = null;
		
		// 環境エフェクトを解放.
		DestroyEnvironmentEffects();
		
		// リソース解放.
		if( Singleton<ResourceManager>.IsValid() )
		{
			// Passes `this`, the same owner that LoadAsyncPrefab gives to
			// ResourceManager.LoadAsync.
			Singleton<ResourceManager>.I.Unload(this);
		}
		
		if( m_TownEvolMenu != null )
		{
			Destroy(m_TownEvolMenu.gameObject);
			m_TownEvolMenu = null;
		}
		
		base.OnDestroy();
	}

	/// <summary>
	/// 環境エフェクトを破棄します.
	/// </summary>
	private void DestroyEnvironmentEffects()
	{
		// Destroys each effect and then clears the list, so a second call, as in Cleanup followed
		// by OnDestroy, finds nothing to destroy.
		for( int Index = 0, IndexCount = m_environmentEffects.Count; Index < IndexCount; ++Index )
		{
			Destroy(m_environmentEffects[ Index ].gameObject);
		}
		m_environmentEffects.Clear();
	}
	
	public bool IsEnablePlacement(Building move_building)
	{
		// Passes the building itself as the ignored one, so a building being moved does not
		// collide with its own rectangle.
		return IsEnablePlacement(move_building.GetRect(), move_building);
	}
	
	/// <summary>
	/// 矩形の内包をチェック
	/// </summary>
	public static bool IsInside(Rect a, Rect b)
	{
		// Despite the name, this is a strict overlap test in both axes, and rectangles that only
		// share an edge do not count. Example: x 0 width 2 against x 2 width 2 fails on 2 < 2.
		if (a.x < b.x + b.width &&
		    b.x < a.x + a.width &&
		    a.y < b.y + b.height &&
		    b.y < a.y + a.height){
			return true;
		}
		return false;
	}
	
	/// 町シーンの破棄前に呼び出して下さい. 
	public void Cleanup()
	{
		// Covers more than OnDestroy does (walking mode, carpenters and the construct building),
		// but only hides TownPanel instead of destroying it.
		CleanupWalkingMode();
		DestroyAllCitizen();
		DestroyAllBuilding();
		DestroyAllCarpenter();
		DestroyConstructBuilding();
		DestroyEnvironmentEffects();
		if (Singleton<PathFindingManager>.IsValid())
		{
			Singleton<PathFindingManager>.I.CleanupGridGraph();
		}
		
		// レイヤーの衝突を有効に戻す
		Physics.IgnoreLayerCollision( LayerMask.NameToLayer("Friend"), LayerMask.NameToLayer("StageObject"), false );
		
		if (null != fieldMode) { Destroy(fieldMode); }
		fieldMode = null;
		
		if( m_TownEvolMenu != null )
		{
			Destroy(m_TownEvolMenu.gameObject);
			m_TownEvolMenu = null;
		}
		
		TownPanel.gameObject.SetActive( false );
	}
	
	public void CloseUIAll()
	{
		// MuseumUI is destroyed and nulled rather than hidden; JukeBoxMenu, MuseumUI and the jewel
		// settings are null-checked before use.
		TownPanel.SetActive( false );
		MainMenu.Destroy();
		BuildingMenu.Close();
		ChangeModelMenu.Close();
		BuildingInfoMenu.gameObject.SetActive( false );
		odekakeMenu.gameObject.SetActive( false );
		BuildingConfirmMenu.gameObject.SetActive( false );
		MoveMenu.gameObject.SetActive( false );
		carpenterMenu.Close();
		galleryHelpItem.Close();
		GiftMenu.gameObject.SetActive( false );
		BuildingComposeMenu.gameObject.SetActive( false );
		if( JukeBoxMenu != null )
		{
			JukeBoxMenu.Close();
		}
		if( MuseumUI != null)
		{
			Destroy( MuseumUI.gameObject );
			MuseumUI = null;
		}
		if( JewelGenaeratorNotificationSettings != null )
		{
			JewelGenaeratorNotificationSettings.Close();
		}
			
		Singleton<OutGameManager>.I.Menu.CloseTownMission();
	}
	
	public Rect GetFieldRect()
	{
		int sizeX = Singleton<GlobalDataManager>.I.townMaster.fieldXMax;
		int sizeZ = Singleton<GlobalDataManager>.I.townMaster.fieldZMax;
		// The rectangle is centred on the origin at two units per cell. Example: fieldXMax 10 and
		// fieldZMax 8 give x -10, y -8, width 20 and height 16.
		return new Rect(-sizeX * 2 * 0.5f,
						-sizeZ * 2 * 0.5f,
						sizeX * 2,
						sizeZ * 2);
	}
	
	public bool GetPieceValidRangeX(int posZ, out int min, out int max)
	{
		// Both outs stay -1, and the method returns false, when no cell in the row is usable.
		min = -1;
		max = -1;
		
		// 設置場所制限チェックをする
		for (int x = 1; x < Singleton<GlobalDataManager>.I.townMaster.fieldXMax + 1; ++x)
		{
			TownMasterModel.RegionPos status = Singleton<GlobalDataManager>.I.townMaster.GetCityPos(x, posZ, (TownModel.BasementType)Data.basement);
			if (status == null) { continue; }
			if (status.regionId > Data.regionId) { continue; }
			// Because x starts at 1, min is set only by the first usable cell. Gaps between min
			// and max are not reported: usable cells 3, 4, 6 and 7 give min 3 and max 7.
			if (min < 1) { min = x; }
			if (max < x) { max = x; }
		}
		return !(-1 == min || -1 == max);
	}
	public bool GetPieceValidRengeZ(int posX, out int min, out int max)
	{
		// Mirrors GetPieceValidRangeX but scans z along column posX.
		min = -1;
		max = -1;
		
		// 設置場所制限チェックをする
		for (int z = 1; z < Singleton<GlobalDataManager>.I.townMaster.fieldZMax + 1; ++z)
		{
			TownMasterModel.RegionPos status = Singleton<GlobalDataManager>.I.townMaster.GetCityPos(posX, z, (TownModel.BasementType)Data.basement);
			if (status == null) { continue; }
			if (status.regionId > Data.regionId) { continue; }
			if (min < 1) { min = z; }
			if (max < z) { max = z; }
		}
		return !(-1 == min || -1 == max);
	}
	public bool IsEnablePlacement(int x, int z, int size_x, int size_z)
	{
		return IsEnablePlacement(new Rect(x, z, size_x, size_z), null);
	}
	
	/// 建物がここに置けるかを判定します. 
	public bool IsEnablePlacement(Rect rect, Building ignore_building)
	{
		// First pass: the rectangle fails if it overlaps any non-null building other than
		// ignore_building.
		foreach (Building build in buildings)
		{
			if (null == build) { continue; }
			
			// 無視する建物だったらパス
			if(ignore_building != null)
			{
				if (build == ignore_building){
					continue;
				}
			}
			
			if (IsInside(build.GetRect(), rect) ||
			    IsInside(rect, build.GetRect())
			    ){
				return false;
			}
		}
		
		// Second pass: every cell must have region data, a regionId no higher than Data.regionId,
		// and status 0. Example: rect (4,6,2,3) checks x 4..5 and z 6..8.
		for (int x = 0; x < (int)rect.width; ++x)
		{
			for (int z = 0; z < (int)rect.height; ++z)
			{
				TownMasterModel.RegionPos status = Singleton<GlobalDataManager>.I.townMaster.GetCityPos((int)(rect.x + x), (int)(rect.y + z), (TownModel.BasementType)Data.basement);
				if (status == null) { return false; }
				if (status.regionId > Data.regionId) { return false; }
				if (status.status != 0) { return false; }
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// 指定領域に重複する建物があった時点でその建物を返します. 
	/// 重複する建物が無ければnullです. 
	/// </summary>
	public Building GetInsideBuilding(Rect rect)
	{
		foreach (Building build in buildings)
		{
			if (null == build) { continue; }
			
			// This uses GetFieldRect rather than GetRect and returns the first overlapping
			// building in list order.
			if (IsInside(build.GetFieldRect(), rect) ||
			    IsInside(rect, build.GetFieldRect())
			    ){
				return build;
			}
		}
		
		return null;
	}
	
	/// <summary>
	///  指定したIDの所持数を返します. 
	/// </summary>
	public int GetBuildingCount(int id)
	{
		int num = 0;
		// Counts from the player's town record rather than Data: placed buildings plus the num of
		// every keepList and materialList entry with this bId.
		num += Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Count(o => o.bId == id);
		foreach (TownModel.KeepInfo keep in Singleton<GlobalDataManager>.I.m_Player.town.keepList.FindAll(o => o.bId == id))
		{
			num += keep.num;
		}
		foreach (TownModel.MaterialInfo material in Singleton<GlobalDataManager>.I.m_Player.town.materialList.FindAll(o => o.bId == id))
		{
			num += material.num;
		}
		return num;
	}
	
	/// <summary>
	///  倉庫を除いた、町への設置数を返します. 
	/// </summary>
	public int GetBuildingCountOutsideStorage(int id)
	{
		int num = 0;
		// Counts only placed buildings, ignoring keep and material entries.
		num += Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindAll(o => o.bId == id).Count;
		return num;
	}
	
	/// <summary>
	///  最低レベルの建物情報を返します. 
	/// </summary>
	public TownMasterModel.Buildable GetLowerBuildableInfo(int id)
	{
		List<TownMasterModel.Buildable> buildables = Singleton<GlobalDataManager>.I.townMaster.cityBuildableMasterArr.FindAll(o => o.bId == id);
		if (buildables.Count == 0)
		{
			return null;
		}
		
		// Sorting ascending by level makes element 0 the lowest-level entry.
		buildables.Sort ((a, b) => {
			return a.level - b.level;
		});
		
		return buildables[0];
	}
	
	/// <summary>
	///  現在作れるレベルの建物情報を返します. 
	/// </summary>
	public TownMasterModel.Buildable GetActiveBuildableInfo(int id)
	{
		List<TownMasterModel.Buildable> buildables = Singleton<GlobalDataManager>.I.townMaster.cityBuildableMasterArr.FindAll(o => o.bId == id);
		buildables.Sort((a, b) => {
			return a.level - b.level;
		});
		
		TownMasterModel.Buildable buildable = null;
		// Keeps the highest entry whose level does not exceed the player level, but always at
		// least the lowest one. Example: levels 1, 5 and 10 give 5 for player level 7 and 1 for
		// player level 0. An id with no entries returns null.
		foreach (TownMasterModel.Buildable b in buildables)
		{
			if (buildable != null && b.level > Singleton<GlobalDataManager>.I.m_Player.status.level)
			{
				break;
			}
			buildable = b;
		}
		return buildable;
	}

/// <summary>
	///  次に作れるレベルの建物情報を返します. 
	/// </summary>
	public TownMasterModel.Buildable GetNextBuildableInfo(int id)
	{
		List<TownMasterModel.Buildable> buildables = Singleton<GlobalDataManager>.I.townMaster.cityBuildableMasterArr.FindAll(o => o.bId == id);
		buildables.Sort((a, b) => {
			return a.level - b.level;
		});
		
		TownMasterModel.Buildable buildable = null;
		foreach (TownMasterModel.Buildable b in buildables)
		{
			buildable = b;
			// Stops at the first entry above the player level, or else ends on the last entry.
			// Example: levels 1, 5 and 10 give 10 for player level 7 and also 10 for player level
			// 12.
			if( b.level > Singleton<GlobalDataManager>.I.m_Player.status.level)
			{
				break;
			}
		}
		return buildable;
	}

	/// <summary>
	/// 次の解放レベルを返す
	/// </summary>
	public int GetNextUserRankBuildableLvUp(int bid, int currentBuildableLevelMax)
	{
		List<TownMasterModel.Buildable> buildables = Singleton<GlobalDataManager>.I.townMaster.cityBuildableMasterArr.FindAll(o => o.bId == bid);
		buildables.Sort((a, b) => {
			return a.level - b.level;
		});
		
		TownMasterModel.Buildable buildable = null;

		// Returns the level of the first entry whose bLevel exceeds currentBuildableLevelMax, or
		// else the last entry's level. Example: bLevels 1, 2 and 3 at levels 1, 5 and 10 give 5
		// for a max of 1 and 10 for a max of 3.
		for (int i = 0; i < buildables.Count; ++i)
		{
			buildable = buildables[i];
			if( buildable.bLevel > currentBuildableLevelMax )
			{
				return buildable.level;
			}
		}
		return buildable.level;
	}
	
	//-----------------------------------------------------
	/// <summary>
	/// リソースリクエストを作成
	/// </summary>
	public IEnumerator LoadAsyncPrefab(string file, Action<GameObject> onComplete) {
		
		List<string> paths = new List<string>();
		
		string path = GetPrefabPath(file);
		paths.Add( path );
		
		// The path is registered with the setup download list before loading starts.
		AddSetupAsyncDownloadRequestHashList(paths);
		
		AssetModel asset = null;
		
		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync( paths, this, (assets) => {
				// onComplete is skipped when assets is null, so callers receive no callback on
				// that path. The `as` cast hands over null if the asset is not a GameObject.
				asset = ( assets != null ) ? assets.results[path] : null;
				if (onComplete != null && asset != null) {
					onComplete( asset.asset as GameObject );
				}
			}, true, false, true, false )
		);
		
	}
	
	public string GetPrefabPath( string id )
	{
		return BuildingModel.BuildingInfo.GetModelPath( id );
	}
	
	//-----------------------------------------------------
	/// <summary>
	/// タッチ時の処理をまとめます.
	/// </summary>
	public void InRegulateUI()
	{
		// Shows the overall blocker, turns on the frontal collider with its sprite hidden, and
		// sets IsRegulateUI; OutRegulateUI reverses all three.
		OverAllObject.SetActive( true );
		IsRegulateUI = true;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
	}
	/// <summary>
	/// タッチ時の処理をまとめます.
	/// </summary>
	public void OutRegulateUI()
	{
		OverAllObject.SetActive( false );
		IsRegulateUI = false;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
	}
	
	//-----------------------------------------------------
	/// <summary>
	/// タッチ時の処理をまとめます.
	/// </summary>
	public void ClearRegulateUI()
	{
		// Unlike OutRegulateUI, this leaves the frontal collider alone and turns off the waiting
		// indicator instead.
		OverAllObject.SetActive( false );
		IsRegulateUI = false;
		Singleton<UIManager>.I.CommonUI.IsShowWaiting = false;
	}
	
	/// <summary>
	/// 町の背景等を表示するか
	/// </summary>
	public void SetRegulateCamera( bool isEnable )
	{
		IsRegulateCamera = isEnable;
	}
	
	
	private IEnumerator WaitForRequest()
	{
		// Polls at each end of frame until the flag from SetWaitRequest is false and
		// NetworkManager reports no connection.
		while( bNetworkRequest == true || Singleton<NetworkManager>.I.IsConnecting() == true )
		{
			yield return new WaitForEndOfFrame();
		}
		yield break;
	}
	
	//-------------------------------------
	/// ミッションのスケジュール情報取得を待機するかどうか.
	private void SetWaitRequest(bool bEnable)
	{
		bNetworkRequest = bEnable;
	}
}
