/*
 * Drives the enhance confirmation panel for one weapon. Assigning m_Weapon starts an async load of
 * its 3D model, plus a second model for DoubleSword, which Update then spins. Open resets the
 * level-up count and calls UpdateWeaponParam. That method fills the before/after stat labels, the
 * gold cost and the button states from the weapon and from mNextLevelDataList. The target level
 * (current level plus count) picks the "after" entry from that list, and the list's cMoney values
 * are summed for the cost. The weapon must be assigned before Open, and the list filled, for the
 * after stats and cost to appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class UI_WeaponEnhanceDetail : MonoBehaviour
{
	[SerializeField]
	private GameObject m_WeaponObjectParent;

	[SerializeField]
	private GameObject m_PlaceInfo;
	[SerializeField]
	private GameObject m_PlaceMaterial;
	[SerializeField]
	private GameObject m_PlaceCompoCounter;

	[SerializeField]
	private UIButton m_ButtonOK;
	[SerializeField]
	private UIButton m_ButtonOKDisable;
	[SerializeField]
	private UIButton m_ButtonBack;
	[SerializeField]
	private UIButton m_ButtonBackArrow;

	[SerializeField]
	private UILabel m_LabelQuestion;

	[SerializeField]
	private UILabel m_LabelName;
	[SerializeField]
	private UILabel m_LabelLevel;
	[SerializeField]
	private UILabel m_LabelLevelAfter;
	[SerializeField]
	private UILabel m_LabelAtk;
	[SerializeField]
	private UILabel m_LabelDef;
	[SerializeField]
	private UILabel m_LabelHit;
	[SerializeField]
	private UILabel m_LabelAgi;
	[SerializeField]
	private UILabel m_LabelElm;
	[SerializeField]
	private UILabel m_LabelBad;
	[SerializeField]
	private UILabel m_LabelAtkAfter;
	[SerializeField]
	private UILabel m_LabelDefAfter;
	[SerializeField]
	private UILabel m_LabelHitAfter;
	[SerializeField]
	private UILabel m_LabelAgiAfter;
	[SerializeField]
	private UILabel m_LabelElmAfter;
	[SerializeField]
	private UILabel m_LabelBadAfter;
	[SerializeField]
	private UISprite m_SpriteElm;
	[SerializeField]
	private UISprite m_SpriteBad;
	[SerializeField]
	private UISprite m_SpriteElmName;
	[SerializeField]
	private UISprite m_SpriteBadName;

	[SerializeField]
	private UILabel m_LabelCostGold;
	[SerializeField]
	private UILabel m_LabelOwnsGold;

	[SerializeField]
	private UILabel m_LabelCostItemNothing;

	[SerializeField]
	private Color m_ColorDefault;
	[SerializeField]
	private Color m_ColorImprove;
	[SerializeField]
	private TweenColor m_TweenWarnCost;
	[SerializeField]
	private TweenColor m_TweenWarnLevel;
	[SerializeField]
	private List<UISprite> m_SpriteRarity;

	[SerializeField]
	private UIButton m_ButtonLevelP;
	[SerializeField]
	private UIButton m_ButtonLevelM;
	[SerializeField]
	private UILabel m_LabelTargetLevel;

	[SerializeField]
	private UILabel m_LabelCompoDisable;

	/// <summary>
	/// Called with this panel and true for either OK button (enabled or disabled), or false for
	/// either back button; while null, those clicks do nothing.
	/// </summary>
	public Action<UI_WeaponEnhanceDetail, bool> m_OnButton = null;

	/// <summary>
	/// Result of the last gold check in UpdateWeaponParam; false until the first update.
	/// </summary>
	private bool _m_EnoughGold = false;

	private WeaponModel.Param _m_Weapon = null;
	private UI_Finger m_Finger = null;

	/// <summary>
	/// Per-level data. The entry whose level equals the target gives the after stats, and entries
	/// from the current level up to, but not including, the target are summed for the cost.
	/// </summary>
	public List<DeckGetCompoWeaponDataModel.NextLevelParam> mNextLevelDataList = new List<DeckGetCompoWeaponDataModel.NextLevelParam>() {};

	private int _m_LevelUpCount = 1;

	public bool mEnoughGold {
		get { return _m_EnoughGold; }
	}

	/// <summary>
	/// Dereferences _m_Weapon, so a weapon must be assigned before this or anything using it is
	/// read.
	/// </summary>
	public bool mEnoughLevel {
		get { return _m_Weapon.level < _m_Weapon.levelMax; }
	}

	public bool mEnoughCost {
		get { return (_m_EnoughGold && mEnoughLevel); }
	}

	public int m_LevelUpCount {
		get { return _m_LevelUpCount; }
		set {
			var currentLevel = (m_Weapon == null) ? 1 : m_Weapon.level;
			var maxLevel = (m_Weapon == null) ? 1 : m_Weapon.levelMax;
			// Example: level 10, levelMax 15. Setting 8 gives 5, and setting 0 gives 1. At 15/15
			// both bounds are 0, so the count becomes 0.
			_m_LevelUpCount = Mathf.Clamp(value, (mEnoughLevel) ? 1 : 0, maxLevel - currentLevel);
		}
	}


	public int m_TargetLevel {
		get {
			var currentLevel = (m_Weapon == null) ? 1 : m_Weapon.level;
			// Example: level 10 with count 3 gives 13.
			return currentLevel + m_LevelUpCount;
		}
	}

	public DeckGetCompoWeaponDataModel.NextLevelParam mTargetLevelData {
		get {
			int targetLevel = m_TargetLevel;
			// Find returns the first entry with that level, or null when none matches. On null,
			// UpdateWeaponParam keeps the before values in the default colour.
			return mNextLevelDataList.Find((DeckGetCompoWeaponDataModel.NextLevelParam levelData) => levelData.level == targetLevel);
		}
	}

	public WeaponModel.Param m_Weapon {
		get { return _m_Weapon; }
		set {
			_m_Weapon = value;
			// The reload returns early when the new model path equals the last one loaded.
			LoadWeaponObject();
		}
	}

	/// <summary>
	/// Replaces any existing finger with a new prefab instance placed at the parent's origin with
	/// unit scale.
	/// </summary>
	private UI_Finger CreateFinger(GameObject parent)
	{
		DestroyFinger();

		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		obj.transform.parent = parent.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		m_Finger = obj.GetComponent<UI_Finger>();

		return m_Finger;
	}

	private void DestroyFinger()
	{
		if ((m_Finger != null))
		{
			Destroy(m_Finger.gameObject);
			m_Finger = null;
		}
	}

	private void OnDisable()
	{
		if (m_WeaponObject != null) {
			Destroy(m_WeaponObject);
			m_WeaponObject = null;
		}

		if (m_WeaponObjectSub != null) {
			Destroy(m_WeaponObjectSub);
			m_WeaponObjectSub = null;
		}

		// Clearing the remembered path makes a later assignment of the same weapon reload the
		// model after re-enabling.
		m_LastPathMain = string.Empty;
	}

	private void OnDestroy()
	{
		if (m_WeaponObject != null) {
			Destroy(m_WeaponObject);
			m_WeaponObject = null;
		}

		if (m_WeaponObjectSub != null) {
			Destroy(m_WeaponObjectSub);
			m_WeaponObjectSub = null;
		}

		m_LastPathMain = string.Empty;
	}

	private GameObject m_WeaponObject = null;
	private GameObject m_WeaponObjectSub = null;
	/// <summary>
	/// Set only after a main model has been placed, so a failed or skipped load leaves the next
	/// request free to retry.
	/// </summary>
	private string m_LastPathMain = string.Empty;
	private void LoadWeaponObject()
	{
		if (m_Weapon == null) {
			return;
		}

		// Passing true instead asks for the second model used by DoubleSword.
		var path_main = WeaponModel.GetModelPath(m_Weapon.appearanceId, false);

		// lack of data, so we CANNOT load data...
		if (path_main == null)
			return;

		// No weapon, no reloading. if the path is the same as last time, no reloading.
		if (m_LastPathMain == path_main)
			return;

		// Main and sub paths go into one request so both assets arrive in the same callback.
		var path_list = new List<string>();
		path_list.Add(path_main);

		string path_sub = null;
		switch (m_Weapon.WeaponType)
		{
		case Refer.WeaponType.DoubleSword:
			path_sub = WeaponModel.GetModelPath(m_Weapon.appearanceId, true);
			// lack of data, so we CANNOT load data...
			if (path_sub == null)
				return;
			path_list.Add(path_sub);
			break;

		default:
			break;
		}

		// get rid of them all to prevent effects from overlapping,
		// because we use one WCAT layer for all over the world.
		if (m_WeaponObject != null)
		{
			Destroy(m_WeaponObject);
			m_WeaponObject = null;
		}
		if (m_WeaponObjectSub != null)
		{
			Destroy(m_WeaponObjectSub);
			m_WeaponObjectSub = null;
		}

		// Models are destroyed again inside the callback because an earlier overlapping request
		// may have placed one after the destroy above ran.
		ResourceManager.I.LoadAsyncRequest(path_list, this, (AssetsModel assets) =>
		{
			// if weapon enhance detail is destroyed before build is done...
			if (this == null)
				return;

			// load failed
			if (assets.Error != App.Network.Error.NONE)
				return;

			if (m_WeaponObject != null)
			{
				Destroy(m_WeaponObject);
				m_WeaponObject = null;
			}
			if (m_WeaponObjectSub != null)
			{
				Destroy(m_WeaponObjectSub);
				m_WeaponObjectSub = null;
			}

			if (m_WeaponObjectParent == null)
				return;

			UnityEngine.Object after_asset = assets.results[path_main].asset;
			if (after_asset == null)
				return;

			m_WeaponObject = Instantiate(after_asset) as GameObject;
			m_WeaponObject.transform.parent = m_WeaponObjectParent.transform;
			Util.SetLayerInChildren(m_WeaponObject.transform, "WCAT_UI");
			// The tables are indexed by WeaponType minus 1, so a type whose int value is 1 reads
			// index 0.
			m_WeaponObject.transform.localPosition = DataTableList.WeaponEnhanceDetailTables.WeaponPositionTable[(int)m_Weapon.WeaponType - 1];
			m_WeaponObject.transform.localScale    = DataTableList.WeaponEnhanceDetailTables.WeaponScaleTable   [(int)m_Weapon.WeaponType - 1];
			m_WeaponObject.transform.localRotation = DataTableList.WeaponEnhanceDetailTables.WeaponRotationTable[(int)m_Weapon.WeaponType - 1];
			// Recorded before the sub model is handled, so a null sub asset still leaves the main
			// model shown and its path counted as loaded.
			m_LastPathMain = path_main;

			switch (m_Weapon.WeaponType)
			{
			case Refer.WeaponType.DoubleSword:
				UnityEngine.Object after_asset_sub = assets.results[path_sub].asset;
				if (after_asset_sub == null)
					return;

				m_WeaponObjectSub = Instantiate(after_asset_sub) as GameObject;
				m_WeaponObjectSub.transform.parent = m_WeaponObjectParent.transform;
				Util.SetLayerInChildren(m_WeaponObjectSub.transform, "WCAT_UI");
				m_WeaponObjectSub.transform.localPosition = DataTableList.WeaponEnhanceDetailTables.SubWeaponPositionTable[(int)m_Weapon.WeaponType - 1];
				m_WeaponObjectSub.transform.localScale    = DataTableList.WeaponEnhanceDetailTables.SubWeaponScaleTable   [(int)m_Weapon.WeaponType - 1];
				m_WeaponObjectSub.transform.localRotation = DataTableList.WeaponEnhanceDetailTables.SubWeaponRotationTable[(int)m_Weapon.WeaponType - 1];
				break;

			default:
				break;
			}

		});
	}

	public void Open()
	{
		// Starts at one level up, or at 0 when the weapon is already at levelMax.
		m_LevelUpCount = (mEnoughLevel) ? 1 : 0;

		UpdateWeaponParam();

		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial())
		{
			CreateFinger(m_ButtonOK.gameObject);
		}
	}

	/// <summary>
	/// Rebuilds the whole panel in this order: name and level, rarity stars, before/after stats,
	/// element and bad status, gold cost, then button and section visibility. Called on Open and
	/// after each count change.
	/// </summary>
	private void UpdateWeaponParam()
	{
		m_LabelName.text = _m_Weapon.name;
		m_LabelLevel.text = string.Format("Lv. {0}", _m_Weapon.level);

		if (!mEnoughLevel) {
			// Only ever enabled here; nothing in this class turns the level warning back off.
			m_TweenWarnLevel.enabled = true;
		}


		// Each star is shown when its index is below rarity; with 5 sprites and rarity 3, the
		// first three show.
		foreach(var s in m_SpriteRarity .Select((v, i) => new { v, i }))
		{
			s.v.spriteName = _m_Weapon.GetRarityStarSpriteName(false);
			s.v.gameObject.SetActive(s.i < _m_Weapon.rarity);
		}

		string header = "";
		// Padding placed before the "none" texts when the weapon lacks element damage or bad
		// status.
		string nothing = "        ";

		m_LabelLevelAfter.text = _m_Weapon.level.ToString();
		m_LabelLevelAfter.color = m_ColorDefault;

		{
			// 作った石の強化分は引く(元の値を表示したいので)
			int atk_edited = _m_Weapon.atk - _m_Weapon.EnhanceAtk;
			int def_edited = _m_Weapon.def - _m_Weapon.EnhanceDef;
			int hit_edited = _m_Weapon.hit - _m_Weapon.EnhanceHit;

			// 以下は別枠っぽいので？
			int elemAtk_edited = _m_Weapon.elemAtk - _m_Weapon.EnhanceElemAtk;

			// Before and after labels start with the same text; the after labels are overwritten
			// below when target data exists.
			m_LabelAtkAfter.text = m_LabelAtk.text = atk_edited.ToString("#,0");
			m_LabelDefAfter.text = m_LabelDef.text = def_edited.ToString("#,0");
			m_LabelHitAfter.text = m_LabelHit.text = hit_edited.ToString("#,0");
			m_LabelAgiAfter.text = m_LabelAgi.text = _m_Weapon.agi.ToString("#,0");
			m_LabelElmAfter.text = m_LabelElm.text = elemAtk_edited.ToString("#,0");
			m_LabelBadAfter.text = m_LabelBad.text = string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), _m_Weapon.statLv);

			if (mTargetLevelData != null)
			{
				m_LabelLevelAfter.text = mTargetLevelData.level.ToString();

				m_LabelAtkAfter.text = mTargetLevelData.atk.ToString("#,0");
				// Highlighted only when the target value exceeds the displayed base value.
				// Example: base 120 and target 125 gives the improve colour; 125 and 125 stays
				// default.
				m_LabelAtkAfter.color = atk_edited >= mTargetLevelData.atk ? m_ColorDefault : m_ColorImprove;

				m_LabelDefAfter.text = mTargetLevelData.def.ToString("#,0");
				m_LabelDefAfter.color = def_edited >= mTargetLevelData.def ? m_ColorDefault : m_ColorImprove;

				m_LabelHitAfter.text = mTargetLevelData.hit.ToString("#,0");
				m_LabelHitAfter.color = hit_edited >= mTargetLevelData.hit ? m_ColorDefault : m_ColorImprove;

				m_LabelAgiAfter.text = mTargetLevelData.agi.ToString("#,0");
				m_LabelAgiAfter.color = _m_Weapon.agi >= mTargetLevelData.agi ? m_ColorDefault : m_ColorImprove;

				// Element and bad-status after labels copy the current before text, so they never
				// show a change.
				m_LabelElmAfter.text = m_LabelElm.text;
				m_LabelElmAfter.color = m_ColorDefault;

				m_LabelBadAfter.text = m_LabelBad.text;
				m_LabelBadAfter.color = m_ColorDefault;
			}
			else
			{
				m_LabelAtkAfter.color = m_ColorDefault;
				m_LabelDefAfter.color = m_ColorDefault;
				m_LabelHitAfter.color = m_ColorDefault;
				m_LabelAgiAfter.color = m_ColorDefault;
				m_LabelElmAfter.color = m_ColorDefault;
				m_LabelBadAfter.color = m_ColorDefault;
			}

			if (_m_Weapon.HasElementDamage())
			{
				// header is empty, so this writes the same formatted value again; only the sprite
				// and visibility differ from the else branch.
				m_LabelElm.text = header + elemAtk_edited.ToString("#,0");
				m_SpriteElmName.spriteName = _m_Weapon.GetSpriteElementName();
				m_LabelElmAfter.gameObject.SetActive(true);
				m_SpriteElm.gameObject.SetActive(true);
			}
			else
			{
				m_LabelElm.text = nothing + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE);
				m_LabelElmAfter.gameObject.SetActive(false);
				m_SpriteElm.gameObject.SetActive(false);
			}

			if (_m_Weapon.HasBadStatus())
			{
				m_LabelBad.text = string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), _m_Weapon.statLv);
				m_SpriteBadName.spriteName = _m_Weapon.GetSpriteBadStatusName();
				m_LabelBadAfter.gameObject.SetActive(true);
				m_SpriteBad.gameObject.SetActive(true);
			}
			else
			{
				m_LabelBad.text = nothing + _m_Weapon.GetBadStatusName();
				m_LabelBadAfter.gameObject.SetActive(false);
				m_SpriteBad.gameObject.SetActive(false);
			}

			var own_gold = GlobalDataManager.I.m_Player.status.gold;
			// Example: level 10 with target 13 sums cMoney for entries 10, 11 and 12. With count 0
			// at max level, nothing matches and the cost is 0.
			int cost_gold = this.mNextLevelDataList
				.Where(levelData => {
					return _m_Weapon.level <= levelData.level && levelData.level < m_TargetLevel;
				})
				.Sum(levelData => levelData.cMoney);

			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial())
			{
				// During the enhance tutorial the cost is forced to 0, so enough_gold is true for
				// any owned amount of 0 or more.
				cost_gold = 0;
			}

			bool enough_gold = own_gold >= cost_gold;
			if (!mEnoughLevel)
			{
				// At max level the cost shows "-" and the warn tween and cost colour are left as
				// they were.
				m_LabelCostGold.text = string.Format("-");
				m_LabelOwnsGold.text = string.Format("{0:#,0}", own_gold);
			}
			else
			{
				m_LabelCostGold.text = string.Format("{0:#,0}", cost_gold);
				m_LabelOwnsGold.text = string.Format("{0:#,0}", own_gold);
				if (enough_gold)
				{
					// The improve colour is set here but not reset in the else branch; the warning
					// tween marks the shortfall instead.
					m_LabelCostGold.color = m_ColorImprove;
					m_TweenWarnCost.enabled = false;
				}
				else
				{
					m_TweenWarnCost.enabled = true;
				}
			}
			_m_EnoughGold = enough_gold;

			m_LabelQuestion.gameObject.SetActive(mEnoughLevel);
			// Exactly one of the two OK buttons is visible below max level; both are hidden at max
			// level, where only the back arrow shows.
			m_ButtonOK.gameObject.SetActive(mEnoughLevel && enough_gold);
			m_ButtonOKDisable.gameObject.SetActive(mEnoughLevel && !enough_gold );
			m_ButtonBackArrow.gameObject.SetActive(!mEnoughLevel);
			m_ButtonBack.gameObject.SetActive(mEnoughLevel);

			m_PlaceMaterial.SetActive   (mEnoughLevel);
			m_PlaceCompoCounter.SetActive(mEnoughLevel);

			m_LabelCompoDisable.gameObject.SetActive(!mEnoughLevel);

			if (mEnoughLevel) {
				m_LabelTargetLevel.text = m_TargetLevel.ToString();
				// Plus stays enabled while the target is below levelMax, and minus while the count
				// is above 1. Example: level 10, max 15, count 5 gives target 15, so plus is
				// disabled.
				m_ButtonLevelP.collider.enabled = m_ButtonLevelP.isEnabled = m_TargetLevel < m_Weapon.levelMax;
				m_ButtonLevelM.collider.enabled = m_ButtonLevelM.isEnabled = m_LevelUpCount > 1;
			}

			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial())
			{
				// The tutorial locks the count after the normal enable rules have run.
				m_ButtonLevelP.collider.enabled = m_ButtonLevelP.isEnabled = false;
				m_ButtonLevelM.collider.enabled = m_ButtonLevelM.isEnabled = false;
			}
		}
	}

	private void Update()
	{
		if (m_Weapon == null || m_WeaponObject == null)
			return;

		// Spins the model parent around Y at 40 times the TimeManager's DeltaTime3D each frame,
		// only once a main model exists.
		m_WeaponObjectParent.transform.Rotate(0, 40 * Singleton<TimeManager>.I.DeltaTime3D, 0);
	}

	private void OnButton(GameObject buttonObj)
	{
		// Dispatches on the clicked object's name; other names are ignored.
		switch (buttonObj.name)
		{
			case "Button OK Disable":
			case "Button OK":
				if (m_OnButton != null)
				{
					m_OnButton(this, true);
				}
				break;

			case "Button Count +":
				// The setter clamps, so repeated presses can't leave the valid range before the
				// redraw.
				m_LevelUpCount++;
				UpdateWeaponParam();
				break;
			case "Button Count -":
				m_LevelUpCount--;
				UpdateWeaponParam();
				break;

			case "Button Back":
			case "Button Back Arrow":
				if (m_OnButton != null)
				{
					m_OnButton(this, false);
				}
				break;

			default:
				break;
		}
	}
}
