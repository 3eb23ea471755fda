/*
 * Drives a paged town-mission window. It opens on the last remembered category, fetches one page
 * of missions from the server and builds one list item per mission under either the
 * current-mission panel or the achieved-log panel. Tab, page and close buttons go through
 * OnButton, which changes m_Category, m_isAchievedLog or the page and then requests again.
 * Claiming a mission sends a complete request, shows result dialogs or a roulette, reloads the
 * player's deck inventory, then redraws from the list data returned with the claim. The mission
 * list, page counters and per-category counts are written by the network callbacks and read by
 * UpdateView.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// タウンミッション一覧簡易
public class UI_TownMission : MonoBehaviour
{
	/// <summary>
	/// Vertical step between the local positions of consecutive list items, used in UpdateView's
	/// layout formula.
	/// </summary>
	private readonly float MISSION_LISTITEM_HEIGHT = 165f;

	/// <summary>
	/// Pairs the root that is shown or hidden for one display mode with the panel that parents that
	/// mode's list items.
	/// </summary>
	[System.Serializable]
	public class cTownMissionList
	{
		public GameObject Root;	//< ルート
		public UIPanel MissionList;	//< ミッションリスト
	}
	/// <summary>
	/// These three tab-mark arrays are indexed like m_userTownCategorizedData (index i is category
	/// value i+1), so each must hold at least as many entries as the server returns categories.
	/// </summary>
	[SerializeField]protected UnityEngine.GameObject[] m_CategoryNew;	// 新規タブ
	[SerializeField]protected UnityEngine.GameObject[] m_CategoryClear;	// 達成済みタブ
	[SerializeField]protected UnityEngine.GameObject[] m_CategoryBeginner;	// 初心者タブ

	[SerializeField]protected cTownMissionList m_MissionListNow;	//< タウンミッションリストの現在のミッション部分
	[SerializeField]protected cTownMissionList m_MissionListLog;	//< タウンミッションリストの達成ログ部分
	[SerializeField]protected GameObject m_ObjectFooter;	//< フッターオブジェクト
	[SerializeField]protected GameObject m_CountObj;	//<  ミッションテキストの位置計算
	[SerializeField]protected UILabel m_TitleLabel;	//< ウィンドウ名
	[SerializeField]protected UILabel m_CountLabel;	//< ミッションの数
	[SerializeField]protected UILabel m_LabelConnecting;	//< 通信中
	[SerializeField]protected UILabel m_LabelNotFound;	//< リストが見つかってない
	[SerializeField]protected UILabel m_LabelPage;	//< 今現在のページ
	[SerializeField]protected UILabel m_LabelPageTotal;	//< ページの最大数
	[SerializeField]protected UILabel m_LabelLogWorn;	// ログの警告ラベル

	[SerializeField]protected UIButton m_DailyButton;	// デイリーボタン
	[SerializeField]protected UIButton m_EventButton;	// いべボタン
	[SerializeField]protected UIButton m_NormalButton;	// 通常ボタン
	[SerializeField]protected UIButton m_LogButton;	// ログボタン

	[SerializeField]protected UIButton m_ButtonPageP;//< 次へボタン
	[SerializeField]protected UIButton m_ButtonPageM;//< 前へボタン

	/// <summary>
	/// Set by Open and called at most once with false by Close, which then clears it.
	/// </summary>
	protected System.Action<bool> m_CompleteCallback;	//< ボタン押下時コールバック
	protected bool m_isAchievedLog = false;	//< 達成ログ表示フラグ
	protected int m_MissionNum = 0;//< ミッションの最大数
	protected int m_PageMaxImpl = 0;//< ページの最大数 //!< 最低でも 1 で返したいのでゲッターを挟む
	protected int m_PageMax
	{
		get
		{
			return Mathf.Max(this.m_PageMaxImpl, 1);
		}
	}
	/// <summary>
	/// Zero-based page index, kept within 0..m_PageMax-1 by RequestTownMissionList.
	/// </summary>
	protected int m_PageNow = 0;	//< 現在のページ
	protected bool m_isEnableCategory = false;	// カテゴリを有効にするかどうか
	protected TownMissionListModel.Param.Category m_Category = TownMissionListModel.Param.Category.Daily;	// 現在のカテゴリ
	/// <summary>
	/// Sent as questChallengeId with both the list request and the complete request.
	/// </summary>
	protected int m_QuestChallengeId = 0;                           //!< アンロックチャレンジ用クエストからに入ってきた時の推奨ミッションID。
	protected bool m_QuestUnlocked = false;	                //!< アンロックのフラグ　ミッションをクリアしてアンロックが表示されればtrue
	protected string m_QuestUnlockedMessage = string.Empty;	//!< アンロックのメッセージ　サーバーから取得
	/// <summary>
	/// Filled from a successful claim and passed to UI_Area by QuestUnlocked.
	/// </summary>
	protected string m_ClearQuestChallengeId = string.Empty;	// ミッション処理で取得するアンロックされるチャレンジクエストのID
	protected List<TownMissionModel.Param> m_Missions = new List<TownMissionModel.Param>();	//< ミッションの情報
	protected List<UI_TownMissionListItem> m_MissionListItems = new List<UI_TownMissionListItem>();           //< UI_TownMissionListItemの配列
	/// <summary>
	/// Per-category counts of new, cleared and beginner missions, replaced on each list or claim
	/// response; entry i belongs to category value i+1.
	/// </summary>
	protected List<TownMissionListModel.Param.CategorizedData> m_userTownCategorizedData = new List<TownMissionListModel.Param.CategorizedData>();
	protected UI_TownMissionConfirm m_TownMissionConfirm;	// 確定画面

	/// <summary>
	/// Replaced on every successful list response; UpdateView shows it only for the Daily category
	/// and only when it is non-null.
	/// </summary>
	protected TownMissionListModel.Param.RecommendDailyInfo dailyLocationInfo;	// デイリー拠点情報
	[SerializeField] protected UI_TownMissionDailyLocation m_dailyLocation;


	/// <summary>
	/// The confirm dialog is built before the list is set up, so list items never receive a
	/// ChangeSceneConfirm callback without a dialog to open.
	/// </summary>
	public void Open(System.Action<bool> onComplete)
	{
		m_CompleteCallback = onComplete;
		m_isAchievedLog = false;
		m_isEnableCategory = true;
		// カテゴリの初期値は直近に開いたカテゴリかデイリーか
		m_Category = (TownMissionListModel.Param.Category)Singleton<GlobalDataManager>.I.lastMissionCategory;

		// 確定ダイアログを作る
		CreateConfirmDialog();

		// 表示オン
		gameObject.SetActive(true);
		// ミッションリストのセットアップ
		this.SetupMissionList();
	}

	/// <summary>
	/// 遷移確認ダイアログを作る
	/// </summary>
	protected void CreateConfirmDialog()
	{
		// The prefab is parented to this window and reset to local origin and unit scale, so it
		// fills this window's space; it stays inactive until ChangeSceneConfirm shows it.
		GameObject confirm = Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionConfirm")) as GameObject;
		confirm.transform.parent = transform;
		confirm.transform.localPosition = Vector3.zero;
		confirm.transform.localScale = Vector3.one;
		confirm.SetActive(false);

		this.m_TownMissionConfirm = confirm.GetComponent<UI_TownMissionConfirm>();
	}

	//! ミッション一覧をセットアップ
	protected void SetupMissionList()
	{
		// Old items are destroyed before the request goes out, so the stale list disappears while
		// the "connecting" state is shown.
		foreach (UI_TownMissionListItem item in this.m_MissionListItems)
		{
			Destroy(item.gameObject);
		}
		this.m_MissionListItems.Clear();

		if (this.m_MissionListNow.Root != null) {
			this.m_MissionListNow.Root.SetActive (!this.m_isAchievedLog);
		}
		if (this.m_MissionListLog.Root != null)
		{
			this.m_MissionListLog.Root.SetActive(this.m_isAchievedLog);	//< ミッション表示、ログ表示
		}

		// 通信中文言
		this.m_LabelConnecting.gameObject.SetActive(false);
		// リストにミッションが見つかりませんでした
		this.m_LabelNotFound.gameObject.SetActive(false);
		// ヘッダーボタンを有効化
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

		// Only the active tab's button is disabled. In log mode all three category buttons are
		// enabled and only the log button is disabled, while m_Category keeps its last value.
		if(this.m_isEnableCategory)
		{
			if (this.m_isAchievedLog == false)
			{
				// The Event title is a fallback for a category outside the three cases below; in
				// that case all three category buttons stay enabled.
				this.m_TitleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_MISSION_TITLE_EVENT);	// デフォルト
				this.m_DailyButton.collider.enabled = this.m_DailyButton.isEnabled = true;
				this.m_EventButton.collider.enabled = this.m_EventButton.isEnabled = true;
				this.m_NormalButton.collider.enabled = this.m_NormalButton.isEnabled = true;

				switch(this.m_Category)
				{
				case TownMissionListModel.Param.Category.Daily:
					this.m_TitleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_MISSION_TITLE_DAILY);
					this.m_DailyButton.collider.enabled = this.m_DailyButton.isEnabled = false;
					break;
				case TownMissionListModel.Param.Category.Event:
					this.m_TitleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_MISSION_TITLE_EVENT);
					this.m_EventButton.collider.enabled = this.m_EventButton.isEnabled = false;
					break;
				case TownMissionListModel.Param.Category.Normal:
					this.m_TitleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_MISSION_TITLE_NORMAL);
					this.m_NormalButton.collider.enabled = this.m_NormalButton.isEnabled = false;
					break;
				}

				this.m_LogButton.collider.enabled = this.m_LogButton.isEnabled = true;
				// ミッションのフッターの位置を戻す
				m_ObjectFooter.transform.localPosition = new Vector3(-2f, -1150f, 0f);
			}
			else
			{
				this.m_TitleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_MISSION_TITLE_ACHIEVED);
				this.m_DailyButton.collider.enabled = this.m_DailyButton.isEnabled = true;
				this.m_EventButton.collider.enabled = this.m_EventButton.isEnabled = true;
				this.m_NormalButton.collider.enabled = this.m_NormalButton.isEnabled = true;
				this.m_LogButton.collider.enabled = this.m_LogButton.isEnabled = false;
				// ログのフッターの位置を戻す
				m_ObjectFooter.transform.localPosition = new Vector3(-2f, -1015f, 0f);

			}

			// 直近に表示したカテゴリを覚えておく
			Singleton<GlobalDataManager>.I.lastMissionCategory = (int)this.m_Category;
		}

		// ページをセットアップ
		this.RequestTownMissionList(0);
	}

	/// <summary>
	/// The callback is invoked with false and cleared, so a second Close only hides the window.
	/// </summary>
	public virtual void Close()
	{
		gameObject.SetActive(false);
		if (m_CompleteCallback != null)
		{
			m_CompleteCallback(false);
			m_CompleteCallback = null;
		}
	}

	//! 表示部を更新
	/*! \param bReposition リストの再配置
	 */
	protected void UpdateView(bool bReposition)
	{
		// In this file UpdateView is always called with true after new data arrives, which resets
		// both panels' scroll; the false branch only removes SpringPanel components and keeps the
		// current scroll.
		if (bReposition)
		{
			// 再配置時にスプリングが付いていると不具合に
			if (this.m_MissionListNow.MissionList != null)
			{
				Util.ClearPanelScroll(m_MissionListNow.MissionList, Vector3.zero);
			}
			if (this.m_MissionListLog.MissionList != null)
			{
				Util.ClearPanelScroll(m_MissionListLog.MissionList, Vector3.zero);
			}
		}
		else
		{
			// スプリングが付いているなら取っておかないといけない
			if (this.m_MissionListNow.MissionList != null)
			{
				// The components are copied into a new list before Destroy is called on each one.
				foreach (SpringPanel springObj in new List<SpringPanel>(this.m_MissionListNow.MissionList.GetComponents<SpringPanel>()))
				{
					Destroy(springObj);
				}
			}
			if (this.m_MissionListLog.MissionList != null)
			{
				foreach (SpringPanel springObj in new List<SpringPanel>(this.m_MissionListLog.MissionList.GetComponents<SpringPanel>()))
				{
					Destroy(springObj);
				}
			}
		}
		if(this.m_MissionListNow.Root != null)
		{
			this.m_MissionListNow.Root.SetActive (!this.m_isAchievedLog);
		}
		if(this.m_MissionListLog.Root != null)
		{
			this.m_MissionListLog.Root.SetActive (this.m_isAchievedLog);
		}

		// Items are destroyed again here, so redrawing after a claim never stacks a new list on
		// top of the old one.
		foreach (var item in this.m_MissionListItems)
		{
			Destroy(item.gameObject);
		}
		this.m_MissionListItems.Clear();

		// 通信中
		this.m_LabelConnecting.gameObject.SetActive(false);

		// リストチェック
		this.m_LabelNotFound.gameObject.SetActive(this.m_Missions.Count <= 0);

		// 一個目のポジションを求める
		Vector3 firstPos = Vector3.zero;
		const float missionTextHeight = 114;
		if (this.m_CountObj != null) {
			// Example: with m_CountObj at local y = -50, firstPos.y = -(50 + 114) = -164.
			firstPos = Vector3.down * (-this.m_CountObj.transform.localPosition.y + missionTextHeight);
		}
		Vector3 nextPos = firstPos;

		foreach (var data in this.m_Missions.Select((v,i) => new {v,i}))
		{
			GameObject o = Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionListItem")) as GameObject;
			// Items go under the log panel in log mode, otherwise under the current-mission panel;
			// each is placed at nextPos before nextPos advances.
			o.transform.parent = this.m_isAchievedLog ? this.m_MissionListLog.MissionList.transform : this.m_MissionListNow.MissionList.transform;
			o.transform.localScale = Vector3.one;
			o.transform.localPosition = nextPos;
			// nextPos is firstPos plus 165 per placed item. With firstPos.y = -164 and two
			// missions, the items sit at -164 and -329, and nextPos ends at -494, just below the
			// last item.
			nextPos = firstPos + (Vector3.down * MISSION_LISTITEM_HEIGHT * (data.i + 1));

			UI_TownMissionListItem item = o.GetComponent<UI_TownMissionListItem>();
			this.m_MissionListItems.Add(item);

			// The item gets two callbacks: claiming goes to
			// RequestGetTownMission(UI_TownMissionListItem) and moving to another scene goes to
			// ChangeSceneConfirm.
			item.Open(data.v, this.RequestGetTownMission, this.ChangeSceneConfirm);
		}

		// デイリー拠点情報の更新
		if (m_dailyLocation != null)
		{
			if (m_Category == TownMissionListModel.Param.Category.Daily && dailyLocationInfo != null)
			{
				// ミッションアイコンの略中央あたりにオフセット
				nextPos.y = nextPos.y - (missionTextHeight / 2);
				m_dailyLocation.Setup(dailyLocationInfo, nextPos);
				m_dailyLocation.gameObject.SetActive(true);
			}
			else
			{
				m_dailyLocation.gameObject.SetActive(false);
			}
		}

		// ミッション数
		this.UpdateCountLabelText();
		// ページ
		this.m_LabelPage.text = string.Format("{0:#,0} ", (this.m_PageNow + 1)).Trim();
		// ページMAX
		this.m_LabelPageTotal.text = string.Format("{0:#,0}", this.m_PageMax);
		// ページャーボタン
		this.m_ButtonPageP.collider.enabled = this.m_ButtonPageP.isEnabled = this.m_PageNow < this.m_PageMax - 1;
		this.m_ButtonPageM.collider.enabled = this.m_ButtonPageM.isEnabled = this.m_PageNow > 0;

		if(this.m_isEnableCategory)
		{
			// NEWマーク
			for(int i = 0; i < m_userTownCategorizedData.Count; i++)
			{
				// By default a tab's NEW mark follows whether the server reports any new missions
				// in that category.
				bool active = m_userTownCategorizedData[i].newNum > 0;

				// 初心者マークが優先する
				if (m_userTownCategorizedData [i].beginnerNum > 0) {
					active = false;
					m_CategoryBeginner [i].SetActive (true);
				}
				else if ((int)this.m_Category - 1 == i)
				{
					// 開いているカテゴリにNewマークが付いていて、そのカテゴリのリストをすでに表示してあれば
					int newFlagCategory = 0;
					// Counts the displayed items still flagged IsNew.
					for( int j = 0; j < m_MissionListItems.Count; j++){
						if( m_MissionListItems[j].m_TownMission.IsNew ){
							newFlagCategory ++ ;
						}
					}

					// The open tab keeps its NEW mark only while the server's new count differs
					// from the count on this page. With newNum 3 and 3 new items shown, the mark
					// is hidden; with newNum 5 it stays.
					active = m_userTownCategorizedData[i].newNum != newFlagCategory;
				}

				m_CategoryNew[i].SetActive(active);
				m_CategoryClear[i].SetActive(m_userTownCategorizedData[i].clearNum > 0);
			}
		}

	}

	//! ミッション数ラベルを更新
	protected virtual void UpdateCountLabelText()
	{
		// The count uses a thousands separator (1234 becomes "1,234") and is followed by a suffix
		// message that differs between log mode and normal mode.
		this.m_CountLabel.text = string.Format("{0:#,0}", this.m_MissionNum) + (this.m_isAchievedLog ? Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_MISSION_NUM_ACHIEVED) : Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_MISSION_NUM_NORMAL));
	}

	//! ボタンコールバック
	protected void OnButton(GameObject buttonObj)
	{
		// Dispatch is by the GameObject's name; any other name does nothing.
		switch (buttonObj.name)
		{
			case "ButtonClose":
				this.Close();	//< 終了
				break;
			case "ButtonPagePlus":
				this.RequestTownMissionList(this.m_PageNow + 1);//< ページ＋で次のページのリクエスト
				break;
			case "ButtonPageMinus":
				// On page 0 this asks for -1, which the clamp in RequestTownMissionList turns back
				// into 0.
				this.RequestTownMissionList(this.m_PageNow - 1);//< ページ
				break;
			case "ButtonDaily":
				this.m_isAchievedLog = false;
				this.m_Category = TownMissionListModel.Param.Category.Daily;
				this.SetupMissionList();
				break;
			case "ButtonEvent":
				this.m_isAchievedLog = false;
				this.m_Category = TownMissionListModel.Param.Category.Event;
				this.SetupMissionList();
				break;
			case "ButtonNormal":
				this.m_isAchievedLog = false;
				this.m_Category = TownMissionListModel.Param.Category.Normal;
				this.SetupMissionList();
				break;
			case "ButtonLog":
				// The category is left unchanged, so the log request still sends the last
				// category.
				this.m_isAchievedLog = true;
				this.SetupMissionList();
				break;
		}
	}

	/// <summary>
	/// 初心者マークをいったん消すかどうか
	/// </summary>
	private void ExistBeginnerMission()
	{
		// カテゴリの総数を超えていたら
		if( (int)this.m_Category - 1 > m_userTownCategorizedData.Count )
		{
			return;
		}

		// カテゴリ指定がまだデフォルトなら
		if((int)this.m_Category == 0)
		{
			// Category value 0 has no tab index, so nothing is touched.
			return;
		}

		int category = (int)this.m_Category - 1;

		// 取得を行ったカテゴリのマークを消す
		if (Util.Within (m_CategoryBeginner, category)
			&& this.m_CategoryBeginner [category].activeSelf 
			&& this.m_userTownCategorizedData[category].beginnerNum == 0) {
			this.m_CategoryBeginner [category].SetActive(false);
		}
	}

	//! ミッションリストを通信で取得
	protected void RequestTownMissionList(int page)
	{
		// The clamp uses the page maximum from the previous response. Before any response
		// m_PageMax is 1, so every page clamps to 0.
		this.m_PageNow = Mathf.Clamp(page, 0, this.m_PageMax - 1);

		// 通信中を表示
		this.m_LabelConnecting.gameObject.SetActive(true);

		// 通信中はヘッダーを操作不可に
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		TownMissionListSendParam param = new TownMissionListSendParam();
		param.page = this.m_PageNow;
		param.isLog = this.m_isAchievedLog;
		param.category = (int)this.m_Category;
		param.questChallengeId = this.m_QuestChallengeId;

		Singleton<NetworkManager>.I.Request<TownMissionListSendParam, TownMissionListModel>(
			TownMissionListModel.URL, param,
			(TownMissionListModel ret) =>
			{
				App.Network.Error err = ret.Error;
				if (err != App.Network.Error.None)
				{
					// Yes retries through SetupMissionList, which returns to page 0; No leaves for
					// the Fatal scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (result) =>
					{
						if (result == Dialog.Result.Yes)
						{
							// ネットワークから再度データ取得
							SetupMissionList();
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				}
				else
				{
					// リストを更新
					this.m_Missions = ret.result.townMissions;
					// ミッションの最大数
					this.m_MissionNum = ret.result.userTownMissionNum;
					// ページの最大
					this.m_PageMaxImpl = ret.result.pageNumMax;
					// ログの場合、警告を表示する
					if(this.m_LabelLogWorn != null)
					{
						this.m_LabelLogWorn.text = this.m_isAchievedLog ? ret.result.logWarn : string.Empty;
					}


					// Stored before UpdateView, which reads it to set the tab marks.
					this.m_userTownCategorizedData = ret.result.userTownCategorizedData;

					// フラグだけサーバーから取得し格納する
					Singleton<GlobalDataManager>.I.m_Player.status.hasTownMission = ret.result.hasTownMission;
					Singleton<GlobalDataManager>.I.m_Player.status.hasTownMissionNew = ret.result.hasTownMissionNew;
					Singleton<GlobalDataManager>.I.m_Player.status.hasTownMissionClear = ret.result.hasTownMissionClear;
					// The token is copied into the player status first and saved after
					// ClearTownMissionSave runs, so the save writes the value from this response.
					Singleton<GlobalDataManager>.I.m_Player.status.townMissionAccessToken = ret.result.townMissionAccessToken;
					Singleton<GlobalDataManager>.I.m_Player.status.townMissionClearExpire.date = ret.result.townMissionClearExpire.date;
					Singleton<GlobalDataManager>.I.m_Player.status.townMissionNewExpire.date = ret.result.townMissionNewExpire.date;

					// ユーザーのフラグをクリアする
					Singleton<GlobalDataManager>.I.ClearTownMissionSave();

					// アクセストークンの保存
					Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();

					// 通信が終わったので、ヘッダーを操作可能に
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

					// デイリー拠点情報を取得
					this.dailyLocationInfo = ret.result.recommendDailyInfo;

					// 表示を更新
					UpdateView(true);
				}
			}, string.Empty
		);
	}

	#region ミッション受注系

	/// <summary>
	/// Entry point for a list item's claim callback; it forwards the item's mission.
	/// </summary>
	protected void RequestGetTownMission(UI_TownMissionListItem item)
	{
		RequestGetTownMission(item.m_TownMission);
	}

	protected void RequestGetTownMission(TownMissionModel.Param townMission)
	{
		List<TownMissionModel.Param> townMissions = new List<TownMissionModel.Param>();
		townMissions.Add(townMission);

		// Daily rewards show a roulette-start dialog naming the reward and its count, and the
		// request is sent when that dialog closes. Other categories send at once.
		if (this.m_Category == TownMissionListModel.Param.Category.Daily)
		{
			// デイリーの場合はルーレット回してから取得する
			var message = string.Format(
				Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_MISSION_REWARD_GET_ROULETTE_START),
				townMission.rewardName,
				townMission.Num);

			Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
			Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.OK, message, (r) => {
				//	リクエスト
				RequestGetTownMission (townMissions);
			});
		}
		else
		{
			RequestGetTownMission (townMissions);
		}
	}

	/// <summary>
	/// Sends every mission in the list by id together with the current page, category and challenge
	/// id. The response also carries the refreshed list for that page.
	/// </summary>
	protected void RequestGetTownMission (List<TownMissionModel.Param> townMissions)
	{
		TownMissionCompleteSendParam param = new TownMissionCompleteSendParam();
		foreach (var data in townMissions.Select((v, i) => new { v, i }))
		{
			param.ids.Add(data.v.id);
		}
		param.page = this.m_PageNow;
		param.category = (int)this.m_Category;
		param.questChallengeId = this.m_QuestChallengeId;

		// Input stays blocked until one of the outcomes below turns it back on.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<TownMissionCompleteSendParam, TownMissionCompleteModel>(
			TownMissionCompleteModel.URL, param,
			(TownMissionCompleteModel ret) =>
			{

				switch (ret.Error)
				{
				case App.Network.Error.None:

					// アドバンスドジョブアイテム獲得をしたか
					if (ret.result.HasAdvancedJobItem ())
					{
						UI_ResultAdvancedJobItemDialog.PlayParam playParam = UI_ResultAdvancedJobItemDialog.PlayParam.Convert (ret.result.advancedJobItemRewards);
							
						// アドバンスジョブアイテム報酬ダイアログ再生
						UI_ResultAdvancedJobItemDialog.Play (playParam, () => {
							this.OnSuccessGetTownMissionRequest (ret);
						});
					}
					else
					{
						this.OnSuccessGetTownMissionRequest (ret);
					}

					break;

				case App.Network.Error.ERR_TOWN_MISSION_COMPLETE_RECEIVED:
					// For this error, Yes reloads the deck inventory and then rebuilds the list
					// from page 0.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (result) =>
					{
						if (result == Dialog.Result.Yes)
						{
							RequestDeckAllList(() => {
								// ミッションを再取得
								this.SetupMissionList();
							});
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;

				case App.Network.Error.ERR_TOWN_MISSION_COUNT_OVER:
					var over_message = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_MISSION_RECIVE_COUNT_OVER);
					// Unblocks input and redraws from the list data already held, without asking
					// the server again.
					Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.OK, over_message, (result) => {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						this.UpdateView (true);
					}) ;

					break;

				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (result) =>
					{
						if (result == Dialog.Result.Yes)
						{
							// The same mission list is sent again.
							RequestGetTownMission(townMissions);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});

					break;
				}
			},
			string.Empty
		);
	}

	/// <summary>
	/// ミッション達成リクエスト成功時
	/// </summary>
	/// <param name="ret">Ret.</param>
	private void OnSuccessGetTownMissionRequest(TownMissionCompleteModel ret)
	{
		// The whole player status is replaced by the one returned with the claim.
		Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;

		// ユーザーのフラグをクリアする
		Singleton<GlobalDataManager>.I.ClearTownMissionSave();
			
		// アクセストークンの保存
		Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();

		// トップメニューを更新して、通知マークを消す
		Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

		// A roulette reward closes this window instead of redrawing it, so the list data in this
		// response is not applied.
		if (ret.result.rouletteReward != null)
		{
			// デイリーミッションで、なおかつルーレット回す必要があるなら回す
			// ルーレット回転指示
			this.StartRoulette (ret.result.rouletteReward);
		}
		else
		{
			string message = string.Empty;
			int getNum = ret.result.completeTownMissionNum;

			// With 0 claimed the message is a "nothing received" warning. With 1 or more, the text
			// depends on whether advanced job items were among the rewards.
			if (getNum <= 0) {

				// 取得数が0個
				message = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.SYS_PRESENT_WARN_NORECEIVE);
			}
			else if( getNum >= 1 && ( false == ret.result.HasAdvancedJobItem () ))
			{
				// アドバンスジョブアイテム以外
				message = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_MISSION_RESULT_RECEIVE);
			}
			else if (getNum >= 1 && ret.result.HasAdvancedJobItem ())
			{
				// アドバンスジョブアイテム
				message = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_MISSION_ADVANCED_JOB_ITEM_RECIVE);
			}

			Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (sel) =>
			{
				// The deck inventory is reloaded first, so the inventory is refreshed before the
				// list data is applied and the view is redrawn.
				RequestDeckAllList(() => {
					this.m_Missions = ret.result.townMissions;
					this.m_MissionNum = ret.result.userTownMissionNum;
					this.m_PageMaxImpl = ret.result.pageNumMax;
					this.m_userTownCategorizedData = ret.result.userTownCategorizedData;

					this.m_QuestUnlocked = ret.result.IsUnlocked;
					this.m_QuestUnlockedMessage = ret.result.questChallengeClearText;
					this.m_ClearQuestChallengeId = ret.result.clearQuestChallengeId;

					// 通信が終わったので、ヘッダーを操作可能に
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

					// 表示を更新
					this.UpdateView (true);

					//初心者マークがいらなくなったかしらべる
					this.ExistBeginnerMission ();

					if (this.m_QuestUnlocked)
					{
						this.QuestUnlocked();
					}
				});
			});
		}
	}

	/// <summary>
	/// フィールドクエストから来ていれば、クエストアンロックを行う
	/// </summary>
	protected virtual void QuestUnlocked()
	{
		// アンロック条件を満たして、なおかつ今のシーンが「UI_Area」の場合
		if (Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Area)
		{
			// Unlocks only when the current scene is Area and its group really is a UI_Area;
			// otherwise the claim's unlock result is dropped.
			UI_Area ui = Singleton<OutGameManager>.I.CurrentGroup as UI_Area;

			if (ui != null)
			{
				ui.QuestUnlockByChallengeId(this.m_ClearQuestChallengeId);
			}
		}
	}
	#endregion ミッション受注系

	#region ミッション削除系

	protected void RemoveTownMissions(List<string> ids)
	{
		foreach (var id in ids)
		{
			// For each id, only the first matching mission is removed; ids with no match are
			// skipped, so a mission that appears twice under one id loses only one copy.
			IEnumerable<TownMissionModel.Param> targets = this.m_Missions.Where(p => p.id == id);

			if (targets.Count() <= 0)
			{
				continue;
			}

			this.m_Missions.Remove(targets.First());
		}
	}
	#endregion ミッション削除系

	/// <summary>
	/// デッキリクエスト
	/// </summary>
	/// <param name="onComplete">On complete.</param>
	protected void RequestDeckAllList(System.Action onComplete)
	{
		// Copies the returned cards, equipment, items, fragments and decks into the player, then
		// rebuilds the decks. On an error, Yes retries with the same callback, so onComplete runs
		// only after a success.
		Singleton<NetworkManager>.I.Request<DeckAllListModel>(DeckAllListModel.URL, (ret) =>
		{
			App.Network.Error err = ret.Error;
			if (err != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (result) =>
				{
					if (result == Dialog.Result.Yes)
					{
						RequestDeckAllList(onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
			else
			{
				Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
				Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
				Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
				Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
				Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem(ret.result.advancedJobItemInfo);
				Singleton<GlobalDataManager>.I.m_Player.stockFragments = ret.result.fragments;
				Singleton<GlobalDataManager>.I.m_Player.SetDecks(ret.result.decks);
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

				onComplete();
			}
		}, string.Empty);
	}

	/// <summary>
	/// 遷移時に確認を挟む
	/// </summary>
	/// <param name="item">Item.</param>
	protected void ChangeSceneConfirm( UI_TownMissionListItem item )
	{
		// ダイアログを開く
		this.m_TownMissionConfirm.gameObject.SetActive( true );
		// The dialog deactivates itself through this close callback, so it can be opened again for
		// another item.
		this.m_TownMissionConfirm.Open(
			item.m_TownMission,
			() => {
				// 閉じた後
				this.m_TownMissionConfirm.gameObject.SetActive( false );
			} );
	}

	private void StartRoulette(RouletteModel.Param roulette)
	{
		// A null roulette returns before Close, so the window stays open.
		if (roulette == null)
		{
			return;
		}

		// Close runs first, so the completion callback receives false before the roulette appears.
		this.Close();

		// Input is blocked with a visible cover while the roulette is created; nothing in this
		// method unblocks it.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;

		// ルーレット後に ROOT の自由度を奪う
		// これは CommonUI で managed してるので閉じられてなくても大丈夫
		UI_Roulette.CloseRouletteAbstacle();

		Singleton<OutGameManager>.I.CreateRoulette(roulette, true, 
			(UI_Roulette ret) =>
			{
				// OpenRouletteObstacle is called only from the roulette's completion callback,
				// after the roulette has finished.
				ret.Open(true, () =>
				{
					// ルーレット完了後に ROOT の自由度を奪う
					UI_Roulette.OpenRouletteObstacle();
				});
			}
		);
	}
}
