/*
 * Slide-out communication menu that shows either emotion buttons or stamp buttons, one root at a
 * time, and reports a click through EmotionCallBack or StampCallBack. Open and Close run iTween
 * moves on the menu object and a half-turn on the menu button. isMoving blocks new clicks until
 * the named oncomplete methods clear it and set isOpen. When stamps are usable, opening pushes up
 * to three shared continue/retire dialogs out to x ±1000, and closing brings them back to x 0.
 * Stamp clicks go through a 0.8 s cooldown and a record of the last five use times; five uses
 * within 5 s start a 5 s ban, and Update counts down both.
 */
using UnityEngine;
using System.Collections.Generic ;
using System;

public class UI_EmotionMenu : MonoBehaviour
{
	[HideInInspector]
	public UI_InGame inGameUI;

	[SerializeField]
	protected GameObject menuButton;
	[SerializeField]
	protected GameObject switchButton;
	[SerializeField]
	protected GameObject menuIcon;
	[SerializeField]
	protected GameObject bg;
	[SerializeField]
	private GameObject emotionRoot;
	[SerializeField]
	private GameObject stampRoot;
	[SerializeField]
	protected List<GameObject> buttons;
	[SerializeField]
	public List<UI_StampButton> stampButtons;

	/// <summary>
	/// Seconds after a stamp click before Update enables the stamp buttons again.
	/// </summary>
	[SerializeField]
	private const float STAMP_RECAST_TIME = 0.8f;
	/// <summary>
	/// Serves as both the barrage window and the ban length: five stamps inside this many seconds
	/// start a ban, and the ban lasts this many seconds on stampRecastTimer.
	/// </summary>
	[SerializeField]
	private const float BARRAGE_BAN_TIME = 5f;
	[SerializeField]
	private const float BARRAGE_TIME = 5f;
	/// <summary>
	/// Matches the length of stampUseTimes; OnClickStamp checks the window when barrageCount
	/// reaches BARRAGE_LIMIT - 1.
	/// </summary>
	[SerializeField]
	private const int BARRAGE_LIMIT = 5;

	public Action<Refer.EmotionType> EmotionCallBack;
	public Action<int> StampCallBack;

	/// <summary>
	/// Counts UI time since the last stamp click or ban release; isReadyStamp stays false while the
	/// buttons are disabled for cooldown or ban.
	/// </summary>
	private float stampRecastTimer = 0f;
	private bool isReadyStamp = false;

	/// <summary>
	/// barrageCount is the next free slot in stampUseTimes and stays at 4 once five uses are
	/// recorded; barrageTimer is a UI clock reset only when a ban ends, and recorded use times are
	/// readings of it.
	/// </summary>
	private int barrageCount = 0;
	private float barrageTimer = 0;
	private bool isStampBan = false;

	/// <summary>
	/// Closed local position, captured in Start or set by SetupPosition; Close slides back to its
	/// x.
	/// </summary>
	protected Vector3 basePosition;
	/// <summary>
	/// isOpen becomes true only after the open tween completes; isMoving runs from an Open or Close
	/// call until its oncomplete method.
	/// </summary>
	private bool isOpen;
	private bool isMoving;
	private bool isStamp = false;

	[SerializeField]
	protected exSprite menuButtonSprite;

	[SerializeField]
	protected exSpriteBorder bgSpriteBorder;

	[SerializeField]
	private BoxCollider bgCollider;
	/// <summary>
	/// True when menuButtonSprite is assigned; SetupPosition then mirrors through sprite scale and
	/// the collider centre instead of transform scales.
	/// </summary>
	private bool useEx2d = false;

	/// <summary>
	/// Tween names; OnClickEmotion and OnClickStamp compare the running tween's name with
	/// ITOpenEmotion.
	/// </summary>
	private static readonly string ITOpenEmotion = "OpenEmotion";
	private static readonly string ITCloseEmotion = "CloseEmotion";

	public Action m_OnPreOpen;
	public Action m_OnPostClose;

