/*
 * Plays the result screen shown after an exploration ends, then hands off to a reward dialog.
 * Setup stores the rewards, builds the drop grid and loads the textures it needs; Open then runs
 * the OpenImp coroutine, which walks m_State through Rank, Love, Gold, Soul, Drop and Complete.
 * Each phase starts tweens and waits until a tween callback or a helper coroutine advances
 * m_State, while background taps call Skip to finish the current phase's tweens early. After the
 * phases, follow-up dialogs run one at a time, and the OK button leads to AllRewardProc and
 * finally the onClose callback.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_ExploreResult : UI_ResultGameTypeBase
{
	[SerializeField] UILabel m_LabelSoulAdd = null;

	[SerializeField] UILabel m_LabelGoldAdd = null;

	[SerializeField] GameObject m_PlaceCard = null;

	[SerializeField] GameObject m_WindowWon = null;

	[SerializeField] UILabel m_Title = null;

	[SerializeField] GameObject m_PlaceLove = null;

	[SerializeField] GameObject m_PlaceLabelLove = null;

	[SerializeField] GameObject m_PlaceGold = null;

	[SerializeField] GameObject m_PlaceSoul = null;

	[SerializeField] GameObject m_PlaceLabelReward = null;

	[SerializeField] GameObject m_PlaceRank = null;

	[SerializeField] GameObject m_PlaceLogo = null;

	[SerializeField] GameObject m_BtnOKObj = null;

	[SerializeField] GameObject m_EndButtons = null;

	[SerializeField] UI_ResultRewardDialog m_ResultRewardDialog = null;

	[SerializeField] List<UI_ResultLoveListItem> m_ResultLoveListItems = null;

	private ExploreCompleteModel.ExploreReward m_RetReward = new ExploreCompleteModel.ExploreReward ();

	private QuestCompleteModel.ResultReward m_ResultReward = new QuestCompleteModel.ResultReward ();

	private AssetsModel m_Assets = null;

	/// <summary>
	/// Counts update ticks shared by the gold and soul counters; the tick sound plays only on even
	/// counts, so it sounds on every second update.
	/// </summary>
	private int m_CountSE = 0;

	private Action m_OnClose;

	public List<QuestCompleteModel.UserCard> m_UserCards = new List<QuestCompleteModel.UserCard>();

	private List<UI_ResultDropItem.DropItemInfo> m_DropItemInfos = new List<UI_ResultDropItem.DropItemInfo>();

	private List<UI_ResultDropItem> m_ResultDropItems = new List<UI_ResultDropItem>();

	/// <summary>
	/// The drop grid is 8 columns wide and at least 3 rows tall, which is the area visible before
	/// the scroll view must move.
	/// </summary>
	private int m_DropItemColNum = 8;

	private int m_DropItemRowNum = 3;

	/// <summary>
	/// Slot spacing: each column steps 80 units right and each row 80 units down from the grid
	/// origin.
	/// </summary>
	private Vector3 m_DropItemMarginH = Vector3.right * 80;

	private Vector3 m_DropItemMarginV = Vector3.down * 80;

	private ExploreCompleteModel.Rank m_Rank;

	private GameObject m_RankLogoObj;

	private List<string> m_CharaImagePaths = new List<string>();

	/// <summary>
	/// Last value applied by moveScrollView, so that cumulative tween values can be turned into
	/// per-frame deltas.
	/// </summary>
	private float m_StartScrollDiff = 0;

	private List<string> m_GetAccessories = new List<string> ();

	/// <summary>
	/// Set at the start of each phase and advanced with ++, so the order of the State members is
	/// the order of the phases.
	/// </summary>
	public State m_State = State.Rank;

	/// <summary>
	/// Number of background taps; from the second tap on, every later phase is skipped as soon as
	/// it starts.
	/// </summary>
	private int m_SkipCount = 0;

	/// <summary>
	/// Indexed by the integer rank; a rank at or past the array's end falls back to the first
	/// entry.
	/// </summary>
	private static string[] RankPrefabNames = new string[] {
		"logo_explore_Failure",
		"logo_explore_Success",
		"logo_explore_GreatSuccess",
	};

	/// <summary>
	/// Kept in the same order as RankPrefabNames so that each logo prefab is paired with its sound.
	/// </summary>
	private static SoundManager.SE[] LogoSE = new SoundManager.SE[] {
		SoundManager.SE.explore_logo_fail,
		SoundManager.SE.explore_logo_success,
		SoundManager.SE.explore_logo_g_success,
	};

	public enum State
	{
		Rank,
		Love,
		Gold,
		Soul,
		Drop,
		Complete,
	}

	/// <summary>
	/// Must be called before Open: the fields set here are read by InitUI and LoadAssets, and
	/// onCompleteSetUp runs only after the textures are loaded, which OpenImp needs when it reads
	/// m_Assets.
	/// </summary>
	public void Setup (
		ExploreCompleteModel.ExploreReward exploreReward,
		List<QuestCompleteModel.UserCard> userCards,
		QuestCompleteModel.ResultReward resultReward,
		Action onCompleteSetUp,
		Action onClose,
		List<string> getAccessories = null
	)
	{
		m_OnClose = onClose;
		m_RetReward = exploreReward;
		m_UserCards = userCards;
		// The reward's raw rank number is cast to the Rank enum, which is then used as an index
		// into the logo tables.
		m_Rank = (ExploreCompleteModel.Rank)m_RetReward.rank;
		m_Title.text = Singleton<GlobalDataManager>.I.m_Player.currentExplore.name;
		m_GetAccessories = getAccessories;
		m_ResultReward = resultReward;

		// InitUI has to run before LoadAssets because it fills m_CharaImagePaths and
		// m_DropItemInfos, the lists LoadAssets requests.
		InitUI ();

		LoadAssets (delegate {
			if (onCompleteSetUp != null) {
				onCompleteSetUp ();
			}
		});
	}

	private void InitUI ()
	{
		//Common UI
		m_WindowWon.gameObject.SetActive (false);

		m_PlaceGold.gameObject.SetActive (false);

		m_PlaceSoul.gameObject.SetActive (false);

		m_PlaceLabelReward.gameObject.SetActive (false);

		m_PlaceLabelLove.gameObject.SetActive (false);

		// Adds one image path per user card, in the same order as m_UserCards; OpenImp relies on
		// that order to pair each card with its texture. A card missing from stock gets an empty
		// path.
		foreach (var card in m_UserCards) {
			var cardLinq = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where (c =>
				c.ucId == card.before.ucId
			);
			string imagePath = cardLinq.Count () <= 0 ? string.Empty : cardLinq.First ().GetImagePath (CardModel.Param.ImageKind.Bust);
			m_CharaImagePaths.Add (imagePath);
		}

		foreach (var listItem in m_ResultLoveListItems) {
			listItem.gameObject.SetActive (false);
		}

		//Drop
		SumupItemDrop ();

		SumupWeaponDrop ();
	}

	public void Open ()
	{
		StartCoroutine (OpenImp ());
	}

	/// <summary>
	/// Runs every phase in turn; each phase waits on frames until its tweens or callbacks change
	/// m_State or set a local flag, so a missing callback would leave the screen stuck in that
	/// phase.
	/// </summary>
	private IEnumerator OpenImp ()
	{
		const float EndWaitSeconds = 0.5f;

		List<Texture2D> charaImages = new List<Texture2D> ();
		foreach (var path in m_CharaImagePaths) {
			charaImages.Add (m_Assets.results [path].asset as Texture2D);
		}

		int displayCardCount = 0;
		int cardCount = 0;
		// Cards whose excludeFlag is 1 take no list slot but still advance cardCount, which keeps
		// charaImages[cardCount] matched to the right card.
		foreach (var ucard in m_UserCards) {
			var cardLinq = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where (c =>
				c.ucId == ucard.before.ucId
			);

			var card = cardLinq.First ();

			if (card.excludeFlag != 1) {
				m_ResultLoveListItems [displayCardCount].SetupCard (card, ucard, charaImages [cardCount]);
				displayCardCount++;
			}
			cardCount++;
		}

		// Slots not filled by a card are set to an empty state, up to four slots.
		for (int i = displayCardCount; i < 4; i++) {
			m_ResultLoveListItems [i].SetupNobody ();
		}

		foreach (var dropInfo in m_DropItemInfos) {
			dropInfo.texture = m_Assets.results [dropInfo.texturePath].asset as Texture2D;
		}

		//Rank
		m_State = State.Rank;
		m_PlaceRank.gameObject.SetActive (true);
		Singleton<SoundManager>.I.PlaySE (LogoSE.Length <= ((int)m_Rank) ? LogoSE [0].ToString () : LogoSE [(int)m_Rank].ToString (), false, 0f, false, false);
		string prefabName = RankPrefabNames.Length <= ((int)m_Rank) ? RankPrefabNames [0] : RankPrefabNames [(int)m_Rank];
		// The logo is parented under m_PlaceLogo at height 350 with a scale of 600, and the loop
		// waits until its Animation stops playing before moving from Rank to Love.
		m_RankLogoObj = Instantiate (Resources.Load ("Logo/Prefabs/" + prefabName)) as GameObject;
		m_RankLogoObj.transform.parent = m_PlaceLogo.transform;
		m_RankLogoObj.transform.localPosition = new Vector3 (0, 350, 0);
		m_RankLogoObj.transform.localScale = new Vector3 (600, 600, 600);
		var animation = m_RankLogoObj.GetComponent<Animation> ();
		while (animation.isPlaying) {
			yield return new WaitForEndOfFrame ();
		}
		m_State++;

		bool isSlideEnd = false;
		{
			const float moveTime = 0.25f;
			{
				const float delay1 = 0f;
				m_WindowWon.gameObject.SetActive (true);
				// ScaleFrom with y set to 0 makes the window grow vertically from flat to its set
				// scale in 0.25 seconds; the following loop waits for the oncomplete flag.
				iTween.ScaleFrom (m_WindowWon.gameObject, iTween.Hash (
					"y", 0f,
					"time", moveTime,
					"delay", delay1,
					"islocal", true,
					"easetype", iTween.EaseType.easeInSine,
					"oncomplete", (Action)(() => {
						isSlideEnd = true;
					})));
			}
		}
		while (!isSlideEnd) {
			yield return new WaitForEndOfFrame ();
		}

		//Love
		if (displayCardCount > 0) {
			const float moveTime = 0.25f;
			const float delay1 = 0f;
			m_PlaceLabelLove.gameObject.SetActive (true);
			iTween.ScaleFrom (m_PlaceLabelLove.gameObject, iTween.Hash (
				"x", 0f,
				"time", moveTime,
				"delay", delay1,
				"islocal", true,
				"easetype", iTween.EaseType.easeInSine
			));

			StartLoveEffect ();
		} else {
			yield return new WaitForEndOfFrame ();
			m_State++;
		}
		// If skip-all is already on, Skip runs for the Love phase as soon as it starts.
		SkipAuto ();

		// m_State is advanced out of Love at the end of StartLoveEffectImpl, after its dialogs
		// have closed.
		while (m_State == State.Love) {
			yield return new WaitForEndOfFrame ();
		}

		// Reward
		{
			// The counter starts at 1 and the tween's oncomplete drops it to 0, which ends the
			// wait below.
			var count = 1;
			{
				const float moveTime1 = 0.25f;
				{
					const float delay1 = 0f;
					m_PlaceLabelReward.gameObject.SetActive (true);
					iTween.ScaleFrom (m_PlaceLabelReward.gameObject, iTween.Hash (
						"x", 0f,
						"time", moveTime1,
						"delay", delay1,
						"islocal", true,
						"easetype", iTween.EaseType.easeInSine,
						"oncomplete", (Action<Vector3>)((v) => {
							count--;
						})));
				}
			}
			while (count > 0) {
				yield return new WaitForEndOfFrame ();
			}
		}

		// Gold
		{
			var count = 1;
			{
				const float moveTime = 0.25f;
				{
					const float delay1 = 0f;
					{
						var pos0 = m_PlaceGold.transform.localPosition;
						{
							// MoveFrom starts the panel 1280 units to the right and slides it back
							// to where it was; oncomplete restores pos0 exactly in case the tween
							// ended slightly off.
							var pos1 = m_PlaceGold.transform.localPosition + Vector3.right * 1280;
							m_PlaceGold.gameObject.SetActive (true);
							iTween.MoveFrom (m_PlaceGold.gameObject, iTween.Hash (
								"name", "gold_slidein",
								"position", pos1,
								"time", moveTime,
								"delay", delay1,
								"islocal", true,
								"easetype", iTween.EaseType.easeInSine,
								"oncomplete", (Action<Vector3>)((v) => {
									m_PlaceGold.transform.localPosition = pos0;
									count--;
								})));
						}
					}
				}
			}
			SkipAuto ();
			while (count > 0) {
				yield return new WaitForEndOfFrame ();
			}
		}

		int addGold = m_RetReward.getMoney;

		const float GoldAddAnimTime = 1f;

		// The tween value runs from 0 to 1 and is scaled by the total, so with 1500 gold a value
		// of 0.5 shows "750"; the "#,0" format adds group separators and drops decimals.
		Action<float> UpdateGoldView = val => {
			m_CountSE++;
			if (m_CountSE % 2 == 0) {
				Singleton<SoundManager>.I.Play (SoundManager.SE.count, false, 5f);
			}
			float showGold = addGold * val;
			m_LabelGoldAdd.text = showGold.ToString ("#,0");
		};

		// Forces the final total to be shown and moves the state from Gold to Soul, which releases
		// the wait loop below.
		Action CompleteGoldView = delegate {
			UpdateGoldView (1);
			m_State++;
		};

		iTween.ValueTo (gameObject, iTween.Hash (
			"name", "gold",
			"from", 0,
			"to", 1,
			"time", (addGold <= 0) ? 0.01f : GoldAddAnimTime,
			"onupdate", UpdateGoldView,
			"oncomplete", CompleteGoldView
		));

		SkipAuto ();
		while (m_State == State.Gold) {
			yield return new WaitForEndOfFrame ();
		}

		// Soul
		{
			var count = 1;
			{
				const float moveTime = 0.25f;
				{
					const float delay1 = 0f;
					{
						var pos0 = m_PlaceSoul.transform.localPosition;
						{
							var pos1 = m_PlaceSoul.transform.localPosition + Vector3.right * 1280;
							m_PlaceSoul.gameObject.SetActive (true);
							iTween.MoveFrom (m_PlaceSoul.gameObject, iTween.Hash (
								"name", "soul_slidein",
								"position", pos1,
								"time", moveTime,
								"delay", delay1,
								"islocal", true,
								"easetype", iTween.EaseType.easeInSine,
								"oncomplete", (Action<Vector3>)((v) => {
									m_PlaceSoul.transform.localPosition = pos0;
									count--;
								})));
						}
					}
				}
			}

			// Waits one frame after starting the slide before checking for skip-all.
			yield return new WaitForEndOfFrame ();

			SkipAuto ();
			while (count > 0) {
				yield return new WaitForEndOfFrame ();
			}
		}

		int addSoul = m_RetReward.getSoul;

		const float SoulAddAnimTime = 1;

		Action<float> UpdateSoulView = val => {
			m_CountSE++;
			if (m_CountSE % 2 == 0) {
				Singleton<SoundManager>.I.Play (SoundManager.SE.count, false, 5f);
			}
			float showSoul = addSoul * val;
			m_LabelSoulAdd.text = showSoul.ToString ("#,0");
		};

		// Shows the full soul total and moves the state from Soul to Drop.
		Action CompleteSoulView = delegate {
			UpdateSoulView (1);
			m_State++;
		};

		iTween.ValueTo (gameObject, iTween.Hash (
			"name", "soul",
			"from", 0,
			"to", 1,
			"time", (addSoul <= 0) ? 0.01f : SoulAddAnimTime,
			"onupdate", UpdateSoulView,
			"oncomplete", CompleteSoulView
		));

		SkipAuto ();
		while (m_State == State.Soul) {
			yield return new WaitForEndOfFrame ();
		}

		// Drop
		int dropCount = 0;

		// Opens one drop slot after a delay of 0.1 seconds per index, so item 0 opens at 0.1
		// seconds and item 5 at 0.6 seconds, each with a tick sound.
		Action<int, UI_ResultDropItem, UI_ResultDropItem.DropItemInfo> DropEffect = (frameIndex, uiDropItem, dropItemInfo) => {
			dropCount++;
			const float AnimTime = 0.1f;
			Action onComplete = delegate {
				uiDropItem.Open (dropItemInfo);
				Singleton<SoundManager>.I.Play (SoundManager.SE.count, false, -5f);
				// After the last opening, a 0.25 second pause plays the item jingle and moves the
				// state from Drop to Complete.
				if ((--dropCount) <= 0) {
					iTween.ValueTo (gameObject, iTween.Hash (
						"name", "drop_after",
						"from", 0,
						"to", 1,
						"time", 0.25f,
						"onupdate", "",
						"oncomplete", (Action)(() => {
							Singleton<SoundManager>.I.Play (SoundManager.JINGLE.Result_itemget, false);
							m_State++;
						})
					));
				}
			};

			iTween.ValueTo (gameObject, iTween.Hash (
				"name", "drop",
				"from", 0,
				"to", 1,
				"time", AnimTime,
				"delay", (float)(AnimTime * frameIndex),
				"onupdate", "",
				"oncomplete", onComplete
			));

			Action onComplete2 = delegate {
				enableColliderPlaceCard ();
			};
			// Only for the final item, a second tween with the same timing turns on the
			// BoxCollider of each slot's ItemBG child, so the slots become touchable once every
			// item has opened.
			if (Mathf.Min (m_DropItemInfos.Count, m_ResultDropItems.Count) == frameIndex + 1) {
				iTween.ValueTo (gameObject, iTween.Hash (
					"name", "drop",
					"from", 0,
					"to", 1,
					"time", AnimTime,
					"delay", (float)(AnimTime * frameIndex),
					"onupdate", "",
					"oncomplete", onComplete2
				));
			}
		};

		// Scrolls the grid as items past the visible 24 open. With 30 items, overMaxItemNum is 6
		// and rowNum is 0, so one scroll of 77 units starts at 2.4 seconds; with 40 items, rowNum
		// is 2 and scrolls start at 2.4, 3.2 and 4.0 seconds.
		Action<int> DropScrollViewEffect = frameIndex => {
			const float AnimTime = 0.1f;
			int showMaxItemNum = m_DropItemRowNum * m_DropItemColNum;
			int overMaxItemNum = 0;
			int rowNum = 0;
			float defFrameTime = AnimTime * showMaxItemNum;
			float delayTime = AnimTime * m_DropItemColNum;
			float scrollVal = 77;
			if (showMaxItemNum <= frameIndex) {
				overMaxItemNum = frameIndex - showMaxItemNum;
				rowNum = overMaxItemNum / m_DropItemColNum;
			}

			Action onComplete2 = delegate {
				m_StartScrollDiff = 0;
				// Any scroll still running is completed before the next one starts, and
				// m_StartScrollDiff is reset so the new tween's values begin from zero.
				if (iTween.IsRunningByName (gameObject, "drop_scrollViewMove")) {
					iTween.StopAndCompleteByName (gameObject, "drop_scrollViewMove");
				}
				iTween.ValueTo (gameObject, iTween.Hash (
					"name", "drop_scrollViewMove",
					"from", 0f,
					"to", scrollVal,
					"time", 0.3f,
					"onupdate", "moveScrollView"
				));
			};

			if (showMaxItemNum < frameIndex) {
				for (var i = 0; i <= rowNum; i++) {
					iTween.ValueTo (gameObject, iTween.Hash (
						"name", "drop_scrollView",
						"from", 0,
						"to", 1,
						"time", AnimTime,
						"delay", (float)(defFrameTime + (i * delayTime)),
						"onupdate", "",
						"oncomplete", onComplete2
					));
				}
			}
		};

		// Only as many items are animated as there are both infos and slots.
		int countDropEffect = Mathf.Min (m_DropItemInfos.Count, m_ResultDropItems.Count);
		for (int i = 0; i < countDropEffect; i++) {
			DropEffect (i, m_ResultDropItems [i], m_DropItemInfos [i]);
		}
		DropScrollViewEffect (countDropEffect);
		// With nothing to drop, no tween would advance the state, so it is advanced here.
		if (countDropEffect <= 0) {
			m_State++;
		}
		while (m_State == State.Drop) {
			yield return new WaitForEndOfFrame ();
		}

		// After a half-second pause, the accessory, ornament, notice and stamp dialogs run in that
		// order, each waiting for the one before to close, and only then is the OK button shown.
		yield return new WaitForSeconds (EndWaitSeconds);

		yield return StartCoroutine (ShowDropAccessoryDialog ());

		yield return StartCoroutine (ShowDropOrnamentDialog ());

		yield return StartCoroutine (ShowNoticeDialog ());

		yield return StartCoroutine (ShowGetStampDialog ());

		m_BtnOKObj.SetActive (true);
	}

	private IEnumerator ShowNoticeDialog ()
	{
		if (m_ResultReward == null) {
			yield break;
		}
		// Type 0 means no notice. Type 1 shows a fixed message and type 2 shows the message sent
		// with the reward; any other nonzero type opens the dialog with an empty message.
		int messageType = m_ResultReward.messageType;
		if (messageType == 0) {
			yield break;
		}

		string message = string.Empty;

		switch (m_ResultReward.messageType) {
		case 1:
			message = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.ERR_EXPLORE_HAVE_ALREADY);
			break;
		case 2:
			message = m_ResultReward.message;
			break;
		}

		bool bClose = false;
		Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.OK, message, delegate(Dialog.Result ret) {
			bClose = true;
		}, false);

		while (!bClose) {
			yield return new WaitForEndOfFrame ();
		}
	}

	/// <summary>
	/// The tween supplies cumulative values, which are turned into deltas: values 0, 30 and then 77
	/// move the scroll view by 30 and then by 47.
	/// </summary>
	public void moveScrollView (float moveVal)
	{
		float moveSize = moveVal - m_StartScrollDiff;
		m_StartScrollDiff += moveSize;
		m_PlaceCard.GetComponent<UIScrollView> ().MoveRelative (new Vector3 (0, moveSize, 0));
	}

	/// <summary>
	/// Called from the drop animation once the last item's timing is reached; every slot is
	/// expected to have an ItemBG child with a BoxCollider.
	/// </summary>
	public void enableColliderPlaceCard ()
	{
		foreach (var droppedItem in m_ResultDropItems) {
			Transform ItemBG = droppedItem.transform.FindChild ("ItemBG");
			ItemBG.gameObject.GetComponent<BoxCollider> ().enabled = true;
		}
	}

	private IEnumerator ShowDropAccessoryDialog ()
	{
		if ((m_GetAccessories == null) || (m_GetAccessories.Count == 0)) {
			yield break;
		}

		// Each accessory id is looked up in the player's stock by uaId; ids not found are skipped,
		// and the rest each get a dialog in turn.
		foreach (var name in m_GetAccessories) {
			AccessoryModel.Param accessory = null;
			foreach (var temp in Singleton<GlobalDataManager>.I.m_Player.stockAccessories) {
				if (temp.uaId == name) {
					accessory = temp;
					break;
				}
			}
			if (accessory == null) {
				continue;
			}

			bool bClosed = false;

			GameObject dialogObj = Instantiate (Resources.Load ("UI/Prefabs/UI_ResultAccessoryDialog")) as GameObject;
			UI_ResultAccessoryDialog dialog = dialogObj.GetComponent<UI_ResultAccessoryDialog> ();
			dialog.transform.parent = transform;
			dialog.transform.localPosition = Vector3.zero;
			dialog.transform.localScale = Vector3.one;
			void OnClose ()
			{
				bClosed = true;
			}

			dialog.Open (accessory, OnClose);

			// The dialog and its children are moved to the SystemGUI layer after it is opened.
			Util.SetLayerInChildren (dialogObj.transform, "SystemGUI");

			while (!bClosed) {
				yield return new WaitForEndOfFrame ();
			}

			// The dialog is destroyed after it closes, and one frame passes before the next
			// accessory's dialog is created.
			Destroy (dialogObj);
			yield return 0;
		}
	}

	/// <summary>
	/// Requests drop textures and character images together; the delegate stores the loaded set in
	/// m_Assets, which OpenImp reads by path.
	/// </summary>
	void LoadAssets (Action onComplete)
	{
		var resources = new List<string> ();

		resources.AddRange (m_DropItemInfos.Select (i => i.texturePath));
		resources.AddRange (m_CharaImagePaths);

		Singleton<ResourceManager>.I.LoadAsyncRequest (
			resources, this,
			delegate(AssetsModel retAssets) {
				m_Assets = retAssets;

				if (onComplete != null) {
					onComplete ();
				}
			},
			true, false, true);
	}

	private void SumupItemDrop ()
	{
		List<int> itemIds = m_RetReward.getItems;

		// Groups repeated item ids into one entry with a count, so ids [3, 3, 7] give one entry
		// for item 3 with num 2 and one for item 7 with num 1.
		IEnumerable<IGrouping<int, int>> grouping = itemIds.GroupBy (i => i);

		var sum = grouping.Select (g => new {
			iId = g.Key,
			num = g.Count ()
		});

		foreach (var s in sum) {
			var imagePath = ItemModel.GetImagePath (s.iId);

			var dropItemInfo = new UI_ResultDropItem.DropItemInfo ();
			dropItemInfo.texturePath = imagePath;
			dropItemInfo.num = s.num;
			dropItemInfo.type = UI_ResultDropItem.DropItemInfo.Type.Item;

			m_DropItemInfos.Add (dropItemInfo);
		}

		// Any existing slots are destroyed and the grid is rebuilt from scratch.
		foreach (var dropItem in m_ResultDropItems) {
			Destroy (dropItem.gameObject);
		}
		m_ResultDropItems.Clear ();
		// Rows are rounded up and kept at least 3: 10 entries give 10/8 = 1 row plus 1 for the
		// remainder, so 2, raised to 3 for 24 slots; 30 entries give 4 rows and 32 slots.
		int rowNum = m_DropItemInfos.Count / m_DropItemColNum;
		if ((m_DropItemInfos.Count % m_DropItemColNum) >= 1) {
			rowNum++;
		}
		rowNum = Mathf.Max (rowNum, m_DropItemRowNum);
		for (int rowIndex = 0; rowIndex < rowNum; rowIndex++) {
			for (int colIndex = 0; colIndex < m_DropItemColNum; colIndex++) {
				GameObject resultItemObj = Instantiate (Resources.Load ("UI/Prefabs/UI_ResultDropItem")) as GameObject;
				resultItemObj.transform.parent = m_PlaceCard.transform;
				resultItemObj.transform.localScale = Vector3.one;
				resultItemObj.transform.localPosition = m_DropItemMarginV * rowIndex + m_DropItemMarginH * colIndex;
				UI_ResultDropItem resultItem = resultItemObj.GetComponent<UI_ResultDropItem> ();
				m_ResultDropItems.Add (resultItem);
			}
		}
		// Resets the scroll view after the slots are added.
		m_PlaceCard.GetComponent<UIScrollView> ().ResetPosition ();
	}

	private void SumupWeaponDrop ()
	{
		var getWeapons = m_RetReward.getWeapons;
		// Each weapon id is matched to the player's stock by comparing wId as text; a weapon not
		// in stock gets an empty texture path and no model data.
		foreach (string weapon in getWeapons) {
			IEnumerable<WeaponModel.Param> linq = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Where (w => w.wId.ToString () == weapon);
			string imagePath = (linq.Count () <= 0) ? string.Empty : linq.First ().GetImagePath ();
			WeaponModel.Param weaponModelParam = (linq.Count () <= 0) ? null : linq.First ();

			var dropItemInfo = new UI_ResultDropItem.DropItemInfo ();
			dropItemInfo.texturePath = imagePath;
			dropItemInfo.num = 1;
			dropItemInfo.type = UI_ResultDropItem.DropItemInfo.Type.Weapon;
			dropItemInfo.weaponModelParam = weaponModelParam;

			m_DropItemInfos.Add (dropItemInfo);
		}
	}

	private IEnumerator ShowDropOrnamentDialog ()
	{
		List<int> getOrnaments = m_RetReward.getOrnaments;
		if (getOrnaments == null || getOrnaments.Count == 0) {
			yield break;
		}

		// The building master data for the ornaments is loaded before buildingMaster is indexed by
		// id below.
		yield return StartCoroutine (TownManager.LoadBuildingMaster (getOrnaments, this, null));

		List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> messageInfos = new List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> ();
		foreach (int buildingId in getOrnaments) {
			BuildingModel.Param buildingMaster = Singleton<GlobalDataManager>.I.buildingMaster [buildingId];
			// Each ornament is shown with the model of its level-1 building info, and every
			// ornament goes into one shared dialog.
			BuildingModel.BuildingInfo buildingInfo = buildingMaster.cityBuildlingLevelMasterArr.Find (o => o.bLevel == 1);
			UI_ResultOpenBuildingListItem.OpenBuildingInfo minfo = new UI_ResultOpenBuildingListItem.OpenBuildingInfo ();
			minfo.message = string.Format (Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_NEW_KEEP_ORNAMENT), buildingMaster.name);
			minfo.modelId = buildingInfo.GetModelId (0);
			messageInfos.Add (minfo);
		}

		bool bClosed = false;

		GameObject dialogObj = Instantiate (Resources.Load("UI/Prefabs/UI_ResultOpenBuildingDialog")) as GameObject;
		UI_ResultOpenBuildingDialog dialog = dialogObj.GetComponent<UI_ResultOpenBuildingDialog> ();
		dialog.transform.parent = transform;
		dialog.transform.localPosition = Vector3.zero;
		dialog.transform.localScale = Vector3.one;
		dialog.Open (messageInfos, () => {
			bClosed = true;
		});

		Util.SetLayerInChildren (dialogObj.transform, "SystemGUI");

		while (!bClosed) {
			yield return new WaitForEndOfFrame ();
		}

		Destroy (dialogObj);
	}

	/// <summary>
	/// Shows the stamp dialog only when the reward, its quest rewards and a non-empty stamp list
	/// are all present; otherwise it ends at once.
	/// </summary>
	private IEnumerator ShowGetStampDialog ()
	{
		if (m_ResultReward == null) {
			yield break;
		}
		if (m_ResultReward.questRewards == null) {
			yield break;
		}
		List<StampModel.StampReceiveParam> getStamps = m_ResultReward.questRewards.getStamps;
		if ((getStamps == null) || (getStamps.Count == 0)) {
			yield break;
		}
		yield return StartCoroutine (ShowGetStamp (getStamps));
	}

	private void StartLoveEffect ()
	{
		StartCoroutine (StartLoveEffectImpl ());
	}

	/// <summary>
	/// Slides all four love slots in, waits for them, opens every slot that has a card, then shows
	/// the bond and level-cap dialogs before moving the state from Love to Gold.
	/// </summary>
	private IEnumerator StartLoveEffectImpl ()
	{
		int slideCount = 0;

		// slideCount goes up before the delay is computed, so slots 0 to 3 start at 0.1, 0.2, 0.3
		// and 0.4 seconds; each slot starts 860 units to the right and ends back at its set
		// position.
		Action<int> conv = itemIndex => {
			slideCount++;
			m_ResultLoveListItems [itemIndex].gameObject.SetActive (true);
			const float moveTime = 0.25f;
			const float delayUnit = 0.1f;
			Vector3 pos0 = m_ResultLoveListItems [itemIndex].transform.localPosition + Vector3.right * 860;
			Vector3 pos1 = m_ResultLoveListItems [itemIndex].transform.localPosition;
			Action endProc = delegate {
				slideCount--;
				m_ResultLoveListItems [itemIndex].transform.localPosition = pos1;
			};
			Action moveStart = delegate {
				Singleton<SoundManager>.I.Play (SoundManager.SE.result_slide_card, false, 0f);
			};
			iTween.MoveFrom (m_ResultLoveListItems [itemIndex].gameObject, iTween.Hash (
				"name", "loveslidein",
				"position", pos0,
				"time", moveTime,
				"delay", (float)(delayUnit * slideCount),
				"islocal", true,
				"easetype", iTween.EaseType.easeInSine,
				"onstart", moveStart,
				"oncomplete", endProc
			));
		};

		for (int i = 0; i < 4; i++) {
			conv (i);
		}
		SkipAuto ();

		while (slideCount > 0) {
			yield return new WaitForEndOfFrame ();
		}

		var count = 0;

		Action onComplete = delegate {
			count--;
		};

		string message = string.Empty;

		// Each opened slot adds one to count and its onComplete callback removes one; each card
		// whose love level went up adds its name to the message.
		foreach (var listItem in m_ResultLoveListItems) {
			if (!listItem.IsSetCard ()) {
				continue;
			}
			count++;

			if (listItem.m_UserCard.after.loveLevel > listItem.m_UserCard.before.loveLevel) {
				message += string.Format (Singleton<MessageManager>.I.GetMessage (Message.Common_msg.RESULT_FRIENDLY_NAME), listItem.m_Card.name);
			}

			listItem.Open (onComplete);
		}

		SkipAuto ();

		while (count > 0) {
			yield return new WaitForEndOfFrame ();
		}

		if (!string.IsNullOrEmpty (message)) {

			bool bClose = false;
			message += Singleton<MessageManager>.I.GetMessage (Message.Common_msg.RESULT_MORE_FRIENDLY);
			// The closing suggestion line depends on whether the tutorial has enabled the town.
			if (Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTown ()) {
				message += Singleton<MessageManager>.I.GetMessage (Message.Common_msg.RESULT_SUGGEST_TOWN);
			} else {
				message += Singleton<MessageManager>.I.GetMessage (Message.Common_msg.RESULT_SUGGEST_TOWN_INTUTORIAL);
			}
			Singleton<SoundManager>.I.Play (SoundManager.JINGLE.Levelup_love, false);
			Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.OK, message, delegate(Dialog.Result ret) {
				bClose = true;
			}, false);

			while (!bClose) {
				yield return new WaitForEndOfFrame ();
			}
		}

		yield return StartCoroutine (ShowLv100UnlockedIfNeed ());

		m_State++;
	}

	/// <summary>
	/// Lists each shown card whose level cap was unlocked and shows one dialog for all of them;
	/// nothing is shown if there are none.
	/// </summary>
	private IEnumerator ShowLv100UnlockedIfNeed ()
	{
		string message = string.Empty;
		foreach (var listItem in m_ResultLoveListItems) {
			if (listItem.IsSetCard () && listItem.m_UserCard.lvMaxUnlocked) {
				message += string.Format (Singleton<MessageManager>.I.GetMessage (Message.Common_msg.RESULT_FRIENDLY_NAME), listItem.m_Card.name);
			}
		}

		if (!string.IsNullOrEmpty (message)) {
			message += Singleton<MessageManager>.I.GetMessage (Message.Common_msg.RESULT_LV100_UNLOCK);

			bool bClose = false;
			Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.OK, message, delegate(Dialog.Result ret) {
				bClose = true;
			}, false);

			while (!bClose) {
				yield return null;
			}
		}
	}

	/// <summary>
	/// Finishes the current phase at once. Gold and Soul complete both the slide and the counter
	/// tween, so their oncomplete callbacks still advance the state; Drop completes the item
	/// openings but stops the scroll tweens without completing them; Love ends the slides and skips
	/// each slot.
	/// </summary>
	private void Skip ()
	{
		switch (m_State) {
		case State.Gold:
			iTween.StopAndCompleteByName (m_PlaceGold.gameObject, "gold_slidein");
			iTween.StopAndCompleteByName (gameObject, "gold");
			break;
		case State.Soul:
			iTween.StopAndCompleteByName (m_PlaceSoul.gameObject, "soul_slidein");
			iTween.StopAndCompleteByName (gameObject, "soul");
			break;
		case State.Drop:
			iTween.StopAndCompleteByName (gameObject, "drop");
			iTween.StopByName (gameObject, "drop_scrollView");
			iTween.StopByName (gameObject, "drop_scrollViewMove");
			break;
		case State.Love:
			foreach (var listItem in m_ResultLoveListItems) {
				iTween.StopAndCompleteByName (listItem.gameObject, "loveslidein");
				listItem.Skip ();
			}
			break;
		}
	}

	private void SkipAuto ()
	{
		if (IsSkipAll ()) {
			Skip ();
		}
	}

	private void ResetSkip ()
	{
		m_SkipCount = 0;
	}

	/// <summary>
	/// True from the second background tap, which makes SkipAuto skip each later phase as it
	/// begins.
	/// </summary>
	private bool IsSkipAll ()
	{
		return (m_SkipCount > 1);
	}

	/// <summary>
	/// Handles buttons by GameObject name. OK hides itself and runs the reward flow before calling
	/// the close callback, and the background button counts a tap and skips the current phase.
	/// </summary>
	public void OnButton (GameObject buttonObj)
	{
		switch (buttonObj.name) {
		case "Button OK":
			m_BtnOKObj.SetActive (false);

			AllRewardProc ((isRetry) => {
				m_OnClose ();
			});
			break;
		case "Button Player Next":
			{
				m_EndButtons.SetActive (false);
				m_ResultRewardDialog.Close (false, false);
			}
			break;
		case "Button (BG)":
			{
				m_SkipCount++;
				Skip ();
			}
			break;
		}
	}

	/// <summary>
	/// With no result reward, onComplete runs at once with true. Otherwise the reward dialog calls
	/// back three times: to slide the rank and result windows 860 units left, to pop in the end
	/// buttons from zero scale, and to pass isRetry on to onComplete.
	/// </summary>
	private void AllRewardProc (Action<bool> onComplete)
	{
		void OnCompleteLoveProcess ()
		{
			float endAnim = 0.25f;
			iTween.MoveTo (m_PlaceRank.gameObject, iTween.Hash (
				"position", m_PlaceRank.transform.localPosition + Vector3.left * 860,
				"time", endAnim,
				"islocal", true
			));
			iTween.MoveTo (m_WindowWon.gameObject, iTween.Hash (
				"position", m_WindowWon.transform.localPosition + Vector3.left * 860,
				"time", endAnim,
				"islocal", true
			));
		}

		void OnCompleteRewardProcess ()
		{
			m_EndButtons.SetActive (true);
			m_EndButtons.transform.localScale = Vector3.zero;
			iTween.ScaleTo (m_EndButtons, iTween.Hash (
				"scale", Vector3.one,
				"time", 0.25f,
				"islocal", true,
				"easetype", iTween.EaseType.easeInSine
			));
		}

		void OnButtonRewardProcess (bool isRetry, bool isQuest, int questId)
		{
			Util.SafeInvoke (onComplete, isRetry);
		}

		if (m_ResultReward == null) {
			onComplete (true);
			return;
		}

		m_ResultRewardDialog.Open (m_ResultReward, OnCompleteLoveProcess, OnCompleteRewardProcess, OnButtonRewardProcess);
	}
}
