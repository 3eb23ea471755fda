/*
 * Drives a deck-editing screen: a paged 5 by 3 grid of owned units that can be sorted and
 * filtered, four deck slots held in m_SelectUnits, and 3D character models standing in the scene
 * for each filled slot. Open (or Setup followed by PreSetupOpen) subscribes the gesture handlers,
 * copies the current deck into the slots and starts the slide-in coroutine; Clear undoes the
 * subscriptions and destroys the models, and Close returns the chosen units through the close
 * callback. Touch, press, drag and release events lead into SetSelectUnit, ExchangeSelectUnit and
 * RemoveSelectUnit, which edit m_SelectUnits and then refresh the grid, the slot items and the
 * models in that order. Model loading is asynchronous and sets m_IsLoading, and while it is set
 * those editing methods return without changing the slots.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

// キャラ選択リスト
public partial class UI_UnitSelectList : MonoBehaviour
{
	// エラー定義
	public enum Error
	{
		/// <summary>
		/// Results of slot edits; ShowErrorDialog turns each non-None value into a message, and
		/// values it has no case for (such as IsImmportant or Unknown) get the generic message.
		/// </summary>
		None						= 0,    // エラーなし
		IsItemCard					= 1,	// アイテムカード
		IsRune						= 2,	// ルーン
		IsImmportant				= 3,    // 編成重要キャラに関する制約違反
		AlreadyBased				= 4,	// 既にベースキャラクターです
		AlreadySelected				= 5,	// 既にデッキに入ってます
		SettingHandUnit				= 6,	// 他の手札にセットしているキャラです
		NumLimitOver				= 7,	// 編成可能数を超えます
		TutorialLeaderChange		= 8,	// チュートリアルのためデッキ配置を変更できません
		AlreadyJoined				= 9,	// 既に参加しています
		StockShortage				= 10,	// 空き所持枠が足りません
		IsExchanged					= 11,	// fusionのため入れ替えられない
		IsExclusive 				= 12,	// 排他キャラのため入れ替えられない

		IsInDeckMember				= 13,	// デッキメンバーのため入れ替えおよび外すことが出来ない
		IsInExplore					= 14,	// 探索中のキャラのため編成できない
		IsInOtherExploreDeck		= 15,	// 他の探索デッキにセットしているキャラです
		ExoloreInvalidChara			= 16,	// 探索には男性キャラのみしか編成できない.
		StaminaEmpty				= 17,	// 体力がなくなると編成できない.
		Unknown						= 18,   // 不明なエラー
    }
	/// <summary>
	/// Grid layout is 5 columns by 3 rows, so UnitNumParPage must stay equal to their product (15);
	/// Awake builds that many items and paging skips that many units per page.
	/// </summary>
	public const int UnitNumParLine = 5;
	public const int UnitNumParColumn = 3;
	public const int UnitNumParPage = 15;

    /// <summary>
    /// Turned on at the start and off at the end of OpenImp and ChangeDeckImp.
    /// </summary>
    [SerializeField]
    protected GameObject m_OverAll;
    [SerializeField]
	public GameObject m_StockUnitParent;
   	[SerializeField]
	public GameObject m_SelectUnitParent;
	[SerializeField]
	protected UIButton m_ButtonUnitArrowL;
	[SerializeField]
	protected UIButton m_ButtonUnitArrowR;
    [SerializeField]
    public UIButton m_ButtonOK;
    [SerializeField]
    protected UIButton m_ButtonArrowL;
    [SerializeField]
    protected UIButton m_ButtonArrowR;
    [SerializeField]
    protected UILabel m_LabelPage;
    [SerializeField]
    protected UILabel m_LabelUnitNum;
	[SerializeField]
	protected UISprite m_UnitListItemDummy;
	[SerializeField]
	protected GameObject m_SlotsObject;
	/// <summary>
	/// One entry per deck slot; Open and Setup create one CharacterInfo per entry, so this count
	/// fixes how many models can stand in the scene.
	/// </summary>
	[SerializeField]
	protected List<GameObject> m_SlotItems;
	[SerializeField]
	protected List<GameObject> m_SlotUnits;
	[SerializeField]
	public List<GameObject> m_SelectEmptyItems;
	[SerializeField]
	protected GameObject m_UnitsStock;
    [SerializeField]
    protected GameObject m_ParentObject;
    [SerializeField]
    protected UIButton m_ButtonSort;
    [SerializeField]
    protected UILabel m_LabelSort;
    [SerializeField]
    protected UILabel m_LabelNoUnits;
    [SerializeField]
    protected List<UISprite> m_spriteWeaponAttributes;
    [SerializeField]
    protected List<UIAnchor> m_anchorWeaponAttributes;

    protected List<UnitModel.Param>			m_StockUnits			= new List<UnitModel.Param>();
	protected List<UI_UnitListItem>			m_StockUnitListItems	= new List<UI_UnitListItem>();
	/// <summary>
	/// The four deck slots being edited, null meaning empty. Index i lines up with
	/// m_SelectUnitListItems[i], m_SlotUnits[i] and, through LoadAsyncCharacter,
	/// m_CharacterInfos[i].
	/// </summary>
	protected UnitModel.Param[]				m_SelectUnits			= new UnitModel.Param[4];
	protected UI_UnitListItem[]				m_SelectUnitListItems	= new UI_UnitListItem[4];
	/// <summary>
	/// One per slot item; LoadAsyncCharacter binds info i to slot i and keeps its loaded Player
	/// between calls, so unchanged slots are not reloaded.
	/// </summary>
	protected List<CharacterInfo>			m_CharacterInfos		= new List<CharacterInfo>();
	/// <summary>
	/// Deck number at the time Open ran; Setup does not set it.
	/// </summary>
	protected int							m_OpenDeckNo;

	/// <summary>
	/// Receives the base unit and either the slot array itself or null when the screen closes
	/// without deciding.
	/// </summary>
	protected Action<UnitModel.Param, UnitModel.Param[]>	m_OnClose;

	protected int							m_Page;
	/// <summary>
	/// Holds the old page only while UpdateStockItems runs, which compares it with m_Page to choose
	/// the slide direction; Open(int) sets it equal to m_Page again afterwards.
	/// </summary>
	protected int							m_PrevPage;
	protected UnitModel.Param				m_BaseUnit;
	protected UI_UnitListItem				m_BaseUnitListItem;

	/// <summary>
	/// Screen positions of the current touch: where it started, where it ended, and the latest drag
	/// point recorded by the active drag handler.
	/// </summary>
	protected Vector2						m_SwipStartPos;
	protected Vector2						m_SwipEndPos;
	protected Vector2						m_DraggingPos;
	protected UI_UnitListItem				m_DraggingUnit;
	/// <summary>
	/// Collider object hit at touch-down; later handlers test its name and its parent's name to
	/// tell a page swipe, a deck swipe and a slot edit apart, and OnTouchUp clears it.
	/// </summary>
	protected GameObject					m_StartDraggingObject;

	/// <summary>
	/// Per-press drag handler chosen in OnPress and cleared in OnRelease; OnDragging forwards each
	/// drag event to it.
	/// </summary>
	protected Action<DragInfo>				m_OnDragging;

	protected bool m_DisableSoulAndWeapon;		// ソウル＆武器変更無効
	protected bool m_DisableSoul;				// ソウル変更無効
	public Action<UnitModel.Param, Action>	m_OpenSoulTree;
	public Action<UnitModel.Param, Action>  m_OpenWeaponEdit;
	public Action<UnitModel.Param, Action, int> m_OpenAccessoryEdit;
	public Action							m_OnOpenPage;
	public bool								m_isChangingSceneInParty;

	// 上位画面にて変更されたデータをチェックするフラグ.
	private bool							isUpdateFavorite;	// お気に入り情報が変更されているかどうか?
	private bool							isChangedUnitStyle;	// ユニットStyleの変更をしているかどうか?

	protected UI_UnitSortList				m_UnitSortList;
	public	Action<UI_UnitListItem>			m_OnSetSelectUnit;

	protected bool							m_IsCrusade = false;
	/// <summary>
	/// True while LoadAsyncCharacter runs; slot edits return early during that time so
	/// m_SelectUnits cannot change under the loader.
	/// </summary>
	private	 bool							m_IsLoading = false;

	/// <summary>
	/// One-shot request from RefreshView that makes ShowObjects reload default data and animations
	/// for the next model it reaches.
	/// </summary>
	private bool m_needsLoadAnimation;

	//--------------------------------
	// LevelMaxuped用
	//--------------------------------
	public List<UnitModel.Param>					StockUnits			{ get { return m_StockUnits; } }
	public List<UI_UnitListItem>					StockUnitListItems	{ get { return m_StockUnitListItems; } }
	public UnitModel.Param[]						SelectUnits			{ get { return m_SelectUnits; } }
	public UI_UnitListItem[]						SelectUnitListItems	{ get { return m_SelectUnitListItems; } }
	public UnitModel.Param							BaseUnit			{ get { return m_BaseUnit; } }
	public UI_UnitListItem							BaseUnitListItem	{ get { return m_BaseUnitListItem; } }

	// グローバル
	public bool IsUpdateFavorite { get{ return isUpdateFavorite;} set{ isUpdateFavorite = value ;}}

	/// <summary>
	/// プレイヤーキャラのスケール値を取得するよ。
	/// </summary>
	protected virtual float GetPlayerScale()
	{
		// Applied as the uniform local scale of every model spawned in LoadAsyncCharacter_Impl.
		return 6f;
	}

	/// <summary>
	/// Builds the fixed pool of grid items once; paging later reuses the same 15 objects by
	/// rebinding data rather than creating new ones.
	/// </summary>
	protected virtual void Awake()
	{
		// カード選択表示初期化 - 5 x 3 枚
		for (int i = 0, m = UnitNumParPage; i < m; i++)
		{
			// カード作成
			GameObject prefab = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
			prefab.transform.parent = m_StockUnitParent.transform;

			// Positions are centred on the middle cell: i = 0 gives x = (0 - 2) * 135 = -270 and y
			// = (0 - 1) * -140 = 140; i = 7 gives 0 and 0; i = 14 gives 270 and -140.
			float x = ((i % UnitNumParLine) - (int)(UnitNumParLine/2)) * 135f;
			float y = ((i / UnitNumParLine) - (int)(UnitNumParColumn/2)) * -140f;

			prefab.transform.localPosition = new Vector3(x, y, -1f);
			prefab.transform.localScale = Vector3.one;
			UI_UnitListItem item = prefab.GetComponent<UI_UnitListItem>();
			m_StockUnitListItems.Add(item);
		}

		// ソートウィンドウ作成
		var lsort = Instantiate(Resources.Load("UI/Prefabs/UI_UnitSortList")) as GameObject;
		lsort.transform.parent = transform;
		lsort.transform.localScale = Vector3.one;
		lsort.transform.localPosition = Vector3.zero;
		m_UnitSortList = lsort.GetComponent<UI_UnitSortList>();
		// The sort window starts hidden; the "Button Rotation" handler shows it and its callback
		// hides it again.
		m_UnitSortList.gameObject.SetActive(false);

		m_LabelSort.text = SortTypeToMessage(SortType);
		m_IsLoading		 = false;
	}

	/// <summary>
	/// Runs every frame so element effects appear as soon as their assets have loaded;
	/// ShowElementEffect does nothing once an effect exists for an unchanged element, so calling it
	/// repeatedly only creates missing effects.
	/// </summary>
	protected virtual void Update()
	{
		// C戦メイトスロット内ユニットの属性のエフェクト生成
		for (int i = 0; i < m_SlotUnits.Count; i++)
		{
			UI_UnitListItem item = m_SelectUnitListItems[i];
			if (item != null && item.gameObject.activeSelf)
			{
				item.ShowElementEffect(item.m_Unit.Card.elementType);
				item.ShowAdvancedJobIconEffect();
			}
		}

		// 配置ユニットの属性エフェクト生成
		for (int i = 0; i < m_CharacterInfos.Count; i++)
		{
			CharacterInfo info = m_CharacterInfos[i];
			UnitModel.Param unit = info.m_Unit;
			if (info.m_Character != null
				&& unit != null)
			{
				ShowElementEffect(info);
			}
		}
	}

	/// <summary>
	/// Destroys each model's element effect and resets m_CurrentElement to -1, so after re-enabling
	/// Update recreates the effects.
	/// </summary>
	protected virtual void OnDisable()
	{
		for (int i = 0; i < m_CharacterInfos.Count; i++)
		{
			CharacterInfo info = m_CharacterInfos[i];
			if (info != null
				&& info.m_ElementEffect != null)
			{
				info.m_CurrentElement = -1;
				Destroy(info.m_ElementEffect);
			}
		}
	}

	protected virtual void OnDestroy()
	{
		// Makes sure the gesture handlers are removed and the models destroyed even when the
		// screen is destroyed without Close.
		Clear();
	}

	// タッチダウン
	protected virtual void OnTouchDown(Vector2 pos)
	{
		// Touches are ignored while the common UI's frontal collider is set; OnTouchUp and
		// OnDragging apply the same rule.
		if (Singleton<UIManager>.I.CommonUI.FrontalCollider) return;

		m_SwipStartPos = m_SwipEndPos = pos;

		// Raycast reach is the UI camera's rangeDistance when positive, otherwise its far minus
		// near clip distance, and the mask keeps only layers both rendered and accepted for
		// events; OnTouchUp and OnDrop repeat this computation.
		Ray ray = Singleton<UIManager>.I.UICamera.camera.ScreenPointToRay(m_SwipStartPos);
		int mask = Singleton<UIManager>.I.UICamera.camera.cullingMask & Singleton<UIManager>.I.UICamera.eventReceiverMask;
		float depth = Singleton<UIManager>.I.UICamera.rangeDistance > 0f ? Singleton<UIManager>.I.UICamera.rangeDistance : ( Singleton<UIManager>.I.UICamera.camera.farClipPlane - Singleton<UIManager>.I.UICamera.camera.nearClipPlane );
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, depth, mask))
		{
			// When nothing is hit the previous value stays; OnTouchUp clears it at the end of
			// every gesture.
			m_StartDraggingObject = hit.collider.gameObject;
		}
	}

	// タッチアップ
	protected virtual void OnTouchUp(Vector2 pos)
	{
		if (Singleton<UIManager>.I.CommonUI.FrontalCollider) return;

		m_SwipEndPos = pos;

		if (null == m_StartDraggingObject)
		{
			return;
		}

		Ray	ray	  = Singleton<UIManager>.I.UICamera.camera.ScreenPointToRay(m_SwipEndPos);
		int mask  = Singleton<UIManager>.I.UICamera.camera.cullingMask & Singleton<UIManager>.I.UICamera.eventReceiverMask;
		float depth = Singleton<UIManager>.I.UICamera.rangeDistance > 0f ? Singleton<UIManager>.I.UICamera.rangeDistance : ( Singleton<UIManager>.I.UICamera.camera.farClipPlane - Singleton<UIManager>.I.UICamera.camera.nearClipPlane );

		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, depth, mask))
		{
			// とりあえず左右スワイプでページめくり
			if ( m_StartDraggingObject.name.Contains("StockUnitWindow") && hit.collider.gameObject.name.Contains("StockUnitWindow"))
			{
				// diff is start minus end, so a negative x means the finger moved right and opens
				// the previous page. The swipe needs more than 20 px of horizontal travel and
				// start.y - end.y of at most 100; e.g. start (300,400) and end (200,380) give diff
				// (100,20) and open the next page.
				Vector2 diff = m_SwipStartPos - m_SwipEndPos;
				if(100f >= diff.y
				&& 20f < Mathf.Abs(diff.x))
				{
					if( 0f > diff.x)
					{
						Open(m_Page-1);
					}
					else
					{
						Open(m_Page+1);
					}
				}
			}
            // 編成キャラスワイプでデッキ切り替え
            else if(m_StartDraggingObject.transform.parent.name.Contains("UI_UnitListItem")
            		 || m_StartDraggingObject.name.Contains("Empty")
					 || m_StartDraggingObject.name.Contains("SlotsBGL")
					 || m_StartDraggingObject.name.Contains("SlotsBGR"))
            {
				// 宛先もユニットかスロットならデッキ操作
				if(hit.collider.gameObject.transform.parent.name.Contains("UI_UnitListItem")
					  || hit.collider.gameObject.name.Contains("Empty")
					  || hit.collider.gameObject.name.Contains("SlotsBGL")
					  || hit.collider.gameObject.name.Contains("SlotsBGR"))
				{
					bool bDone = false;
					// A drag from one slot character trigger to another slot character trigger
					// tries a swap first; bDone becomes true only when ExchangeSelectUnit returned
					// None, which then skips the deck swipe below.
					if(m_StartDraggingObject.transform.parent.name.Contains("UI_UnitListItemM")
					   && hit.collider.gameObject.transform.parent.name.Contains("UI_UnitListItemM"))
					{
						UI_UnitListItem listM0 = m_StartDraggingObject.transform.parent.GetComponent<UI_UnitListItem>();
						if(listM0.TriggerCharacter != null
						   && listM0.TriggerCharacter.gameObject == m_StartDraggingObject)
						{
							UI_UnitListItem listM1 = hit.collider.transform.parent.GetComponent<UI_UnitListItem>();
							if(listM1.TriggerCharacter != null
							   && listM1.TriggerCharacter == hit.collider)
							{
								Error err = ExchangeSelectUnit(listM0, listM1);
								bDone = !ShowErrorDialog(err);
							}
						}
					}

					// Otherwise the gesture may switch decks, but only if it did not start on a
					// list item or started on that item's status trigger.
					UI_UnitListItem list = m_StartDraggingObject.transform.parent.GetComponent<UI_UnitListItem>();
					if(!bDone
					   && (null == list || list.TriggerStatus.gameObject == m_StartDraggingObject))
					{
						// dot is the cosine of the angle between the swipe and +x, so |dot| >= 0.8
						// accepts swipes within about 37 degrees of horizontal, and the raw x
						// travel must exceed 20 px. A swipe to the right (dot > 0) goes to the
						// lower deck number, to the left to the higher one.
						Vector2 diff = m_SwipEndPos - m_SwipStartPos;
                        float   m    = diff.x; 		
                        diff.Normalize();
                        float dot = Vector2.Dot(Vector2.right, new Vector2(diff.x, diff.y));

						// １キャラ前後送りでデッキ切り
						if(0.8f <= Mathf.Abs(dot)
						   && 20f < Mathf.Abs(m))
						{
                            int deckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
                            if (0f < dot)
							{
								deckNo--;
							}
							else
							{
								deckNo++;
							}

							// The number is passed unwrapped; ChangeDeck wraps it, so -1 becomes
							// the last deck and decks.Count becomes 0.
							if(CanChangeDeck(deckNo))
							{
                                ChangeDeck(deckNo);
							}
						}
					}
				}
			}
		}

		m_StartDraggingObject = null;
		if(null != m_UnitListItemDummy)
		{
			// Moves the drag dummy away to local (1024, 1024) at the end of every touch; OnDrop
			// does the same.
			m_UnitListItemDummy.transform.localPosition = new Vector3(1024f, 1024f, 0f);
		}
	}

	/// <summary>
	/// キャンセルイベントを外部から来るよ。
	/// 基本閉じた時の結果のデッキを参照する場合に使用する(撤退ダイアログ)
	/// </summary>
	public virtual void OnCancelEvent(bool forceClose = false)
	{
	}


	/// <summary>
	/// Pulses the drag dummy's alpha between 0.2 and 1 in a one-second ping-pong loop for the
	/// lifetime of this object.
	/// </summary>
	private void Start()
	{
		iTween.ValueTo
		(
			this.gameObject,
			iTween.Hash("from", 0.2, "to", 1, "time", 1, "looptype", iTween.LoopType.pingPong, "onupdate", new Action<float>(
			(float v) =>
			{
				Color c = this.m_UnitListItemDummy.color;
				c.a = v;

				this.m_UnitListItemDummy.color = c;
			}))
		);
	}

	public void EnableOverAll(bool bEnable)
	{
		m_OverAll.SetActive(bEnable);
	}

	/// <summary>
	/// Makes deckNo the player's current deck and refills the slots from that deck's hand units in
	/// order, leaving slots past the hand count null. Numbers at or above decks.Count are ignored
	/// and leave the slots as they were; ChangeDeck wraps its number before this is reached.
	/// </summary>
	protected virtual void SetDeckNo(int deckNo)
	{
		if (Singleton<GlobalDataManager>.I.m_Player.decks.Count <= deckNo)
		{
			return;
		}
		Singleton<GlobalDataManager>.I.m_Player.status.deckNo = deckNo;

		// クリア
		foreach (var v in m_SelectUnits.Select((v, i) => new { v, i }))
		{
			m_SelectUnits[v.i] = null;
		}

		// 指定デッキから配置
		foreach (var v in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Select((v, i) => new { v, i }))
		{
			m_SelectUnits[v.i] = v.v;
		}
	}

	// 開く
	public void Open(List<UnitModel.Param> units, Action<UnitModel.Param, UnitModel.Param[]> onClose)
	{
		Open(units, false, onClose);
	}

	// 開く
   public virtual void Open(List<UnitModel.Param> units, bool disableSoulAndWeapon, Action<UnitModel.Param, UnitModel.Param[]> onClose, bool disableSoul = false)
	{
		// Not a scene change, so Clear below may start its collection coroutine.
		m_isChangingSceneInParty = false;
		// Clear first destroys models from a previous open and removes the gesture handlers, so
		// the += below never leaves duplicate subscriptions.
		Clear();
		{
			// Each slot item gets a CharacterInfo with a new parent object under the
			// OutGameManager; the model and its element effect are later parented to it, and Clear
			// destroys it.
			foreach (var v in m_SlotItems.Select((v, i) => new { v, i }))
			{
				var info = new CharacterInfo();
				var charaParent = new GameObject();
				charaParent.transform.parent		= Singleton<OutGameManager>.I.transform;
				charaParent.transform.localScale	= Vector3.one;
				charaParent.transform.localPosition	= Vector3.zero;
				charaParent.name					= "CharacterParent" + v.i;
				info.m_CharacterParent				= charaParent;
				m_CharacterInfos.Add(info);
			}
		}

		EnableOverAll(true);
		Gesture.onDraggingE		+= OnDragging;
		Gesture.onTouchDownE	+= OnTouchDown;
		Gesture.onTouchUpE		+= OnTouchUp;

		m_OnClose = onClose;
		
		m_StockUnits = units;
		{
			foreach (var param in m_StockUnits)
			{
				param.SetupPassiveSkill();
			}

			//現在のデッキ番号をつっこもう
			m_OpenDeckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
			SetDeckNo(Singleton<GlobalDataManager>.I.m_Player.status.deckNo);
			m_Page = 0;
			m_PrevPage = 0;

			// All grid items are hidden first; UpdateStockItems reactivates only those with a unit
			// on the current page.
			foreach (var item in m_StockUnitListItems)
			{
				item.gameObject.SetActive(false);
			}

			// The extra 0.5 s delay on the item slide matches the 0.5 s rise of the stock panel in
			// OpenImp.
			UpdateStockItems( true, 0.5f );
			UpdateSelectItems();
			// Every character parent starts at PosDeckIn, and OpenImp walks each model from there
			// to its slot.
			foreach (var info in m_CharacterInfos)
			{
				info.m_CharacterParent.transform.localPosition = CharacterInfo.PosDeckIn;
			}

			m_DisableSoulAndWeapon = disableSoulAndWeapon;
			isChangedUnitStyle = false;
			m_DisableSoul = disableSoul;

			StartCoroutine(OpenImp());
		}
	}

	// 開く
	protected virtual IEnumerator OpenImp()
	{
		// Slides the stock panel up from y = -1280 and the slot items down from y = 1280
		// (staggered 0.1 s apart), waits 0.5 s, loads the models, walks each to its slot, requests
		// effect assets, and after another 0.5 s turns the overlay off.
		for (int i = 0; i < m_anchorWeaponAttributes.Count; i++)
		{
			m_anchorWeaponAttributes[i].ManualUpdate();
		}


		m_UnitsStock.transform.localPosition = new Vector3(0f, -1280f);
		iTween.MoveTo(m_UnitsStock, iTween.Hash("y", 0f, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart));

		for (int i = 0; i < m_SlotItems.Count; i++)
		{
			// Each slot item is placed at its final position for UpdateRarityAnchor, then moved to
			// the start of its slide.
			m_SlotItems[i].transform.localPosition = Vector3.zero;
			m_SelectUnitListItems[i].UpdateRarityAnchor();
			m_SlotItems[i].transform.localPosition = new Vector3(0f, 1280f);
			iTween.MoveTo(m_SlotItems[i], iTween.Hash("y", 0f, "islocal", true, "time", 0.5f, "delay", i * 0.1f, "easetype", iTween.EaseType.easeInOutQuart));
		}

		yield return new WaitForSeconds(0.5f);

		// bLoad is captured by the callback, and the loop polls it once per frame until
		// LoadAsyncCharacter reports completion.
		bool bLoad = true;
		LoadAsyncCharacter(m_SelectUnits, delegate
		{
			bLoad = false;
		});

		while (bLoad)
		{
			yield return new WaitForEndOfFrame();
		}

		for (int i = 0; i < m_SelectUnits.Length; i++)
		{
			CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
			if (info != null)
			{
				WalkCharacter(info, GetDeckCharaPos(i), 0.5f);
			}
		}

		LoadEffectRequest();

		yield return new WaitForSeconds(0.5f);
		EnableOverAll(false);
	}

	// 次のページを開く
	protected virtual void Open(int page)
	{
		if (page < 0)
		{
			return;
		}
		// Out-of-range pages are ignored. The last page index is (count - 1) / 15 in integer
		// division: 31 visible units give 30 / 15 = 2, so pages 0 to 2 exist; with 0 units -1 / 15
		// truncates to 0, so page 0 stays valid.
		if (((CountDisplayUnits() - 1) / UnitNumParPage) < page)
		{
			return;
		}

		Singleton<SoundManager>.I.Play(SoundManager.SE.off);
		// UpdateStockItems reads the old page from m_PrevPage to choose the slide direction.
		m_PrevPage = m_Page;
		m_Page = page;

		foreach (var item in m_StockUnitListItems)
		{
			item.gameObject.SetActive(false);
		}
		UpdateStockItems(true);
		UpdateSelectItems();

		m_PrevPage = m_Page;

		if (m_OnOpenPage != null)
		{
			m_OnOpenPage();
		}
	}

	// セットアップ.
	public virtual void Setup(List<UnitModel.Param> units, bool disableSoulAndWeapon, Action<UnitModel.Param, UnitModel.Param[]> onClose)
	{
		// Prepares the same state as Open but neither loads the current deck into the slots nor
		// starts the open animation, so m_SelectUnits keeps whatever it held; PreSetupOpen must
		// follow to build the visuals and run OpenImp.
		Clear();
		{
			foreach (var v in m_SlotItems.Select((v, i) => new { v, i }))
			{
				var info = new CharacterInfo();
				var charaParent = new GameObject();
				charaParent.transform.parent		= Singleton<OutGameManager>.I.transform;
				charaParent.transform.localScale	= Vector3.one;
				charaParent.transform.localPosition	= Vector3.zero;
				charaParent.name					= "CharacterParent" + v.i;
				info.m_CharacterParent				= charaParent;
				m_CharacterInfos.Add(info);
			}
		}

		EnableOverAll(true);
		Gesture.onDraggingE		+= OnDragging;
		Gesture.onTouchDownE	+= OnTouchDown;
		Gesture.onTouchUpE		+= OnTouchUp;

		m_OnClose = onClose;

		m_StockUnits = units;
		{
			foreach (var param in m_StockUnits)
			{
				param.SetupPassiveSkill();
			}

			m_Page = 0;
			m_PrevPage = 0;

			foreach (var item in m_StockUnitListItems)
			{
				item.gameObject.SetActive(false);
			}

			//ここでは配置をしない方針にしました。
			m_DisableSoulAndWeapon = disableSoulAndWeapon;
		}
	}

	//モーダル表示をしない方針になったので、各項目をセットアップする処理を抜き出す
	public virtual void PreSetupOpen()
	{
		// Second half of Open for use after Setup: fills the grid and slots, puts every character
		// at PosDeckIn and starts OpenImp.
		UpdateStockItems( true, 0.5f );
		UpdateSelectItems();
		foreach (var info in m_CharacterInfos)
		{
			info.m_CharacterParent.transform.localPosition = CharacterInfo.PosDeckIn;
		}
		StartCoroutine(OpenImp());
	}

	protected virtual void CloseSortListForce()
	{
		if (m_UnitSortList != null)
		{
			m_UnitSortList.Close();
		}
	}

	// 閉じる
	public virtual void Close(bool isDecide)
	{
		// A CanClose override can veto closing; the base version always allows it.
		if (CanClose() == false)
			return;

		// Grid items unload their data and hide before Clear destroys the models.
		for (int i = 0; i < m_StockUnitListItems.Count; i++)
		{
			m_StockUnitListItems[i].Unload();
			m_StockUnitListItems[i].gameObject.SetActive(false);
		}

		CloseSortListForce();
		Clear();

		// Only in the Area scene is the style-change flag gathered by ShowObjects handed back to
		// the global flag, and |= keeps a true that was already there.
		if(Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Area )
		{
			Singleton<GlobalDataManager>.I.IsDeckEditFormChanged |= isChangedUnitStyle;
		}

		if (m_OnClose != null)
		{
			// On decide the caller receives the m_SelectUnits array itself (arrays are
			// references), otherwise null.
			m_OnClose(m_BaseUnit, !isDecide ? null : m_SelectUnits);
		}
	}

	// 閉じられるかチェック
	protected virtual bool CanClose()
	{
		bool result = true;

		return result;
	}

	// クリア
	public virtual void Clear()
	{
		// Destroys each model and its parent, empties m_CharacterInfos and removes the gesture
		// handlers; removing a handler that is not subscribed does nothing, so Clear can run any
		// number of times.
		foreach (CharacterInfo info in m_CharacterInfos)
		{
			if(null != info.m_Character)
			{
				Destroy(info.m_Character.gameObject);
			}
			if(null != info.m_CharacterParent)
			{
				Destroy(info.m_CharacterParent);
			}
		}
		m_CharacterInfos.Clear();

		Gesture.onDraggingE		-= OnDragging;
		Gesture.onTouchDownE	-= OnTouchDown;
		Gesture.onTouchUpE		-= OnTouchUp;

		// Assets loaded with this object as owner are released, and a collection coroutine runs
		// unless a scene change is in progress or this object is inactive, since StartCoroutine
		// needs an active object.
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
			if (m_isChangingSceneInParty == false && gameObject.activeSelf)
			{
				StartCoroutine(Util.GCCollectAsync());
			}
		}
	}

	// スロットキャラ位置	
	public virtual Vector3 GetDeckCharaPos(int index)
	{
		// index must be 0 to 3, matching the four PosDeckChara entries.
		return CharacterInfo.PosDeckChara[index];
	}

	// デッキ切り替え
	protected virtual void ChangeDeck(int deckNo)
	{
		bool	bMoveLeft;
		// Wraps the number around the deck list and picks the slide direction: below 0 goes to the
		// last deck moving right, past the end goes to deck 0 moving left, otherwise it moves left
		// when the number increases. With 3 decks, -1 becomes 2 and 3 becomes 0.
		if(deckNo < 0)
		{
			deckNo   = Singleton<GlobalDataManager>.I.m_Player.decks.Count - 1;
			bMoveLeft= false;
		}
		else if(Singleton<GlobalDataManager>.I.m_Player.decks.Count <= deckNo)
		{
			deckNo		= 0;
			bMoveLeft	= true;
		}
		else
		{
			bMoveLeft	= Singleton<GlobalDataManager>.I.m_Player.status.deckNo < deckNo;
		}

		StartCoroutine(ChangeDeckImp(deckNo, bMoveLeft));
	}

	// デッキチェンジ条件チェック
	protected virtual bool CanChangeDeck(int deckNo)
	{
		// The base version allows every change; UpdateUnitButtonArrow and the deck swipe both
		// consult it, so an override also hides the deck arrows.
		bool result = true;

		return result;
	}

	// デッキ切り替え実装
	protected IEnumerator ChangeDeckImp(int deckNo, bool moveLeft)
	{
		// Walks the current models off, slides the slot panel out by 960 units, swaps in the new
		// deck, loads its models, walks them in from the opposite side and slides the panel back,
		// keeping the overlay on through two 0.5 s waits plus the load.
		Singleton<SoundManager>.I.Play(SoundManager.SE.off);
		EnableOverAll(true);
		for (int i = 0; i < m_SelectUnits.Length;i++)
		{
			CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
			if (info != null)
			{
				// Moving left, current models walk to PosDeckOut (x = 15) and new ones later enter
				// from PosDeckIn (x = -15); moving right the sides are reversed.
				if(moveLeft)
				{
					WalkCharacter(info, CharacterInfo.PosDeckOut, 0.5f);
				}
				else
				{
					WalkCharacter(info, CharacterInfo.PosDeckIn, 0.5f);
				}
			}
		}

		// スレット移動演出
		m_SlotsObject.transform.localPosition = Vector3.zero;
		iTween.MoveTo( m_SlotsObject,
					   iTween.Hash
					   (
							"x",
							moveLeft ? -960f : 960f,
							"islocal",
							true,
							"time",
							0.5f,
							"easetype",
							iTween.EaseType.linear
					   )
		);
		yield return new WaitForSeconds(0.5f);

		SetDeckNo(deckNo);

		// セット
		UpdateStockItems(false);
		UpdateSelectItems();

		// キャラを画面外に置く (これ重要...)
		foreach (CharacterInfo info in m_CharacterInfos)
		{
			info.m_CharacterParent.transform.localPosition = moveLeft ? CharacterInfo.PosDeckIn : CharacterInfo.PosDeckOut;
		}
		bool bLoad = true;
		UpdateCharacter( delegate
		{
			for (int i = 0; i < m_SelectUnits.Length; i++)
			{
				CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
				if (info != null)
				{
					// UpdateCharacter's callback has just snapped loaded models to their slots, so
					// they are moved back to the entry side here before the walk below.
					info.m_CharacterParent.transform.localPosition = moveLeft ? CharacterInfo.PosDeckIn : CharacterInfo.PosDeckOut;
				}
			}

			bLoad = false;
		});

		while (bLoad)
		{
			yield return new WaitForEndOfFrame();
		}

		for (int i = 0; i < m_SelectUnits.Length; i++)
		{
			CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
			if (info != null)
			{
				WalkCharacter(info, GetDeckCharaPos(i), 0.5f);

				// WalkCharacterにて parent.gameObject に対してTweenをかけてるので、
				// itweenの完了時に親のParent.localPositionを強制更新するように対応
			}
		}

		// The panel re-enters from the side opposite the one it left: moving left it leaves to
		// -960 and returns from +960.
		m_SlotsObject.transform.localPosition = new Vector3(moveLeft ? 960f : -960f, 0f);
		iTween.MoveTo( m_SlotsObject,
					   iTween.Hash
					   (
							"x",
							0f,
							"islocal",
							true,
							"time",
							0.5f,
							"easetype",
							iTween.EaseType.linear
					   )
		);

		yield return new WaitForSeconds(0.5f);
		EnableOverAll(false);
	}

	// ストックアイテム更新
   
	protected virtual void UpdateStockItems(bool bChange, float delay = 0f, bool isShowMainDeckIcn = false)
	{
		// Maps the sort type to an integer key; Date and any type without a case fall back to
		// UcId.
		Func<ConfigModel.Param.SortTypeCharacter, Func<UnitModel.Param, int>> sort = s =>
		{
			switch (s)
			{
				case ConfigModel.Param.SortTypeCharacter.Date:
					break;

				case ConfigModel.Param.SortTypeCharacter.Rare:
					return u => u.Card.rar;

				case ConfigModel.Param.SortTypeCharacter.Cost:
					return u => u.Card.cost;

				case ConfigModel.Param.SortTypeCharacter.Level:
					return u => u.Level;

				case ConfigModel.Param.SortTypeCharacter.HP:
					return u => u.SkilledHP;

				case ConfigModel.Param.SortTypeCharacter.SP:
					return u => u.SkilledSP;

				case ConfigModel.Param.SortTypeCharacter.ATK:
					return u => u.SkilledAtk;

				case ConfigModel.Param.SortTypeCharacter.DEF:
					return u => u.SkilledDef;

				case ConfigModel.Param.SortTypeCharacter.HIT:
					return u => u.SkilledHit;

				case ConfigModel.Param.SortTypeCharacter.Total:
					return u => u.SkilledTotalParam;

				case ConfigModel.Param.SortTypeCharacter.Exceed:
					return u => (int)u.Card.exceedCnt;

				case ConfigModel.Param.SortTypeCharacter.Love:
					return u => (int)u.Card.love;

				case ConfigModel.Param.SortTypeCharacter.Style:
					return u => (int)u.Card.WeaponType;

				case ConfigModel.Param.SortTypeCharacter.Tribe:
					return u => u.Card.tribeType1;

				case ConfigModel.Param.SortTypeCharacter.Favorite:
					return u => (int)u.UcId;

				case ConfigModel.Param.SortTypeCharacter.Event:
					return u => u.Card.eventType;

				case ConfigModel.Param.SortTypeCharacter.Element:
					return u => u.Card.elementType;

			}
			return u => (int)u.UcId;
		};
		// Key applied before the sort key: under the Favorite sort, favorites get 0 and others 1
		// so favorites lead; for every other sort all units get 0 and this key changes nothing.
		Func<ConfigModel.Param.SortTypeCharacter, Func<UnitModel.Param, int>> sortFavorit = s =>
		{
			var param = 0;
			if (s == ConfigModel.Param.SortTypeCharacter.Favorite)
			{
				param = 1;
			}
			return u => { return u.Card.favorite ? 0 : param; };
		};
		Func<ConfigModel.Param.SortTypeCharacter, Func<UnitModel.Param, int>> sortForse = s =>
		{
			 return u =>  ForceSortByScene(u);
		};

		Func<UnitModel.Param, int> sortFunc       = sort.Invoke(SortType);
		Func<UnitModel.Param, int> sortFavoriteFunc = sortFavorit.Invoke(SortType);
		Func<UnitModel.Param, int> sortForseFunc    = sortForse.Invoke(SortType);


		// Units passing the filter are ordered by the favorite key, then by the sort key ascending
		// or descending according to SortOrder.
		var orderedStocks = ((ConfigModel.Param.SortOrder)SortOrder == ConfigModel.Param.SortOrder.Asc)
			? m_StockUnits.Where(u => FilterUnit(u)).OrderBy(u => sortFavoriteFunc(u)).ThenBy(u => sortFunc(u))
			: m_StockUnits.Where(u => FilterUnit(u)).OrderBy(u => sortFavoriteFunc(u)).ThenByDescending(u => sortFunc(u));
		// Re-sorts by ForceSortByScene; LINQ OrderBy is stable, so units with equal force keys
		// keep the order built above, and the base version returns 1 for every unit.
		orderedStocks = orderedStocks.ToList().Where(u => FilterUnit(u)).OrderBy(u => sortForseFunc(u)).ThenBy(u => sortForseFunc(u));

		// このページに表示すべきデータをとりだす
		var displayUnits = orderedStocks
			.Skip(m_Page * UnitNumParPage)
			.Take(UnitNumParPage)
			.ToList();

		// Page p shows units p*15 to p*15+14 of the ordered list; e.g. page 2 skips 30 and takes
		// up to 15, and pool items past that count are hidden.
		foreach (var v in m_StockUnitListItems.Select((v, i) => new { v, i }))
		{
			if (v.i < displayUnits.Count)
			{
				UnitModel.Param unit = displayUnits[v.i];

				v.v.gameObject.SetActive(true);
				// Each visible grid item is rebound to its unit with the press, drag, release and
				// long-press handlers, and SetColorEnable gets false when IsSelectableItem reports
				// an error.
				v.v.Open(unit, StockItemShowType, true, m_SelectUnits, true);
				v.v.m_OnRelease = OnRelease;
				v.v.m_OnDragOut = OnDragOut;
				v.v.m_OnPress = OnPress;
				v.v.m_OnLongPress = OnLongPress;
				v.v.SetupWeaponAttributeIcon((int)unit.Weapon.WeaponAttribute, IsDiffWeaponAttributeTeam());
				v.v.SetColorEnable(IsSelectableItem(v.v) == Error.None);

				if (isShowMainDeckIcn)
				{
					v.v.ShowInMainDeckIcn(true);
				}

				// Without bChange the items update in place with no slide.
				if (!bChange)
				{
					continue;
				}

				// ページ送り演出
				iTween.StopByName(v.v.m_Root, "UnitItem");
				// Moving forward or staying, items slide in from x = 960 with left columns first;
				// moving back, from -960 with right columns first. With delay 0.5, column 4 moving
				// forward starts after 0.01 + 0.5 + 0.4 = 0.91 s.
				int r = v.i % UnitNumParLine;
				if (m_PrevPage <= m_Page)
				{
					v.v.m_Root.transform.localPosition = new Vector3(960f, 0f);
					iTween.MoveTo(v.v.m_Root, iTween.Hash("name", "UnitItem", "x", 0f, "islocal", true, "time", 0.5f, "delay", 0.01f + delay + r * 0.1f));
				}
				else
				{
					v.v.m_Root.transform.localPosition = new Vector3(-960f, 0f);
					iTween.MoveTo(v.v.m_Root, iTween.Hash("name", "UnitItem", "x", 0f, "islocal", true, "time", 0.5f, "delay", 0.01f + delay + (UnitNumParLine - r) * 0.1f));
				}
			}
			else
			{
				v.v.gameObject.SetActive(false);
			}
		}

		// ページ表示更新
		m_LabelPage.text = string.Format("{0}/{1}", (m_Page + 1), (((CountDisplayUnits() - 1) / UnitNumParPage) + 1));
		m_LabelUnitNum.text = string.Format("{0}", m_StockUnits.Count);

		// ボタン制御
		bool bValidSelectUnits;
		// The OK button's collider and enabled state both follow IsValidSelectUnits.
		m_ButtonOK.collider.enabled = bValidSelectUnits = IsValidSelectUnits();
		m_ButtonOK.isEnabled = bValidSelectUnits;

		// Arrow
		if (0 < m_Page)
		{
			// Each page arrow appears only when an earlier or later page exists and gets a looping
			// 10-unit nudge; the right one hides once (page + 1) * 15 covers every visible unit.
			m_ButtonArrowL.gameObject.SetActive(true);
			Vector3[] path =
			{
				new Vector3(10f, 0),
				new Vector3(0, 0)
			};
			iTween.MoveTo(m_ButtonArrowL.gameObject, iTween.Hash("path", path, "islocal", true, "time", 2f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
		}
		else
		{
			m_ButtonArrowL.gameObject.SetActive(false);
		}

		if (CountDisplayUnits() <= (m_Page + 1) * UnitNumParPage)
		{
			m_ButtonArrowR.gameObject.SetActive(false);
        }
		else
		{
			m_ButtonArrowR.gameObject.SetActive(true);
			Vector3[] path =
			{
				new Vector3(-10f, 0),
				new Vector3(0, 0)
			};
			iTween.MoveTo(m_ButtonArrowR.gameObject, iTween.Hash("path", path, "islocal", true, "time", 2f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
		}

		if (m_LabelNoUnits != null)
		{
			// Shown only when no unit passes the filter.
			m_LabelNoUnits.gameObject.SetActive(CountDisplayUnits() == 0);
		}
	}

	//------------------------------------------------
	// 表示するべきかどうかチェック
	//------------------------------------------------
	protected virtual bool FilterUnit(UnitModel.Param u)
	{
		// フィルター 属性 武器タイプ 所属 が一致するか
		bool shouldFilter = (FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)u.Card.WeaponType) && (int)u.Card.WeaponType < 11)
						 || (FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)((int)u.Card.WeaponType - 11 + 1001)) && (int)u.Card.WeaponType >= 11)
						 || FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)(u.Card.tribeType1 + 21 - 1 ))
						 || FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)(u.Card.rarity + 11 - 1 + ((int)u.Card.evolveStep < 2 ? 0 : 1) * 5))
                         || FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)(u.Card.eventType + 28 - 1))
						 || FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)(u.Card.elementType + 40))
						 ;
		// FilterTypes lists categories to hide, and a unit matching any mapping above is hidden.
		// Each attribute is offset into its own id range: WeaponType 3 gives 3, WeaponType 12
		// gives 12 - 11 + 1001 = 1002, tribeType1 2 gives 22, rarity 3 with evolveStep 2 or more
		// gives 3 + 10 + 5 = 18, eventType 1 gives 28, elementType 2 gives 42.
		bool result = !shouldFilter;
		if (Singleton<GlobalDataManager>.I.m_Config.showFavoriteCharaOnly)
		{
			// The favorite-only setting then also requires the favorite flag.
			result &= u.Card.favorite;
		}
		return result;
	}

    /// <summary>
    /// Counts units passing FilterUnit; paging, the page label and the arrows use this rather than
    /// m_StockUnits.Count.
    /// </summary>
    protected int	CountDisplayUnits()
	{
		var result = m_StockUnits.Where(u => FilterUnit(u)).Count();
		return result;
	}

	// 選択キャラが有効かどうか
	protected virtual bool IsValidSelectUnits()
	{
		// Valid when the slot array fits the slot items, the total cost is within the player's
		// maxCost and at least one slot is filled.
		bool result = (0 < m_SelectUnits.Length)
					 && (m_SelectUnits.Length <= m_SlotItems.Count )
					 && IsValidCost()
					 && !IsEmptySelectUnits();
		return result;
	}

	// コストがチェック
	protected virtual bool IsValidCost()
	{
		// Sums the costs of filled slots; e.g. costs 10, 12 and 8 with one empty slot total 30,
		// which passes when maxCost is 30.
		int nextUsedCost = 0;
		int maxCost = Singleton<GlobalDataManager>.I.m_Player.status.maxCost;
		for (int i = 0; i < m_SelectUnits.Length; i++)
		{
			UnitModel.Param unitParam = m_SelectUnits[i];
			if (unitParam != null)
			{
				nextUsedCost += unitParam.Card.cost;
			}
		}
		bool result = nextUsedCost <= maxCost;

		return result;
	}

	// 空きがあるか?
	protected virtual bool IsEmptySelectUnits()
	{
		// True only when all slots are null.
		bool result = 0 == m_SelectUnits.Count(u => u != null);
		return result;
	}


	// 所属デッキアイテム更新
	protected virtual void UpdateSelectItems()
	{
		// An empty slot hides its unit object and list item and shows its empty marker; a filled
		// one shows them, rebinds the list item with press, drag and release handlers, and
		// refreshes its effects and weapon icon.
		foreach (var v in m_SlotUnits.Select((v, i) => new { v, i }))
		{
			if (m_SelectUnits[v.i] == null)
			{
				v.v.gameObject.SetActive(false);
				if (v.i < m_SelectEmptyItems.Count)
				{
					m_SelectEmptyItems[v.i].gameObject.SetActive(true);
				}

				UI_UnitListItem item = m_SelectUnitListItems[v.i];
				if(null != item)
				{
					item.gameObject.SetActive(false);
				}
			}
			else
			{
				v.v.gameObject.SetActive(true);
				if (v.i < m_SelectEmptyItems.Count)
				{
					m_SelectEmptyItems[v.i].gameObject.SetActive(false);
				}

				UnitModel.Param unit = m_SelectUnits[v.i];
				UI_UnitListItem item = m_SelectUnitListItems[v.i];
				item.gameObject.SetActive(true);
				item.Open(unit, SelectItemShowType, false);
				item.m_OnRelease = OnRelease;
				item.m_OnDragOut = OnDragOut;
				item.m_OnPress = OnPress;
				item.ShowElementEffect(item.m_Unit.Card.elementType);
				item.ShowAdvancedJobIconEffect();
				item.SetupWeaponAttributeIcon((int)unit.Weapon.WeaponAttribute, IsDiffWeaponAttributeTeam());
			}
		}

		//デッキ切り替え矢印の着脱
		UpdateUnitButtonArrow();
		UpdateEmptyWeaponAttributeIcon();
	}

	//キャラクター編成左右の矢印アイコンの表示切り替え
	protected void UpdateUnitButtonArrow()
	{
		// Each deck arrow shows only when CanChangeDeck accepts the neighbouring number, passed
		// unwrapped (e.g. -1 from deck 0); shown arrows get a looping nudge and hidden ones lose
		// their tween.
		int nowDeckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
		if (m_ButtonUnitArrowL != null)
		{
			bool isActive = CanChangeDeck(nowDeckNo - 1);
			m_ButtonUnitArrowL.gameObject.SetActive(isActive);
			SetArrowItween(m_ButtonUnitArrowL.gameObject, unitArrowPosL, isActive);
		}

		if (m_ButtonUnitArrowR != null)
		{
			bool isActive = CanChangeDeck(nowDeckNo + 1);
			m_ButtonUnitArrowR.gameObject.SetActive( isActive );
			SetArrowItween(m_ButtonUnitArrowR.gameObject, unitArrowPosR, isActive);
		}
	}

	private void SetArrowItween( GameObject _obj, Vector3[] _path, bool _isActive)
	{
		if(_isActive )
		{
			iTween.MoveTo(_obj, iTween.Hash("path", _path, "islocal", true, "time", 2f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
		}
		else
		{
			Util.RemoveiTween( _obj, false );
		}
	}

	/// <summary>
	/// Nudge paths for the deck arrows: 10 units out and back to the start.
	/// </summary>
	private static readonly Vector3[] unitArrowPosR = new[]{ new Vector3(10f, 0), Vector3.zero };
	private static readonly Vector3[] unitArrowPosL = new[]{ new Vector3(-10f, 0), Vector3.zero };


	// キャラ更新
	protected void UpdateCharacter(Action onComplete = null)
	{
		// Loads models for the current slots and, once loaded, snaps each model's parent to its
		// slot position before calling onComplete.
		LoadAsyncCharacter(
				m_SelectUnits,
				delegate
				{
					for (int i = 0; i < m_SelectUnits.Length; i++)
					{
						CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
						if (info != null)
						{
							info.m_CharacterParent.transform.localPosition = GetDeckCharaPos(i);
						}
					}

					if(null != onComplete)
					{
						onComplete();
					}

				}
		);
	}
	// 選択アイテムの有効チェック
	protected virtual Error IsSelectableItem(UI_UnitListItem item)
	{
		// 基本無条件OK
		return Error.None;
	}

	// ベースキャラチェック
	protected virtual bool IsBasedUnitItem(UI_UnitListItem item)
	{
		// Compares by reference, not by UeId.
		return m_BaseUnit != null && m_BaseUnit == item.m_Unit;
	}

	// エラーダイアログ表示 (表示したらtrue)
	protected virtual bool ShowErrorDialog(Error error)
	{
		// Returns false without a dialog only for None; every other value opens a one-line dialog
		// and returns true, with AlreadyBased and AlreadySelected sharing one message and unlisted
		// values using the generic one.
		Message.Common_msg msg;
		switch (error)
		{
		case Error.None:
			return false;
		case Error.AlreadyBased:
		case Error.AlreadySelected:
			msg = Message.Common_msg.WARN_EDIT_DECK_SELECTED_CHARACTER;
			break;
		case Error.SettingHandUnit:
			msg = Message.Common_msg.WARN_EDIT_DECK_ASSIGNED_CHARACTER;
			break;
		case Error.NumLimitOver:
			msg = Message.Common_msg.WARN_EDIT_DECK_SELECT_LIMIT;
			break;
		case Error.TutorialLeaderChange:
			msg = Message.Common_msg.WARN_EDIT_DECK_MALOPERATION;
			break;
		case Error.AlreadyJoined:
			msg = Message.Common_msg.AGENCY_WARN_HAS_JOINED;
			break;
		case Error.StockShortage:
			msg = Message.Common_msg.AGENCY_WARN_STOCK_SHORTAGE;
			break;
		case Error.IsExclusive:
			msg = Message.Common_msg.AGENCY_WARN_EXCLUSIVE;
			break;
		case Error.IsExchanged:
			msg = Message.Common_msg.AGENCY_WARN_EXCHANGED;
			break;
		case Error.IsInDeckMember:
			msg = Message.Common_msg.AGENCY_WARN_INDECK;
			break;
		case Error.IsInExplore:
			msg = Message.Common_msg.EXPLORE_IN_EXPLORE_DECK;
			break;
		case Error.StaminaEmpty:
			msg = Message.Common_msg.DUNGEON_ERROR_LIMIT_STAMINA;
			break;
		default:
			msg = Message.Common_msg.WARN_EDIT_DECK_ENABLE_CHARACTER;
			break;
		}

		Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(msg), null);
		return true;
	}

	// 押下
	protected void OnPress(UI_UnitListItem item)
	{
		// Records the pressed item and reruns touch-down at the last touch position so
		// m_StartDraggingObject reflects this press. Items whose name contains UI_UnitListItemM
		// and that were not pressed on their character trigger only track the drag point; all
		// others move the drag dummy.
		m_DraggingUnit = item;
		OnTouchDown(UICamera.lastTouchPosition);
		if (item.name.Contains("UI_UnitListItemM")
			&& (null == item.TriggerCharacter || m_StartDraggingObject != item.TriggerCharacter.gameObject))
		{
			m_OnDragging = TraceDraggingPos;
		}
		else
		{
			m_OnDragging = RepositionDummyItem;
		}
	}

	// 長押し
	protected void OnLongPress(UI_UnitListItem item)
	{
	}

	// ドラッグアウト
	protected void OnDragOut(UI_UnitListItem item)
	{
		// Skipped when this is the pressed item but no drag handler is set; only items whose name
		// contains UI_UnitListItemM can be removed by dragging out.
		if (m_DraggingUnit == item && null == m_OnDragging)
		{
			return;
		}

		if (!item.name.Contains("UI_UnitListItemM"))
		{
			return;
		}

		if ((null != item.TriggerCharacter && m_StartDraggingObject != item.TriggerCharacter.gameObject)
			|| m_StartDraggingObject == item.gameObject)
		{
			// Dragging out downward removes the unit from its slot: dot is the cosine to straight
			// down, so >= 0.85 means within about 32 degrees, and vertical travel must exceed 24
			// px. E.g. from (200,500) to (210,440), diff (10,-60) gives dot about 0.99 and |m| =
			// 60, so the unit is removed.
			Vector2 diff = m_DraggingPos - m_SwipStartPos;
			float   m    = diff.y;
			diff.Normalize();
			float dot = Vector2.Dot(new Vector2(0f, -1f), new Vector2(diff.x, diff.y));

			// 下スワイプでスロットから外す
			if (0.85f <= dot
			   && 24f < Mathf.Abs(m))
			{
				RemoveSelectUnit(item, delegate {});
				m_StartDraggingObject = null;
			}
		}
	}

	// ドラッグ中
	protected void OnDragging(DragInfo info)
	{
		if (Singleton<UIManager>.I.CommonUI.FrontalCollider) return;

		if (null != m_OnDragging)
		{
			m_OnDragging(info);
		}
	}

	// リリース
	protected void OnRelease(bool isDragged, UI_UnitListItem item)
	{
		// A release after dragging is a drop, otherwise a tap that opens the detail view; the drag
		// state is reset either way.
		if (isDragged)
		{
			OnDrop(item);
		}
		else
		{
			OnClickItem(item);
		}
		m_DraggingUnit = null;
		m_OnDragging = null;
	}

	// ドロップ
	protected virtual void OnDrop(UI_UnitListItem item)
	{
		// Casts through every collider under the last recorded drag position and acts on the first
		// hit after sorting.
		Vector2 pos = m_DraggingPos;
		Ray ray = Singleton<UIManager>.I.UICamera.camera.ScreenPointToRay(pos);
		int mask = Singleton<UIManager>.I.UICamera.camera.cullingMask & Singleton<UIManager>.I.UICamera.eventReceiverMask;
		float depth = Singleton<UIManager>.I.UICamera.rangeDistance > 0f ? Singleton<UIManager>.I.UICamera.rangeDistance : ( Singleton<UIManager>.I.UICamera.camera.farClipPlane - Singleton<UIManager>.I.UICamera.camera.nearClipPlane );

		List<RaycastHit> hits = new List<RaycastHit>(Physics.RaycastAll(ray, depth, mask));
		if (0 < hits.Count)
		{
			// ユニットリストアイテムを優先
			hits.Sort(delegate(RaycastHit left, RaycastHit right)
			{
				// Orders hits so colliders carrying a UI_UnitListItem come first, then colliders
				// whose parent carries one, then the rest.
				UI_UnitListItem l = left.collider.GetComponent<UI_UnitListItem>();
				UI_UnitListItem r = right.collider.GetComponent<UI_UnitListItem>();
				if (l != null && r == null)
				{
					return -1;
				}
				if (l == null && r != null)
				{
					return 1;
				}
				if (l == null && r == null)
				{
					l = left.transform.parent.GetComponent<UI_UnitListItem>();
					r = right.transform.parent.GetComponent<UI_UnitListItem>();
					if (l != null && r == null)
					{
						return -1;
					}
					if (l == null && r != null)
					{
						return 1;
					}
				}
				return 0;
			});

			GameObject target = hits[0].collider.gameObject;
			// A child collider of a list item is replaced by the item object so OnDropItem can
			// compare it with item and slot names.
			if (target.transform.parent.name.Contains("UI_UnitListItem"))
			{
				target = target.transform.parent.gameObject;
			}
			OnDropItem(item, target, hits[0]);
		}

		m_UnitListItemDummy.transform.localPosition = new Vector3(1024f, 1024f, 0f);
	}

	// キャラ表示
	protected void ShowObjects()
	{
		// Reactivates each slot model's parent and restarts its animation. The first model reached
		// while m_needsLoadAnimation is set, and any advanced-job model while the global
		// form-changed flag is set, reload card default and extend data before the team-edit
		// animation is attached and idle plays; the others reuse the attached animation.
		bool isFormChanged = Singleton<GlobalDataManager>.I.IsDeckEditFormChanged;
		for (int i = 0; i < m_SelectUnits.Length; i++)
		{
			CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
			if (info == null)
			{
				continue;
			}

			Player player = info.m_Character;
			info.m_CharacterParent.gameObject.SetActive(true);
			if (player == null)
			{
				continue;
			}

			if (m_needsLoadAnimation || (player.IsAdvancedJob() && isFormChanged))
			{
				m_needsLoadAnimation = false;
				Singleton<CharacterManager>.I.StartCoroutine(LoadDefaultSettingAndExtendData(player, delegate
				{
					Singleton<CharacterManager>.I.AttachPlayerAnimationTeamEditAfterLoad(player, delegate
					{
						if (player != null)
						{
							player.currentAnimationName = player.unit.GetIdleMotion(0, player.jobStyleScene);
							player.PlayMotionIdle();
						}
					});
				}));
			}
			else
			{
				Singleton<CharacterManager>.I.AttachPlayerAnimationTeamEdit(player);
				player.PlayCurrentMotion();
			}
		}

		// The global flag is consumed here and kept in isChangedUnitStyle until Close hands it
		// back.
		isChangedUnitStyle |= isFormChanged;
		Singleton<GlobalDataManager>.I.IsDeckEditFormChanged = false;
		gameObject.SetActive(true);
	}

	// デフォルト設定と拡張データの読み込み
	private IEnumerator LoadDefaultSettingAndExtendData(Player player, Action onComplete = null)
	{
		// player is checked again after the yield because a destroyed Unity object compares equal
		// to null; extend data loads only for a positive ExtendDataId.
		if (player == null)
		{
			yield break;
		}

		yield return Singleton<CharacterManager>.I.StartCoroutine(Singleton<CharacterManager>.I.LoadCardDefaultData(player.unit.Card, 0, null));

		if (player == null)
		{
			yield break;
		}

		if (0 < player.unit.Card.ExtendDataId)
		{
			yield return Singleton<CharacterManager>.I.StartCoroutine(Singleton<CharacterManager>.I.LoadCardExtendData(player.unit.Card, null));
		}

		Util.SafeInvoke(onComplete);
	}

	// キャラ非表示
	protected void HideObjects()
	{
		// Hides this screen and each slot model's parent without destroying anything; ShowObjects
		// reactivates them.
		if (gameObject == null)
		{
			return;
		}
		if (m_SelectUnits == null)
		{
			return;
		}

		gameObject.SetActive(false);
		for (int i = 0; i < m_SelectUnits.Length; i++)
		{
			CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
			if (info != null)
			{
				info.m_CharacterParent.gameObject.SetActive(false);
			}
		}
	}

	// ユニット詳細表示
	protected virtual void ShowDetailUnit(UI_UnitListItem item)
	{
		Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null, 0);
	}

	// ユニット強化表示
	protected void ShowEnhanceUnit(UI_UnitListItem item)
	{
		// Creates the enhance tree under this transform and destroys its object when its close
		// callback runs.
		UI_UnitEnhanceTree tree = UI_UnitEnhanceTree.Create(transform);
		tree.m_OnClose = delegate
		{
			Destroy(tree.gameObject);
		};
	}

	// ダミーアイテムをドラッグ位置に移動
	protected void RepositionDummyItem(DragInfo info)
	{
		// Moves the dummy to the world point under the finger and records the screen position for
		// OnDrop and OnDragOut.
		Vector3 pos = Singleton<UIManager>.I.UICamera.camera.ScreenToWorldPoint(info.pos);
		m_UnitListItemDummy.transform.position = pos;
		m_DraggingPos = info.pos;
	}

	// ドラッグ位置を記録
	protected void TraceDraggingPos(DragInfo info)
	{
		m_DraggingPos = info.pos;
	}

	private void OnButton(GameObject buttonObj)
	{
		// Dispatches on the button object's name.
		OnButtonEvent(buttonObj.name);
	}

	// ボタンイベント
	public virtual void OnButtonEvent(string message)
	{
		switch (message)
		{
		case "Button Decide":
			Close(true);
			break;
		case "Button Cancel":
			Close(false);
			break;
		case "Button Arrow L":
			Open(m_Page - 1);
			break;
		case "Button Arrow R":
			Open(m_Page + 1);
			break;
		case "Button Unit Arrow L":
			ChangeDeck(Singleton<GlobalDataManager>.I.m_Player.status.deckNo - 1);
			break;
		case "Button Unit Arrow R":
			ChangeDeck(Singleton<GlobalDataManager>.I.m_Player.status.deckNo + 1);
			break;
		case "Button Rotation":
			m_UnitSortList.gameObject.SetActive(true);
			// The sort list reports the chosen type, order, filters and favorite-only flag;
			// nothing is redrawn unless one of them differs from the current value.
			m_UnitSortList.Open(SortType, SortOrder, FilterTypes,
				delegate(ConfigModel.Param.SortTypeCharacter type, ConfigModel.Param.SortOrder order, List<ConfigModel.Param.FilterTypeCharacter> filters, bool showFavoriteOnly)
				{
					m_UnitSortList.gameObject.SetActive(false);
					if (SortType != type
						|| SortOrder != order
						|| !FilterTypes.SequenceEqual(filters)
						|| Singleton<GlobalDataManager>.I.m_Config.showFavoriteCharaOnly != showFavoriteOnly)
					{
						SortType = type;
						SortOrder = order;
						FilterTypes = filters;
						Singleton<GlobalDataManager>.I.m_Config.showFavoriteCharaOnly = showFavoriteOnly;

						int count = CountDisplayUnits();
						// Keeps the page in range for the new filter: with 10 visible units on
						// page 2, min(2, 9 / 15 = 0) gives page 0.
						m_Page = Mathf.Min(m_Page, (count - 1) / UnitNumParPage);
						UpdateStockItems(true);
						UpdateSelectItems();
						UpdateCharacter();
						m_LabelSort.text = SortTypeToMessage(SortType);
					}
				});
			break;
		}
	}

	// アイテムクリック
	protected virtual void OnClickItem(UI_UnitListItem item)
	{
		ShowDetailUnit(item);
	}

	// 拠点クエストのフィルターをかけるかどうかチェック
	protected bool RestrictFilterUnit( UnitModel.Param u, UnitModel.Param target = null )
	{
		//クエスト制約キャラフィルター(重要キャラ指定のみ)
		bool restricted = false;
		// True when the current quest has a restriction and it rejects u against the current
		// slots, with target as the other unit of a swap; false when there is no restriction.
		QuestRestrict restrict = CurrentRestrict();

		if( ( restrict != null ) && ( restrict.IsUnitRestricted( u, m_SelectUnits, true, target ) == true ) )
		{
			restricted = true;
		}

		return restricted;
	}

	//現在クエスト制約の参照を得る
	protected virtual QuestRestrict CurrentRestrict()
	{
		// The restriction comes from the current quest, and without a quest there is none.
		QuestModel.Param quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
		QuestRestrict restrict = quest != null ? quest.restrict : null;
		return restrict;
	}

	//------------------------------------------------
	// 交換可能チェック
	//------------------------------------------------
    private bool DecideRestrictChangeDeck( UI_UnitListItem src, UI_UnitListItem dst )
    {
        // Checks each unit against the restriction as if swapped with the other; when neither is
        // restricted the swap is allowed, otherwise it is refused only for the listed pairs of
        // UI_UnitListItem(Clone) with UI_UnitListItemM(Clone) or UI_UnitListItemMM(Clone), judged
        // by object names.
        bool dstRestricted = RestrictFilterUnit( dst.m_Unit, target:src.m_Unit );
        bool srcRestricted = RestrictFilterUnit( src.m_Unit, target:dst.m_Unit );
        
        //両方Falseの時は早々に返す
        if( ( dstRestricted == false ) && ( srcRestricted == false ) )
        {
            return true;
        }
        
    	//片方true時はオブジェクト名で組み合わせをチェック
        if( dstRestricted == true )
        {
        	// モード限定イベントの場合は入れ替えNG
            if( ( src.gameObject.name == "UI_UnitListItemM(Clone)" ) && ( dst.gameObject.name == "UI_UnitListItem(Clone)" ) )
            {
                return false;
            }
            
            // 自分だけ入り限定ももちろんダメ
            if( ( src.gameObject.name == "UI_UnitListItemMM(Clone)" ) && ( dst.gameObject.name == "UI_UnitListItem(Clone)" ) )
            {
                return false;
            }
        }
    	//片方true時はオブジェクト名で組み合わせをチェック
        if( srcRestricted == true )
        {
        	// モード限定イベントの場合は入れ替えNG
            if( ( src.gameObject.name == "UI_UnitListItem(Clone)" ) && ( dst.gameObject.name == "UI_UnitListItemM(Clone)" ) )
            {
                return false;
            }
            
            //逆もまたしかり
            if( ( src.gameObject.name == "UI_UnitListItem(Clone)" ) && ( dst.gameObject.name == "UI_UnitListItemMM(Clone)" ) )
            {
                return false;
            }
        }
        
        
        return true;
    }

	// ドロップ
	protected virtual void OnDropItem(UI_UnitListItem item, GameObject target, RaycastHit hit)
	{
		// A drag that began on a list item or one of its children is handled only in this block:
		// if it began on the dragged item's character trigger and ends on a list item, a target
		// with a face icon triggers a swap, and a hit on the target's status trigger may remove
		// the dragged unit.
		if (null != m_StartDraggingObject)
		{
			if(m_StartDraggingObject.name.Contains("UI_UnitListItem")
				|| null != m_StartDraggingObject.transform.parent.GetComponent<UI_UnitListItem>())
			{
				UI_UnitListItem listItem = target.GetComponent<UI_UnitListItem>();
				if(null != listItem && null != item.TriggerCharacter && m_StartDraggingObject == item.TriggerCharacter.gameObject)
				{
					if(listItem.IsExistFaceIcon)
					{
						Error err = ExchangeSelectUnit(item, listItem);
						ShowErrorDialog(err);
						m_StartDraggingObject = null;
					}
					else if(null != listItem.TriggerStatus
							&& hit.collider.name == listItem.TriggerStatus.name)
					{
						// diff is start minus drag, and removal needs diff.y > 20 with |diff.x| <
						// 160; e.g. start (300,400) and drag (320,360) give (-20,40), so the unit
						// is removed.
						Vector2 diff = m_SwipStartPos - m_DraggingPos;
						if(20f < diff.y
						   && 160f > Mathf.Abs(diff.x))
						{
							RemoveSelectUnit(item,delegate {});
							m_StartDraggingObject = null;
						}
					}
				}
				return;
			}
		}

		// Drops on the empty slot markers Empty0 to Empty3 fill that slot index.
		if ("Empty0" == target.name)
		{
			Error err = SetSelectUnit(0,item);
			ShowErrorDialog(err);
		}
		else if ("Empty1" == target.name)
		{
			Error err = SetSelectUnit(1,item);
			ShowErrorDialog(err);
		}
		else if ("Empty2" == target.name)
		{
			Error err = SetSelectUnit(2,item);
			ShowErrorDialog(err);
		}
		else if ("Empty3" == target.name)
		{
			Error err = SetSelectUnit(3,item);
			ShowErrorDialog(err);
		}
		else if ("StockUnitWindow" != target.name)
		{
			// A drop on any other object except the stock window swaps with the slot list item
			// whose object is the target, if one matches.
			if (null != m_StartDraggingObject)
			{
				for(int i=0,m=m_SelectUnitListItems.Length;i<m;++i)
				{
					UI_UnitListItem listItem = m_SelectUnitListItems[i];
					if(null != listItem
					   && listItem.gameObject == target)
					{
						Error err = ExchangeSelectUnit(item, listItem);
						ShowErrorDialog(err);
						break;
					}
				}
			}
		}
	}

	//配置スロットにあるキャラを左右寄せする
	protected virtual void SortSelectUnit()
	{
		// Packs filled slots to the front in their current order, so [null, A, null, B] becomes
		// [A, B, null, null]; skipped while models are loading.
		if( m_IsLoading )
			return;
		
		var tmpList = new List<UnitModel.Param>();
		for (int i = 0; i < m_SelectUnits.Length; ++i)
		{
			// 一旦リストへ保存後にnullで初期化する
			if (m_SelectUnits[i] != null)
				tmpList.Add(m_SelectUnits[i]);

			m_SelectUnits[i] = null;
		}

		foreach (var v in tmpList.Select((v, i) => new { v, i }))
		{
			m_SelectUnits[v.i] = v.v;
		}
	}
	
	//武器属性重複配置制限クエストの場合、配置済みユニットに被ってないものを配置
	protected bool SetDiffWeaponAttributeSelectUnit( UnitModel.Param _selectUnit )
	{
		//重複配置制限クエストでなかったら以下の挙動は不要
		if( !IsDiffWeaponAttributeTeam() || _selectUnit == null )
		{
			// Returns false outside the weapon-attribute quest mode or for a null unit, so callers
			// fall back to normal placement.
			return false;
		}
		
		// Scans slots in order and puts the unit in the first slot that is empty or holds a unit
		// of the same weapon attribute, replacing it, then returns true; reaching the same unit
		// (UeId) first stops the scan and returns false. E.g. slots [attr 1, attr 2, empty,
		// empty]: a new attr 2 unit replaces slot 1, a new attr 3 unit goes to slot 2.
		int slotMax = m_SelectUnits.Length;
		for( int i = 0; i < slotMax; ++i )
		{
			UnitModel.Param getUnit = m_SelectUnits[ i ];
			if( getUnit != null )
			{
				if( getUnit.UeId == _selectUnit.UeId )
				{
					break;
				}
				
				if( getUnit.Weapon.WeaponAttribute != _selectUnit.Weapon.WeaponAttribute )
				{
					continue;
				}
			}
								
			m_SelectUnits[ i ] = _selectUnit;
			return true;
		}
		
		return false;
	}

	// 選択アイテム設定
	protected virtual Error SetSelectUnit(int index, UI_UnitListItem item)
	{   
	    // While loading, returns None without changing anything, so callers show no dialog.
	    if( m_IsLoading )
			return Error.None;
		
		{
			Error err = IsSelectableItem(item);
			if(err != Error.None)
			{
				return err;
			}
		}

		// A unit already in a slot, matched by UeId, is refused.
		if(IsSelectedUnitItem(item))
		{
			return Error.AlreadySelected;
		}

        // In the weapon-attribute quest the helper chooses the slot and index is used only when it
        // returns false; SortSelectUnit then packs the slots, so the unit may not stay at index.
        if( !SetDiffWeaponAttributeSelectUnit( item.m_Unit ) )
        {
        	m_SelectUnits[index] = item.m_Unit;
        }
		SortSelectUnit();

		// 表示更新
		UpdateStockItems(false);
		UpdateSelectItems();
		// The unit's appearance voice is loaded and played only after the models have loaded.
		UpdateCharacter( delegate {
			StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(item.m_Unit.Card.cardId,
				SoundManager.VoiceType.Appear,
				delegate(AssetModel a)
				{
					Singleton<SoundManager>.I.PlayVoice(item.m_Unit.Card.cardId, SoundManager.VoiceType.Appear);
				})
			);			
		});

		// 音
		Singleton<SoundManager>.I.Play(SoundManager.SE.set);
        if (m_OnSetSelectUnit != null)
        {
        	m_OnSetSelectUnit(item);
        }
		return Error.None;
	}

	// スロットアイテム追加
	protected virtual void SetSelectUnitToSlot(UI_UnitListItem item)
	{
		// Uses the first empty slot and does nothing when all are filled.
		int index = EmptySelectUnitSlotIndex();
		if (index < 0)
		{
			return;
		}
		SetSelectUnit(index, item);
	}

	// スロットいっぱい？
	protected bool IsSelectUnitFull()
	{
		return EmptySelectUnitSlotIndex() < 0; 
	}

	// 空きスロットインデックス
	protected int EmptySelectUnitSlotIndex()
	{
		// FindIndex returns -1 when no slot is null.
		int result = Array.FindIndex(m_SelectUnits, u => u == null);
		return result;
	}
	
    // スロットアイテム削除
    protected virtual void RemoveSelectUnit(UI_UnitListItem item, Action<bool> onComplete)
	{
		// While loading, returns without calling onComplete; a null item or a unit in no slot
		// calls onComplete(false).
		if( m_IsLoading )
			return;
		
		if(null == item)
		{
			if(null != onComplete)
			{
				onComplete(false);
			}
			return;
		}
		int index = Array.FindIndex(m_SelectUnits, o => { return null != o && o.UeId == item.m_Unit.UeId; });
		if (index < 0)
		{
			if(null != onComplete)
			{
				onComplete(false);
			}
			return;
		}
		{
			// The slot is cleared and packed at once, while the display refresh waits for the
			// item's change animation in the coroutine.
			m_SelectUnits[index] = null;
			SortSelectUnit();

			StartCoroutine( RemoveSelectUnitAction( item, onComplete ) );
		}
	}
	
	//スロット解除時の動作を待つ必要があるのでコルーチン化
	protected virtual IEnumerator RemoveSelectUnitAction( UI_UnitListItem item, Action<bool> onComplete )
	{
		// Waits 0.2 s only when the item starts its change animation, then refreshes grid, slots
		// and models and reports true.
		if( item.PlayChangUnitActing( 0.2f ) == true )
		{
			yield return new WaitForSeconds( 0.2f );
		}

		UpdateStockItems( false );
		UpdateSelectItems();
		UpdateCharacter();
		
		Singleton<SoundManager>.I.Play(SoundManager.SE.off);
	    if(null != onComplete)
	    {
	        onComplete(true);
	    }
	}

	// 所属チェック
	protected virtual bool IsSelectedUnitItem(UI_UnitListItem item)
	{
		// Membership is by UeId, so another object for the same unit counts as selected; null is
		// never selected.
		if (null == item)
		{
			return false;
		}
		int index = Array.FindIndex(m_SelectUnits, o => { return null != o && o.UeId == item.m_Unit.UeId; });
		return 0 <= index;
	}

	// 手札にセットされているキャラチェック
	protected virtual bool IsSettingHandUnitItem(UI_UnitListItem item)
	{
		// Checks the hand units of every deck, not only the current one, comparing ueId.
		foreach (var v in Singleton<GlobalDataManager>.I.m_Player.decks)
		{
			foreach (var u in v.HandUnits)
			{
				if (item.m_Unit.ueId == u.ueId)
				{
					return true;
				}
			}
		}
		return false;
	}

	// スロットアイテムの交換
	protected virtual Error ExchangeSelectUnit(UI_UnitListItem src, UI_UnitListItem dst)
	{
		// While loading, returns None with no change.
		if( m_IsLoading )
			return Error.None;

		if (null == src
		    || null == dst)
		{
			return Error.Unknown;
		}

		// Dropping an item on itself changes nothing.
		if (src == dst)
		{
			return Error.None;
		}

		if( IsInExploreUnit( src, dst ) )
		{
			return Error.IsInExplore;
		}

		if( DecideRestrictChangeDeck( src, dst ) == false )
		{
			return Error.IsImmportant;
		}

		//　ソース・デスティネーションが１チームに存在するかどうか？
		int srcIndex = Array.FindIndex(m_SelectUnits, o => { return null != o && o.UeId == src.m_Unit.UeId; });
		// An index of -1 means that side's unit is not in the current deck, e.g. a grid unit.
		int dstIndex = Array.FindIndex(m_SelectUnits, o => { return null != o && o.UeId == dst.m_Unit.UeId; });

		// 主人公の交代はNG
		if( ( dstIndex == 0 || srcIndex == 0 ) && !Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnLeaderChange() )
		{
			// Refused when either side is slot 0, until the tutorial enables leader change.
			return Error.TutorialLeaderChange;
		}
	
        // 参照不正	
		if( dstIndex < 0 && srcIndex < 0 )
		{
			return Error.Unknown;
		}

        //デフォルトキャラクターの音声を設定するタイミング要求.
        int cardId = -1;
        // In the weapon-attribute quest, bringing in an outside unit goes through the placement
        // helper, which picks the slot itself.
        if( IsDiffWeaponAttributeTeam()
           && ( dstIndex < 0 || srcIndex < 0 ) )
        {
        	UnitModel.Param setUnit = ( dstIndex >= 0 ) ? src.m_Unit : dst.m_Unit;
            SetDiffWeaponAttributeSelectUnit( setUnit );
            cardId = setUnit.Card.cardId;
        }
        else
        {
        	// If dst is outside the deck, dst's unit takes src's slot; if dst is in the deck it
        	// receives src's unit, and when src was in the deck too the two swap. E.g. deck [A, B,
        	// C, D] with grid unit E dropped on B gives [A, E, C, D]; dragging C onto D gives [A,
        	// B, D, C].
        	if( dstIndex < 0 )
			{
				m_SelectUnits[ srcIndex ] = dst.m_Unit;
			}
			else
			{
				UnitModel.Param tmp = m_SelectUnits[ dstIndex ];
				m_SelectUnits[ dstIndex ] = src.m_Unit;
				cardId = src.m_Unit.Card.cardId;

				if( srcIndex >= 0 )
				{
					m_SelectUnits[ srcIndex ] = tmp;
				}
			}
        }
		
		// When no voice was chosen above, dst's unit's voice plays.
		if( cardId < 0 )
		{
			cardId = dst.m_Unit.Card.cardId;
		}

		// 表示更新
		UpdateStockItems( false );
		UpdateSelectItems();
		UpdateCharacter( delegate {
			StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(cardId,
				SoundManager.VoiceType.Appear,
				delegate(AssetModel a)
				{
					Singleton<SoundManager>.I.PlayVoice(cardId, SoundManager.VoiceType.Appear);
				})
			);			
		});

		// 音
		Singleton<SoundManager>.I.Play(SoundManager.SE.set);
		return Error.None;
	}

	// 探索中のユニットのデッキ移動 ならたぬチーム
	protected virtual bool IsInExploreUnit(UI_UnitListItem src, UI_UnitListItem dst)
	{
        //移動元か移動先でフラグが立ってたらダメ
		if( ( src.m_Unit.Card.IsInExplore == true ) || ( dst.m_Unit.Card.IsInExplore == true ) )
		{
			// Either unit's card being flagged as exploring blocks the exchange.
			return true;
		}  
		return false;
	}

	//
	// protected virtual 領域
	//

	//　基本ソートとフィルター処理

	//
	//  編成画面のソート処理
	// 
	protected virtual ConfigModel.Param.SortTypeCharacter SortType
	{
		// Plain auto-properties here; being virtual, subclasses can back sort type, order and
		// filters with other storage.
		get;
		set;
	}

    protected virtual ConfigModel.Param.SortOrder SortOrder
	{
		get;
		set;
	}

	protected virtual List<ConfigModel.Param.FilterTypeCharacter> FilterTypes
	{
		get;
		set;
	}

	/// <summary>
	/// Grid and slot items show the stat that matches the current sort type.
	/// </summary>
	protected virtual UI_UnitListItem.ParamShowType StockItemShowType
	{
		get { return UI_UnitListItem.SortTypeToShowType(SortType); }
	}

	protected virtual UI_UnitListItem.ParamShowType SelectItemShowType
	{
		get{ return UI_UnitListItem.SortTypeToShowType(SortType);}
	}


/// <summary>
/// Binds slot i of units to m_CharacterInfos[i] and loads missing models. A slot keeps its model
/// only when the same unit (UeId) with the same Inn model path and an unchanged weapon style is
/// already bound; otherwise the model is destroyed so the loader creates a new one. m_IsLoading
/// stays true until onComplete has run.
/// </summary>
public void LoadAsyncCharacter(UnitModel.Param[] units, Action onComplete = null)
{
	m_IsLoading = true;
	
	var setupParamList = new List<int>(); // パラメータを再セットアップすべきユニットのインデックスを保持
	for (int i = 0; i < units.Length; i++)
	{
		if (i >= m_CharacterInfos.Count)
		{
			continue;
		}

		CharacterInfo info = m_CharacterInfos[i];
		if (units[i] != null)
		{
			UnitModel.Param curret = units[i];
			string model = curret.Card.GetModelPath(CardModel.Param.JobStyleScene.Inn);

			// A weapon style differing from the cached one, or a positive style whose extendData
			// is null, forces a reload.
			bool refreshWeapon = false;
			if (curret != null)
			{
				if (curret.Weapon != null)
				{
					if (curret.Weapon.styleId != info.cacheWeaponStyleId
						|| (curret.Weapon.styleId > 0 && curret.Weapon.extendData == null))
					{
						refreshWeapon = true;
					}
				}
			}

			//モデルが読み込まれてなかったり、あるいはパスが違う場合にはnullを入れてキャラクターを破棄させます
			if(info.m_Unit == null || info.m_Unit.UeId != curret.UeId || info.m_ModelPath != model || refreshWeapon)
			{
				if(null != info.m_Character)
				{
					Destroy(info.m_Character.gameObject);
					info.m_Character = null;
				}
				info.m_Unit 		= curret;
				info.m_ModelPath 	= model;
			}
			else
			{
				// Kept models are listed so their parameters can be reapplied from the unit after
				// loading.
				setupParamList.Add(i);
			}
		}
		else
		{
			// Empty slots drop any model and clear the binding.
			if (null != info.m_Character)
			{
				Destroy(info.m_Character.gameObject);
				info.m_Character = null;
			}
			info.m_Unit 		= null;
			info.m_ModelPath	= string.Empty;
		}
	}


	//まず全てのモデルをpreload
	StartCoroutine(LoadAsyncCharacter_Impl(units, 
										   delegate
		{
			for (int i = 0; i < units.Length; i++)
			{
				if (i >= m_CharacterInfos.Count)
				{
					continue;
				}
				
				CharacterInfo info = m_CharacterInfos[i];
				// Only kept models are refreshed here, from the slot's unit.
				if (info.m_Character != null && setupParamList.Contains(i) && units[i]!= null)
				{
					// モデル読み込み中に装備変更をしているケースがあるので、ここで物理武器データをセットアップする
					info.m_Character.SetupParameterFromUnitModel(units[i]);
				}
			}
			if (null != onComplete)
			{
				onComplete();
			}
			// Cleared after onComplete, so callbacks still run while edits are blocked.
			m_IsLoading = false;
		}
	));
}

	// 非同期でキャラクター表示
private IEnumerator LoadAsyncCharacter_Impl(UnitModel.Param[] units, Action onComplete)
	{
		// Loads assets for all filled slots in one batch, then creates a model for each info that
		// has a unit but no model.
		List<UnitModel.Param> loadUnits = new List<UnitModel.Param>();
		for (int i = 0; i < units.Length; i++)
		{
			if (units[i] != null)
			{
				loadUnits.Add(units[i]);
			}
		}

		//まずモデルを最初にロードしてしまいます
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitsTeamEdit(loadUnits));

		//キャラクターの放り投げ所を定義しています
		var dispOutPos = new Vector3(0f, 10000f, 0f);

		//モデルを全て読み終えたタイミングで付け終わらせます
		for (int i = 0; i < m_CharacterInfos.Count; i++)
		{
			// New models are first placed at local y = 10000 and moved to their parent's origin
			// only after three frames.
			CharacterInfo info = m_CharacterInfos[i];
			UnitModel.Param unit = info.m_Unit;
			if (info.m_Character == null
				&& unit != null)
			{
				Player richChara = Singleton<CharacterManager>.I.PopTeamEditCharacter(unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("Player"));
				if (richChara != null)
				{
					info.m_Character = richChara;
					info.m_Character.myTransform.parent	= info.m_CharacterParent.transform;
					info.m_Character.myTransform.localPosition = dispOutPos;
					info.m_Character.myTransform.localRotation = Quaternion.identity;
					// Scale comes from GetPlayerScale, and the weapon style is cached so
					// LoadAsyncCharacter can detect a style change next time.
					info.m_Character.myTransform.localScale = Vector3.one * this.GetPlayerScale();
					info.cacheWeaponStyleId = unit.Weapon.styleId;
					
					// Each new model gets a trigger capsule 1 unit tall with radius 0.2, centred
					// at half height.
					var capsule = richChara.gameObject.AddComponent<CapsuleCollider>();
					capsule.isTrigger = true;
					capsule.height	= 1f;
					capsule.radius	= 0.2f;
					capsule.center	= new Vector3(0f, 0.5f, 0f);
					
					ShowElementEffect(info);
				}
			}
		}

		//フレーム送りを３つ入れておく
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		//位置を戻す
		for (int i = 0; i < m_CharacterInfos.Count; i++)
		{
			CharacterInfo info = m_CharacterInfos[i];
			if(null == info.m_Character)
			{
				continue;
			}
			info.m_Character.myTransform.localPosition = Vector3.zero;
		}

		if (null != onComplete)
		{
			onComplete();
		}
	}

	//3d効果や、アイコン効果などまとめて読み込む
	private void LoadEffectRequest()
	{
		// Collects the distinct element types above 0 and the weapon ids of advanced-job cards
		// across the player's stock cards, maps them to effect paths (element e uses index e - 1
		// of both element tables, weapon id w uses AdvancedJobEffects[w - 1]) and loads them with
		// this object as owner. On a failed or short result a Yes/No dialog retries the whole
		// request or changes to the Fatal scene.
		List<int>		elements	= new List<int>();
		List<int>		weaponIDList = new List<int>();
		List<string>	paths		= new List<string>();
		for (int i = 0; i < Singleton<GlobalDataManager>.I.m_Player.stockCards.Count; i++)
		{
			var stockCard = Singleton<GlobalDataManager>.I.m_Player.stockCards[i];

			if (stockCard.elementType > 0 && !elements.Contains(stockCard.elementType))
			{
				elements.Add(stockCard.elementType);
			}

			if ( stockCard.IsAdvancedJob && !weaponIDList.Contains(stockCard.weaponId))
			{
				weaponIDList.Add(stockCard.weaponId);
			}
		}

		//属性効果を読み込んでいく

        //属性ごとのエフェクトのパスを作って、ロードするエフェクトリストに追加
		for (int i = 0; i < elements.Count; i++)
		{
			{
				string p = AssetModel.Effect.GetAssetPath(ElementIconEffect[elements[i]-1]);
				if(!paths.Contains(p))
				{
					paths.Add(p);
				}
			}

			{
				string p = AssetModel.Effect.GetAssetPath(ElementCharaEffect[elements[i] - 1]);
				if(!paths.Contains(p))
				{
					paths.Add(p);
				}
			}
		}

		//上位武器解放エフェクト
		for(int i = 0; i < weaponIDList.Count; i++)
		{
			string p = AssetModel.Effect.GetAssetPath( AdvancedJobEffects[ weaponIDList[i]-1 ] );
			if(!paths.Contains(p))
			{
				paths.Add(p);
			}			
		}

		//エフェクトをロードしてみましょう
        if( paths.Count > 0 )
        {
			StartCoroutine( Singleton<ResourceManager>.I.LoadAsync(paths, this, delegate(AssetsModel assets)
			{
				// Success means one result per requested path.
				if( assets.results != null && assets.results.Count == paths.Count)
				{
				}
				else
				{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error,
													   delegate(Dialog.Result sel)
														   {
															   if (sel == Dialog.Result.Yes)
															   {
																	LoadEffectRequest();
															   }
															   else
															   {
																   Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
																   SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
															   }
														   }
						);
				}            
			}
			, true, false, true, false));
		}

	}

	/// <summary>
	/// Effect ids indexed by element type minus one; ShowElementEffect and LoadEffectRequest both
	/// index this way.
	/// </summary>
	public static int[] ElementIconEffect = new int[]
	{
		8250,
		8251,
		8252,
		8253,
		8254,
	};
	public static int[] ElementCharaEffect = new int[]
	{
		8255,
		8256,
		8257,
		8258,
		8259,
	};

	public static int[] AdvancedJobEffects = new int[] {
		13721,	// one
		13722,	// two
		13723,	// staff
		13724,	// pole
		13725,	// bow
		13726,	// magic
		13727,	// tec
		13728,	// claw
		13729,	// book
		13730,	// fan
		13731, // question
		};

	//素材武器を反映
	public void SetupWeapon(UnitModel.Param unit, WeaponModel.Param weapon)
	{
		// Applies the weapon to every loaded model whose unit has the same UcId; infos without a
		// unit or model are skipped.
		for (int i = 0; i < m_CharacterInfos.Count; i++)
		{
			CharacterInfo info = m_CharacterInfos[i];
            if( info.m_Unit == null )
			{
				continue;
			}

			if ( info.m_Unit.UcId != unit.UcId )
			{
				continue;
			}

			if (null == info.m_Character)
			{
				continue;
			}

			info.m_Character.SetupWeapon(weapon);
		}
	}
	// キャラを歩かせる
	private void WalkCharacter(CharacterInfo info, Vector3 pos, float time = 0.0f)
	{
		// Tweens the character's parent to pos over time seconds, running the character and
		// turning it toward the direction of travel, then idles it, resets its rotation and sets
		// the parent exactly to pos.
		if(null == info)
		{
			return;
		}

		//  info.m_CharacterParentに歩く物理的なTweenをかける.
        var charaParent 	= info.m_CharacterParent;
        Vector3 oldPosition = charaParent.transform.localPosition;

        //　開始時にwalkアニメーション開始
        Action onStart = delegate 
        { 
        	if(null != info.m_Character)
			{
				info.m_Character.PlayMotionRun();
			}
		};
		//  移動中にキャラの向きを変える
        Action onUpdate = delegate 
        { 
	        //  前フレームと現在との向きでキャラクターの回転角を求める
            Vector3 forward = charaParent.transform.localPosition - oldPosition;
            if (forward.sqrMagnitude <= 0.0f)
            {
				return;
            }

			// Heading from this frame's x/z displacement is atan2(z, x) in degrees minus 90,
			// applied about the down axis; moving along +x gives 0 - 90 = -90, moving along -z
			// gives -90 - 90 = -180.
			float angel  = Mathf.Atan2(forward.z, forward.x) *Mathf.Rad2Deg;
			float angel2 = angel - 90f;

			if(null != info.m_Character)
			{
				info.m_Character.TargetRotate = Quaternion.AngleAxis(angel2, Vector3.down);
			}
            oldPosition	 = charaParent.transform.localPosition;
        };
        //  移動完了時にキャラの回転・walkアニメーションを戻す
        Action onComplete = delegate 
        { 
			int r = 0;
			if(null != info.m_Character)
			{
				info.m_Character.TargetRotate = Quaternion.AngleAxis(r, Vector3.down);
				info.m_Character.PlayMotionIdle();
			}
			charaParent.transform.localPosition = pos;
        };

		iTween.MoveTo(charaParent.gameObject, iTween.Hash(	
			"name",			"walk",
            "position",		pos,
            "time",			time,
            "islocal",		true,
            "movetopath",	false,
            "easetype",		iTween.EaseType.linear,
            "onstart",		onStart,
            "onupdate",		onUpdate,
            "oncomplete",	onComplete
        ));
	}

	// placementIndex(デッキの0からX番目)から該当するキャラ情報のインデックスを取得
	protected CharacterInfo GetCharacterInfoByPlacementIndex(int placementIndex)
	{
		// Finds the info whose bound unit has the same UeId as slot placementIndex, or null for an
		// out-of-range or empty slot or no match; matching by UeId lets this differ from
		// m_CharacterInfos[placementIndex] after slots change and before models reload.
		if (placementIndex >= m_SelectUnits.Length)
		{
			return null;
		}

		if(null == m_SelectUnits[placementIndex])
		{
			return null;
		}

		foreach (CharacterInfo info in m_CharacterInfos)
		{
			if(null == info)
			{
				continue;
			}

			if(null == info.m_Unit)
			{
				continue;
			}

			if(info.m_Unit.UeId == m_SelectUnits[placementIndex].UeId)
			{
				return info;
			}
		}

		return null;
	}
	/// <summary>
	/// Per-slot model state: the loaded Player, its parent object, the model path and unit it was
	/// loaded for, the cached weapon style and the element effect.
	/// </summary>
	public class CharacterInfo
	{
		/// <summary>
		/// Slot standing positions, each further slot 10 units further along -z; PosDeckIn and
		/// PosDeckOut sit at x = -15 and x = 15 on slot 0's y and z.
		/// </summary>
		public static Vector3[] PosDeckChara = new[]
		{
			new Vector3(3.3f, 3.7f, -18f),
			new Vector3(0.3f, 3.7f, -28f),
			new Vector3(-2.2f, 3.7f, -38f),
			new Vector3(-4.8f, 3.7f, -48f),
		};
		public static Vector3 PosDeckIn		= new Vector3(-15f, 3.7f, -18f);
		public static Vector3 PosDeckOut	= new Vector3(15f, 3.7f, -18f);

		public Player			m_Character;
		public GameObject		m_CharacterParent;
		public string			m_ModelPath		= string.Empty;
		[HideInInspector]
		public GameObject		m_ElementEffect;

		public UnitModel.Param	m_Unit;

        //モデルの武器表示用ID
		public int cacheWeaponStyleId = -1;

		// 現在の属性
		[HideInInspector]
		public int m_CurrentElement = -1;

		/// <summary>
		/// Bound to a unit, whether or not its model has loaded.
		/// </summary>
		public bool IsValid()
		{
			bool result = (null != m_Unit);
			return result;
		}
	}


    //ソートタイプを文字に変化
    public static string SortTypeToMessage(ConfigModel.Param.SortTypeCharacter type)
    {
        // Sort types without a case map to the BLANK message.
        Message.Common_msg msg = Message.Common_msg.BLANK;
        switch (type)
        {
		case ConfigModel.Param.SortTypeCharacter.Date:
			msg = Message.Common_msg.CMN_GET_DATE;
			break;
		case ConfigModel.Param.SortTypeCharacter.Level :
			msg = Message.Common_msg.CMN_LEVEL;
			break;
		case ConfigModel.Param.SortTypeCharacter.HP     :
			msg = Message.Common_msg.CMN_HP;
			break;
		case ConfigModel.Param.SortTypeCharacter.SP:
			msg = Message.Common_msg.CMN_SP;
			break;
 		case ConfigModel.Param.SortTypeCharacter.ATK:
			msg = Message.Common_msg.CMN_ATK;
			break;
		case ConfigModel.Param.SortTypeCharacter.DEF:
			msg = Message.Common_msg.CMN_DEF;
			break;
		case ConfigModel.Param.SortTypeCharacter.HIT:
			msg = Message.Common_msg.CMN_CRITICAL;
			break;
		case ConfigModel.Param.SortTypeCharacter.Cost:
			msg = Message.Common_msg.CMN_COST;
			break;
		case ConfigModel.Param.SortTypeCharacter.Total:
			msg = Message.Common_msg.CMN_TOTAL;
			break;
		case ConfigModel.Param.SortTypeCharacter.Rare:
			msg = Message.Common_msg.CMN_RARE;
			break;
		case ConfigModel.Param.SortTypeCharacter.Exceed:
			msg = Message.Common_msg.CMN_EXCEED;
			break;
		case ConfigModel.Param.SortTypeCharacter.Love:
			msg = Message.Common_msg.CMN_LOVE;
			break;
		case ConfigModel.Param.SortTypeCharacter.Style:
			msg = Message.Common_msg.CMN_STYLE;
			break;
		case ConfigModel.Param.SortTypeCharacter.Tribe:
			msg = Message.Common_msg.CMN_CHARTYPE;
			break;
		case ConfigModel.Param.SortTypeCharacter.Favorite:
			msg = Message.Common_msg.CMN_FAVORITE;
			break;
		case ConfigModel.Param.SortTypeCharacter.Event:
			msg = Message.Common_msg.CMN_EVENT;
			break;
		case ConfigModel.Param.SortTypeCharacter.Element:
			msg = Message.Common_msg.CMN_ELEMENT;
			break;
        }

        return  Singleton<MessageManager>.I.GetMessage(msg);
    }

	/// <summary>
	/// ソートタイプを優先する前提で、共通ソート時に優先値を渡せるようにしておく
	/// </summary>
	/// <returns>The sort by scene.</returns>
	/// <param name="param">Parameter.</param>
	protected virtual int ForceSortByScene(UnitModel.Param param)
	{
		// Same value for every unit, so the extra sort pass keeps the order; overrides return
		// smaller values for units to list first.
		return 1;
	}

	//現在の属性を表示
	protected void ShowElementEffect(CharacterInfo info)
	{
		// Element 0 or below removes any effect. Otherwise, when the element changed or the effect
		// is gone, the old effect is destroyed and a new one is created under the character parent
		// only if its asset is already loaded; if not, m_CurrentElement stays as is so the next
		// Update tries again. E.g. elementType 3 uses ElementCharaEffect[2].
		UnitModel.Param unit = info.m_Unit;

		if( unit.Card.elementType <= 0 )
		{
			//属性なしだと既存のエフェクトを破棄
			if( info.m_ElementEffect != null )
			{
				Destroy( info.m_ElementEffect );
			}
			return;
		}
		int index = unit.Card.elementType-1;
		if (ElementCharaEffect.Length > index)
		{
			// 属性が異なっているか、エフェクトが破棄されていたら
			if (info.m_CurrentElement != unit.Card.elementType || info.m_ElementEffect == null)
			{
				if (info.m_ElementEffect != null)
				{
					// 既存のエフェクトを破棄
					Destroy(info.m_ElementEffect);
				}

				// エフェクトパスを生成
				int effectId = ElementCharaEffect[index];
				string path = AssetModel.Effect.GetAssetPath(effectId);
				if (Singleton<ResourceManager>.I.IsLoaded(path))
				{
					// エフェクトを生成
					UnityEngine.Object effect = Singleton<ResourceManager>.I.Load(path);
					if (effect != null)
					{
						info.m_ElementEffect = (GameObject)Instantiate(effect);

						//nguiで描画するのでレイヤーを変換
						Util.SetLayerInChildren(info.m_ElementEffect.transform, LayerMask.NameToLayer("3DEffect"));

						//パラメータの親にしてしまおうね
						info.m_ElementEffect.transform.parent = info.m_CharacterParent.transform;
						info.m_ElementEffect.transform.localPosition = Vector3.zero;
					}
					// 記録
					info.m_CurrentElement = unit.Card.elementType;
				}

			}
		}
		
	}

    //画面の内容を再反映する必要がある場合の更新.
    //セットアップ済みですでに引っ張ってきているデータを置き換える形式の処理.
    protected void RefreshView()
    {
		// 表示更新
		UpdateStockItems( false );
		// Redraws grid and slots; models reload only while the global form-changed flag is set,
		// and then ShowObjects runs with m_needsLoadAnimation set.
		UpdateSelectItems();
		if(Singleton<GlobalDataManager>.I.IsDeckEditFormChanged)
		{
			m_needsLoadAnimation = true;
			UpdateCharacter( delegate {
					ShowObjects();
			});
		}
    }
    
    
    //クエスト制約の内、主に編成ユニットの重複制限を行うべきかどうかをチェック

    protected bool IsDiffWeaponAttributeTeam()
    {
		// True only when the current quest's restriction includes DIFF_WEAPON_ATTRIBUTE; it
		// switches slot placement, exchanges and the empty-slot icons into that mode.
		QuestRestrict restrict = CurrentRestrict();
        if( ( restrict != null ) && ( restrict.IsSelectRestrictType( QuestRestrict.RestrictMainType.DIFF_WEAPON_ATTRIBUTE ) == true ) )
        {
        	return true;
        }
        
        return false;
    }

	protected void UpdateEmptyWeaponAttributeIcon()
	{
	    if( IsDiffWeaponAttributeTeam() )
	    {
			// Gives each empty slot the next weapon attribute from 1 to 4 held by no filled slot,
			// as sprite att_ene_NN. E.g. filled attributes 1 and 3 with slots 2 and 3 empty: slot
			// 2 shows att_ene_02 and slot 3 att_ene_04. Outside the quest mode every icon is
			// hidden.
			int attIndex = 1;
	    	for( int empIdx = 0; empIdx < m_spriteWeaponAttributes.Count; ++empIdx )
	    	{
		    	if( empIdx < m_SelectUnits.Length && m_SelectUnits[empIdx] == null )
		    	{
					while( attIndex < 5 )
					{
						int setIdx = Array.FindIndex(m_SelectUnits, o => o != null && (int)o.Weapon.WeaponAttribute == attIndex );
						if( setIdx < 0 )
						{
					    	m_spriteWeaponAttributes[empIdx].spriteName = "att_ene_" + attIndex.ToString("D2");
					    	m_spriteWeaponAttributes[empIdx].gameObject.SetActive(true);
							attIndex++;
							break;
						}
						attIndex++;
					}
		    	}
	    	} 
	    }
	    else
	    {
	    	for( int empIdx = 0; empIdx < m_spriteWeaponAttributes.Count; ++empIdx )
	    	{
	    		m_spriteWeaponAttributes[empIdx].gameObject.SetActive(false);
	    	}
	    }
	}
}