	/// <summary>
	/// Local x the menu slides to when opening. SetupPosition replaces this default with 425 or
	/// -425, and its sign relative to basePosition.x picks the side the dialogs are pushed to.
	/// </summary>
	protected int endX = 640;

	/// <summary>
	/// barrageTimer readings for the most recent stamp uses, with slot 0 the oldest.
	/// </summary>
	private float[] stampUseTimes = new float[5];

	/// <summary>
	/// When true, an emotion or stamp click also closes the menu.
	/// </summary>
	public bool isAutoClose = true;

	void Awake()
	{
		// Transform scales are reset to one in ex2d mode because SetupPosition mirrors the sprites
		// instead of the transforms.
		if (menuButtonSprite != null) {
			useEx2d = true;
			bg.transform.localScale = Vector3.one;
			menuButton.transform.localScale = Vector3.one;
		}

		// A co-op game in progress selects the in-game stamp deck; otherwise the lobby deck is
		// used.
		StampData.DeckType type = (Singleton<CoopManager>.I.IsInGame()) ? StampData.DeckType.Ingame : StampData.DeckType.Lobby;
		SetStampButtons(type);
	}

    void Start()
    {
		basePosition = transform.localPosition;

		ConfigModel.Param.CommunicationType communicationType = Singleton<GlobalDataManager>.I.m_Config.commyunicationType;

		// Restores the last chosen panel from config, and emotions win whenever stamps are
		// unavailable. Any other type with stamps usable leaves both roots and isStamp unchanged.
		if (communicationType == ConfigModel.Param.CommunicationType.Emotion || !Singleton<StampManager>.I.CAN_USE_STAMP) {
			emotionRoot.gameObject.SetActive(true);
			stampRoot.gameObject.SetActive(false);
			isStamp = false;
		} else if (communicationType == ConfigModel.Param.CommunicationType.Stamp) {
			emotionRoot.gameObject.SetActive(false);
			stampRoot.gameObject.SetActive(true);
			isStamp = true;
		}

		// The switch button shows only while the menu is open with stamps usable; Open shows it
		// and Close hides it.
		switchButton.SetActive(false);
	}

    void Update()
    {
		// Holds the icon at world identity rotation every frame, cancelling any rotation inherited
		// from its parents.
		if (menuIcon != null) {
			menuIcon.transform.rotation = Quaternion.identity;
		}

		stampRecastTimer += Singleton<TimeManager>.I.DeltaTimeUI;
		barrageTimer += Singleton<TimeManager>.I.DeltaTimeUI;

		// While banned, the buttons wait BARRAGE_BAN_TIME on stampRecastTimer, then are re-enabled
		// and barrageTimer restarts. Otherwise they return after STAMP_RECAST_TIME: a click resets
		// the timer to 0, and the buttons unlock on the first frame it passes 0.8 s.
		if (!isReadyStamp) {
			if (isStampBan) {
				if (BARRAGE_BAN_TIME < stampRecastTimer) {
					isStampBan = false;
					isReadyStamp = true;
					barrageTimer = 0f;
					stampRecastTimer = 0f;
					SetStampButtonEnable(true);
				}
			} else {
				if (STAMP_RECAST_TIME < stampRecastTimer) {
					SetStampButtonEnable(true);
					isReadyStamp = true;
					stampRecastTimer = 0f;
				}
			}
		}
    }

	private void OnClickMenuButton()
	{
		// Clicks are ignored while a tween runs; only OnCompleteOpen or OnCompleteClose clears
		// isMoving.
		if (isMoving) {
			return;
		}
		
		// Open and Close move these dialogs, so the menu ignores clicks while either one is still
		// running its opening tween.
		if (Singleton<UIManager>.I.CommonUI.CoopContinueDialog != null) {
			if (iTween.IsRunningByName(Singleton<UIManager>.I.CommonUI.CoopContinueDialog.gameObject, "OpenLineDialog1") || iTween.IsRunningByName(Singleton<UIManager>.I.CommonUI.WaitForContinueDialog.gameObject, "OpenLineDialog1")) {
				return;
			}
		}

		if (isOpen) {
			Close();
		} else {
			Open();
		}
	}

