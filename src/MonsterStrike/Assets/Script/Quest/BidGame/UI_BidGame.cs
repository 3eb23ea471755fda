/*
 * Runs the bid game screen: Open keeps the caller's callback and asks the server for the game
 * state, and only after that reply does it build the unit panel, batch-load textures and fill
 * either the in-progress or the finished layout. Steps after loading run through a queue of
 * bool-returning functions that Update polls once per frame, so a wait for fade-in or an animation
 * just returns false until it is done. The opener's callback fires from that queue, not from Open.
 * Closing and challenging first check whether the game has expired, and a challenge sends a
 * quest-generate request whose error codes each lead to a dialog or a scene change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Message;

public class UI_BidGame : UIController
{
	[SerializeField]
	private Transform m_anchor;
	[SerializeField]
	private Transform m_questAnchor;
	[SerializeField]
	private Transform m_nextchanceRoot;
	[SerializeField]
	private Renderer m_bgImage;
	[SerializeField]
	private UITexture m_finImage;
	[SerializeField]
	private UILabel m_locationName;
	[SerializeField]
	private UILabel m_currentReward;
	[SerializeField]
	private UILabel m_nextReward;
	[SerializeField]
	private UILabel m_nextRewardCaption;
	[SerializeField]
	private UILabel m_nextRewardRate;
	[SerializeField]
	private UILabel m_challengeName;
	[SerializeField]
	private UILabel m_enemyLevel;
	[SerializeField]
	private UILabel m_questRestrict;
	[SerializeField]
	private UILabel[] m_questHandicaps;
	[SerializeField]
	private UIGrid m_monsterGrid;
	[SerializeField]
	private UISprite[] m_dangerIcons;
	[SerializeField]
	private UIButton m_tradeButton;
	[SerializeField]
	private UIButton m_helpButton;
	[SerializeField]
	private UIButton m_resetButton;
	[SerializeField]
	private UITweener m_resetAnimation;
	[SerializeField]
	private UITexture m_dummyButton;
	[SerializeField]
	private DifficultyIcon[] m_difficulityIcons;
	[SerializeField]
	private UITexture[] m_dynamicTextures;
	private UI_UnitComponents m_unitComponents;
	private UI_TradeShop m_tradeShop;
	private GameObject m_nextchancePrefab;
	private Animation m_nextchanceAnimation;
	/// <summary>
	/// Filled by the Top request before CompleteRequest runs; many methods here read it, so none of
	/// them may run before that request succeeds.
	/// </summary>
	private GambleQuestModel.Top.Param m_topParam;
	private QuestModel.Param m_quest;
	private LocationModel.Param m_location;
	private Action<bool> m_onComplete;
	/// <summary>
	/// Update runs the head entry each frame until it returns true; an entry may enqueue further
	/// steps, which land behind everything already queued.
	/// </summary>
	private Queue<Func<bool>> m_queuedSequences = new Queue<Func<bool>>();
	private static readonly string bgImageAssetPath
		= BidGameHelper.GetImageAssetPath("gambling_bg");
	private static readonly string bgImage2AssetPath
		= BidGameHelper.GetImageAssetPath("gambling_bg_2");
	private static readonly string finImageAssetPath
		= BidGameHelper.GetImageAssetPath("gambling_congratu");
	private static readonly string finImage2AssetPath
		= BidGameHelper.GetImageAssetPath("gambling_congratu_02");
	private static readonly string iconImageAssetPath
		= BidGameHelper.GetImageAssetPath("gambling_item_gold");
	private static readonly string tradeButtonImageAssetPath
		= BidGameHelper.GetImageAssetPath("gambling_item_gold_btn");
	private static readonly string resetButtonImageAssetPath
		= BidGameHelper.GetImageAssetPath("gambling_base_green");
	private static readonly string resetButton2ImageAssetPath
		= BidGameHelper.GetImageAssetPath("gambling_base_green_2");
	private static readonly string nextchancePrefabName
		= "Quest/BidGame/logo_Gambling_Nextchance";
	private static readonly string nextchanceJingleName
		= "dl_1904c_iv_se";
	/// <summary>
	/// SetupDynamicTexture indexes this in step with m_dynamicTextures, so that array must have no
	/// more entries than this one; repeated paths let several textures share one image.
	/// </summary>
	private static readonly string[] dynamicTextureAssetPaths = new string[] {
		resetButtonImageAssetPath, resetButtonImageAssetPath,
		resetButton2ImageAssetPath, tradeButtonImageAssetPath,
		iconImageAssetPath, iconImageAssetPath,
	};

	/// <summary>
	/// The screen is built only after the Top request succeeds, in CompleteRequest.
	/// </summary>
	public override void Open(Action<bool> onComplete)
	{
		m_onComplete = onComplete;
		m_quest = GlobalDataManager.I.m_CurrentQuest;
		m_location = GlobalDataManager.I.m_CurrentLocation;
		Request(CompleteRequest);
	}

	public override void Close()
	{
		if (m_unitComponents != null) {
			m_unitComponents.Close();
		}
	}
	
	/// <summary>
	/// At most one step finishes per frame, and a step that returns false blocks every step behind
	/// it until a later frame.
	/// </summary>
	void Update()
	{
		if (m_queuedSequences.Count > 0 && m_queuedSequences.Peek()()) {
			m_queuedSequences.Dequeue();
		}
	}

	private void Request(Action onComplete)
	{
		var sendParam = new GambleQuestModel.Top.SendParam();
		sendParam.questId = GlobalDataManager.I.m_CurrentQuest.questId;
		BidGameHelper.Request
			<GambleQuestModel.Top.SendParam, GambleQuestModel.Top>(
			GambleQuestModel.Top.URL, sendParam, (ret) => {
				m_topParam = ret.result;
				Util.SafeInvoke(onComplete);
			});
	}

	/// <summary>
	/// The server's restriction and monster list are copied onto m_quest, which
	/// RequestQuestGenerate and OnButtonMonster read later.
	/// </summary>
	private void CompleteRequest()
	{
		m_quest.restrict = m_topParam.questRestrict;
		m_quest.monsterData = m_topParam.monsterList;
		var openInfo =
			new UI_UnitComponents.OpenInfo();
		openInfo.events.onClose = OnCloseUnitComponents;
		openInfo.events.onChallenge = OnChallengeUnitComponents;
		openInfo.events.onStartEdit = OnStartEditUnitComponents;
		openInfo.events.onStopEdit = OnStopEditUnitComponents;
		openInfo.predicates.challenge = ChallengePredicateUnitComponents;
		m_unitComponents = UI_Util.CreateUI<UI_UnitComponents>(transform);
		m_unitComponents.Open(openInfo);
		// The queue only starts once this callback enqueues SetupAnimationSequence, so the
		// opener's callback also waits for loading; SetupFin and SetupDynamicTexture then Load the
		// same paths listed by GetAssetPaths.
		ResourceManager.I.LoadAsyncRequest(GetAssetPaths(),
			ResourceManager.I, (assets) => {
				AssetModel asset;
				if (assets.results.TryGetValue(GetBgImageAssetPath(),
					out asset)) {
					m_bgImage.material.mainTexture = asset.asset as Texture;
				}
				SetupDynamicTexture();
				SetupResetButton();
				if (m_topParam.gambleInfo.isFinished) {
					SetupFin();
				} else {
					SetupUi();
				}
				// Uses the portal BGM when the location has no BGM name.
				SoundManager.I.Play(!string.IsNullOrEmpty(m_location.bgm)
					? m_location.bgm : SoundManager.BGM.Portal.ToString(),
					true);
				m_queuedSequences.Enqueue(SetupAnimationSequence);
			}, true, false, true);
	}

	/// <summary>
	/// Lists what later code loads: the background, every dynamic texture path (duplicates
	/// included), the finish image only when finished, and the logo prefab and jingle only when
	/// status is 10, the same case in which SetupAnimationSequence instantiates the logo.
	/// </summary>
	private List<string> GetAssetPaths()
	{
		var assetPaths = new List<string>();
		assetPaths.Add(GetBgImageAssetPath());
		foreach (var path in dynamicTextureAssetPaths) {
			assetPaths.Add(path);
		}
		if (m_topParam.gambleInfo.isFinished) {
			assetPaths.Add(GetFinImageAssetPath());
		}
		if (m_topParam.gambleInfo.status == 10) {
			assetPaths.Add(AssetModel.Quest.GetLogoAssetPath(
				nextchancePrefabName));
			assetPaths.Add(AssetModel.Sound.GetAssetPath(
				nextchanceJingleName));
		}
		return assetPaths;
	}

	private string GetBgImageAssetPath()
	{
		return !m_topParam.gambleInfo.isFinished ? bgImageAssetPath
			: bgImage2AssetPath;
	}

	/// <summary>
	/// Status 41 selects the first congratulation image; any other status selects the second.
	/// </summary>
	private string GetFinImageAssetPath()
	{
		return m_topParam.gambleInfo.status != 41
			? finImage2AssetPath : finImageAssetPath;
	}

	/// <summary>
	/// Fills the in-progress layout; the rate label is written only when challengeCount is above 1,
	/// so otherwise it keeps whatever text it already had.
	/// </summary>
	private void SetupUi()
	{
		m_locationName.text = m_topParam.gambleInfo.name;
		m_currentReward.text = MessageManager.I.GetMessage(
			Common_msg.BIDGAME_REWARD,
			m_topParam.gambleInfo.currentReward);
		m_nextReward.text = MessageManager.I.GetMessage(
			Common_msg.BIDGAME_REWARD, m_topParam.gambleInfo.nextReward);
		m_nextRewardCaption.text = MessageManager.I.GetMessage(
			Common_msg.BIDGAME_NEXT_REWARD);
		m_challengeName.text = m_topParam.gambleInfo.challengeName;
		m_enemyLevel.text = MessageManager.I.GetMessage(
			Common_msg.CMN_LV) + m_topParam.enemyLevel;
		if (m_topParam.gambleInfo.challengeCount > 1) {
			m_nextRewardRate.text = MessageManager.I.GetMessage(
				Common_msg.BIDGAME_REWARD_RATE,
				m_topParam.gambleInfo.nextRewardRate);
		}
		if (m_topParam.questRestrict != null) {
			m_questRestrict.text = m_topParam.questRestrict.text;
		}
		// Only as many handicap texts are written as there are labels; any extra texts are
		// dropped.
		for (int i = 0, size = Util.Size(m_topParam.handicapTexts);
			i < size; i++) {
			if (Util.Within(m_questHandicaps, i)) {
				m_questHandicaps[i].text = m_topParam.handicapTexts[i];
			}
		}
		if (m_topParam.gambleInfo.isFinalChallenge) {
			m_challengeName.color = Color.yellow;
		}
		for (int i = 0, size = Util.Size(m_topParam.monsterList);
			i < size; i++) {
			var monsterInfo = m_topParam.monsterList[i];
			var monsterIcon = UI_Util.CreateUI<UI_MonsterIcon>(
				m_monsterGrid.transform);
			monsterIcon.SetMonsterInfo(monsterInfo)
				.SetTapEnable(true)
				.SetTapHandler(OnButtonMonsterIcon)
				.Setup();
			if (Util.Within(m_dangerIcons, i)) {
				// A danger icon shows only when its strongFlags entry exists and is exactly 1; a
				// missing entry hides it.
				var enable = Util.Within(m_topParam.strongFlags, i)
					&& m_topParam.strongFlags[i] == 1;
				m_dangerIcons[i].gameObject.SetActive(enable);
			}
		}
		m_monsterGrid.Reposition();
		// Needs at least four difficulties and five icon rows: rows 0 to 3 each light one icon for
		// their value, and row 4 lights a run of icons for the total, for example values 1, 2, 3,
		// 1 give 7.
		var sum = 0;
		for (int i = 0; i < 4; i++) {
			m_difficulityIcons[i].SetDifficulity(
				m_topParam.gambleInfo.difficulties[i], true);
			sum += m_topParam.gambleInfo.difficulties[i];
		}
		m_difficulityIcons[4].SetDifficulity(sum, false);
	}

	/// <summary>
	/// The finished layout hides the quest panel and shows the congratulation image, and the
	/// next-reward label is reused to show the current reward.
	/// </summary>
	private void SetupFin()
	{
		m_locationName.text = m_topParam.gambleInfo.name;
		m_nextReward.text = MessageManager.I.GetMessage(
			Common_msg.BIDGAME_REWARD, m_topParam.gambleInfo.currentReward);
		m_nextRewardCaption.text = MessageManager.I.GetMessage(
			Common_msg.BIDGAME_CURRENT_REWARD);
		m_finImage.mainTexture = ResourceManager.I.Load(GetFinImageAssetPath())
			as Texture;
		m_questAnchor.gameObject.SetActive(false);
		m_finImage.gameObject.SetActive(true);
	}

	private void SetupDynamicTexture()
	{
		for (int i = 0, size = Util.Size(m_dynamicTextures); i < size; i++) {
			m_dynamicTextures[i].mainTexture = ResourceManager.I.Load(
				dynamicTextureAssetPaths[i]) as Texture;
		}
	}

	/// <summary>
	/// Each flag goes straight to SetActive, so true shows the object: when finished the reset
	/// button and its animation show, when challengeCount is 1 only the dummy button shows, and
	/// otherwise only the reset button shows.
	/// </summary>
	private void SetupResetButton()
	{
		bool finHide = false, dummyHide = false, resetHide = false;
		if (m_topParam.gambleInfo.isFinished) {
			finHide = true;
			resetHide = true;
		} else if (m_topParam.gambleInfo.challengeCount == 1) {
			dummyHide = true;
		} else {
			resetHide = true;
		}
		m_dummyButton.gameObject.SetActive(dummyHide);
		m_resetButton.gameObject.SetActive(resetHide);
		m_resetAnimation.gameObject.SetActive(finHide);
	}

	/// <summary>
	/// Runs once and enqueues CompleteSetupSequence first, so the opener's callback fires on the
	/// next frame whatever path follows. An unread help page gets control, fade-in wait, then help;
	/// a status other than 10 gets control only; status 10 prepares the logo, then waits for
	/// fade-in, plays, waits for the end and gives control.
	/// </summary>
	private bool SetupAnimationSequence()
	{
		m_queuedSequences.Enqueue(CompleteSetupSequence);
		if (!GlobalDataManager.I.m_CommonSaveData.IsReadedUrl(
			GetHelpUrl())) {
			m_queuedSequences.Enqueue(AcceptUserControlSequence);
			m_queuedSequences.Enqueue(WaitForFadeInSequence);
			m_queuedSequences.Enqueue(OpenHelpSequence);
		} else if (m_topParam.gambleInfo.status != 10) {
			m_queuedSequences.Enqueue(AcceptUserControlSequence);
		} else {
			var prefab = ResourceManager.I.Load(
				AssetModel.Quest.GetLogoAssetPath(nextchancePrefabName));
			m_nextchancePrefab = Instantiate(prefab) as GameObject;
			m_nextchancePrefab.transform.SetParentAndReset(m_nextchanceRoot);
			m_nextchanceAnimation = m_nextchancePrefab
				.GetComponent<Animation>();
			if (m_nextchanceAnimation != null) {
				// Rewind, Sample and Stop hold the logo at its first frame so it stays still until
				// StartAnimationSequence plays it.
				m_nextchanceAnimation.Rewind();
				m_nextchanceAnimation.Sample();
				m_nextchanceAnimation.Stop();
			}
			m_queuedSequences.Enqueue(WaitForFadeInSequence);
			m_queuedSequences.Enqueue(StartAnimationSequence);
			m_queuedSequences.Enqueue(WaitForAnimationSequence);
			m_queuedSequences.Enqueue(AcceptUserControlSequence);
		}
		return true;
	}

	/// <summary>
	/// Clearing the callback makes it fire once; input stays blocked, with the collider sprite
	/// hidden, until AcceptUserControlSequence.
	/// </summary>
	private bool CompleteSetupSequence()
	{
		Util.SafeInvoke(m_onComplete, true);
		m_onComplete = null;
		UIManager.I.CommonUI.FrontalCollider = true;
		UIManager.I.CommonUI.FrontalColliderSpriteVisible = false;
		return true;
	}

	private bool WaitForFadeInSequence()
	{
		return !UIManager.I.CommonUI.FadeTexture.isActiveAndEnabled;
	}

	private bool StartAnimationSequence()
	{
		SoundManager.I.PlaySplitSE(nextchanceJingleName);
		if (m_nextchanceAnimation) {
			m_nextchanceAnimation.Play();
		}
		return true;
	}

	private bool WaitForAnimationSequence()
	{
		// Also true when the logo has no Animation component, so the queue cannot stall on it.
		return !m_nextchanceAnimation || !m_nextchanceAnimation.isPlaying;
	}

	private bool AcceptUserControlSequence()
	{
		UIManager.I.CommonUI.FrontalCollider = false;
		UIManager.I.CommonUI.FrontalColliderSpriteVisible = true;
		OutGameManager.I.Menu.OpenTopMenu();
		OutGameManager.I.Menu.OpenBottomMenu();
		// Enqueued here, the dialog comes after every step already queued, so in the help path it
		// follows OpenHelpSequence.
		m_queuedSequences.Enqueue(ShowDialogSequence);
		return true;
	}

	private bool ShowDialogSequence()
	{
		if (!string.IsNullOrEmpty(m_topParam.dialogText)) {
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK,
				m_topParam.dialogText);
		}
		return true;
	}

	/// <summary>
	/// Marking the URL as read makes later visits skip the help path in SetupAnimationSequence.
	/// </summary>
	private bool OpenHelpSequence()
	{
		var url = GetHelpUrl();
		NotificationManager.I.Open(url);
		GlobalDataManager.I.m_CommonSaveData.AddReadedUrl(url);
		return true;
	}

	/// <summary>
	/// Given to the unit panel as its challenge predicate; it turns false once the game is
	/// finished.
	/// </summary>
	private bool ChallengePredicateUnitComponents()
	{
		return !m_topParam.gambleInfo.isFinished;
	}

	/// <summary>
	/// An expired game shows its dialog and resets instead of leaving for the area.
	/// </summary>
	private void OnCloseUnitComponents()
	{
		if (CheckForceResetGame()) return;
		OutGameManager.I.ChangeScene(OutGameManager.Scene.Area);
	}

	/// <summary>
	/// Each challenge gets a fresh quest token, but a retry through the default error branch
	/// resends this same form and token.
	/// </summary>
	private void OnChallengeUnitComponents()
	{
		if (CheckForceResetGame()) return;
		var workData = m_unitComponents.GetWorkData();
		var sendParam = new QuestGenerateModel.RequestSendForm();
		sendParam.qt = QuestGenerateModel.CreateQuestToken();
		sendParam.qid = m_quest.questId;
		sendParam.did = workData.deckno;
		sendParam.hard = m_quest.hard;
		RequestQuestGenerate(workData, sendParam);
	}
	
	/// <summary>
	/// FrontalCollider is turned on for the request, and each error branch decides whether to turn
	/// it off: cost-over and restriction errors do and may reopen unit editing, weapon or accessory
	/// overflow goes to the Inn, not-open or not-activated goes to the Area, and any other error
	/// offers a retry or the Fatal scene.
	/// </summary>
	private void RequestQuestGenerate(
		UI_UnitComponents.WorkData workData,
		QuestGenerateModel.RequestSendForm sendParam)
	{
		string msg = string.Empty;
		UIManager.I.CommonUI.FrontalCollider = true;
		NetworkManager.I.Request
			<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(
			QuestGenerateModel.addres, sendParam, (ret) => {
				switch (ret.Error) {
				case App.Network.Error.ERR_QUEST_NOT_OPEN:
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK,
						ret.Error, (result) => {
						if (GlobalDataManager.I.m_CurrentArea.IsEvent) {
							GlobalDataManager.I.SetCurrentAreaFromPost();
						}
						SceneManager.ChangeOutGame(
							OutGameManager.Scene.Area);
					});
					break;
				case App.Network.Error.ERR_QUEST_NOT_ACTIVATED:
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK,
						ret.Error, (result) => {
						SceneManager.ChangeOutGame(
							OutGameManager.Scene.Area);
					});
					break;
				case App.Network.Error.ERR_QUEST_COST_OVER:
					msg = MessageManager.I.GetMessage(
						Common_msg.ERR_QUEST_COST_OVER);
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, msg,
					(result) => {
						UIManager.I.CommonUI.FrontalCollider = false;
						m_unitComponents.OpenUnitEdit();
					}, false);
					break;
				case App.Network.Error.ERR_QUEST_WEAPON_OVER:
					msg = MessageManager.I.GetMessage(
						Common_msg.ERR_QUEST_WEAPON_OVER);
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, msg,
					(result) => {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
					}, false);
					break;
				case App.Network.Error.ERR_QUEST_ACCESSORY_OVER:
					msg = MessageManager.I.GetMessage(
						Common_msg.ERR_QUEST_ACCESSORY_OVER);
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, msg,
					(result) => {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
					}, false);
					break;
				case App.Network.Error.ERR_QUEST_RESTRICT_VIOLATE:
					// A lock dialog is used only when the restriction's lock link is valid and its
					// text is non-empty; otherwise the message is the generic or restriction-text
					// error plus a prompt to change deck.
					bool lockable = m_quest.restrict != null
						&& m_quest.restrict.IsValidLockLink();
					if (lockable &&
						!string.IsNullOrEmpty(m_quest.restrict.lockDialog)) {
						msg = m_quest.restrict.lockDialog;
					} else {
						msg = m_quest.restrict == null
							|| string.IsNullOrEmpty(m_quest.restrict.text)
							? MessageManager.I.GetMessage(
							Common_msg.ERR_QUEST_RESTRICT_VIOLATE)
							: MessageManager.I.GetMessage(
							Common_msg.ERR_QUEST_RESTRICT_VIOLATE_TEXT,
							m_quest.restrict.text);
						msg += "\n\n"
							+ MessageManager.I.GetMessage(
							Common_msg.CONFIRM_DECK_CHANGE);
					}
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg,
					(result) => {
						UIManager.I.CommonUI.FrontalCollider = false;
						if (result == Dialog.Result.Yes) {
							m_unitComponents.OpenUnitEdit();
						}
					}, false);
					break;
				case App.Network.Error.None:
					CompleteRequestQuestGenerate(workData, ret);
					break;
				default:
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
					ret.Error, (result) => {
						if (result == Dialog.Result.Yes) {
							RequestQuestGenerate(workData, sendParam);
						} else {
							UIManager.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame(
								OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			}, string.Empty);
	}
	
	/// <summary>
	/// Stores the selected deck and generated quest, clears the flags and helper from other quest
	/// modes, sets the action point notification time, then moves to the in-game transition scene.
	/// </summary>
	private void CompleteRequestQuestGenerate(
		UI_UnitComponents.WorkData workData,
		QuestGenerateModel questGenerate)
	{
		GlobalDataManager.I.m_Player.status.deckNo = workData.deckno;
		GlobalDataManager.I.m_CurrentGeneratedQuest =
			questGenerate.result;
		GlobalDataManager.I.m_CommonSaveData.isLastQuestEvent = false;
		GlobalDataManager.I.m_CommonSaveData.enableLastEventResume = false;
		GlobalDataManager.I.isExploreQuest = false;
		GlobalDataManager.I.m_IsInfiniteDungeon = false;
		GlobalDataManager.I.m_HelperInfo = null;
		GlobalDataManager.I.SetActionPointNotificationTime(
			questGenerate.result.userActionPointInfo);
		SoundManager.I.StopBGM();
		SoundManager.I.Play(SoundManager.JINGLE.Missionstart);
		OutGameManager.I.ChangeScene(OutGameManager.Scene.GoToInGame);
	}

	/// <summary>
	/// While the unit editor is open the main panel is hidden and the background moves up by 248;
	/// OnStopEditUnitComponents puts it back at 0.
	/// </summary>
	private void OnStartEditUnitComponents()
	{
		m_anchor.gameObject.SetActive(false);
		m_bgImage.transform.localPosition = new Vector3(0.0f, 248.0f, 500.0f);
	}

	private void OnStopEditUnitComponents()
	{
		m_anchor.gameObject.SetActive(true);
		m_bgImage.transform.localPosition = new Vector3(0.0f, 0.0f, 500.0f);
	}

	/// <summary>
	/// The confirmation shows the current reward, and Yes resets back into the bid game scene.
	/// </summary>
	private void OnButtonReset()
	{
		var message = MessageManager.I.GetMessage(
			Common_msg.BIDGAME_RESET_CONFIRM,
			m_topParam.gambleInfo.currentReward);
		UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message,
			(result) => {
				if (result == Dialog.Result.Yes) {
					ResetGame(OutGameManager.Scene.BidGame);
				}
			});
	}

	/// <summary>
	/// The server retire request is sent only when there is progress to drop, that is more than one
	/// challenge or a finished game; for example, challengeCount 1 and not finished changes scene
	/// with no request.
	/// </summary>
	private void ResetGame(OutGameManager.Scene nextScene)
	{
		if (m_topParam.gambleInfo.challengeCount > 1
			|| m_topParam.gambleInfo.isFinished) {
			var sendParam = new GambleQuestModel.Retire.SendParam();
			sendParam.questId = m_quest.questId;
			BidGameHelper.Request
				<GambleQuestModel.Retire.SendParam,
				GambleQuestModel.Retire>(
				GambleQuestModel.Retire.URL,
				sendParam,
				(ret) => {
					OutGameManager.I.ChangeScene(nextScene);
				});
		} else {
			OutGameManager.I.ChangeScene(nextScene);
		}
	}

	/// <summary>
	/// Compares server time with endAt and returns true at once while the dialog is still open, so
	/// callers must stop; pressing OK then resets to the Area scene.
	/// </summary>
	private bool CheckForceResetGame()
	{
		var isExpired = GlobalDataManager.I.GetServerTime()
			> Util.DateAtomToDateTime(m_topParam.gambleInfo.endAt);
		if (isExpired) {
			var message = MessageManager.I.GetMessage(
				Common_msg.BIDGAME_EXPIRED,
				m_topParam.gambleInfo.currentReward);
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (result) => {
				ResetGame(OutGameManager.Scene.Area);
			});
		}
		return isExpired;
	}

	private void OnButtonMonster()
	{
		OutGameManager.I.Menu.OpenMonsterInfoList(m_quest,
			UIManager.I.SystemGUIParent.transform, null,
			UI_MonsterInfoList.PageType.Monster);
	}

	private void OnButtonMonsterIcon(UI_MonsterIcon monsterIcon)
	{
		SoundManager.I.Play(SoundManager.SE.decide);
		OnButtonMonster();
	}

	private void OnButtonTradeShop()
	{
		// Group id stays 0 when the location has no event trade shop.
		var messageGroupId = 0;
		if (GlobalDataManager.I.m_CurrentLocation.eventTradeShop != null) {
			messageGroupId = GlobalDataManager.I.m_CurrentLocation
				.eventTradeShop.groupId;
		}
		m_tradeShop = UI_Util.CreateUI<UI_TradeShop>(
			UIManager.I.UICamera.transform);
		m_tradeShop.Open(messageGroupId, OnCloseTradeShop);
	}

	/// <summary>
	/// Destroys the shop made by OnButtonTradeShop and drops the reference.
	/// </summary>
	private void OnCloseTradeShop()
	{
		Destroy(m_tradeShop.gameObject);
		m_tradeShop = null;
	}
	
	private void OnButtonHelp()
	{
		NotificationManager.I.Open(GetHelpUrl());
	}

	private string GetHelpUrl()
	{
		return GlobalDataManager.GetNotificationUrl(m_topParam.gambleInfo.url);
	}
}

[Serializable]
internal class DifficultyIcon
{
	public UISprite[] m_icons;

	/// <summary>
	/// Converts to a zero-based index: equal lights only icon difficulty-1, and otherwise icons 0
	/// through difficulty-1 light. With 5 icons, 3 equal lights index 2 only, 3 not equal lights 0,
	/// 1 and 2, and 0 lights none in either mode.
	/// </summary>
	public void SetDifficulity(int difficulity, bool equal)
	{
		difficulity -= 1;
		for (int i = 0, size = Util.Size(m_icons); i < size; i++) {
			bool enable = !equal ? i <= difficulity : i == difficulity;
			m_icons[i].gameObject.SetActive(enable);
		}
	}
}
