/*
 * Drives a list screen where the player picks accessories as material to raise the combine
 * experience of the weapon held in CustomWeaponModel. Setup keeps only stock accessories with
 * positive giveExp, hands them to the base list, then clears the selection and refreshes the
 * labels, OK button and gauges. Each click in OnListItemClick toggles one accessory in
 * m_SelectAccessoriesList after checks on exploring or equipped units, the selection cap,
 * favorites and the level ceiling. Weapons set through SelectWeaponList count toward the same cap,
 * experience and cost. Closing plays an ease-out and, if favorites changed, sends that update
 * before m_OnClose fires.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_AccessoryCustomList : UI_AccessoryListBase
{
	/// <summary>
	/// Shared cap on selected accessories plus selected weapons; OnListItemClick refuses a new pick
	/// once their sum reaches it, and UpdateCustomPoint shows it as the denominator of the count
	/// label.
	/// </summary>
	private const int MAX_CUSTOM_NUM = 9;

	// UI
	private UILabel m_DescLabel;	
	private UILabel m_SelectCountLabel;
	private UILabel m_GoldLabel;
	private UITexture m_IconTexture;
	public System.Action m_OnSetupSelectAccessoryList = null;

	[SerializeField]
	protected GameObject m_ObjGauge;
	[SerializeField]
	private UI_WeaponEditList.CombineGauge[] m_CombineGauges;
	[SerializeField]
	protected UILabel m_LabelGauge;
	[SerializeField]
	protected UILabel m_LabelCombineCost;
	[SerializeField]
	protected UILabel m_LabelSelectNum;
	[SerializeField]
	protected UISprite m_SpriteMaterialText;

	// 合成素材アクセサリリスト（複数選択可能）
	private List<AccessoryModel.Param> m_SelectAccessoriesList = new List<AccessoryModel.Param>();

	// 画像
	private string m_LastIconPath = string.Empty;
	/// <summary>
	/// Weapon being customized; while it is null, UpdateCustomPoint hides the gauge and stops the
	/// fade tween, otherwise every gauge, label and ceiling check reads from it.
	/// </summary>
	private WeaponModel.Param m_TempCustomWeapon = null;
	/// <summary>
	/// Weapons picked as material outside this list; may be null, which every sum and count here
	/// treats as zero. ClearSelect drops it except on a storage switch.
	/// </summary>
	private List<WeaponModel.Param> m_SelectWeaponsList = null;

	/// <summary>
	/// Reused candidate buffer, rebuilt by InitMaterialAccessoryCandidate then
	/// GenerateMaterialCandidate on each Setup or storage switch.
	/// </summary>
	private List<AccessoryModel.Param> m_AccessoryMaterialCandidates = null;
	
	/// <summary>
	/// Dark brown for an affordable combine cost; UpdateCustomPoint switches the cost label to red
	/// otherwise.
	/// </summary>
	private Color defaultMoneyColor = new Color(0.317647070f, 0.137254909f, 0.0196078438f, 1);
	public List<AccessoryModel.Param> SelectAccessoriesList { get { return m_SelectAccessoriesList; } }
	public List<AccessoryModel.Param> AccessoryParamList{get{return m_AccessoryParamList;}}

	public WeaponModel.Param CustomWeaponModel{get{return m_TempCustomWeapon;} set{m_TempCustomWeapon = value;}}
	public List<WeaponModel.Param> SelectWeaponList{get{return m_SelectWeaponsList;} set{m_SelectWeaponsList = value;}}

	public override void Awake()
	{
		base.Awake();

		{
			var petitCharacter = this.gameObject.transform;
			// The description label is optional: if this child is missing, m_DescLabel stays null
			// and UpdateSelectCountLabel falls back to the name label. The three lookups below
			// assume their children exist.
			var labelDesc = petitCharacter.FindChild("Anchor AccessoryName/Sprite Name BG/Label Desc");
			if( null != labelDesc){
				m_DescLabel = labelDesc.GetComponent<UILabel>();	
			}
		}
		m_SelectCountLabel = gameObject.transform.FindChild ("Anchor AccessoryName/Sprite Name BG/Label Name").GetComponent<UILabel>();
		m_IconTexture = gameObject.transform.FindChild("Anchor Sprite/Accessory Sprite").GetComponent<UITexture>();
		m_GoldLabel = gameObject.transform.FindChild("Anchor Gold/Sprite Money/Sprite (fl_money)/Label Money").GetComponent<UILabel>();
	}

	//=====================================================================================
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();
		UnloadIconTexture();
	}

	protected override void UpdateSelectIcons()
	{
		base.UpdateSelectIcons();

		// Every row is first unmarked, then re-marked if its accessory is found in the selection
		// list, so rows from a rebuilt list match the kept selection.
		if (m_AccessoryItemList != null)
		{
			foreach (var listItem in m_AccessoryItemList)
			{
				listItem.OnSelect(false);
				foreach( var selectAccessory in m_SelectAccessoriesList){
					if (listItem.m_Accessory == selectAccessory)
					{
						listItem.OnSelect(true);
						break;
					}
				}
			}
		}
	}

	private void InitMaterialAccessoryCandidate()
	{
		// Created lazily and always emptied, so repeated Setup calls do not stack duplicate
		// candidates when GenerateMaterialCandidate appends.
		if (m_AccessoryMaterialCandidates == null) 
		{
			m_AccessoryMaterialCandidates = new List<AccessoryModel.Param> ();
		}
		m_AccessoryMaterialCandidates.Clear ();
	}

	private void GenerateMaterialCandidate()
	{
		// Only accessories that grant experience can be material; one with giveExp of 0 never
		// appears in this list.
		var candidates = StockAccessories.Where (a => a.giveExp>0 );
		m_AccessoryMaterialCandidates.AddRange (candidates);
	}

	//---------------------------------------------------
	// 開く
	//---------------------------------------------------
	public void Setup()
	{
		// リスト初期化
		m_CurrentListPageNum = 0;
		// The candidate list must exist before Setup(list) builds the rows, and ClearSelect runs
		// after it because it walks m_AccessoryItemList; InitGaugeUI resets gauges before
		// UpdateCustomPoint redraws them.
		InitMaterialAccessoryCandidate ();
		GenerateMaterialCandidate ();
		Setup(m_AccessoryMaterialCandidates);
		ClearSelect();
		InitGaugeUI ();

		UpdateOKButton();
		UpdateSelectCountLabel ();
		UpdateGoldLabel();
		UpdateAccessoryAddExpLabels ();
		UpdateCustomPoint ();
	}

	public void SwitchStorageAccessoryList()
	{
		// Unlike Setup, keeps the accessory and weapon selections across the rebuild and skips
		// InitGaugeUI, so only the icon, row marks, cursor and skill info are reset.
		m_CurrentListPageNum = 0;
		InitMaterialAccessoryCandidate ();
		GenerateMaterialCandidate ();
		Setup(m_AccessoryMaterialCandidates);
		ClearSelect(true);	// ストレージ切り替え時にリスト以外のクリア
		UpdateOKButton();
		UpdateSelectCountLabel ();
		UpdateGoldLabel();
		UpdateAccessoryAddExpLabels ();
		UpdateCustomPoint ();
		// 選択中のアクセは必ずストレージに保管するので
		UpdateSelectIcons();
	}

	/// <summary>
	/// 選択中のカスタマイズ対象のアクセサリー取得
	/// </summary>
	public List<AccessoryModel.Param> GetSelectedList()
	{
		// Returns the live list, so callers see and can change the same selection this screen
		// uses.
		return m_SelectAccessoriesList;
	}
	
	public void UpdateGoldLabel()
	{
		if( m_GoldLabel == null )
		{
			return;
		}
		// "#,0" adds thousands separators, e.g. 1234567 becomes "1,234,567".
		m_GoldLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.gold.ToString("#,0");
	}

	/// <summary> 選択数ラベル更新 </summary>
	private void UpdateSelectCountLabel()
	{
		// Three states: positive selected experience blanks both labels; none selected with a
		// description label puts the short hint there; none selected without it puts the prompt
		// into the name label.
		if (GetCombinePoint () > 0) {
			m_SelectCountLabel.text = string.Empty;
			if( null != m_DescLabel){
				m_DescLabel.text = string.Empty;
			}
		} else if( null != m_DescLabel ){
			m_DescLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.WEAPON_COMBINE_MATERIAL_MSG_SHORT_VER);// "以下のものを素材に選択可能";
			m_SelectCountLabel.text = string.Empty;
		} else {
			m_SelectCountLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.WEAPON_COMBINE_ACCESSORY_MSG);// "素材を選択してください";
		}
	}

	//=====================================================================================
	/// <summary>
	/// Clears the select.
	/// </summary>
	public void ClearSelect(bool isSwitchStorage = false)
	{
		UnloadIconTexture();

		// With isSwitchStorage true, both selections survive and only display state is reset.
		if( !isSwitchStorage ) m_SelectAccessoriesList.Clear();
		for(int i = 0; i < m_AccessoryItemList.Count; i++ )
		{
			UI_AccessoryListItem item = m_AccessoryItemList[i];
			item.OnSelect(false);
		}

		if( !isSwitchStorage ) m_SelectWeaponsList = null;

		m_SelectCursor.SetActive(false);

		// Passing null and 0 empties the skill info panel until the next click.
		UpdatePassiveSkillInfo(null, 0);
		UpdateSelectCountLabel();

		UpdateCustomPoint ();
	}

	private void UpdateAccessoryIconSprite(AccessoryModel.Param accessory)
	{
		if (m_IconTexture != null)
		{
			string path = accessory.GetImagePath();
			// Reloads only when the path changes, releasing the previous texture first so each
			// loaded path is unloaded once.
			if (m_LastIconPath != path)
			{
				if (m_LastIconPath != string.Empty)
				{
					UnloadIconTexture();
				}
				Singleton<ResourceManager>.I.LoadAsyncRequest(path, this,
					(asset) =>
					{
						this.m_IconTexture.mainTexture = asset.asset as Texture2D;
					}
				);
				// Recorded right away, before the async load completes, so a later change or
				// UnloadIconTexture targets this path even before the asset arrives.
				m_LastIconPath = path;
			}
		}
	}

	//---------------------------------------------------
	// ボタンのON、OFF
	//---------------------------------------------------
	public void UpdateOKButton()
	{
		// OK is enabled only when the selection yields positive experience; the sprite text swaps
		// with it.
		bool flag = GetCombinePoint () > 0;
		SetButtonOKEnableWithTextNoChange(flag);
		if (m_SpriteMaterialText != null) 
		{
			m_SpriteMaterialText.spriteName = flag ? "Text_DecideMaterial" : "Text_DecideMaterial2";
		}
	}

	//=====================================================================================
	/// <summary>
	/// Textureの読み込んだ画像を開放
	/// </summary>
	private void UnloadIconTexture()
	{
		// An empty path means nothing is loaded; the IsValid check skips the manager when it no
		// longer exists, as can happen when called from OnDestroy.
		if (m_LastIconPath != string.Empty)
		{
			m_IconTexture.mainTexture = null;
			if (Singleton<ResourceManager>.IsValid())
			{
				Singleton<ResourceManager>.I.Unload(m_LastIconPath, this);
			}
			m_LastIconPath = string.Empty;
		}
	}

	//---------------------------------------------------
	// 表示中のソート情報を返す
	//---------------------------------------------------
	protected override GlobalDataManager.CommonSaveData.AccessorySort getSortInfo()
	{
		// The storage and normal lists keep separate sort settings.
		if(IsStorage()){
			return (Singleton<GlobalDataManager>.I.m_CommonSaveData.accessorySorts.customStorage);
		}else{
			return (Singleton<GlobalDataManager>.I.m_CommonSaveData.accessorySorts.custom);
		}
	}

	public override void Resume()
	{
		base.Resume();
		// Clears the focused accessory, then fully resets; ClearSelect already refreshes the count
		// label and gauges, which the later calls repeat.
		m_TempAccessory = null;

		UnloadIconTexture();
		ClearSelect();
		UpdateOKButton();
		UpdateSelectCountLabel();
		UpdateGoldLabel();
		UpdateAccessoryAddExpLabels ();
		UpdateButtonFavorite ();
		UpdateCustomPoint ();
	}

	//=====================================================================================
	/// <summary>
	/// Reopens this instance.
	/// </summary>
	public void ReOpen()
	{
		// Resets the closing flag so buttons and Close work again, then plays the open animation
		// with an empty completion.
		m_IsClosing = false;
		StartCoroutine(OpenEaseInRoutine(() => 
		{
		}));
	}

	//---------------------------------------------------
	// ボタン押下
	//---------------------------------------------------
	public override void OnButton(GameObject buttonObj)
	{
		// Input is ignored while a common dialog is open or while the page moves or the list
		// closes, which prevents double triggers.
		if(Singleton<UIManager>.IsValid() && Singleton<UIManager>.I.CommonUI.IsOpenDialog()){
			return;
		}
		if (m_IsMovingPage || m_IsClosing)
		{
			return;
		}
		base.OnButton(buttonObj);

		switch (buttonObj.name)
		{
		// Cancel discards the selection before closing; Decide closes and leaves the selection for
		// the caller.
		case "Button Cancel":
			ClearSelect();
			Close();
			break;

		case "Button Decide":
			Close();
			break;

		case "Button Favorite":
		{
			// Favoriting a selected accessory removes it from the selection and unmarks its row,
			// matched by uaId, because favorites cannot be picked as material; the break right
			// after Remove stops the foreach from continuing over the changed list.
			AccessoryModel.Param item = SetFavorite(true);
			if (item != null)
			{
				foreach (var mupAcc in m_SelectAccessoriesList)
				{
					if( mupAcc.uaId == item.uaId )
					{
						m_SelectAccessoriesList.Remove(mupAcc);
						break;
					}
				}
				foreach (UI_AccessoryListItem listItem in m_AccessoryItemList)
				{
					if (listItem.m_Accessory.uaId == item.uaId)
					{
						listItem.OnSelect(false);
						break;
					}
				}
				UpadateGaugeView();
			}
		}
		break;

		case "Button UnFavorite":
			SetFavorite(false);
			break;

		case "Button Weapon":
			SwitchWeaponEvent();
			break;

		case "Button Storage":
			// Storage first checks availability and opens the lock dialog if needed; Armory
			// switches back without that check.
			if( !UI_Inn.IsEnableStorage() ){
				UI_Inn.OpenLockStorageDialog();
			}else{
				SwitchStorageEvent();
			}
			break;

		case "Button Armory":
			SwitchStorageEvent();
			break;
		}
	}

	//=====================================================================================
	/// <summary>
	/// Close this instance.
	/// </summary>
	public override void Close()
	{
		base.Close ();

		// m_IsClosing stops repeated close animations, though base.Close runs on every call before
		// this check.
		if (m_IsClosing)
		{
			return;
		}
		m_IsClosing = true;

		// After the ease-out, a pending favorite change is sent first with closeFunc as its
		// completion, so m_OnClose fires only after that request; otherwise it fires at once.
		System.Action func = () =>
		{
			System.Action closeFunc = () =>
			{
				if (m_OnClose != null)
				{
					m_OnClose(null);
				}
			};
			// お気に入り変更を通知
			if (m_HasUpdateFavorite)
			{
				RequestAccessoryUpdateFavorite(closeFunc);
			}
			else
			{
				closeFunc();
			}
		};
		StartCoroutine(CloseEaseOutRoutine(func));
	}

	
	//---------------------------------------------------
	// 武器切替を通知
	//---------------------------------------------------
	private void SwitchWeaponEvent()
	{
		// お気に入り変更を通知
		if (m_HasUpdateFavorite)
		{
			// Same ordering as Close: pending favorite changes are sent before the weapon switch
			// callback runs.
			RequestAccessoryUpdateFavorite(m_OnSwitchWeapon);
		}
		else
		{
			m_OnSwitchWeapon();
		}
	}

	//---------------------------------------------------
	// ストレージ切替を通知
	//---------------------------------------------------
	private void SwitchStorageEvent()
	{
		// お気に入り変更を通知
		if (m_HasUpdateFavorite)
		{
			RequestAccessoryUpdateFavorite(m_OnSwitchStorage);
		}
		else if (m_OnSwitchStorage != null)
		{
			m_OnSwitchStorage();
		}
	}

	//---------------------------------------------------
	// レアアクセサリかどうかチェック
	//---------------------------------------------------
	void ProcessCheckRare()
	{
		// Closes at once when nothing, or nothing with rar of 3 or more, is selected; otherwise
		// shows a Yes/No warning and only Yes closes. With rarities 1, 2 and 3 selected, one item
		// qualifies and the dialog opens.
		if ((m_SelectAccessoriesList == null) || (m_SelectAccessoriesList.Count <= 0))
		{
			Close();
			return;
		}

		var list = m_SelectAccessoriesList.Where(x => x.rar >= 3).ToList();
		if (list.Count <= 0)
		{
			Close();
			return;
		}

		// Star3からはレアアクセサリ警告表示
		string msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_WARN_CUSTOM_RARE);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (sel) =>
		{
			if (sel == Dialog.Result.No)
			{
				// キャンセル
				return;
			}
			Close();
		}, false);
	}

	private void InitGaugeUI()
	{
		for (int i = 0, cnt = m_CombineGauges.Length; i < cnt; ++i)
		{
			// Returns each gauge to its initial state.
			m_CombineGauges [i].Init ();
		}
	}

	private void UpdateCustomPoint(bool isImmediate = false)
	{
		// One name both starts and stops the looping fade; the IsRunningByName check keeps each
		// refresh from stacking another tween.
		string name = "updatefade";
		if( m_TempCustomWeapon == null)
		{
			if (m_ObjGauge != null)
			{
				m_ObjGauge.gameObject.SetActive (false);
			}
			iTween.StopByName (gameObject, name);
			return;
		}

		if( !iTween.IsRunningByName(gameObject, name) )
		{
			// Ping-pongs 0.7 to 1.0 every 0.5 seconds, calling UpdateFade by its method name with
			// each value.
			iTween.ValueTo (gameObject, iTween.Hash (
				"name", name,
				"from", 0.7f,
				"to", 1.0f,
				"time", 0.5f,
				"looptype", iTween.LoopType.pingPong,
				"onupdate", "UpdateFade"
			));
		}

		int addPoint = GetCombinePoint ();
		int cost = GetCombineCost ();

		if (addPoint == 0)
		{
			// No selected experience resets the gauges rather than leaving an old preview.
			InitGaugeUI ();
		}

		if (m_ObjGauge != null)
		{
			m_ObjGauge.gameObject.SetActive (addPoint > 0);
		}

		int nowExp = m_TempCustomWeapon.GetCurrentCombineExp () + addPoint;
		int nowLv = m_TempCustomWeapon.GetCurrentCombineLv ();
		int afterLv = m_TempCustomWeapon.GetExpectedCombineLv (nowExp);
		int maxCombineLv = m_TempCustomWeapon.GetMaxCombineLv ();

		float diff = 0.0f;

		for (int i = 0, cnt = m_CombineGauges.Length; i < cnt; ++i)
		{
			var item = m_CombineGauges [i];
			// Gauge i stands for combine level i+1 and is shown only above the current level, up
			// to one past the expected level, within the maximum. With nowLv 2, afterLv 3, max 5
			// and five gauges: levels 1 and 2 are hidden, 3 and 4 shown, 5 hidden since it exceeds
			// afterLv+1.
			int tnum = i + 1;
			
			if (nowLv >= tnum || tnum > afterLv + 1 || tnum > maxCombineLv)
			{
				item.SetActive (false);
				continue;
			}

			float gaugeValueBefore = m_TempCustomWeapon.CalcCombineExpGaugeValue (tnum, 0);
			float gaugeValueAfter = m_TempCustomWeapon.CalcCombineExpGaugeValue (tnum, addPoint);

			item.SetActive (true);
			item.SetGaugeValueBefore (gaugeValueBefore);
			// diff is passed by ref through the gauges in order, so each gauge's result can depend
			// on the ones before it.
			item.SetGaugeValueAfter (gaugeValueAfter, isImmediate, ref diff);
		}

		if (m_LabelGauge != null)
		{
			// Experience still needed for the next level, floored at zero.
			int disp = Mathf.Max (m_TempCustomWeapon.GetNextCombineExp (nowExp) - nowExp, 0);
			m_LabelGauge.text = disp.ToString ("#,0");
		}

		if (m_LabelCombineCost != null)
		{
			m_LabelCombineCost.text = cost.ToString ("#,0");
			// Red when the cost exceeds status.money; the gold label elsewhere reads status.gold.
			m_LabelCombineCost.color = cost <= Singleton<GlobalDataManager>.I.m_Player.status.money ? defaultMoneyColor : Color.red;
		}

		if (m_LabelSelectNum != null)
		{
			// Counts accessories plus weapons, e.g. 3 accessories and 2 weapons show "5/9".
			int cnt = m_SelectAccessoriesList.Count;
			if (m_SelectWeaponsList != null && m_SelectWeaponsList.Count > 0)
			{
				cnt += m_SelectWeaponsList.Count;
			}

			m_LabelSelectNum.text = string.Format ("{0}/{1}", cnt, MAX_CUSTOM_NUM);
		}
	}

	// fade
	private void UpdateFade(float val)
	{
		// Fans the tween value out to every gauge.
		for (int i = 0, cnt = m_CombineGauges.Length; i < cnt; ++i)
		{
			var item = m_CombineGauges [i];
			item.UpdateFade (val);
		}
	}

	private int GetCombinePoint()
	{
		// Sums giveExp over selected accessories and weapons; null or empty lists add nothing.
		// Accessories giving 100 and 250 plus a weapon giving 50 yield 400.
		int addPoint = 0;
		if (m_SelectAccessoriesList != null && m_SelectAccessoriesList.Count > 0)
		{
			m_SelectAccessoriesList.ForEach (a => {
				addPoint += a.giveExp;
			});
		}
		if (m_SelectWeaponsList != null && m_SelectWeaponsList.Count > 0) 
		{
			m_SelectWeaponsList.ForEach (w => {
				addPoint += w.giveExp;
			});
		}
		return addPoint;
	}

	private int GetCombineCost()
	{
		// Same summation as GetCombinePoint, over combineCost.
		int cost = 0;
		if (m_SelectAccessoriesList != null && m_SelectAccessoriesList.Count > 0)
		{
			m_SelectAccessoriesList.ForEach (a => {
				cost += a.combineCost;
			});
		}
		if (m_SelectWeaponsList != null && m_SelectWeaponsList.Count > 0) 
		{
			m_SelectWeaponsList.ForEach (w => {
				cost += w.combineCost;
			});
		}
		return cost;
	}

	#region public

	public void UpadateGaugeView(bool isImmediate = false)
	{
		// Entry point for outside changes such as a new weapon list; isImmediate is passed through
		// to the gauges.
		UpdateOKButton ();
		UpdateSelectCountLabel ();

		UpdateCustomPoint (isImmediate);
	}

	public void SetSelectMaterialAccessories(List<string> accessoryIds)
	{
		// ClearSelect also drops the weapon list. Each id takes the first model in m_Accessories
		// with that uaId; unknown ids are skipped, and cap, favorite and ceiling checks are not
		// applied. Only row marks are refreshed here.
		ClearSelect ();

		for (int i = 0; i < accessoryIds.Count; ++i) {
			for (int j = 0; j < m_Accessories.Count; ++j) {
				var model = m_Accessories [j];
				if (model != null && model.uaId == accessoryIds [i]) {
					m_SelectAccessoriesList.Add (model);
					break;
				}
			}
		}

		UpdateSelectIcons ();
	}

	#endregion public

	/// <summary>
	/// リスト選択時の挙動
	/// </summary>
	/// <param name="item">Item.</param>
	private void OnListItemClick(UI_AccessoryListItem item)
	{
		// Cursor, skill info, icon, focus, favorite button and gauges update on every click, even
		// when the pick is then refused.
		if (!m_SelectCursor.activeSelf)
		{
			m_SelectCursor.SetActive(true);
		}
		m_SelectCursor.transform.localPosition = item.transform.localPosition;

		UpdatePassiveSkillInfo(item.m_Accessory, 0);

		UpdateAccessoryIconSprite(item.m_Accessory);

		m_TempAccessory = item.m_Accessory;

		UpdateButtonFavorite();

		UpdateCustomPoint ();

		if (m_SelectAccessoriesList.Contains(item.m_Accessory))
		{
			m_SelectAccessoriesList.Remove(item.m_Accessory);
			item.OnSelect(false);
		}
		else
		{
			// A unit on exploration blocks the pick outright; an equipped unit gets a confirmation
			// whose Yes calls UnEquipAccessory without adding the accessory here, and both paths
			// return before the refresh below.
			if (item.m_EquipedUnit != null && item.m_EquipedUnit.Card.IsInExplore)
			{
				string errorMsg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_DISABLE_WEAPON_EXPLORE_CARD);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, errorMsg, null);
				return;
			}
			else if (item.m_EquipedUnit != null)
			{
				//装備しているキャラがいる場合には確認ダイアログを表示する
				string msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_COMBINE_WARN_EQUIP), item.m_EquipedUnit.Name);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (ans) =>
				{
					if (ans == Dialog.Result.Yes)
					{
						UnEquipAccessory(item.m_EquipedUnit, item);
					}
				});
				return;
			}
			else
			{
				// Checks run in order: cap, favorite, level ceiling. The ceiling tests experience
				// already selected, before this item, so the pick that crosses the maximum is
				// allowed and later ones are refused.
				int cusNum = (m_SelectWeaponsList == null) ? 0 : m_SelectWeaponsList.Count;
				if ((m_SelectAccessoriesList.Count + cusNum) >= MAX_CUSTOM_NUM)
				{
					string msg = string.Format (Singleton<MessageManager>.I.GetMessage (Message.Common_msg.ACCESSORY_COMBINE_WARN_MULTI_LIMIT), MAX_CUSTOM_NUM);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, null);
					return;
				} else if (item.m_Accessory.favorite) {
					string msg = string.Format (Singleton<MessageManager>.I.GetMessage (Message.Common_msg.ACCESSORY_COMBINE_WARN_FAVARITE));
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, null);
					return;
				} else if (m_TempCustomWeapon.WillBeMaxCombineLv (GetCombinePoint ())) {
					// 追加の経験値を计算する为素材を選択不能にする
					string msg = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.WEAPON_CUSTOM_WARN_EXP_LIMIT2);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, null);
					return;
				} else {
					m_SelectAccessoriesList.Add(item.m_Accessory);
					item.OnSelect(true);
				}
			}
		}
		// Refresh after the toggle; the earlier UpdateCustomPoint ran before the selection
		// changed.
		UpdateSelectCountLabel();
		UpdateOKButton();
		UpdateCustomPoint ();
	}
}