	private void OnClickSwitchButton()
	{
		if (isMoving) {
			return;
		}

		if (isStamp) {
			emotionRoot.gameObject.SetActive(true);
			stampRoot.gameObject.SetActive(false);
			isStamp = false;
		} else {
			emotionRoot.gameObject.SetActive(false);
			stampRoot.gameObject.SetActive(true);
			isStamp = true;
		}

		// The choice is saved in global config so that Start restores this panel next time.
		ConfigModel.Param.CommunicationType communicationType = (isStamp) ? ConfigModel.Param.CommunicationType.Stamp : ConfigModel.Param.CommunicationType.Emotion;
		Singleton<GlobalDataManager>.I.m_Config.commyunicationType = communicationType;
	}

	private void Open()
	{
		if (m_OnPreOpen != null) {
			m_OnPreOpen();
		}

		// Stopping first cancels an unfinished close tween, whose OnCompleteClose then never runs.
		iTween.Stop(this.gameObject);
		// iTween invokes the oncomplete method by name on this GameObject, so renaming
		// OnCompleteOpen or OnCompleteClose silently drops the isMoving and isOpen updates.
		iTween.MoveTo(this.gameObject, iTween.Hash(
			"name", ITOpenEmotion,
			"x", endX,
			"islocal", true,
			"time", 0.25f,
			"easetype", iTween.EaseType.easeOutQuad,
			"oncomplete", "OnCompleteOpen"));

		// The half-turn starts only from the resting angle, so repeated opens add no extra turns.
		if (menuButton.transform.eulerAngles.z == 0) {
			iTween.RotateAdd(menuButton.gameObject, iTween.Hash(
				"z", -180f,
				"islocal", true,
				"time", 0.25f,
				"easetype", iTween.EaseType.easeOutQuad));
		}

		// Each dialog that exists and isn't running its own opening tween is pushed to the side
		// the menu slides toward, keeping its y and z.
		if (Singleton<StampManager>.IsValid() && Singleton<StampManager>.I.CAN_USE_STAMP) {
			switchButton.SetActive(true);

			if (Singleton<UIManager>.I.CommonUI.CoopContinueDialog != null) {
				if (!iTween.IsRunningByName(Singleton<UIManager>.I.CommonUI.CoopContinueDialog.gameObject, "OpenLineDialog1")) {
					Vector3 dialogBasePosition = Singleton<UIManager>.I.CommonUI.CoopContinueDialog.transform.localPosition;
					// Left layout: endX 425 minus basePosition.x -2.5 is 427.5 > 0, giving x =
					// 1000. Right layout: -425 - (-14.5) = -410.5, giving x = -1000.
					float dialogTargetX = (0 < endX - basePosition.x) ? 1000 * 1 : 1000 * -1;
					dialogBasePosition.x = dialogTargetX;
					Singleton<UIManager>.I.CommonUI.CoopContinueDialog.Move(dialogBasePosition);
				}
			}
			if (Singleton<UIManager>.I.CommonUI.WaitForContinueDialog != null) {
				if (!iTween.IsRunningByName(Singleton<UIManager>.I.CommonUI.WaitForContinueDialog.gameObject, "OpenLineDialog1")) {
					Vector3 dialogBasePosition = Singleton<UIManager>.I.CommonUI.WaitForContinueDialog.transform.localPosition;
					float dialogTargetX = (0 < endX - basePosition.x) ? 1000 * 1 : 1000 * -1;
					dialogBasePosition.x = dialogTargetX;
					Singleton<UIManager>.I.CommonUI.WaitForContinueDialog.Move(dialogBasePosition);
				}
			}
			if (Singleton<UIManager>.I.CommonUI.CoopRetireDialog != null) {
				if (!iTween.IsRunningByName(Singleton<UIManager>.I.CommonUI.CoopRetireDialog.gameObject, "OpenLineDialog1")) {
					Vector3 dialogBasePosition = Singleton<UIManager>.I.CommonUI.CoopRetireDialog.transform.localPosition;
					float dialogTargetX = (0 < endX - basePosition.x) ? 1000 * 1 : 1000 * -1;
					dialogBasePosition.x = dialogTargetX;
					Singleton<UIManager>.I.CommonUI.CoopRetireDialog.Move(dialogBasePosition);
				}
			}
		}

		isMoving = true;
	}

