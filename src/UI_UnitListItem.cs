/*
 * Drives one list cell that shows either a character unit or an item standing in for a unit. It
 * fills labels, star sprites and marks, and loads a face icon or item texture asynchronously.
 * Every unit Open overload funnels into OpenInternal, which resets the item-only widgets, fills
 * the stat labels a ParamShowType selects and hands texture loading to IconUpdate; the item
 * overload clears the unit widgets instead and loads through IconUpdateItemAsUnit. Each path
 * requested from ResourceManager is recorded in m_PathsCache so that Unload, which OnDestroy
 * calls, can release them together. While a unit is shown, Update refreshes its card, keeps the
 * favorite mark in sync and turns a held press into a long press; the touch handlers share three
 * flags so that at most one of click, long press or release fires per press.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class UI_UnitListItem : MonoBehaviour
{
	/// <summary>
	/// Chooses which stat label OpenInternal fills: each named value fills its own label and ALL
	/// fills every one, while a value with no branch of its own leaves all of them empty. Event is
	/// read only by the tribe label, which then shows an event-type text instead of the tribe.
	/// </summary>
	public enum ParamShowType
    {
		None=0,
		ALL,
		Name,
		Level,
		HP,
		SP,
		ATK,
		DEF,
		HIT,
		Cost,
		Total,
		Exceed,
		Love,
		Style,
		Tribe,
		Event
    }

    /// <summary>
    /// OpenInternal sets Unit and the item Open sets ItemAsUnit; UpdateItemNumLabel and
    /// IconUpdateItemAsUnit return at once unless the cell is in ItemAsUnit.
    /// </summary>
    public enum UnitType
    {
        Unit = 0,
        ItemAsUnit,
    }

    [SerializeField]
	public GameObject m_Root;
	[SerializeField]
	private UI_FaceIcon m_FaceIcon;
	[SerializeField]
	private GameObject m_WeaponObject;
	[SerializeField]
	private UISprite m_WeaponIcon;
	[SerializeField]
	private UISprite m_BottomOverRay;
	[SerializeField]
	private UI_WeaponIconAdjuster m_WeaponIconAdjuster = new UI_WeaponIconAdjuster();
	[SerializeField]
	private UISprite m_PresentIcon;
	[SerializeField]
	private UILabel m_LabelName;
	[SerializeField]
	private UILabel m_LabelCost;
	[SerializeField]
	private UILabel m_LabelLevel;
	[SerializeField]
	private UILabel m_LabelHP;
	[SerializeField]
	private UILabel m_LabelSP;
	[SerializeField]
	private UILabel m_LabelAtk;
	[SerializeField]
	private UILabel m_LabelDef;
	[SerializeField]
	private UILabel m_LabelHit;
	[SerializeField]
	private UILabel m_LabelTotal;
	[SerializeField]
	private UILabel m_LabelExceed;
	[SerializeField]
	private UILabel m_LabelLove;
	[SerializeField]
	private UILabel m_LabelTribe;
	[SerializeField]
	private UILabel m_LabelLeader;
	[SerializeField]
	private List<UISprite> m_Starts;
	[SerializeField]
	private UIAnchor m_RarityAnchor;
	[SerializeField]
	private UISprite m_MarkEquip;
	[SerializeField]
	private UISprite m_MarkFavorite;
	[SerializeField]
	private Collider m_Collider;
	[NonSerialized]
	public UnitModel.Param m_Unit;
	[SerializeField]
	private Collider m_triggerCharacter;
	[SerializeField]
	private Collider m_triggerStatus;
	/// <summary>
	/// Passed to Card.GetImagePath in IconUpdate to pick which card image becomes the face texture.
	/// </summary>
	[SerializeField]
	private CardModel.Param.ImageKind m_ImageKind;
	[SerializeField]
	private GameObject m_RotationJoint;
	[SerializeField]
	private GameObject m_HPSPObj;
	[SerializeField]
	private UISprite m_HPGauge;
	[SerializeField]
	private UISprite m_SPGauge;
	[SerializeField]
	public UILabel m_Label;

	/// <summary>
	/// Stored by OpenInternal and applied later, inside IconUpdate's load callback, through
	/// SetElite.
	/// </summary>
	[SerializeField]
	private int m_EliteRank;
	
	[SerializeField]
	private UISprite m_SpriteInMainDeck;
	
	//-------------------------------------------------------------------------
	private bool m_IsPressing;
	private bool m_IsDragging;
	public float m_PressTimer;
	/// <summary>
	/// Seconds a press must be held before Update raises a long press; at 60 fps the 0.75 default
	/// is crossed after roughly 45 frames of holding.
	/// </summary>
	public float m_PressTimeMax=0.75f;
	/// <summary>
	/// Armed by OnPressButton and cleared by whichever of click, long press or release fires first,
	/// which keeps the other two from firing for the same press.
	/// </summary>
	private bool m_IsCallEvent = false;
	public Action<UI_UnitListItem> m_OnClick;
	public Action<UI_UnitListItem> m_OnPress;
	public Action<UI_UnitListItem> m_OnLongPress;
	public Action<Boolean, UI_UnitListItem> m_OnRelease;
	public Action<UI_UnitListItem> m_OnDragOut;
	
	//-------------------------------------------------------------------------
	[NonSerialized]
	public ItemModel.Param m_Item;
	[SerializeField]
	private UITexture m_ItemTexture;
	[SerializeField]
	private UISprite m_ItemSpriteBG;

	[SerializeField]
	private UILabel m_LabelItemNum;
	
	
	[SerializeField]
	private UISprite m_SpriteExchanged;
	
	/// <summary>
	/// Paths for the request in progress; IconUpdate and IconUpdateItemAsUnit both rebuild it from
	/// scratch.
	/// </summary>
	private List<string> m_Paths = new List<string>();
	/// <summary>
	/// Every distinct path requested since the last Unload, kept so that Unload can release all of
	/// them in one call.
	/// </summary>
	private List<string> m_PathsCache = new List<string>();
	
	/// <summary>
	/// Entry i is shown and its rainbow started when the card's exceedCnt is greater than i; for
	/// example, an exceedCnt of 2 lights entries 0 and 1.
	/// </summary>
	[SerializeField]
	private List<RainbowStarIcon> m_Rainbows;
	
	// 関数は UI_UnitSelectList 参照
	[SerializeField]
	private UILabel m_LabelLimitBreakHead;
	[SerializeField]
	private UILabel m_LabelLimitBreakNone;

	[SerializeField]
	private UISprite m_SpriteNewIcon;
	/// <summary>
	/// 初回アイコンのキラキラ
	/// </summary>
	[SerializeField]
	private UISpriteAnimation m_SpriteNewShine;

	//２枚目の画像表示までの時間
	[SerializeField]
	private float m_WaitInfoBottomTime = 1.0f;
	//画像の変更にかかる時間
	[SerializeField]
	private float m_ChangeInfoBottomTime = 0.2f;
	//２枚目を表示用のスプライト
	[SerializeField]
    private UISprite m_SpriteInfoBottom;
	[SerializeField]
    private UISprite m_SpriteSecondEvol;
	
	/// <summary>
	/// Card id of the last face icon load that was started. IconUpdate skips reloading when the
	/// card id matches and the face icon still holds a valid texture.
	/// </summary>
	private int m_iconCardId = 0;

	/// <summary>
	/// 1枚目を隠すためのトゥイーン名
	/// </summary>
	private string m_HideBottomInfoName = "tweenHideInfo"; 
	/// <summary>
	/// 1枚目を表示するトゥイーン名
	/// </summary>
	private string m_ShowBottomInfoName = "tweenShowInfo"; 

	// 進化の有無情報を表示しているかどうか二枚目
	private bool m_ShowSecondEvol = true;

	/// <summary>
	/// コルーチン格納用
	/// </summary>
	private Coroutine m_ChangeInfoBottomCoroutine = null;
	
	[SerializeField]
    private UISprite m_SpriteAttribute;
	[SerializeField]
    private UISprite m_SpriteWeaponAttribute;

	/// <summary>
	/// Instantiated effect objects, with current_attribute and current_weapon recording what each
	/// was built for; -1 means nothing has been built yet.
	/// </summary>
	private GameObject m_ElementEffectObj;
	private GameObject m_AdvancedJobIconEffectObj;
	private int current_attribute = -1;
	private int current_weapon = -1;
	private UnitType m_UnitType;
	
	// フレンド申請で利用する場合は切り替える
	private bool m_IsUserIconMode = false;

	[SerializeField]
	private GameObject m_LockSprite;

    public Collider TriggerCharacter
    {
        get { return m_triggerCharacter; }
    }
    public Collider TriggerStatus
    {
        get { return m_triggerStatus; }
    }
	/// <summary>
	/// Amount subtracted from the item's num for display; the item Open resets it to 0.
	/// </summary>
	public int ItemStockMinusNum { get; set; }
	/// <summary>
	/// For example, num 10 with ItemStockMinusNum 3 gives 7, shown as "x7"; the value is 0 when no
	/// item is set.
	/// </summary>
	public int ItemStockNum
    {
		get { return this.m_Item == null? 0 : this.m_Item.num - this.ItemStockMinusNum; }
    }

    public UnitType Type
    {
        get { return m_UnitType; }
    }

	public bool IsActiveFavoriteIcon
	{
		get { return m_MarkFavorite.gameObject.activeSelf; }
		set
		{
			// Setting this switches the cell into user-icon mode for good, since nothing in this
			// class sets the flag back to false. From then on, UpdateFavoriteMarker stops
			// overriding the mark from card data.
			m_IsUserIconMode = true;
			m_MarkFavorite.gameObject.SetActive(value);
		}
	}

	public bool IsExistFaceIcon
	{
		// True when a face icon is wired in the inspector, since many unit paths skip their face
		// icon work without one.
		get { return m_FaceIcon != null; }
	}

	//================================================================
	//MonoBehaviourMethod
	//----------------------------------------------------------------
    void OnDestroy()
    {
        // Unload runs first to release the cached asset paths while this instance is still the
        // owner; the callbacks and unit are then dropped so nothing holds on to the listeners.
        Unload();
        m_OnClick = null;
        m_OnDragOut = null;
        m_OnLongPress = null;
        m_OnPress = null;
        m_OnRelease = null;
		m_Unit = null;
    }

    void Update()
	{
		if (m_Unit == null)
			return;

		// Limits the stock lookup to frames whose count is a multiple of 5, because UpdateUnit
		// searches the whole stock list.
		if ((Time.frameCount % 5) == 0)
		{
			UpdateUnit();
		}
		// Time builds up only while a press is held; any frame without a press sets it back to
		// zero.
		m_PressTimer = m_IsPressing ? m_PressTimer + Time.deltaTime : 0.0f;
		
		// Once the timer passes the limit, a long press is attempted each frame. When it fires it
		// clears m_IsPressing, so the timer restarts on the next frame.
		if (m_PressTimer> m_PressTimeMax)
		{
			OnLongPressButton();
		}

		UpdateFavoriteMarker();
	}

	/// <summary>
	/// Hides the weapon icon, stars, details and attribute when playable is false. The character
	/// itself is hidden only for a spoiler card while ignoreSpoilerFlag is false. Because handUnits
	/// is not passed, the equip list comes from the current deck.
	/// </summary>
	public void OpenAsHelper(FriendInfo m_FriendInfo, bool playable, bool ignoreSpoilerFlag = false)
	{
        bool flg = !playable;
		this.Open(
			unit:m_FriendInfo.Unit,
			paramShowType:ParamShowType.None,
			isShowMark:false,
			isHideCharacter:!ignoreSpoilerFlag && m_FriendInfo.IsSpoileCard,
			isHideWeaponIcon:!playable,
			isHideRarityStars:!playable,
			isHideCharaDetail:!playable,
			isHideAttribute:flg, 
			trialNpcIconType:QuestModel.Param.TrialNpcIconType.NORMAL,
			isShowLimitBreakBar:false);
    }

	private void UpdateUnit()
	{
		// The IsValid check lets this run safely while the manager is missing, for example during
		// teardown.
		if (Singleton<GlobalDataManager>.IsValid() && m_Unit != null)
		{
			// Cardデータの更新
			CardModel.Param card = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(
				(CardModel.Param u) => { return u.UcId == m_Unit.UcId; }
			);
			// The unit's card is replaced only when a card with the same UcId is still in stock;
			// otherwise the old card is kept.
			if (card != null)
			{
				m_Unit.Card = card;
			}
		}
	}
	
	//================================================================
	public void Open(CardModel.Param card, ParamShowType paramShowType, bool isShowMark = false, int eliteRank = 0)
	{
		// Wraps a bare card in a new unit with no weapon and forwards it to the unit Open.
		UnitModel.Param u = new UnitModel.Param();
		u.Card = card;
		u.Weapon = null;
		Open(u, paramShowType, isShowMark);
	}

	public void Open(UnitModel.Param unit, ParamShowType paramShowType = ParamShowType.None, bool isShowMark = false, bool isHideCharacter = false, bool isShowLimitBreakBar = false, bool isHideWeaponIcon = false, bool isHideRarityStars = false, bool isHideCharaDetail = false, List<UnitModel.Param> handUnits = null, QuestModel.Param.TrialNpcIconType trialNpcIconType = QuestModel.Param.TrialNpcIconType.NORMAL, bool isHideAttribute = false, int eliteRank = 0, bool doExSkillActiveCheck = true, UnitModel.Param[] activeUnitDic = null)
	{
		// The equip list is resolved in this order: the explicit handUnits, then the non-null
		// entries of activeUnitDic, then the current deck's HandUnits. This overload always passes
		// isShowSecondEvol as false.
		if (handUnits == null && activeUnitDic != null)
		{
			handUnits = activeUnitDic.Where(u => u != null).ToList();
		}
		if (handUnits == null)
		{
			handUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
		}
		OpenInternal(unit: unit,
					 paramShowType: paramShowType,
					 isShowMark: isShowMark,
					 isHideCharacter: isHideCharacter,
					 isShowLimitBreakBar: isShowLimitBreakBar,
					 isHideWeaponIcon: isHideWeaponIcon,
					 isHideRarityStars: isHideRarityStars,
					 isHideCharaDetail: isHideCharaDetail,
					 handUnits: handUnits,
					 isShowSecondEvol: false,
					 trialNpcIconType: trialNpcIconType,
					 isHideAttribute: isHideAttribute,
					 eliteRank : eliteRank,
					 isExSkillActiveCheck: doExSkillActiveCheck);
	}

	/// <summary>
	/// PresentBoxやGiftBoxで使われているので、名前を変えないこと
	/// </summary>
	/// <param name="unit">Unit.</param>
	/// <param name="paramShowType">Param show type.</param>
	/// <param name="isShowMark">If set to <c>true</c> is show mark.</param>
	/// <param name="handUnits">Hand units.</param>
	/// <param name="isShowSecondEvol">If set to <c>true</c> is show second evol.</param>
	/// <param name="eliteRank">Elite rank.</param>
	public void Open(UnitModel.Param unit, ParamShowType paramShowType, bool isShowMark, UnitModel.Param[] handUnits, bool isShowSecondEvol = false, int eliteRank = 0)
	{
		// Copies the non-null entries only. handUnits itself must not be null, since its Length is
		// read; this is the only Open overload that can turn on the second-evolution swap.
		var handList = new List<UnitModel.Param>();
		for (var i = 0; i < handUnits.Length; i++)
		{
			if (handUnits[i] == null)
				continue;

			handList.Add(handUnits[i]);
		}

		OpenInternal(unit: unit,
					 paramShowType: paramShowType,
					 isShowMark: isShowMark,
					 isHideCharacter: false,
					 isShowLimitBreakBar: false,
					 isHideWeaponIcon: false,
					 isHideRarityStars: false,
					 isHideCharaDetail: false,
					 isHideAttribute: false,
					 handUnits: handList,
					 isShowSecondEvol: isShowSecondEvol,
					 eliteRank: eliteRank);
	}
	
	/// <summary>
	/// m_UnitType is set before UpdateItemNumLabel and IconUpdateItemAsUnit run, because both
	/// return early unless the cell is in ItemAsUnit.
	/// </summary>
	public void Open(ItemModel.Param item, ParamShowType paramShowType)
	{
		m_Item = item;
		
		if (m_ItemTexture != null)
		{
			m_ItemTexture.gameObject.SetActive(true);
		}
		
		if (m_LabelItemNum != null)
		{
			m_LabelItemNum.gameObject.SetActive(true);
		}
		
		// Clearing the unit stops Update from refreshing unit data or syncing the favorite mark
		// for this item.
		m_Unit = null;

        m_UnitType = UnitType.ItemAsUnit;

		if (m_FaceIcon != null)
		{
			m_FaceIcon.gameObject.SetActive(false);
		}
		
		if (m_WeaponIcon != null)
		{
			m_WeaponIcon.gameObject.SetActive(false);
		}
		
		if (m_SpriteExchanged != null)
		{
			m_SpriteExchanged.gameObject.SetActive(false);
		}
		
		if (m_LabelName != null)
		{
			m_LabelName.text = string.Empty;	
		}
		
		if (m_LabelLevel != null)
		{
			m_LabelLevel.text = string.Empty;	
		}
		
		if (m_LabelCost != null)
			m_LabelCost.text = string.Empty;	
		
		if (m_LabelHP != null)
			m_LabelHP.text = string.Empty;	
		
		if (m_LabelSP != null)
			m_LabelSP.text = string.Empty;	
		
		if (m_LabelAtk != null)
			m_LabelAtk.text = string.Empty;	
		
		if (m_LabelDef != null)
			m_LabelDef.text = string.Empty;	
		
		if (m_LabelHit != null)
			m_LabelHit.text = string.Empty;	
		
		if (m_LabelTotal != null)
			m_LabelTotal.text = string.Empty;	
		
		if (m_LabelExceed != null)
			m_LabelExceed.text = string.Empty;	

        if (m_LabelLove != null)
            m_LabelLove.text = string.Empty;

        if (m_LabelTribe != null)
            m_LabelTribe.text = string.Empty;
			
		// The labels were just emptied, so when paramShowType is neither Name nor ALL the name
		// stays blank.
		if (m_LabelName != null)
		{
			if (paramShowType == ParamShowType.Name || paramShowType == ParamShowType.ALL)
			{
				m_LabelName.text = m_Item.name;
			}
		}
		
		// Resets the display deduction so a reused cell shows the item's full num.
		ItemStockMinusNum = 0;
		UpdateItemNumLabel();
		
		if (m_MarkEquip != null)
		{
			m_MarkEquip.gameObject.SetActive(false);
		}
		
		if (m_MarkFavorite != null)
		{
			m_MarkFavorite.gameObject.SetActive(false);
		}
		
		if (m_Starts != null)
			m_Starts.ForEach((x) => { x.gameObject.SetActive(false); });
		
		if (m_FaceIcon != null)
			m_FaceIcon.gameObject.SetActive(false);

        if (m_LabelLimitBreakHead != null)
        {
            m_LabelLimitBreakHead.gameObject.SetActive(false);
        }
        if (m_LabelLimitBreakNone != null)
        {
            m_LabelLimitBreakNone.gameObject.SetActive(false);
        }
		if (m_Rainbows != null)
		{
			m_Rainbows.ForEach((x) => { x.gameObject.SetActive(false); });
		}
		
		if (m_ItemSpriteBG != null)
		{
			m_ItemSpriteBG.gameObject.SetActive(true);
		}
		
		IconUpdateItemAsUnit();
	}

	/// <summary>
	/// Writes "x" followed by ItemStockNum; callers that change ItemStockMinusNum call this again
	/// to refresh the count.
	/// </summary>
	public void UpdateItemNumLabel()
	{
		if(m_UnitType != UnitType.ItemAsUnit)
		{
			return;
		}
		
		if (m_LabelItemNum != null)
		{
			m_LabelItemNum.text = string.Format("x{0}", ItemStockNum);
		}
	}
	
	/// <summary>
	/// Loads the single item image. The path is added to the cache before the request is made, so
	/// Unload releases it even if the load has not finished.
	/// </summary>
	private void IconUpdateItemAsUnit()
	{
		if(m_UnitType != UnitType.ItemAsUnit)
		{
			return;
		}
		
		if (m_ItemTexture == null)
		{
			return;
		}
		
		m_Paths.Clear();
		m_Paths.Add(m_Item.GetImagePath());
		LoadAssetPathCache();
		
		// The texture stays hidden until the callback assigns the new image, so the previous image
		// never shows under the new item.
		m_ItemTexture.gameObject.SetActive(false);
		Singleton<ResourceManager>.I.LoadAsyncRequest(m_Paths, this, (AssetsModel assets) =>
		{
			// On a load error a Yes/No dialog opens: Yes retries the whole method, and any other
			// answer moves to the fatal out-game scene.
			if (assets.Error != App.Network.Error.NONE)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (sel) =>
				                                    {
					if (sel == Dialog.Result.Yes)
					{
						IconUpdateItemAsUnit();
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				
				return;
			}

			// A missing result leaves the texture hidden.
			if (!assets.results.ContainsKey(m_Paths[0])) { return; }
			AssetModel assetModel = assets.results[m_Paths[0]];

			m_ItemTexture.mainTexture = assetModel.asset as Texture2D;
			
			m_ItemTexture.gameObject.SetActive(true);
		}, true, false, true);
	}
	
	/// <summary>
    /// unit(card,weapon)とshowTypeから表示
	/// </summary>
	/// <param name="unit"></param>
	/// <param name="paramShowType"></param>
	private void OpenInternal(UnitModel.Param unit, ParamShowType paramShowType, bool isShowMark, bool isHideCharacter, List<UnitModel.Param> handUnits, bool isShowLimitBreakBar, bool isShowSecondEvol, bool isHideWeaponIcon = false, bool isHideRarityStars = false, bool isHideCharaDetail= false, QuestModel.Param.TrialNpcIconType trialNpcIconType = QuestModel.Param.TrialNpcIconType.NORMAL, bool isHideAttribute = false, int eliteRank = 0, bool isExSkillActiveCheck = true)
	{
		// The weapon-type icon forces the character to be drawn (showing a type image rather than
		// a question mark), hides the weapon icon and stars, and turns off the limit-break bar.
		if(trialNpcIconType == QuestModel.Param.TrialNpcIconType.WEAPON_TYPE)
		{
			isHideCharacter = false;
			isShowLimitBreakBar = false;
			isHideWeaponIcon = true;
			isHideRarityStars = true;
		}
		
		if (m_HPSPObj != null)
            m_HPSPObj.SetActive(false);
		
		if (m_Label != null)
			m_Label.text = string.Empty;
		
		// m_Unit must be set before UpdateUnit, which refreshes its card from stock, and before
		// SetupPassiveSkill. Both run before any label reads the Skilled values.
		m_Unit = unit;
        UpdateUnit();

		m_Unit.SetupPassiveSkill(false, isExSkillActiveCheck);

		// エリートランクを設定
		m_EliteRank = eliteRank;
		
		// ItemのImageが残るのを消す
		m_UnitType = UnitType.Unit;

		// ロックマーク
		SetLockIcon(false);
			
		m_Item = null;
		if (m_ItemTexture != null)
        {
			m_ItemTexture.gameObject.SetActive(false);
		}
		
		if (m_LabelItemNum != null)
		{
			m_LabelItemNum.gameObject.SetActive(false);
		}
		
		if(m_ItemSpriteBG != null)
		{
			m_ItemSpriteBG.gameObject.SetActive(false);
		}
		
		// The sprite and size are set even when the icon is about to be hidden, so the present
		// icon can copy the adjusted size.
		if (m_WeaponIcon != null)
		{
			m_WeaponIcon.spriteName = m_Unit.Card.GetWeaponIconSpriteName();
            m_WeaponIconAdjuster.Apply(m_Unit.Card, m_WeaponIcon);
			if (isHideCharacter || isHideWeaponIcon)
			{
				m_WeaponIcon.gameObject.SetActive(false);
			}
			else
			{
				m_WeaponIcon.gameObject.SetActive(true);
			}
			
			if (m_PresentIcon != null)
			{
				m_PresentIcon.spriteName = GetPresentIconSpriteName(m_Unit.Card.IsAdvancedJob);
				m_PresentIcon.width = m_WeaponIconAdjuster.GetWidth(m_Unit.Card,m_WeaponIcon);
				m_PresentIcon.height= m_WeaponIconAdjuster.GetHeight(m_Unit.Card,m_WeaponIcon);
			}
		}
		
		// Stops any running swap and restores the alphas (first image at 1, second at 0), so a
		// reused cell always starts from the first image.
		if(m_SpriteInfoBottom != null && m_SpriteInfoBottom.enabled && m_SpriteSecondEvol != null)
		{
			if(m_ChangeInfoBottomCoroutine != null)
			{
				StopCoroutine(m_ChangeInfoBottomCoroutine);
				m_ChangeInfoBottomCoroutine = null;
				iTween.StopByName(m_SpriteInfoBottom.gameObject, m_ShowBottomInfoName);
				iTween.StopByName(m_SpriteInfoBottom.gameObject, m_HideBottomInfoName);
				iTween.StopByName(m_SpriteSecondEvol.gameObject, m_ShowBottomInfoName);
				iTween.StopByName(m_SpriteSecondEvol.gameObject, m_HideBottomInfoName);
				m_SpriteSecondEvol.alpha = 0;
				m_SpriteInfoBottom.alpha = 1;
			}

			// The swap starts only when the caller asked for it and the card allows showing its
			// evolution potential.
			if(isShowSecondEvol && m_Unit.Card.IsEnableShowEvolvPotential)
			{
				m_ChangeInfoBottomCoroutine = StartCoroutine(ChangeBottomInfo());
			}
		}
		
		// Stops the slide started by PlayChangUnitActing and puts the weapon object back at its
		// origin, so a reused cell does not stay shifted.
		if (null != m_WeaponObject)
		{
			iTween.StopByName(m_WeaponObject, "PlayChangUnitActing");
			m_WeaponObject.transform.localPosition = Vector3.zero;

			// FramSprite is hidden for advanced-job cards and shown for all others.
			var framTransform = m_WeaponObject.transform.Find("FramSprite");
			if (framTransform != null)
			{
				framTransform.gameObject.SetActive(!unit.Card.IsAdvancedJob);
			}
		}

		// Every label is emptied first because cells are reused; any label that paramShowType does
		// not select would otherwise keep the previous unit's value.
		if (m_LabelName != null)
		{
			m_LabelName.text = string.Empty;	
		}

		if (m_LabelLevel != null)
		{
			m_LabelLevel.text = string.Empty;	
		}

		if (m_LabelCost != null)
			m_LabelCost.text = string.Empty;	

		if (m_LabelHP != null)
			m_LabelHP.text = string.Empty;	

		if (m_LabelSP != null)
			m_LabelSP.text = string.Empty;	

		if (m_LabelAtk != null)
			m_LabelAtk.text = string.Empty;	

		if (m_LabelDef != null)
			m_LabelDef.text = string.Empty;	

		if (m_LabelHit != null)
			m_LabelHit.text = string.Empty;	

		if (m_LabelTotal != null)
			m_LabelTotal.text = string.Empty;	

		if (m_LabelExceed != null)
			m_LabelExceed.text = string.Empty;	

		if (m_LabelLove != null)
			m_LabelLove.text = string.Empty;	

		
		var basicColor = new Color(1f, 1f, 1f);
		// Light cyan (128, 255, 255 out of 255) marks a stat that a skill has raised above its
		// base, while white marks every other stat.
		var highlightColor = new Color((float)128.0/255, (float)255.0/255, (float)255.0/255);
		
		if (m_LabelName != null)
			m_LabelName.color = basicColor;
		
		if (m_LabelName != null)
		{
			if (paramShowType == ParamShowType.Name || paramShowType == ParamShowType.ALL)
			{
				m_LabelName.text = m_Unit.Name;
			}
		}
		
		
		if (m_LabelLevel != null)
		{
			if (paramShowType == ParamShowType.Level || paramShowType == ParamShowType.ALL)
			{
				m_LabelLevel.text = m_Unit.Level.ToString();
			}
		}
		
		if (m_LabelCost != null)
		{
			if (paramShowType == ParamShowType.Cost || paramShowType == ParamShowType.ALL)
			{
				m_LabelCost.text = m_Unit.Card.cost.ToString();
			}
		}
		
		if (m_LabelHP != null)
		{
			if (paramShowType == ParamShowType.HP || paramShowType == ParamShowType.ALL)
			{
				// Shows the skill-adjusted HP and highlights it only when SkillAddHP is positive;
				// SP, ATK, DEF and HIT below follow the same pattern.
				m_LabelHP.text = m_Unit.SkilledHP.ToString();
				if( m_Unit.SkillAddHP > 0 ){
					m_LabelHP.color = highlightColor;
				} else {
					m_LabelHP.color = basicColor;
				}
			}
		}
		
		if (m_LabelSP != null)
		{
			if (paramShowType == ParamShowType.SP || paramShowType == ParamShowType.ALL)
			{
				m_LabelSP.text = m_Unit.SkilledSP.ToString();
				if( m_Unit.SkillAddSP > 0 ){
					m_LabelSP.color = highlightColor;
				} else {
					m_LabelSP.color = basicColor;
				}
			}
		}
		
		if (m_LabelAtk != null)
		{
			if (paramShowType == ParamShowType.ATK || paramShowType == ParamShowType.ALL)
			{
				m_LabelAtk.text = m_Unit.SkilledAtk.ToString();
				if( m_Unit.SkillAddAtk > 0 ){
					m_LabelAtk.color = highlightColor;
				} else {
					m_LabelAtk.color = basicColor;
				}
			}
		}
		
		if (m_LabelDef != null)
		{
			if (paramShowType == ParamShowType.DEF || paramShowType == ParamShowType.ALL)
			{
				m_LabelDef.text = m_Unit.SkilledDef.ToString();
				if( m_Unit.SkillAddDef > 0 ){
					m_LabelDef.color = highlightColor;
				} else {
					m_LabelDef.color = basicColor;
				}
			}
		}
		
		if (m_LabelHit != null)
		{
			if (paramShowType == ParamShowType.HIT || paramShowType == ParamShowType.ALL)
			{
				m_LabelHit.text = m_Unit.SkilledHit.ToString();
				if( m_Unit.SkillAddHit > 0 ){
					m_LabelHit.color = highlightColor;
				} else {
					m_LabelHit.color = basicColor;
				}
			}
		}
		
		if (m_LabelTotal != null)
		{
			if (paramShowType == ParamShowType.Total || paramShowType == ParamShowType.ALL)
			{
				m_LabelTotal.text = m_Unit.SkilledTotalParam.ToString();
				// Total uses the unit's isSkilledTotalParam flag instead of comparing an added
				// amount.
				if( m_Unit.isSkilledTotalParam ){
					m_LabelTotal.color = highlightColor;
				} else {
					m_LabelTotal.color = basicColor;
				}
			}
		}
		
		if (m_LabelExceed != null)
		{
			if (paramShowType == ParamShowType.Exceed || paramShowType == ParamShowType.ALL)
			{
				m_LabelExceed.text = m_Unit.Card.exceedCnt.ToString();
			}
		}
		
		if (m_LabelLove != null)
		{
			if (paramShowType == ParamShowType.Love || paramShowType == ParamShowType.ALL)
			{
                // Love is shown only when excludeFlag is 0; for any other value the label stays
                // empty.
                if (m_Unit.Card.excludeFlag == 0)
			    {
				    m_LabelLove.text = m_Unit.Card.love.ToString();
			    }
			}
		}
		
		if (m_LabelTribe != null)
		{
			m_LabelTribe.text = string.Empty;
			if (paramShowType == ParamShowType.Tribe || paramShowType == ParamShowType.ALL)
			{
                // Shows tribeName1 with every occurrence of the ignored-sort message text removed.
                m_LabelTribe.text = m_Unit.Card.tribeName1.Replace(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_CHARTYPE_IGNORE), string.Empty);
			}
			else if (paramShowType == ParamShowType.Event)
			{
				// キャラタイプ
				string upperText = string.Empty;
				// Shifts eventType by 27 before casting, so an eventType of 1 becomes enum value
				// 28. Any value that matches none of the five cases leaves upperText empty.
				int eventType = m_Unit.Card.eventType + 28 - 1;
				switch ((ConfigModel.Param.FilterTypeCharacter)eventType)
				{
				case ConfigModel.Param.FilterTypeCharacter.TwoStar:
					upperText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CHARA_EVENT_TYPE_TWOSTAR);
					break;
				case ConfigModel.Param.FilterTypeCharacter.ThreeStar:
					upperText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CHARA_EVENT_TYPE_THREESTAR);
					break;
				case ConfigModel.Param.FilterTypeCharacter.FourStar:
					upperText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CHARA_EVENT_TYPE_FOURSTAR);
					break;
				case ConfigModel.Param.FilterTypeCharacter.Memorial:
					upperText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CHARA_EVENT_TYPE_MEMORIAL);
					break;
				case ConfigModel.Param.FilterTypeCharacter.Quest:
					upperText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CHARA_EVENT_TYPE_QUEST);
					break;
				}
				m_LabelTribe.text = upperText;
			}
			
			// The label is hidden whenever it ended up empty, including for any show type other
			// than Tribe, ALL or Event.
			m_LabelTribe.gameObject.SetActive(!string.IsNullOrEmpty(m_LabelTribe.text));
		}

		if (m_MarkEquip != null)
		{
			if (isShowMark)
			{
				var isEquip = false;
				// The equip mark shows when any hand unit has the same ueId as this unit.
				var q = from u in handUnits where u.ueId == m_Unit.ueId select u;
				if (q.Count() > 0)
				{
					isEquip = true;
				}
					
				m_MarkEquip.gameObject.SetActive(isEquip);
			}
			else
			{
				m_MarkEquip.gameObject.SetActive(false);
			}
		}

        // Hidden here and then set again from card data by UpdateFavoriteMarker near the end of
        // this method.
        if (m_MarkFavorite != null)
        {
            m_MarkFavorite.gameObject.SetActive(false);
        }

		if (isHideCharacter || isHideRarityStars)
		{
			foreach (var item in m_Starts.Select((v, i) => new { v, i }))
			{
				item.v.gameObject.SetActive(false);
				item.v.spriteName = string.Empty;
			}
		}
		else
		{
			foreach (var item in m_Starts.Select((v, i) => new { v, i }))
			{
				// With rarity 3 and five star sprites, indices 0 to 2 are shown and 3 to 4 are
				// hidden; every star gets the same rarity sprite name.
				item.v.gameObject.SetActive(item.i < m_Unit.Card.rarity);
				item.v.spriteName = m_Unit.Card.GetRaritySpriteName();
			}
		}
		
		if (m_SpriteExchanged != null)
		{
			m_SpriteExchanged.gameObject.SetActive(m_Unit.Card.GetTradeState() == CardModel.Param.TradeState.Exchanged);
		}

		if (m_FaceIcon != null)
		{
			// Activated first, although IconUpdate hides it again while a new texture loads.
			m_FaceIcon.gameObject.SetActive(true);
			IconUpdate(isHideCharacter, isShowLimitBreakBar, isHideWeaponIcon, isHideRarityStars, isHideCharaDetail, trialNpcIconType, isHideAttribute);
		}

        if (m_LabelLimitBreakHead != null)
        {
            m_LabelLimitBreakHead.gameObject.SetActive(true);
        }
        if (m_LabelLimitBreakNone != null)
        {
            // The "none" label appears only when the card has no limit breaks.
            m_LabelLimitBreakNone.gameObject.SetActive(m_Unit.Card.exceedCnt == 0);
        }

		if (m_Rainbows != null)
		{
			foreach (var item in m_Rainbows.Select((v, i) => new { v, i }))
			{
				if (m_Unit.Card.exceedCnt > item.i)
				{
					item.v.gameObject.SetActive(true);
					item.v.StartRainbow();
				}
				else
				{
					item.v.gameObject.SetActive(false);
				}
			}
		}
		
		// 編成メンバーアイコン
		if (m_SpriteInMainDeck != null)
		{
			m_SpriteInMainDeck.gameObject.SetActive(false);
		}

		UpdatePresentIconEnable();
		UpdateFavoriteMarker();
		
		// Attribute 0 hides the attribute icon. The star offset applies only when a face icon
		// exists.
		SetupAttributeIcon(isHideAttribute?0:m_Unit.Card.elementType, m_FaceIcon != null);
		// isShow is false here, so the weapon attribute icon ends up hidden; its sprite name is
		// still set for attributes 1 to 4.
		SetupWeaponAttributeIcon(m_Unit.Weapon != null ? (int)m_Unit.Weapon.WeaponAttribute : 0, false);
	}

	/// <summary>
	/// In user-icon mode the mark is left to IsActiveFavoriteIcon. Otherwise m_Unit must be
	/// non-null, and SetActive is called only when the mark differs from the card's favorite flag.
	/// </summary>
	public void UpdateFavoriteMarker()
	{
		if (m_IsUserIconMode)
		{
			return;
		}

		if (m_MarkFavorite != null && m_MarkFavorite.gameObject.activeSelf != m_Unit.Card.favorite)
		{
			m_MarkFavorite.gameObject.SetActive(m_Unit.Card.favorite);
		}
	}

	/// <summary>
	/// The present icon is hidden when there is no unit or the unit is not a present unit.
	/// </summary>
	private void UpdatePresentIconEnable()
	{
		var isPresentUnit = false;
		if (m_Unit != null)
		{
			isPresentUnit = m_Unit.isPresentUnit();
		}
		if (m_PresentIcon != null)
		{
			m_PresentIcon.gameObject.SetActive(isPresentUnit);
		}
	}

	/// <summary>
	/// The collider is switched off when the character or its detail is hidden. This update runs
	/// before the early return, so it applies even when no reload happens.
	/// </summary>
	private void IconUpdate(bool isHideCharacter, bool isShowLimitBreakBar, bool isHideWeaponIcon, bool isHideRarityStars, bool isHideCharaDetail, QuestModel.Param.TrialNpcIconType trialNpcIconType, bool isHideAttribute)
	{
        if (m_Collider != null)
			m_Collider.enabled = !(isHideCharacter || isHideCharaDetail);

        // Skips the reload when the same card is already loaded into the face icon and its texture
        // is still valid.
        if (m_iconCardId == m_Unit.Card.cardId && m_FaceIcon.IsValidCharaTexture())
        {
            return;
        }

        m_iconCardId = m_Unit.Card.cardId;
		
		m_Paths.Clear();
		// The first path is always the face texture and the second the mask; the load callback
		// reads the two in that order.
		if(trialNpcIconType == QuestModel.Param.TrialNpcIconType.WEAPON_TYPE)
		{
			// 種別表示
			m_Paths.Add(m_Unit.Card.GetWeaponTypeImagePath());
			m_Paths.Add(m_Unit.Card.GetQuestionMarkMaskPath());
		}
		else if (isHideCharacter)
		{
			m_Paths.Add(m_Unit.Card.GetQuestionMarkImagePath());
			m_Paths.Add(m_Unit.Card.GetQuestionMarkMaskPath());
		}
		else
		{
			m_Paths.Add(m_Unit.Card.GetImagePath(m_ImageKind));
			m_Paths.Add(m_Unit.Card.GetIconMaskPath());
		}
		
		// Paths are cached before the request so Unload can release them even if this cell is
		// destroyed mid-load.
		LoadAssetPathCache();

        // The face icon stays hidden until both textures arrive and Setup has run, so the old face
        // is never shown.
        m_FaceIcon.gameObject.SetActive(false);
        Singleton<ResourceManager>.I.LoadAsyncRequest(m_Paths, this, delegate(AssetsModel assets) 
        { 
            if (assets.Error != App.Network.Error.NONE)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						// Yes retries with the same arguments; any other answer moves to the fatal
						// out-game scene.
						IconUpdate(isHideCharacter, isShowLimitBreakBar, isHideWeaponIcon, isHideRarityStars, isHideCharaDetail, trialNpcIconType, isHideAttribute);
					}
					else
					{ 
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				
				return;
			}

            // If either texture is missing from the results, the face icon is left hidden.
            if (!assets.results.ContainsKey(m_Paths[0])) { return; }
            AssetModel assetModel = assets.results[m_Paths[0]];
            if (!assets.results.ContainsKey(m_Paths[1])) { return; }
            AssetModel assetModel1 = assets.results[m_Paths[1]];

            if (m_FaceIcon != null)
            {
				if (isHideCharacter)
				{
					// The hide-character path draws only the two question-mark textures, without
					// background, evolution, rarity or elite settings.
					m_FaceIcon.SetupHideCharacter(assetModel.asset as Texture2D, assetModel1.asset as Texture2D);
				}
				else
				{
					m_FaceIcon.Setup(assetModel.asset as Texture2D, assetModel1.asset as Texture2D, m_Unit.Card.cId, isHideAttribute?0:m_Unit.Card.elementType);
                    // A hidden weapon icon gives the face icon a background with no weapon type.
                    if (isHideWeaponIcon)
                    {
                        m_FaceIcon.SetBG(Refer.WeaponType.None);
                    }
                    else
                    {
                        m_FaceIcon.SetBG(m_Unit.Card.WeaponType);
                    }
					m_FaceIcon.SetEvol((int)m_Unit.Card.evolveStep);
					if (isHideRarityStars)
					{
						m_FaceIcon.SetRare(0);
					}
					else
					{
						m_FaceIcon.SetRare((int)m_Unit.Card.rarity);
					}
					m_FaceIcon.SetFrameAttributeColor(isHideAttribute?0:m_Unit.Card.elementType);
					m_FaceIcon.SetElite(m_EliteRank);

					// The limit-break bar is set only when requested; otherwise the face icon
					// keeps whatever bar it already had.
					if(isShowLimitBreakBar)
					{
						m_FaceIcon.SetLimitBreakBar((int)m_Unit.Card.exceedCnt);
					}
					
					// Disabled units get a lock on their face icon.
					if (m_Unit.isDisable)
					{
						m_FaceIcon.Lock();
					}
				}
				
				m_FaceIcon.gameObject.SetActive(true);
			}
        }, true, false, true);
	}

    /// <summary>
    /// Slides the weapon object to local y -160 over the given time with ease-in-out. The tween is
    /// named so that OpenInternal can stop it; the method returns false only when there is no
    /// weapon object.
    /// </summary>
    public bool PlayChangUnitActing(float time)
    {
        if (null == m_WeaponObject)
        {
            return false;
        }


        iTween.MoveTo(m_WeaponObject, iTween.Hash(
                                                "name",         "PlayChangUnitActing",
                                                "y",            -160.0f,
                                                "islocal",      true,
                                                "time",         time,
                                                "easetype",     iTween.EaseType.easeInOutQuad
                                             ));
        return true;
    }

    /// <summary>
    /// Turns the main collider and both trigger colliders on or off together, skipping any that are
    /// not wired.
    /// </summary>
    public void SetTouchEnable(bool enable)
    {
        if (null != m_Collider)
        {
            m_Collider.enabled = enable;
        }
        if (null != m_triggerCharacter)
        {
            m_triggerCharacter.enabled = enable;
        }
        if (null != m_triggerStatus)
        {
            m_triggerStatus.enabled = enable;
        }
    }

	/// <summary>
	/// White restores the character's normal color and gray dims it; m_FaceIcon must be non-null
	/// here.
	/// </summary>
	public void SetColorEnable(bool enable)
    {
		m_FaceIcon.SetCharaColor(enable? Color.white : Color.gray);
    }

	/// <summary>
	/// Fires only when a press is armed. It calls the menu's UIFingerDestroyFinger before the click
	/// callback, then clears all press state so release and long press stay silent.
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{
		if (m_IsCallEvent && m_OnClick != null)
		{
			Singleton<OutGameManager>.I.Menu.UIFingerDestroyFinger();

			m_OnClick.Invoke(this);
			m_IsPressing = false;
			m_IsDragging = false;
			m_IsCallEvent = false;
		}
	}

	/// <summary>
	/// Arms the press for the handlers that follow and starts the long-press timer through
	/// m_IsPressing; m_OnPress fires on every press.
	/// </summary>
	public void OnPressButton(GameObject buttonObj)
	{
		m_IsPressing = true;
		m_IsDragging = false;
		m_IsCallEvent = true;
		
		if (m_OnPress != null)
		{
			m_OnPress.Invoke(this);
		}
	}

	/// <summary>
	/// Update calls this every frame once the timer passes the limit. When no long-press callback
	/// is set, nothing changes and the press stays armed.
	/// </summary>
	public void OnLongPressButton()
	{
		if (m_IsCallEvent && m_OnLongPress != null)
		{
			m_OnLongPress.Invoke(this);
			m_IsPressing = false;
			m_IsDragging = false;
			m_IsCallEvent = false;
		}

	}

	/// <summary>
	/// After a drag-out the press is still armed with m_IsDragging true, so this release reports
	/// true to the callback.
	/// </summary>
	public void OnReleaseButton(GameObject buttonObj)
	{
		if (m_IsCallEvent && m_OnRelease != null)
		{
			m_OnRelease.Invoke(m_IsDragging, this);
			m_IsPressing = false;
			m_IsDragging = false;
			m_IsCallEvent = false;
		}
	}

	/// <summary>
	/// Fires only on the first drag-out of a press. It clears m_IsPressing, which also stops the
	/// long-press timer, but leaves the press armed for the release.
	/// </summary>
	private void OnDragOut()
	{
		if (m_IsPressing && m_IsDragging == false && m_OnDragOut != null)
		{
			m_OnDragOut.Invoke(this);
			m_IsPressing = false;
			m_IsDragging = true;
		}
	}

	/// <summary>
	/// Date and Rare map to None, so no stat label is filled for them; any sort type not listed
	/// also gives None.
	/// </summary>
	public static ParamShowType SortTypeToShowType(ConfigModel.Param.SortTypeCharacter s)
	{
		switch (s)
		{
			case ConfigModel.Param.SortTypeCharacter.Date: return ParamShowType.None;
			case ConfigModel.Param.SortTypeCharacter.Rare: return ParamShowType.None;
			case ConfigModel.Param.SortTypeCharacter.Cost: return ParamShowType.Cost;
			case ConfigModel.Param.SortTypeCharacter.Level: return ParamShowType.Level;
			case ConfigModel.Param.SortTypeCharacter.HP: return ParamShowType.HP;
			case ConfigModel.Param.SortTypeCharacter.SP: return ParamShowType.SP;
			case ConfigModel.Param.SortTypeCharacter.ATK: return ParamShowType.ATK;
			case ConfigModel.Param.SortTypeCharacter.DEF: return ParamShowType.DEF;
			case ConfigModel.Param.SortTypeCharacter.HIT: return ParamShowType.HIT;
			case ConfigModel.Param.SortTypeCharacter.Total: return ParamShowType.Total;
			case ConfigModel.Param.SortTypeCharacter.Exceed: return ParamShowType.Exceed;
            case ConfigModel.Param.SortTypeCharacter.Love: return ParamShowType.Love;
            case ConfigModel.Param.SortTypeCharacter.Tribe: return ParamShowType.Tribe;
				case ConfigModel.Param.SortTypeCharacter.Event: return ParamShowType.Event;
				case ConfigModel.Param.SortTypeCharacter.Style: return ParamShowType.Style;
			default: return ParamShowType.None;
		}
	}
    
	/// <summary>
	/// クルセイド用HP,SPステータスセット
	/// </summary>
	public void setCrusadeStatus()
	{
		// Finds the crusade card whose userCardId matches the unit's ucId; nothing changes when
		// none is found. m_Unit must be set before calling.
		var card = Singleton<GlobalDataManager>.I.m_Player.crusadeCards.Find(c => c.userCardId == m_Unit.ucId);
		if(card != null)
		{
			if ( card.isDead == true )
				{
					// 戦闘不能
					if (m_HPSPObj != null)
						m_HPSPObj.SetActive(false);

					// Uses the Collider on this same GameObject, not the m_Collider field.
					this.GetComponent<Collider>().enabled = false;

					if (m_FaceIcon != null)
						m_FaceIcon.SetCharaColor(Color.gray);
					if(m_Label != null)
						m_Label.text = "Dead";
				}
			else
				{
					this.GetComponent<Collider>().enabled = true;

					// 生存
					if (m_HPSPObj != null)
						m_HPSPObj.SetActive(true);
					// Hides the first star to make room for the gauges; m_Starts must have at
					// least one entry.
					m_Starts[0].gameObject.SetActive(false);	// 星隠す
					setHPSPBar(card);
				}
		}
	}
	
	/// <summary>
	/// HP,SPのバー表示
	/// </summary>
	/// <param name="card">Card.</param>
	public void setHPSPBar(CrusadeCardModel card)
	{
		// Gauge fill is current over skill-adjusted maximum, capped at 1: hp 150 against SkilledHP
		// 300 scales the HP bar to 0.5 on x, and hp above the maximum shows a full bar.
		float hpPercent = (float)card.hp / (float)m_Unit.SkilledHP;
		float spPercent = (float)card.sp / (float)m_Unit.SkilledSP;
		
		if( hpPercent > 1 )
		{
			hpPercent = 1;
		}
		if( spPercent > 1 )
		{
			spPercent = 1;
		}
		
		if (m_HPGauge != null)
			m_HPGauge.transform.localScale = new Vector3(hpPercent, 1, 1);
		if (m_SPGauge != null)
			m_SPGauge.transform.localScale = new Vector3(spPercent, 1, 1);
	}

	//================================================================
	private void LoadAssetPathCache()
	{
		// Adds each current path only if it is not already cached, so loading the same card twice
		// still leaves its two paths in the cache once.
		for (int i = 0; i < m_Paths.Count; i++)
		{
			if (m_PathsCache.Contains(m_Paths[i]) == false)
			{
				m_PathsCache.Add(m_Paths[i]);
			}
		}		
	}
	
	//================================================================
	//================================================================
	public void Unload()
	{
		// Merges the current request's paths first, so a load still in flight is released as well.
		LoadAssetPathCache();

		if (m_FaceIcon != null)
		{
            // The face icon's texture references are dropped before the assets are unloaded.
            m_FaceIcon.ResetCharaTexture();
            m_FaceIcon.charaTex = null;
            m_FaceIcon.maskTex = null;
		}

		if (Singleton<ResourceManager>.IsValid())
		{
			// Release is skipped when the ResourceManager is gone, but the cache is still cleared
			// below.
			Singleton<ResourceManager>.I.Unload(m_PathsCache, this);
		}
		
		m_PathsCache.Clear();
	}
	
	/// <summary>
	/// Shows the in-deck sprite only when asked and the card is a deck member; m_Unit must be set.
	/// </summary>
	public void ShowInMainDeckIcn(bool isShow)
    {
		if (m_SpriteInMainDeck != null)
		{
			m_SpriteInMainDeck.gameObject.SetActive(isShow && m_Unit.Card.IsInDeckMember);
		}
	}

	public void SetNewIconVisible(bool isShow)
	{
		// Both the icon and its shine must be wired; otherwise the call does nothing.
		if (m_SpriteNewIcon != null && m_SpriteNewShine != null)
		{
			m_SpriteNewIcon.gameObject.SetActive(isShow);
			m_SpriteNewShine.gameObject.SetActive(isShow);

			NewAnimation(m_SpriteNewIcon.gameObject, m_SpriteNewShine, isShow);
		}
	}

	/// <summary>
	/// アイコンそのものの表示用アニメーション定義
	/// </summary>
	/// <param name="obj"></param>
	private void NewAnimation(GameObject obj, UISpriteAnimation spriteAnimation, bool isShow)
	{
		// Stopping the named tween first keeps repeated calls from stacking loops.
		iTween.StopByName(obj, "NewAnimation");
		if (isShow)
		{
			// The loop squashes the icon to (1.25, 0.5), springs it back to full size over 0.75 s,
			// then resets the shine. After a 1.75 s delay it snaps back to the squashed scale and
			// calls this method again, so each cycle lasts about 2.5 s until the icon is hidden.
			Vector3 startScale = new Vector3(1.25f, 0.5f, 1.0f);

			Action tweenScaleUpEnd = () => {
				spriteAnimation.Reset();

				Action showEnd = () =>
				{
					NewAnimation(obj, spriteAnimation, isShow);
				};
				iTween.ScaleTo(obj, iTween.Hash(
					"name", "NewAnimation",
					"scale", startScale,
					"islocal", true,
					"time", 0.01f,
					"delay", 1.75f,
					"oncomplete", showEnd
				));
			};

			// 挙動初期化
			obj.transform.localScale = startScale;

			iTween.ScaleTo(obj, iTween.Hash(
				"name", "NewAnimation",
				"scale", new Vector3(1, 1, 1),
				"islocal", true,
				"time", 0.75f,
				"easetype", iTween.EaseType.easeOutElastic,
				"oncomplete", tweenScaleUpEnd
			));
		}
		else
		{
			// Hiding only resets the scale; the tween was already stopped above.
			obj.transform.localScale = new Vector3(1, 1, 1);
		}


	}
	
	/// <summary>
	/// Alternates the first and second bottom sprites until the coroutine is stopped. Each cycle
	/// waits m_WaitInfoBottomTime, fades one sprite out over m_ChangeInfoBottomTime, waits that
	/// long, then starts fading the other in. With the 1.0 and 0.2 defaults, a swap starts every
	/// 1.2 s.
	/// </summary>
	private IEnumerator ChangeBottomInfo()
	{
		m_ShowSecondEvol = true;
		while(true)
		{
			yield return new WaitForSeconds(m_WaitInfoBottomTime);
			if(m_ShowSecondEvol)
			{
				// Tween names are shared with OpenInternal, which stops these fades by name when
				// the cell is reopened.
				iTween.ValueTo(m_SpriteInfoBottom.gameObject, iTween.Hash(
							"name", m_HideBottomInfoName,
							"from", 1.0f,
							"to", 0.0f,
							"time", m_ChangeInfoBottomTime,
							"onupdate", new Action<float>((float v) => {
								m_SpriteInfoBottom.alpha = v;
							})
							));
				yield return new WaitForSeconds(m_ChangeInfoBottomTime);
				iTween.ValueTo(m_SpriteSecondEvol.gameObject, iTween.Hash(
							"name", m_ShowBottomInfoName,
							"from", 0.0f,
							"to", 1.0f,
							"time", m_ChangeInfoBottomTime,
							"onupdate", new Action<float>((float v) => {
								m_SpriteSecondEvol.alpha = v;
							})
							));
			}
			else
			{
				iTween.ValueTo(m_SpriteSecondEvol.gameObject, iTween.Hash(
							"name", m_HideBottomInfoName,
							"from", 1.0f,
							"to", 0.0f,
							"time", m_ChangeInfoBottomTime,
							"onupdate", new Action<float>((float v) => {
								m_SpriteSecondEvol.alpha = v;
							})
							));
				yield return new WaitForSeconds(m_ChangeInfoBottomTime);
				iTween.ValueTo(m_SpriteInfoBottom.gameObject, iTween.Hash(
							"name", m_ShowBottomInfoName,
							"from", 0.0f,
							"to", 1.0f,
							"time", m_ChangeInfoBottomTime,
							"onupdate", new Action<float>((float v) => {
								m_SpriteInfoBottom.alpha = v;
							})
							));
			}
			// Flips direction so the next cycle fades back the other way.
			m_ShowSecondEvol = !m_ShowSecondEvol;
		}
	}

	/// <summary>
	/// Disables the star sprite components rather than their GameObjects, disables the
	/// second-evolution sprite, and stops the bottom-info swap if one is running.
	/// </summary>
	public void SetRareDiable()
	{
		foreach (var s in m_Starts)
		{
			s.enabled = false;
		}
		if (m_SpriteSecondEvol != null)
		{
			m_SpriteSecondEvol.enabled = false;
		}
		if(m_ChangeInfoBottomCoroutine != null)
		{
			StopCoroutine(m_ChangeInfoBottomCoroutine);
		}
	}
	
	/// <summary>
	/// Without an attribute, star 0 sits at x -13 at full size. With one, star 0 moves to x 5 at
	/// 0.8 scale to make room, and the icon uses a two-digit sprite name: attribute 3 gives
	/// "att_03".
	/// </summary>
	private void SetupAttributeIcon(int attribute, bool isStarsOffset)
	{
		if (attribute <= 0)
		{
			if (isStarsOffset)
			{
				m_Starts[0].transform.localPosition = new Vector3(-13, -54, 0);
				m_Starts[0].transform.localScale = Vector3.one;
			}
			
			if (m_SpriteAttribute != null)
			{
				m_SpriteAttribute.gameObject.SetActive(false);
			}
		}
		else
		{
			if (isStarsOffset)
			{
				m_Starts[0].transform.localPosition = new Vector3(5, -54, 0);
				m_Starts[0].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			}
			
			if (m_SpriteAttribute != null)
			{
				m_SpriteAttribute.gameObject.SetActive(true);
				m_SpriteAttribute.spriteName = "att_" + attribute.ToString("D2");
			}
		}
	}
	
	/// <summary>
	/// Only attributes 1 to 4 can be shown; for example 2 gives "att_ene_02". Anything else hides
	/// the icon regardless of isShow.
	/// </summary>
	public void SetupWeaponAttributeIcon(int attribute, bool isShow)
	{
		if (m_SpriteWeaponAttribute == null)
			return;
		
		if (attribute <= 0 || attribute >=5)
		{
			m_SpriteWeaponAttribute.gameObject.SetActive(false);
		}
		else
		{
			m_SpriteWeaponAttribute.gameObject.SetActive(isShow);
			m_SpriteWeaponAttribute.spriteName = "att_ene_" + attribute.ToString("D2");
		}
	}
	
	/// <summary>
	/// The effect is rebuilt only when the attribute changes or none exists. It is instantiated
	/// only if its asset is already loaded; otherwise current_attribute stays unchanged, so a later
	/// call tries again.
	/// </summary>
	public void ShowElementEffect(int attribute)
	{
		if (attribute <= 0)
		{
			if (m_ElementEffectObj != null)
			{
				GameObject.Destroy(m_ElementEffectObj);
			}
		}
		else
		{
			// Attribute n reads entry n - 1 of ElementIconEffect; an attribute past the table's
			// end does nothing.
			int index = attribute - 1;
			if (UI_UnitSelectList.ElementIconEffect.Length > index)
			{
				if (this.current_attribute != attribute || m_ElementEffectObj == null)
				{
					if (m_ElementEffectObj != null)
					{
						GameObject.Destroy(m_ElementEffectObj);
					}
					
					int effectId = UI_UnitSelectList.ElementIconEffect[index];
					string path = AssetModel.Effect.GetAssetPath(effectId);
					if (Singleton<ResourceManager>.I.IsLoaded(path))
					{
						var obj = Singleton<ResourceManager>.I.Load(path);
						
						if (obj != null)
						{
							m_ElementEffectObj = GameObject.Instantiate(obj) as GameObject;
							m_ElementEffectObj.transform.parent = m_SpriteAttribute.transform;
							m_ElementEffectObj.transform.localPosition = Vector3.zero;
							m_SpriteAttribute.CreatePanel();
						}
						
						this.current_attribute = attribute;
					}
				}
				
				// The render queue is refreshed on every call so the effect draws in front of the
				// attribute sprite.
				if (m_ElementEffectObj != null)
				{
					int frontRendererQueue = Util.GetFrontRendererQueue(m_SpriteAttribute);
					Util.SetEffectRendererQueue(m_ElementEffectObj.transform, frontRendererQueue);
				}
			}
		}
	}
	
	public void ShowAdvancedJobIconEffect()
	{
		if (m_Unit == null)
			return;
		
		// weaponId n selects AdvancedJobEffects entry n - 1. An out-of-range index, or a card that
		// is not an advanced job, removes any existing effect.
		int index = m_Unit.Card.weaponId -1;
		
		if (index < 0 || UI_UnitSelectList.AdvancedJobEffects.Length <= index || m_Unit.Card.IsAdvancedJob == false)
		{
			if (m_AdvancedJobIconEffectObj != null)
			{
				GameObject.Destroy(m_AdvancedJobIconEffectObj);
			}
			return;
		}
		
		// Rebuilds only for a new weapon index or a missing effect; as with the element effect,
		// the asset must already be loaded.
		if (this.current_weapon != index || m_AdvancedJobIconEffectObj == null)
		{
			if (m_AdvancedJobIconEffectObj != null)
			{
				GameObject.Destroy(m_AdvancedJobIconEffectObj);
			}
			
			int effectId = UI_UnitSelectList.AdvancedJobEffects[index];
			string path = AssetModel.Effect.GetAssetPath(effectId);
			if (Singleton<ResourceManager>.I.IsLoaded(path))
			{
				var obj = Singleton<ResourceManager>.I.Load(path);
				
				if (obj != null)
				{
					m_AdvancedJobIconEffectObj = GameObject.Instantiate(obj) as GameObject;
					m_AdvancedJobIconEffectObj.transform.parent = m_WeaponIcon.transform;
					m_AdvancedJobIconEffectObj.transform.localPosition = Vector3.zero;
					m_WeaponIcon.CreatePanel();
				}

				this.current_weapon = index;
			}
		}

		if (m_AdvancedJobIconEffectObj != null)
		{
			int frontRendererQueue = Util.GetFrontRendererQueue(m_WeaponIcon);
			Util.SetEffectRendererQueue(m_AdvancedJobIconEffectObj.transform, frontRendererQueue);
		}
	}
	
	/// <summary>
	/// The rarity anchor is refreshed only when this is called, so callers run it after the layout
	/// changes.
	/// </summary>
	public void UpdateRarityAnchor()
	{
		if (m_RarityAnchor != null)
		{
			m_RarityAnchor.ManualUpdate();
		}
	}
	
	/// <summary>
	/// Locks the face icon directly; m_FaceIcon must be non-null.
	/// </summary>
	public void Lock()
	{
		m_FaceIcon.Lock();
	}

	public void SetLockIcon(bool act)
	{
		if(m_LockSprite!=null)
		{
			m_LockSprite.SetActive(act);	
		}
	}
	public static string GetPresentIconSpriteName(bool isAdvancedJob)
	{
		// Advanced-job cards use their own present sprite; all others share "icn_present".
		return isAdvancedJob ? "advanced_job_icn_present_1" : "icn_present";
	}

    /// <summary>
    /// リーダー用アイコン
    /// </summary>
    /// <returns></returns>
    public UILabel GetLeaderLabel()
    {
        // Returns the leader label for the caller to fill; nothing else in this class writes to
        // it.
        return m_LabelLeader;
    }
}
