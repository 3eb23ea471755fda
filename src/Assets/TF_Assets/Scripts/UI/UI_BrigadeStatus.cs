/*
 * A status screen with four tabs: town totals, per-weapon bonuses, per-character-type bonuses and
 * element effect values. Open must run first, because it stores the player data, the sorted tribe
 * list, the active facility bonuses and the per-type table that every other method reads. It then
 * fills each panel, creates the type buttons and shows the town tab. Tab handlers call
 * ToggleButton and TogglePanel together. The weapon and type panels change content by an iTween
 * slide: out to local x -600, then a completion callback jumps to x 600, refills the labels and
 * slides back to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every serialized field is wired in the inspector. The fields below them are set in Open.
/// </summary>
public class UI_BrigadeStatus : MonoBehaviour {
	
	// ##### 共通定義 #####
	[Header("共通定義")]
	[SerializeField]
	private GameObject brigateStatusPanel;
	[SerializeField]
	private GameObject jobStatusPanel;
	[SerializeField]
	private GameObject charaTypeStatusPanel;
	[SerializeField]
	private GameObject elementStatusPanel;
	[SerializeField]
	private UISprite m_SpriteFrame;
	
	[SerializeField]
	private GameObject navButtonDetail;
	[SerializeField]
	private GameObject navButtonWeapon;
	[SerializeField]
	private GameObject navButtonTribe;
	[SerializeField]
	private GameObject navButtonElement;
	
	// ##### 詳細画面 #####
	[Header("詳細画面")]
	[SerializeField]
	private UILabel deckMaxLabel;
	[SerializeField]
	private UILabel weaponMaxLabel;
	[SerializeField]
	private UILabel weaponWarehouseMaxLabel;
	[SerializeField]
	private UILabel followMaxLabel;
	[SerializeField]
	private UILabel loveUpLabel;
	[SerializeField]
	private UILabel productionMoneyMaxLabel;
	[SerializeField]
	private UILabel productionSoulMaxLabel;
	[SerializeField]
	private GameObject m_PanelItemList;
	[SerializeField]
	private GameObject m_Separator;
	
	// ##### 職種パラメータ #####
	[Header("職種パラメータ")]
	[SerializeField]
	private GameObject weaponAddParamObject;
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel detailLabel;
	[SerializeField]
	private UILabel atkValueLabel;
	[SerializeField]
	private UILabel defValueLabel;
	[SerializeField]
	private UILabel hitValueLabel;
	[SerializeField]
	private UILabel hpValueLabel;
	[SerializeField]
	private UILabel spValueLabel;
	[SerializeField]
	private UISprite jobCursor;
	[SerializeField]
	private UISprite weaponIcon;
	[SerializeField]
	private GameObject newButton;
	
	// ##### キャラタイプ別パラメータ #####
	[Header("キャラタイプ別パラメータ")]
	[SerializeField]
	private GameObject charatypeAddParamObject;
	[SerializeField]
	private UILabel charatypeTitleLabel;
	[SerializeField]
	private UILabel charatypeDetailLabel;
	[SerializeField]
	private UILabel charatypeAtkValueLabel;
	[SerializeField]
	private UILabel charatypeDefValueLabel;
	[SerializeField]
	private UILabel charatypeHitValueLabel;
	[SerializeField]
	private UILabel charatypeHpValueLabel;
	[SerializeField]
	private UILabel charatypeSpValueLabel;
	[SerializeField]
	private UISprite typeCursor;
	/// <summary>
	/// Open replaces this array with a new one indexed by tribe type id, so whatever the inspector
	/// holds is discarded.
	/// </summary>
	[SerializeField]
	private UserStatusModel.AddParamTribe[] m_CharatypeAddParams;
	
	// ##### 属性効果値 #####
	[Header("属性効果値パラメータ")]
	[SerializeField]
	private UILabel elementFireLabel;
	[SerializeField]
	private UILabel elementWaterLabel;
	[SerializeField]
	private UILabel elementThunderLabel;
	
	/// <summary>
	/// Called by OnButtonClose, which skips it when it is null.
	/// </summary>
	private System.Action closeCallback;
	// 複数回呼ばないように、プレイヤーモデルの情報を保持しておく。
	private PlayerModel.Param m_PlayerModel;
	/// <summary>
	/// Filled in Open, in tab order. TogglePanel walks this array and ToggleButton walks the one
	/// below, so both must exist before either is called.
	/// </summary>
	private GameObject[] m_PanelObjects;
	private GameObject[] m_NavButtons;
	/// <summary>
	/// Job key such as "Sword". ChangeJobDetail sets it as soon as a slide starts, so a second tap
	/// on the same button is ignored.
	/// </summary>
	private string	currentJob;
	/// <summary>
	/// Tribe id of the shown type. It is used both as a list key and as an index into
	/// m_CharatypeAddParams.
	/// </summary>
	private int currentCharatypeId;
	private UI_CharatypeButton[] charatypeButtons;
	/// <summary>
	/// A copy of the master tribe list without id 0, sorted by ascending id. Sorting it leaves the
	/// master array's order unchanged.
	/// </summary>
	private List<TribeMasterModel.TribeParam> m_TribeMaster;
	/// <summary>
	/// Facility bonuses whose building requirements are all met. The list is computed once per
	/// Open.
	/// </summary>
	private List<TownMasterModel.BuildingBonus> m_ActiveBuildingBonus;

	/// <summary>
	/// Needs at least one tribe with a nonzero id, because m_TribeMaster[0] is read below and an
	/// empty list throws there.
	/// </summary>
	public void Open(PlayerModel.Param playerModel, System.Action onClose) {
		closeCallback = onClose;
		m_PlayerModel = playerModel;
		// 未知の部隊を除外する。ID順に並び変える
		m_TribeMaster = Singleton<GlobalDataManager>.I.m_TribeMaster.tribeArr.FindAll((TribeMasterModel.TribeParam e) => e.id != 0);
		// Ascending by id. For example, ids 3, 1, 2 become 1, 2, 3.
		m_TribeMaster.Sort ((TribeMasterModel.TribeParam a, TribeMasterModel.TribeParam b) => {
			return a.id - b.id;
		} );
		// 施設解放ボーナスを求める
		m_ActiveBuildingBonus = GetActiveBuildingBonus();
		// テーブルサイズの最大値でクリアする
		m_CharatypeAddParams = new UserStatusModel.AddParamTribe[Singleton<GlobalDataManager>.I.m_Player.status.GetMaxTribeID + 1];
		
		// 部隊上昇値のデフォルトを登録
		for (int i = 0; i < m_CharatypeAddParams.Length; i++) {
			// Every slot gets a fresh object, so a type with no player entry still has a non-null
			// slot with default values.
			m_CharatypeAddParams[i] = new UserStatusModel.AddParamTribe();
			m_CharatypeAddParams[i].tribeType = i;
			
			// キャラタイプ別上昇値を登録
			UserStatusModel.AddParamTribe addParamTribe = m_PlayerModel.addParameter.addTribe.Find( (UserStatusModel.AddParamTribe o) => o.tribeType == i);
			if (addParamTribe == null)
				continue;
			
			// The values are copied into the new object instead of storing the player's entry. The
			// subtraction below therefore never changes m_PlayerModel.
			m_CharatypeAddParams[i].hpUp 	= addParamTribe.hpUp;
			m_CharatypeAddParams[i].spUp 	= addParamTribe.spUp;
			m_CharatypeAddParams[i].atkUp	= addParamTribe.atkUp;
			m_CharatypeAddParams[i].defUp	= addParamTribe.defUp;
			m_CharatypeAddParams[i].hitUp	= addParamTribe.hitUp;
			m_CharatypeAddParams[i].agiUp	= addParamTribe.agiUp;
		}
		// 施設解放ボーナスを引く
		if (m_ActiveBuildingBonus.Count > 0) {
			foreach (UserStatusModel.AddParamTribe tribeParam in m_CharatypeAddParams) {
				foreach (TownMasterModel.BuildingBonus bonus in m_ActiveBuildingBonus) {
					tribeParam.hpUp = Mathf.Max(0f, tribeParam.hpUp - bonus.hpUp);
					tribeParam.spUp = Mathf.Max(0f, tribeParam.spUp - bonus.spUp);
					tribeParam.atkUp = Mathf.Max(0f, tribeParam.atkUp - bonus.atkUp);
					tribeParam.defUp = Mathf.Max(0f, tribeParam.defUp - bonus.defUp);
					tribeParam.hitUp = Mathf.Max(0f, tribeParam.hitUp - bonus.hitUp);
					tribeParam.agiUp = Mathf.Max(0f, tribeParam.agiUp - bonus.agiUp);
				}
			}
		}

		
		// Must be built before TogglePanel and ToggleButton run below, since both loop over these
		// arrays.
		m_PanelObjects = new GameObject[]  {brigateStatusPanel, jobStatusPanel,charaTypeStatusPanel,elementStatusPanel};
		m_NavButtons = new GameObject[] {navButtonDetail, navButtonWeapon, navButtonTribe, navButtonElement};
		
		SetupTownDetailPanel(playerModel, m_ActiveBuildingBonus);
		
		// Sword is the first job shown.
		currentJob = "Sword";
		SetJobDetailInfo("Sword");
		
		// The lowest id comes first after sorting, so it is the type shown initially.
		currentCharatypeId = m_TribeMaster[0].id;
		SetCharaTypeDetailInfo (currentCharatypeId);
		
		// Runs after m_TribeMaster is ready, since it creates one button per tribe.
		SetupCharatypeButtons();
		
		SetupElementParamDetail();
		// The town tab opens first. TogglePanel starts no slide for it, because only the weapon
		// and type panels trigger one.
		TogglePanel(brigateStatusPanel);
		ToggleButton(navButtonDetail);
		
		// The new button is shown or hidden by a flag on GlobalDataManager.
		this.newButton.SetActive(Singleton<GlobalDataManager>.I.dummyOpen);
	}
	
	// 拠点画面
	
	private void SetupTownDetailPanel(PlayerModel.Param playerModel, List<TownMasterModel.BuildingBonus> activeBuildingBonus) {
		// Formatted as "base(+increase)". For example, maxCost 50 and costUp 10 give "50(+10)".
		deckMaxLabel.text = playerModel.status.maxCost.ToString () + "(+" + playerModel.addParameter.costUp.ToString() + ")";
		weaponMaxLabel.text = playerModel.status.maxWeapon.ToString () + "(+" + playerModel.addParameter.weaponUp.ToString() + ")";
		followMaxLabel.text = playerModel.status.maxFollow.ToString () + "(+" + playerModel.addParameter.followUp.ToString() + ")";
		loveUpLabel.text = playerModel.addParameter.loveUp.ToString ();
		productionMoneyMaxLabel.text = playerModel.addParameter.addTotalMoneyMax.ToString ();
		productionSoulMaxLabel.text = playerModel.addParameter.addTotalSoulMax.ToString();
		weaponWarehouseMaxLabel.text = playerModel.status.GetMaxWeaponWarehouse().ToString();
		
		
		// ボーナス項目がない場合は表示を調整
		m_SpriteFrame.height = 910;
		if (activeBuildingBonus.Count > 0) {
			SetupBuildingBonusItemList(activeBuildingBonus);
		} else{
			// Without bonus items there is nothing to separate, so the separator is hidden.
			m_Separator.SetActive(false);
		}
	}
	
	/// <summary>
	/// One prefab item per bonus goes under m_PanelItemList. Items are added here and never
	/// removed, so each Open appends a new set.
	/// </summary>
	private void SetupBuildingBonusItemList(List<TownMasterModel.BuildingBonus> bonus) {
		for (int i = 0; i < bonus.Count; i++) {
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_BuildingBonusItem")) as GameObject;
			// Assigning the parent keeps the world transform, so local scale and position are set
			// again afterwards.
			obj.transform.parent = m_PanelItemList.transform;
			obj.transform.localScale = Vector3.one;
			// Items are placed 120 units apart going down. i=0 gives y 95, i=1 gives -25 and i=2
			// gives -145.
			obj.transform.localPosition = Vector3.up * ((i - 1) * (-120) - 25);
			
			UI_BuildingBonusItem item = obj.GetComponent<UI_BuildingBonusItem>();
			item.Open(bonus[i]);
		}
	}
	
	/// <summary>
	/// One button per tribe, in sorted order, on a grid four columns wide.
	/// </summary>
	private void SetupCharatypeButtons() {
		for (int i = 0 ; i < m_TribeMaster.Count; i++) {
			GameObject go = Instantiate (Resources.Load ("UI/Prefabs/UI_CharatypeButton")) as GameObject;
			go.transform.parent = charaTypeStatusPanel.transform;
			go.transform.localScale = Vector3.one;
			// x = (i%4)*155-235 and y = -90*(i/4)-75. i=0 is at (-235,-75), i=3 at (230,-75), i=4
			// at (-235,-165) and i=5 at (-80,-165).
			go.transform.localPosition = new Vector3 ((i % 4) * 155.0f + (-235.0f), (-90) * (i / 4)  - 75);
			UI_CharatypeButton button = go.GetComponent<UI_CharatypeButton>();
			// The click handler finds the tribe by matching the button text to shortName.
			// Duplicate short names would all resolve to the first match.
			button.Setup (m_TribeMaster [i].shortName, OnButtonCharaTypeDetail);
			// This renames the button's GameObject to the tribe id.
			button.name = m_TribeMaster[i].id.ToString ();
		}
		
	}
	
	/// <summary>
	/// Only positive values get a "+" prefix. 5 gives "+5", 0 gives "0" and -3 gives "-3".
	/// </summary>
	private void SetTextValue(UILabel label, int value) {
		string text = String.Empty;
		if (value > 0) {
			text = "+";
		}
		text += value.ToString();
		label.text = text;
	}
	
	private void OnButtonClose() {
		if(closeCallback != null) {
			closeCallback();
		}
	}
	
	// 職種画面
	
	private void OnButtonJobDetail(GameObject obj) {
		// "Button Sword" becomes "Sword". Every occurrence of the prefix is removed.
		string jobName = obj.name.Replace ("Button ", string.Empty);
		if (jobName == currentJob || iTween.IsRunningByName(weaponAddParamObject, "move")) return;
		// The cursor moves to the tapped button before the content slides.
		jobCursor.transform.position = obj.transform.position;
		ChangeJobDetail(jobName);
	}
	/// <summary>
	/// Maps a job key to its label setter. An unknown key leaves the labels as they are but still
	/// becomes currentJob.
	/// </summary>
	private void SetJobDetailInfo(string job) {
		switch(job) {
		case "Sword": 			// 剣
			SetJobDetailSword();
			break;
		case "Glove":			// 拳
			SetJobDetailGlove();
			break;
		case "Axe":         	// 斧
			SetJobDetailAxe();
			break;
		case "Spear":      		// 槍
			SetJobDetailLance();
			break;
		case "Bow":     		// 弓
			SetJobDetailArrow();
			break;
		case "Rod":		        // 杖
			SetJobDetailRod();
			break;
		case "DoubleSword": 	// 双剣
			SetJobDetailDoubleSword();
			break;
		case "RiderLance":		// 騎槍
			SetJobDetailRiderLance();
			break;
		case "Orb":        		 // 魔具
			SetJobDetailOrb();
			break;
		case "Berserker":       // 破剣
			SetJobDetailBerserker();
			break;
		case "RuneSaber":		// 魔剣
			SetJobDetailRuneSaber();
			break;
		}
		currentJob = job;
	}
	
	// キャラタイプ画面
	
	private void OnButtonCharaTypeDetail(UI_CharatypeButton button) {
		TribeMasterModel.TribeParam param = m_TribeMaster.Find((TribeMasterModel.TribeParam o) => o.shortName == button.text);
		if (param == null) {
			return;
		}
		// The same guard as for jobs: the current type, or a slide in progress, is ignored.
		if (param.id == currentCharatypeId || iTween.IsRunningByName(charatypeAddParamObject, "move")) return;
		typeCursor.transform.position = button.transform.position;
		ChangeCharatypeDetail(param.id);
	}
	
	/// <summary>
	/// id is used directly as an array index, so it must not exceed GetMaxTribeID. An id missing
	/// from m_TribeMaster returns before the array is read.
	/// </summary>
	private void SetCharaTypeDetailInfo(int id) {
		TribeMasterModel.TribeParam param = m_TribeMaster.Find((TribeMasterModel.TribeParam o) => o.id == id);
		if (param == null) return;
		UserStatusModel.AddParamTribe charatypesParam = m_CharatypeAddParams[id];
		if (charatypesParam == null) return;
		
		charatypeTitleLabel.text = param.name;
		// The message template receives the type's name as its {0} argument.
		charatypeDetailLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_CHARACTER_TYPE_DETAIL), param.name);
		// Rounded to two decimals, so 3.456 shows as "+3.46%". The job screen prints its values
		// without rounding.
		charatypeAtkValueLabel.text = String.Format ("+{0}%", Math.Round (charatypesParam.atkUp, 2));
		charatypeDefValueLabel.text = String.Format ("+{0}%", Math.Round (charatypesParam.defUp, 2));
		charatypeHitValueLabel.text = String.Format ("+{0}%", Math.Round (charatypesParam.hitUp, 2));
		charatypeHpValueLabel.text = String.Format ("+{0}%", Math.Round (charatypesParam.hpUp, 2));
		charatypeSpValueLabel.text = String.Format ("+{0}%", Math.Round (charatypesParam.spUp, 2));
	}
	
	// Sword
	private void SetJobDetailSword()
	{
		// Each job setter reads its own set of fields from addParameter and fills the same five
		// labels, the title, the detail and the icon.
		UserStatusModel.AddParameter param = m_PlayerModel.addParameter;
		titleLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_SWORD);
		detailLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_SWORD_DETAIL);
		weaponIcon.spriteName = "elm_swd";
		atkValueLabel.text = "+" + param.swordAtkUp.ToString () + "%";
		defValueLabel.text = "+" + param.swordDefUp.ToString () + "%";
		hitValueLabel.text = "+" + param.swordHitUp.ToString () + "%";
		hpValueLabel.text = "+" + param.swordHpUp.ToString () + "%";
		spValueLabel.text = "+" + param.swordSpUp.ToString () + "%";
	}
	
	// Rod
	private void SetJobDetailRod()
	{
		// Reached with the key "Rod". Its values come from the rod fields.
		UserStatusModel.AddParameter param = m_PlayerModel.addParameter;
		titleLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_ROD);
		detailLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_ROD_DETAIL);
		weaponIcon.spriteName = "elm_rod";
		atkValueLabel.text = "+" + param.rodAtkUp.ToString () + "%";
		defValueLabel.text = "+" + param.rodDefUp.ToString () + "%";
		hitValueLabel.text = "+" + param.rodHitUp.ToString () + "%";
		hpValueLabel.text = "+" + param.rodHpUp.ToString () + "%";
		spValueLabel.text = "+" + param.rodSpUp.ToString () + "%";
	}
	
	// Lance
	private void SetJobDetailLance()
	{
		// Reached with the key "Spear". The title, detail and values use lance and spear names.
		UserStatusModel.AddParameter param = m_PlayerModel.addParameter;
		titleLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_LANCE);
		detailLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_LANCE_DETAIL);
		weaponIcon.spriteName = "elm_lnc";
		atkValueLabel.text = "+" + param.spearAtkUp.ToString() + "%";
		defValueLabel.text = "+" + param.spearDefUp.ToString() + "%";
		hitValueLabel.text = "+" + param.spearHitUp.ToString() + "%";
		hpValueLabel.text = "+" + param.spearHpUp.ToString() + "%";
		spValueLabel.text = "+" + param.spearSpUp.ToString() + "%";
	}
	
	// Glove
	private void SetJobDetailGlove()
	{
		UserStatusModel.AddParameter param = m_PlayerModel.addParameter;
		titleLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_GLOVE);
		detailLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_GLOVE_DETAIL);
		weaponIcon.spriteName = "elm_glv";
		atkValueLabel.text = "+" + param.gloveAtkUp.ToString () + "%";
		defValueLabel.text = "+" + param.gloveDefUp.ToString () + "%";
		hitValueLabel.text = "+" + param.gloveHitUp.ToString () + "%";
		hpValueLabel.text = "+" + param.gloveHpUp.ToString () + "%";
		spValueLabel.text = "+" + param.gloveSpUp.ToString () + "%";
	}
	
	// Axe
	private void SetJobDetailAxe()
	{
		UserStatusModel.AddParameter param = m_PlayerModel.addParameter;
		titleLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_AXE);
		detailLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_AXE_DETAIL);
		weaponIcon.spriteName = "elm_axe";
		atkValueLabel.text = "+" + param.axeAtkUp.ToString () + "%";
		defValueLabel.text = "+" + param.axeDefUp.ToString () + "%";
		hitValueLabel.text = "+" + param.axeHitUp.ToString () + "%";
		hpValueLabel.text = "+" + param.axeHpUp.ToString () + "%";
		spValueLabel.text = "+" + param.axeSpUp.ToString () + "%";
	}
	
	// Arrow
	private void SetJobDetailArrow()
	{
		// Reached with the key "Bow". Its messages use the arrow names.
		UserStatusModel.AddParameter param = m_PlayerModel.addParameter;
		titleLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_ARROW);
		detailLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_ARROW_DETAIL);
		weaponIcon.spriteName = "elm_bow";
		atkValueLabel.text = "+" + param.bowAtkUp.ToString () + "%";
		defValueLabel.text = "+" + param.bowDefUp.ToString () + "%";
		hitValueLabel.text = "+" + param.bowHitUp.ToString () + "%";
		hpValueLabel.text = "+" + param.bowHpUp.ToString () + "%";
		spValueLabel.text = "+" + param.bowSpUp.ToString () + "%";
	}
	
	// DoubleSword
	private void SetJobDetailDoubleSword()
	{
		UserStatusModel.AddParameter param = m_PlayerModel.addParameter;
		titleLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_DOUBLESWORD);
		detailLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_DOUBLESWORD_DETAIL);
		weaponIcon.spriteName = "elm_wswd";
		atkValueLabel.text = "+" + param.wswordAtkUp.ToString () + "%";
		defValueLabel.text = "+" + param.wswordDefUp.ToString () + "%";
		hitValueLabel.text = "+" + param.wswordHitUp.ToString () + "%";
		hpValueLabel.text = "+" + param.wswordHpUp.ToString () + "%";
		spValueLabel.text = "+" + param.wswordSpUp.ToString () + "%";
	}
	
	// RiderLance
	private void SetJobDetailRiderLance()
	{
		// Reached with the key "RiderLance". Its messages use the dragon rider names and its
		// values the rider fields.
		UserStatusModel.AddParameter param = m_PlayerModel.addParameter;
		titleLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_DRAGONRIDER);
		detailLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_DRAGONRIDER_DETAIL);
		weaponIcon.spriteName = "elm_ride";
		atkValueLabel.text = "+" + param.riderAtkUp.ToString () + "%";
		defValueLabel.text = "+" + param.riderDefUp.ToString () + "%";
		hitValueLabel.text = "+" + param.riderHitUp.ToString () + "%";
		hpValueLabel.text = "+" + param.riderHpUp.ToString () + "%";
		spValueLabel.text = "+" + param.riderSpUp.ToString () + "%";
	}
	
	// Orb
	private void SetJobDetailOrb()
	{
		// Reached with the key "Orb". Its messages and values use the changer names.
		UserStatusModel.AddParameter param = m_PlayerModel.addParameter;
		titleLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_CHANGER);
		detailLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_CHANGER_DETAIL);
		weaponIcon.spriteName = "elm_change";
		atkValueLabel.text = "+" + param.changerAtkUp.ToString () + "%";
		defValueLabel.text = "+" + param.changerDefUp.ToString () + "%";
		hitValueLabel.text = "+" + param.changerHitUp.ToString () + "%";
		hpValueLabel.text = "+" + param.changerHpUp.ToString () + "%";
		spValueLabel.text = "+" + param.changerSpUp.ToString () + "%";
	}
	
	// Berserker
	private void SetJobDetailBerserker()
	{
		UserStatusModel.AddParameter param = m_PlayerModel.addParameter;
		titleLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_BERSERKER);
		detailLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_BERSERKER_DETAIL);
		weaponIcon.spriteName = "elm_lswd";
		atkValueLabel.text = "+" + param.berserkerAtkUp.ToString () + "%";
		defValueLabel.text = "+" + param.berserkerDefUp.ToString () + "%";
		hitValueLabel.text = "+" + param.berserkerHitUp.ToString () + "%";
		hpValueLabel.text = "+" + param.berserkerHpUp.ToString () + "%";
		spValueLabel.text = "+" + param.berserkerSpUp.ToString () + "%";
	}
	
	// RuneSaber
	private void SetJobDetailRuneSaber()
	{
		UserStatusModel.AddParameter param = m_PlayerModel.addParameter;
		titleLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_RUNESABER);
		detailLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_RUNESABER_DETAIL);
		weaponIcon.spriteName = "elm_rune";
		atkValueLabel.text = "+" + param.runesaberAtkUp.ToString () + "%";
		defValueLabel.text = "+" + param.runesaberDefUp.ToString () + "%";
		hitValueLabel.text = "+" + param.runesaberHitUp.ToString () + "%";
		hpValueLabel.text = "+" + param.runesaberHpUp.ToString () + "%";
		spValueLabel.text = "+" + param.runesaberSpUp.ToString () + "%";
	}
	
	// 属性効果値一覧
	private void SetupElementParamDetail() {
		// Label slot i shows addElement[i]: slot 1 is fire, 2 is water and 3 is thunder. The null
		// slots 0, 4 and 5 are skipped.
		UserStatusModel.AddParameter param = m_PlayerModel.addParameter;
		
		UILabel[] labelArr = new UILabel[6] { null, elementFireLabel, elementWaterLabel, elementThunderLabel, null, null };
		
		for (int i = 0; i < labelArr.Length; i++) {
			UILabel label = labelArr[i];	// elementStatusPanel以下の属性名ラベル
			if (label == null) {
				continue;
			}
			// A missing parameter, a missing list or a list too short for the slot shows "+0%".
			// With Count 3, slots 1 and 2 show values and slot 3 shows "+0%".
			if (param == null || param.addElement == null || param.addElement.Count <= i) {
				label.text = "+0%";
			} else {
				label.text = "+" + param.addElement[i].elemAtkUp.ToString() + "%";
			}
		}
	}
	
	// タグが指定する画面へ移行
	private void ChangeJobDetail(string jobName)
	{
		// Set before the slide begins, so the guard in OnButtonJobDetail blocks repeat taps for
		// the whole animation.
		currentJob = jobName;
		// x -600へ移動
		iTween.MoveTo(weaponAddParamObject, iTween.Hash(	"name", "move",
		                                                "x", -600,
		                                                "islocal", true,
		                                                "easeType", "easeInQuart",
		                                                "time", 0.25f,
		                                                "oncomplete", "OnCompleteChangeJob",
		                                                "oncompleteparams", jobName,
		                                                "oncompletetarget", this.gameObject));
	}
	// 画面がフェードした後の処理
	private void OnCompleteChangeJob(string job)
	{
		// The panel jumps to the far right, gets its new content and slides back to 0. The new
		// data therefore enters from the side opposite to where the old data left.
		Vector3 pos = weaponAddParamObject.transform.localPosition;
		pos.x = 600.0f;
		weaponAddParamObject.transform.localPosition = pos;
		SetJobDetailInfo(job);
		iTween.MoveTo(weaponAddParamObject, iTween.Hash("name", "move",
		                                                "x",0,
		                                                "islocal",true,
		                                                "easeType", "easeOutQuart",
		                                                "time",0.25f));
	}
	
	// タグが指定する画面へ移行
	private void ChangeCharatypeDetail(int id)
	{
		// Set before the slide begins, so taps on the same type are rejected during the animation.
		currentCharatypeId = id;
		// x -600へ移動
		iTween.MoveTo(charatypeAddParamObject, iTween.Hash(	"name", "move",
		                                                   "x", -600,
		                                                   "islocal", true,
		                                                   "easeType", "easeInQuart",
		                                                   "time", 0.25f,
		                                                   "oncomplete", "OnCompleteChangeCharaType",
		                                                   "oncompleteparams", id,
		                                                   "oncompletetarget", this.gameObject));
	}
	// 画面がフェードした後の処理
	private void OnCompleteChangeCharaType(int id)
	{
		// Jumps to x 600, refills the labels for this id and slides back to 0. TogglePanel also
		// calls this directly.
		Vector3 pos = charatypeAddParamObject.transform.localPosition;
		pos.x = 600.0f;
		charatypeAddParamObject.transform.localPosition = pos;
		SetCharaTypeDetailInfo(id);
		iTween.MoveTo(charatypeAddParamObject, iTween.Hash(	"name", "move",
		                                                   "x",0,
		                                                   "islocal",true,
		                                                   "easeType", "easeOutQuart",
		                                                   "time",0.25f));
	}
	
	
	private void OnButtonDetail() {
		// activeInHierarchy is false when a parent is inactive as well, so it reports only a
		// visible panel.
		if( brigateStatusPanel.activeInHierarchy ) return;
		ToggleButton(navButtonDetail);
		TogglePanel(brigateStatusPanel);
	}
	
	private void OnButtonJob() {
		if( jobStatusPanel.activeInHierarchy ) return;
		ToggleButton(navButtonWeapon);
		TogglePanel(jobStatusPanel);
	}
	
	private void OnButtonCharaType() {
		if( charaTypeStatusPanel.activeInHierarchy ) return;
		ToggleButton(navButtonTribe);
		TogglePanel(charaTypeStatusPanel);
	}
	
	private void OnButtonElement() {
		if( elementStatusPanel.activeInHierarchy ) return;
		ToggleButton(navButtonElement);
		TogglePanel(elementStatusPanel);
	}
	
	/// <summary>
	/// Only the given panel is active afterwards. Opening the weapon or type tab runs its
	/// completion step directly, so the panel slides in from x 600 with the current selection.
	/// </summary>
	private void TogglePanel(GameObject panelObject) {
		foreach(GameObject obj in m_PanelObjects) {
			obj.SetActive(obj == panelObject);
		}
		
		if( panelObject == jobStatusPanel ) {
			OnCompleteChangeJob(currentJob);
		}
		else if( panelObject == charaTypeStatusPanel ) {
			OnCompleteChangeCharaType(currentCharatypeId);
		}
	}
	
	/// <summary>
	/// The selected tab's button and collider are disabled so it cannot be pressed again, and all
	/// the others are enabled. Objects without a UIButton are skipped.
	/// </summary>
	private void ToggleButton(GameObject buttonObject) {
		foreach(GameObject obj in m_NavButtons) {
			UIButton button = obj.GetComponent<UIButton>();
			if( button == null ) {
				continue;
			}
			
			if( obj == buttonObject ) {
				button.collider.enabled = button.isEnabled = false;
			}
			else {
				button.collider.enabled = button.isEnabled = true;
			}
		}
	}
	
	/// <summary>
	/// 現在開放状態にある拠点施設ボーナスを割り出す。
	/// </summary>
	/// <returns>施設解放ボーナスリスト</returns>
	private List<TownMasterModel.BuildingBonus> GetActiveBuildingBonus() {
		// A bonus is active when, for every target, the matching built buildings plus keep entries
		// reach value1. For example, a target needing 2 of one building is met by one built and
		// one kept.
		List<TownMasterModel.BuildingBonus> activeBuildingBonus = new List<TownMasterModel.BuildingBonus>();
		List<TownModel.BuiltBuildingInfo> userBuildingList = Singleton<TownManager>.I.Data.userCityBuildingArr;
		List<TownModel.KeepInfo> keepList = Singleton<TownManager>.I.Data.keepList;
		
		foreach (TownMasterModel.BuildingBonus it1 in Singleton<GlobalDataManager>.I.townMaster.cityBuildingBonusMasterArr) {
			bool isOpen = true;
			foreach (TownMasterModel.BuildingTarget target in it1.targetBuildingIds) {
				int count = 0;
				count += userBuildingList.Count(o => o.bId == target.buildingId);
				count += keepList.Count(k => k.bId == target.buildingId);
				// The first unmet target ends the check. A bonus with no targets stays open.
				if (count < target.value1) {
					isOpen = false;
					break;
				}
			}
			
			if (isOpen) {
				activeBuildingBonus.Add(it1);
			}
		}
		return activeBuildingBonus;
	}
}