	/// <summary>
	/// Public so other code can close the menu; every call starts a new close tween, even if the
	/// menu is already closed or closing.
	/// </summary>
	public void Close()
	{
		iTween.Stop(this.gameObject);
		iTween.MoveTo(this.gameObject, iTween.Hash(
			"name", ITCloseEmotion,
			"x", basePosition.x,
			"islocal", true,
			"time", 0.25f,
			"easetype", iTween.EaseType.easeOutQuad,
			"oncomplete", "OnCompleteClose"));

		// Snapping to 180 and then adding -180 makes any non-zero angle finish at 0 with the same
		// reverse half-turn.
		if (menuButton.transform.eulerAngles.z != 0) {
			menuButton.transform.localRotation = Quaternion.Euler(0, 0, 180);
			
			iTween.RotateAdd(menuButton.gameObject, iTween.Hash(
				"z", -180f,
				"islocal", true,
				"time", 0.25f,
				"easetype", iTween.EaseType.easeOutQuad));
		}

		// Dialogs that Open moved aside return to x 0, except any dialog in its opening tween.
		if (Singleton<StampManager>.IsValid() && Singleton<StampManager>.I.CAN_USE_STAMP) {
			if (Singleton<UIManager>.I.CommonUI.CoopContinueDialog != null) {
				if (!iTween.IsRunningByName(Singleton<UIManager>.I.CommonUI.CoopContinueDialog.gameObject, "OpenLineDialog1")) {
					Vector3 dialogBasePosition = Singleton<UIManager>.I.CommonUI.CoopContinueDialog.transform.localPosition;
					dialogBasePosition.x = 0;
					Singleton<UIManager>.I.CommonUI.CoopContinueDialog.Move(dialogBasePosition);
				}
			}
			if (Singleton<UIManager>.I.CommonUI.WaitForContinueDialog != null) {
				if (!iTween.IsRunningByName(Singleton<UIManager>.I.CommonUI.WaitForContinueDialog.gameObject, "OpenLineDialog1")) {
					Vector3 dialogBasePosition = Singleton<UIManager>.I.CommonUI.WaitForContinueDialog.transform.localPosition;
					dialogBasePosition.x = 0;
					Singleton<UIManager>.I.CommonUI.WaitForContinueDialog.Move(dialogBasePosition);
				}
			}
			if (Singleton<UIManager>.I.CommonUI.CoopRetireDialog != null) {
				if (!iTween.IsRunningByName(Singleton<UIManager>.I.CommonUI.CoopRetireDialog.gameObject, "OpenLineDialog1")) {
					Vector3 dialogBasePosition = Singleton<UIManager>.I.CommonUI.CoopRetireDialog.transform.localPosition;
					dialogBasePosition.x = 0;
					Singleton<UIManager>.I.CommonUI.CoopRetireDialog.Move(dialogBasePosition);
				}
			}
		}

		switchButton.SetActive(false);

		isMoving = true;
	}

	/// <summary>
	/// After stopping the rotation tween, the button snaps to exactly 180 degrees, so a finished
	/// open always leaves the same angle.
	/// </summary>
	private void OnCompleteOpen()
	{
		isOpen = true;
		isMoving = false;
		iTween.Stop(menuButton.gameObject);
		menuButton.transform.localRotation = Quaternion.Euler(0, 0, 180);
	}

	/// <summary>
	/// Mirrors OnCompleteOpen, then runs m_OnPostClose. A close stopped by Open never gets here, so
	/// the callback is skipped.
	/// </summary>
	private void OnCompleteClose()
	{
		isOpen = false;
		isMoving = false;
		iTween.Stop(menuButton.gameObject);
		menuButton.transform.localRotation = Quaternion.identity;

		if (m_OnPostClose != null) {
			m_OnPostClose();
		}
	}

