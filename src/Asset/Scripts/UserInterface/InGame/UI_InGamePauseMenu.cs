/*
 * Builds and runs an in-game pause panel. Setup picks the infinite-dungeon layout or the default
 * layout and fills its labels from the GlobalDataManager and InGameManager singletons. For
 * scenario quests it then hides the retire and retry buttons. Button handlers report the pressed
 * button through onComplete, so nothing happens on a click until an owner assigns it. OpenOption
 * records three config values before opening the option screen and rebuilds the in-game UI if any
 * of them changed. The quest-description button shows image help first and then the text messages
 * one dialog at a time.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_InGamePauseMenu : MonoBehaviour
{
	public enum PushedButton
	{
		Close,
		Option,
		Retire,
		Retry
	};

	/// <summary>
	/// Sets each floor icon's x position and the centering width. For example, 5 stages span 4 ×
	/// 100 = 400 units, so the icon root sits at x = -200.
	/// </summary>
	const float	FLOOR_ICON_OFFSET	= 100.0f;					// フロアアイコン間の距離


	[HideInInspector]
	public UIPanel			panel;
	[SerializeField]
	private UILabel			locationName;
	[SerializeField]
	private UILabel			missionName;
	[SerializeField]
	private UILabel			missionPurpose;

	[SerializeField]
	private GameObject rootSubMission;
	/// <summary>
	/// Not serialized. SetupDefault fills all three slots and recreates them on every call, and it
	/// reads quest_sub[0..2] by the same index.
	/// </summary>
	private UI_SubmissionProgress[] subMissionsProgresses = new UI_SubmissionProgress[3];
	[SerializeField]
	private UISprite[] separators = new UISprite[3];

	[SerializeField]
	private UILabel			leaderSkillName;
	[SerializeField]
	private UILabel			leaderSkillDesc;

	[SerializeField]
	private UILabel friendSkillRoot;
	[SerializeField]
	private UILabel friendSkillName;
	[SerializeField]
	private UILabel friendSkillDesc;

	[SerializeField]
	private UIWidget		bgCollider;
	
	[HideInInspector]
	public System.Action<PushedButton> onComplete			= null;
	private UI_Option option								= null;

	[SerializeField]
	private UISprite	bg;
	[SerializeField]
	private UISprite	closeButton;
	[SerializeField]
	private UISprite	optionButton;
	[SerializeField]
	private UISprite	retireButton;
	[SerializeField]
	private UIButton	retryButton;

	[SerializeField]
	private UIButton	questDescripsionButton;


	[SerializeField]
	private GameObject rootCommon;

	// デフォルト
	[SerializeField]
	private GameObject rootDefault;

	// 無限ダンジョン
	[SerializeField]
	private GameObject rootDungeon;
	[SerializeField]
	private UILabel dungeonNameLabel = null;
	[SerializeField]
	private UILabel dungeonFloorLabel = null;
	[SerializeField]
	private UILabel dungeonPurposeTitleLabel = null;
	[SerializeField]
	private UILabel dungeonPurposeLabel = null;
	[SerializeField]
	private GameObject dungeonIconRoot = null;
	[SerializeField]
	private GameObject dungeonItemBase = null;
	/// <summary>
	/// Parallel to dungeonFloorSprites: the same index refers to the same floor icon. The colour
	/// loop indexes the sprites by stage index, so both lists need at least stageDatas.Count
	/// entries.
	/// </summary>
	private List<GameObject> dungeonFloorObjects = new List<GameObject>();
	private List<UISprite> dungeonFloorSprites = new List<UISprite>();

	private List<string> questDescripsions = new List<string>();

	/// <summary>
	/// Set by SetupQuestDescription. When it is non-null, the image help takes priority over the
	/// text messages.
	/// </summary>
	QuestGenerateModel.StageHelpInfo	stageHelpInfo = null;
	// オプションで設定が変更になっているかどうか監視
	ConfigModel.Param.MiniMapPos		miniMapPos = ConfigModel.Param.MiniMapPos.Unknown;
	ConfigModel.Param.FriendIconPos		friendIconPos = ConfigModel.Param.FriendIconPos.Unknown;
	ConfigModel.Param.HandednessType	handedness = ConfigModel.Param.HandednessType.L;


	public UI_Option Option { get{ return option; } }

	/// <summary>
	/// Infinite dungeons use their own layout only when rootDungeon is assigned; otherwise they
	/// fall back to the default layout. The scenario check runs afterwards, so it overrides the
	/// retry activation that both setups perform.
	/// </summary>
	public void Setup(bool isCoop)
	{
		if( Singleton<InGameManager>.I.IsInfinite && rootDungeon != null )
		{
			SetupInfiniteDungeon(isCoop);
		}
		else
		{
			// 通常
			SetupDefault(isCoop);
		}
		if (Singleton<InGameManager>.I.IsScenario) {

			retireButton.gameObject.SetActive(false);
			if (null != retryButton) {
				retryButton.gameObject.SetActive(false);
			}
		}
	}

	private void SetupDefault(bool isCoop) {

		if (rootDefault != null) {
			rootDefault.SetActive(true);
		}
		if (rootDungeon != null) {
			rootDungeon.SetActive(false);
		}

		SetupQuestDescription();

		locationName.text = Singleton<GlobalDataManager>.I.m_CurrentLocation.name;
		missionName.text	= Singleton<GlobalDataManager>.I.m_CurrentQuest.name;

		// A non-empty objective from the generated quest wins over the quest's static clear
		// requirement.
		if( string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.lotObjective) )
		{
			missionPurpose.text	= Singleton<GlobalDataManager>.I.m_CurrentQuest.clearRequirement;
		}
		else
		{
			missionPurpose.text	= Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.lotObjective;
		}

		leaderSkillName.text = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Card.LeaderSkillName;
		leaderSkillDesc.text = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Card.LeaderSkillDescription;
		
		// 拡散ゲーム見直し
		if(isCoop || Singleton<GlobalDataManager>.I.isExploreQuest)
		{
			bg.height						= 450;

			locationName.transform.localPosition = new Vector3(0f, 171f, 0f);
			separators[0].transform.localPosition = new Vector3(0f, 138f, 0f);
			missionName.transform.localPosition = new Vector3(0f, 93f, 0f);
			missionPurpose.transform.localPosition = new Vector3(0f, 60f, 0f);

			separators[1].transform.localPosition = new Vector3(0f, 23.7f, 0f);
			separators[2].gameObject.SetActive(false);

			friendSkillRoot.gameObject.SetActive(false);
			friendSkillName.gameObject.SetActive(false);
			friendSkillDesc.gameObject.SetActive(false);

			// With retry allowed, the background grows to 550 and retire and retry share the row
			// at y = -186. Without it, option and retire share y = -145.
			if( Singleton<GlobalDataManager>.I.isExploreQuest && Singleton<InGameManager>.I.IsValidQuestRetry() )
			{
				// リタイア判定も行うクエストの場合
				bg.height = 550;
				optionButton.transform.localPosition = new Vector3(optionButton.transform.localPosition.x, -70f, optionButton.transform.localPosition.z);
				retireButton.transform.localPosition = new Vector3(retireButton.transform.localPosition.x, -186f, retireButton.transform.localPosition.z);
				closeButton.transform.localPosition = new Vector3(closeButton.transform.localPosition.x, 210f, closeButton.transform.localPosition.z);
				if (null != retryButton) {
					retryButton.gameObject.SetActive(true);
					// One assignment sets both the collider and isEnabled. The button stays
					// disabled while the retry wait is active, and Update re-enables it
					// afterwards.
					retryButton.isEnabled = (retryButton.collider.enabled = !Singleton<InGameManager>.I.InGameUI.IsWaitRetryTime());
					retryButton.transform.localPosition = new Vector3(retryButton.transform.localPosition.x, -186f, retryButton.transform.localPosition.z);
				}
			}
			else
			{
				// リタイアしないクエストの場合
				optionButton.transform.localPosition = new Vector3(optionButton.transform.localPosition.x, -145f, optionButton.transform.localPosition.z);
				retireButton.transform.localPosition = new Vector3(retireButton.transform.localPosition.x, -145f, retireButton.transform.localPosition.z);
				closeButton.transform.localPosition = new Vector3(closeButton.transform.localPosition.x, 164f, closeButton.transform.localPosition.z);
				if (null != retryButton) {
					retryButton.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			List<QuestModel.Param.SubMission> quest_sub = Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions;
			// Rows are built only when the quest has at least three sub-missions. The loops run
			// over the three slots, so quest_sub[0..2] are always valid here.
			if (quest_sub != null && quest_sub.Count >= 3)
			{
				for (int i = 0; i < subMissionsProgresses.Length; i++)
				{
					if (subMissionsProgresses[i] != null)
					{
						// Removes rows from an earlier Setup call so that repeated calls don't
						// stack duplicate prefabs.
						Destroy(subMissionsProgresses[i].gameObject);
						subMissionsProgresses[i] = null;
					}
					subMissionsProgresses[i] = ((GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_SubMissionProgress"))).GetComponent<UI_SubmissionProgress>();

					// Without rootSubMission, the rows attach to rootDefault, which must then be
					// assigned.
					subMissionsProgresses[i].transform.parent = (rootSubMission != null) ? rootSubMission.transform : rootDefault.transform;
					subMissionsProgresses[i].gameObject.transform.localScale = Vector3.one;

					// Gives the starting stack of 33 units per row. The second loop shifts each
					// row further down.
					subMissionsProgresses[i].gameObject.transform.localPosition = Vector3.down * (33 * i);

					subMissionsProgresses[i].gameObject.transform.rotation = Quaternion.identity;
				}

				// mainHeight accumulates the extra height the rows need. For example, if each row
				// shows progress (diff 20) and GetHeightDiff returns 10, the rows end at y = -20,
				// -83 and -146, and mainHeight ends at 90.
				int mainHeight = 0;
				int diff = 0;

				if (subMissionsProgresses != null && subMissionsProgresses.Length > 0)
				{
					for (int i = 0; i < subMissionsProgresses.Length; i++)
					{
						QuestGenerateModel.SubMission generateData = null;

						// Generated data is optional per index. Without it, the row uses the
						// quest's own sub-mission name with line breaks stripped and the clear
						// state from quest_sub.
						if (i >= 0 && i < Singleton<InGameManager>.I.generate.subMission.Count)
						{
							generateData = Singleton<InGameManager>.I.generate.subMission[i];
						}

						int subMissionType = Singleton<InGameManager>.I.generate.subMissionType;

						if (generateData != null)
						{
							subMissionsProgresses[i].Setup(generateData, generateData.name, generateData.IsCleared, quest_sub[i].rewardNum, subMissionType);
						}
						else
						{
							string[] missionNames = new string[3];

							missionNames[0] = Singleton<GlobalDataManager>.I.m_CurrentQuest.sm1Name.Replace("\n", string.Empty);
							missionNames[1] = Singleton<GlobalDataManager>.I.m_CurrentQuest.sm2Name.Replace("\n", string.Empty);
							missionNames[2] = Singleton<GlobalDataManager>.I.m_CurrentQuest.sm3Name.Replace("\n", string.Empty);

							subMissionsProgresses[i].Setup(generateData, missionNames[i], quest_sub[i].IsCleared, quest_sub[i].rewardNum, subMissionType);
						}

						// A row with disabled progress gets no 20-unit gap, either in its own
						// offset or in the running height.
						diff = subMissionsProgresses[i].IsDisableProgress ? 0 : 20;

						subMissionsProgresses[i].transform.localPosition += Vector3.down * (mainHeight + diff);
						mainHeight += subMissionsProgresses[i].GetHeightDiff() + diff;
					}
				}

				if (bg != null)
				{
					// The background grows by the full extra height. Common content and the third
					// separator move down by that amount.
					bg.height += mainHeight;
				}

				if (rootCommon != null)
				{
					rootCommon.transform.localPosition += Vector3.down * mainHeight;
				}

				if (rootDefault != null)
				{
					// Shifting the default content up by half (integer division, so 45 for 90)
					// keeps it centered while the background grows.
					rootDefault.transform.localPosition += Vector3.up * (mainHeight / 2);
				}

				if (separators.Length >= 3 && separators[2] != null)
				{
					separators[2].gameObject.transform.localPosition += Vector3.down * mainHeight;
				}

			}

			// フレンドスキル
			if( Singleton<GlobalDataManager>.I.m_HelperInfo != null )
			{
				if( Singleton<GlobalDataManager>.I.m_HelperInfo.following )
				{
					friendSkillName.text = Singleton<GlobalDataManager>.I.m_HelperInfo.card.LeaderSkillName;
					friendSkillDesc.text = Singleton<GlobalDataManager>.I.m_HelperInfo.card.LeaderSkillDescription;
				}
				else
				{
					friendSkillName.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INVALID_FOLLOWER_LEADER_SKILL);
					friendSkillDesc.gameObject.SetActive(false);
				}
			}
			else
			{
				friendSkillName.gameObject.SetActive(false);
				friendSkillDesc.gameObject.SetActive(false);
			}

			// In the normal layout the retry button is always shown but stays disabled during the
			// retry wait.
			if( null != retryButton ) {
				retryButton.gameObject.SetActive(true);
				retryButton.isEnabled = (retryButton.collider.enabled = !Singleton<InGameManager>.I.InGameUI.IsWaitRetryTime());
			}
		}
	}

	/// <summary>
	/// 冥界スタイルを表示 
	/// </summary>
	private void SetupInfiniteDungeon( bool isCoop ) {
		if (rootDefault != null) {
			rootDefault.SetActive(false);
		}
		if (rootDungeon != null) {
			rootDungeon.SetActive(true);
		}

		QuestGenerateModel.Param			param = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest;
		InGameManager.Stage	currentStage = Singleton<InGameManager>.I.GetCurrentStageData();

		bg.height						= 720;

		dungeonNameLabel.text           = param.floorCaption;
		dungeonFloorLabel.text			= currentStage.data.dFloor.txt;
		dungeonPurposeTitleLabel.text   = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.STAGE_CLEAR_CONDITION_TITLE);
		dungeonPurposeLabel.text = param.floorClearReq;

		// Icons are rebuilt only when there are fewer than the stage count. Otherwise the existing
		// icons are reused and only recoloured below.
		if(dungeonFloorObjects.Count < param.stageDatas.Count)
		{
			for (int i = 0; i < dungeonFloorObjects.Count; i++) {
				Destroy(dungeonFloorObjects[i]);
			}

			dungeonFloorObjects.Clear();
			dungeonFloorSprites.Clear();

			for( int i = 0; i < param.stageDatas.Count; i++ )
			{
				// Each icon is a copy of dungeonItemBase, which works as a template; the copies
				// are activated explicitly.
				GameObject go = (GameObject)Instantiate(dungeonItemBase);
				go.transform.parent = dungeonIconRoot.transform;
				go.transform.localPosition = new Vector3(i * FLOOR_ICON_OFFSET, 0.0f, 0.0f);
				go.transform.localScale = Vector3.one;
				go.SetActive(true);

				dungeonFloorObjects.Add(go);

				UISprite floorSprite = go.GetComponent<UISprite>();
				dungeonFloorSprites.Add(floorSprite);

				Transform obj = go.transform.FindChild("Boss Icon");
				if( obj != null ) {
					// Only the last floor shows the boss marker.
					obj.gameObject.SetActive((i == (param.stageDatas.Count - 1)));
				}
			}

			float width = (param.stageDatas.Count - 1) * FLOOR_ICON_OFFSET;
			// Offsetting by half the span centers the row of icons. The y value of 50 is fixed.
			dungeonIconRoot.transform.localPosition = new Vector3(-width / 2.0f, 50.0f, 0.0f);
		}


		//プレイヤーに合わせてアイコンの色を変更
		for( int i = 0; i < param.stageDatas.Count; i++ )
		{
			QuestGenerateModel.Stage stage = param.stageDatas[i];
			// The floor whose stageId matches the current stage gets the highlighted sprite and
			// its "Current Icon" child; every other floor gets the normal sprite.
			if( stage.stageId == currentStage.data.stageId )
			{
				dungeonFloorSprites[i].spriteName = "gauge_floor02";

				Transform current = dungeonFloorSprites[i].transform.FindChild("Current Icon");
				if( current != null) {
					current.gameObject.SetActive(true);
				}
			}
			else
			{
				dungeonFloorSprites[i].spriteName = "gauge_floor01";
			}
		}

		if( null != retryButton ) {
			retryButton.gameObject.SetActive(true);
			retryButton.isEnabled = (retryButton.collider.enabled = !Singleton<InGameManager>.I.InGameUI.IsWaitRetryTime());
		}
	}

	void Start()
	{
		// Sizing the collider to the panel lets the background take taps across the whole panel.
		// The owner must set panel before Start runs, because it is HideInInspector.
		bgCollider.width	= (int)panel.width;
		bgCollider.height	= (int)panel.height;
	}

	/// <summary>
	/// Polls every frame so that a retry button disabled during the wait turns back on once the
	/// wait ends, even while the panel stays open.
	/// </summary>
	void Update()
	{
		if( null != retryButton ) {
			if( retryButton.gameObject.activeSelf && ! retryButton.isEnabled )
			{
				// ゲームプレイに戻った時、リトライボタンがオフだったら、再びオン！
				// リトライボタンが表示中であることは確認する
				if (!Singleton<InGameManager>.I.InGameUI.IsWaitRetryTime()) {
					retryButton.isEnabled = ( retryButton.collider.enabled = true );
				}
			}
		}
	}

	public void OpenOption()
	{
		// Each call instantiates a fresh option screen under this panel.
		option = ((GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_Option"))).GetComponent<UI_Option>();

		option.transform.parent = transform;
		option.transform.localPosition = Vector3.zero;
		option.transform.localRotation = Quaternion.identity;
		option.transform.localScale = Vector3.one;

		// The snapshot is taken before Open, so the close callback compares the player's edits
		// against the values from before the screen opened.
		handedness = Singleton<GlobalDataManager>.I.m_Config.handednessType;
		miniMapPos = Singleton<GlobalDataManager>.I.m_Config.miniMap;
		friendIconPos = Singleton<GlobalDataManager>.I.m_Config.friendIcon;
		option.Open(true, () =>
		{
			// If any of the three settings changed, the in-game UI is rebuilt. The observer is
			// notified of the friend-icon side only if it exists.
			if (handedness != Singleton<GlobalDataManager>.I.m_Config.handednessType
				|| miniMapPos != Singleton<GlobalDataManager>.I.m_Config.miniMap
				|| friendIconPos != Singleton<GlobalDataManager>.I.m_Config.friendIcon)
			{
				// MiniMap配置更新
				Singleton<InGameManager>.I.ResetInGameUI();
				if (Singleton<InGameEventObserver>.IsValid())
				{
					Singleton<InGameEventObserver>.I.NotifyEvent(new InGameEventChangeHandednessType(Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft));
				}
			}
			// Option returns null once the screen closes.
			Destroy(option.gameObject);
			option = null;
		});

	}

	/// <summary>
	/// Both outputs are reset first, so a quest without help or messages leaves the description
	/// button hidden.
	/// </summary>
	private void SetupQuestDescription()
	{
		questDescripsions.Clear();
		stageHelpInfo = null;

		// クエスト生成情報から抽出
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.generate != null)
		{
			var generatedQuest = Singleton<InGameManager>.I.generate;

			// クエスト説明文テキストを取り込む
			if (!Util.Empty(generatedQuest.help))
			{
				var helpinfo = generatedQuest.help;
				int nowStageID = Singleton<InGameManager>.I.currentStageId;

				// 現在のステージ番号を参照する
				stageHelpInfo = helpinfo.Find(
					delegate(QuestGenerateModel.StageHelpInfo h)
					{
						return h.stageId == nowStageID;
					});

				// 現在のステージ番号に説明文が無い場合
				if ( stageHelpInfo == null ) {

					// 未クリアの場合、最新のステージを選択する
					if ( !generatedQuest.isCleared ) {
						stageHelpInfo = helpinfo.FindLast(
							delegate ( QuestGenerateModel.StageHelpInfo h ) {
								return h.isOpened;
							});
					}
					else {

						// クリア後は、最終階層を選択する
						stageHelpInfo = helpinfo[helpinfo.Count - 1];
					}
				}
			}

			// ローカライズされたクエスト説明文テキスト
			if (generatedQuest.messages != null)
			{
				// Generated messages come first. The server's description, if any, is appended
				// after them and so is shown last.
				questDescripsions.AddRange(generatedQuest.messages);
			}
		}

		// サーバーから受け取ったクエスト説明文テキスト
		var serverStage = Singleton<InGameManager>.I.currentQuestDescription;
		if (!string.IsNullOrEmpty(serverStage))
		{
			questDescripsions.Add(serverStage);
		}

		if (questDescripsionButton != null)
		{
			// The button is shown when either text messages or image help exist.
			bool show = (questDescripsions != null && questDescripsions.Count > 0) || stageHelpInfo != null;
			questDescripsionButton.gameObject.SetActive(show);
		}
	}

	/// <summary>
	/// Only invokes the given callback; the panel itself is left unchanged.
	/// </summary>
	public void Close(System.Action onComplete)
	{
		if(onComplete != null)
		{
			onComplete();
		}
	}

	///
	/// Callbacks
	///
	private void OnClickRetire(GameObject buttonObj)
	{
		if(onComplete != null)
		{
			onComplete(PushedButton.Retire);
		}
	}

	private void OnClickRetry(GameObject buttonObj)
	{
		if(onComplete != null)
		{
			onComplete(PushedButton.Retry);
		}
	}

	private void OnClickOption(GameObject buttonObj)
	{
		if(onComplete != null)
		{
			onComplete(PushedButton.Option);
		}
	}

	/// <summary>
	/// Same as the GameObject overload below: the virtual stick is reactivated before Close is
	/// reported, and only when a listener exists.
	/// </summary>
	public void OnClickClose()
	{
		if(onComplete != null)
		{
			if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.virtualStick != null)
			{
				Singleton<InGameManager>.I.virtualStick.gameObject.SetActive(true);
			}
			onComplete(PushedButton.Close);
		}
	}

	private void OnClickClose(GameObject buttonObj)
	{
		if(onComplete != null)
		{
			if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.virtualStick != null)
			{
				Singleton<InGameManager>.I.virtualStick.gameObject.SetActive(true);
			}
			onComplete(PushedButton.Close);
		}
	}

	private void OnClickQuestDescription(GameObject buttonObj)
	{
		// Image help takes priority. Its close callback then opens the text messages, so both
		// kinds are shown in turn.
		if (stageHelpInfo != null) {
			OpenQuestDescriptionTextureDialogs( stageHelpInfo.AssetsPath(), stageHelpInfo.title );
		}
		else if (questDescripsions != null && questDescripsions.Count > 0)
		{
			OpenQuestDescriptionDialogs(questDescripsions);
		}
	}

	private void OpenQuestDescriptionTextureDialogs( List<string> pathList, string title, int cnt = 0) {

		// The dialog is parented to the system GUI camera rather than to this panel.
		var questHelpDialog = UI_Util.CreateUI<UI_TextureDialog>(Singleton<UIManager>.I.SystemGUICamera.transform);
		questHelpDialog.Open(pathList, () => {
			// The dialog is destroyed first, then the text chain starts if any messages exist.
			Destroy( questHelpDialog.gameObject );

			// クエストヘルプダイアログを閉じたら、テキスト説明を開く
			if ( !Util.Empty(questDescripsions) ) {
				OpenQuestDescriptionDialogs(questDescripsions);
			}

		}, null);

		if (!string.IsNullOrEmpty(title)) {
			// A caption is set only for a non-empty title.
			questHelpDialog.SetCaption( title, UI_TextureDialog.CaptionBgType.Default );
		}
	}

	/// <summary>
	/// cnt is the index of the message to show, and out-of-range indices return immediately. Each
	/// OK increments cnt and opens the next message. With 3 messages, indices 0, 1 and 2 are shown
	/// and the chain stops when cnt reaches 3.
	/// </summary>
	private void OpenQuestDescriptionDialogs(List<string> messages, int cnt = 0)
	{
		if (cnt < -1 || cnt > messages.Count - 1)
		{
			return;
		}

		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, messages[cnt],
			(Dialog.Result ret) =>
			{
				cnt++;
				if (cnt < messages.Count)
				{
					OpenQuestDescriptionDialogs(messages, cnt);
				}
			}, false);
	}

}
