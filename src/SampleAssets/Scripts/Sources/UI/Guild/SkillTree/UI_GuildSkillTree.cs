/*
 * Runs the guild skill tree screen. Open parents a menu prefab under the 2D camera and loads the
 * gem assets asynchronously. On success it requests the skill list; its callback builds one item
 * and one floating label per listed skill, links each item to its predecessor and animates them
 * in. Server replies replace m_Skills and update player data in GlobalDataManager. Update pulses
 * the items, feeds camera depth to the labels and aims the camera at this object, while pinch
 * gestures move the camera along z.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_GuildSkillTree : UIController
{
	[SerializeField]
	private Camera m_2DCamera;
	[SerializeField]
	private Camera m_CharaCamera;
	[SerializeField]
	private UIPanel m_ItemList;
	[SerializeField]
	private Camera m_Camera;
	[SerializeField]
	private GameObject m_StartGem;
	[SerializeField]
	private UISprite m_SpriteCenter;

	/// <summary>
	/// Static hooks raised by Open before anything is built and by Close before the instance
	/// callback.
	/// </summary>
	public static System.Action OnGuildSkillTreeShowing;
	public static System.Action OnGuildSkillTreeClosing;
	public System.Action m_OnClose;
	public GuildInfoModel.Param m_GuildBaseInfo;
	public GameObject m_StartItem;
	public UI_GuildSkillTreeMenu m_Menu;
	[HideInInspector]
	public List<UI_GuildSkillTreeItem> m_GuildSkillTreeItems = new List<UI_GuildSkillTreeItem>();
	private List<UI_GuildSkillTreeItemLabel> m_GuildSkillTreeItemLabels = new List<UI_GuildSkillTreeItemLabel>();
	/// <summary>
	/// Replaced as a whole by each successful list or apply response; SetUpTreeItems re-reads it to
	/// refresh existing items.
	/// </summary>
	public List<GuildSkillTreeListModel.Skill> m_Skills = new List<GuildSkillTreeListModel.Skill>();
	public float m_TestPinchThreshold = 1.0f;
	/// <summary>
	/// Multiplies the background circles once per successful load and spaces item positions by 0.9
	/// * 1.333 = 1.1997, so a skill at (100, 0, 50) is placed at (119.97, 0, 59.985).
	/// </summary>
	private float baseScale = 1.333f;

	public UIScrollView m_uiScrollView;
	public UIPanel m_uiScrollViewPanel;
	public GameObject labelRoot;

	public UITexture[] bgCircles = new UITexture[4];
	public Material[] closeMaterials = new Material[7];
	public Material[] openMaterials = new Material[7];
	
	
	/// <summary>
	/// Components are given on a 0–255 scale and divided by 255 into Unity's 0–1 range.
	/// </summary>
	public static Color stockStringColor = new Color( 107.0f / 255.0f, 85.0f / 255.0f, 52.0f / 255.0f, 255.0f / 255.0f );

	//---------------------------------------------------------------
    private void Awake() {
		// OnDestroy removes this handler so the gesture event stops calling into this object once
		// it is destroyed.
		Gesture.onPinchE += OnPinch;
	}

	/// <summary>
	/// Pinch limits for the camera's local z: -300 is the nearest allowed position and -1850 the
	/// farthest.
	/// </summary>
	private float m_TestZoomMaxZ = -300.0f;
	private float m_TestZoomMinZ = -1850.0f;

	void OnDestroy() {
		Gesture.onPinchE -= OnPinch;
		if (m_Menu != null) {
			Object.Destroy (m_Menu.gameObject);
			m_Menu = null;
		}
		foreach (UI_GuildSkillTreeItem item in m_GuildSkillTreeItems) {
			Object.Destroy(item.gameObject);
		}
		m_GuildSkillTreeItems.Clear ();

		// The unload is guarded so teardown skips it when the ResourceManager singleton is not
		// valid.
		if( Singleton<ResourceManager>.IsValid() ) {
			Singleton<ResourceManager>.I.Unload( this );
		}
		m_StartItem = null;
		m_Menu = null;
		m_OnClose = null;
	}
	//---------------------------------------------------------------
	public void Open(GuildInfoModel.Param guildBaseInfo)
	{
		if( UI_GuildSkillTree.OnGuildSkillTreeShowing != null ) {
			UI_GuildSkillTree.OnGuildSkillTreeShowing();
		}

		// Dragging stays off until the skill list callback has built and animated every item,
		// where the scroll view is enabled again.
		m_uiScrollView.enabled = false;

		Object menuObject = Resources.Load( "UI/Prefabs/GuildSkillTree/UI_GuildSkillTreeMenu" );
		GameObject treeMenu  = UnityEngine.Object.Instantiate( menuObject ) as GameObject;
		m_Menu = treeMenu.GetComponent<UI_GuildSkillTreeMenu>();

		treeMenu.transform.parent = m_2DCamera.transform;
		treeMenu.transform.localPosition = Vector3.zero;
		treeMenu.transform.localRotation = Quaternion.identity;
		treeMenu.transform.localScale = Vector3.one;
		// The menu stays hidden until the skill list arrives and m_Menu.Open is called.
		m_Menu.gameObject.SetActive(false);
		m_GuildBaseInfo = guildBaseInfo;

		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f) );

		
		// Starts from zero scale so the tween grows the list to full size over 0.5 s.
		m_ItemList.transform.localScale = Vector3.zero;
		iTween.ScaleTo(m_ItemList.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f) );

		// The same gem names that UI_GuildSkillTreeItem.Setup later loads through
		// ResourceManager.Load, requested here before any item exists.
		List<string> paths = new List<string>();
		paths.Add (AssetModel.SoulBoard.GetAssetPath("AgiGem_v2"));
		paths.Add (AssetModel.SoulBoard.GetAssetPath("AtkGem_v2"));
		paths.Add (AssetModel.SoulBoard.GetAssetPath("ComboGem_v2"));
		paths.Add (AssetModel.SoulBoard.GetAssetPath("DefGem_v2"));
		paths.Add (AssetModel.SoulBoard.GetAssetPath("gem"));	
		paths.Add (AssetModel.SoulBoard.GetAssetPath("HitGem_v2"));
		paths.Add (AssetModel.SoulBoard.GetAssetPath("HPGem_v2"));
		paths.Add (AssetModel.SoulBoard.GetAssetPath("SkillGem_v2"));
		paths.Add (AssetModel.SoulBoard.GetAssetPath("SPGem_v2"));
		
		LoadResources( paths );
		// Restarts the pulse phase that Update derives from timer.
		timer = 0;
	}

	float timer = 0;

	/// <summary>
	/// On a load error a Yes/No dialog either retries with the same paths or switches to the fatal
	/// scene; nothing is built on that pass.
	/// </summary>
	private void LoadResources(List<string> paths) {		
		Singleton<ResourceManager>.I.LoadAsyncRequest( paths, this, delegate( AssetsModel assets ) {
			
			if (assets.Error != App.Network.Error.NONE) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (Dialog.Result sel) => {
					if (sel == Dialog.Result.Yes) {
						LoadResources( paths );
					} else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			m_StartItem = Object.Instantiate( m_StartGem ) as GameObject;
			m_StartItem.transform.parent = m_ItemList.transform;
			m_StartItem.transform.localScale = Vector3.zero;
			m_StartItem.transform.localPosition = Vector3.zero;
			iTween.ScaleTo(m_StartItem.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f, "easetype", iTween.EaseType.easeOutBack));
			
			// Multiplies the current scale, so a circle at scale 1 becomes 1.333.
			foreach(var _bg in bgCircles)
				_bg.transform.localScale *= this.baseScale;

			GuildSkillTreeListSendParam sendParam = new GuildSkillTreeListSendParam();
			sendParam.boardNo = 1;
			RequestGuildSkillTreeList( sendParam, delegate() {
				// The reply can arrive after this screen was destroyed; a destroyed Unity object
				// compares equal to null, so building stops here.
				if( m_ItemList == null ) {
					return;
				}

				m_Menu.gameObject.SetActive( true );
				m_Menu.Open( this, m_2DCamera, m_GuildBaseInfo );

				// Items and labels follow m_Skills order; skills with learnStatus 0 get neither.
				foreach( var skill in m_Skills ) {
					if( skill.learnStatus == 0 ) {
						continue;
					}

					Object item = Resources.Load( "UI/Prefabs/GuildSkillTree/UI_GuildSkillTreeItem" );
					GameObject itemObj = Instantiate( item ) as GameObject;
					itemObj.transform.parent = m_ItemList.transform;
					itemObj.transform.localScale = Vector3.zero;
					itemObj.transform.localPosition = skill.pos * (0.9f * baseScale);

					UI_GuildSkillTreeItem itemController = itemObj.GetComponent<UI_GuildSkillTreeItem>();
					itemController.m_ParentTree = this;
					// Tapping an item opens the menu detail for that item.
					itemController.m_OnClick = (UI_GuildSkillTreeItem i) => {
						m_Menu.OpenDetail(i, false);
					};
					itemController.Setup( skill, m_Camera );
					m_GuildSkillTreeItems.Add( itemController );
				
					// The label is parented under labelRoot, not under the item, and its own
					// Update places it over the item each frame.
					Object labelObject = Resources.Load( "UI/Prefabs/GuildSkillTree/UI_GuildSkillTreeItemLabel" );
					GameObject labelObj = Instantiate( labelObject ) as GameObject;
					UI_GuildSkillTreeItemLabel labelController = labelObj.GetComponent<UI_GuildSkillTreeItemLabel>();
					labelController.transform.parent = labelRoot.transform;
					labelController.transform.localPosition = Vector3.zero;
					labelController.transform.localScale = Vector3.one;
					itemController.m_Label = labelController;
					labelController.parentCamera = m_2DCamera;
					labelController.parent = itemController;
					labelController.text.text = skill.effectTypeName;
					m_GuildSkillTreeItemLabels.Add(labelController);
				}
				
				// Linking runs only after every item exists, so a predecessor is found wherever it
				// sits in the list; prevNo 0 links to the centre sprite, and a prevNo whose item
				// was not created leaves the item unlinked.
				foreach( var item in m_GuildSkillTreeItems ) {
					if( item.m_Skill.prevNo == 0 ) {
						item.SetPrevPoint(m_SpriteCenter.transform);
					}
					else if ( item.m_Skill.prevNo > 0 ) {
						UI_GuildSkillTreeItem prevItem = m_GuildSkillTreeItems.Find( i => i.m_Skill.no == item.m_Skill.prevNo );
						if( prevItem != null ) {
							item.SetPrevItem( prevItem );
						}
					}
				}

				// Staggers the appearance by 0.01 s per item, so the tenth item (index 9) starts
				// at 0.09 s; lines start flat in y and each item's OnCompleteAppear grows its line
				// afterwards.
				int index = 0;
				foreach( var item in m_GuildSkillTreeItems ) {
					item.transform.localScale = Vector3.zero;
					item.m_SimpleLine.transform.localScale = new Vector3(1, 0, 1);
					iTween.ScaleTo( item.gameObject, iTween.Hash( "scale", Vector3.one, "time", 0.2f, "delay", index * 0.01f, "oncomplete", "OnCompleteAppear" ) );
					++index;
				}

				m_uiScrollView.enabled = true;
			});
			
		}, true, false, true );
	}

	//---------------------------------------------------------------
	/** 更新 */
	public void SetUpTreeItems()
	{
		// Re-runs Setup on existing items from the current m_Skills, matching by skill number, and
		// relinks positive prevNo predecessors; links to the centre point made in Open are left as
		// they are.
		foreach(var skill in m_Skills) {
			if( skill.learnStatus == 0 ) {
				continue;
			}
			System.Predicate<UI_GuildSkillTreeItem> matchSkill = delegate(UI_GuildSkillTreeItem i) {
				return i.m_Skill.no == skill.no;
				};
			UI_GuildSkillTreeItem skillItem = m_GuildSkillTreeItems.Find(matchSkill);
			skillItem.Setup(skill, m_Camera);
			if( skillItem.m_Skill.prevNo > 0 ) {
				UI_GuildSkillTreeItem searchTarget = null;
				searchTarget = m_GuildSkillTreeItems.Find( i => i.m_Skill.no == skillItem.m_Skill.prevNo );
				if( searchTarget != null ) {
					skillItem.SetPrevItem( searchTarget );
				}
			}
		}
	}

	public void FocusPosition( Vector3 position )
	{
		// Drops the height so only x and z move; (120, 40, 0) gives localPosition (120, 0, 0) and
		// clipOffset (-120, 0), offsetting the shift for the panel's clip.
		position.y = 0;
		transform.localPosition = position;
		m_uiScrollViewPanel.clipOffset = new Vector2( -position.x, -position.y );
	}

	public void UpdateViewAll()
	{
		// Refreshes each item's lock icon from its current learnStatus.
		foreach( var item in m_GuildSkillTreeItems ) {
			item.UpdateView();
		}

	}

	//---------------------------------------------------------------
	/** 閉じる */
	public void Close()
	{
		// The menu closes first, then the static closing hook runs, then the per-instance
		// m_OnClose.
		m_Menu.Close();
		if( UI_GuildSkillTree.OnGuildSkillTreeClosing != null ) {
			UI_GuildSkillTree.OnGuildSkillTreeClosing();
		}

		if( m_OnClose != null ) {
			m_OnClose();
		}
	}

	//---------------------------------------------------------------
	private void RequestGuildSkillTreeList( GuildSkillTreeListSendParam sendParam, System.Action onComplete )
	{
		// On success stores the tree and guild bonus values before onComplete; on error a Yes/No
		// dialog retries with the same parameters or goes to the fatal scene.
		Singleton<NetworkManager>.I.Request<GuildSkillTreeListSendParam, GuildSkillTreeListModel>( GuildSkillTreeListModel.URL, sendParam, delegate( GuildSkillTreeListModel ret ) {
			App.Network.Error err = ret.Error;
			if( err == App.Network.Error.NONE ) {
				m_Skills = ret.result.skillTree;
				
				Singleton<GlobalDataManager>.I.m_Player.guildAddParam = ret.result.guildAddParam;
				Singleton<GlobalDataManager>.I.m_Player.guildAddQuestBonus = ret.result.guildAddQuestBonus;

				if( onComplete != null ) {
					onComplete();
				}
				return;				
			}
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result s) => {
				if(s == Dialog.Result.Yes) {
					RequestGuildSkillTreeList( sendParam, onComplete );
				} else {
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);	
				}
					});
		}, string.Empty );
	}

	//---------------------------------------------------------------
	public void RequestGuildSkillTreeApply( GuildSkillTreeApplySendParam sendParam, System.Action<bool> onComplete )
	{
		//通信中な表示
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		// FrontalCollider is cleared after the OK dialog for the four listed skill errors
		// (onComplete gets false) and on success (onComplete gets isSkillLearn); on the retry path
		// it stays set until a retried request ends.
		Singleton<NetworkManager>.I.Request<GuildSkillTreeApplySendParam, GuildSkillTreeApplyModel>( GuildSkillTreeApplyModel.URL, sendParam, delegate( GuildSkillTreeApplyModel ret ) {
			App.Network.Error err = ret.Error;
			switch( err ) {
			case App.Network.Error.ERR_SKILL_UPDATE_ERROR:
			case App.Network.Error.ERR_SKILL_LEARN_SKILL:
			case App.Network.Error.ERR_SKILL_NOT_LEARN:
			case App.Network.Error.ERR_SKILL_NOT_ENOUGH_ITEM:
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result r) => {
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					if( onComplete != null ) {
						onComplete( false );
						return;
					}
				});
				break;
			}
			default:
			{
				// The default branch covers NONE and every error not listed above.
				if( err == App.Network.Error.NONE ) {
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					// Success refreshes the skill list, guild level, stock items and bonuses, then
					// pushes the new level to the menu before the caller is told.
					m_Skills = ret.result.skillTree;
					m_GuildBaseInfo.level = ret.result.guildLevel;
					Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
					Singleton<GlobalDataManager>.I.m_Player.guildAddParam = ret.result.guildAddParam;
					Singleton<GlobalDataManager>.I.m_Player.guildAddQuestBonus = ret.result.guildAddQuestBonus;
					m_Menu.m_GuildLevelLabel.text = m_GuildBaseInfo.level.ToString();
					m_Menu.UpdateGuildData( m_GuildBaseInfo );

					if( onComplete != null ) {	onComplete( ret.result.isSkillLearn ); 	}

					break;
				}
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result s) => {
					if(s == Dialog.Result.Yes) {
						RequestGuildSkillTreeApply(sendParam, onComplete);
					} else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);	
					}
				});
				break;
			}
			}
			}, string.Empty );
	}

	private void OnPinch(PinchInfo info) {
		float magnitude = info.magnitude;
		float rate      = magnitude / Screen.width;
		// Maps one screen width of pinch to the whole z range: width 1000 and magnitude 100 give
		// rate 0.1 and zoomz -155, so z -800 becomes -955 before clamping; a positive magnitude
		// moves the camera away.
		float zoomz     = (m_TestZoomMaxZ - m_TestZoomMinZ) * rate * -1;

		float currentZ = m_Camera.transform.localPosition.z;
		float targetZ  = Mathf.Clamp( currentZ + zoomz, m_TestZoomMinZ, m_TestZoomMaxZ );

		Vector3 newPos = m_Camera.transform.localPosition;
		newPos.z = targetZ;

		m_Camera.transform.localPosition = newPos;
	}

	void Update() {

		timer += Singleton<TimeManager>.I.DeltaTime3D;
		float lifeTime = 5f;
		float elapsed = timer / lifeTime;
		// A sine with a 5 s period scaled to ±2048: timer 1.25 gives elapsed 0.25, sin 90° = 1 and
		// ratio 2048; items use it as a pulse radius.
		float ratio = Mathf.Sin (Mathf.Deg2Rad * elapsed * 360) * 512.0f * 4;

		foreach (var item in m_GuildSkillTreeItems) {
			item.SetDistancePalse (ratio);
		}

		float maxZ = -300.0f;
		float minZ = -1400.0f;
		// Uses -1400 rather than the pinch limit -1850, so z -300 gives 1, -850 gives 0.5 and
		// -1850 gives about -0.41.
		float zoomRate = (m_Camera.transform.localPosition.z - minZ) / (maxZ - minZ);

		foreach (var target in m_GuildSkillTreeItemLabels) {
			target.SetZoomRate (zoomRate);
			target.SetLookPos (m_Camera.transform.position);
		}

		// Re-aims the camera each frame at this object's world position, so moving the tree with
		// FocusPosition also turns the camera.
		lookPosition = this.transform.position;
		m_Camera.transform.LookAt (lookPosition);
	}
	
	private Vector3 lookPosition = Vector3.zero;
	public void PreviewItem(UI_GuildSkillTreeItem item)
	{
		m_Menu.PreviewItem( item );
	}

	/// <summary>
	/// Pressing the scroll area closes any open detail and collapses the labels through scaleEnd;
	/// release restores them.
	/// </summary>
	void OnPressScroll(GameObject buttonObj) {
		m_Menu.CloseDetails();
		HideLabels();
	}

	void OnReleaseScroll(GameObject buttonObj) {
		ShowLabels ();
	}

	void HideLabels() {
		foreach (var item in m_GuildSkillTreeItemLabels)
						item.scaleEnd = 0.0f; 
	}

	void ShowLabels() {
		foreach (var item in m_GuildSkillTreeItemLabels)
			item.scaleEnd = 1.0f;
	}

	public void AutoLevelUp() {
		UI_GuildSkillTreeItem item = this.getAutoLevelUpItem();
		if( item != null ) {

			// When that tutorial condition holds, DestroyFinger(true) runs before the detail
			// opens.
			if( !Singleton<GlobalDataManager>.I.m_Tutorial.IsSoulBoradEnd() && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("unit_soulboard_learn_start") ) {
				DestroyFinger(true);
			}

			m_Menu.OpenDetail( item, false );
		}
	}

	public UI_GuildSkillTreeItem getAutoLevelUpItem() {
		// Returns the first item in list order whose predecessor is learned, whose costs are
		// covered and which is not Learned, or null when none qualifies.
		foreach (var item in m_GuildSkillTreeItems) {
			bool ret = false;
			ret = IsPrevItemLearned( item ) && IsEnoughRune(item) 
				&& item.m_Skill.LearnStatus != GuildSkillTreeListModel.Skill.LearnStatusIndex.Learned;
			if( ret ) {
				return item;
			}
		}
		return null;
	}

	public bool IsPrevItemLearned(UI_GuildSkillTreeItem item) {
		// An item without a linked predecessor counts as unlocked, including centre-linked roots
		// and items whose predecessor was not created.
		if( item.m_PrevItem == null ) {
			return true;
		}
		return item.m_PrevItem.m_Skill.learnStatus == 2;
	}

	public bool IsEnoughRune(UI_GuildSkillTreeItem item) {
		List<ItemModel.Param> costs = item.m_Skill.learnCost.items;
		// Each cost entry is checked on its own against the stock count of that item id, with
		// missing stock counted as 0; cost 3 with 2 in stock fails, and an empty cost list passes.
		foreach (var cost in  costs) {
			ItemModel.Param have =  Singleton<GlobalDataManager>.I.m_Player.stockItems.Find( i => i.iId == cost.iId );
			int haveNum = have == null ? 0 : have.num;
			if( haveNum < cost.num ) {
				return false;
			}
		}
		return true;
	}
}