	/// <summary>
	/// clickedButton must carry a UI_EmotionButton; the emotion is reported before the menu may
	/// close.
	/// </summary>
	private void OnClickEmotion(GameObject clickedButton)
	{
		UI_EmotionButton button = clickedButton.GetComponent<UI_EmotionButton>();

		if (EmotionCallBack != null) {
			EmotionCallBack(button.emotionType);
		}

		// No iTween component means no tween is running, so Close is called. A running open tween
		// is reversed, and a running close tween is left alone.
		iTween iTw = this.gameObject.GetComponent<iTween>();

		if (isAutoClose) {
			if (iTw == null || (iTw.isRunning && iTw._name == ITOpenEmotion)) {
				Close();
			}
		}
	}

	private void OnClickStamp(GameObject clickedButton)
	{
		UI_StampButton button = clickedButton.GetComponent<UI_StampButton>();

		if (StampCallBack != null) {
			StampCallBack(button.stampId);
		}

		// Update re-enables the buttons after STAMP_RECAST_TIME, or after the ban if this click
		// started one.
		SetStampButtonEnable(false);

		isReadyStamp = false;
		stampRecastTimer = 0f;

		iTween iTw = this.gameObject.GetComponent<iTween>();
		
		if (isAutoClose) {
			if (iTw == null || (iTw.isRunning && iTw._name == ITOpenEmotion)) {
				Close();
			}
		}

		// This use is recorded at slot barrageCount. At the fifth slot it is compared with slot 0:
		// a span under BARRAGE_BAN_TIME bans and clears the record. Slots then shift left, and the
		// decrement plus increment leave barrageCount at 4, or at 0 after a ban. Uses at 0,1,2,3,4
		// s give 4 - 0 < 5, which bans. Uses at 0,1.5,3,4.5,6 give 6 - 0 = 6, no ban, and slot 0
		// becomes 1.5.
		if (barrageCount < stampUseTimes.Length && 0 <= barrageCount) {
			stampUseTimes[barrageCount] = barrageTimer;

			if (barrageCount == BARRAGE_LIMIT - 1) {
				// With barrageCount at BARRAGE_LIMIT - 1 this is always 0, the oldest slot.
				int i = BARRAGE_LIMIT - barrageCount - 1;

				if (0 <= i && i < stampUseTimes.Length && barrageTimer - stampUseTimes[i] < BARRAGE_BAN_TIME) {
					isStampBan = true;


					for (int j = 0; j < stampUseTimes.Length; ++j) {
						stampUseTimes[j] = 0;
					}

					barrageCount = 0;
				}

				for (int j = 0; j < stampUseTimes.Length - 1; ++j) {
					stampUseTimes[j] = stampUseTimes[j + 1];
				}

				--barrageCount;
			}

			++barrageCount;
		}
	}

