/*
 * Renders one quest row in a scrolling list from a quest record: it fills the labels, the
 * sub-mission icons, the status badges, the stamps, the lock and monster icons and a stack of
 * description rows, then restyles the row from the quest's own atlas and colors. The two working
 * Open overloads both end with m_Quest pointing at a QuestModel.Param. For a coop quest that
 * object is a copy built from the coop data, so UpdateQuestConstraintView, SetupLooks and
 * ChangeViewMode can read one shape. UpdateQuestConstraintView clones a template for each
 * description row and then picks a LayoutInfo by row count, which sets the row height that
 * GetHeight reports. When a quest has several stamps, they load in one batch and a coroutine
 * cycles them with alpha fades. Clicks pass through OnButton, which either opens a monster info
 * list, shows a disabled message, or calls the caller's callback once the atlas has loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using static Refer;

public class UI_QuestListItem : MonoBehaviour
{
	private const int QUEST_CONSTRAINT_HEIGHT = 29;

	/// <summary>
	/// Gray tint put on all three button color states by SetDisabledQuest and SetLockedQuest; white
	/// restores the normal look.
	/// </summary>
	protected static readonly Color LOCKED_QUEST_COLOR = new Color(0.7f, 0.7f, 0.7f);
	/// <summary>
	/// Default color of the event-money requirement row; UpdateQuestConstraintView swaps it for red
	/// when the player's event money is short.
	/// </summary>
	protected static readonly Color SHARE_STATUS_COLOR = new Color(0.984f, 1f, 0f, 1f);

	[SerializeField] // 背景
	protected UIButton m_ButtonBG = default;
	[SerializeField] // 背景
	protected UISprite m_SpriteBG = default;
	[SerializeField] // NEW
	protected UISprite m_SpriteNewBG = default;
	[SerializeField] // NEW
	protected UISpriteAnimation m_SpriteNewShine = default;
	[SerializeField] // クリア
	protected UISprite m_SpriteClearBG = default;
	[SerializeField] // ！クリア
	protected UISprite m_SpriteClearQuestionBG = default;
	[SerializeField] // クリア要件sprite背景
	protected UISprite m_SpriteRequirementBG = default;
	[SerializeField] // 特記事項の際の背景
	protected UISprite m_SpriteDescriptionBG = default;
	[SerializeField] // クエスト報酬の際の背景
	protected UISprite m_SpriteRewardBG = default;
	[SerializeField] // HC,制限クエスト等の際に表示。
	protected GameObject m_DescriptionLabelOriginal = default;
	[SerializeField]
	protected UISprite m_SpriteGateway = default;

	//targetが見ている親を指す
	[SerializeField] // QuestListItemの中でクエストの名前、概要、BPやクエストコードの入った親オブジェクト
	protected GameObject m_TopInfoRoot = default;
	[SerializeField] // クエストコードを入れたオブジェクト
	protected GameObject m_PageName = default;
	[SerializeField] // サブミッションアイコンを入れたオブジェクト
	protected GameObject m_PageSubMissionIcon = default;
	[SerializeField] // サブミッションの詳細を入れたオブジェクト
	protected GameObject m_PageSubMissionDetail = default;
	[SerializeField] // クエスト要件を入れたオブジェクト
	protected GameObject m_PageMainMissionDetail = default;
	[SerializeField] // 報酬アイテムを入れたオブジェクト
	protected GameObject m_PageRewardInfo = default;
	[SerializeField] // 従来の報酬アイテム欄用ラベルの親
	protected Transform m_PageRewardTitleLabel = default;

	[SerializeField] // クエストコード見出し
	protected UILabel m_LabelQuestCodeHeader = default;
	[SerializeField] // クエストコード
	protected UILabel m_LabelQuestCode = default;
	[SerializeField] // クエストコードタイトルの下
	protected UISprite m_LabelQuestCodeLine = default;
	[SerializeField]
	protected UILabel m_LabelDifficulty = default; // 難易度
	[SerializeField]
	protected UILabel m_LabelName = default; // クエスト名
	[SerializeField]
	protected UILabel m_LabelBattlePoint = default; // BP
	[SerializeField]
	protected UILabel m_LabelMainMission = default; // クエスト要件
	[SerializeField]
	protected List<UISprite> m_SpriteSubMissions = new List<UISprite>(); // SubMissionsの一覧
	[SerializeField]
	protected List<UISprite> m_SpriteSubMissionsShines = new List<UISprite>(); // SubMissionsのハイライト
	[SerializeField]
	protected List<UISprite> m_SpriteSubMissionsFromSubMissionDetail = new List<UISprite>(); // SubMissionsの一覧。SubMissionのdetailにつける用
	[SerializeField]
	protected List<UISprite> m_SpriteSubMissionsFromSubMissionDetailShaines = new List<UISprite>(); // SubMissionsのハイライト。SubMissionのdetailにつける用
	[SerializeField]
	protected List<GameObject> m_SubMissionTypeDescription = new List<GameObject>(); // サブミッションの説明文
	[SerializeField]
	protected List<UISprite> m_SubMissionTypeDescriptionSprites = new List<UISprite>(); // サブミッションの説明文
	[SerializeField]
	protected List<UILabel> m_LabelSubMissions = new List<UILabel>(); // SubMissionsの一覧
	[SerializeField]
	protected UILabel m_LabelRewardTitle = default; // 報酬ラベル（見切れ位置補正で使う）
	[SerializeField]
	protected UILabel m_LabelRewardNumTitle = default; // 報酬数ラベル（テキスト色を変えるのでタグ不足ラベルと色設定変えたりする箇所）
	[SerializeField]
	protected UILabel m_LabelNoRewardItem = default; // 報酬なしラベル
	[SerializeField]
	protected UILabel m_LabelCampaign = default; // キャンペーンラベル
	[SerializeField]
	protected UISprite m_SpriteLocked = default; // パートナーストーリー開放ステータス
	[SerializeField] // 専用ステータス系演出で使う
	UITexture m_StampTextureImage = default; // テクスチャ

	// ロック状態はずす用(他人に配置してもらうような想定ではない)
	[SerializeField] // ロック機能テクスチャ
	UITexture m_LockTextureImage = default; // テクスチャ

	[SerializeField]
	private GameObject[] m_MonsterIconRoots = default; // 最大2体分のモンスターアイコン用オブジェクト。モンスターアイコンならラベルなしがよさそう

	[SerializeField]
	private UI_QuestRewardInfo m_QuestRewardInfo = default; // 報酬テーブル スクロールの制御を行う

	[SerializeField]
	protected GameObject m_ButtonQuestInfo = default; // クエスト詳細ボタン
	[SerializeField]
	protected GameObject m_FitWeaponIconRoot = default; // 使用武器情報表示ルート
	[SerializeField]
	private UISprite[] m_FitWeaponIcons = default; // 使用武器アイコン	
	/// <summary>
	/// Set only by the coop Open; ChangeViewMode combines it with title visibility so the weapon
	/// icons hide together with the top info.
	/// </summary>
	protected bool m_IsNeedFitWeaponIcons = false; // 使用武器を表示するか

	/// <summary>
	/// Handle to the running stamp cycle; it is stopped and cleared before every restart so only
	/// one cycle drives the stamp texture.
	/// </summary>
	private Coroutine m_StampCoroutine = default; // ステータス変更Update用coroutine	
	string m_campaignIconName = string.Empty; // キャンペーンのアイコン

	// 難易度いらない場合はみえねー
	[SerializeField]
	protected UILabel m_LabelRecommendedLevel = default; // 推奨レベル

	[SerializeField]
	private UITexture[] m_GradeList = new UITexture[0];

	/// <summary>
	/// Target width and x position that AdjustLayoutForGrade applies to description rows while a
	/// grade is shown.
	/// </summary>
	public GradeLayoutInfo m_GradeLayoutInfo = default;

	[SerializeField]
	protected LayoutInfo[] m_Layouts = default;
	/// <summary>
	/// Assigned in AdjustLayoutForLineCount; ChangeViewMode reads it, so a row must be opened
	/// before its view mode changes.
	/// </summary>
	LayoutInfo m_CurrentLayout = default;

	[SerializeField]
	private GameObject m_GradeBG = default;

	public ItemType m_ItemType = ItemType.Quest;
	protected ViewMode m_CurrentViewMode = ViewMode.Name;

	public bool m_hasOpen = false;
	/// <summary>
	/// Quest currently shown; after the coop Open this is a Param built from the coop data, not a
	/// record owned elsewhere.
	/// </summary>
	public QuestModel.Param m_Quest = null;
	public CoopQuestModel.Quest m_CoopQuest = null;
	public string m_QuestCode = String.Empty;
	/// <summary>
	/// Called with this row on click; when null, both Open overloads disable the button's collider
	/// so the row cannot be pressed.
	/// </summary>
	protected Action<UI_QuestListItem> m_OnButton = null;
	protected bool m_IsNew = false;
	protected bool m_IsLocked = false;
	/// <summary>
	/// When non-empty, a click shows this text in an OK dialog instead of calling m_OnButton.
	/// </summary>
	private string m_disabledMessage;

	/// <summary>
	/// False while SetupLooks waits for the quest atlas; OnButton ignores the callback until it
	/// turns true.
	/// </summary>
	bool m_IsAssetLoadCompleted = true;

	/// <summary>
	/// Rows cloned from m_DescriptionLabelOriginal by CreateDescription, in display order; may hold
	/// a null placeholder that keeps a slot free.
	/// </summary>
	List<QuestDescription> m_DescriptList = new List<QuestDescription>();

	/// <summary>
	/// One entry per stamp, in list order; QuestStampUpdate cycles through them by index.
	/// </summary>
	List<QuestStampData> m_QuestStampDatas = new List<QuestStampData>(3);

	string m_StampTweenName = "stampanim";
	/// <summary>
	/// Each stamp stays fully shown for m_WaitTime seconds, then fades out and back in over
	/// m_ChangeTime each; with 1.0 and 0.5 one full cycle takes 2 seconds.
	/// </summary>
	float m_WaitTime = 1.0f;
	float m_ChangeTime = 0.5f;

	/// <summary>
	/// One frame of the stamp cycle: the texture is filled in after the async load, and offset
	/// becomes the stamp's local position.
	/// </summary>
	public class QuestStampData
	{
		public Texture2D texture;
		public Vector2 offset;
	}
	/// <summary>
	/// Unity stops a component's coroutines when its object is deactivated, so re-enabling restarts
	/// the New! animation and, if there are two or more stamps, the stamp cycle.
	/// </summary>
	void OnEnable()
	{
		NewAnimation();

		if (m_QuestStampDatas != null && 1 < m_QuestStampDatas.Count)
		{
			if (m_StampCoroutine != null)
			{
				StopCoroutine(m_StampCoroutine);
				m_StampCoroutine = null;
			}
			m_StampCoroutine = StartCoroutine(QuestStampUpdate());
		}
	}

	/// <summary>
	/// Only tints the button and stores the message; unlike SetLockedQuest it leaves m_IsLocked and
	/// the lock icons alone. Passing false with a null or empty message restores normal clicks.
	/// </summary>
	public void SetDisabledQuest(bool disabled, string message)
	{
		if (m_ButtonBG != null)
		{
			m_ButtonBG.disabledColor = disabled ? LOCKED_QUEST_COLOR : Color.white;
			m_ButtonBG.defaultColor = disabled ? LOCKED_QUEST_COLOR : Color.white;
			m_ButtonBG.hover = disabled ? LOCKED_QUEST_COLOR : Color.white;
			m_ButtonBG.UpdateColor(false, true);
		}

		m_disabledMessage = message;
	}

	/// <summary>
	/// Records the lock state for the reward table, tints the button, and chooses between the
	/// generic lock sprite and the downloaded lock texture.
	/// </summary>
	public virtual void SetLockedQuest(bool bLocked)
	{
		m_IsLocked = bLocked;

		if (m_ButtonBG != null)
		{
			m_ButtonBG.disabledColor = (bLocked) ? LOCKED_QUEST_COLOR : Color.white;
			m_ButtonBG.defaultColor = (bLocked) ? LOCKED_QUEST_COLOR : Color.white;
			m_ButtonBG.hover = (bLocked) ? LOCKED_QUEST_COLOR : Color.white;
			m_ButtonBG.UpdateColor(false, true);
		}

		bool isDlLock = false;
		if (m_Quest != null)
		{
			//閉じる時に町を開いた際の設定を戻したいので、bLockedがtrueの時限定
			if (bLocked && m_Quest.IsDlLockIcon() && m_LockTextureImage != null)
			{
				// The downloaded lock texture replaces the generic lock sprite, so isDlLock keeps
				// m_SpriteLocked hidden below; this branch only ever shows the texture.
				isDlLock = true;
				m_LockTextureImage.gameObject.SetActive(bLocked);
			}
		}

		if (m_SpriteLocked != null)
		{
			m_SpriteLocked.gameObject.SetActive(bLocked && !isDlLock);
		}
		if (m_ButtonQuestInfo != null)
		{
			// The quest info button is offered only while the quest is unlocked.
			m_ButtonQuestInfo.SetActive(bLocked == false);
		}
	}

	/// <summary>
	/// 推奨レベル情報は見た目の相は同じなので共通で情報セットする
	/// </summary>
	public void SetRecommendedLevel()
	{
		if (m_LabelRecommendedLevel != null)
		{
			if ((m_Quest == null || string.IsNullOrEmpty(m_Quest.recommend)))
			{
				m_LabelRecommendedLevel.gameObject.SetActive(false);
			}
			else {
				m_LabelRecommendedLevel.gameObject.SetActive(true);
				m_LabelRecommendedLevel.text = m_Quest.recommend;
			}
		}
	}

	/// <summary>
	/// Order matters here: fields are stored first, SetLockedQuest(false) resets lock visuals from
	/// an earlier use of this row, UpdateQuestConstraintView builds the rows and layout, and
	/// SetupLooks runs last so its atlas callback restyles widgets that already exist.
	/// </summary>
	public virtual void Open(QuestModel.Param quest, string questCode, Action<UI_QuestListItem> onButton = null)
	{
		m_Quest = quest;
		m_QuestCode = questCode;
		m_OnButton = onButton;

		// The row is pressable only when a callback was given.
		m_ButtonBG.collider.enabled = (m_OnButton != null);
		m_ButtonBG.isEnabled = (m_OnButton != null);

		if (quest.IsHideQuestLabel)
		{
			m_LabelQuestCode.gameObject.SetActive(false);
		}
		else
		{
			m_LabelQuestCode.gameObject.SetActive(true);
			m_LabelQuestCode.text = m_QuestCode;
		}

		m_LabelName.text = quest.name;
		m_LabelMainMission.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_CLEAR_CONDITION), quest.clearRequirement);

		m_LabelCampaign.text = quest.campaignDesc;

		SetRecommendedLevel();
		SetLockedQuest(false);

		UpdateQuestConstraintView(quest);

		// Every sprite and label list below is indexed into SubMissions by its own position, so
		// the quest needs at least as many sub-missions as the longest list.
		var subMissions = quest.SubMissions;

		m_SpriteSubMissions
			.Select((v, i) => new { v, i })
			.ForEach(e =>
			{
				// Cleared sub-missions get "icn_bonus_s_on" and the rest get the quest's icon;
				// SetupSubMissionIconLooks may replace both later from the quest atlas.
				e.v.spriteName = (subMissions[e.i].IsCleared == false)
					? quest.SubMissionIconName : "icn_bonus_s_on";
			});
		m_SpriteSubMissionsShines
			.Select((v, i) => new { v, i })
			.ForEach(e =>
			{
				e.v.gameObject.SetActive(subMissions[e.i].IsCleared);
			});
		m_SpriteSubMissionsFromSubMissionDetail
			.Select((v, i) => new { v, i })
			.ForEach(e =>
			{
				e.v.spriteName = (subMissions[e.i].IsCleared == false)
					? quest.SubMissionIconName : "icn_bonus_s_on";
			});
		m_SpriteSubMissionsFromSubMissionDetailShaines
			.Select((v, i) => new { v, i })
			.ForEach(e =>
			{
				e.v.gameObject.SetActive(subMissions[e.i].IsCleared);
			});

		m_LabelSubMissions
			.Select((v, i) => new { v, i })
			.ForEach(e =>
			{
				e.v.text = subMissions[e.i].name.Replace("\n", string.Empty);
			});

		//サブミッションの説明は一箇所に寄せたので必要なのだけを表示するように
		for( int i = 0; i < m_SubMissionTypeDescription.Count; ++i )
		{
			// subMissionType is 1-based: type 1 shows description 0, type 2 shows description 1,
			// and 0 or an out-of-range value shows none.
			m_SubMissionTypeDescription[i].SetActive( i == quest.subMissionType - 1 );
		}
		// RANDOM sub-missions sit 15 units up instead of 10; the first icon is always placed at x
		// 80.
		int paddingBottom = (quest.SubMissionType == QuestModel.Param.SmType.RANDOM) ? 15 : 10;
		m_SpriteSubMissions[0].transform.localPosition = new Vector3( 80, paddingBottom );

		// New!
		m_IsNew = (quest.QuestStatus == QuestModel.Param.Status.New);

		if (m_IsNew)
		{
			// Saves that this quest's New! badge has been shown.
			Singleton<GlobalDataManager>.I.m_CommonSaveData.AddUserDidDispNewQuestList(quest);
		}

		//new!演出が始まるのがかなり遅いのを修正した
		m_SpriteNewBG.gameObject.SetActive(m_IsNew);

		// Cleared!
		m_SpriteClearBG.gameObject.SetActive(quest.IsClearedComplete);

		// Cleared? - Halfway!
		m_SpriteClearQuestionBG.gameObject.SetActive(quest.IsClearedHalfway);

		m_SpriteGateway.gameObject.SetActive(false);

		// Clears the stamp left by an earlier quest shown in this reused row before deciding what
		// to show.
		m_StampTextureImage.mainTexture = null;
		m_StampTextureImage.gameObject.SetActive(false);

		// ステータス
		if (quest.questStampList.Count > 0)
		{
			SetupStamps(quest.questStampList);
			// ステータスなしの（通常の）場合もある
		}
		else
		{
			// Single-stamp path. stampOffset "x,y" is parsed as integers, for example "12,-4"
			// gives (12, -4). A value with any other number of parts keeps the current position,
			// and an empty value resets x and y to 0. int.Parse throws on non-integer parts.
			Vector3 position = m_StampTextureImage.gameObject.transform.localPosition;
			if (!string.IsNullOrEmpty(quest.stampOffset))
			{
				string[] setStr = quest.stampOffset.Split(new char[] { ',' });
				if (2 == setStr.Length)
				{
					position.x = int.Parse(setStr[0]);
					position.y = int.Parse(setStr[1]);
				}
			}
			else
			{
				position.x = 0;
				position.y = 0;
			}

			m_StampTextureImage.gameObject.transform.localPosition = position;

			if (quest.stampImg != string.Empty)
			{ // スタンプが登録されている
				// The stamp becomes visible only after the texture arrives and MakePixelPerfect
				// has sized it.
				Singleton<ResourceManager>.I.LoadAsyncRequest(QuestModel.Param.GetStampImagePath(quest.stampImg), this, (asset) =>
				{ // ロード完了
					// The row may have been destroyed before the load finished.
					if (m_StampTextureImage != null)
					{
						m_StampTextureImage.mainTexture = (asset.asset as Texture2D);

						// テクスチャをセットしてサイズ変更後にアクティブにしてスタンプを表示する。
						m_StampTextureImage.gameObject.SetActive(true);
						m_StampTextureImage.MakePixelPerfect();
					}
				}, true, false);
			}
		}

		// ロック
		if (quest.IsLockedEvent() && quest.IsDlLockIcon())
		{

			// ロック表示
			Singleton<ResourceManager>.I.LoadAsyncRequest(QuestModel.Param.GetLockImagePath(quest.lockIconName), this, (asset) =>
			{ // ロード完了
				if (m_LockTextureImage != null)
				{
					m_LockTextureImage.mainTexture = (asset.asset as Texture2D);

					// テクスチャをセットしてサイズ変更
					m_LockTextureImage.MakePixelPerfect();
				}
			}, true, false);
		}

		// モンスターアイコン
		InitMonsterIcons(quest.monsterIconImg);

		// Starts the New! bounce only when m_IsNew was set above.
		NewAnimation();
		SetupLooks();
	}

	/// <summary>
	/// Builds a Param copy of the listed coop fields so the shared code can read m_Quest; fields
	/// that are not copied keep Param's defaults. isShowStatus false hides the New!, cleared and
	/// info-button badges.
	/// </summary>
	public void Open(CoopQuestModel.Quest quest, Action<UI_QuestListItem> onButton = null, bool isShowStatus = true)
	{
		var dammyQuest = new QuestModel.Param
		{
			questId = quest.questId,
			locationId = quest.listId,
			name = quest.name,
			clearRequirement = quest.clearRequirement,
			tips = quest.tips,
			hcText = quest.hcText,
			dispRestCount = quest.dispRestCount,
			bestPoint = quest.bestPoint,
			bestPointFormat = quest.bestPointFormat,
			questStampList = quest.questStampList,
			questDescriptionList = quest.questDescriptionList,
			imgAtlasPath = quest.imgAtlasPath,
			imgSpriteBG = quest.imgSpriteBG,
			imgRequirementBG = quest.imgRequirementBG,
			imgDescriptionBG = quest.imgDescriptionBG,
			imgTitleLine = quest.imgTitleLine,
			imgSubMissionDescription = quest.imgSubMissionDescription,
			colorLabelName = quest.colorLabelName,
			colorLabelTitleDifficulty = quest.colorLabelTitleDifficulty,
			colorLabelTitleQuestCode = quest.colorLabelTitleQuestCode,
			colorLabelMainMissions = quest.colorLabelMainMissions,
			colorLabelSubMissions = quest.colorLabelSubMissions,
		};

		m_Quest = dammyQuest;
		m_CoopQuest = quest;
		m_OnButton = onButton;

		m_ButtonBG.collider.enabled = (m_OnButton != null);
		m_ButtonBG.isEnabled = (m_OnButton != null);

		// Coop names get a fixed label width of 490.
		m_LabelName.width = 490;
		m_LabelName.text = quest.name;
		// The BP label's parent is activated so the battle points and their frame appear.
		m_LabelBattlePoint.transform.parent.gameObject.SetActive(true);
		m_LabelBattlePoint.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_BATTLE_POINT), quest.teamBp.ToString());
		m_LabelMainMission.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_CLEAR_CONDITION), quest.clearRequirement);

		m_LabelCampaign.text = quest.campaignDesc;
		// 推奨LV
		SetRecommendedLevel();

		// クエストの制約事項から対象モンスターとタイプを決定
		if (quest.restrict != null)
		{
			// Copies the restriction into a new QuestRestrict so the built Param holds its own
			// object.
			QuestRestrict restrict = new QuestRestrict();
			restrict.id = quest.restrict.id;
			restrict.mainType = quest.restrict.mainType;
			restrict.subType = quest.restrict.subType;
			restrict.checkVal = quest.restrict.checkVal;
			restrict.text = quest.restrict.text;
			m_Quest.restrict = restrict;
		}

		if (quest.monsterData != null && quest.monsterData.Count() > 0)
		{
			if (m_Quest.monsterData == null)
			{
				m_Quest.monsterData = new List<QuestModel.Param.MonsterInfo>();
			}
			// Replaces any monster list rather than adding to it; it is left unchanged when the
			// coop quest has no monsters.
			m_Quest.monsterData.Clear();
			m_Quest.monsterData.AddRange(quest.monsterData);
		}

		if (quest.HasRewardList)
		{ // 報酬アイテム
			// The reward list is replaced only when the coop quest reports one; ChangeViewMode
			// reads it for the reward page.
			m_Quest.rewardList.Clear();
			m_Quest.rewardList.AddRange(quest.rewardList);
		}

		// Runs after restrict has been copied so the restriction row can be built.
		UpdateQuestConstraintView(m_Quest);

		// Coop rows show neither sub-mission icons nor a quest code.
		m_PageSubMissionIcon.gameObject.SetActive(false);
		m_LabelQuestCodeHeader.gameObject.SetActive(false);
		m_LabelQuestCode.gameObject.SetActive(false);

		m_IsNeedFitWeaponIcons = quest.recommendJobList != null && quest.recommendJobList.Count > 0;
		m_FitWeaponIconRoot.SetActive(m_IsNeedFitWeaponIcons);

		if (m_IsNeedFitWeaponIcons)
		{
			// One icon per recommended job, in order; spare icons are hidden. For example, 2 jobs
			// with 3 icons show icons 0 and 1 and hide icon 2.
			for (int i = 0; i < m_FitWeaponIcons.Length; ++i)
			{
				if (quest.recommendJobList.Count <= i)
				{
					m_FitWeaponIcons[i].gameObject.SetActive(false);
					continue;
				}
				m_FitWeaponIcons[i].spriteName = CardModel.Param.GetWeaponIconSpriteName((WeaponType)quest.recommendJobList[i]);
				m_FitWeaponIcons[i].gameObject.SetActive(true);
			}
		}

		m_SpriteGateway.gameObject.SetActive(true);

		if (isShowStatus)
		{
			// New!
			m_IsNew = (quest.QuestStatus == QuestModel.Param.Status.New);
			if (m_IsNew)
			{
				Singleton<GlobalDataManager>.I.m_CommonSaveData.AddUserDidDispNewCoopQuestList(quest);
			}

			// Cleared!
			var isCleared = (quest.QuestStatus == QuestModel.Param.Status.ClearedHalfway || quest.QuestStatus == QuestModel.Param.Status.ClearedComplete);

			m_SpriteNewBG.gameObject.SetActive(m_IsNew);

			m_SpriteClearBG.gameObject.SetActive(isCleared);
		}
		else
		{
			// New!
			m_SpriteNewBG.gameObject.SetActive(false);

			// Cleared!
			m_SpriteClearBG.gameObject.SetActive(false);
		}

		m_ButtonQuestInfo.SetActive(isShowStatus);

		// Cleared? - Halfway!
		m_SpriteClearQuestionBG.gameObject.SetActive(false);

		// Unlike the Param overload, the stamp image is not reset here when there are no stamps.
		if (quest.questStampList.Count > 0)
		{
			SetupStamps(quest.questStampList);
		}

		NewAnimation();
		SetupLooks();
	}

	/// <summary>
	/// Sets m_IsAssetLoadCompleted false until the atlas callback runs, so clicks wait for the
	/// restyle. Label colors below are applied right away because they need no atlas. Without an
	/// atlas path the flag is set true at once.
	/// </summary>
	private void SetupLooks()
	{
		m_IsAssetLoadCompleted = false;
		var atlasPath = m_Quest.GetImageAtlasPath();

		if (!string.IsNullOrEmpty(atlasPath))
		{
			Singleton<ResourceManager>.I.LoadAsyncRequest(atlasPath, this, (asset) =>
			{
				m_IsAssetLoadCompleted = true;
				var atlasPrefab = asset.asset as GameObject;
				// Expects the loaded asset to be a prefab carrying a UIAtlas.
				var atlas = atlasPrefab.GetComponent<UIAtlas>();

				SetupSprite(atlas, m_SpriteBG, m_Quest.GetImgSpriteBG());
				SetupSprite(atlas, m_SpriteRequirementBG, m_Quest.GetImgRequirementBG());
				SetupSprite(atlas, m_SpriteDescriptionBG, m_Quest.GetImgDescriptionBG());

				// 画像が指定されていないなら非表示にする
				if (string.IsNullOrEmpty(m_Quest.GetImgTitleLine()))
				{
					// Without a title-line image the line under the quest code is hidden rather
					// than left with the prefab sprite.
					m_LabelQuestCodeLine.gameObject.SetActive(false);
				}
				else
				{
					SetupSprite(atlas, m_LabelQuestCodeLine, m_Quest.GetImgTitleLine());
				}

				// Custom sub-mission icons are used only when the quest names an "on" image.
				if (!string.IsNullOrEmpty(m_Quest.GetImgSubMissionOn()))
				{
					SetupSubMissionIconLooks(atlas);
				}

				SetupSpriteColor(m_LabelQuestCodeLine, m_Quest.GetColorLabelTitleQuestCode());
				foreach (var sprite in m_SubMissionTypeDescriptionSprites)
				{
					SetupSprite(atlas, sprite, m_Quest.GetImgSubMissionDescription());
				}
				// These rows were built by UpdateQuestConstraintView earlier in Open, so they
				// exist by the time the atlas arrives.
				foreach (var desc in m_DescriptList)
				{
					SetupSprite(atlas, desc.sprite, m_Quest.GetImgDescriptionBG());
				}

				SetupSprite(atlas, m_SpriteRewardBG,
					m_Quest.GetImgRequirementBG());
			});
		}
		else
		{
			m_IsAssetLoadCompleted = true;
		}
		//名前・クエストコード
		SetupLabelColor(m_LabelName, m_Quest.GetColorLabelName());
		SetupLabelColor(m_LabelQuestCodeHeader, m_Quest.GetColorLabelTitleQuestCode());
		SetupLabelColor(m_LabelQuestCode, m_Quest.GetColorLabelTitleQuestCode());
		//難易度
		SetupLabelColor(m_LabelDifficulty, m_Quest.GetColorLabelTitleDifficult());
		//クエスト要件
		var mainMissionColor = m_Quest.GetColorLabelMainMission();
		// The main-mission color reaches every label under the main-mission page (inactive ones
		// too, through the true argument), the reward count title and the reward table's labels.
		if (mainMissionColor.HasValue)
		{
			var mainMissionLabels = m_PageMainMissionDetail.GetComponentsInChildren<UILabel>(true);
			foreach (var mainMissionLabel in mainMissionLabels)
			{
				SetupLabelColor(mainMissionLabel, mainMissionColor);
			}
			SetupLabelColor(m_LabelRewardNumTitle, mainMissionColor);
			UpdateRewardItemLabelColor(mainMissionColor.Value);
		}
		//サブミッション
		var subMissionColor = m_Quest.GetColorLabelSubMission();
		if (subMissionColor.HasValue)
		{
			foreach (var subMissionLabel in m_LabelSubMissions)
			{
				SetupLabelColor(subMissionLabel, subMissionColor);
			}
		}
		SetupLabelColor(m_LabelRewardTitle, m_Quest.GetColorLabelName());
		SetupLabelColor(m_LabelNoRewardItem, m_Quest.GetColorLabelName());
	}

	// 各サブミッションのアイコンを設定
	// クエスト監修でそういうことになった
	private void SetupSubMissionIconLooks(UIAtlas atlas)
	{
		for (int i = 0; i < m_SpriteSubMissions.Count; i++)
		{
			string spriteName = (!m_Quest.SubMissions[i].IsCleared)
				? m_Quest.GetImgSubMissionOff()
				: m_Quest.GetImgSubMissionOn();
			SetupSprite(atlas, m_SpriteSubMissions[i], spriteName);
			SetupSprite(atlas, m_SpriteSubMissionsFromSubMissionDetail[i], spriteName);
		}
	}

	/// <summary>
	/// Stops any running cycle and rebuilds the stamp list with one entry per stamp. It loads every
	/// path in one batch request, then shows the first stamp at full alpha and starts the cycle
	/// only when there are two or more. A stamp with no image leaves a null path in the batch.
	/// </summary>
	private void SetupStamps(List<QuestModel.Param.QuestStamp> questStampList)
	{
		m_StampTextureImage.alpha = 1f;

		if (m_StampCoroutine != null)
		{
			StopCoroutine(m_StampCoroutine);
			m_StampCoroutine = null;
		}
		m_QuestStampDatas.Clear();

		string[] stampPaths = new string[questStampList.Count];
		for (int i = 0; i < questStampList.Count; i++)
		{
			var data = new QuestStampData();

			var item = questStampList[i];
			if (!string.IsNullOrEmpty(item.stampImg))
			{
				stampPaths[i] = QuestModel.Param.GetStampImagePath(item.stampImg);
			}

			Vector2 offset = Vector2.zero;
			if (!string.IsNullOrEmpty(item.stampOffset))
			{
				string[] setStr = item.stampOffset.Split(new char[] { ',' });
				if (2 == setStr.Length)
				{
					// Same "x,y" integer format as the single-stamp offset; anything else leaves
					// (0, 0).
					offset.x = int.Parse(setStr[0]);
					offset.y = int.Parse(setStr[1]);
				}
			}
			data.offset = offset;
			m_QuestStampDatas.Add(data);
		}

		if (stampPaths != null)
		{
			Singleton<ResourceManager>.I.LoadAsyncRequest(stampPaths.ToList(), this, (asset) =>
			{
				// this != null uses Unity's destroyed-object check, so a row removed before the
				// load finished does nothing.
				if (this != null && asset != null && asset.results != null)
				{
					for (int i = 0; i < stampPaths.Length; i ++)
					{
						// Batch results are keyed by path, so each texture goes back to the stamp
						// at the same index.
						m_QuestStampDatas[i].texture = (asset.results[stampPaths[i]].asset as Texture2D);
					}

					// Shows the first stamp at its own offset; alpha was reset to 1 at the top in
					// case an earlier cycle left it mid-fade.
					m_StampTextureImage.mainTexture = m_QuestStampDatas[0].texture;
					m_StampTextureImage.transform.localPosition = m_QuestStampDatas[0].offset;

					m_StampTextureImage.gameObject.SetActive(true);
					m_StampTextureImage.MakePixelPerfect();

					if (1 < m_QuestStampDatas.Count)
					{
						if (m_StampCoroutine != null)
						{
							StopCoroutine(m_StampCoroutine);
							m_StampCoroutine = null;
						}
						m_StampCoroutine = StartCoroutine(QuestStampUpdate());
					}
				}
			});
		}
	}

	static readonly Vector3 DESCRIPTION_BASE_POSITION = new Vector3(-4, -19, 0);

	public void Open(string name, string questCode, Action<UI_QuestListItem> onButton = null) {}

	/// <summary>
	/// Splits a '|'-separated list of monster ids and creates one UI_MonsterIcon per id under the
	/// roots, in reverse order. An entry that is not an integer is skipped but still uses up its
	/// index. For example, "10|20" with 2 roots puts 10 under root 1 and 20 under root 0.
	/// </summary>
	protected void InitMonsterIcons(string monsterIcons)
	{
		// オブジェクトなし
		if (m_MonsterIconRoots == null || m_MonsterIconRoots.Length == 0)
		{
			return;
		}

		// 無駄な空データである
		if (string.IsNullOrEmpty(monsterIcons))
		{
			return;
		}

		// モンスターIDを分解
		string[] idList = monsterIcons.Split(new char[] { '|' });

		// 配列がない
		if (Util.Empty(idList))
		{
			return;
		}

		// モンスターアイコン生成
		for (int i = 0; i < idList.Length; ++i)
		{
			// ルート数以下でしかモンスターを表示できない
			if (i >= m_MonsterIconRoots.Length)
			{
				break;
			}

			// モンスターIDをintに変換
			int monsterId = 0;
			if (!int.TryParse(idList[i], out monsterId))
			{
				continue;
			}

			// 表示場所のオブジェクトを取得(idListと逆の並びで表示するように変更)
			GameObject iconRoot = m_MonsterIconRoots[GetMonsterIconPosition(idList.Length, i)];

			// アイコンオブジェクトを生成
			var icon = UI_Util.CreateUI<UI_MonsterIcon>(iconRoot.transform);

			// モンスターIDをセット
			var info = new QuestModel.Param.MonsterInfo();
			info.id = monsterId;
			icon.SetMonsterInfo(info);

			// 見た目を調整
			icon.SetIconSize(64);
			// Icons are 64 units and enabled for requests before Setup builds them.
			icon.SetRequestEnable(true);

			// モンスターアイコン生成
			icon.Setup();
		}
	}

	/// <summary>
	/// 表示順を指定ルートまでに留める
	/// 
	/// 表示順を逆にする
	/// </summary>
	/// <param name="iconsLength"></param>
	/// <param name="index"></param>
	/// <returns></returns>

	private int GetMonsterIconPosition(int iconsLength, int index)
	{
		int position = iconsLength - index - 1;
		position = Mathf.Min(position, iconsLength - 1);
		position = Mathf.Max(position, 0);
		return position;
	}

	/// <summary>
	/// The background height comes from the layout chosen in AdjustLayoutForLineCount, so the value
	/// is final only after Open.
	/// </summary>
	public virtual int GetHeight()
	{
		return m_SpriteBG.height;
	}

	public void NewAnimation()
	{
		if (m_IsNew)
		{
			NewAnimation(m_SpriteNewBG.gameObject, m_SpriteNewShine);
		}
	}

	/// <summary>
	/// Endless bounce: the object is squashed to (1.25, 0.5), springs elastically to full size over
	/// 0.75 s, then resets the shine animation, waits 2 s, snaps back to the squash and calls
	/// itself again. Stopping the tween named "NewAnimation" first keeps repeated calls from
	/// stacking loops.
	/// </summary>
	public void NewAnimation(GameObject obj, UISpriteAnimation spriteAnimation)
	{
		iTween.StopByName(obj, "NewAnimation");

		Vector3 startScale = new Vector3(1.25f, 0.5f, 1.0f);

		Action completeAction = () =>
		{
			spriteAnimation.Reset();

			Action callback = () =>
			{
				NewAnimation(obj, spriteAnimation);
			};

			iTween.ScaleTo(obj, iTween.Hash(
				"name", "NewAnimation",
				"scale", startScale,
				"islocal", true,
				"time", 0.01f,
				"delay", 2.0f,
				"oncomplete", callback));
		};

		obj.transform.localScale = startScale;

		iTween.ScaleTo(obj, iTween.Hash(
			"name", "NewAnimation",
			"scale", Vector3.one,
			"islocal", true,
			"time", 0.75f,
			"easetype", iTween.EaseType.easeOutElastic,
			"oncomplete", completeAction));
	}

	/// <summary>
	/// Does nothing without an atlas or sprite name, so the prefab's sprite stays as it is.
	/// </summary>
	private void SetupSprite(UIAtlas atlas, UISprite sprite, string spriteName)
	{
		if (atlas == null || string.IsNullOrEmpty(spriteName))
		{
			return;
		}

		sprite.atlas = atlas;
		sprite.SetSprite(spriteName);
	}

	/// <summary>
	/// A null color keeps the widget's current color.
	/// </summary>
	private void SetupSpriteColor(UISprite sprite, Color? color)
	{
		if (color.HasValue)
		{
			sprite.color = color.Value;
		}
	}
	private void SetupLabelColor(UILabel label, Color? color)
	{
		if (color.HasValue)
		{
			label.color = color.Value;
		}
	}

	/// <summary>
	/// Shows the pages for the mode; Max shows none. The top info is hidden on the reward page
	/// unless the current layout asks for the title there. Reward items are set up each time the
	/// reward page is entered.
	/// </summary>
	public virtual void ChangeViewMode(ViewMode mode)
	{
		m_CurrentViewMode = mode;

		m_PageName.gameObject.SetActive(mode == ViewMode.Name);
		m_PageMainMissionDetail.gameObject.SetActive(mode == ViewMode.Name);
		m_PageSubMissionIcon.gameObject.SetActive(mode == ViewMode.Name);
		m_PageSubMissionDetail.gameObject.SetActive(mode == ViewMode.SubMission);
		m_PageRewardInfo.gameObject.SetActive(mode == ViewMode.RewardInfo);

		var isSeenThrough =
			m_CurrentLayout.isNeedQuestTitleInRewardPage || !(mode == ViewMode.RewardInfo);
		// Comparing activeSelf first skips an unneeded SetActive call.
		if (m_TopInfoRoot.activeSelf != isSeenThrough)
		{
			m_TopInfoRoot.SetActive(isSeenThrough);
		}

		m_FitWeaponIconRoot.SetActive(m_IsNeedFitWeaponIcons && isSeenThrough);
		if (mode == ViewMode.RewardInfo)
		{
			if(m_Quest.HasRewardList)
			{ // 報酬アイテム
				SetupRewardItem(m_Quest.rewardList);
			}
		}
	}

	/// <summary>
	/// Routes a click by the pressed object's name. A disabled message takes priority over the
	/// callback, and the callback is held back until the atlas has loaded.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button Quest Info":
				// From the reward page the monster info list opens on its reward page; otherwise
				// it opens on its default page.
				if (m_CurrentViewMode == ViewMode.RewardInfo)
				{
					Singleton<OutGameManager>.I.Menu.OpenMonsterInfoList(m_Quest,
							Singleton<UIManager>.I.SystemGUIParent.transform, null, UI_MonsterInfoList.PageType.Reward);
				}
				else
				{
					Singleton<OutGameManager>.I.Menu.OpenMonsterInfoList(m_Quest,
						Singleton<UIManager>.I.SystemGUIParent.transform);
				}
				break;
			default:
				if (!string.IsNullOrEmpty(m_disabledMessage))
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, m_disabledMessage);
				}
				else if (m_OnButton != null && m_IsAssetLoadCompleted)
				{
					m_OnButton(this);
				}
				break;
		}
	}

	/// <summary>
	/// An empty name leaves the stored path unchanged; otherwise the coop campaign icon asset path
	/// is stored.
	/// </summary>
	public void SetCampaignIconName(string iconName)
	{
		if( string.IsNullOrEmpty(iconName) == true )
		{
			return;
		}

		m_campaignIconName = AssetModel.CoopQuest.GetCampaignIconAssetPath( iconName );
	}
	/// <summary>
	/// クエストの表記を制御
	/// </summary>
	/// <param name="quest"></param>
	public void UpdateQuestConstraintView(QuestModel.Param quest)
	{
		m_GradeBG.SetActive(false);
		for (int i = 0; i < m_GradeList.Length; i++)
		{
			m_GradeList[i].gameObject.SetActive(false);
		}

		int grade = quest.bestRank;
		// The grade is shown unless bestRank is -2 or lower or the quest is a tournament. At -1,
		// or any index outside m_GradeList, only the background shows.
		bool isDispGrade = !(grade <= -2 || quest.IsTournament);
		if (isDispGrade)
		{
			m_GradeBG.SetActive(true);
			if (0 <= grade && grade < m_GradeList.Length) m_GradeList[grade].gameObject.SetActive(true);
		}

		// リストクリア
		foreach (var oldDesc in m_DescriptList)
		{
			if (oldDesc != null && oldDesc.sprite != null)
			{
				// Destroys the rows from the previous quest so a reused row does not stack clones.
				Destroy(oldDesc.sprite.gameObject);
			}
		}
		m_DescriptList.Clear();

		// とくきじこう
		if (!string.IsNullOrEmpty(quest.situationText))
		{
			m_DescriptList.Add(CreateDescription(quest.situationText));
		}

		// 制限クエスト文言表示設定
		if (!string.IsNullOrEmpty(quest.dispRestCount))
		{
			m_DescriptList.Add(CreateDescription(quest.dispRestCount));
		}
		else if (quest.restrict != null && !string.IsNullOrEmpty(quest.restrict.text))
		{
			var message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_RESTRICT_CONDITION), quest.restrict.text);

			m_DescriptList.Add(CreateDescription(message));
		}

		// ハンデ表示
		if (!string.IsNullOrEmpty(quest.hcText))
		{
			var message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_HANDIDCAP_DESCRIPTION), quest.hcText);

			m_DescriptList.Add(CreateDescription(message));
		}
		else if (0 < quest.needEventMoney)
		{
			// 設定されているのを見て作る
			if (!string.IsNullOrEmpty(quest.needEventMoneyFormat))
			{
				var message = quest.needEventMoneyFormat;
				m_DescriptList.Add(CreateDescription(message));
			}
			else
			{
				// デフォルト表記
				var message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SHAREHOUSE_USE_EVENT_MONEY), quest.needEventMoney);

				// 持ち金足りなかったら警告
				var shareStatusColor = SHARE_STATUS_COLOR;
				var shareStatus = Singleton<GlobalDataManager>.I.ShareHouseStatus;
				// Missing share-house status counts as not enough money, so the row turns red.
				if (shareStatus == null || shareStatus.eventMoney < quest.needEventMoney)
				{
					shareStatusColor = Color.red;
				}

				m_DescriptList.Add(CreateDescription(message,
					label => label.color = shareStatusColor));
			}
		}

		// スコア表示
		QuestDescription scoreDescription = null;
		// A preformatted bestPointFormat takes priority; otherwise a bestPoint of 0 or more is
		// formatted, and -1 means no score row.
		if (!string.IsNullOrEmpty(quest.bestPointFormat))
		{
			scoreDescription = CreateDescription(quest.bestPointFormat);
		}
		else if (-1 < quest.bestPoint)
		{
			string message = string.Format(
					Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_BESTPOINT_COND), quest.bestPoint);
			scoreDescription = CreateDescription(message);
		}

		// サブスコアをスコアに対してたてぼし
		if (scoreDescription != null)
		{
			if (!string.IsNullOrEmpty(quest.subScore))
			{
				var subDescription = CreateDescription(quest.subScore,
					label =>
					{
						label.supportEncoding = quest.useEncodingSupportText;
						label.color = Color.white;
					});

				if (isDispGrade)
				{
					AdjustLayoutForGrade(subDescription.sprite, subDescription.label);
				}

				// The sub-score's background is hidden and its object is reparented onto the score
				// row at the same origin with a right pivot, so both texts share one line. It is
				// never added to the list itself; destroying the score row's GameObject also
				// destroys it as a child.
				subDescription.sprite.enabled = false;
				subDescription.sprite.transform.parent = scoreDescription.sprite.transform;
				subDescription.sprite.transform.localPosition = Vector3.zero;
				subDescription.label.pivot = UIWidget.Pivot.Right;
			}
			m_DescriptList.Add(scoreDescription);
		}

		// ベストタイム表示
		long bestTimeVal = quest.bestTime;
		if (bestTimeVal > -1)
		{
			// bestTime is in milliseconds: -1 hides the row and 0 shows "-". For example, 83500
			// gives 1 minute, 83 % 60 = 23 seconds and 8350 % 100 = 50 hundredths, shown as
			// "01:23.50".
			string bestTimeStr = "BEST RECORD: -";
			if (bestTimeVal > 0)
			{
				int min = (int)((float)bestTimeVal / 1000 / 60);
				int sec = (int)((float)bestTimeVal / 1000) % 60;
				int msec = (int)((float)bestTimeVal / 1000 * 100) % 100;
				bestTimeStr = string.Format("BEST RECORD: {0:D2}:{1:D2}.{2:D2}", min, sec, msec);
			}
			m_DescriptList.Add(CreateDescription(bestTimeStr));
		}

		if (isDispGrade && m_DescriptList.Count == 0)
		{
			// With a grade shown and no rows, a null placeholder makes the count at least 1, so
			// the layout index is at least 1 and later rows start at slot 1.
			m_DescriptList.Add(null);
		}

		if (!string.IsNullOrEmpty(quest.supportText))
		{
			m_DescriptList.Add(CreateDescription(quest.supportText,
				label =>
				{
					label.supportEncoding = quest.useEncodingSupportText;
					label.color = Color.white;
				}));
		}

		if ( quest.questDescriptionList != null )
		{
			foreach ( string desc in quest.questDescriptionList )
			{
				if(string.IsNullOrEmpty(desc))
				{
					continue;
				}
				m_DescriptList.Add(CreateDescription(desc));
			}
		}

		AdjustLayoutForLineCount(m_DescriptList, isDispGrade);

		// The template is hidden; CreateDescription activated each clone itself.
		m_DescriptionLabelOriginal.SetActive(false);
	}

	/// <summary>
	/// Clones the template under the same parent with the template's scale and position; setupLabel
	/// runs after the text is set, so it can override color or encoding. The caller decides where
	/// the row goes in m_DescriptList.
	/// </summary>
	private QuestDescription CreateDescription(string description,
		Action<UILabel> setupLabel = null)
	{
		// 見出し表示の場合もこっちに入る
		var go = (GameObject)GameObject.Instantiate(m_DescriptionLabelOriginal);
		go.SetActive(true);

		var goTransform = go.transform;
		var refTransform = m_DescriptionLabelOriginal.transform;
		goTransform.parent = refTransform.parent;
		goTransform.localScale = refTransform.localScale;
		goTransform.localPosition = refTransform.localPosition;

		var desc = new QuestDescription();
		desc.sprite = go.GetComponent<UISprite>();
		desc.label = go.GetComponentInChildren<UILabel>();
		if (desc.label != null)
		{
			desc.label.text = description;
			if (setupLabel != null)
			{
				setupLabel(desc.label);
			}
		}

		return desc;
	}

	/// <summary>
	/// Row i is placed 29 units above the base per index, for example i = 2 gives (-4, 39, 0); null
	/// entries keep their slot empty. The layout index is min(count, last index). Past the last
	/// layout, each extra row adds 30 to the height and moves the detail page down 10. For example,
	/// 4 layouts and 6 rows give index 3 and a difference of 3, adding 90 to the height and moving
	/// the page down 30.
	/// </summary>
	private void AdjustLayoutForLineCount(List<QuestDescription> list, bool isDispGrade)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			var q = list[i];
			if (q == null)
			{
				// 見出し無し
				continue;
			}

			var sprite = q.sprite;
			sprite.transform.localPosition = DESCRIPTION_BASE_POSITION + (Vector3.up * 29 * i);

			if (isDispGrade)
			{
				AdjustLayoutForGrade(sprite, q.label);
			}
		}

		if (isDispGrade)
		{
			// In grade mode the requirement background gets its own sprite and an offset of 1,
			// which makes it 1 unit wider and 1 unit further left than the description rows.
			m_SpriteRequirementBG.spriteName = "pl_nquest7";
			AdjustLayoutForGrade(m_SpriteRequirementBG, m_LabelMainMission, 1);
		}

		// クエストコンストレイント数に応じてレイアウト調整
		int layoutIndex = Mathf.Min(list.Count, m_Layouts.Length - 1);
		m_CurrentLayout = m_Layouts[layoutIndex];

		m_SpriteBG.height = m_CurrentLayout.SpriteBGHeight;
		m_LabelName.transform.localPosition = m_CurrentLayout.NamePosition;
		m_PageSubMissionIcon.transform.localPosition = m_CurrentLayout.SubmissionPosition;
		m_PageSubMissionDetail.transform.localPosition = m_CurrentLayout.SubmissionDetailPosition;
		// AddLocalPositionY adds to the current y rather than setting it.
		m_PageRewardTitleLabel.AddLocalPositionY( m_CurrentLayout.rewardItemHeightDiff );

		int layoutIndexDiff = list.Count - m_Layouts.Length + 1;
		if (0 < layoutIndexDiff)
		{
			m_SpriteBG.height += 30 * layoutIndexDiff;
			m_PageSubMissionDetail.transform.localPosition += new Vector3(0f, -10f * layoutIndexDiff, 0f);
		}
	}

	/// <summary>
	/// Narrows a row to the grade width and scales its label by the same ratio. For example,
	/// SpriteWidth 400 on a 500-wide sprite gives 0.8, so a 450-wide label becomes 360. The
	/// sprite's x is set to SpritePosX minus offset, while the label's x is shifted by SpritePosX.
	/// </summary>
	private void AdjustLayoutForGrade(UISprite sprite, UILabel label, int offset = 0)
	{
		// フォントサイズに合わせてラベル幅スケール調整
		float scale = (float)m_GradeLayoutInfo.SpriteWidth / (float)sprite.width;

		sprite.width = m_GradeLayoutInfo.SpriteWidth + offset;
		var pos = sprite.transform.localPosition;
		pos.x = (m_GradeLayoutInfo.SpritePosX - offset);
		sprite.transform.localPosition = pos;

		label.width = Mathf.RoundToInt((float)label.width * scale);
		var labelPos = label.transform.localPosition;
		labelPos.x += m_GradeLayoutInfo.SpritePosX;
		label.transform.localPosition = labelPos;
	}

	/// <summary>
	/// Runs until it is stopped: it waits, fades the stamp out, moves to the next stamp (wrapping 0
	/// → 1 → 2 → 0 for three), swaps texture and position while invisible, then fades in. Only
	/// SetupStamps and OnEnable stop or restart it, through m_StampCoroutine.
	/// </summary>
	private IEnumerator QuestStampUpdate()
	{
		int textureIndex = 0;
		while( true )
		{
			yield return new WaitForSeconds(m_WaitTime);

			iTween.ValueTo(m_StampTextureImage.gameObject, iTween.Hash(
				"name", m_StampTweenName,
				"from", 1f,
				"to", 0f,
				"time", m_ChangeTime,
				"onupdate", (System.Action< float >)((v) =>
				{
					m_StampTextureImage.alpha = v;
				})));

			yield return new WaitForSeconds(m_ChangeTime);

			textureIndex++;
			// Wraps to the first stamp after the last one.
			if(m_QuestStampDatas.Count - 1 < textureIndex)
			{
				textureIndex = 0;
			}

			var data = m_QuestStampDatas[textureIndex];
				m_StampTextureImage.mainTexture = data.texture;
				m_StampTextureImage.transform.localPosition = data.offset;
				m_StampTextureImage.MakePixelPerfect();

			iTween.ValueTo(m_StampTextureImage.gameObject, iTween.Hash(
				"name", m_StampTweenName,
				"from", 0f,
				"to", 1f,
				"time", m_ChangeTime,
				"onupdate", (System.Action< float >)((v) =>
				{
					m_StampTextureImage.alpha = v;
				})));

			yield return new WaitForSeconds(m_ChangeTime);
		}
	}

	/// <summary>
	/// 報酬アイテムのセットアップ(小隊編成がオーバーライド)
	/// </summary>
	public virtual void SetupRewardItem( List<Reward> rewardItems )
	{}
	/// <summary>
	/// 報酬アイテムのセットアップ
	/// </summary>
	protected void SetupRewardItem(List<ItemModel.Param> rewardItems )
	{
		m_LabelNoRewardItem.gameObject.SetActive( rewardItems.Count == 0 );
		m_QuestRewardInfo.Setup( rewardItems, m_IsLocked );
	}
	
	private void UpdateRewardItemLabelColor(Color color)
	{
		m_QuestRewardInfo.SetLabelColor( color );
	}

	public enum ItemType
	{
		Quest = 0,			// クエスト
		BeforeTalk = 1,		// 準備会話
		AfterTalk = 2,		// 会話
		ProgressTalk = 3,	// 進行会話
		DungeonTalk = 4,
	}

	public enum ViewMode
	{
		Name = 0,
		SubMission = 1,
		RewardInfo = 2,

		/// <summary>
		/// Max follows the three real modes; passing it to ChangeViewMode hides all three pages.
		/// </summary>
		Max = 3,
	}

	[System.Serializable]
	public class LayoutInfo
	{
		public int SpriteBGHeight;
		public Vector3 NamePosition;
		public Vector3 SubmissionPosition;
		public Vector3 SubmissionDetailPosition;
		public float rewardItemHeightDiff;
		public bool isNeedQuestTitleInRewardPage;
	}

	[System.Serializable]
	public class GradeLayoutInfo
	{
		public int SpriteWidth;
		public float SpritePosX;
	}

	/// <summary>
	/// Pairs a cloned row's background sprite with its label; CreateDescription leaves either one
	/// null if the template lacks it.
	/// </summary>
	public class QuestDescription
	{
		public UISprite sprite = null;
		public UILabel label = null;
	}

	/// <summary>
	/// An item reward as type, id and count, consumed by overrides of the virtual SetupRewardItem.
	/// </summary>
	public class Reward
	{
		public Refer.ItemType type;
		public int id;
		public int num;

		public Reward(Refer.ItemType type, int id, int num)
		{
			this.type = type;
			this.id = id;
			this.num = num;
		}
	}
}
