/*
 * Runs the sliding menu beside the soul board tree. It shows a clone of the selected player, keeps
 * the header labels current every frame, and cycles five windows in menus by swipe or arrow
 * buttons. Tapping a tree item calls PreviewItem, which highlights the item's chain in the
 * matching window, and then opens one of several popups: unit detail, EX board detail, all-skill
 * detail or limit break. Each popup's confirm callback sends a learn, equip, release or
 * limit-break request through the parent tree, then refreshes the windows. Shared state is the
 * current MenuType, exboardMode, isExBoardStart and the 1-based EX slot numbers, which together
 * decide which windows and buttons are reachable. Open is expected to run first, since it stores
 * the parent tree that nearly every other method reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 魂メニュー（横スライドメニュー）
/// </summary>
public partial class UI_UnitEnhanceTreeMenu : MonoBehaviour
{
	/// <summary>
	/// Width used for the header, caption and swipe area and for how far a closing window slides.
	/// It stays 600 until Open copies the real panel width.
	/// </summary>
	private float panelWidth = 600.0f;
	public Player m_Character;
	public UIPanel panel;
	public UISprite headerBG;
	public UISprite captionBG;
	public UIWidget swipeArea;
	public UIAnchor m_TopLeftAnchor;
	public UIAnchor m_BottomAnchor;
	public UILabel m_PlayerLevel;
	public UILabel m_PlayerName;
	public UILabel m_CrystalNum;
	public UILabel m_SoulNum;
	public UILabel m_Caption;
	/// <summary>
	/// Full-open shows either its enabled or its disabled object, or neither. The level 100 item
	/// button has enabled, gray and disabled variants; SetFullOpenButton chooses among them.
	/// </summary>
	public GameObject m_ButtonFullOpenDisable;
	public GameObject m_ButtonFullOpenEnable;
	public GameObject m_ButtonLv100ItemEnable;
	public GameObject m_ButtonLv100ItemGray;
	public GameObject m_ButtonLv100ItemDisable;
	/// <summary>
	/// Every label here is set to the owned count of the all-skill open item.
	/// </summary>
	public UILabel[] m_TextLv100ItemNums;
	public GameObject m_ButtonExBoardMenu;
	public GameObject m_ButtonSoulBoardMenu;
	public GameObject m_ButtonItem;
	public GameObject m_ButtonBack;
	public GameObject m_ButtonLeftArrow;
	public GameObject m_ButtonRightArrow;
	public GameObject m_ButtonDescription;

	/// <summary>
	/// Unit shown in the menu. SetUnit replaces it, and so does an EX slot release, which re-reads
	/// it from the current deck.
	/// </summary>
	private UnitModel.Param m_Unit = new UnitModel.Param();

	[SerializeField]
	private UI_LockButton m_ExSoulBoardLock;

	/// <summary>
	/// Values double as indices into menus, so the list must hold the windows in this order. Max is
	/// the count used to wrap arrow navigation, and Unknown comes from GetMenuType for items that
	/// map to no window.
	/// </summary>
	public enum MenuType
	{
		Parameter = 0,
		StatusBlock = 1,
		Skill = 2,
		ExBoard = 3,
		ExBoardSkill = 4,
		Max = 5,
		Unknown = -1,
	};

	/// <summary>
	/// Moving is set when a slide begins and cleared by OnCompleteAppearMenu. The arrow and swipe
	/// handlers ignore input while it is set.
	/// </summary>
	private enum MenuMove
	{
		Idle = 0,
		Moving = 1,
		Max = 2,
	};

	/// <summary>
	/// OnClickEditExBoard enters Edit and OpenExBoardSkillStart enters Skill; EditExBoardEnd
	/// returns to Idle. The Back button, the full-open button and the limit break success handler
	/// all branch on this value.
	/// </summary>
	public enum ExBoardMode
	{
		Idle = 0,
		Edit = 1,
		Skill = 2,
		Attach = 3,
		Max = 4,
	};

	/// <summary>
	/// One window per MenuType, indexed by the enum value. Only the window of the current menuType
	/// is kept active, and indices 0, 3 and 4 are addressed directly elsewhere.
	/// </summary>
	public List<UI_UnitEnhanceTreeMenuWindowBase> menus = new List<UI_UnitEnhanceTreeMenuWindowBase>();

	/// <summary>
	/// 四角に表示するメニュー描画用カメラ.
	/// </summary>
	public Camera m_Camera2D;

	/// <summary>
	/// レアリティと合成回数アップ ダイアログ表示の待ち時間.
	/// </summary>
	[SerializeField]
	private float m_dialogWait = 0.5f;

	/// <summary>
	/// 限界突破
	/// </summary>
	public UI_UnitEnhanceTreeMenuLimitBreakButton limitBreakButton;
	public UI_UnitEnhanceDetail m_UI_UnitEnhanceDetail;
	/// <summary>
	/// Non-null while a limit break view exists. CloseLimitBreakDetail only closes the view, while
	/// DestroyLimitBreakDetail also clears this reference.
	/// </summary>
	private SoulBoard.ILimitBreakController m_LimitBreakController;

	public UI_UnitEnhanceExBoardDetail m_UI_UnitEnhanceExBoardDetail;
	/// <summary>
	/// All-skill popup opened by the level 100 item button. While it exists, the Back button closes
	/// it instead of acting on exboardMode.
	/// </summary>
	protected UI_UnitEnhanceDetailAllSkill m_unitEnhanceDetailAllSkill;

	private MenuType menuType = MenuType.Parameter;
	private MenuMove menuMove = MenuMove.Idle;
	public ExBoardMode exboardMode = ExBoardMode.Idle;

	private DeckUserCardDetailModel.CardDetail m_Detail;
	private UI_UnitEnhanceTree m_ParentMenu;
	/// <summary>
	/// True while the EX board view is shown. It unlocks the ExBoard and ExBoardSkill windows in
	/// ChangeDispMenu, and it makes the first tap on a slot only close open popups.
	/// </summary>
	private bool isExBoardStart = false;

	/// <summary>
	/// Both slot numbers are stored 1-based. Code that indexes slots subtracts 1, and
	/// RequestEquipExBoard sends m_ExBoardSetSlot as is.
	/// </summary>
	private int m_ExBoardSelectSlot = 1;
	private int m_ExBoardSetSlot = 1;

	/// <summary>
	/// Instantiates the menu prefab from Resources under parent with an identity local transform
	/// and returns its component. The result is null if the prefab lacks this component.
	/// </summary>
	public static UI_UnitEnhanceTreeMenu Create(Transform parent)
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UnitEnhanceTree"));
		obj.transform.parent = parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		return obj.GetComponent<UI_UnitEnhanceTreeMenu>();
	}
	/**
	Close
	*/
	public void Close()
	{
		// Immediate teardown with no close animation, unlike CloseDetails. The unit detail is
		// destroyed and the parent fade ended, the limit break view is destroyed, and the EX
		// detail is destroyed. The Item button uses this before leaving for the item list.
		if(m_UI_UnitEnhanceDetail != null)
		{
			Destroy(m_UI_UnitEnhanceDetail.gameObject);
			m_UI_UnitEnhanceDetail = null;
			m_ParentMenu.EndFade();
		}
		DestroyLimitBreakDetail();
		if(m_UI_UnitEnhanceExBoardDetail != null)
		{
			Destroy(m_UI_UnitEnhanceExBoardDetail.gameObject);
			m_UI_UnitEnhanceExBoardDetail = null;
		}
	}
	private void CloseDetail(bool forceClose = false)
	{
		// Animated close: the detail's Close invokes the callback when done, which destroys the
		// popup, clears the field and ends the parent fade. The inner null check skips this work
		// if the field was cleared in the meantime.
		if(m_UI_UnitEnhanceDetail != null)
		{
			m_UI_UnitEnhanceDetail.Close(() => {
				if(m_UI_UnitEnhanceDetail != null)
				{
					Destroy(m_UI_UnitEnhanceDetail.gameObject);
					m_UI_UnitEnhanceDetail = null;
					m_ParentMenu.EndFade();
				}
			}, forceClose);
		}
	}
	private void CloseExBoardDetail(bool forceClose = false)
	{
		if(m_UI_UnitEnhanceExBoardDetail != null)
		{
			// Whenever this callback runs, EditExBoardEnd runs too, even if the field was already
			// cleared. Closing the EX popup this way therefore leaves Edit mode.
			m_UI_UnitEnhanceExBoardDetail.Close(() => {
				if(m_UI_UnitEnhanceExBoardDetail != null)
				{
					Destroy(m_UI_UnitEnhanceExBoardDetail.gameObject);
					m_UI_UnitEnhanceExBoardDetail = null;
				}
				EditExBoardEnd();
			}, forceClose);
		}
	}

	/// <summary>
	/// 開いているパラメータ表示を非表示にする
	/// </summary>
	public void CloseDetails()
	{
		// PreviewItem(null) only turns all previews off without switching windows; the three
		// popups then close with animation.
		PreviewItem(null);
		CloseDetail();
		CloseExBoardDetail();
		CloseLimitBreakDetail();
	}

	private void Awake()
	{
		// Gesture events are subscribed through the class, so OnDestroy must remove these same
		// handlers or they keep firing for a destroyed menu.
		Gesture.onTouchDownE += OnTouchDown;
		Gesture.onSwipeE += OnSwipe;
	}
	private void OnDestroy()
	{
		Gesture.onTouchDownE -= OnTouchDown;
		Gesture.onSwipeE -= OnSwipe;

		// The character is the clone made in Open, so this menu owns and destroys it.
		if(m_Character != null)
		{
			Destroy(m_Character.gameObject);
			m_Character = null;
		}
	}

	private bool isSwipeStart = false;
	private void OnTouchDown(Vector2 pos)
	{
		// A swipe counts only if the touch began on the swipe area; this flag records that for
		// OnSwipe.
		if(UICamera.lastHit.collider == swipeArea.collider)
		{
			isSwipeStart = true;
		}
		else
		{
			isSwipeStart = false;
		}
	}

	private void OnSwipe(SwipeInfo si)
	{
		if(!isSwipeStart)
		{
			return;
		}

		// The touch start and the current hit must both be the swipe area. An angle above 135 and
		// up to 225 degrees acts as the left arrow, and below 45 or above 315 as the right arrow.
		// For example, 180 goes left, 10 goes right, and 90 or 270 do nothing.
		if(UICamera.lastHit.collider == swipeArea.collider)
		{
			if(135f < si.angle && si.angle <= 225f)
			{
				OnClickLeftButton(null);
			}
			else if((si.angle < 45f || 315f < si.angle))
			{
				OnClickRightButton(null);
			}
		}
	}

	public void Open(UI_UnitEnhanceTree parent, Player chara, UnitModel.Param unit)
	{
		// The parent is stored first because SetUnit and almost every later handler read it.
		m_ParentMenu = parent;

		// Works on a copy of the given player so the original is not moved. The copy's
		// CharacterController is disabled, and it is parented to the top-left anchor at a fixed
		// pose, turned 180 degrees and scaled 260 times.
		m_Character = ((GameObject)Instantiate(chara.gameObject)).GetComponent<Player>();
		m_Character.unit = unit;
		m_Character.EquipWeapon = chara.EquipWeapon;
		m_Character.characterController.enabled = false;

		m_Character.transform.parent = m_TopLeftAnchor.transform;
		m_Character.transform.localPosition = new Vector3(100f, -320f, -200f);
		m_Character.TargetRotate = Quaternion.Euler(0.0f, 180.0f, 0.0f);
		m_Character.transform.localScale = Vector3.one * 260f;

		// Every child transform moves to the Player layer so the whole model shares one layer.
		foreach(Transform t in m_Character.gameObject.GetComponentsInChildren<Transform>())
		{
			t.gameObject.layer = LayerMask.NameToLayer("Player");
		}

		CharacterManager.I.AttachPlayerAnimationForSoulBoard(m_Character);
		// AlwaysAnimate keeps the idle animation playing even when the renderer counts as
		// off-screen.
		m_Character.animation.cullingType = AnimationCullingType.AlwaysAnimate;

        m_Character.Idle();

		// Writes the shared GraphicsManager light direction, not a setting local to this menu.
		GraphicsManager.I.lightDirection = new Vector4(0.15f, 0.2f, -1f, 0);

		// SetUnit reads m_ParentMenu for the EX slot data, so it must run after the parent is
		// stored.
		SetUnit(parent.m_CardDetail, unit);

		m_Caption.text = GetMenuCaption(menuType);

		if(panel != null)
		{
			// From here on, Update sizes the header, caption and swipe area to this width.
			panelWidth = panel.width;
		}
		SetFullOpenButton();
		m_ButtonExBoardMenu.SetActive(true);
		// The EX button stays visible but shows a lock when the parent reports the EX board
		// closed. OnClickExBoardIcon then shows a help dialog instead of switching.
		m_ExSoulBoardLock.SetLock(!m_ParentMenu.IsOpenExBoard());
		m_ButtonSoulBoardMenu.SetActive(false);
		m_ButtonDescription.SetActive(false);
	}

	/// <summary>
	/// EXボタンを即座に非表示状態にする.
	/// </summary>
	public void OffExBoardButton()
	{
		// UIButtonScale is disabled while the button sits at scale zero, so it cannot change the
		// scale before AppearExBoardButton runs. onCompleteAppearExBoardButton re-enables it.
		UIButtonScale buttonScale = m_ButtonExBoardMenu.GetComponent<UIButtonScale>();
		if( buttonScale != null )
		{
			buttonScale.enabled = false;
		}
		m_ButtonExBoardMenu.transform.localScale = Vector3.zero;
	}

	/// <summary>
	/// EXSBボタンをアピアで表示する.
	/// </summary>
	public void AppearExBoardButton()
	{
		// Grows the EX button to scale 1 over 0.5 s with an overshooting ease. iTween looks up the
		// completion handler by name on this object.
		iTween.ScaleTo(m_ButtonExBoardMenu,
		               iTween.Hash("scale", Vector3.one,
		                           "islocal", true,
		                           "time", 0.5f,
		                           "easetype", iTween.EaseType.easeOutBack,
		                           "oncomplete", "onCompleteAppearExBoardButton",
		                           "oncompletetarget", gameObject));
	}

	/// <summary>
	/// アピアの終了.
	/// </summary>
	private void onCompleteAppearExBoardButton()
	{
		// Removes the finished tween and pins the scale at exactly one, then turns the button
		// scale effect back on.
		Util.RemoveiTween( m_ButtonExBoardMenu.gameObject, false );
		m_ButtonExBoardMenu.transform.localScale = Vector3.one;

		// ボタンタップ有効の調整
		UIButtonScale buttonScale = m_ButtonExBoardMenu.GetComponent<UIButtonScale>();
		if( buttonScale != null )
		{
			buttonScale.enabled = true;
		}
	}

	public void SetUnit(DeckUserCardDetailModel.CardDetail cardDetail, UnitModel.Param unit)
	{
		// Open, every successful learn and a limit break all call this to push fresh unit data to
		// every window.
		m_Unit = unit;
		m_Detail = cardDetail;

		m_PlayerName.text = m_Unit.Name;

		int index = 0;
		foreach(UI_UnitEnhanceTreeMenuWindowBase menu in menus)
		{
			menu.SetUnit(m_Unit);
			menu.cardDetail = cardDetail;
			// Activates only the window whose index equals menuType, which hides the rest without
			// animation.
			menu.gameObject.SetActive(menus[(int)menuType] == menu);

			// ＥＸ魂玉ステータス・(魂玉＋ＥＸ魂玉)ステータス・ＥＸ魂玉スキルのメニュー、でＥＸ魂玉を表示したら赤くなるので処理する
			if( index == (int)MenuType.ExBoard || index == (int)MenuType.ExBoardSkill ) {
				for( int i = 0 ; i < UnitExBoardModel.SlotNum ; ++i ) {
					menu.exboards.SetExBoard( i , m_ParentMenu.m_ExBoard.getExBoardInfo(i).userFragment );
				}
			}
			index++;
		}

		// The limit break button appears only when excludeFlag is 0. One rainbow step is set up
		// for each exceed count already reached; for example, exceedCnt 2 calls SetupRainbow(0)
		// and SetupRainbow(1). The lock reflects exceedMaxCnt.
		limitBreakButton.gameObject.SetActive(unit.Card.excludeFlag == 0);
		for (int i = 0; i < unit.Card.exceedCnt; i++)
		{
			limitBreakButton.SetupRainbow(i);
		}
		limitBreakButton.SetupLock((int)unit.Card.exceedMaxCnt);
	}

	private void Update()
	{
		// Runs every frame so the soul and crystal totals follow any change. The format '#,0'
		// groups thousands, so 1234567 shows as 1,234,567.
		m_SoulNum.text = GlobalDataManager.I.m_Player.status.soul.ToString("#,0");
		m_CrystalNum.text = GlobalDataManager.I.m_Player.status.crystal.ToString("#,0");
		m_PlayerLevel.text = m_Unit.Level.ToString();
		headerBG.width = (int)panelWidth;
		captionBG.width = (int)panelWidth;
		swipeArea.width = (int)panelWidth;
	}

	private void OnButton(GameObject buttonObj)
	{
		// Ignored while a frontal collider blocks input or the resource manager is busy. Buttons
		// are told apart by their GameObject names, so a renamed prefab object no longer matches
		// its case.
		if (UIManager.I.CommonUI.FrontalCollider || ResourceManager.I.m_IsExec)
		{
			return;
		}

		switch(buttonObj.name)
		{
			case "Button Back":
				{
					if (m_unitEnhanceDetailAllSkill)
					{
						CloseDetailAllSkill();
					}
					else
					{
						// Back leaves the innermost state first. Edit ends editing; Skill leaves
						// the skill screen, which also ends editing; only in Idle does the whole
						// tree close.
						switch (exboardMode)
						{
							case ExBoardMode.Edit:
								EditExBoardEnd();
								break;
							case ExBoardMode.Skill:
								OpenExBoardSkillEnd();
								break;
							default:
								m_ParentMenu.Close();
								break;
						}
					}
				}
				break;
			case "Button Item":
				// Closes all popups at once, then opens the rune tab of the item list.
				if (OutGameManager.IsValid())
				{
					Close();
					OutGameManager.I.Menu.OpenItemList(UI_ItemList.TabPage.rune);
				}
				break;
			case "Description Tap":
				if (m_ParentMenu != null)
				{
					m_ParentMenu.OpenDescription();
				}
				break;
			case "Button Lv100":
				{
					// CheckFullOpen(true) returns an empty string when the item route is possible;
					// otherwise its message is shown with a help link.
					string confString = CheckFullOpen(true);
					if (confString != String.Empty)
					{
						string helpBtn = MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_CONFIRM_LV100_ITEM_HELP);
						string helpUrl = GlobalDataManager.GetNotificationUrl(m_ParentMenu.m_allSkillOpenItemHelpUrl);
						UIManager.I.CommonUI.OpenDialogWithHelp(Dialog.Type.OK, confString, helpBtn, helpUrl, null, false);
					}
					else
					{
						// Even when allowed, the player must own at least one all-skill open item;
						// a missing stock entry counts as zero.
						ItemModel.Param item = GlobalDataManager.I.m_Player.stockItems.FirstOrDefault(i => i.iId == m_ParentMenu.m_allSkillOpenItemId);
						if (item == null || item.num <= 0)
						{
							string helpBtn = MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_CONFIRM_LV100_ITEM_HELP);
							string helpUrl = GlobalDataManager.GetNotificationUrl(m_ParentMenu.m_allSkillOpenItemHelpUrl);
							string buttonString = MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_CONFIRM_LV100_ITEM_CANNOTUSE_ITEM);
							UIManager.I.CommonUI.OpenDialogWithHelp(Dialog.Type.OK, buttonString, helpBtn, helpUrl, null, false);
						}
                        else
                        {
                            OpenDetailAllSkill();
                        }
                    }
				}
				break;
			default:
				break;
		}
	}
	private void OnClickLeftButton(GameObject buttonObj)
	{
		if(menuMove != MenuMove.Idle)
		{
			return;
		}

		// The left arrow steps forward through MenuType and wraps, so from ExBoardSkill (4) it
		// goes back to Parameter (0). ChangeDispMenu may still replace the target.
		int nextMenuIndex = (int)menuType + 1;
		if(nextMenuIndex >= (int)MenuType.Max)
		{
			nextMenuIndex = (int)MenuType.Parameter;
		}
		ChangeDispMenu((MenuType)nextMenuIndex);
	}
	private void OnClickRightButton(GameObject buttonObj)
	{
		if(menuMove != MenuMove.Idle)
		{
			return;
		}

		// The right arrow steps backward, and from Parameter (0) it wraps to ExBoardSkill (4).
		int nextMenuIndex = (int)menuType - 1;
		if(nextMenuIndex < (int)MenuType.Parameter)
		{
			nextMenuIndex = (int)MenuType.Max - 1;
		}
		ChangeDispMenu((MenuType)nextMenuIndex);
	}
	public void ChangeDispMenu(MenuType nextMenuType)
	{
		// This equality check comes before the skip rule, so asking for the current menu does
		// nothing, while a skipped target is replaced below.
		if(nextMenuType == menuType)
		{
			return;
		}

		// normalDir[i] is the successor of menu i, so isNormalDir is true when the requested
		// target is the next menu, as with a left-arrow step. It is computed before the skip, so
		// Parameter to StatusBlock, turned into Skill, still slides as a forward move.
		MenuType[] normalDir = { MenuType.StatusBlock, MenuType.Skill, MenuType.ExBoard, MenuType.ExBoardSkill, MenuType.Parameter };
		bool isNormalDir = normalDir[(int)menuType] == nextMenuType;
		// StatusBlock is never shown, and the EX windows appear only while isExBoardStart is set.
		// The fallback is Skill when leaving Parameter and Parameter from anywhere else. For
		// example, from Skill without the EX view, a left step to ExBoard becomes Parameter.
		if(nextMenuType == MenuType.StatusBlock ||
			((nextMenuType == MenuType.ExBoard ||
			nextMenuType == MenuType.ExBoardSkill) &&
			isExBoardStart == false))
		{
			// 状態異常メニューと、魂ボードが開いていない時のEXメニューはスキップ
			nextMenuType = (menuType == MenuType.Parameter) ? MenuType.Skill : MenuType.Parameter;
		}
		SoundManager.I.Play(SoundManager.SE.off);

		// 閉じるメニュー
		float removeWidth = isNormalDir ? -panelWidth : panelWidth;
		// The outgoing window is reset to the centre and slides out by panelWidth, leftward on a
		// forward move. OnCompleteRemoveMenu then deactivates it.
		menus[(int)menuType].gameObject.transform.localPosition = Vector3.zero;
		iTween.MoveTo(menus[(int)menuType].gameObject,
		              iTween.Hash("x", removeWidth,
		                          "islocal", true,
		                          "time", 0.5f,
		                          "easetype", iTween.EaseType.easeOutQuad,
		                          "oncomplete", "OnCompleteRemoveMenu",
		                          "oncompleteparams", menus[(int)menuType],
		                          "oncompletetarget", gameObject));

		// The caption squashes to zero height in 0.25 s; OnCompleteCaptionRemove then swaps its
		// text and grows it back.
		iTween.ScaleTo(m_Caption.gameObject,
		               iTween.Hash("y", 0.0f,
		                           "time", 0.25f,
		                           "oncomplete", "OnCompleteCaptionRemove",
		                           "oncompletetarget", gameObject));

		// The incoming window starts one panel width away on the opposite side and slides to zero.
		// Its completion clears the Moving state.
		float appearWidth = isNormalDir ? panel.width : -panel.width;
		menus[(int)nextMenuType].gameObject.SetActive(true);
		menus[(int)nextMenuType].gameObject.transform.localPosition = new Vector3(appearWidth, 0f, 0f);
		iTween.MoveTo(menus[(int)nextMenuType].gameObject,
		              iTween.Hash("x", 0.0f,
		                          "islocal", true,
		                          "time", 0.5f,
		                          "easetype", iTween.EaseType.easeOutQuad,
		                          "oncomplete", "OnCompleteAppearMenu",
		                          "oncompletetarget", gameObject));

		// menuType changes now, before the tweens finish, so the caption swap and any later call
		// already see the new menu.
		menuType = nextMenuType;
		menuMove = MenuMove.Moving;
	}

	/// <summary>
	/// メニュータイトル非表示
	/// </summary>
	private void OnCompleteCaptionRemove()
	{
		// Grows the caption back to full height and sets the text for the menu chosen by
		// ChangeDispMenu.
		iTween.ScaleTo(m_Caption.gameObject,
		               iTween.Hash("y", 1.0f,
		                           "time", 0.25f,
		                           "oncomplete", "OnCompleteCaptionRemove",
		                           "oncompletetarget", gameObject));
		m_Caption.text = GetMenuCaption(menuType);
	}

	private string GetMenuCaption(MenuType mt)
	{
		// Unknown and Max have no caption and give an empty string.
		switch(mt)
		{
			case MenuType.Parameter:		return MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_MENU_STATUS);
			case MenuType.StatusBlock:		return MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_MENU_ABNOMALSTATUS_DIFENCE);
			case MenuType.Skill:			return MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_MENU_SKILL);
			case MenuType.ExBoard:			return MessageManager.I.GetMessage(Message.Common_msg.EX_STATUS);
			case MenuType.ExBoardSkill:		return MessageManager.I.GetMessage(Message.Common_msg.EX_SKILL);
		}
		return string.Empty;
	}

	/// <summary>
	/// メニューウィンドウ除去完了
	/// </summary>
	private void OnCompleteRemoveMenu(UI_UnitEnhanceTreeMenuWindowBase window)
	{
		// Receives the window passed as oncompleteparams, so the right window is hidden even if
		// menuType has changed again.
		window.gameObject.SetActive(false);
	}

	/// <summary>
	/// メニューウィンドウ表示完了
	/// </summary>
	private void OnCompleteAppearMenu()
	{
		menuMove = MenuMove.Idle;
	}

	private void OnClickFullOpen()
	{
		// In Skill mode the button learns EX skills in bulk. It first tries the affordable,
		// reachable set from GetTreeItemAll(true); if that is empty, it takes every item of the
		// slot with learnStatus 1. OpenExBoardDetailAll returns at once for an empty list.
		if (exboardMode == ExBoardMode.Skill)
		{
			List<UI_UnitEnhanceTreeItem> items = GetTreeItemAll(true);
			if (items.Count == 0)
			{
				items = GetTreeItemAll(false);
				items = items.FindAll(c => c.m_Skill.learnStatus == 1).ToList();
			}
			OpenExBoardDetailAll(items);
		}
		else
		{
			// Outside Skill mode, a non-empty CheckFullOpen(false) message blocks the full open
			// and is shown instead.
			string confString = CheckFullOpen(false);
			if (confString != String.Empty)
			{
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, confString, null);
				return;
			}
			OpenDetailFullOpen();
		}
	}

	private void OnClickExBoardIcon()
	{
		// Ignored while already in the EX view or during a slide.
		if(isExBoardStart || menuMove == MenuMove.Moving)
		{
			return;
		}
		if (!m_ParentMenu.IsOpenExBoard())
		{
			// 魂ボードが閉じていたら表示切り替えは行わない
			string msg = MessageManager.I.GetMessage(Message.Common_msg.LOCK_HELP_EXBOARD_MSG).Replace("<br>", System.Environment.NewLine);
			string title = MessageManager.I.GetMessage(Message.Common_msg.LOCK_HELP_EXBOARD_TITLE);
			UIManager.I.CommonUI.OpenDialogWithHelp(Dialog.Type.OK, msg, title, GlobalDataManager.NotificationUrl_ExSoulBoardHelp, null, true);
			return;
		}
		
		// Hides the full-open and level 100 buttons and shows the soul board button, which is the
		// way back.
		isExBoardStart = true;
		m_ButtonSoulBoardMenu.SetActive(true);
		m_ButtonExBoardMenu.SetActive(false);
		m_ButtonDescription.SetActive(true);
		m_ButtonFullOpenEnable.SetActive(false);
		m_ButtonFullOpenDisable.SetActive(false);
		m_ButtonLv100ItemEnable.SetActive(false);
		m_ButtonLv100ItemGray.SetActive(false);
		m_ButtonLv100ItemDisable.SetActive(false);
		m_ParentMenu.OpenExBoard();
		// メニュー表示順が変更になるので、学習詳細ウィンドウがあったら削除しておく
		CloseDetails();
		// isExBoardStart is already true here, so ChangeDispMenu does not skip ExBoard.
		ChangeDispMenu(MenuType.ExBoard);
	}

	private void OnClickSoulBoardIcon()
	{
		if(!isExBoardStart || menuMove == MenuMove.Moving)
		{
			return;
		}
		// Clears the flag so the EX windows count as hidden again. SetFullOpenButton then restores
		// the full-open and level 100 buttons.
		isExBoardStart = false;
		m_ButtonSoulBoardMenu.SetActive(false);
		m_ButtonExBoardMenu.SetActive(true);
		m_ButtonDescription.SetActive(false);
		m_ButtonLeftArrow.SetActive(true);
		m_ButtonRightArrow.SetActive(true);
		SetFullOpenButton();
		m_ParentMenu.OpenSoulBoard();
		exboardMode = ExBoardMode.Idle;
		// メニュー表示順が変更になるので、学習詳細ウィンドウがあったら削除しておく
		CloseDetails();
		ChangeDispMenu(MenuType.Parameter);
	}

	/// <summary>
	/// ＥＸ魂玉の編集を始める.
	/// </summary>
	/// <param name="selectedSlot">詳細画面での現在編集中のスロット番号.</param>
	/// <param name="setSlot">インベントリに戻すＥＸ魂玉のスロット番号.</param>
	public void OnClickEditExBoard(int selectedSlot, int setSlot)
	{
		// In the EX view a slot tap first only dismisses any open popup; a second tap opens the
		// editor.
		if (isExBoardStart)
		{
			if (m_UI_UnitEnhanceExBoardDetail != null || m_UI_UnitEnhanceDetail != null || m_LimitBreakController != null )
			{
				CloseDetails();
				return;
			}
			else
			{
                SoundManager.I.PlaySE("decide");
			}
		}
		m_ButtonSoulBoardMenu.SetActive(false);
		// The limit break and unit detail popups close before the EX detail is reused or created.
		CloseLimitBreakDetail();
		CloseDetail(true);
		if(m_UI_UnitEnhanceExBoardDetail == null)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceExBoardDetail"));
			obj.transform.parent = m_BottomAnchor.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			m_UI_UnitEnhanceExBoardDetail = obj.GetComponent<UI_UnitEnhanceExBoardDetail>();
			m_UI_UnitEnhanceExBoardDetail.panel = panel;
		}
		m_ExBoardSelectSlot = selectedSlot + 1;	// ZEROベースの配列番号を1ベースに変更する
		m_ExBoardSetSlot = setSlot + 1;		// ZEROベースの配列番号を1ベースに変更する

		// Setup gets the 0-based set slot, while the fields keep the 1-based copies.
		m_UI_UnitEnhanceExBoardDetail.Setup(m_Unit, m_ParentMenu, setSlot);
		// ChangeBoard opens the EX list and closes this popup when the list returns. OpenSkill
		// enters skill mode. RemoveBoard sends an unequip with a null fragment for the set slot,
		// then removes it locally.
		m_UI_UnitEnhanceExBoardDetail.m_OnClick = (UI_UnitEnhanceExBoardDetail.ResultType result) =>
		{
			switch(result)
			{
				case UI_UnitEnhanceExBoardDetail.ResultType.ChangeBoard:
				{
					// 一覧表示
					OpenExBoardList(CloseUnitEnhanceExBoardDetail);
					break;
				}
				case UI_UnitEnhanceExBoardDetail.ResultType.OpenSkill:
				{
					// スキル習得画面を開く
					OpenExBoardSkillStart();
					CloseUnitEnhanceExBoardDetail();
					break;
				}
				case UI_UnitEnhanceExBoardDetail.ResultType.RemoveBoard:
				{
					// 取り外し
					RequestEquipExBoard(null, () =>
					{
						// Runs only after the server accepted the unequip.
						RemoveExBoard(m_ExBoardSetSlot);
					});
					CloseUnitEnhanceExBoardDetail();
					break;
				}
				default:
				{
					break;
				}
			}
		};
		m_UI_UnitEnhanceExBoardDetail.Open();
		exboardMode = ExBoardMode.Edit;
	}

    private void CloseUnitEnhanceExBoardDetail()
    {
        // Unlike CloseExBoardDetail, this does not end Edit mode; the list, skill screen or
        // removal callback does that.
        m_UI_UnitEnhanceExBoardDetail.Close(() =>
        {
            if (m_UI_UnitEnhanceExBoardDetail != null)
            {
                Destroy(m_UI_UnitEnhanceExBoardDetail.gameObject);
                m_UI_UnitEnhanceExBoardDetail = null;
            }
        });
    }

	private void EditExBoardEnd()
	{
		// Resets the parent view and restores the soul board and back buttons, along with Idle
		// mode.
		m_ParentMenu.EditExBoardEnd();
		m_ButtonSoulBoardMenu.SetActive(true);
		m_ButtonBack.SetActive(true);
		exboardMode = ExBoardMode.Idle;
	}

	/// <summary>
	/// ＥＸ魂玉スキル画面を開く.
	/// </summary>
	private void OpenExBoardSkillStart()
	{
		exboardMode = ExBoardMode.Skill;
		// Parent methods take 0-based slots, hence the minus one. The full-open button is enabled
		// only when the slot's EX skill is not at max level.
		m_ParentMenu.OpenExBoardSkillStart(m_ExBoardSetSlot - 1);

		bool isExSkillMax = m_ParentMenu.isExBoardMaxLv(m_ExBoardSetSlot - 1);
		m_ButtonFullOpenEnable.SetActive(!isExSkillMax);
		m_ButtonFullOpenDisable.SetActive(isExSkillMax);
		m_ButtonLv100ItemEnable.SetActive(false);
		m_ButtonLv100ItemGray.SetActive(false);
		m_ButtonLv100ItemDisable.SetActive(false);
	}

	/// <summary>
	/// ＥＸ魂玉スキル画面を閉じる.
	/// </summary>
	private void OpenExBoardSkillEnd()
	{
		// Hides every full-open and level 100 button, then also ends Edit mode through
		// EditExBoardEnd.
		m_ParentMenu.OpenExBoardSkillEnd();
		m_ButtonFullOpenEnable.SetActive(false);
		m_ButtonFullOpenDisable.SetActive(false);
		m_ButtonLv100ItemEnable.SetActive(false);
		m_ButtonLv100ItemGray.SetActive(false);
		m_ButtonLv100ItemDisable.SetActive(false);
		EditExBoardEnd();
	}

	private void OpenExBoardList(System.Action closeListAction)
	{
		System.Action<UI_ExBoard.CloseType, int, ExBoardModel.Param, ExBoardTreeListModel.Board> onClickCallBack =
		(UI_ExBoard.CloseType closeType, int slot, ExBoardModel.Param exboard, ExBoardTreeListModel.Board board) =>
		{
			// A returned board replaces the parent's copy before any slot action uses it.
			if (board != null)
			{
				m_ParentMenu.m_ExBoard = board;
			}

			switch (closeType)
			{
				case UI_ExBoard.CloseType.Remove:
					RemoveExBoard(m_ExBoardSetSlot);
					break;
				case UI_ExBoard.CloseType.Replace:
					// Replacing into another slot first removes the fragment from the slot being
					// edited, then equips into the chosen slot. Both steps finish with
					// EndExBoardList.
					if (slot != m_ExBoardSetSlot)
					{
						RemoveExBoard(m_ExBoardSetSlot);
					}
					EquipExBoard(slot, exboard);
					break;
				default:
					EndExBoardList();
					break;
			}

			// closeListAction runs as soon as the slot action has started, not after its server
			// reply.
			if (closeListAction != null) closeListAction();
		};

		// Without a valid OutGameManager the list does not open and this callback never runs.
		if (OutGameManager.IsValid())
		{
			OutGameManager.I.Menu.OpenExBoard(m_Unit, m_ExBoardSelectSlot, m_ExBoardSetSlot, onClickCallBack);
		}
	}

	private void EndExBoardList()
	{
		EditExBoardEnd();
	}

	/// <summary>
	/// ＥＸ魂玉の取り外し.
	/// </summary>
	/// <param name="slot">取り外すＥＸ魂玉スロットの番号(1始まり)</param>
	private void RemoveExBoard(int slot)
	{
		// The slot arrives 1-based, while the parent takes the 0-based index. After removal the
		// character is shown idle, passive skills are rebuilt, both EX windows clear that slot and
		// the parameter window is refreshed.
		int slotIndex = slot -1;
		m_ParentMenu.RemoveExBoard(slotIndex, () =>
		{
			m_Character.gameObject.SetActive(true);
			m_Character.Idle();

			// パッシブスキル更新
			m_Unit.SetupPassiveSkill(false);

			// キャラとインベントリのEX魂玉を消去する
			menus[3].exboards.SetExBoard( slotIndex, null );
			menus[4].exboards.SetExBoard( slotIndex, null );
			menus[0].SetUnit(m_Unit);

			EndExBoardList();
		});
	}

	/// <summary>
	/// ＥＸ魂玉セット.
	/// </summary>
	/// <param name="exboard">セットするＥＸ魂玉データ.</param>
	private void EquipExBoard(int slot, ExBoardModel.Param exboard)
	{
		// Same flow as RemoveExBoard, but the fragment is set into both EX windows instead of
		// cleared.
		int slotindex = slot - 1;
		m_ParentMenu.EquipExBoard(slotindex, exboard, () =>
		{
			m_Character.gameObject.SetActive(true);
			m_Character.Idle();

			// パッシブスキル更新
			m_Unit.SetupPassiveSkill(false);

			// キャラにEX魂玉をセットする
			menus[3].exboards.SetExBoard(slotindex, exboard);	// ＥＸ魂玉ステータスメニュー
			menus[4].exboards.SetExBoard(slotindex, exboard);	// ＥＸ魂玉スキルメニュー
			menus[0].SetUnit(m_Unit);

			EndExBoardList();	// 一覧画面を閉じる
		});
	}

	/// <summary>
	/// ＥＸ魂玉開放.
	/// </summary>
	private void ReleseExBoard(int slot)
	{
		// Also 1-based. On completion the slot display is emptied and a level-up jingle and
		// compose voice play.
		int slotIndex = slot - 1;
		m_ParentMenu.ReleseExBoard(slotIndex, () =>
		{
			m_Character.gameObject.SetActive(true);
			m_Character.Idle();

			// 開放したスロットのEX魂玉表示を空にする
			menus[3].exboards.SetExBoard( slotIndex , null );
			menus[4].exboards.SetExBoard( slotIndex , null );
			menus[0].SetUnit(m_Unit);

			SoundManager.I.Play(SoundManager.JINGLE.Levelup);
			SoundManager.I.PlayVoice( m_Unit.Card.cId , SoundManager.VoiceType.Compose );
			EndExBoardList();	// 一覧画面を閉じる
		});
	}

	/// <summary>
	/// フル開放ボタンの処理
	/// </summary>
	public void SetFullOpenButton()
	{
		// Full-open buttons are hidden when the parent disallows full open. They show the disabled
		// variant when CheckFullOpen(false) returns a message, and the enabled one otherwise.
		if (!m_ParentMenu.m_isAllSkillsOpen) 
		{
			//フル開放が許可されていないとボタンが出ない
			m_ButtonFullOpenEnable.SetActive(false);
			m_ButtonFullOpenDisable.SetActive(false);
		}
		else if (CheckFullOpen(false) != String.Empty)
		{
			// フル開放できないのでボタン無効
			m_ButtonFullOpenEnable.SetActive(false);
			m_ButtonFullOpenDisable.SetActive(true);
		}
		else
		{
			// フル開放できるのでボタン有効
			m_ButtonFullOpenEnable.SetActive(true);
			m_ButtonFullOpenDisable.SetActive(false);
		}
		// LV100解放ボタン処理
		ItemModel.Param item = GlobalDataManager.I.m_Player.stockItems.FirstOrDefault(i => i.iId == m_ParentMenu.m_allSkillOpenItemId);
		int itemNum = (item != null) ? item.num : 0;
		if (m_Unit.Level >= 100) 
		{
			m_ButtonLv100ItemEnable.SetActive (false);
			m_ButtonLv100ItemGray.SetActive (false);
			m_ButtonLv100ItemDisable.SetActive (true);
		}
		else if (!m_ParentMenu.m_canUseAllSkillOpenItem
			||  itemNum <= 0)
		{
			m_ButtonLv100ItemEnable.SetActive (false);
			m_ButtonLv100ItemGray.SetActive (true);
			m_ButtonLv100ItemDisable.SetActive (false);
		}
		else
		{
			m_ButtonLv100ItemEnable.SetActive (true);
			m_ButtonLv100ItemGray.SetActive (false);
			m_ButtonLv100ItemDisable.SetActive (false);
		}
		
		// Every count label shows the owned number, or 0 when the item is absent.
		foreach (UILabel label in m_TextLv100ItemNums)
		{
			label.text = itemNum.ToString();
		}		
	}

	public void PreviewItemFullOpen(List<int> skillNos)
	{
		// A null or empty list leaves the current previews in place.
		if (skillNos == null || skillNos.Count == 0)
		{
			return;
		}

		foreach (UI_UnitEnhanceTreeMenuWindowBase menu in menus)
		{
			menu.PreviewOff();
		}

		// Switches to the window of the last tree item, not of the listed skills.
		// m_UnitEnhanceTreeItems must be non-empty, since Last throws on an empty list.
		UI_UnitEnhanceTreeItem lastItem = m_ParentMenu.m_UnitEnhanceTreeItems.Last();
		if (lastItem != null)
		{
			MenuType menuType = lastItem.GetMenuType();

			if (menuType != MenuType.Unknown)
			{
				ChangeDispMenu(menuType);
			}
		}

		for (int i = 0; i < skillNos.Count; i++)
		{
			// Each skill number is looked up among the tree items and previewed in its window. The
			// loop stops at the first number with no item, so later numbers are not previewed.
			UI_UnitEnhanceTreeItem item = m_ParentMenu.m_UnitEnhanceTreeItems.Find(o => o.m_Skill.no == skillNos[i]);
			if (item == null)
			{
				break;
			}

			MenuType menuType = item.GetMenuType();
			int index = 0;
			// The counter finds the window whose index equals the item's MenuType; for Unknown
			// (-1) no window matches.
			foreach (UI_UnitEnhanceTreeMenuWindowBase menu in menus)
			{
				if (index == (int)menuType)
				{
					menu.PreviewOn(item);
				}
				index++;
			}
		}
	}

	public void PreviewItems(List<UI_UnitEnhanceTreeItem> items)
	{
		foreach (UI_UnitEnhanceTreeMenuWindowBase menu in menus)
		{
			menu.PreviewOff();
		}

		// The first item's menu decides which window is shown.
		if (items.Count > 0)
		{
			MenuType menuType = items[0].GetMenuType();

			if (menuType != MenuType.Unknown)
			{
				ChangeDispMenu( menuType );
			}
		}
		
		for (int i = 0; i < items.Count; i++)
		{
			UI_UnitEnhanceTreeItem item = items[i];

			// Null items and items with learnStatus 2 or 0 are skipped, so only status 1 items get
			// previewed.
			if (item == null)
			{
				continue;
			}
			if (item.m_Skill.learnStatus == 2)
			{
				continue;
			}
			if (item.m_Skill.learnStatus == 0)
			{
				continue;
			}

			MenuType menuType = item.GetMenuType();
			int index = 0;
			foreach (UI_UnitEnhanceTreeMenuWindowBase menu in menus)
			{
				if (index == (int)menuType)
				{
					menu.PreviewOn(item);
				}
				index++;
			}
		}
	}

	/// <summary>
	/// 表示上の習得中状態にする
	/// </summary>
	public void PreviewItem(UI_UnitEnhanceTreeItem item)
	{
		// All previews go off first, so passing null just clears them.
		foreach (UI_UnitEnhanceTreeMenuWindowBase menu in menus)
		{
			menu.PreviewOff();
		}
		if( item != null)
		{
			MenuType menuType = item.GetMenuType();
			if (menuType != MenuType.Unknown)
			{
				ChangeDispMenu(menuType);
			}
		}

		// Walks from item through m_PrevItem, previewing each one in its window. An item with
		// learnStatus 2 ends the walk: the starting item is still previewed, but such an ancestor
		// is not. For example, if C's previous item is B with status 2, starting at C previews
		// only C.
		UI_UnitEnhanceTreeItem current = item;
		while (true)
		{
			if (current == null)
			{
				break;
			}
			MenuType menuType = current.GetMenuType();
			int index = 0;
			foreach (UI_UnitEnhanceTreeMenuWindowBase menu in menus)
			{
				if (index == (int)menuType)
				{
					menu.PreviewOn(current);
				}
				index++;
			}
			if (current.m_Skill.learnStatus == 2)
			{
				return;
			}
			current = current.m_PrevItem;
			if (current == null)
			{
				break;
			}
			if (current.m_Skill.learnStatus == 2)
			{
				return;
			}
		}
	}

	public void OpenDetailAllSkill()
	{
		// Closes the other popups and any previous all-skill popup, then builds a new one on the
		// common UI's PriorityMiddle layer rather than under the bottom anchor.
		CloseLimitBreakDetail();
		CloseDetail(true);
		CloseDetailAllSkill();

		GameObject obj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceDetailAllSkill"));
		obj.transform.parent = UIManager.I.CommonUI.m_ObjectLayer[(int)UI_Common.Layer.PriorityMiddle].transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		
		m_unitEnhanceDetailAllSkill = obj.GetComponent<UI_UnitEnhanceDetailAllSkill>();
		// The popup gets the parent, the unit and the full list of tree items.
		m_unitEnhanceDetailAllSkill.Setup(m_ParentMenu, m_Unit, m_ParentMenu.m_UnitEnhanceTreeItems);	
	}

	public void CloseDetailAllSkill()
	{
		// The field is not reset here; checks elsewhere rely on Unity reporting a destroyed object
		// as null.
		if (m_unitEnhanceDetailAllSkill != null)
		{
			Destroy(m_unitEnhanceDetailAllSkill.gameObject);
		}
	}

	public void OpenDetailFullOpen()
	{
		CloseLimitBreakDetail();

		// Reuses an existing unit detail popup if one is open.
		if(m_UI_UnitEnhanceDetail == null)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceDetail"));
			obj.transform.parent = m_BottomAnchor.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			m_UI_UnitEnhanceDetail = obj.GetComponent<UI_UnitEnhanceDetail>();
			m_UI_UnitEnhanceDetail.panel = panel;
		}

		int totalCostCrystal = 0;
		string totalEffectNames = string.Empty;
		List<int> skillNos = new List<int>();
		// SetupFullOpen fills skillNos and totalEffectNames, which the prompt and request below
		// use; the skills are previewed straight away.
		m_UI_UnitEnhanceDetail.SetupFullOpen(m_ParentMenu, out totalCostCrystal, out totalEffectNames, ref skillNos);
		PreviewItemFullOpen(skillNos);

		m_UI_UnitEnhanceDetail.m_Close = () =>
		{
			CloseDetail();
		};
		m_UI_UnitEnhanceDetail.m_OnClick = (UI_UnitEnhanceDetail.ResultType type, UI_UnitEnhanceDetail d) =>
		{
			// A unit at level 100 gets the already-released message instead of a prompt.
			if (m_Unit.Level == 100)
			{
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_RELEASED_ALREADY), null);
				return;
			}

			string buttonString = string.Format(MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_GET_PARAM_QUESTION),totalEffectNames);
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, buttonString, (Dialog.Result sel) =>
			{
				if (sel == Dialog.Result.No)
				{
					return;
				}
				// RequestCardUpdateFavorite runs first, and the learn request is sent from its
				// callback.
				OutGameManager.I.RequestCardUpdateFavorite(() => {

					// Sends all skill numbers at once with the current crystal count and
					// useCrystalFlag 0.
					SkillTreeLearnSkillsSendParam param = new SkillTreeLearnSkillsSendParam();
					param.nos = skillNos.ToArray();
					param.ucId = m_Unit.ucId;
					param.useCrystalFlag = 0;
					param.nowCrystal = GlobalDataManager.I.m_Player.status.crystal;
					// prevCard keeps the card from before learning so rarity and cost can be
					// compared afterwards.
					CardModel.Param prevCard = m_ParentMenu.m_Unit.Card;
					m_ParentMenu.RequestLearnSkills(param, (bool bLearned) =>
					{
						if (!bLearned)
						{
							return;
						}

						SoundManager.I.Play(SoundManager.SE.soul_open);
						SoundManager.I.Play(SoundManager.JINGLE.Levelup);
                        SoundManager.I.PlayVoice( m_Unit.Card.cId , SoundManager.VoiceType.Compose );

						CloseDetail();
						PreviewItem(null);

						// Locally marks Learned every tree item whose number was sent, except
						// items still at Lock.
						for (int i = 0; i < m_ParentMenu.m_UnitEnhanceTreeItems.Count; i++)
						{
							UI_UnitEnhanceTreeItem item = m_ParentMenu.m_UnitEnhanceTreeItems[i];
							SkillTreeListModel.Skill.LearnStatusIndex learnStatusIndex = item.m_Skill.LearnStatus;
							int skillNo = item.m_Skill.no;
							if (learnStatusIndex != SkillTreeListModel.Skill.LearnStatusIndex.Lock && skillNos.Contains(skillNo))
							{
								item.m_Skill.LearnStatus = SkillTreeListModel.Skill.LearnStatusIndex.Learned;
							}
						}

						/****************************************
						 * 習得エフェクト発動
						 */
						EffectController effect = EffectManager.I.Create(EffectManager.OutGameEffect.LevelUp, m_ParentMenu.m_StartItem.transform);
						if (effect != null)
						{
							Transform[] ts = effect.GetComponentsInChildren<Transform>();
							foreach (Transform t in ts)
							{
								t.gameObject.layer = LayerMask.NameToLayer("3DEffect");
							}
							effect.Parent = m_ParentMenu.m_StartItem.transform;
							effect.LocalPosition = Vector3.zero;
							effect.LocalScale = Vector3.one;
							effect.LocalRotation = Quaternion.identity;
						}

						// The refresh runs in this order: windows, parent view, logo, then
						// buttons, so item counts and the full-open state reflect the result.
						SetUnit(m_ParentMenu.m_CardDetail, m_ParentMenu.m_Unit);
						m_ParentMenu.UpdateViewAll();

                        PlayLevelUpLogo();

						SetFullOpenButton();

						//レアリティとコストが上がった場合は演出を再生する
						if (ShouldOpenRarityAndCostUpDialog(prevCard))
						{
							StartCoroutine(OpenRarityAndCostUpDialogAsync());
						}
					});
				});
			});
		};
		m_UI_UnitEnhanceDetail.Open();
	}

	public void OpenDetail(UI_UnitEnhanceTreeItem item)
	{
		PreviewItem(item);
		CloseLimitBreakDetail();

		// Reuses the existing popup. Tapping the item already shown returns after PreviewItem and
		// leaves the popup as is.
		if(m_UI_UnitEnhanceDetail == null)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceDetail"));
			obj.transform.parent = m_BottomAnchor.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			m_UI_UnitEnhanceDetail = obj.GetComponent<UI_UnitEnhanceDetail>();
			m_UI_UnitEnhanceDetail.panel = panel;
		}
		else
		{
			if (m_UI_UnitEnhanceDetail.treeItem == item)
			{
				return;
			}
		}

		// Learns the item together with its chain of status 1 ancestors. If the item itself is not
		// status 1 the list is empty, so the item alone is shown.
		List<UI_UnitEnhanceTreeItem> items = GetLearnableTreeItemAll(item);
		if (items.Count == 0)
		{
			items.Add(item);
		}

		int totalCostCrystal = 0;
		string totalEffectNames = string.Empty;
		m_UI_UnitEnhanceDetail.Setup(m_ParentMenu, m_Unit, m_Detail, items, item, out totalCostCrystal, out totalEffectNames);

		m_UI_UnitEnhanceDetail.m_Close = () =>
		{
			CloseDetail();
		};
		m_UI_UnitEnhanceDetail.m_OnClick = (UI_UnitEnhanceDetail.ResultType type, UI_UnitEnhanceDetail d) =>
		{
			switch(type)
			{
				case UI_UnitEnhanceDetail.ResultType.Normal:
				case UI_UnitEnhanceDetail.ResultType.Crystal:
					// Learned and Lock items only get a message; any other state asks for
					// confirmation.
					if(item.m_Skill.LearnStatus == SkillTreeListModel.Skill.LearnStatusIndex.Learned)
					{
						UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_RELEASED_ALREADY), null);
					}
					else if(item.m_Skill.LearnStatus == SkillTreeListModel.Skill.LearnStatusIndex.Lock)
					{
						UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_NOT_YET), null);
					}
					else
					{
						// The crystal variant of the message also shows the crystal cost and the
						// current crystals.
						string sendMsg = (type != UI_UnitEnhanceDetail.ResultType.Crystal)
							? string.Format(MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_GET_PARAM_QUESTION), totalEffectNames)
							: string.Format(MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_JEWEL_USE_QUESTION), totalEffectNames, totalCostCrystal ,GlobalDataManager.I.m_Player.status.crystal);
						UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, sendMsg, (Dialog.Result sel) =>
						{
							if(sel == Dialog.Result.No)
							{
								return;
							}
							OutGameManager.I.RequestCardUpdateFavorite(() => {
							SkillTreeLearnSkillSendParam param = new SkillTreeLearnSkillSendParam();
							param.no = item.m_Skill.no;
							param.ucId = m_Unit.ucId;
							// useCrystalFlag is 1 only for the Crystal result.
							param.useCrystalFlag = (type == UI_UnitEnhanceDetail.ResultType.Crystal) ? 1 : 0;
							param.nowCrystal = GlobalDataManager.I.m_Player.status.crystal;
							CardModel.Param prevCard = m_ParentMenu.m_Unit.Card;
							    m_ParentMenu.RequestLearnSkill(param, (bool bLearned) =>
								{
									if (!bLearned)
									{
										return;
									}

									SoundManager.I.Play(SoundManager.SE.soul_open);
									SoundManager.I.Play(SoundManager.JINGLE.Levelup);
                                    SoundManager.I.PlayVoice( m_Unit.Card.cId , SoundManager.VoiceType.Compose );

									CloseDetail();
									PreviewItem(null);

									// Marks the item and its ancestors Learned locally, stopping
									// at the first ancestor with learnStatus 2 or at the end of
									// the chain.
									UI_UnitEnhanceTreeItem current = item;
									while (true)
									{
										if (current == null)
										{
											break;
										}
										current.m_Skill.LearnStatus = SkillTreeListModel.Skill.LearnStatusIndex.Learned;
										current = current.m_PrevItem;
										if (current == null)
										{
											break;
										}
										if (current.m_Skill.learnStatus == 2)
										{
											break;
										}
									}

									/****************************************
									 * 習得エフェクト発動
									 */
									EffectController effect = EffectManager.I.Create(EffectManager.OutGameEffect.LevelUp, item.transform);
									if (effect != null)
									{
										Transform[] ts = effect.GetComponentsInChildren<Transform>();
										foreach (Transform t in ts)
										{
											t.gameObject.layer = LayerMask.NameToLayer("3DEffect");
										}
										effect.Parent = item.transform;
										effect.LocalPosition = Vector3.zero;
										effect.LocalScale = Vector3.one;
										effect.LocalRotation = Quaternion.identity;
									}
									


									SetUnit(m_ParentMenu.m_CardDetail, m_ParentMenu.m_Unit);
									m_ParentMenu.UpdateViewAll();

									PlayLevelUpLogo();

									// Of the learn paths here, only this one calls the parent's
									// TutorialEnhance.
									m_ParentMenu.TutorialEnhance();

									SetFullOpenButton();

									//レアリティとコストが上がった場合は演出を再生する
									if (ShouldOpenRarityAndCostUpDialog(prevCard))
									{
										StartCoroutine(OpenRarityAndCostUpDialogAsync());
									}
								});
							});
						}); 
					}
					break;
			}
		};
		m_UI_UnitEnhanceDetail.Open();
	}

	private bool ShouldOpenRarityAndCostUpDialog(CardModel.Param prevCard)
	{
		// Both values must rise. Previous rarity 3 and cost 10 against new 4 and 12 gives true;
		// against 4 and 10 it gives false.
		return prevCard.rarity < m_ParentMenu.m_Unit.Card.rarity && prevCard.cost < m_ParentMenu.m_Unit.Card.cost;
	}

	private IEnumerator OpenRarityAndCostUpDialogAsync()
	{
		// An invisible frontal collider blocks taps for m_dialogWait seconds (0.5 by default)
		// before the dialog opens.
		UIManager.I.CommonUI.FrontalCollider = true;
		UIManager.I.CommonUI.FrontalColliderSpriteVisible = false;

		yield return new WaitForSeconds(m_dialogWait);
		
		UIManager.I.CommonUI.FrontalCollider = false;
		UIManager.I.CommonUI.FrontalColliderSpriteVisible = true;

		OpenRarityAndCostUpDialog();
	}

	private void OpenRarityAndCostUpDialog()
	{
		UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_RARITY_AND_COST_UP), null);
	}

	private static int CompareItePrevNom(UI_UnitEnhanceTreeItem l, UI_UnitEnhanceTreeItem r)
	{
		// Sorts ascending by prevNo. For example, 3 against 5 gives -2, so the first item sorts
		// earlier.
		return l.m_Skill.prevNo - r.m_Skill.prevNo;
	}

	//選択したアイテムから親を辿り、習得可能なアイテムを集める
	//注：アイコンタップで選択された１つ目のアイテム情報を引数で貰っています
	public List<UI_UnitEnhanceTreeItem> GetLearnableTreeItemAll(UI_UnitEnhanceTreeItem item)
	{
		List<UI_UnitEnhanceTreeItem> result = new List<UI_UnitEnhanceTreeItem>();
		// Starts at item and follows m_PrevItem while the status is 1. The list begins with the
		// tapped item and ends at the last learnable ancestor; an item that is not status 1 gives
		// an empty list.
		for (UI_UnitEnhanceTreeItem current = item; current != null; current = current.m_PrevItem)
		{
			if (current.m_Skill.learnStatus != 1)
			{
				break;
			}
			result.Add(current);
		}
		return result;
	}

	public List<UI_UnitEnhanceTreeItem> GetTreeItemAll(bool bLearnable)
	{
		// Uses the slot chosen for editing and, as a side step, refreshes that slot in window 3.
		int index = m_ExBoardSetSlot -1;
		menus[3].exboards.SetExBoard(index, m_ParentMenu.m_ExBoard.getExBoardInfo(index).userFragment);
		List<UI_UnitEnhanceTreeItem> resultItems = new List<UI_UnitEnhanceTreeItem>();
		List<UI_UnitEnhanceTreeItem> prjItems = m_ParentMenu.GetExboradAllItems(index);
		// With false, every item of the slot is returned unfiltered.
		if (bLearnable == false)
		{
			return prjItems;
		}
		// learnItems starts with the status 2 items and grows with each pick, acting as the set of
		// met prerequisites. The candidates are the status 1 items sorted by prevNo.
		List<UI_UnitEnhanceTreeItem> learnItems = prjItems.FindAll(c => c.m_Skill.learnStatus == 2).ToList();
		prjItems = prjItems.FindAll(c => c.m_Skill.learnStatus == 1).ToList();
		prjItems.Sort(CompareItePrevNom);

		int totalCostCrystal = 0;
		int totalUseSoul = 0;
		int currentSoul = GlobalDataManager.I.m_Player.status.soul;
		List<ItemModel.Param> totalUseItems = new List<ItemModel.Param>();

		for (int i = 0; i < prjItems.Count; i++)
		{
			UI_UnitEnhanceTreeItem item = prjItems[i];
			SkillTreeListModel.Skill.LearnCost cost = item.m_Skill.learnCost;
			// A pick must fit the running soul total and, for each cost item, the owned count
			// minus what is already reserved. For example, with 100 soul, A costing 60 fits; B
			// costing 50 needs 110 and is skipped; C costing 40 still fits.
			bool resourceSatisfied = currentSoul >= totalUseSoul + cost.soul;

			for (int j = 0; resourceSatisfied && j < cost.items.Count; j++)
			{
				ItemModel.Param itemParam = GlobalDataManager.I.m_Player.stockItems.Find(x => x.iId == cost.items[j].iId);
				int maxItemCount = (itemParam == null) ? 0 : itemParam.num;
				ItemModel.Param useItemParam = totalUseItems.Find(x => x.iId == cost.items[j].iId);
				int useItemCount = (useItemParam == null) ? 0 : useItemParam.num;
				resourceSatisfied = maxItemCount >= cost.items[j].num + useItemCount;
			}

			if (resourceSatisfied)
			{
				// An item with a previous item qualifies only if that item is status 2 or was
				// picked earlier in this pass. There is a single pass, so a prerequisite that
				// sorts later does not count.
				bool preconditionSatisfied = (item.m_PrevItem != null)
					? learnItems.Find(x => x == item.m_PrevItem) != null
					: true;
				if (preconditionSatisfied)
				{
					learnItems.Add(item);
					resultItems.Add(item);
					// The crystal cost is summed but not compared with the balance. Soul and items
					// are reserved so later picks see them.
					totalCostCrystal += cost.crystalNum;
					totalUseSoul += cost.soul;
					for (int j = 0; resourceSatisfied && j < cost.items.Count; j++)
					{
						ItemModel.Param totalItemParam = totalUseItems.Find(x => x.iId == cost.items[j].iId);
						if (totalItemParam != null)
						{
							totalItemParam.num += cost.items[j].num;
						}
						else
						{
							// A new entry is built with clone from the cost entry, and later
							// increments for that id go to this entry.
							ItemModel.Param newTotalItemParam = new ItemModel.Param();
							newTotalItemParam.clone(cost.items[j]);
							totalUseItems.Add(newTotalItemParam);
						}
					}
				}
			}
		}

		return resultItems;
	}

	public void OpenExBoardDetailAll(List<UI_UnitEnhanceTreeItem> items)
	{
		if (items == null || items.Count == 0)
		{
			return;
		}
		// Previews the batch, then prepares the popup with the last item as its focus.
		PreviewItems(items);
		OpenUI_UnitEnhanceDetail();

		int totalCostCrystal = 0;
		string totalEffectNames = string.Empty;
		m_UI_UnitEnhanceDetail.Setup(m_ParentMenu, m_Unit, m_Detail, items, items[items.Count - 1], out totalCostCrystal, out totalEffectNames);

		m_UI_UnitEnhanceDetail.m_Close = () =>
		{
			CloseDetail();
		};
		// The slot of the first item is used for the whole batch; its fragment id is sent.
		int slotindex = items[0].m_ExboardSlot;
		m_UI_UnitEnhanceDetail.m_OnClick = (UI_UnitEnhanceDetail.ResultType type, UI_UnitEnhanceDetail d) =>
		{
			switch(type)
			{
				case UI_UnitEnhanceDetail.ResultType.Normal:
				case UI_UnitEnhanceDetail.ResultType.Crystal:
					{
						string sendMsg = (type != UI_UnitEnhanceDetail.ResultType.Crystal)
							? string.Format(MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_GET_PARAM_QUESTION), totalEffectNames)
							: string.Format(MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_JEWEL_USE_QUESTION), totalEffectNames, totalCostCrystal ,GlobalDataManager.I.m_Player.status.crystal);
						UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, sendMsg, (Dialog.Result sel) =>
						{
							if(sel == Dialog.Result.No)
							{
								return;
							}

							OutGameManager.I.RequestCardUpdateFavorite(() => {
								ExBoardLearnSkillsSendParam param = new ExBoardLearnSkillsSendParam();
								param.nos = new int[items.Count];
								for (int i = 0; i < items.Count; i++)
								{
									param.nos[i] = items[i].m_Skill.no;
								}

								param.ufId = m_ParentMenu.m_ExBoard.getExBoardInfo(slotindex).userFragment.ufId;
								param.useCrystalFlag = (type == UI_UnitEnhanceDetail.ResultType.Crystal) ? 1 : 0;
								param.nowCrystal = GlobalDataManager.I.m_Player.status.crystal;

								// On success the parent's unit is re-read from the current deck by
								// UcId, and every sent item is marked Learned.
								UI_UnitEnhanceTree.RequestLearnExBoardSkill(param, m_ParentMenu.m_ExBoard,slotindex, (bool bLearned) => {
									if (!bLearned)
									{
										return;
									}
									
									m_ParentMenu.m_Unit =  GlobalDataManager.I.m_Player.CurrentDeck.units.Find(uni => uni.UcId == m_Unit.UcId);

									for (int i = 0; i < items.Count; i++)
									{
										items[i].m_Skill.LearnStatus = SkillTreeListModel.Skill.LearnStatusIndex.Learned;
									}

									/****************************************
									 * 習得エフェクト発動
									 */
									EffectController effect = EffectManager.I.Create(EffectManager.OutGameEffect.LevelUp, m_ParentMenu.m_StartItem.transform);
									if (effect != null)
									{
										Transform[] ts = effect.GetComponentsInChildren<Transform>();
										foreach (Transform t in ts)
										{
											t.gameObject.layer = LayerMask.NameToLayer("3DEffect");
										}
										effect.Parent = m_ParentMenu.m_StartItem.transform;
										effect.LocalPosition = Vector3.zero;
										effect.LocalScale = Vector3.one;
										effect.LocalRotation = Quaternion.identity;
									}

									AfterRequestLearnExBoardSkill(slotindex);
								});
							});
						});
					}
					break;
			}
		};
		m_UI_UnitEnhanceDetail.Open();

		return;
	}

	public void OpenExBoardDetail(UI_UnitEnhanceTreeItem item)
	{
		// Outside skill mode a tap on an EX item opens the slot editor instead of learning.
		if (exboardMode != ExBoardMode.Skill)
		{
			int targetIndex = item.m_ExboardSlot;
			int selectedIndex = item.m_ExboardSlot;
			Vector3 pos = item.transform.localPosition;
			// The quadrant comes from the item's local position: 0 is right-top, 1 left-top, 2
			// left-bottom and 3 right-bottom, with y of 0 counting as top.
			int quadrant = 0;
			if (pos.x < 0)
			{
				quadrant = (pos.y >= 0) ? 1 : 2;
			}
			else
			{
				quadrant = (pos.y >= 0) ? 0 : 3;
			}
			if (quadrant != 0) 
			{
				// In the slot order {0,1,3,2}, the item's slot is found, advanced by the quadrant
				// and wrapped. For example, slot 1 in quadrant 2 sits at position 1, (2+1)%4 is 3,
				// so the target is slot 2. Quadrant 0 keeps the slot. A slot not in the table
				// leaves position -1.
				int[] slot = { 0, 1, 3, 2 };
				// ZEROベース先頭は左上、2列目は左下、右上、右下の順に並べる。
				int selectedSlot = -1;
				for (int i = 0; selectedSlot == -1 && i < slot.Length; i++) 
				{
					if (slot [i] == selectedIndex) 
					{
						selectedSlot = i;
					}
				}
				int addSlot = (quadrant + selectedSlot) % slot.Length;
				targetIndex = slot [addSlot];
			}
			// The computed slot is passed as selectedSlot and the item's own slot as setSlot.
			OnClickEditExBoard(targetIndex, selectedIndex);
			return;
		}

		int slotindex = item.m_ExboardSlot;
		// In skill mode, window 3 refreshes this slot, then a learn popup opens as in OpenDetail.
		menus[3].exboards.SetExBoard(slotindex, m_ParentMenu.m_ExBoard.getExBoardInfo(slotindex).userFragment);

		PreviewItem(item);
		OpenUI_UnitEnhanceDetail();

		// If the same item is already shown, previews are renewed and the popup is kept.
		if (m_UI_UnitEnhanceDetail.treeItem == item)
		{
			return;
		}

		int totalCostCrystal = 0;
		string totalEffectNames = string.Empty;
		List<UI_UnitEnhanceTreeItem> items = GetLearnableTreeItemAll(item);
		if (items.Count == 0)
		{
			items.Add(item);
		}
		m_UI_UnitEnhanceDetail.Setup(m_ParentMenu, m_Unit, m_Detail, items, item, out totalCostCrystal, out totalEffectNames);

		m_UI_UnitEnhanceDetail.m_Close = () =>
		{
			CloseDetail();
		};
		
		m_UI_UnitEnhanceDetail.m_OnClick = (UI_UnitEnhanceDetail.ResultType type, UI_UnitEnhanceDetail d) =>
		{
			switch(type)
			{
				case UI_UnitEnhanceDetail.ResultType.Normal:
				case UI_UnitEnhanceDetail.ResultType.Crystal:
					if(item.m_Skill.LearnStatus == SkillTreeListModel.Skill.LearnStatusIndex.Learned)
					{
						UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_RELEASED_ALREADY), null);
					}
					else if(item.m_Skill.LearnStatus == SkillTreeListModel.Skill.LearnStatusIndex.Lock)
					{
						UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_NOT_YET), null);
					}
					else
					{
						string sendMsg = (type != UI_UnitEnhanceDetail.ResultType.Crystal)
							? string.Format(MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_GET_PARAM_QUESTION), totalEffectNames)
							: string.Format(MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_JEWEL_USE_QUESTION), totalEffectNames, totalCostCrystal ,GlobalDataManager.I.m_Player.status.crystal);
						UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, sendMsg, (Dialog.Result sel) =>
						{
							if(sel == Dialog.Result.No)
							{
								return;
							}
							
							OutGameManager.I.RequestCardUpdateFavorite(() => {
								ExBoardLearnSkillSendParam param = new ExBoardLearnSkillSendParam();
								param.no = item.m_Skill.no;
								// The request targets the fragment in this item's slot.
								param.ufId = m_ParentMenu.m_ExBoard.getExBoardInfo(slotindex).userFragment.ufId;
								param.useCrystalFlag = (type == UI_UnitEnhanceDetail.ResultType.Crystal) ? 1 : 0;
								param.nowCrystal = GlobalDataManager.I.m_Player.status.crystal;
								UI_UnitEnhanceTree.RequestLearnExBoardSkill(param, m_ParentMenu.m_ExBoard,slotindex, (bool bLearned) => {
										if (!bLearned)
										{
											return;
										}

										m_ParentMenu.m_Unit = GlobalDataManager.I.m_Player.CurrentDeck.units.Find(uni => uni.UcId == m_Unit.UcId);

										UI_UnitEnhanceTreeItem current = item;
										while (true)
										{
											if (current == null)
											{
												break;
											}
											current.m_Skill.LearnStatus = SkillTreeListModel.Skill.LearnStatusIndex.Learned;
											current = current.m_PrevItem;
											if (current == null)
											{
												break;
											}
											if (current.m_Skill.learnStatus == 2)
											{
												break;
											}
										}

										/****************************************
										 * 習得エフェクト発動
										 */
										EffectController effect = EffectManager.I.Create(EffectManager.OutGameEffect.LevelUp, item.transform);
										if (effect != null)
										{
											Transform[] ts = effect.GetComponentsInChildren<Transform>();
											foreach (Transform t in ts)
											{
												t.gameObject.layer = LayerMask.NameToLayer("3DEffect");
											}
											effect.Parent = item.transform;
											effect.LocalPosition = Vector3.zero;
											effect.LocalScale = Vector3.one;
											effect.LocalRotation = Quaternion.identity;
										}

										AfterRequestLearnExBoardSkill(slotindex);
								});
							});
						}); 
					}
					break;
			}
		};
		m_UI_UnitEnhanceDetail.Open();
	}

	/// <summary>
	/// ＥＸ魂玉追加スキル学習応答後の処理.
	/// </summary>
	/// <param name="slot">スキルを追加したＥＸ魂玉スロット.</param>
	private void AfterRequestLearnExBoardSkill(int slot)
	{
		// Shared tail of both EX learn paths: sounds, close the popup, clear previews, refresh the
		// windows and parent, then the level-up logo.
		SoundManager.I.Play(SoundManager.SE.soul_open);
		SoundManager.I.Play(SoundManager.JINGLE.Levelup);
		SoundManager.I.PlayVoice( m_Unit.Card.cId , SoundManager.VoiceType.Compose );

		CloseDetail();
		PreviewItem(null);
		SetUnit(m_ParentMenu.m_CardDetail, m_ParentMenu.m_Unit);
		m_ParentMenu.UpdateViewAll();

        PlayLevelUpLogo();

		// 最大LVになったら特別な演出を入れる
        if (m_ParentMenu.PlayExBoardMaxLv(slot, () =>
		{
			// Runs when the max-level sequence ends. PlayExBoardMaxLv returning true hands control
			// to this callback; false falls through to the level-up notice.
			m_ParentMenu.UpdateViewAll();
			m_Character.gameObject.SetActive(true);
			m_Character.Idle();
			SoundManager.I.Play(SoundManager.JINGLE.Levelup);
			SoundManager.I.PlayVoice(m_Unit.Card.cId, SoundManager.VoiceType.Compose);

			OpenExBoardSkillEnd();

			ExBoardTreeListModel.Board.Slot exboard = m_ParentMenu.m_ExBoard.getExBoardInfo(slot);
			if (exboard != null && exboard.userFragment.HasSkill)
			{
				// While the skill-open dialog is up, the Back key binding is disabled. Closing the
				// dialog re-enables it and switches to the EX skill window.
				UIKeyBinding backButton = m_ButtonBack.GetComponent<UIKeyBinding>();
				if (backButton != null)
				{
					backButton.enabled = false;
				}

				string msg = string.Format(MessageManager.I.GetMessage(Message.Common_msg.EXBOARD_SKILL_OPEN_DIALOG), exboard.userFragment.fs1Name);
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (Dialog.Result r) =>
				{
					if (backButton != null)
					{
						backButton.enabled = true;
					}
					ChangeDispMenu(MenuType.ExBoardSkill);
				});
			}
		}))
		{
			// 最大LVの演出中は何もしない
		}
		else
		{
			// ＥＸ魂玉ならレベルアップを通知する
			ExBoardTreeListModel.Board.Slot exboard = m_ParentMenu.m_ExBoard.getExBoardInfo(slot);
			// Only slots flagged as EX boards get the level-up dialog. It appears after 1 second,
			// while an invisible collider blocks taps.
			if (exboard != null && exboard.isExBoard == true)
			{
				UIManager.I.CommonUI.FrontalCollider = true;
				UIManager.I.CommonUI.FrontalColliderSpriteVisible = false;
				Util.InvokeAfterSeconds(this, 1.0f, () =>
				{
					string msg = MessageManager.I.GetMessage(Message.Common_msg.EX_BOARD_LEVEL_UP, exboard.userFragment.name, exboard.userFragment.lv);
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, null);
					UIManager.I.CommonUI.FrontalCollider = false;
					UIManager.I.CommonUI.FrontalColliderSpriteVisible = true;
				});
			}
		}
	}

	private void OpenUI_UnitEnhanceDetail()
	{
		// Closes the limit break and EX detail popups and makes sure a unit detail popup exists;
		// callers then set it up.
		CloseLimitBreakDetail();
		CloseExBoardDetail(true);

		if(m_UI_UnitEnhanceDetail == null)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceDetail"));
			obj.transform.parent = m_BottomAnchor.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			m_UI_UnitEnhanceDetail = obj.GetComponent<UI_UnitEnhanceDetail>();
			m_UI_UnitEnhanceDetail.panel = panel;
		}
	}

	public void OpenExBoardReleseDetail(ExBoardTreeListModel.SlotOpenItem item, System.Action onComplete)
	{
		// Same first-tap behaviour as OnClickEditExBoard.
		if(isExBoardStart)
		{
			if (m_UI_UnitEnhanceExBoardDetail != null || m_UI_UnitEnhanceDetail != null || m_LimitBreakController != null )
			{
				CloseDetails();
				return;
			}
			else
			{
                SoundManager.I.PlaySE("decide");
			}
		}
		CloseLimitBreakDetail();
		CloseExBoardDetail( true );
		if( m_UI_UnitEnhanceDetail == null )
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceDetail"));
			obj.transform.parent = m_BottomAnchor.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			m_UI_UnitEnhanceDetail = obj.GetComponent<UI_UnitEnhanceDetail>();
			m_UI_UnitEnhanceDetail.panel = panel;
		}
		else if (m_UI_UnitEnhanceDetail.exboardOpenItem != null && m_UI_UnitEnhanceDetail.exboardOpenItem.slotNo == item.slotNo)
		{
			// A popup already showing this slot's open item is left as is.
			return;
		}
		int totalCostCrystal = 0;
		string totalEffectNames = string.Empty;
		m_UI_UnitEnhanceDetail.SetupReleseExBoard( m_Unit , m_Detail , item , out totalCostCrystal , out totalEffectNames);

		m_UI_UnitEnhanceDetail.m_Close = () =>
		{
			CloseDetail();
		};
		m_UI_UnitEnhanceDetail.m_OnClick = (UI_UnitEnhanceDetail.ResultType type, UI_UnitEnhanceDetail d) =>
		{
			switch(type)
			{
				case UI_UnitEnhanceDetail.ResultType.Normal:
				case UI_UnitEnhanceDetail.ResultType.Crystal:
				{
					string sendMsg = ( type != UI_UnitEnhanceDetail.ResultType.Crystal )
						? string.Format( MessageManager.I.GetMessage( Message.Common_msg.SOULBOARD_OPEN_QUESTION ) , totalEffectNames )
						: string.Format( MessageManager.I.GetMessage( Message.Common_msg.SOULBOARD_OPEN_JEWEL_USE_QUESTION ) , totalEffectNames , totalCostCrystal , GlobalDataManager.I.m_Player.status.crystal );
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, sendMsg, (Dialog.Result sel) =>
					{
						if( sel == Dialog.Result.No )
						{
							return;
						}
						// The popup is destroyed at once, before the request, instead of closing
						// with animation.
						if(m_UI_UnitEnhanceDetail != null)
						{
							Destroy(m_UI_UnitEnhanceDetail.gameObject);
							m_UI_UnitEnhanceDetail = null;
						}

						RequestReleseExBoard( item , () =>
						{
							// slotNo is treated as 1-based here, since ReleseExBoard subtracts
							// one.
							m_ExBoardSelectSlot = item.slotNo;
							ReleseExBoard( item.slotNo );
					    	});
					});
					break;
				}
			}
		};
		// onComplete is handed to the popup's Open.
		m_UI_UnitEnhanceDetail.Open(onComplete);
	}

	public void PlayLevelUpLogo()
	{
		//再生中のレベルアップロゴがあれば破棄する
		if (levelUpLogo != null)
		{
			// Only one logo at a time: a playing one is destroyed before the new one spawns.
			Destroy(levelUpLogo);
			levelUpLogo = null;
		}

		// Each logo destroys itself after 4 seconds; the field may then refer to a destroyed
		// object, which the null check above treats as null.
		levelUpLogo = (GameObject)Instantiate(Resources.Load("Logo/Prefabs/logo_levelup"));
		levelUpLogo.transform.parent = m_TopLeftAnchor.transform;
		levelUpLogo.transform.localPosition = new Vector3(90f, -300f, -330f);
		levelUpLogo.transform.localRotation = Quaternion.identity;
		levelUpLogo.transform.localScale = Vector3.one * 400.0f;
		//4秒後に破棄する
		Destroy(levelUpLogo, 4.0f);
	}

	public GameObject levelUpLogo = null;

	public string CheckFullOpen(bool allOpen)
	{
		// An empty string means the action may proceed; any other value is the message explaining
		// why not.
		string results = String.Empty;
		bool bExLearn = false;
		bool bCanLearn = false;
		for (int i = 0; i < m_ParentMenu.m_Skills.Count; i++)
		{
			SkillTreeListModel.Skill skill = m_ParentMenu.m_Skills[i];
			if (skill == null)
			{
				continue;
			}
			// Flags whether any skill has learnStatus 0 or 1, and the loop stops early once both
			// are seen.
			bExLearn |= (skill.learnStatus == 0);
			bCanLearn |= (skill.learnStatus == 1);

			if (bExLearn && bCanLearn != false)
			{
				break;
			}
		}
		// Checks run in order. For the button (allOpen false), status 0 skills with none at 1 give
		// a lock message chosen by CanLvMaxWithoutAwake. Next, level 100 gives the all-open
		// message. Last, for the item (allOpen true), an unusable item gives its own message. For
		// example, level 100 with allOpen true returns the all-open message.
		if (!allOpen && bExLearn != false  && !bCanLearn)
		{
			if (m_ParentMenu.CanLvMaxWithoutAwake)
			{
				results = MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_NOT_ALL_OPEN_LOCK2);
			}
			else
			{
				results = MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_NOT_ALL_OPEN_LOCK);
			}
			
		}
		else if (m_Unit.Level == 100)
		{
			results = MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_ALL_OPEN);
		}
		else if (allOpen && !m_ParentMenu.m_canUseAllSkillOpenItem)
		{
			results = MessageManager.I.GetMessage(Message.Common_msg.SOULBOARD_CONFIRM_LV100_ITEM_CANNOTUSE_CHARA);
		}

		return results;
	}

	private void RequestEquipExBoard( ExBoardModel.Param exboard , System.Action onAction )
	{
		DeckUpdateFragmentSendParam param = new DeckUpdateFragmentSendParam();
		param.ucId = m_Unit.ucId;
		// A null fragment sends "0" to unequip; the slot sent is the 1-based m_ExBoardSetSlot.
		param.ufId = ( exboard == null ) ? "0" : exboard.ufId;
		param.slot = m_ExBoardSetSlot.ToString();
		System.Action<DeckUpdateExBoardModel> onCompleted = ( ret ) => 
		{
			System.Action execute = () =>
			{
				// Merges the returned cards into stock by UcId and appends unknown cards. Old
				// extendData is kept when the new card lacks it.
				List<CardModel.Param> before = GlobalDataManager.I.m_Player.stockCards;
				List<CardModel.Param> after = ret.result.afterCards;
				foreach ( CardModel.Param card in after )
				{
					int index = before.FindIndex( o => o.UcId == card.UcId );
					if ( index != -1 )
					{
						CardModel.Param stockCard = GlobalDataManager.I.m_Player.stockCards[index];
						if (stockCard != null && stockCard.extendData != null && card.extendData == null)
						{
							card.extendData = stockCard.extendData;
						}
						GlobalDataManager.I.m_Player.stockCards[index] = card;
					}
					else
					{
						GlobalDataManager.I.m_Player.stockCards.Add( card );
					}
				}
				// Fragments are replaced wholesale, decks refreshed and input unblocked before
				// onAction runs.
				GlobalDataManager.I.m_Player.stockFragments = ret.result.fragments;
				GlobalDataManager.I.m_Player.RefreshDecks();
				UIManager.I.CommonUI.FrontalCollider = false;
				if (onAction != null)
				{
					onAction();
				}
			};

			System.Action executeError = () =>
			{
				// On error, Yes resends the same request; any other answer goes to the fatal
				// scene.
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						RequestEquipExBoard(exboard, onAction);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			};
			switch (ret.Error)
			{
				case App.Network.Error.NO_ERROR:
				{
					execute();
					break;
				}
				default:
				{
					executeError();
					break;
				}
			}
		};
		// Input stays blocked from here until a successful reply.
		UIManager.I.CommonUI.FrontalCollider = true;
		NetworkManager.I.Request<DeckUpdateFragmentSendParam,DeckUpdateExBoardModel>(
			DeckUpdateExBoardModel.URL,
			param,
			onCompleted,
			string.Empty
		);
	}

	private void RequestReleseExBoard(ExBoardTreeListModel.SlotOpenItem openItem, System.Action onAction)
	{
		// On success the parent takes the returned board, and this menu re-reads its unit from the
		// current deck and shares it with the parent.
		RequestReleaseExBoard(m_Unit, openItem, (DeckUpdateExBoardModel ret) => 
		{
			m_ParentMenu.m_ExBoard = ret.result.board;

			m_Unit = GlobalDataManager.I.m_Player.CurrentDeck.units.Find(uni => uni.UcId == m_Unit.UcId);
			m_ParentMenu.m_Unit = m_Unit;

			Util.SafeInvoke(onAction);
		});
	}

	public static void RequestReleaseExBoard(UnitModel.Param unit, ExBoardTreeListModel.SlotOpenItem openItem, System.Action<DeckUpdateExBoardModel> onAction)
	{
		// Release request: ufId "0", the slot from the open item, isOpenSlot "1" and the open
		// item's set id.
		DeckUpdateFragmentSendParam param = new DeckUpdateFragmentSendParam();
		param.ucId = unit.ucId;
		param.ufId = "0";
		param.slot = openItem.slotNo.ToString();
		param.isOpenSlot = "1";
		param.openItemSetId = openItem.setId.ToString();

		System.Action<DeckUpdateExBoardModel> onCompleted = (ret) => 
		{
			System.Action execute = () =>
			{
				List<CardModel.Param> beforeCards = GlobalDataManager.I.m_Player.stockCards;
				List<CardModel.Param> afterCards = ret.result.afterCards;
				foreach (CardModel.Param card in afterCards)
				{
					int index = beforeCards.FindIndex(o => o.UcId == card.UcId);
					if (index != -1)
					{
						CardModel.Param stockCard = GlobalDataManager.I.m_Player.stockCards[index];
						if (stockCard != null && stockCard.extendData != null && card.extendData == null)
						{
							card.extendData = stockCard.extendData;
						}
						GlobalDataManager.I.m_Player.stockCards[index] = card;
					}
					else
					{
						GlobalDataManager.I.m_Player.stockCards.Add(card);
					}
				}
				// Items are merged by iId the same way as cards.
				List<ItemModel.Param> beforeItems = GlobalDataManager.I.m_Player.stockItems;
				List<ItemModel.Param> afterItems = ret.result.afterItems;
				foreach (ItemModel.Param item in afterItems)
				{
					int index = beforeItems.FindIndex(o => o.iId == item.iId);
					if (index != -1)
					{
						GlobalDataManager.I.m_Player.stockItems[index] = item;
					}
					else
					{
						GlobalDataManager.I.m_Player.stockItems.Add(item);
					}
				}
				GlobalDataManager.I.m_Player.stockFragments = ret.result.fragments;
				GlobalDataManager.I.m_Player.RefreshDecks();
				// Replaces the user status but keeps the deck number chosen locally.
				int deckNo = GlobalDataManager.I.m_Player.status.deckNo;
				GlobalDataManager.I.m_Player.status = ret.result.userStatus;
				if (deckNo != GlobalDataManager.I.m_Player.status.deckNo)
				{
					GlobalDataManager.I.m_Player.status.deckNo = deckNo;
				}
				UIManager.I.CommonUI.FrontalCollider = false;
				Util.SafeInvoke(onAction, ret);
			};

			System.Action executeError = () =>
			{
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						RequestReleaseExBoard(unit, openItem, onAction);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			};
			switch (ret.Error)
			{
				case App.Network.Error.NO_ERROR:
				{
					execute();
					break;
				}
				default:
				{
					executeError();
					break;
				}
			}
		};

		UIManager.I.CommonUI.FrontalCollider = true;
		NetworkManager.I.Request<DeckUpdateFragmentSendParam, DeckUpdateExBoardModel>(
			DeckUpdateExBoardModel.URL,
			param,
			onCompleted,
			string.Empty
		);
	}

	private SoulBoard.ILimitBreakController CreateLimitBreakView()
	{
		// Builds the model and a view under the bottom anchor, then binds the parameter window
		// (menus[0]) and the cancel and success callbacks.
		var controller = new SoulBoard.LimitBreakController();
		var model = new SoulBoard.LimitBreakModel();
		model.SetExceedAddParams(m_ParentMenu.m_ExceedAddParams);
		model.SetCanGetRainbowTicket(m_ParentMenu.CanGetRainbowTicket);
		controller.SetModel(model);
		controller.CreateLimitBreakView(m_BottomAnchor.transform);
		controller.SetParameterWindow(menus[0]);
		controller.SetOnCancelCallback(OnClickLimitBreakCancel);
		controller.SetOnSucceedLimitBreakCallback(OnSucceedLimitBreak);
		return controller;
	}

	private void DispLimitBreakDetail()
	{
		// Other popups close before the limit break view is created with the parent's unit and
		// exceed costs.
		CloseDetail(true);
		CloseExBoardDetail(true);
		m_LimitBreakController = CreateLimitBreakView();
		m_LimitBreakController.Setup(m_ParentMenu.m_Unit, m_ParentMenu.m_ExceedCosts);
	}

	private void OnClickLimitBreakCancel()
	{
		// Cancel destroys the view, clears the previews in window 0 and resets the character.
		DestroyLimitBreakDetail();
		menus[0].PreviewOff();
		m_Character.Idle();
	}

	private void OnSucceedLimitBreak(DeckExceedModel model, int beforeExceedCount)
	{
		m_ParentMenu.m_ExceedAddParams = model.result.exceedAddParams;
		
		GlobalDataManager.I.m_Player.status.presentNum = model.result.presentNum;
		OutGameManager.I.Menu.RefreshTopMenu();
		DestroyLimitBreakDetail();

		// Leaves any EX edit or skill state, then returns to the soul board view.
		// OnClickSoulBoardIcon acts only if the EX view is open and no slide is running.
		if (exboardMode == ExBoardMode.Skill)
		{
			OpenExBoardSkillEnd();
		}
		else if (exboardMode == ExBoardMode.Edit)
		{
			EditExBoardEnd();
		}
		OnClickSoulBoardIcon();
		
		CardModel.Param card = model.result.card;
		if (card != null)
		{
			// extendData carries over from the current card when the server card lacks it and both
			// share the UcId.
			if (m_ParentMenu.m_Unit.Card != null && m_ParentMenu.m_Unit.Card.extendData != null && card.extendData == null && m_ParentMenu.m_Unit.Card.UcId == card.UcId)
			{
				card.extendData = m_ParentMenu.m_Unit.Card.extendData;
			}

			// The new card replaces the stock entry and every deck unit holding the same UcId.
			int index = GlobalDataManager.I.m_Player.stockCards.FindIndex(o => o.UcId == card.UcId);
			if (index != -1)
			{
				GlobalDataManager.I.m_Player.stockCards[index] = card;
			}
			foreach (DeckModel.Param item in GlobalDataManager.I.m_Player.decks)
			{
				index = item.units.FindIndex(o => o.Card.UcId == card.UcId);
				if (index != -1)
				{
					item.units[index].Card = card;
				}
			}
			m_ParentMenu.m_Unit.Card = card;
		}
		// Items are replaced wholesale before SetUnit refreshes the windows.
		GlobalDataManager.I.m_Player.stockItems = model.result.items;
		GlobalDataManager.I.m_Player.SetAdvancedJobItem(model.result.advancedJobItemInfo);

		SetUnit(m_ParentMenu.m_CardDetail, m_ParentMenu.m_Unit);
		
		// The limit break scene gets the exceed counts from before and after. When it ends the
		// view refreshes, and a ticket dialog appears if one was gained.
		m_ParentMenu.PlayLimitBreakScene(() =>
		{
			m_ParentMenu.UpdateViewAll();
			m_Character.gameObject.SetActive(true);
			m_Character.Idle();
			menus[0].PreviewOff();
			SoundManager.I.Play(SoundManager.JINGLE.Levelup);
			SoundManager.I.PlayVoice(m_Unit.Card.cId, SoundManager.VoiceType.Compose);
			if (model.result.isGetRainbowTicket)
			{
				SoulBoard.LimitBreakGetDialog.Create(UIManager.I.SystemGUIParent.transform);
			}
		}, beforeExceedCount, (int)m_Unit.Card.exceedCnt);
	}

	private void CloseLimitBreakDetail()
	{
		if (m_LimitBreakController != null)
		{
			m_LimitBreakController.Close();
		}
	}

	private void DestroyLimitBreakDetail()
	{
		if (m_LimitBreakController != null)
		{
			// The reference is cleared so that ToggleDispLimitBreakDetail can create a new view.
			m_LimitBreakController.Destroy();
			m_LimitBreakController = null;
		}
	}

	public void ToggleDispLimitBreakDetail()
	{
		// Creates the view when none exists; otherwise closes it without clearing the reference.
		if (m_LimitBreakController == null)
		{
			DispLimitBreakDetail();
		}
		else
		{
			CloseLimitBreakDetail();
		}
	}
}