	/// <summary>
	/// Places the menu closed on the left or right edge, mirroring the background, the menu button
	/// and a two-column, three-row grid. Emotion and stamp buttons share slots because only one
	/// root is active, and each list needs six entries.
	/// </summary>
	public void SetupPosition(bool isLeft)
	{
		if (isLeft) {
			basePosition = new Vector3(-2.5f, 227f, -20);
			transform.localPosition = basePosition;

			// In ex2d mode the sprite flips and the collider centre moves to the matching side;
			// otherwise the transform is flipped.
			if (useEx2d) {
				bgSpriteBorder.scale = new Vector2(1, 1);
				this.bgCollider.center = new Vector3(-Mathf.Abs(this.bgCollider.center.x), this.bgCollider.center.y, this.bgCollider.center.z);
			} else {
				bg.transform.localScale = new Vector3(1, 1, 1);
			}

			endX = 425;

			menuButton.transform.localPosition = new Vector3(43, 170, -1);
			switchButton.transform.localPosition = new Vector3(44, 25, -1);
			if (useEx2d) {
				menuButtonSprite.scale = new Vector2(-1, 1);
				menuIcon.transform.localPosition = new Vector3(-Mathf.Abs(menuIcon.transform.localPosition.x), menuIcon.transform.localPosition.y, menuIcon.transform.localPosition.z);
			} else {
				menuButton.transform.localScale = new Vector3(-1, 1, 1);
			}
			menuButton.transform.localRotation = Quaternion.Euler(0, 0, 0);
			switchButton.transform.localRotation = Quaternion.Euler(0, 0, 0);

			buttons[0].transform.localPosition = new Vector3(-324.76f, 147, -1);
			buttons[1].transform.localPosition = new Vector3(-324.76f, 5, -1);
			buttons[2].transform.localPosition = new Vector3(-324.76f, -140, -1);
			buttons[3].transform.localPosition = new Vector3(-129.4f, 147, -1);
			buttons[4].transform.localPosition = new Vector3(-129.4f, 5, -1);
			buttons[5].transform.localPosition = new Vector3(-129.4f, -140, -1);

			stampButtons[0].transform.localPosition = new Vector3(-324.76f, 147, -1);
			stampButtons[1].transform.localPosition = new Vector3(-324.76f, 5, -1);
			stampButtons[2].transform.localPosition = new Vector3(-324.76f, -140, -1);
			stampButtons[3].transform.localPosition = new Vector3(-129.4f, 147, -1);
			stampButtons[4].transform.localPosition = new Vector3(-129.4f, 5, -1);
			stampButtons[5].transform.localPosition = new Vector3(-129.4f, -140, -1);
		} else {
			basePosition = new Vector3(-14.5f, 227f, -20);
			transform.localPosition = basePosition;

			if (useEx2d) {
				bgSpriteBorder.scale = new Vector2(-1, 1);
				this.bgCollider.center = new Vector3(Mathf.Abs(this.bgCollider.center.x), this.bgCollider.center.y, this.bgCollider.center.z);
			} else {
				bg.transform.localScale = new Vector3(-1, 1, 1);
			}

			endX = -425;

			menuButton.transform.localPosition = new Vector3(-25, 170, -1);
			switchButton.transform.localPosition = new Vector3(-26, 25, -1);
			if (useEx2d) {
				menuButtonSprite.scale = new Vector2(1, 1);
				menuIcon.transform.localPosition = new Vector3(Mathf.Abs(menuIcon.transform.localPosition.x), menuIcon.transform.localPosition.y, menuIcon.transform.localPosition.z);
			} else {
				menuButton.transform.localScale = new Vector3(1, 1, 1);
			}
			menuButton.transform.localRotation = Quaternion.Euler(0, 0, 0);
			switchButton.transform.localRotation = Quaternion.Euler(0, 0, 0);

			buttons[0].transform.localPosition = new Vector3(125.3852f, 147, -1);
			buttons[1].transform.localPosition = new Vector3(125.3852f, 5, -1);
			buttons[2].transform.localPosition = new Vector3(125.3852f, -140, -1);
			buttons[3].transform.localPosition = new Vector3(329.4995f, 147, -1);
			buttons[4].transform.localPosition = new Vector3(329.4995f, 5, -1);
			buttons[5].transform.localPosition = new Vector3(329.4995f, -140, -1);

			stampButtons[0].transform.localPosition = new Vector3(125.3852f, 147, -1);
			stampButtons[1].transform.localPosition = new Vector3(125.3852f, 5, -1);
			stampButtons[2].transform.localPosition = new Vector3(125.3852f, -140, -1);
			stampButtons[3].transform.localPosition = new Vector3(329.4995f, 147, -1);
			stampButtons[4].transform.localPosition = new Vector3(329.4995f, 5, -1);
			stampButtons[5].transform.localPosition = new Vector3(329.4995f, -140, -1);
		}

		// As in Close, the dialogs go back to x 0 because the menu is reset to closed.
		if (Singleton<StampManager>.I.CAN_USE_STAMP) {
			if (Singleton<UIManager>.I.CommonUI.CoopContinueDialog != null) {
				if (!iTween.IsRunningByName(Singleton<UIManager>.I.CommonUI.CoopContinueDialog.gameObject, "OpenLineDialog1")) {
					Vector3 dialogBasePosition = Singleton<UIManager>.I.CommonUI.CoopContinueDialog.transform.localPosition;
					dialogBasePosition.x = 0;
					Singleton<UIManager>.I.CommonUI.CoopContinueDialog.Move(dialogBasePosition);
				}
			}
			if (Singleton<UIManager>.I.CommonUI.WaitForContinueDialog != null) {
				if (!iTween.IsRunningByName(Singleton<UIManager>.I.CommonUI.WaitForContinueDialog.gameObject, "OpenLineDialog1")) {
					Vector3 dialogBasePosition = Singleton<UIManager>.I.CommonUI.WaitForContinueDialog.transform.localPosition;
					dialogBasePosition.x = 0;
					Singleton<UIManager>.I.CommonUI.WaitForContinueDialog.Move(dialogBasePosition);
				}
			}
			if (Singleton<UIManager>.I.CommonUI.CoopRetireDialog != null) {
				if (!iTween.IsRunningByName(Singleton<UIManager>.I.CommonUI.CoopRetireDialog.gameObject, "OpenLineDialog1")) {
					Vector3 dialogBasePosition = Singleton<UIManager>.I.CommonUI.CoopRetireDialog.transform.localPosition;
					dialogBasePosition.x = 0;
					Singleton<UIManager>.I.CommonUI.CoopRetireDialog.Move(dialogBasePosition);
				}
			}
		}

		// The menu is marked closed at once; a tween still running on this object is not stopped
		// here.
		isOpen = false;
		isMoving = false;
		switchButton.SetActive(false);
	}

