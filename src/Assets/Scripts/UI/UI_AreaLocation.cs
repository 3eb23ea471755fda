/*
 * Displays one tappable location on an area map, either as a texture or as a sprite, with status
 * marks, a new icon, a lock icon and looping scale animations. Open is the entry point: it stores
 * the location, status and tap callback, and picks texture mode when a texture is given. It then
 * sizes and layers the widgets, chooses the mark sprites from the status and starts the new-mark
 * animation. Taps reach OnButton, which either calls the Open callback or, for locations with
 * disabled lock info, shows a dialog or a trade dialog whose server request ends in a scene
 * change. Texture mode, status and the 2D button flag set by Open are read by SetButtonEnable, the
 * animations and CreateTutorialFinger, so Open must run first.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

//////////////////////////////////////////////////////////////////////////////
/// ロケーション表示UI
/// 
//////////////////////////////////////////////////////////////////////////////
public class UI_AreaLocation : MonoBehaviour
{
	#region Members
	public LocationModel.Param LocationParam
	{
		get { return m_Location; }
		set { m_Location = value; }
	}
	#endregion

	#region SerializeField
	// ロケーション（ボタン）画像
	[SerializeField] protected UISprite m_UISprite;
	[SerializeField] protected UITexture m_UITexture;
	[SerializeField] protected UI_NewIcon m_uiNewIcon;
	// 見出し表示
	[SerializeField] private UISprite		m_SpriteMarkSprite = null;
	[SerializeField] private UISprite		m_SpriteMarkTexture = null;
	// 輝き
	[SerializeField] private UISpriteAnimation m_SpriteMarkSpriteShine = null;
	[SerializeField] private UISpriteAnimation m_SpriteMarkTextureShine = null;

	/// <summary>
	/// Open only swaps this component's camera when one is already assigned.
	/// </summary>
	[SerializeField] private CameraDistanceScale m_CameraDistanceScale = null;

	[SerializeField] private UISprite m_SpriteLockIcon = null;
	#endregion

	#region Protected
	private LocationModel.Param	m_Location = null;
	[SerializeField] private UISprite lockIcon;
	#endregion

	#region Private
	/// <summary>
	/// Starts as Lock, so the NewAnimation call from OnEnable does nothing until Open has set a New
	/// status.
	/// </summary>
	private QuestModel.Param.Status	m_Status = QuestModel.Param.Status.Lock;
	private bool					m_IsSecret = false;
	private bool					m_IsTextureMode = false;
	/// <summary>
	/// Set only in the inspector; IsEventLocation just returns it.
	/// </summary>
	[SerializeField] private bool	m_IsEventIcon;

	private Action<UI_AreaLocation>	m_OnButton = null;

	private GameObject		m_FingerObj = null;
	/// <summary>
	/// Holds the texture replaced by SetSpecialActionTexture; non-null means a special texture is
	/// currently shown.
	/// </summary>
	private Texture			m_prevTexture = null;

	private UI_Area m_Owner = null;
	[HideInInspector]
	public bool isLock = false;
	/// <summary>
	/// True when the map info reports a 2D location view and a texture was given; it turns off
	/// every scale animation and makes SetButtonEnable resize the box collider.
	/// </summary>
	private bool isButton = false;

	public float m_iconScale;

	[SerializeField] private List<BillBoard> m_BillBoards = new List<BillBoard>();

	/// <summary>
	/// Collider size taken from the reception settings entry whose name matches the texture; zero
	/// means SetButtonEnable falls back to the texture size.
	/// </summary>
	Vector2 colliderSize = Vector2.zero;
	//////////////////////////////////////////////////////////////////////////
	/// イベントロケーションの判定.
	public bool IsEventLocation
	{
		get
		{
			return m_IsEventIcon;
		}
	}
	#endregion


	/// <summary>
	/// Restarts the new-mark bounce each time the object becomes active again.
	/// </summary>
	private void OnEnable() 
	{
		this.NewAnimation();
	}

	//////////////////////////////////////////////////////////////////////////
	/// 開く.
	public virtual void Open( LocationModel.Param location, QuestModel.Param.Status status, bool isCompletedAndSubMissionComplete, bool isSecret, Texture2D tex, Camera cam, float iconScale, Action<UI_AreaLocation> onButton, UI_Area.MapInfo mapinfo )
	{
		m_iconScale = iconScale;

		m_OnButton   = onButton;
		if( mapinfo != null && mapinfo.m_Owner != null ) {
			m_Owner = mapinfo.m_Owner;
		}

		LocationParam = location;
		m_Status     = status;
		m_IsSecret  = isSecret;

		if( mapinfo != null && tex != null ) {
			isButton = mapinfo.IsLocationView2d;
			if (mapinfo.ReceptionOption != null)
            {
				var l = mapinfo.ReceptionOption.locationSettings;
				if (l != null)
				{
					// The loop does not stop at the first match, so the last entry with this
					// texture's name and both sizes positive wins; entries with a zero or negative
					// size are skipped.
					for (var i = 0; i < l.Length; i++)
					{
						var set = l[i];
						if (set.name != tex.name)
						{
							continue;
						}

						if (set.colliderSizeX  > 0.0f && set.colliderSizeY > 0.0f)
                        {
							colliderSize = new Vector2( set.colliderSizeX,set.colliderSizeY);
						}
                    }
				}
			}
		}

		// In 2D button mode the texture widget takes the texture's pixel size, e.g. a 256x128
		// texture gives a 256x128 widget.
		if( isButton && tex != null ) {
			m_UITexture.width  = tex.width;
			m_UITexture.height = tex.height;
		}

		m_IsTextureMode    = tex != null;
		m_UITexture.mainTexture = tex;

		// A negative iconDepth keeps the prefab depths. Otherwise the mark and lock icon keep
		// their offset from the texture: texture depth 10, mark 12 and iconDepth 30 give mark 32
		// and texture 30. The offsets are read before the texture depth changes.
		if( location != null && 0 <= location.iconDepth ) {
			if( m_SpriteMarkTexture != null ) {
				int depthDist = m_SpriteMarkTexture.depth - m_UITexture.depth;
				m_SpriteMarkTexture.depth = location.iconDepth + depthDist;
			}
			if( m_SpriteLockIcon != null ) {
				int depthDist = m_SpriteLockIcon.depth - m_UITexture.depth;
				m_SpriteLockIcon.depth = location.iconDepth + depthDist;
			}

			m_UITexture.depth = location.iconDepth;
		}

		m_UITexture.gameObject.SetActive( m_IsTextureMode );
		if( m_UISprite != null ) {
			m_UISprite.gameObject.SetActive( !m_IsTextureMode );
		}

		if( m_CameraDistanceScale != null ) {
			// With UseCameraDistanceScale false, the camera is cleared instead of set.
			if( m_CameraDistanceScale.m_Camera != null && mapinfo != null ) {
				m_CameraDistanceScale.m_Camera = mapinfo.UseCameraDistanceScale ? cam : null;
			}
		}

		foreach (var b in m_BillBoards)
		{
			b.m_Camera = cam;
		}

		if( m_IsTextureMode ) {
			// Moves the location down by half the texture height, e.g. 64 units for a 128-high
			// texture.
			Vector3 sp = this.transform.localPosition;
			sp.y -= m_UITexture.localSize.y / 2.0f;
			this.transform.localPosition = sp;

			// new
			if( m_uiNewIcon != null ) {
				// The new icon appears only for New status and only when the location has a
				// new-icon position.
				bool isNewIcon = (m_Status == QuestModel.Param.Status.New) && LocationParam.HasNewPos();
				m_uiNewIcon.gameObject.SetActive( isNewIcon );
				if( isNewIcon ) {
					m_uiNewIcon.transform.localPosition = this.GetNewIconPos( LocationParam, m_UITexture );
				}
			}
		}

		if( m_SpriteMarkTexture != null )
        {
			// A status outside these cases leaves the marks' active state unchanged.
			switch (m_Status)
            {
				case QuestModel.Param.Status.Lock :
					{
						//ミッションロックならイベント記号も非表示にする
						m_SpriteMarkSprite.gameObject.SetActive(false);
						m_SpriteMarkSpriteShine.gameObject.SetActive(false);
						m_SpriteMarkTexture.gameObject.SetActive(false);
						m_SpriteMarkTextureShine.gameObject.SetActive(false);
					}
					break;

				case QuestModel.Param.Status.Normal :
					{
						// A Normal location shows a mark only when it is secret, in the variant
						// matching the display mode.
						m_SpriteMarkSprite.gameObject.SetActive(m_IsSecret && !m_IsTextureMode);
						m_SpriteMarkSpriteShine.gameObject.SetActive(m_IsSecret && !m_IsTextureMode);
						m_SpriteMarkTexture.gameObject.SetActive(m_IsSecret && m_IsTextureMode);
						m_SpriteMarkTextureShine.gameObject.SetActive(m_IsSecret && m_IsTextureMode);
					}
					break;

				case QuestModel.Param.Status.New:
				case QuestModel.Param.Status.ClearedHalfway :
				case QuestModel.Param.Status.ClearedComplete :
					{
						m_SpriteMarkSprite.gameObject.SetActive(!m_IsTextureMode);
						m_SpriteMarkSpriteShine.gameObject.SetActive(!m_IsTextureMode);
						m_SpriteMarkTexture.gameObject.SetActive(m_IsTextureMode);
						m_SpriteMarkTextureShine.gameObject.SetActive(m_IsTextureMode);
					}
					break;
			}

			// ClearedComplete gives txt_complete when sub-missions are also done, else
			// txt_cleared; ClearedHalfway gives txt_cleared_question; any other status gives
			// txt_secret or txt_new. Locked locations still get a name even though their marks are
			// hidden.
			var name = ((m_Status == QuestModel.Param.Status.ClearedComplete) ? (isCompletedAndSubMissionComplete ? "txt_complete" : "txt_cleared") :
					   ((m_Status == QuestModel.Param.Status.ClearedHalfway)  ? "txt_cleared_question"                                                  : 
					    (m_IsSecret ?"txt_secret"											                                                                             : "txt_new")));
			m_SpriteMarkSprite.spriteName = name;
			m_SpriteMarkTexture.spriteName = name;

			// Each mark is shown at half its native size: an 80x40 sprite ends up 40x20.
			m_SpriteMarkSprite.MakePixelPerfect();
			m_SpriteMarkSprite.width /= 2;
			m_SpriteMarkSprite.height /= 2;
			m_SpriteMarkTexture.MakePixelPerfect();
			m_SpriteMarkTexture.width /= 2;
			m_SpriteMarkTexture.height /= 2;
		}

		if( m_SpriteMarkTexture != null ) {
			if( LocationParam != null ) {
				// Warp, area, scene-change and mode-change locations hide their marks even when
				// the status switch showed them.
				if( (0 < LocationParam.warpId || 0 < LocationParam.areaId || LocationParam.IsChangeScene || LocationParam.IsModeChange) ) {
					m_SpriteMarkTexture.gameObject.SetActive( false );
					m_SpriteMarkSprite.gameObject.SetActive( false );
				}
			}
			if( IsNotTouchable() ) {
				m_SpriteMarkTexture.gameObject.SetActive( false );
				m_SpriteMarkSprite.gameObject.SetActive( false );
				// 反応を停止. でもタッチすると吹き出しが表示されるとする.
				if( !HasNotTouchableMsg() ) {
					SetButtonReactionEnable( false );
				}
			}
		}

		if( !m_IsTextureMode && m_UISprite != null ) {
			SetupSprite();
		}

		// Reads the global player data, so that data must exist before Open.
		if (LocationParam != null && Singleton<GlobalDataManager>.I.m_Player.status.bpLevel < LocationParam.lockBpLv)
			isLock = true;

		if (lockIcon != null)
			lockIcon.gameObject.SetActive(isLock);
            

		// Runs last so the animation targets the mark whose visibility was just decided.
		NewAnimation();
	}

	/// <summary>
	/// Sprite name comes from the status, and the suffix and size come from the last chosen quest
	/// difficulty in save data, not from the location. Hard and Nightmare force 48x48; Normal keeps
	/// the current size.
	/// </summary>
	protected virtual void SetupSprite()
	{
		m_UISprite.spriteName = ((m_Status == QuestModel.Param.Status.ClearedComplete) ? "icn_questsign_cleared" : (
			                    (m_Status == QuestModel.Param.Status.ClearedHalfway)  ? "icn_questsign_cleared" : (
								(m_IsSecret          ? "icn_questsign_secret" : "icn_questsign_new"))));

		switch (Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty)
		{
			case AreaModel.Param.Difficulty.Normal: break;
			case AreaModel.Param.Difficulty.Hard: { m_UISprite.spriteName += "_hard"; m_UISprite.width = 48; m_UISprite.height = 48; } break;
			case AreaModel.Param.Difficulty.Nightmare: { m_UISprite.spriteName += "_nightmare"; m_UISprite.width = 48; m_UISprite.height = 48; } break;
		}
	}

	protected virtual Vector3 GetNewIconPos( LocationModel.Param location, UIWidget widget )
	{
		// テクスチャの右上中央に配置する.
		Vector2 offset = widget.pivotOffset;
		// Finds the widget centre from its pivot: width 100, height 80 and pivot offset (0.5, 0)
		// give (0, 40), then the location's own new-icon offset is added.
		Vector3 center = new Vector3( widget.width  * (0.5f - offset.x), widget.height * (0.5f - offset.y), 0.0f );
		return center + location.GetNewPosition();
	}

	public void SetButtonEnable( bool enable )
	{
		// Toggles both colliders and UIButton states; the sprite branch assumes its collider and
		// UIButton exist.
		if( m_UISprite != null ) {
			UIButton button = m_UISprite.GetComponent<UIButton>();
			bool isEnable = enable;
			m_UISprite.collider.enabled = isEnable;
			button.isEnabled = isEnable;
		}
		Collider collider = m_UITexture.collider;
		if( collider != null ) {
			UIButton button = m_UITexture.GetComponent<UIButton>();
			bool isEnable = enable;
			collider.enabled = isEnable;
			button.isEnabled = isEnable;
			// In 2D mode the box uses the configured collider size, or else the texture size. Its
			// centre is lifted by half the height, e.g. height 80 gives centre y 40.
			if( isButton ) {
				BoxCollider boxCollider = collider as BoxCollider;
				if( boxCollider != null ) {
					if (colliderSize.x > 0.0f && colliderSize.y > 0.0f)
                    {
						boxCollider.size = new Vector3(colliderSize.x, colliderSize.y, 0.1f);
					}
					else
                    {
						boxCollider.size = new Vector3(m_UITexture.width, m_UITexture.height, 0.1f);
					}
					boxCollider.center = new Vector3(0.0f, m_UITexture.height/2, 0.0f);
				}
			}
		}
	}

	/// <summary>
	/// Turns only colliders on or off and leaves UIButton.isEnabled as it is.
	/// </summary>
	public void SetButtonReactionEnable( bool enable )
	{
		if( m_UISprite != null ) {
			m_UISprite.collider.enabled = enable;
		}
		m_UITexture.collider.enabled = enable;
	}

	//////////////////////////////////////////////////////////////////////////
	/// チュートリアル指定の表示を有効/無効にする.
	public void SetTutorialFingerEnable( bool enable )
	{
		if( m_FingerObj != null ) {
			m_FingerObj.SetActive( enable );
		}
	}

	public void NewAnimation()
	{
		// Runs only for New status, with marks present and outside 2D mode, and animates the
		// sprite or texture mark with its matching shine.
		if (m_Status == QuestModel.Param.Status.New && m_SpriteMarkTexture != null && !isButton )
		{
			NewAnimation( !m_IsTextureMode ? m_SpriteMarkSprite.gameObject : m_SpriteMarkTexture.gameObject, !m_IsTextureMode ? m_SpriteMarkSpriteShine : m_SpriteMarkTextureShine, 1.0f );
		}
	}

	public void PlayAnimation()
    {
		// Needs m_UISprite even in texture mode, where the texture is what gets animated.
		if( m_UISprite != null )
        {
			PlayBaseAnimation( !m_IsTextureMode ? m_UISprite.gameObject : m_UITexture.gameObject );
		}
	}

	public void StopAnimation()
    {
		if( m_UISprite != null )
        {
			StopBaseAnimation( !m_IsTextureMode ? m_UISprite.gameObject : m_UITexture.gameObject );
		}
	}

	/// <summary>
	/// Loops forever: grows to 1.1 over 3 s, shrinks to 1 over 3 s, then calls itself again. The
	/// shared tween name lets StopBaseAnimation cancel any step and reset the scale to 1.
	/// </summary>
	private void PlayBaseAnimation( GameObject obj )
    {
		if( obj == null || isButton ) {
			return;
		}

		StopBaseAnimation( obj );

		var startScale = new Vector3(1.1f, 1.1f, 1f);
		Action elasticAnimation = () =>
		{
			Action callback = () => { PlayBaseAnimation(obj); };
			obj.transform.localScale = startScale;
			iTween.ScaleTo(obj, iTween.Hash("name", "BaseAnimation", "scale", Vector3.one, "islocal", true, "time", 3.0f, "easetype", iTween.EaseType.linear, "oncomplete", callback));
		};

		iTween.ScaleTo(obj, iTween.Hash("name", "BaseAnimation", "scale", startScale, "islocal", true, "time", 3.0f, "easetype", iTween.EaseType.linear, "oncomplete", elasticAnimation));
	}

	private void StopBaseAnimation( GameObject obj )
	{
		if( obj == null || isButton ) {
			return;
		}
		iTween.StopByName( obj, "BaseAnimation" );
		obj.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Each cycle resets the shine, waits for the delay, squashes to (1.25, 0.5) in 0.01 s and
	/// springs back to 1 in 0.75 s. It then repeats with a 1.75 s delay; the first call from the
	/// parameterless overload waits 1 s.
	/// </summary>
	public void NewAnimation( GameObject obj, UISpriteAnimation spriteAnimation, float delay )
	{
		if( spriteAnimation == null || isButton ) {
			return;
		}

		spriteAnimation.Reset();

		iTween.StopByName( obj, "NewAnimation" );

		var startScale = new Vector3(1.25f, 0.5f, 1f);
		Action elasticAnimation = () =>
		{
			Action callback = () => { NewAnimation(obj, spriteAnimation, 1.75f); };
			obj.transform.localScale = startScale;
			iTween.ScaleTo(obj, iTween.Hash("name", "NewAnimation", "scale", Vector3.one, "islocal", true, "time", 0.75f, "easetype", iTween.EaseType.easeOutElastic, "oncomplete", callback));
		};

		iTween.ScaleTo(obj, iTween.Hash("name", "NewAnimation", "scale", startScale, "islocal", true, "time", 0.01f, "delay", delay, "oncomplete", elasticAnimation));
	}


	//////////////////////////////////////////////////////////////////////////
	/// @param parent ターゲットの親 (※非アクティブとの兼ね合いでUI_Baseを渡すように以前修正してました)
	public GameObject CreateTutorialFinger( GameObject parent, int depth )
	{
		// Created once and cached; later calls return the same object and ignore the new parent
		// and depth. In texture mode the finger sits 64 units higher.
		if( m_FingerObj == null ) {
			m_FingerObj = GameObject.Instantiate( Resources.Load( "UI/Prefabs/UI_Finger" ) ) as GameObject;
			m_FingerObj.transform.parent = parent.transform;	//< 親を指定.
			m_FingerObj.transform.localScale = Vector3.one;
			UI_Finger finger = m_FingerObj.GetComponent<UI_Finger>();
			finger.m_ConstTarget = this.gameObject;	//< 自身を指定.
			finger.m_ConstOffset = (m_IsTextureMode == false) ? Vector3.zero : Vector3.up * 64.0f;	//< オフセット.
			finger.m_IsAutoDestroy = true;	//< 自動破棄.
			finger.Depth = depth;
		}
		return m_FingerObj;
	}

	//////////////////////////////////////////////////////////////////////////
	/// ボタンを押した時.
	protected virtual void OnButton( GameObject buttonObj )
	{
		// ボタンが有効化されていないのでここは通らないはずだけどもとりあえず処理は有効に.
		if (LocationParam != null && LocationParam.lockInfo.enable == 0)
		{
			// Lock info with enable 0 diverts the tap. A Release dialog type opens the trade
			// dialog. Any other type shows the lock message, and the tap callback then runs only
			// for a YesNo dialog answered Yes.
			var dialogType = (Dialog.Type)LocationParam.lockInfo.dialogType;
			if (dialogType == Dialog.Type.Release)
			{
				OpenTradeDialog();
				return;
			}

			Singleton<UIManager>.I.CommonUI.OpenDialog(dialogType, LocationParam.lockInfo.lockDialog, (Dialog.Result sel) =>
			{
				if (sel == Dialog.Result.Yes && dialogType == Dialog.Type.YesNo)
				{
					if (m_OnButton != null) { m_OnButton(this); }
				}
			}, false);
			return;
		}
		if( m_OnButton != null ) { m_OnButton( this ); }
	}

	private void OpenTradeDialog()
	{
		// Uses only the first trade source and returns silently when there is none or when the
		// player's item list lacks that item id.
		LocationModel.ShopTradeInfo shopTradeInfo = LocationParam.shopTradeInfo;

		string path = TradeShopListItemModel.GetImagePath(shopTradeInfo.image);

		if (shopTradeInfo.sourceList.Length == 0) { return; }
		LocationModel.ShopTradeInfo.Source source = shopTradeInfo.sourceList[0];

		int itemId = source.id;
		int required = source.num;

		QuestListModel.UserItemInfo[] userItems = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.requirementMyItem.userItemInfoList;
		QuestListModel.UserItemInfo userItem = Array.Find(userItems, item => item.id == itemId);
		if (userItem == null) { return; }

		UI_TradeDialog.OpenParams openParams = new UI_TradeDialog.OpenParams()
		{
			imagePath = path,
			required = required,
			possession = userItem.num,
			overview = LocationParam.lockInfo.lockDialog,
			caution = LocationParam.lockInfo.lockText,
			helpText = shopTradeInfo.newsUrlLinkButtonText,
			helpUrl = shopTradeInfo.newsUrlLink
		};

		var tradeDialog = UI_Util.CreateUI<UI_TradeDialog>(Singleton<UIManager>.I.SystemGUICamera.transform);
		tradeDialog.Open(openParams, (Dialog.Result result) =>
		{
			if (result == Dialog.Result.Yes)
			{
				var sendParam = new TradeCompleteSendParam();
				sendParam.id = shopTradeInfo.tradeId;
				sendParam.bId = 0;
				sendParam.groupId = 0;
				sendParam.areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
				// Builds "type:id:possession", e.g. type 3, id 1001 and 5 held give "3:1001:5".
				string itemStr = string.Format("{0}:{1}:{2}", source.type, source.id, openParams.possession);
				sendParam.nowItems = new List<string>();
				sendParam.nowItems.Add(itemStr);
				// On Yes, the dialog stays until the server answers.
				RequestTrade(sendParam, () => { Destroy(tradeDialog.gameObject); });
			}
			else
			{
				Destroy(tradeDialog.gameObject);
			}
		});

		// Runs right after the dialog opens, whatever the answer will be.
		if (m_Owner != null)
			m_Owner.WalkCharacter(LocationParam.locationId);
	}

	private void RequestTrade(TradeCompleteSendParam sendParam, Action onComplete = null)
	{
		// Blocks input in front of the UI until the response arrives.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<TradeCompleteSendParam, TradeCompleteModel>(TradeCompleteModel.URL, sendParam, (TradeCompleteModel ret) =>
		{
			// onComplete runs before the error is examined, so the trade dialog closes on every
			// result.
			Util.SafeInvoke(onComplete);
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			switch (ret.Error)
			{
				case App.Network.Error.None:
				{
					// On success, the location is saved as the last one and the area scene is
					// reloaded.
					Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = LocationParam.locationId;
					SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
					break;
				}
				case App.Network.Error.ERR_TRADE_ITEM_NOT_ENOUGH:
				case App.Network.Error.ERR_TRADE_ITEM_LIMIT_BREAK_TIME_OVER:
				{
					// Shortage and time-limit errors end in the Fatal scene after the OK dialog.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, s =>
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						Destroy(gameObject);
					});
					break;
				}
				case App.Network.Error.ERR_EXCEED_ADVANCED_JOB_ITEM_TRADE:
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_EXCEED_ADVANCED_JOB_ITEM_TRADE));
					break;
				}
				default:
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
					{
						if (s == Dialog.Result.Yes)
						{
							// The retry passes no onComplete because the trade dialog was already
							// destroyed by the first response.
							RequestTrade(sendParam);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							Destroy(gameObject);
						}
					});
					break;
				}
			}
		}, "");
	}

	//////////////////////////////////////////////////////////////////////////
	/// クエストが触れないロケーションか.
	public bool IsNotTouchable()
	{
		// 当ロケーションは触れない.
		if( LocationParam != null && LocationParam.IsNotTouchable() ) {
			return true;
		}

		return false;
	}

	//////////////////////////////////////////////////////////////////////////
	/// メッセージがあるか.
	public bool HasNotTouchableMsg()
	{
		// 個別メッセージがあるか.
		if( LocationParam != null && !string.IsNullOrEmpty(LocationParam.notTouchableMsg) ) {
			return true;
		}
		// グローバルメッセージがあるか.
		if( !string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.notTouchableLocationMsg) ) {
			return true;
		}

		return false;
	}
    #region 特殊演出

    /// <summary>
    /// 特殊演出の画像差し替え
    /// </summary>
    /// <param name="tex"></param>
    public void SetSpecialActionTexture(Texture2D tex)
    {
        // Only stores the original when no special texture is active, so repeated calls still
        // leave the original for ResetSpecialAction.
        if (m_UITexture != null && m_UITexture.mainTexture != null && tex != null && m_prevTexture == null)
        {
            m_prevTexture = m_UITexture.mainTexture;
            m_UITexture.mainTexture = tex;
        }
    }
    /// <summary>
    /// 特殊演出の後処理
    /// </summary>
    public void ResetSpecialAction()
    {
        if (m_UITexture != null && m_prevTexture != null)
        {
            // Restores the original and clears the saved one so a later special texture can be
            // applied.
            m_UITexture.mainTexture = m_prevTexture;
            m_prevTexture = null;
        }
    }
    #endregion 特殊演出
}
