/*
 * Plays an animated area-score result panel: Init stores the quest result and theme,
 * GetPreLoadPaths lists the assets that theme needs, and Open starts the OpenImp coroutine.
 * OpenImp runs fixed stages (window, this run's result, bonus rows, this run's score count-up,
 * then the total with its gauge), each waiting for a tween's completion to lower iTweenWait. The
 * total count-up stops at each reward threshold in getRewards: StarTotalCountUp,
 * OnCompleteTotalCountUp and ShowBorderOver call each other, advancing idxAchieveScore once per
 * crossed threshold, until waitStep clears. The OK button then clears wait_close, the window
 * slides out and Close invokes the caller's callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_ResultAreaScoreAchieve : MonoBehaviour
{
	private const string PATH_LOGO = "Logo/Prefabs/AreaScoreAchieve/";
	//ランクアップ時ロゴ
	private const string PATH_LOGO_ACHIEVE_HEAD = "logo_rankup_";
	/// <summary>
	/// Rank-up logos live in a theme subfolder, e.g. rank 3 resolves to PATH_LOGO + theme +
	/// "/logo_rankup_3.prefab".
	/// </summary>
	private const string PATH_LOGO_ACHIEVE_TAIL = ".prefab";
	/// <summary>
	/// Unlike the rank-up logos, the reward logo is loaded straight from PATH_LOGO with no theme
	/// folder.
	/// </summary>
	private const string PATH_LOGO_GET_REWARD = "logo_get_reward.prefab";

	// テクスチャのパスとファイル名(エリアスコアイベントの背景とランクのフレームを表示用)	
	private const string PATH_TEX = "TexturesDL/Quest/AreaScoreAchieve/";
	private const string PATH_TEX_TOP = "top.png";
	//ランク
	private const string PATH_TEX_RANK_HEAD = "rank_";
	/// <summary>
	/// Rank textures are built as PATH_TEX + theme + "/rank_" + rank + ".png" by both
	/// GetPreLoadPaths and setTexRank.
	/// </summary>
	private const string PATH_TEX_RANK_TAIL = ".png";
	//スコアのアイコン
	private const string PATH_TEX_RESULT_ICON = "icn_score.png";

	/// <summary>
	/// Theme folder name taken from the result in Init; every themed path is built from it, so
	/// paths built before Init use an empty folder name.
	/// </summary>
	private string strThemePath = string.Empty;

	// SkipOK用のモード
	private enum SkipMode
	{
		Default,
	};
	private SkipMode skip_mode = SkipMode.Default;
	/// <summary>
	/// Set by a background tap and cleared by resetAutoSkip at the start of each stage, so a tap
	/// only speeds up the stage that is playing.
	/// </summary>
	private bool auto_skip = false;

	[SerializeField]
	private GameObject m_WindowObj;

	[SerializeField]
	private UITexture m_TextureTop;
	[SerializeField]
	private UILabel m_LabelLocationName;
	[SerializeField]
	private UILabel m_LabelQuestName;

	//今回のスコアを表示するオブジェクト
	[SerializeField]
	private GameObject m_PlaceQuestResult;
	[SerializeField]
	private GameObject m_PlaceBonus;
	[SerializeField]
	private UILabel m_LabelBonusText;
	[SerializeField]
	private UILabel m_LabelBonusValue;

	[SerializeField]
	private GameObject m_PlaceQuestScore;
	[SerializeField]
	private UITexture m_TextureScoreIcon;
	[SerializeField]
	private UILabel m_LabelScore;
	[SerializeField]
	private UILabel m_LabelScoreUnit;

	//合計スコアを表示するオブジェクト
	[SerializeField]
	private GameObject m_PlaceTotal;
	[SerializeField]
	private GameObject m_PlaceTotalNoNext;
	[SerializeField]
	private GameObject m_PlaceTotalNextValue;
	[SerializeField]
	private UITexture m_TextureRank;
	[SerializeField]
	private UILabel m_LabelTotalScore;		//合計スコア
	[SerializeField]
	private UILabel m_LabelTotalScoreUnit;
	[SerializeField]
	private UISlider m_SliderGauge;
	[SerializeField]
	private UILabel m_LabelNextValue;	//次のランクまで

	[SerializeField]
	private GameObject m_PlaceLogo;
	[SerializeField]
	private GameObject m_PlaceLogoBgCol;
	[SerializeField]
	private GameObject m_PlaceReward;

	[SerializeField]
	private UIButton m_ButtonOK;

	//ここからハンディキャップ
	[SerializeField]
	[Header("ハンディキャップ")]
	private UILabel m_handicapTitleLabel;
	[SerializeField]
	private UILabel m_handicapValueLabel;
	//ここまでハンディキャップ

	//ここからボーナスノード
	[SerializeField]
	[Header("ボーナスノード")]
	private UI_ResultAreaScoreBonusNode m_bonusNodeBase;
	[SerializeField]
	private UIGridFit m_gridFit;
	//ここまでボーナスノード

	//ここから報酬アイコン
	[SerializeField]
	[Header("報酬アイコン")]
	private UI_PresentIcon m_presentIcon;
	[SerializeField]
	private UILabel m_presentNum;
	[SerializeField]
	private Transform iconTrans;
	//ここまで報酬アイコン

	private List<UI_ResultRewardDialog.ListItemData> m_ListItemDataList = new List<UI_ResultRewardDialog.ListItemData>();

	/// <summary>
	/// Stored by OpenImp from Open's argument and invoked by Close.
	/// </summary>
	private System.Action m_OnClose;

	/// <summary>
	/// Cleared only by the OK button through startClose; OpenImp waits on it before sliding the
	/// window out.
	/// </summary>
	private bool wait_close = true;
	/// <summary>
	/// True while the total count-up, including any rank-up logos and reward displays, is still
	/// running; OpenImp waits on it before showing the OK button.
	/// </summary>
	private bool waitStep = false;

	/// <summary>
	/// Parameter
	/// </summary>
	private QuestCompleteModel.Param m_Result = new QuestCompleteModel.Param();

	/// <summary>
	/// 報酬アイコン構造体
	/// </summary>
	private struct RewardIcon
	{
		public UI_PresentIcon.IconInfo iconInfo;
		public int num;
		public float scale;

		/// <summary>
		/// The 1.0 default only applies through this constructor; new RewardIcon() leaves scale at
		/// 0 and iconInfo at its default.
		/// </summary>
		public RewardIcon(UI_PresentIcon.IconInfo iconInfo, int num,float scale = 1.0f)
		{
			this.iconInfo = iconInfo;
			this.num = num;
			this.scale = scale;
		}
	}

	/// <summary>
	/// 達成報酬のインデックス
	/// </summary>
	private int idxAchieveScore = 0;
	/// <summary>
	/// 今どの数値までカウントアップしてるかの値
	/// </summary>
	private int m_NowCountValue = 0;
	/// <summary>
	/// スコアカウントアップの時のSE用変数
	/// </summary>
	private int m_CountSE = 0;

	/// <summary>
	/// プリロードPath配列取得
	/// </summary>
	/// <returns></returns>
	public List<string> GetPreLoadPaths()
	{
		// Reads m_Result and strThemePath, so it gives usable paths only after Init; it adds the
		// reward logo, top and icon textures and lastInfo's rank texture, plus one logo and one
		// rank texture per entry in getRewards.
		List<string> pathList = new List<string>();

		// 報酬獲得ロゴ
		pathList.Add(PATH_LOGO + PATH_LOGO_GET_REWARD);

		// 背景テクスチャ
		pathList.Add(PATH_TEX + strThemePath + "/" + PATH_TEX_TOP);
		// スコアのアイコン用
		pathList.Add(PATH_TEX + strThemePath + "/" + PATH_TEX_RESULT_ICON);

		// 現在のリザルト
		pathList.Add(PATH_TEX + strThemePath + "/" + PATH_TEX_RANK_HEAD + "" + m_Result.retRewards.areaScoreAchieveRewards.lastInfo.rank + PATH_TEX_RANK_TAIL);

		//獲得報酬ごとのランクアップロゴとランク
		for(int i = 0; i < m_Result.retRewards.areaScoreAchieveRewards.getRewards.Count; i++)
		{
			// An entry that keeps the same rank later uses the get-reward logo instead, but its
			// rank-up logo path is still listed here.
			pathList.Add(PATH_LOGO + strThemePath + "/" + PATH_LOGO_ACHIEVE_HEAD + "" + m_Result.retRewards.areaScoreAchieveRewards.getRewards[i].rank + PATH_LOGO_ACHIEVE_TAIL);
			pathList.Add(PATH_TEX + strThemePath + "/" + PATH_TEX_RANK_HEAD + "" + m_Result.retRewards.areaScoreAchieveRewards.getRewards[i].rank + PATH_TEX_RANK_TAIL);
		}

		return pathList;
	}

	/// <summary>
	/// Replaces whatever m_WindowObj was assigned in the Inspector with the child named "Anchor";
	/// Init and OpenImp both rely on it.
	/// </summary>
	public void Awake()
	{
		// 各UI要素参照
		var self_transform = this.gameObject.transform;
		// 親Window
		m_WindowObj = self_transform.FindChild("Anchor").gameObject;
	}

	public void OnDestroy()
	{
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="in_result"></param>
	public void Init(QuestCompleteModel.Param in_result)
	{
		m_Result = in_result;
		// Must be set before GetPreLoadPaths or OpenImp builds any themed path.
		strThemePath = m_Result.retRewards.areaScoreAchieveRewards.theme;

		// The window and OK button stay hidden until OpenImp reveals them.
		m_WindowObj.gameObject.SetActive(false);
		m_ButtonOK.gameObject.SetActive(false);

		m_LabelLocationName.text = Singleton<GlobalDataManager>.I.m_CurrentLocation.name;
		m_LabelQuestName.text = Singleton<GlobalDataManager>.I.m_CurrentQuest.name;
	}

	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="in_assets"></param>
	/// <param name="onClose"></param>
	public void Open(AssetsModel in_assets, System.Action onClose)
	{
		// The coroutine runs on this component, so the whole sequence only continues while this
		// object stays active.
		StartCoroutine(OpenImp(onClose));
	}

	//エリアスコア画面の開始
	private IEnumerator OpenImp(System.Action onClose)
	{
		m_OnClose = onClose;
		// Each stage sets this to 1 and a tween's oncomplete lowers it to 0; the wait loops poll
		// it once per frame.
		int iTweenWait = 0;

		m_WindowObj.gameObject.SetActive(false);
		m_ButtonOK.gameObject.SetActive(false);

		m_PlaceQuestResult.gameObject.SetActive(false);
		m_PlaceBonus.gameObject.SetActive(false);
		m_LabelBonusText.text = string.Empty;
		m_LabelBonusValue.text = string.Empty;
		m_PlaceQuestScore.gameObject.SetActive(false);
		m_LabelScore.text = string.Empty;
		m_LabelScoreUnit.text = m_Result.retRewards.areaScoreAchieveRewards.unit;
		m_PlaceTotal.SetActive(false);
		m_LabelTotalScore.text = string.Empty;
		m_LabelTotalScoreUnit.text = m_Result.retRewards.areaScoreAchieveRewards.unit;
		m_handicapValueLabel.text = "";
		m_handicapTitleLabel.text = "";
		m_presentNum.text = "";
		m_TextureRank.gameObject.SetActive(false);
		m_presentIcon.gameObject.SetActive(false);

		{
			// A missing top texture leaves the UITexture unchanged; when found, the widget is
			// resized to the texture's pixel size.
			var tex = Singleton<ResourceManager>.I.Load(PATH_TEX + strThemePath + "/" + PATH_TEX_TOP) as Texture2D;
			if(tex != null)
			{
				m_TextureTop.mainTexture = tex;
				m_TextureTop.width = tex.width;
				m_TextureTop.height = tex.height;
			}
		}
		{
			var tex = Singleton<ResourceManager>.I.Load(PATH_TEX + strThemePath + "/" + PATH_TEX_RESULT_ICON) as Texture2D;
			if(tex != null)
			{
				m_TextureScoreIcon.mainTexture = tex;
			}
		}

		resetAutoSkip();
		setSkipMode(SkipMode.Default);

		// This first slide-in has no "iTweenSkipOK" name, so a background tap cannot complete it
		// early.
		iTweenWait = 1;
		m_WindowObj.gameObject.SetActive(true);

		//画面表示演出
		{
			// The start point is 1280 units right of the window's current local position, and
			// MoveFrom animates from there back to where it is now.
			Vector3 posStart = m_WindowObj.transform.localPosition + Vector3.right * 1280.0f;
			Vector3 posEnd = m_WindowObj.transform.localPosition;
			iTween.MoveFrom(this.gameObject, iTween.Hash(
			"position", posStart,
			"time", 0.5f,
			"delay", 0.0f,
			"islocal", true,
			"easetype", iTween.EaseType.easeInSine,
			"oncomplete", (System.Action<Vector3>)((Vector3 v) => {
				m_WindowObj.transform.localPosition = posEnd;
				iTweenWait--;
			})));
		}

		while (iTweenWait > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		// Each stage begins by clearing auto_skip so an earlier tap does not skip this one.
		resetAutoSkip();
		iTweenWait = 1;
		m_PlaceQuestResult.SetActive(true);
		//今回取ったスコアの演出
		{
			Vector3 posStart = m_PlaceQuestResult.transform.localPosition + Vector3.right * 1280.0f;
			Vector3 posEnd = m_PlaceQuestResult.transform.localPosition;
			m_PlaceQuestResult.gameObject.SetActive(true);

			iTween.MoveFrom(m_PlaceQuestResult.gameObject, 
			iTween.Hash(
			"name", "iTweenSkipOK",
			"position", posStart,
			"time", 0.25f,
			"delay", 0.0f,
			"islocal", true,
			"easetype", iTween.EaseType.easeInSine,
			"oncomplete", (System.Action<Vector3>)((Vector3 v) => {
				m_PlaceQuestResult.transform.localPosition = posEnd;
				iTweenWait--;
			})));
		}

		// checkAutoSkip runs one frame after the tween is created; a tap already recorded by then
		// makes this tween complete at once.
		yield return new WaitForEndOfFrame();
		checkAutoSkip();

		while (iTweenWait > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		//ボーナス表示
		resetAutoSkip();
		// The bonus stage has no tween; iTweenWait is lowered by hand after the rows are built, so
		// the wait loop below passes straight through.
		iTweenWait = 1;

		//ボーナスを表示するオブジェクト
		m_PlaceBonus.SetActive(true);

		// One row per bonus mission; with no missions the stage only fills the handicap labels.
		for(int i=0; i<m_Result.retRewards.areaScoreAchieveRewards.bonusMissions.Count; i++)
		{
			string strBonusText = m_Result.retRewards.areaScoreAchieveRewards.bonusMissions[i].text;
			string strValueText = m_Result.retRewards.areaScoreAchieveRewards.bonusMissions[i].clearCountText;
			int point = m_Result.retRewards.areaScoreAchieveRewards.bonusMissions[i].score;
			// "#,0" adds group separators, e.g. 12345 with unit "pt" becomes "12,345pt".
			string strPoint = string.Format("{0:#,0}", point);
			strPoint += m_Result.retRewards.areaScoreAchieveRewards.unit;

			// Each row is a clone of the template node, parented to the grid with
			// worldPositionStays false so it keeps its local layout values, then activated.
			GameObject instNode = MonoBehaviour.Instantiate(m_bonusNodeBase.gameObject) as GameObject;
			instNode.transform.SetParent(m_gridFit.transform, false);
			instNode.GetComponent<UI_ResultAreaScoreBonusNode>().Init(strBonusText, strValueText, strPoint);
			instNode.SetActive(true);

			// Re-laying out after every row places each new row as it appears.
			m_gridFit.Reposition();

			// Once a tap has set auto_skip, the remaining rows are added in the same frame with no
			// sound and no 0.4 s delay.
			if (!auto_skip)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.area_score_result_bonus, false, 5.0f);
				yield return new WaitForSeconds (0.4f);
			}
		}

		//ハンディキャップ
		string handicapValue = m_Result.retRewards.areaScoreAchieveRewards.levelChangeScoreBonusText;
		// The handicap labels stay blank unless the result carries handicap text.
		if (handicapValue != string.Empty)
		{
			m_handicapValueLabel.text = handicapValue;
			m_handicapTitleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HANDICAP_BONUS);
		}

		m_PlaceBonus.gameObject.SetActive(true);	//ハンディキャップを表示するオブジェクト
		iTweenWait--;

		yield return new WaitForEndOfFrame();
		checkAutoSkip();

		while (iTweenWait > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		resetAutoSkip();

		//エリアイベントスコア表示するオブジェクト
		m_PlaceQuestScore.SetActive(true);
		m_LabelScore.text = 0.ToString();
		m_PlaceQuestScore.gameObject.SetActive(true);
		iTweenWait = 1;

		// Only this run's gain is counted here, e.g. fromScore 1000 and currentScore 3500 count
		// from 0 to 2500; a gain of 0 or less uses a 0.01 s tween instead of 2 s.
		int score = m_Result.retRewards.areaScoreAchieveRewards.currentScore - m_Result.retRewards.areaScoreAchieveRewards.fromScore;

		int se_count = 0;
		// iTween drives val from 0 to 1 and the label shows score * val converted by Util.Ftoi,
		// e.g. val 0.4 of 2500 shows "1,000".
		System.Action<float> UpdateRestTImeView = (float val) => {
			//スコアのSEが一々鳴ってて長く感じるので間引く
			se_count++;
			// se_count is local to this stage, so the count sound plays on every second update
			// only.
			if (se_count % 2 == 0)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5.0f);
			}

			int iVal = Util.Ftoi(score * val);
			m_LabelScore.text = iVal.ToString("#,0");
		};

		System.Action CompleteRestTimeView = () => {
			Singleton<SoundManager>.I.Play(SoundManager.SE.area_score_result_quest_score, false,0.0f);
			// Forcing val 1.0 makes the label end on the exact score even if the last update
			// stopped short of 1 or the tween was completed by a skip.
			UpdateRestTImeView(1.0f);			// なんか足りなさそうな時一応入れておく
			iTweenWait--;
		};

		//今回取得したスコアのカウントアップ
		iTween.ValueTo(this.gameObject,
			iTween.Hash(
				"name", "iTweenSkipOK",
				"from", 0,
				"to", 1,
				"time", score <= 0 ? 0.01f : 2.0f,
				"onupdate", UpdateRestTImeView,
				"oncomplete", CompleteRestTimeView
			)
		);

		yield return new WaitForEndOfFrame();
		checkAutoSkip();

		while (iTweenWait > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		// Without a skip, the finished score stays on screen for one more second.
		if (!auto_skip)
		{
			yield return new WaitForSeconds(1.0f);
		}

		resetAutoSkip();

		//スコアの合計表示部分
		m_PlaceTotal.SetActive(true);

		// With showNextReward 1 the total area shows the next reward's icon; any other value shows
		// the current rank texture instead.
		if (m_Result.retRewards.areaScoreAchieveRewards.showNextReward == 1)
		{
			//ここから報酬アイコン
			SetupNextRewardIcon();
			//ここまで報酬アイコン
		}
		else
		{
			setTexRank();
		}

		iTweenWait = 1;

		//スコアの合計表示部分の演出
		{
			Vector3 posStart = m_PlaceTotal.transform.localPosition + Vector3.right * 1280.0f;
			Vector3 posEnd = m_PlaceTotal.transform.localPosition;
			m_PlaceTotal.gameObject.SetActive(true);

			iTween.MoveFrom(m_PlaceTotal.gameObject, 
			iTween.Hash(
			"name", "iTweenSkipOK",
			"position", posStart,
			"time", 0.25f,
			"delay", 0.0f,
			"islocal", true,
			"easetype", iTween.EaseType.easeInSine,
			"oncomplete", (System.Action<Vector3>)((Vector3 v) => {
				m_PlaceTotal.transform.localPosition = posEnd;
				iTweenWait--;
			})));
		}
		
		yield return new WaitForEndOfFrame();
		checkAutoSkip();

		while (iTweenWait > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		// The total count-up starts from the score before this run, not from 0.
		m_NowCountValue = m_Result.retRewards.areaScoreAchieveRewards.fromScore;

		//合計スコアのカウントアップ
		StarTotalCountUp();

		yield return new WaitForEndOfFrame();

		// waitStep stays true across every rank-up logo and reward display that StarTotalCountUp
		// sets off.
		while (waitStep)
		{
			yield return new WaitForEndOfFrame();
		}

		wait_close = true;
		m_ButtonOK.gameObject.SetActive(true);
		// Polled each frame until OnButton handles "Button OK".
		while (wait_close)
		{
			yield return new WaitForEndOfFrame();
		}

		m_ButtonOK.gameObject.SetActive(false);

		//画面消す演出
		iTweenWait = 1;
		{
			// The exit slide moves the window 1280 units right over 0.25 s and is not named, so it
			// cannot be skipped.
			Vector3 posEnd = m_WindowObj.gameObject.transform.localPosition + Vector3.right * 1280.0f;
			iTween.MoveTo(m_WindowObj.gameObject, iTween.Hash(
			"position", posEnd,
			"time", 0.25f, "delay", 0.0f,
			"islocal", true,
			"easetype", iTween.EaseType.easeInSine,
			"oncomplete", (System.Action<Vector3>)((Vector3 v) => {
				iTweenWait--;
			})));
		}

		while (iTweenWait > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		// The caller's callback runs only after the exit slide has finished.
		Close();
	}

	//テクスチャのランクをセットする
	private void setTexRank(){
		// The rank shown is that of the last threshold already crossed (getRewards[idxAchieveScore
		// - 1]) or lastInfo's rank before any crossing; a missing texture leaves the old one in
		// place.
		m_TextureRank.gameObject.SetActive(true);
		int nowRank = GetAchieveRankNow();
		string strRankName = strThemePath + "/" + PATH_TEX_RANK_HEAD + "" + nowRank + PATH_TEX_RANK_TAIL;
		Texture tex = Singleton<ResourceManager>.I.Load(PATH_TEX + strRankName) as Texture2D;
		if(tex != null)
		{
			m_TextureRank.mainTexture = tex;
			m_TextureRank.width = tex.width;
			m_TextureRank.height = tex.height;
		}
	}

	//次の報酬アイコンをセットする
	private void SetupNextRewardIcon()
	{
		RewardIcon rewardIcon = new RewardIcon();
		int achieveScoreMax = m_Result.retRewards.areaScoreAchieveRewards.getRewards.Count;

		// While reward thresholds remain, the icon shows the reward of the next one; after the
		// last, it falls back to nextInfo's reward.
		if (idxAchieveScore < achieveScoreMax)
		{
			rewardIcon = GetRewardIcon(m_Result.retRewards.areaScoreAchieveRewards.getRewards[idxAchieveScore].rewards);
		}
		else
		{
			// The icon type comes from casting nextInfo.rewardType straight to the enum.
			UI_PresentIcon.IconInfo iconInfo = new UI_PresentIcon.IconInfo();
			iconInfo.id = m_Result.retRewards.areaScoreAchieveRewards.nextInfo.rewardId;
			iconInfo.type = (UI_PresentIcon.IconInfo.Type)(m_Result.retRewards.areaScoreAchieveRewards.nextInfo.rewardType);
			rewardIcon.iconInfo = iconInfo;
			rewardIcon.num = m_Result.retRewards.areaScoreAchieveRewards.nextInfo.rewardNum;

			// アイコンの大きさ補正
			if (iconInfo.type == UI_PresentIcon.IconInfo.Type.Gold
				|| iconInfo.type == UI_PresentIcon.IconInfo.Type.Soul
				|| iconInfo.type == UI_PresentIcon.IconInfo.Type.Eather
				|| iconInfo.type == UI_PresentIcon.IconInfo.Type.Crystal)
			{
				// The four currency types are drawn 1.7 times larger, the same scale GetRewardIcon
				// gives its currency rewards.
				rewardIcon.scale = 1.7f;
			}
			else
			{
				rewardIcon.scale = 1.0f;
			}
		}

		// An empty reward gives a null iconInfo, in which case the icon and count label keep their
		// previous state.
		if (rewardIcon.iconInfo != null)
		{
			m_presentIcon.gameObject.SetActive(true);
			m_presentIcon.SetPresent(rewardIcon.iconInfo, 0);
			iconTrans.localScale = Vector3.one * rewardIcon.scale;

			// A count is shown only for two or more, e.g. 3 gives "x3" and 1 gives an empty label.
			if (rewardIcon.num >= 2)
			{
				m_presentNum.text = "x" + rewardIcon.num;
			}
			else
			{
				m_presentNum.text = "";
			}
		}
	}

	private void StarTotalCountUp()
	{
		// Set here and cleared only in OnCompleteTotalCountUp's final branch, so OpenImp keeps
		// waiting through every segment.
		waitStep = true;
		float fromValue = m_NowCountValue;
		float toValue = m_Result.retRewards.areaScoreAchieveRewards.currentScore;
		// While a next rank exists, each segment stops at the lower of currentScore and the next
		// threshold; otherwise it jumps to currentScore and finishes without a tween.
		if (!isNoNext(m_NowCountValue))
		{
			toValue = Mathf.Min(m_Result.retRewards.areaScoreAchieveRewards.currentScore, GetAchieveScoreNext());
		}
		else
		{
			m_NowCountValue = m_Result.retRewards.areaScoreAchieveRewards.currentScore;
			OnCompleteTotalCountUp();
			return;
		}

		// A segment's time is its share of 2 s: with fromScore 1000, currentScore 3000 and a
		// threshold at 2000, the first segment 1000→2000 gets 2 × 1000 / 2000 = 1 s, so all
		// segments together take about 2 s.
		float addNum = toValue - fromValue;
		float progress = m_Result.retRewards.areaScoreAchieveRewards.currentScore - m_Result.retRewards.areaScoreAchieveRewards.fromScore;
		// With no gain the time is 0, and Mathf.Max below raises any time to at least 0.01 s.
		float time = progress > 0.0f ? 2.0f * addNum / progress : 0.0f;

		System.Action<float> functionOnUpdate = OnUpdateTotalCountUp;
		System.Action functionOnComplete = OnCompleteTotalCountUp;
		// Named "iTweenSkipOK" so a background tap completes the current segment at once.
		iTween.ValueTo(this.gameObject,
			iTween.Hash(
				"name", "iTweenSkipOK",
				"from", fromValue,
				"to", toValue,
				"time", Mathf.Max(time, 0.01f),
				"onupdate", functionOnUpdate,
				"oncomplete", functionOnComplete
			)
		);
	}

	//合計スコアのカウントアップ中
	private void OnUpdateTotalCountUp(float val)
	{
		// m_NowCountValue tracks the shown value so the next segment in StarTotalCountUp starts
		// from it.
		m_NowCountValue = Util.Ftoi(val);
		m_LabelTotalScore.text = m_NowCountValue.ToString("#,0");

		// Past the final rank the next-rank text is hidden and the gauge is full; otherwise the
		// label shows the points left, e.g. next 2000 and now 1500 gives "500 " plus the unit.
		if (isNoNext(m_NowCountValue))
		{
			m_PlaceTotalNoNext.SetActive(true);
			m_PlaceTotalNextValue.SetActive(false);
			m_SliderGauge.value = 1.0f;
		}
		else
		{
			m_LabelNextValue.text = (GetAchieveScoreNext() - m_NowCountValue).ToString("#,0") + " " + m_Result.retRewards.areaScoreAchieveRewards.unit;
			m_SliderGauge.value = GetSliderGaugeValue(m_NowCountValue);
		}

		// m_CountSE is a field, so the every-second-update sound pattern carries over between
		// segments.
		m_CountSE++;
		if (m_CountSE % 2 == 0)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0.0f);
		}
	}

	//合計スコアのカウントアップ終了
	private void OnCompleteTotalCountUp()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0.0f);

		// Reaching a threshold from getRewards means a rank-up or reward: the total is pinned at
		// that threshold, the gauge filled, and ShowBorderOver takes over and later starts the
		// next segment.
		if (isAchieveScoreNextWithRewards()
			&& m_Result.retRewards.areaScoreAchieveRewards.currentScore >= GetAchieveScoreNext())
		{
			m_LabelTotalScore.text = GetAchieveScoreNext().ToString("#,0");
			m_LabelNextValue.text = "0 " + m_Result.retRewards.areaScoreAchieveRewards.unit;
			m_SliderGauge.value = 1.0f;

			resetAutoSkip();
			StartCoroutine(ShowBorderOver());
		}
		else
		{
			// Otherwise the count-up is over: the final total and gap are shown, and waitStep is
			// cleared so OpenImp can show the OK button.
			int score = m_Result.retRewards.areaScoreAchieveRewards.currentScore;
			m_LabelTotalScore.text = score.ToString("#,0");
			if (isNoNext(score))
			{
				m_PlaceTotalNoNext.SetActive(true);
				m_PlaceTotalNextValue.SetActive(false);
				m_SliderGauge.value = 1.0f;

				// At the final rank the total label is replaced by "-".
				m_LabelTotalScore.text = "-";
			}
			else
			{
				m_LabelNextValue.text = (GetAchieveScoreNext() - score).ToString("#,0") + " " + m_Result.retRewards.areaScoreAchieveRewards.unit;
				m_SliderGauge.value = GetSliderGaugeValue(score);
			}

			iTween.StopByName(this.gameObject, "se");
			waitStep = false;
		}
	}

	//slider用の始まりの値を取得
	private float GetAchieveScoreFrom()
	{
		// The gauge's start is the last threshold crossed, or lastInfo.score before any crossing.
		if (0 <= idxAchieveScore - 1 && idxAchieveScore - 1 < m_Result.retRewards.areaScoreAchieveRewards.getRewards.Count)
		{
			return m_Result.retRewards.areaScoreAchieveRewards.getRewards[idxAchieveScore - 1].achieveScore;
		}
		else
		{
			return m_Result.retRewards.areaScoreAchieveRewards.lastInfo.score;
		}
	}

	//slider用の終わりの値を取得
	private float GetAchieveScoreNext()
	{
		// The gauge's end is the next unreached threshold in getRewards, or nextInfo.score once
		// all have been crossed.
		if (0 <= idxAchieveScore && idxAchieveScore < m_Result.retRewards.areaScoreAchieveRewards.getRewards.Count)
		{
			return m_Result.retRewards.areaScoreAchieveRewards.getRewards[idxAchieveScore].achieveScore;
		}
		else
		{
			return m_Result.retRewards.areaScoreAchieveRewards.nextInfo.score;
		}
	}

	//slider用の値を作る
	private float GetSliderGaugeValue(int now)
	{
		float achieveScoreFrom = GetAchieveScoreFrom();
		float achieveScoreNext = GetAchieveScoreNext();
		// Fraction of the way between the two, e.g. from 1000, next 2000 and now 1500 give 0.5.
		return ((now - achieveScoreFrom) / (achieveScoreNext - achieveScoreFrom));
	}

	private int GetAchieveRankNow()
	{
		// Same index rule as GetAchieveScoreFrom, returning a rank instead of a score.
		if (idxAchieveScore - 1 >= 0 && idxAchieveScore - 1 < m_Result.retRewards.areaScoreAchieveRewards.getRewards.Count)
		{
			return m_Result.retRewards.areaScoreAchieveRewards.getRewards[idxAchieveScore - 1].rank;
		}
		else
		{
			return m_Result.retRewards.areaScoreAchieveRewards.lastInfo.rank;
		}
	}

	//次に表示すランク
	private int GetAchieveRankNext()
	{
		// Same index rule as GetAchieveScoreNext, returning a rank instead of a score.
		if (0 <= idxAchieveScore && idxAchieveScore < m_Result.retRewards.areaScoreAchieveRewards.getRewards.Count)
		{
			return m_Result.retRewards.areaScoreAchieveRewards.getRewards[idxAchieveScore].rank;
		}
		else
		{
			return m_Result.retRewards.areaScoreAchieveRewards.nextInfo.rank;
		}
	}

	private bool isAchieveScoreNextWithRewards()
	{
		if (0 <= idxAchieveScore && idxAchieveScore < m_Result.retRewards.areaScoreAchieveRewards.getRewards.Count)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	private bool isNoNext(int score)
	{
		// While a getRewards threshold is still ahead there is always a next rank.
		if (0 <= idxAchieveScore && idxAchieveScore < m_Result.retRewards.areaScoreAchieveRewards.getRewards.Count)
		{
			return false;
		}

		// After that, there is no next rank only when nextInfo marks the end (isEnd 1) and the
		// score has reached nextInfo.score.
		return m_Result.retRewards.areaScoreAchieveRewards.nextInfo.isEnd == 1 && score >= m_Result.retRewards.areaScoreAchieveRewards.nextInfo.score;
	}

	/// <summary>
	/// ランクアップまたは報酬獲得のロゴを表示する
	/// </summary>
	private IEnumerator ShowBorderOver()
	{
		// Chooses the rank-up logo of the rank being reached, or the shared get-reward logo when
		// the threshold keeps the same rank.
		int idxAchieve = GetAchieveRankNext();
		string file_path = PATH_LOGO + strThemePath + "/" + PATH_LOGO_ACHIEVE_HEAD + "" + idxAchieve + PATH_LOGO_ACHIEVE_TAIL;
		//ランクが変わらなければ報酬獲得ロゴ
		if (GetAchieveRankNow() == GetAchieveRankNext())
		{
			file_path = PATH_LOGO + PATH_LOGO_GET_REWARD;
		}

		//ロゴのprefabを読み込んで出す
		GameObject logoBorderOver = Instantiate(Singleton<ResourceManager>.I.Load(file_path)) as GameObject;
		// With no logo loaded, the reward display below still runs.
		if (logoBorderOver != null)
		{
			logoBorderOver.transform.parent = m_PlaceLogo.transform;
			logoBorderOver.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			// Parented under m_PlaceLogo at its origin with localScale 640 on each axis.
			logoBorderOver.transform.localScale = new Vector3(640.0f, 640.0f, 640.0f);
			m_PlaceLogoBgCol.gameObject.SetActive(true);

			Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Rankup, false);

			// Plays "in" and waits for it to end; ShowReward then runs to completion before "out"
			// plays and the logo is destroyed.
			logoBorderOver.GetComponent<Animation>().Play("in");

			while (logoBorderOver.GetComponent<Animation>().isPlaying)
			{
				yield return new WaitForEndOfFrame();
			}

		}

		//報酬を表示
		yield return StartCoroutine(ShowReward());

		if (logoBorderOver != null)
		{
			logoBorderOver.GetComponent<Animation>().Play("out");

			while (logoBorderOver.GetComponent<Animation>().isPlaying)
			{
				yield return new WaitForEndOfFrame();
			}

			Destroy(logoBorderOver);
			logoBorderOver = null;

			m_PlaceLogoBgCol.gameObject.SetActive(false);
		}

		// idxAchieveScore moves on only after ShowReward, which reads the entry for the threshold
		// just crossed; from here the gauge, rank and icon refer to the next threshold.
		idxAchieveScore++;

		if (m_Result.retRewards.areaScoreAchieveRewards.showNextReward == 1)
		{
			//ここから報酬アイコン
			SetupNextRewardIcon();
			//ここまで報酬アイコン
		}
		else
		{
			setTexRank();
		}
		// Continues the count from the pinned threshold toward currentScore.
		StarTotalCountUp();
	}

	private RewardIcon GetRewardIcon(QuestCompleteModel.RewardInfo rewards)
	{
		// Picks the first non-empty reward kind in this fixed order and ignores the rest; cards,
		// weapons, accessories, fragments, stamps, emblems and ornaments count as 1, other kinds
		// carry their amount.
		if (rewards.getCards.Count > 0)
		{
			return new RewardIcon(UI_PresentIcon.ToIconInfo(rewards.getCards[0]), 1);
		}
		else if (rewards.getWeapons.Count > 0)
		{
			return new RewardIcon(UI_PresentIcon.ToIconInfo(rewards.getWeapons[0]), 1);
		}
		else if (rewards.getAccessories.Count > 0)
		{
			return new RewardIcon(UI_PresentIcon.ToIconInfoByNameId(rewards.getAccessories[0]), 1);
		}
		else if (rewards.getAdvancedJobItems.Count > 0)
		{
			return new RewardIcon(UI_PresentIcon.ToIconInfo(rewards.getAdvancedJobItems[0]), rewards.getAdvancedJobItems[0].num);
		}
		else if (rewards.getItems.Count > 0)
		{
			return new RewardIcon(UI_PresentIcon.ToIconInfo(rewards.getItems[0]), rewards.getItems[0].num);
		}
		else if (rewards.getFragments.Count > 0)
		{
			return new RewardIcon(UI_PresentIcon.ToIconInfoByModelId(rewards.getFragments[0]), 1);
		}
		else if (rewards.getStamps.Count > 0)
		{
			return new RewardIcon(UI_PresentIcon.ToIconInfo(rewards.getStamps[0]), 1);
		}
		else if (rewards.getEmblems.Count > 0)
		{
			return new RewardIcon(UI_PresentIcon.ToIconInfo(rewards.getEmblems[0]), 1);
		}
		else if (rewards.getOrnaments.Count > 0)
		{
			return new RewardIcon(UI_PresentIcon.CreateBuildingIconInfo(), 1);
		}
		else if (rewards.getMoney > 0)
		{
			// Currency rewards get the 1.7 icon scale.
			return new RewardIcon(UI_PresentIcon.CreateGoldIconInfo(), rewards.getMoney, 1.7f);
		}
		else if (rewards.getAether > 0)
		{
			return new RewardIcon(UI_PresentIcon.CreateAetherIconInfo(), rewards.getAether, 1.7f);
		}
		else if (rewards.getSoul > 0)
		{
			return new RewardIcon(UI_PresentIcon.CreateAetherIconInfo(), rewards.getSoul, 1.7f);
		}
		else if (rewards.getCrystal > 0)
		{
			return new RewardIcon(UI_PresentIcon.CreateCrystalIconInfo(), rewards.getCrystal, 1.7f);
		}
		else if (rewards.getTicket.Count > 0)
		{
			return new RewardIcon(UI_PresentIcon.CreateTicketIconInfo(), rewards.getTicket[0].getNum);
		}
		else
		{
			// No reward of any kind gives a default RewardIcon, which SetupNextRewardIcon does not
			// display.
			return new RewardIcon();
		}
	}

	/// <summary>
	/// 報酬演出
	/// </summary>
	/// <returns>The reward.</returns>
	private IEnumerator ShowReward()
	{
		// idxAchieveScoreがgetRewardsの数を超えた場合の保険
		if (idxAchieveScore >= m_Result.retRewards.areaScoreAchieveRewards.getRewards.Count)
		{
			// Also covers an empty getRewards list.
			yield break;
		}

		// Shows the reward of the threshold just crossed; idxAchieveScore is only advanced by
		// ShowBorderOver after this finishes.
		QuestCompleteModel.RewardInfo rewards = m_Result.retRewards.areaScoreAchieveRewards.getRewards[idxAchieveScore].rewards;

		if (rewards == null)
		{
			yield break;
		}

		bool bWait = true;

		// リザルト画面用報酬表示
		GameObject tmpObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultAreaScoreAchieveReward")) as GameObject;
		// The reward prefab from Resources is placed at the origin of m_PlaceReward at unit scale.
		tmpObj.transform.parent = m_PlaceReward.transform;
		tmpObj.transform.localPosition = Vector3.zero;
		tmpObj.transform.localScale = Vector3.one;
		UI_ResultAreaScoreAchieveReward tempComp = tmpObj.GetComponent<UI_ResultAreaScoreAchieveReward>();
		// The close callback destroys the display and clears bWait, which ends the wait loop
		// below.
		tempComp.Open(rewards,
		() => {
			Destroy(tmpObj);
			bWait = false;
		});

		while (bWait)
		{
			yield return new WaitForEndOfFrame();
		}

		yield return 0;
	}

	//画面閉じるフラグ
	private void startClose()
	{
		// Releases the wait_close loop in OpenImp.
		wait_close = false;
	}

	//画面閉じる
	public void Close()
	{
		// Does nothing if no callback was passed to Open.
		if (m_OnClose != null)
		{
			m_OnClose();
		}
	}

	private void checkAutoSkip()
	{

		// Completes the current stage's named tween when a tap has already set auto_skip.
		if (auto_skip)
		{
			skip();
		}
	}

	private void resetAutoSkip()
	{
		auto_skip = false;
	}

	private void setSkipMode(SkipMode in_mode)
	{

		skip_mode = in_mode;
	}

	/// <summary>
	/// Asks iTween to stop and complete tweens named "iTweenSkipOK"; OpenImp's stages move on when
	/// a completion callback lowers iTweenWait.
	/// </summary>
	private void skip()
	{
		// スキップ: iTweenを終わらせる
		iTween.StopAndCompleteByName(this.gameObject, "iTweenSkipOK");
	}

	private void OnButton(GameObject buttonObj)
	{
		// Buttons are told apart by GameObject name; names other than these two are ignored.
		switch (buttonObj.name)
		{
			// A background tap speeds up the rest of the current stage and completes its named
			// tween at once.
			case "Button (BG)":
				auto_skip = true;
				skip();
				break;

			case "Button OK":
				startClose();
				break;
		}
	}
}