	/// <summary>
	/// True only after an open tween has completed, and false while moving.
	/// </summary>
	public bool GetIsOpen()
	{
		return isOpen;
	}

	/// <summary>
	/// Fills the first min(deck size, button count) buttons with textures and ids. A stamp without
	/// a texture hides its button, and buttons past the deck keep their previous state.
	/// </summary>
	public void SetStampButtons(StampData.DeckType type)
	{
		if (Singleton<StampManager>.IsValid()) {
			int[] myStampIds = Singleton<StampManager>.I.GetMyStampDeckIds(type);

			for (int i = 0; i < myStampIds.Length && i < stampButtons.Count; ++i) {
				Texture2D texture = Singleton<StampManager>.I.GetStampTexture(myStampIds[i]);
				if (null != texture) {
					stampButtons[i].GetComponent<UITexture>().mainTexture = texture;
					stampButtons[i].GetComponent<UI_StampButton>().stampId = myStampIds[i];
				} else {
					stampButtons[i].gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// A null list or null entries are skipped.
	/// </summary>
	private void SetStampButtonEnable(bool flag)
	{
		if (stampButtons != null) {
			for (int i = 0; i < stampButtons.Count; ++i) {
				if (stampButtons[i] != null) {
					stampButtons[i].setEnable(flag);
				}
			}
		}
	}

	public void SetMenuButtonRotation(float z)
	{
		menuButton.transform.localRotation = Quaternion.Euler(0, 0, z);
	}

	/// <summary>
	/// Re-enabling the menu clears the cooldown, ban and barrage record when stamps are usable, so
	/// stamps are ready at once; barrageTimer keeps running.
	/// </summary>
	void OnEnable()
	{
		if (Singleton<StampManager>.IsValid() && Singleton<StampManager>.I.CAN_USE_STAMP) {
			SetStampButtonEnable(true);

			isReadyStamp = true;
			stampRecastTimer = 0f;
			isStampBan = false;
			for (int i = 0; i < stampUseTimes.Length; ++i) {
				stampUseTimes[i] = 0;
			}
			barrageCount = 0;
		}
	}
}
