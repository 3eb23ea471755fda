/*
 * Builds and shows a popup describing one town building at its current level, and keeps its
 * production readout current until the popup is closed. Open looks up the level entry matching the
 * building's level and fills the title, description and maximum level. It then chooses which bonus
 * rows, production bar and character stat cells apply, and adds up a dialog height from fixed
 * margins and panel heights so the frame and storage button can be placed. The dialog scales in
 * from zero with iTween; when that finishes, panels are refreshed, the building image loads
 * asynchronously and the stat grid is shown and repositioned. Update refreshes production each
 * frame until Close clears the building.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingInfoMenu : MonoBehaviour
{
	/// <summary>
	/// ダイアログフレーム
	/// </summary>
	[SerializeField]
	GameObject dialogObject;
	/// <summary>
	/// Its height is overwritten with the summed panel height at the end of Open.
	/// </summary>
	[SerializeField]
	UISprite dialogFrameSprite;
	/// <summary>
	/// タイトル
	/// </summary>
	[SerializeField]
	UISprite titleSprite;
	/// <summary>
	/// Shows the building name, replaced by the level label or extended with level and construction
	/// text depending on the building's state.
	/// </summary>
	[SerializeField]
	UILabel titleLabel;
	/// <summary>
	/// 詳細
	/// </summary>
	[SerializeField]
	UISprite detailSprite;
	[SerializeField]
	UILabel detailLabel;
	/// <summary>
	/// 建物テクスチャ
	/// </summary>
	[SerializeField]
	UITexture buildingTexture;
	/// <summary>
	/// MAXレベル
	/// </summary>
	[SerializeField]
	UILabel maxLevelLabel;
	/// <summary>
	/// Shows the bLevel of the building's last level entry.
	/// </summary>
	[SerializeField]
	UILabel maxLevelValueLabel;
	/// <summary>
	/// ステータス
	/// </summary>
	[SerializeField]
	UIPanel statusPanel;
	/// <summary>
	/// Bonus rows are toggled and stacked vertically by SetupMaxStatus.
	/// </summary>
	[SerializeField]
	MaxStatus maxStatusObject;
	/// <summary>
	/// Parent of the cells cloned from originalWeaponStatusCell; it stays hidden during Open and is
	/// shown only after the scale-in tween, and only if cells exist.
	/// </summary>
	[SerializeField]
	UIGridCustom weaponStatusGrid;
	/// <summary>
	/// Template cloned once per stat entry; it is never parented into the grid itself.
	/// </summary>
	[SerializeField]
	GameObject originalWeaponStatusCell;
	/// <summary>
	/// Block holding the per-level production amount and the stock bar that Update keeps
	/// refreshing.
	/// </summary>
	[SerializeField]
	private ProductionStatus productionStatusObject;
	/// <summary>
	/// 格納ボタン
	/// </summary>
	[SerializeField]
	UIButton storageButton;
	/// <summary>
	/// Its height is added to the dialog height when the storage button is shown.
	/// </summary>
	[SerializeField]
	UISprite storageSprite;

	/// <summary>
	/// Update refreshes production only while this is Production; both setup methods set it to that
	/// value.
	/// </summary>
	StatusType statusType = StatusType.None;
	/// <summary>
	/// Set by Open and cleared by Close; Update does nothing while it is null.
	/// </summary>
	Building targetBuilding;
	/// <summary>
	/// Called with false by Close and then cleared, so it fires at most once per Open.
	/// </summary>
	System.Action<bool> completeCallback;
	//武器・防具USP
	List<WeaponStatusCell> m_WeaponStatusUpList = new List<WeaponStatusCell>();
	
	/// <summary>
	/// The order in which Open adds these to its list is the top-to-bottom order of the rows.
	/// </summary>
	private enum MaxStatusType
	{
		None,
		Deck,
		Follow,
		Weapon,
		WeaponWarehouse,
		Love,
		GalleryRoom,
		Explore,
	}
	
	private enum StatusType
	{
		None,
		Max,
		Weapon,
		Production,
	}
	
	/// <summary>
	/// Each bonus row has an object that is toggled and moved, plus one or more value labels.
	/// </summary>
	[System.Serializable]
	public class MaxStatus
	{
		public GameObject	BaseObject;
		
		public GameObject	DeckObject;
		public UILabel		DeckValueLabel;
		public GameObject	FollowObject;
		public UILabel		FollowValueLabel;
		public GameObject	LoveObject;
		public UILabel		LoveValueLabel;
		public GameObject	WeaponObject;
		public UILabel		WeaponValueLabel;
		public GameObject	WeaponWarehouseObject;
		public UILabel		WeaponWarehouseValueLabel;
		public GameObject	GalleryRoomObject;
		public UILabel		GalleryRoomValueLabel;
		public GameObject	ExploreObject;
		public UILabel		ExploreTimeValueLabel;
		public UILabel		ExploreDeckValueLabel;
	}

	[System.Serializable]
	public class ProductionStatus {
		public GameObject	BaseObject;
		public UILabel		ProductionValue;
		public UISlider 	ProductionSlider;
		public UILabel  	ProductionSliderValue;
		public UISprite		ProductionIcon;
	}

	/// <summary>
	/// An entry for the building's current level must exist in cityBuildlingLevelMasterArr, because
	/// its fields are read directly.
	/// </summary>
	public void Open(Building target, System.Action<bool> onComplete)
	{
		targetBuilding = target;
		completeCallback = onComplete;

		// The entry whose bLevel equals the current level supplies every bonus value used below.
		BuildingModel.BuildingInfo info_lvmax =  target.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == target.Level);

		//上端からの初期値を設定
		int panel_height = 60;
		titleLabel.text = target.Data.name;
		// Decorations with a single level keep the plain name; every other building shows level
		// information.
		if (target.Data.Category != Refer.BuildingCategory.Decoration || target.HasMultiLevel()) {
			if (!targetBuilding.isStartup) {
				titleLabel.text = target.GetLevelLabelName ();
			} else {
				// While under construction, the level and the constructing message are appended in
				// parentheses after the name.
				titleLabel.text = titleLabel.text + "(" + Singleton<MessageManager> .I.GetMessage(Message.Common_msg.CMN_LV) + target.Level + " " +  Singleton<MessageManager> .I.GetMessage(Message.Common_msg.TOWN_BUILD_CONSTRUCTING) + ")";
			}
		}

		detailLabel.text = target.Data.description;


		maxLevelValueLabel.text = target.Data.GetLastBuildingInfo().bLevel.ToString();
		maxLevelLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_BUILDING_LV_MAX);
		

		// Height starts at 60 and grows by each block plus a 10 gap; for example, a title of 40
		// and a detail of 100 give 60 + 50 + 110 = 220.
		panel_height = panel_height + 10 + this.titleSprite.height;
		panel_height = panel_height + 10 + this.detailSprite.height;
		


		// All three status blocks are hidden first, so only the blocks chosen below become
		// visible.
		maxStatusObject.BaseObject.SetActive(false);
		weaponStatusGrid.gameObject.SetActive(false);
		productionStatusObject.BaseObject.SetActive(false);

		// Soul buildings use the second resource icon and every other resource type uses the
		// first.
		if (productionStatusObject.ProductionIcon != null) {
			//BuildingInfo＿物の資源タイプゲット
			if (target.Data.resourceType == (int)Refer.BuildingResourceType.Soul) {
				productionStatusObject.ProductionIcon.spriteName = ProductionValueIcon.RESOURCE_ICON_NAME[1];
			} else {
				productionStatusObject.ProductionIcon.spriteName = ProductionValueIcon.RESOURCE_ICON_NAME[0];
			}
		}

			//Upの状態LIST生成
			List<MaxStatusType> MaxStatusTypeList = new List<MaxStatusType>();
			MaxStatusTypeList.Clear();

			//デッキ最大数にBonusあるか
			if (0 < info_lvmax.costUp) {
				// A row is added only when its bonus is positive, so zero or negative values
				// produce no row.
				MaxStatusTypeList.Add(MaxStatusType.Deck);
			}

			//連れ歩ける数にBonusあるか
		if (0 < info_lvmax.followUp) {
				MaxStatusTypeList.Add(MaxStatusType.Follow);
			}
			
			//武器保持数にBonusあるか
		if (0 < info_lvmax.weaponUp) {
			// A positive warehouse id turns the weapon bonus into a warehouse row, so a building
			// never gets both weapon rows.
			if (0 < info_lvmax.warehouseIdForWeaponUp) {
				MaxStatusTypeList.Add(MaxStatusType.WeaponWarehouse);
			} else {
				MaxStatusTypeList.Add(MaxStatusType.Weapon);
			}
		}

			//LOVEアップにBonusあるか
		if (0 < info_lvmax.loveUp) {
				MaxStatusTypeList.Add(MaxStatusType.Love);
			}
			
			//ギャラリー数にBonusあるか
		if (0 < info_lvmax.roomUp) {
				MaxStatusTypeList.Add(MaxStatusType.GalleryRoom);
			}
		//極期記帖時間・デッキ数UP値BOnusあるか
		if ((0 < info_lvmax.durationRate) || (0 < info_lvmax.exploreDeckUp)) {
			// One Explore row covers both the time rate and the extra decks; either value being
			// positive is enough.
			MaxStatusTypeList.Add(MaxStatusType.Explore);
		}

			//実際生産力　
		int productionHeight = 0;
		// Production is shown only when both the rate and the cap of money, or both of soul, are
		// positive.
		if ((0 < info_lvmax.addMoney && 0 < info_lvmax.addMoneyMax) || (0 < info_lvmax.addSoul && 0 < info_lvmax.addSoulMax)) {
			SetupProductionStatus(info_lvmax);
			// statusPanel.height is used as the height of one status block, here the production
			// block.
			productionHeight = (int)statusPanel.height;

				//MaxのUp・アドプラス
				if (0 < MaxStatusTypeList.Count) {
					// The production height is passed in so the bonus rows start below the
					// production block.
					SetupMaxStatus(MaxStatusTypeList, info_lvmax, productionHeight);
					if (MaxStatusTypeList.Count == 1) {
						productionHeight = productionHeight + 10 + (int)statusPanel.height;	
					} else if (MaxStatusTypeList.Count >= 2) {
						// For two or more rows, the added height is 17 + panel height + 50 per row
						// beyond two; with a panel of 80 and three rows after production, 80 + 17
						// + 80 + 50 = 227.
						productionHeight = productionHeight + 17 + (int)statusPanel.height + (50 * (MaxStatusTypeList.Count - 2));
					}
				}
		} else {
				//MaxのUp・アドプラス
				if (0 < MaxStatusTypeList.Count) {
					// Without production the offset is 0, so the rows start at the top of the
					// status area; three rows with a panel of 80 add 147.
					SetupMaxStatus(MaxStatusTypeList, info_lvmax, productionHeight);
					if (MaxStatusTypeList.Count == 1) {
					productionHeight = productionHeight + 10 + (int)statusPanel.height;	
					} else if (MaxStatusTypeList.Count >= 2) {
					productionHeight = productionHeight + 17 +(int)statusPanel.height + (50 * (MaxStatusTypeList.Count - 2));
					}
				}

		}

		
			//建物のスペック変更あるとき
		panel_height = panel_height + productionHeight;
			
			// WeaponのUpUSP
			ClearStatusUpList();
			//武器・防具　LV効果あるとき
			if (UITownUtility.HasBuildCharacterStatusUp(info_lvmax)) {
				// The position is saved so that only y changes and x and z keep their scene
				// values.
				Vector3 localPositionSave = weaponStatusGrid.transform.localPosition;
				// One block height is added for the stat cells, plus 85 more when over three cells
				// need a second grid line.
				panel_height = panel_height + 10 + (int)statusPanel.height;
				int item_number = SetupWeaponStatus(info_lvmax);
				if (item_number > 3){
					panel_height = panel_height + 85 ;
				} 
				// With two or more bonus rows, the grid is pushed 10 further down below the taller
				// row stack.
				if (MaxStatusTypeList.Count >= 2) {
					productionHeight = productionHeight + 10;
				}
				// The grid's y is the negative of the content height above it, placing it directly
				// under the production and bonus blocks.
				localPositionSave.y = - productionHeight;
				weaponStatusGrid.transform.localPosition = localPositionSave;
			} 

		//格納ボタン格納できるとき
		if (targetBuilding.Data.keep != 0 && !targetBuilding.isStartup) {
			storageButton.gameObject.SetActive(true);
			// Both the collider and the button state are set, so the button takes and ignores
			// clicks together.
			storageButton.collider.enabled = storageButton.isEnabled = true;
			var pos = storageButton.transform.localPosition;
			// The button sits 20 below the current content height, after which the height grows by
			// the button sprite plus 10.
			pos.y = -(panel_height + 10 + (10/*マジックナンバー*/));
			storageButton.transform.localPosition = pos;
			panel_height += storageSprite.height + 10;
		} else {
			storageButton.gameObject.SetActive(false);
			storageButton.collider.enabled = storageButton.isEnabled = false;
		}

			//フレームの位置とステータス枠の位置調整
			dialogFrameSprite.height = panel_height;
			
			// Integer division moves the dialog up by half the frame height; a height of 415 gives
			// y = 207.
			var loc = dialogObject.transform.localPosition;
			loc.y = panel_height / 2;
			dialogObject.transform.localPosition = loc;
			
			// The texture is hidden and cleared so no previous building's image shows before the
			// new one loads.
			this.gameObject.SetActive(true);
			this.buildingTexture.gameObject.SetActive(false);
			buildingTexture.mainTexture = null;
		
		// The dialog starts at zero scale and grows to one in local space over 0.1 seconds with
		// linear easing.
		dialogObject.transform.localScale = Vector3.zero;
		iTween.ScaleTo(dialogObject, iTween.Hash("scale", Vector3.one, "islocal", true,"time", 0.1f, "easetype", iTween.EaseType.linear,
		   "oncomplete",
			(System.Action)(() =>
			 {
				// A load of the level's first image is started for each UIPanel found, and each
				// load writes into the same texture.
				foreach (var panel in dialogObject.GetComponentsInChildren<UIPanel>())
				{
					panel.Refresh();
					buildingTexture.mainTexture = null;
					StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(info_lvmax.GetImagePath(0), this, delegate (AssetModel asset) {
							// A failed load leaves the texture hidden and empty.
							if (asset == null) {
								return;
							}
							Texture2D tex = asset.asset as Texture2D;
							
							if (buildingTexture != null) {
								buildingTexture.mainTexture = tex;
								buildingTexture.gameObject.SetActive(true);
							}
						}));
				}
				// The grid and each cell's title grid are repositioned only after the tween ends,
				// once the dialog is at full scale.
				if (m_WeaponStatusUpList.Count > 0)
				{
					weaponStatusGrid.gameObject.SetActive(true);
					weaponStatusGrid.Reposition();
					for (int i = 0; i < m_WeaponStatusUpList.Count; i++)
					{
						m_WeaponStatusUpList[i].titleGrid.Reposition();
					}
				}
			}
			)
		));
	}

	/// <summary>
	/// 最大値セットアップ
	/// </summary>
	private void SetupMaxStatus(List<MaxStatusType> types, BuildingModel.BuildingInfo info, float statusHeight)
	{
		// Marks production mode, so Update keeps refreshing production even for buildings that
		// only have bonus rows.
		statusType = StatusType.Production;
		// Every row is hidden and reset to the origin, so rows left over from an earlier Open
		// never linger.
		maxStatusObject.BaseObject.SetActive(true);
		maxStatusObject.DeckObject.SetActive(false);
		maxStatusObject.FollowObject.SetActive(false);
		maxStatusObject.LoveObject.SetActive(false);
		maxStatusObject.WeaponObject.SetActive(false);
		maxStatusObject.WeaponWarehouseObject.SetActive(false);
		maxStatusObject.GalleryRoomObject.SetActive(false);
		maxStatusObject.ExploreObject.SetActive(false);
		maxStatusObject.DeckObject.transform.localPosition = Vector3.zero;
		maxStatusObject.FollowObject.transform.localPosition = Vector3.zero;
		maxStatusObject.LoveObject.transform.localPosition = Vector3.zero;
		maxStatusObject.WeaponObject.transform.localPosition = Vector3.zero;
		maxStatusObject.WeaponWarehouseObject.transform.localPosition = Vector3.zero;
		maxStatusObject.GalleryRoomObject.transform.localPosition = Vector3.zero;
		maxStatusObject.ExploreObject.transform.localPosition = Vector3.zero;
		
		// A single row sits at -statusHeight; several rows start 25 higher and step down by 50.
		// With statusHeight 80 and three rows: -55, -105, -155.
		float posy = types.Count != 1 ? 25f : 0;
		posy = posy - statusHeight;
		for (int i = 0; i < types.Count; posy -= 50f, ++i)
		{
			var t = types[i];
			//建造中はUp効果がかかる前なので更にのひかざん
			if (!targetBuilding.isStartup) {
				switch (t)
				{
				case MaxStatusType.Deck:
					maxStatusObject.DeckObject.SetActive(true);
					maxStatusObject.DeckValueLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.maxCost.ToString()+ "(+" + info.costUp.ToString() + ")";
					var localDeck = maxStatusObject.DeckObject.transform.localPosition;
					localDeck.y = posy;
					maxStatusObject.DeckObject.transform.localPosition = localDeck;
					break;
				case MaxStatusType.Follow:
					maxStatusObject.FollowObject.SetActive(true);
					maxStatusObject.FollowValueLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.maxFollow.ToString()+ "(+" + info.followUp.ToString() + ")";
					var localFollow = maxStatusObject.FollowObject.transform.localPosition;
					localFollow.y = posy;
					maxStatusObject.FollowObject.transform.localPosition = localFollow;
					break;
				case MaxStatusType.Weapon:
					maxStatusObject.WeaponObject.SetActive(true);
					maxStatusObject.WeaponValueLabel.text =  Singleton<GlobalDataManager>.I.m_Player.status.maxWeapon.ToString()+ "(+" + info.weaponUp.ToString() + ")";
					var localWeapon = maxStatusObject.WeaponObject.transform.localPosition;
					localWeapon.y = posy;
					maxStatusObject.WeaponObject.transform.localPosition = localWeapon;
					break;
				case MaxStatusType.WeaponWarehouse:
					maxStatusObject.WeaponWarehouseObject.SetActive(true);
					// Only the player's current warehouse maximum is shown, with no bonus suffix.
					maxStatusObject.WeaponWarehouseValueLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.GetMaxWeaponWarehouse().ToString();
					var localWeaponWarehouse = maxStatusObject.WeaponWarehouseObject.transform.localPosition;
					localWeaponWarehouse.y = posy;
					maxStatusObject.WeaponWarehouseObject.transform.localPosition = localWeaponWarehouse;
					break;
				case MaxStatusType.Love:
					maxStatusObject.LoveObject.SetActive(true);
					maxStatusObject.LoveValueLabel.text = info.loveUp.ToString();
					var localLove = maxStatusObject.LoveObject.transform.localPosition;
					localLove.y = posy;
					maxStatusObject.LoveObject.transform.localPosition = localLove;
					break;
				case MaxStatusType.GalleryRoom:
					maxStatusObject.GalleryRoomObject.SetActive(true);
					// Shows 5 plus the room bonus.
					maxStatusObject.GalleryRoomValueLabel.text = (5 + info.roomUp).ToString();
					var localRoom = maxStatusObject.GalleryRoomObject.transform.localPosition;
					localRoom.y = posy;
					maxStatusObject.GalleryRoomObject.transform.localPosition = localRoom;
					break;
				case MaxStatusType.Explore:
					maxStatusObject.ExploreObject.SetActive(true);
					maxStatusObject.ExploreTimeValueLabel.text = info.durationRate.ToString() + "%";
					// With exploreDeckUp 2 the label reads "5(+2)", since the base deck count is
					// 3.
					maxStatusObject.ExploreDeckValueLabel.text = string.Format("{0}(+{1})", (3 + info.exploreDeckUp), info.exploreDeckUp.ToString());
					var localExplore = maxStatusObject.ExploreObject.transform.localPosition;
					localExplore.y = posy;
					maxStatusObject.ExploreObject.transform.localPosition = localExplore;
					break;
				}
			} else {
				// For a building under construction, the preview adds the change from the previous
				// level to the player's current maximum.
				var pre_info = (BuildingModel.BuildingInfo)null;
				//ちょい前のLV情報
				if (targetBuilding.Level > 1) {
					// The previous level is looked up only above level 1; at level 1, or when no
					// entry is found, the full bonus counts as the change.
					pre_info = targetBuilding.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == targetBuilding.Level - 1);
				}
				switch (t)
				{
				case MaxStatusType.Deck:
					// With costUp 10 at this level, 6 at the previous level and maxCost 50, the
					// label reads "54(+10)".
					int deck_up_value = info.costUp;
					if (targetBuilding.Level > 1 && pre_info != null) {
						deck_up_value = deck_up_value - pre_info.costUp;
					}
					maxStatusObject.DeckObject.SetActive(true);
					maxStatusObject.DeckValueLabel.text = (Singleton<GlobalDataManager>.I.m_Player.status.maxCost + deck_up_value).ToString()+ "(+" + info.costUp.ToString() + ")";
					var localDeck = maxStatusObject.DeckObject.transform.localPosition;
					localDeck.y = posy;
					maxStatusObject.DeckObject.transform.localPosition = localDeck;
					break;
				case MaxStatusType.Follow:
					int follow_up_value = info.followUp;
					if (targetBuilding.Level > 1 && pre_info != null) {
						follow_up_value = follow_up_value - pre_info.followUp;
					}
					maxStatusObject.FollowObject.SetActive(true);
					maxStatusObject.FollowValueLabel.text = (Singleton<GlobalDataManager>.I.m_Player.status.maxFollow + follow_up_value).ToString() + "(+" + info.followUp.ToString() + ")";
					var localFollow = maxStatusObject.FollowObject.transform.localPosition;
					localFollow.y = posy;
					maxStatusObject.FollowObject.transform.localPosition = localFollow;
					break;
				case MaxStatusType.Weapon:
					int weapon_up_value = info.weaponUp;
					if (targetBuilding.Level > 1 && pre_info != null) {
						weapon_up_value = weapon_up_value - pre_info.weaponUp;
					}
					maxStatusObject.WeaponObject.SetActive(true);
					maxStatusObject.WeaponValueLabel.text =  (Singleton<GlobalDataManager>.I.m_Player.status.maxWeapon + weapon_up_value).ToString()+ "(+" + info.weaponUp.ToString() + ")";
					var localWeapon = maxStatusObject.WeaponObject.transform.localPosition;
					localWeapon.y = posy;
					maxStatusObject.WeaponObject.transform.localPosition = localWeapon;
					break;
				case MaxStatusType.WeaponWarehouse:
					// The warehouse preview uses the difference in weaponUp, not a
					// warehouse-specific value.
					int wh_up_value = info.weaponUp;
					if (targetBuilding.Level > 1 && pre_info != null) {
						wh_up_value = wh_up_value - pre_info.weaponUp;	
					}
					maxStatusObject.WeaponWarehouseObject.SetActive(true);
					maxStatusObject.WeaponWarehouseValueLabel.text = (Singleton<GlobalDataManager>.I.m_Player.status.GetMaxWeaponWarehouse() + wh_up_value).ToString();
					var localWeaponWarehouse = maxStatusObject.WeaponWarehouseObject.transform.localPosition;
					localWeaponWarehouse.y = posy;
					maxStatusObject.WeaponWarehouseObject.transform.localPosition = localWeaponWarehouse;
					break;
				case MaxStatusType.Love:
					int love_up_value = info.loveUp;
					if (targetBuilding.Level > 1 && pre_info != null) {
						love_up_value = love_up_value - pre_info.loveUp;
					}
					maxStatusObject.LoveObject.SetActive(true);
					// Only the level's loveUp is displayed, not a player total.
					maxStatusObject.LoveValueLabel.text = info.loveUp.ToString();
					var localLove = maxStatusObject.LoveObject.transform.localPosition;
					localLove.y = posy;
					maxStatusObject.LoveObject.transform.localPosition = localLove;
					break;
				case MaxStatusType.GalleryRoom:
					maxStatusObject.GalleryRoomObject.SetActive(true);
					maxStatusObject.GalleryRoomValueLabel.text = (5 + info.roomUp).ToString();
					var localRoom = maxStatusObject.GalleryRoomObject.transform.localPosition;
					localRoom.y = posy;
					maxStatusObject.GalleryRoomObject.transform.localPosition = localRoom;
					break;
				case MaxStatusType.Explore:
					maxStatusObject.ExploreObject.SetActive(true);
					maxStatusObject.ExploreTimeValueLabel.text = info.durationRate.ToString() + "%";
					maxStatusObject.ExploreDeckValueLabel.text = string.Format("{0}(+{1})", (3 + info.exploreDeckUp), info.exploreDeckUp.ToString());
					var localExplore = maxStatusObject.ExploreObject.transform.localPosition;
					localExplore.y = posy;
					maxStatusObject.ExploreObject.transform.localPosition = localExplore;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// 武器・防具系セットアップ
	/// </summary>
	private int SetupWeaponStatus(BuildingModel.BuildingInfo info)
	{
		//一度もってきて最新を再表示
		weaponStatusGrid.gameObject.SetActive(false);
		
		// The work list is built from the level entry alone; the other two arguments are null.
		var list = UITownUtility.CreateBuildCharaParamUpWorkList(info, null, null);
		foreach (var up in list)
		{
			// Clones copy the template's active state, so each clone is activated explicitly.
			GameObject obj = Instantiate(originalWeaponStatusCell) as GameObject;
			obj.SetActive(true);
			WeaponStatusCell cell = obj.GetComponent<WeaponStatusCell>();
			
			cell.titleSprite.SetSprite(up.spriteName, true);
			cell.valueLabel.text = UITownUtility.BuildCharaParamUpWork.GetParamString(up.statusUpType, up.currentValue);
			
			// The icon root is shown only when the entry has a non-empty icon name.
			if (!string.IsNullOrEmpty(up.titleIconName))
			{
				cell.titleIconRoot.SetActive(true);
				cell.titleIcon.spriteName = up.titleIconName;
			}
			else
			{
				cell.titleIconRoot.SetActive(false);
			}
			
			// Passing false keeps the clone's local transform, so the grid controls its placement.
			cell.transform.SetParent(weaponStatusGrid.transform, false);
			// Tracked so that ClearStatusUpList can destroy the cells before the next Open.
			m_WeaponStatusUpList.Add(cell);
		}

		// Exactly four cells are laid out as two lines of two; any other count uses three per
		// line.
		if (m_WeaponStatusUpList.Count == 4) {
			weaponStatusGrid.maxPerLine = 2;
		} else {
			weaponStatusGrid.maxPerLine = 3;
		}

		// Open has already cleared the list, so the count equals the cells added in this call.
		return m_WeaponStatusUpList.Count;
	}

	private void SetupProductionStatus(BuildingModel.BuildingInfo info)
	{
		// Switches on Update's per-frame refresh and fills the values once immediately.
		statusType = StatusType.Production;
		productionStatusObject.BaseObject.SetActive(true);

		UpdateProductionInfo ();
	}
	
	/// <summary>
	/// 閉じるボタン
	/// </summary>
	public void Close()
	{
		// Scale is restored to one; Open sets it back to zero before its next tween.
		dialogObject.transform.localScale = Vector3.one;
		this.gameObject.SetActive(false);
		
		// Closing always reports false, including after a confirmed storage request.
		if (completeCallback != null)
		{
			completeCallback(false);
		}

		// Clearing the building stops Update's refresh while the menu object is inactive or
		// reopened.
		targetBuilding = null;
		completeCallback = null;
	}

	private void Update() {
		// The building is tested with Unity's object truth check, so a null reference skips the
		// refresh.
		if (targetBuilding && statusType == StatusType.Production) {
			UpdateProductionInfo();
		}
	}

	/// <summary>
	/// Every early return leaves the labels and slider showing their previous values.
	/// </summary>
	private void UpdateProductionInfo() {
		//実際の生産プラス量がゼロや生産が止まって無いかチェック
		int resource;
		int capacity;
		
		// When the building reports no production values, nothing is updated.
		if (!targetBuilding.GetProductionValue(out resource, out capacity)) {
			return;
		}
		if (targetBuilding.Data.resourceType == (int)Refer.BuildingResourceType.None) {
			return;
		}
		
		// The level entry is looked up again each call, since the building's level may change
		// while the menu is open.
		BuildingModel.BuildingInfo info = targetBuilding.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == targetBuilding.Level);
		if (info == null) {
			return;
		}
		
		string ProductionValueStr = "0.00";
		
		//UpdateProductionValue
		switch ((Refer.BuildingResourceType)targetBuilding.Data.resourceType) {
			case Refer.BuildingResourceType.Money:
			if (0 >= info.addMoney) {
				return;
			}
			if (0 >= info.addMoneyMax) {
				return;
			}
			// Money is shown with two decimals (3 gives "3.00"); soul below uses three decimals (2
			// gives "2.000").
			ProductionValueStr = info.addMoney.ToString("F2");
			break;
			case Refer.BuildingResourceType.Soul:
			if (0 >= info.addSoul) {
				return;
			}
			if (0 >= info.addSoulMax) {
				return;
			}
			ProductionValueStr = info.addSoul.ToString("F3");
			break;
		default:
			// Resource types other than money and soul update nothing.
			return;
		}
		
		productionStatusObject.ProductionValue.text = ProductionValueStr;
		
		// A zero or negative capacity empties the bar and the text instead of dividing by it.
		if (0 >= capacity) {
			productionStatusObject.ProductionSlider.value = 0;
			productionStatusObject.ProductionSliderValue.text = string.Empty;
		} else {
			// With 30 stored of a 120 capacity, the bar is at 0.25 and the text reads "30/120".
			productionStatusObject.ProductionSlider.value = (float)resource / (float)capacity;
			productionStatusObject.ProductionSliderValue.text = resource.ToString() + "/" + capacity.ToString();
		}
	}
	
	/// <summary>
	/// 格納ボタン
	/// </summary>
	private void OnClickStorage()
	{
		// The confirmation message includes the title label text, which may contain level or
		// construction text.
		var message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_STORAGE_CONFIRM), titleLabel.text);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, delegate(Dialog.Result r)
		                                           {
			// Only Yes sends the storage request and closes the menu; any other answer leaves the
			// menu open.
			if (r == Dialog.Result.Yes)
			{
				Singleton<TownManager>.I.RequestServerStorageBuilding(targetBuilding);
				this.Close();
			}
		});
	}
	/// <summary>
	/// 閉じるボタン
	/// </summary>
	private void OnClickClose()
	{
		// Closes the menu the same way as a direct Close call, reporting false to the callback.
		Close();
	}
	
	private void ClearStatusUpList()
	{
		for (int i = 0; i < m_WeaponStatusUpList.Count; i++)
		{
			var item = m_WeaponStatusUpList[i];
			if (item != null)
			{
				// DestroyImmediate removes the old cells before new cells are added to the same
				// grid in this frame; null entries are skipped.
				DestroyImmediate(item.gameObject);
			}
		}
		
		// The list is emptied even for skipped entries, so counts start at zero for the next
		// setup.
		m_WeaponStatusUpList.Clear();
	}
}
