/*
 * Runs the stamp deck editor: six equipped slots for the current deck type above a paged 4x3 grid
 * of owned stamps. Open asks StampManager for the stamp list, then Setup fills the slots and grid
 * and subscribes the gesture handlers, which Close removes. Stamps move by press, drag and
 * release: OnPress makes the dummy sprite follow the pointer, and OnRelease leads through OnDrop
 * and OnDropItem to ExchangeSelectItem, which swaps or clears slot data and refreshes the grid.
 * Horizontal swipes or the arrow buttons change pages, and ids of stamps shown are collected and
 * written to the save data's seen list on close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class UI_StampDeckMenu : MonoBehaviour {


	#region[Inspector Variable]
	
	[SerializeField]
	private GameObject root;							//스탬프 장비 ON/OFF 루트

	[SerializeField]
	private UI_StampListItem[] equipStampItems;			//장착된 스탬프 리스트아이템들

	/// <summary>
	/// Setup assigns both through SetStampItems, and ChangeSelectTab points equipStampItems at one
	/// of them.
	/// </summary>
	private UI_StampListItem[] equipStampLobbyItems;	//장착된 스탬프 로비 리스트아이템들
	private UI_StampListItem[] equipStampIngameItems;	//장착된 스탬프 인게임 리스트아이템들

	[SerializeField]
	private List<StampData.Param> stampDatas;			//스탬프 데이타 리스트

	[SerializeField]
	private GameObject stockStampsRoot;					//보유 스탬프 목록 루트
	
	public System.Action m_OnClose;						//닫기버튼 대리자

	/// <summary>
	/// Last screen position reported while dragging; OnDrop raycasts from it to find the drop
	/// target.
	/// </summary>
	protected Vector2 m_DraggingPos;

	[SerializeField]
	private UISprite m_StampListItemDummy;

	/// <summary>
	/// Object hit at touch-down; OnTouchUp and OnDropItem act only when it is the stamp window or a
	/// list item, and a completed exchange clears it.
	/// </summary>
	protected GameObject m_StartDraggingObject;

	/// <summary>
	/// Set to RepositionDummyItem by OnPress and cleared by OnRelease, so drag gestures move the
	/// dummy only while a stamp is held.
	/// </summary>
	protected System.Action<DragInfo> m_OnDragging;

	protected UI_StampListItem m_DraggingStamp;

	protected Vector2 m_SwipStartPos;

	protected Vector2 m_SwipEndPos;

	// paging
	protected int m_Page = 0;						//페이징 표시를 위한 스탬프 페이지 넘버
	/// <summary>
	/// Compared with m_Page in UpdateStockItems to choose whether items slide in from the right or
	/// the left.
	/// </summary>
	protected int m_PrevPage = 0;					//이전페이지 번호

	[SerializeField]
	private UILabel m_PageLabel;					//페이징 라벨

	[SerializeField]
	private UISprite m_LeftButton;					//페이징 버튼

	[SerializeField]
	private UISprite m_RightButton;					//페이징 버튼



	// tab buttons
	[SerializeField]
	private UIButton m_LobbyTabButton;				//타입변경 로비버튼(버튼눌림효과 X)
	[SerializeField]
	private UIButton m_IngameTabButton;				//타입변경 인게임버튼(버튼눌림효과 X)

	[SerializeField]
	private Color m_PageButtonDeactiveColor;
	[SerializeField]
	private Color m_PageButtonActiveColor;

	#endregion[Inspector Variable]

	/// <summary>
	/// Ids shown in the grid during this session, kept without duplicates; Close merges them into
	/// the saved seen list.
	/// </summary>
	private List<int> sawIds = new List<int>();
	
	public const int ItemNumParLine 		= 4;
	public const int ItemNumParColumn 		= 3;
	/// <summary>
	/// 12 items per page: 4 across and 3 down.
	/// </summary>
	public const int ItemNumParPage 		= ItemNumParLine * ItemNumParColumn;
	
	private List<UI_StampListItem> m_StampListItems = new List<UI_StampListItem>(ItemNumParPage);
	
	/// <summary>
	/// Stays -1 until Setup computes it from the owned stamp list.
	/// </summary>
	private int pageNum = -1;

	private StampData.DeckType nowDeckType = StampData.DeckType.Lobby;
	
	/// <summary>
	/// Fades the drag dummy's alpha between 0.2 and 1, one second each way, repeating.
	/// </summary>
	private void Start(){
		iTween.ValueTo(gameObject, iTween.Hash("from",0.2, "to",1,
		                                       "time",1, 
		                                       "looptype", iTween.LoopType.pingPong,
		                                       "onupdate", (System.Action<float>)((v)=>{
			Color temp = m_StampListItemDummy.color;
			temp.a = v;
			m_StampListItemDummy.color = temp;
		})));
	}

	public void SetStampDeck(StampData.Param[] datas) {		//스탬프데이타 받아서 리스트아이템에게 셋팅하기
		
		// Expects at least six entries in both datas and equipStampItems; fewer throws an index
		// exception.
		for(int i = 0; i < 6; ++i ) {
			
			equipStampItems[i].SetStamp( datas[i] );		//리스트아이템에게 각각 셋팅
		}
	}

	public StampData.Param[] GetStampDeck(StampData.DeckType type) {	//덱타입에따라 장비 스탬프데이타 반환하기
		// Copies the Data of the chosen deck's six items into a new array.
		StampData.Param[] param = new StampData.Param[6];
		UI_StampListItem[] target = new UI_StampListItem[6];
		int i;

		switch(type)
		{
		case StampData.DeckType.Lobby:
			target = equipStampLobbyItems;
			break;
		case StampData.DeckType.Ingame:
			target = equipStampIngameItems;
			break;
		}

		for(i = 0; i < 6; ++i )
		{
			param[i] = target[i].Data;
		}
		
		return param;
	}

	public bool CanDecide()							//덱이 다 채워졌는지 확인하기
	{
		// An empty slot among the six blocks both deciding and switching tabs.
		for(int i = 0; i < 6; ++i )
		{
			if( equipStampItems[i].Data == null )
			{
				return false;
			}
		}
		return true;
	}

	protected virtual void Open(int page)						//지정한 페이지 열기
	{
		// Only the lower bound is checked here; OpenNextPage keeps the page below pageNum.
		if (page < 0)
			return;
		
		Singleton<SoundManager>.I.Play(SoundManager.SE.off);
		
		// Kept before overwriting so UpdateStockItems can slide items in the right direction.
		m_PrevPage = m_Page;
		m_Page = page;
		
		
		foreach (var item in m_StampListItems)			//스탬프 구성요소 다 꺼서 초기화 시키기
		{
			item.gameObject.SetActive(false);
		}
		
		
		// true makes the items slide in from off-screen.
		UpdateStockItems(true, 0.0f);										//보유목록 업데이트하기 -true

		m_PageLabel.text = (m_Page + 1) + "/" + pageNum;					//라벨 업데이트
	}

	public bool IsNewStamp(int id) {										//목록표시된 스탬프가 새로 획득한 경우

		// Negative ids are never new, even though they are absent from the seen list.
		if( id < 0 ) {
			return false;
		}
		
		if(!Singleton<GlobalDataManager>.I.m_CommonSaveData.userSawStampIds.Contains(id))
		{
			return true;
		}
		
		return false;
	}

	public void Setup(System.Action onComplete = null )						//셋업하기
	{
		//페이지/타입받아오기
		m_Page = 0;
		m_PrevPage = 0;
		// The loop below runs i from 1 to the number of DeckType values and casts each i to
		// DeckType.
		var types=Enum.GetValues(typeof(StampData.DeckType));


		//리스트받아오기
        for(int i = 1; i <= types.Length; ++i)
        {
			for(int j = 0; j < 6; ++j )						//장비 구성리스트 셋팅하기
			{
				equipStampItems[j].SetStamp(Singleton<StampManager>.I.GetStampDeck((StampData.DeckType)i)[j]);
				//이미지 사이즈 셋팅
				equipStampItems[j].SetImageSize(120);
				// 리스너 연결
				equipStampItems[j].m_OnRelease = this.OnRelease;
				equipStampItems[j].m_OnPress = this.OnPress;
			}
			// Passes the equipStampItems array itself, not a copy.
			SetStampItems((StampData.DeckType)i,equipStampItems);
		}		
		
		stampDatas = Singleton<StampManager>.I.GetMyStampList();					//내 스탬프 리스트 받아오기
		
		nowDeckType = StampData.DeckType.Lobby;										//디테일 스탬프덱(기본:로비덱)

		// After the loop the slots show the lobby deck, matching the disabled lobby tab below.
		for(int i = 0; i < 6; ++i )
		{
			equipStampItems[i].SetStamp(Singleton<StampManager>.I.GetStampDeck(nowDeckType)[i]);
		}
		
		m_LobbyTabButton.isEnabled = false;											//현재 탭 로비라서 로비탭은 비활성화 시키기
		m_IngameTabButton.isEnabled = true;
		
		// Ceiling division: 25 stamps give 25 / 12 = 2 plus 1 for the remainder, so 3 pages; 24
		// give exactly 2; none gives 0.
		pageNum = stampDatas.Count / ItemNumParPage + (int)(stampDatas.Count % ItemNumParPage == 0 ? 0 : 1);
		
		// Grid items are created only on the first Setup and reused on later opens.
		if (m_StampListItems.Count < 1){
			
			for(int i = 0; i < ItemNumParPage; ++i ) {								//디테일 목록 설정 (최대 12개)
				
				GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_StampListItem")) as GameObject;
				
				if(obj != null) {
					if( stockStampsRoot != null ) {
						obj.transform.parent = stockStampsRoot.transform;
					}
					UI_StampListItem item = obj.GetComponent<UI_StampListItem>();
					
					if( item != null ) {
						item.Setup();							//셋업 아이템
						item.SetImageSize(135);					//스탬프 이미지 사이즈 셋팅
						
						// Columns i % 4 = 0..3 sit at -310, -155, 0 and 155 plus half the image
						// size plus 10; rows i / 4 = 0..2 sit at y 155, 0 and -155, so i = 5 lands
						// in column 1, row 1 at y 0.
						float posX = (i % 4 - 2) * 155.0f + item.GetImageSize() / 2 + 10.0f;
						float posY = (i / 4 - 1) * -155.0f;
						
						obj.transform.localPosition = new Vector3( posX, posY, -1.0f );
						obj.transform.localScale = Vector3.one;
						
						item.m_OnPress = this.OnPress;
						item.m_OnRelease = this.OnRelease;
						
						// Cells past the owned count get no stamp and are hidden.
						if( i < stampDatas.Count ) {
							item.SetStamp(stampDatas[i]);		//리스트 구성요소에 스탬프 데이타 셋팅해주기
						}
						else {
							item.SetStamp(null);
							obj.SetActive(false);
						}
						
						m_StampListItems.Add(item);
					}
				}
				
			}			
		}
		
		
		// 제스처 관련 리스너
		Gesture.onDraggingE += OnDragging;
		// These subscriptions are added again on every Setup, and Close removes one of each.
		Gesture.onTouchDownE += OnTouchDown;
		Gesture.onTouchUpE += OnTouchUp;
		
		// Open passes a callback here that refreshes the grid and shows root.
		if( onComplete != null ) {
			onComplete();
		}

	}

	/// <summary>
	/// Deck types other than these two are ignored.
	/// </summary>
	private void SetStampItems(StampData.DeckType type, UI_StampListItem[] stampListItem)
	{
		switch(type)
		{
			case StampData.DeckType.Lobby :
				equipStampLobbyItems = stampListItem;
			break;
			case StampData.DeckType.Ingame :
				equipStampIngameItems = stampListItem;
			break;
		}
	}

	public void Close() {

		// Removes the handlers Setup added.
		Gesture.onDraggingE -= OnDragging;
		Gesture.onTouchDownE -= OnTouchDown;
		Gesture.onTouchUpE -= OnTouchUp;

		// Saved before m_OnClose runs, so the close callback already sees the updated list.
		SaveSawStampIds( sawIds );
		if( m_OnClose != null ) {
			m_OnClose();
		}	
		
		root.gameObject.SetActive(false);
		this.gameObject.SetActive(false);
	}

	private void SaveSawStampIds( List<int> ids ) {
		for(int i = 0; i < ids.Count; ++i ) {
			// Ids already saved are skipped, which keeps the list free of duplicates for the count
			// check in HasNewStamp.
			if( !Singleton<GlobalDataManager>.I.m_CommonSaveData.userSawStampIds.Contains(ids[i]) ) {
				Singleton<GlobalDataManager>.I.m_CommonSaveData.userSawStampIds.Add(ids[i]);
			}
		}
	}

	private bool IsSlot(UI_StampListItem item)								//스탬프 슬롯 체크
	{
		// A negative SlotNo marks an item that is not a deck slot.
		if(item.SlotNo < 0)
		{
			return false;
		}
		return true;
	}

	protected void OnTouchUp(Vector2 pos) {						//터치가 끝났을때 실행되는 콜백

		// Touches are ignored while a front collider covers the UI.
		if (Singleton<UIManager>.I.CommonUI.FrontalCollider) {
			return;
		}
		
		m_SwipEndPos = pos;
		
		if (null == m_StartDraggingObject) {
			return;
		}
		
		Ray ray 				= Singleton<UIManager>.I.SystemGUICamera.camera.ScreenPointToRay(m_SwipEndPos);
		// The ray only hits layers the GUI camera both renders and sends events to, over
		// rangeDistance when positive or else the camera's clip range.
		int mask 				= Singleton<UIManager>.I.SystemGUICamera.camera.cullingMask & (int)Singleton<UIManager>.I.SystemGUICamera.eventReceiverMask;
		float distance 			= Singleton<UIManager>.I.SystemGUICamera.rangeDistance > 0 ?
										Singleton<UIManager>.I.SystemGUICamera.rangeDistance :
										Singleton<UIManager>.I.SystemGUICamera.camera.farClipPlane -
										Singleton<UIManager>.I.SystemGUICamera.camera.nearClipPlane;

		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, distance, mask)) {

			// A swipe counts only when both the start and the end hits are the stamp window or a
			// list item.
			if(m_StartDraggingObject.name.Contains("StampListWindow") || m_StartDraggingObject.name.Contains("UI_StampListItem"))	//스탬프 창이 관여되어 있을때
			{
				if (hit.collider.gameObject.name.Contains("StampListWindow") || hit.collider.gameObject.name.Contains("UI_StampListItem")) //스탬프 창이 관여되어 있을때
				{
					// Start minus end: start (500, 300) and end (400, 310) give (100, -10), so y
					// -10 <= 100 and |x| 100 > 60, and positive x opens the next page.
					Vector2 direction = (m_SwipStartPos - m_SwipEndPos);
					
					if ((100 >= direction.y) && (60 < Math.Abs(direction.x)))			//가로 스와이프
					{	
						// Negative x means the touch ended right of where it began, which goes
						// back a page.
						if (0 > direction.x)
						{	
							
							OpenPrevPage();
						}
						else
						{	
							OpenNextPage();
						}
					}
				}
			}
		}

		// The start object is cleared and the dummy parked whether or not a swipe matched.
		m_StartDraggingObject = null;
		
		if (m_StampListItemDummy != null) {
			
			m_StampListItemDummy.transform.localPosition = new Vector3(1024.0f, 1024.0f, 0.0f);
		}
	}

	protected virtual void OnTouchDown(Vector2 pos) {
		
		if( Singleton<UIManager>.I.CommonUI.FrontalCollider ) {
			return;
		}
		
		// End is reset to the start, so a tap without movement gives a zero swipe.
		m_SwipStartPos = m_SwipEndPos = pos;
		
		Ray ray = Singleton<UIManager>.I.SystemGUICamera.camera.ScreenPointToRay(m_SwipStartPos);
		int mask = Singleton<UIManager>.I.SystemGUICamera.camera.cullingMask & (int)Singleton<UIManager>.I.SystemGUICamera.eventReceiverMask;
		float distance = Singleton<UIManager>.I.SystemGUICamera.rangeDistance > 0 ?
			Singleton<UIManager>.I.SystemGUICamera.rangeDistance :
				Singleton<UIManager>.I.SystemGUICamera.camera.farClipPlane -
				Singleton<UIManager>.I.SystemGUICamera.camera.nearClipPlane;

		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, distance, mask)) {
			// Left unchanged when nothing is hit.
			m_StartDraggingObject = hit.collider.gameObject;
		}
	}

	protected void OnDragging(DragInfo info) {
		
		if( Singleton<UIManager>.I.CommonUI.FrontalCollider ) {			//앞쪽에 배치된 콜라이더가 있을때
			return;
		}
		
		if(m_OnDragging != null ) {
			m_OnDragging(info);
		}
	}

	protected void OnPress(UI_StampListItem item) {
		m_DraggingStamp = item;
		// Records the press position and start object just as a touch-down would.
		OnTouchDown( UICamera.lastTouchPosition );
		m_OnDragging = RepositionDummyItem;
	}

	protected void RepositionDummyItem(DragInfo info) {								//드래그중일때 더미 아이템 위치 갱신
		
		// Converts the drag's screen position to world space through the GUI camera.
		var posPoint = Singleton<UIManager>.I.SystemGUICamera.camera.ScreenToWorldPoint(info.pos);
		
		m_StampListItemDummy.transform.position = posPoint;
		m_DraggingPos = info.pos;
		
	}

	protected void OnRelease(bool isDragged,UI_StampListItem item) {			//드래그 완료했을때에 대한 콜백
		
		//마우스 버튼이 놓였고 아이템이 드래그 된상태라면 Ondrop 콜하기
		if(isDragged) {
			OnDrop(item);
		}
		
		//남은 드래그/드랍 정보 정리하기
		m_DraggingStamp=null;
		m_OnDragging = null;
	}

	/// <summary>
	/// Collects every hit at the last drag position, orders stamp list items first and passes the
	/// first hit on.
	/// </summary>
	protected virtual void OnDrop(UI_StampListItem item) {			//실제 드랍 처리 콜백함수

		Vector2 pos = m_DraggingPos;
		
		Ray ray = Singleton<UIManager>.I.SystemGUICamera.camera.ScreenPointToRay(pos);
		int mask = Singleton<UIManager>.I.SystemGUICamera.camera.cullingMask & (int)Singleton<UIManager>.I.SystemGUICamera.eventReceiverMask;
		float distance = Singleton<UIManager>.I.SystemGUICamera.rangeDistance > 0 ?
			Singleton<UIManager>.I.SystemGUICamera.rangeDistance :
				Singleton<UIManager>.I.SystemGUICamera.camera.farClipPlane -
				Singleton<UIManager>.I.SystemGUICamera.camera.nearClipPlane;
		
		List<RaycastHit> hitList = new List<RaycastHit>(Physics.RaycastAll(ray,distance,mask));	//레이캐스트 정보 리스트화
		
		if (hitList.Count > 0) {																//레이캐스트 정보가 있을때
			
			

			// Hits whose collider has a UI_StampListItem come first; when neither has one, a
			// UI_StampListItem on the parent decides; otherwise the pair counts as equal.
			hitList.Sort((left, right) => {														//레이캐스트 정보 정렬(스탬프 아이템 우선)
				
				UI_StampListItem leftItem = left.collider.GetComponent<UI_StampListItem>();
				UI_StampListItem rightItem = right.collider.GetComponent<UI_StampListItem>();
				
				if (leftItem != null && rightItem == null) {
					return -1;
				}
				else if (leftItem == null && rightItem != null) {
					return 1;
				}
				else if(leftItem == null && rightItem == null) {
					leftItem = left.transform.parent.GetComponent<UI_StampListItem>();
					rightItem = right.transform.parent.GetComponent<UI_StampListItem>();
					
					if (leftItem != null && rightItem == null) {
						return -1;
					}
					else if (leftItem == null && rightItem != null) {
						return 1;
					}
				}
				
				return 0;
			});
			
			GameObject obj = hitList[0].collider.gameObject;					//콜라이더가 있으면 함수 호출!
			
			OnDropItem(item, obj, hitList[0]);
		}
		
		// The dummy is parked off-screen whether or not anything was hit.
		m_StampListItemDummy.transform.localPosition = new Vector3(1024.0f, 1024.0f, 0.0f);
	}

	protected virtual void OnDropItem(UI_StampListItem item, GameObject target, RaycastHit hit) {	//스탬프 장비 교체

		// Only drags that began on a stamp list item act; a drop from elsewhere does nothing.
		if( null != m_StartDraggingObject) {
			if( m_StartDraggingObject.name.Contains("UI_StampListItem") ||
			   m_StartDraggingObject.GetComponent<UI_StampListItem>() != null ) {
				UI_StampListItem targetItem = target.GetComponent<UI_StampListItem>();	//리스트 아이템 컴포넌트 가져오기
				
				if( targetItem != null ) {
					ExchangeSelectItem( item, targetItem );
				} else {
					// Dropping a slot's stamp on anything but a list item clears that slot and
					// refreshes the grid.
					if( IsSlot(item) ) {
						item.RemoveStamp(true);
						
						UpdateStockItems(false);					//보유 아이템 목록 리프레쉬하기
					}
				}
				return;
			}
		}
		
	}

	/// <summary>
	/// Returns Unknown when either item is null and None in every other case, including dropping an
	/// item on itself.
	/// </summary>
	protected virtual App.Network.Error ExchangeSelectItem(UI_StampListItem fItem, UI_StampListItem tItem) {	//장비(드래그중인)-목록(드랍영역) 아이템 교차 스탬프데이터 바꿀때
		if (null == fItem || null == tItem) {
			return App.Network.Error.Unknown;
		}
		if (fItem == tItem) {
			return App.Network.Error.None;
		}

		StampData.Param fData = fItem.Data as StampData.Param;
		StampData.Param tData = tItem.Data as StampData.Param;

		// Grid to slot: if the dragged stamp already sits in a slot, that slot takes the target's
		// old stamp or is emptied, then the target slot takes the dragged stamp, so the stamp is
		// not left in both slots.
		if( fItem.SlotNo < 0) {
			if( tItem.SlotNo > -1) {
				int slotNo = GetSlotNo(fItem.GetStampId());
				if( slotNo > -1) {
					if(tData != null ) {
						equipStampItems[slotNo].SetStamp(tData);
					} else {
						equipStampItems[slotNo].RemoveStamp(true);
					}
				}

				tItem.SetStamp(fData);
				m_StartDraggingObject = null;
			}
		} else {
			// Slot to slot swaps the two stamps, or moves the stamp when the target is empty; slot
			// to grid clears the dragged slot.
			if( fItem.SlotNo > -1 ) {
				if(tItem.SlotNo > -1 ) {
					tItem.SetStamp(fData);
					if( tData != null ) {
						fItem.SetStamp(tData);
					} else {
						fItem.RemoveStamp(true);
					}
				} else {
					fItem.RemoveStamp(true);
				}				
				m_StartDraggingObject = null;
			}
		}
		
		// Plays the set sound only when the two slot numbers differ.
		if(fItem.SlotNo != tItem.SlotNo ) {
			Singleton<SoundManager>.I.Play(SoundManager.SE.set, false, 0.0f);
		}
		
		// Refreshes the grid without sliding, so covers follow the new deck.
		UpdateStockItems(false);
		
		return App.Network.Error.None;
	}

	/// <summary>
	/// Returns the slot of the first equipped item holding the id, or -1.
	/// </summary>
	private int GetSlotNo( int id ) {
		for(int i=0;i<equipStampItems.Length;++i) {
			if( equipStampItems[i].GetStampId() == id ) {
				return equipStampItems[i].SlotNo;
			}
		}
		
		return -1;
	}

	private bool IsSetDeck( int id ) {
		if( GetSlotNo(id) == -1 ) {
			return false;
		}
		return true;
	}
	
	public void OpenNextPage()							//다음 페이지
	{
		// With 3 pages, page 2 is the last and stops here; with 0 pages, pageNum - 1 is -1, so it
		// always returns.
		if(m_Page >= pageNum - 1)
		{
			return;
		}

		Open(m_Page + 1);
		UpdatePageButton();
	}

	public void OpenPrevPage()							//이전 페이지
	{
		if(m_Page <= 0)
		{
			return;
		}

		Open(m_Page - 1);
		UpdatePageButton();
	}

	protected virtual void UpdateStockItems(bool bChange, float delay = 0.0f) {					//보유목록 갱신-stock=창고
		// Page slice: with 25 stamps, page 1 shows entries 12 to 23 and page 2 only entry 24,
		// hiding the other 11 items.
		List<StampData.Param> stampList = stampDatas.Skip(m_Page * ItemNumParPage).Take(ItemNumParPage).ToList();	//보유목록 스탬프 받아오기
		
		foreach(var info in m_StampListItems.Select((v, i) => new {v, i})) {										//보유목록 하나씩 돌아보기
			if(info.i < stampList.Count) {
				StampData.Param s = stampList[info.i];
				
				info.v.gameObject.SetActive(true);
				info.v.SetStamp(s);																					//데이타 셋업
				// Listeners are assigned again on each refresh.
				info.v.m_OnRelease = this.OnRelease;
				info.v.m_OnPress = this.OnPress;
				
				info.v.SetCoverEnable(this.IsSetDeck( info.v.GetStampId() ));										//장비중인 스탬프는 Cover 표시하기
				
				int stampId = info.v.GetStampId();
				// Every valid id shown is remembered so Close can save it.
				if( stampId > -1 && !sawIds.Contains(stampId) ) {
					sawIds.Add(stampId);
				}

				// IsNewStamp reads the saved list, so stamps seen this session stay marked new
				// until Close saves them.
				info.v.SetNew(this.IsNewStamp(stampId));
				
				// Stops any slide still running on this item before placing it again.
				iTween.StopByName(info.v.m_Root,"StampItem");
				
				if( bChange ) {
					// Stagger by column: going forward, column 0 starts after 0.01 s and column 3
					// after 0.31 s, plus delay; going back, column 3 starts first at 0.11 s and
					// column 0 last at 0.41 s.
					int delayCount = info.i % 4;
					if(m_PrevPage <= m_Page) {
						// m_PrevPage <= m_Page covers forward moves and reopening the same page;
						// items then enter from x 960.
						info.v.m_Root.transform.localPosition = new Vector3(960.0f ,0.0f);
						iTween.MoveTo(info.v.m_Root,
						              iTween.Hash("name","StampItem","x", 0.0f,
						            	          "islocal", true, "time", 0.5f, "delay", 0.01f + delay + delayCount * 0.1f
						            	          ));
					} else {
						info.v.m_Root.transform.localPosition = new Vector3(-960.0f ,0.0f);
						iTween.MoveTo(info.v.m_Root,
						              iTween.Hash("name","StampItem","x", 0.0f,
						            	          "islocal", true, "time", 0.5f, "delay", 0.01f + delay + (4 - delayCount) * 0.1f
						            	          ));
					}
				} else {
					info.v.m_Root.transform.localPosition = new Vector3(0.0f ,0.0f);
				}
				
				
			} else {
				info.v.gameObject.SetActive(false);
			}
		}
	

		UpdatePageButton();
		// Covers are recomputed for all grid items, hidden ones included.
		UpdateStampItemsEnable();
	}

	private void UpdateStampItemsEnable() {

		// An item is covered when its stamp id is found in any equipped slot and uncovered
		// otherwise.
		for( int i = 0; i < m_StampListItems.Count; ++i  ) {
			bool isSetDeck = false;

			for(int j = 0; j < equipStampItems.Length; ++j ) {
				if(IsSetDeck( m_StampListItems[i].GetStampId())) {
					m_StampListItems[i].SetCoverEnable( true );
					isSetDeck = true;
					break;
				}
			}

			if(!isSetDeck ) {
				m_StampListItems[i].SetCoverEnable( false );
			}
		}
	}
	
	private void UpdatePageButton()						//페이지 관련 버튼 ON/OFF
	{
		if(m_LeftButton != null)
		{
			bool isHavePage = false;
			
			// The left arrow shows only past the first page, looping a 10-unit nudge and back
			// every 2 seconds.
			if(m_Page > 0)
			{
				isHavePage = true;
				
				Vector3[] path = {new Vector3(10.0f, 0), Vector3.zero};
				
				iTween.MoveTo(m_LeftButton.gameObject, iTween.Hash("path", path, "islocal", true, "time", 2, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
			}
			
			m_LeftButton.gameObject.SetActive(isHavePage);
		}
		
		
		if(m_RightButton != null)
		{
			bool isHavePage = false;
			
			// The right arrow shows only before the last page, so page 1 of 3 shows both arrows.
			if(m_Page < pageNum - 1)
			{
				isHavePage = true;
				
				Vector3[] path = {new Vector3(-10.0f, 0), Vector3.zero};
				
				iTween.MoveTo(m_RightButton.gameObject, iTween.Hash("path", path, "islocal", true, "time", 2, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
			}
			
			m_RightButton.gameObject.SetActive(isHavePage);
		}


		if( m_PageLabel != null ) {
			m_PageLabel.text = string.Format("{0}/{1}",(m_Page + 1),pageNum);
		}


	}
	
	
	public void Open()						//스탬프 배치 창 열기
	{
		
		// Does nothing unless StampManager exists.
		if(Singleton<StampManager>.IsValid())
			{
				this.gameObject.SetActive(true);
				
				// Order: fetch the stamp list, then Setup, then refresh the grid without animation
				// and show root.
				StartCoroutine(
					Singleton<StampManager>.I.RequestStampList( ()=>{
						
						Setup(()=>{
							
							UpdateStockItems(false, 0);							//보유한 스탬프 목록 업데이트
							
							if(m_PageLabel != null)								//페이지 넘버 라벨 갱신하기
							{
								m_PageLabel.text = (m_Page + 1) + "/" + pageNum;
								m_PageLabel.text = string.Format("{0}/{1}",(m_Page + 1),pageNum);
							}
							
							root.gameObject.SetActive(true);
							
							
						});
						
						
						
						
					})	
					);
			}
	}	
	
	/// <summary>
	/// True when the owned count differs from the saved seen count in either direction; false when
	/// the stamp list is not loaded yet.
	/// </summary>
	public bool HasNewStamp() {

		if(stampDatas != null) {
			if(stampDatas.Count == Singleton<GlobalDataManager>.I.m_CommonSaveData.userSawStampIds.Count)  {

				return false;
			}
		} else {
			return false;
		}
		return true;
	}

	#region[Inspector Methods]					//인스펙터에서 실행하거나 UI 버튼에서 실행되는 부분

	public void OnClickDecide()							//결정버튼 콜백
	{
		
		Singleton<SoundManager>.I.Play(SoundManager.SE.decide);		
		
		if(!CanDecide())		//덱이 다 채워져있는지 확인
		{
			// 6 is formatted into the not-enough message.
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_STAMP_DECK_NOT_ENOUGH),6) );

			return;
		}
		
		// Stores the current tab's deck in StampManager before starting RequestSetStampDeck; Close
		// runs from its callback.
		Singleton<StampManager>.I.SetStampDeck(GetStampDeck(nowDeckType),nowDeckType);
		
		StartCoroutine(Singleton<StampManager>.I.RequestSetStampDeck(()=>
		                                                             {
			
			Close();
		}));
		
	}

	public void OnClickClose(GameObject obj)			//닫기 버튼 콜백
	{
		
		Close();
	}

	public void OnClickPageButton(GameObject obj)		//페이지버튼 콜백
	{
		// Dispatches by the clicked object's name; any other name does nothing.
		switch(obj.name)
		{
		case "LeftButton":
			
			OpenPrevPage();
			
			break;
			
		case "RightButton":
			
			OpenNextPage();
			
			break;
		}
	}

	public void OnClickChangeTab(GameObject obj)		//탭전환 버튼 콜백
	{
		// A tab change needs a full current deck, the same rule as deciding.
		if(CanDecide())
		{
			switch(obj.name)
			{
			case "LobbyButton":
				
				ChangeSelectTab(StampData.DeckType.Lobby);
				
				break;
				
			case "IngameButton":
				
				ChangeSelectTab(StampData.DeckType.Ingame);
				
				break;
			}
		}
		else
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK, 
				String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_STAMP_DECK_NOT_ENOUGH),6));
			return;
		}
	}
	
	private void ChangeSelectTab(StampData.DeckType nextType)
	{
		// Keeps the outgoing tab's edits in StampManager before the slots are reloaded for the new
		// tab.
		Singleton<StampManager>.I.SetStampDeck(GetStampDeck(nowDeckType),nowDeckType);
		
		nowDeckType = nextType;
		
		switch(nextType)
		{
		case StampData.DeckType.Lobby:

			// equipStampItems now points at the stored array for the new type, and its six items
			// are then reloaded from StampManager.
			equipStampItems = equipStampLobbyItems;
			
			m_LobbyTabButton.isEnabled = false;
			m_IngameTabButton.isEnabled = true;
			
			break;
		case StampData.DeckType.Ingame:
			
			equipStampItems = equipStampIngameItems;

			m_LobbyTabButton.isEnabled = true;
			m_IngameTabButton.isEnabled = false;
			
			break;
		}

		for(int i = 0; i < 6; ++i )
		{
			equipStampItems[i].SetStamp(Singleton<StampManager>.I.GetStampDeck(nowDeckType)[i]);
		}
		
		UpdateStampItemsEnable();
	}

	#endregion[Inspector Methods]
}
