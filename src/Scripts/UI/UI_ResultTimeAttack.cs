/*
 * Runs the time attack result screen. Init copies the grade, times, gold and soul gains and reward
 * lists out of the quest-complete result, then turns cards, weapons and items into one ordered
 * list of drop-cell infos. Open starts the OpenImp coroutine, which plays a fixed sequence of
 * phases: window slide, time count-up, best record, grade, gold and soul count-ups, a grid of drop
 * cells, then follow-up dialogs. It then waits for OK, slides the window out and calls the close
 * callback. Init must run before Open, because Open reads the info list and the grade. Taps on the
 * background speed the sequence through skip().
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


//----------------------------------------------------------------------
// タイムアタックのリザルト
//----------------------------------------------------------------------
public class UI_ResultTimeAttack : UI_ResultGameTypeBase
{
	/// //////////////////////////////////////
	/// メンバ変数
	/// //////////////////////////////////////
	private enum SkipMode
	{
		/// <summary>
		/// In this mode, skip() completes every running tween named "iTweenSkipOK", which are the
		/// slide-ins and the count-ups.
		/// </summary>
		Default,
		/// <summary>
		/// In this mode, skip() completes the per-cell "drop" tweens and stops the scroll tweens;
		/// it is active only while the drop cells are being dealt.
		/// </summary>
		Drop,
	}

	/// <summary>
	/// Changed only through setSkipMode; OpenImp switches it to Drop for the drop-cell phase and
	/// back to Default afterwards.
	/// </summary>
	private SkipMode skip_mode;
	/// <summary>
	/// Set by the background button. While it is true, every later checkAutoSkip call skips the
	/// tween that was just started, so the rest of the sequence finishes almost at once. OpenImp
	/// clears it at its start.
	/// </summary>
	private bool auto_skip;
	/// <summary>
	/// Stored by OpenImp and invoked by Close once the window has slid out.
	/// </summary>
	private System.Action m_OnClose;

	/// <summary>
	/// Awake overwrites this with the child named "Anchor", so any value set in the inspector is
	/// replaced.
	/// </summary>
	[SerializeField]
	private GameObject m_WindowObj;
	[SerializeField]
	private GameObject m_PlaceRestTime;
	[SerializeField]
	protected UILabel m_LabelRestTime;
	[SerializeField]
	private UISprite m_SpriteBestRecord;
	/// <summary>
	/// Applied to the gold or soul gain label only when that currency was boosted; otherwise the
	/// label keeps its current color.
	/// </summary>
	protected Color m_BoostLabelColor = new Color(1.0f, 0.27f, 0.43f, 1.0f);
	[SerializeField]
	protected GameObject m_PlaceLogoNewRecord;
	/// <summary>
	/// The best-record logo is parented under m_PlaceLogoNewRecord with this local scale.
	/// </summary>
	protected Vector3 m_BestRecoardScale = new Vector3(7.0f, 7.0f, 7.0f);

	[SerializeField]
	private GameObject m_PlaceGrade;
	/// <summary>
	/// These four flags gate whole phases of OpenImp: grade display, best record, the reward block
	/// (gold, soul and drop cells), and the time count-up.
	/// </summary>
	[SerializeField]
	protected bool m_needGradeEffect = true;
	[SerializeField]
	protected bool m_needBestRecordEffect = true;
	[SerializeField]
	protected bool m_needGredeRewardEffect = true;
	[SerializeField]
	protected bool m_needScoreCount = true;
	[SerializeField]
	protected List<UITexture> m_TextureGrade = null;
	[SerializeField]
	private GameObject m_PlaceLogoRootGrade;
	/// <summary>
	/// Animated logo used for grades 7 to 10. It is destroyed when replaced or in OnDestroy.
	/// </summary>
	protected GameObject m_LogoObjectGrade;
	/// <summary>
	/// Effect created through EffectManager for grades below 7. It is released through
	/// EffectManager rather than Destroy.
	/// </summary>
	private EffectController effectGrade;
	[SerializeField]
	private GameObject m_PlaceReward;
	[SerializeField]
	private GameObject m_PlaceGold;
	[SerializeField]
	private GameObject m_PlaceSoul;
	[SerializeField]
	private GameObject m_PlaceCard;
	[SerializeField]
	private UILabel m_LabelRewardTitle;
	[SerializeField]
	protected UILabel m_LabelGoldAdd;
	[SerializeField]
	private UILabel m_LabelSoulAdd;
	[SerializeField]
	private UILabel m_LabelCardNothing;
	[SerializeField]
	private GameObject m_PlaceLogoItemBoost;
	[SerializeField]
	private UIButton m_ButtonOK;
	[SerializeField]
	private UILabel m_LabelTopTitle;
	[SerializeField]
	private UILabel m_LabelTimeText;

	/// <summary>
	/// Replaced by the argument to Init; the boost checks and the dialog phases read it later.
	/// </summary>
	protected QuestCompleteModel.Param m_Result = new QuestCompleteModel.Param();
	/// <summary>
	/// Supplied by Open. OpenImp looks up each drop cell's texture in its results by texturePath,
	/// so every path collected by the Sumup methods must be loaded there.
	/// </summary>
	protected AssetsModel assets;

	/// <summary>
	/// The drop grid is 8 columns wide and at least 3 rows tall, with cells 80 units apart, right
	/// and down.
	/// </summary>
	private int m_DropItemColNum = 8;
	private int m_DropItemRowNum = 3;
	private Vector3 m_DropItemMarginH = Vector3.right * 80f;
	private Vector3 m_DropItemMarginV = Vector3.down * 80f;
	/// <summary>
	/// Filled by the Sumup methods in card, weapon, item order. Position i in this list is shown in
	/// cell i of m_RewardItems.
	/// </summary>
	private List<UI_ResultDropItem.DropItemInfo> m_RewardItemInfos = new List<UI_ResultDropItem.DropItemInfo>();
	public List<UI_ResultDropItem.DropItemInfo> RewardItemInfos
	{
		get{ return m_RewardItemInfos; }
	}
	/// <summary>
	/// Grid cells created in OpenImp. Init destroys them, so a second Init and Open rebuilds the
	/// grid from scratch.
	/// </summary>
	private List<UI_ResultDropItem> m_RewardItems = new List<UI_ResultDropItem>();
	/// <summary>
	/// Holds the last cumulative scroll value seen by moveScrollView, so each update can be turned
	/// into a delta. startScroll resets it to 0.
	/// </summary>
	private float m_StartScrollDiff;

	/// <summary>
	/// These lists are taken by reference from the reward data in SetupParameters. Any of them can
	/// be null, and each reader checks for that.
	/// </summary>
	protected List<string> m_GetCards;
	protected List<string> m_GetWeapons;
	protected List<string> m_GetAccessories;
	protected List<string> m_GetFragments;
	protected List<int> m_GetItems;
	protected List<int> m_GetOrnaments;
	protected List<int> m_GetPassiveItems; // パッシブアイテム

	/// <summary>
	/// Used as an index into GradeNames and m_TextureGrade, and compared against 6 to 10 for the
	/// special effects.
	/// </summary>
	protected int m_Grade;
	protected string m_BestRecordeAnimation = "Take 001";
	/// <summary>
	/// Held in milliseconds, as CountupScoreNumAsync formats it.
	/// </summary>
	protected int m_RestTieme;
	protected bool m_IsNewRecoards;
	/// <summary>
	/// When false, the animated best-record logo is skipped but the best-record sprite is still
	/// shown.
	/// </summary>
	protected bool m_IsShowNewRecoads = true;

	protected int m_beforeMoney;
	protected int m_aftereMoney;

	/// <summary>
	/// Worked out in SetupParameters as after minus before, so a loss gives a negative value.
	/// </summary>
	protected int m_addGold;
	protected int m_addSoul;

	protected int m_playingTime; // 残り時間でなくゲームをやったタイム

	/// //////////////////////////////////////
	/// メソッド
	/// //////////////////////////////////////
	protected static string[] GradeNames = new string[]{
		"G", "F", "E", "D", "C", "B", "A", "S", "SS", "SS+", "SSS"
	};
	/// <summary>
	/// Local position of the grade 10 logo; a subclass can override it.
	/// </summary>
	protected virtual Vector3 SSSGradePosition
	{
		get { return new Vector3(-19f, -120f,0f); }
	}

	/// <summary>
	/// Local position of the grade 9 logo, used unless the quest is OverkillHitScoreAttack.
	/// </summary>
	protected virtual Vector3 SSPGradePositoin
	{
		get { return new Vector3(0f, -120f, 0f); }
	}

	//---------------------------------------------------------
	// 初期化
	//---------------------------------------------------------
	public void Awake()
	{
		Transform t = gameObject.transform;

		// Finds the window root by name below this object; the result replaces the serialized
		// reference.
		m_WindowObj		= t.FindChild("Anchor").gameObject;
	}


	/// <summary>
	/// Frees the grade logo and the grade effect. EffectManager is checked with IsValid first
	/// because it may already be gone during teardown. Then the DestroyObj hook runs.
	/// </summary>
	public void OnDestroy() {
		if (m_LogoObjectGrade != null) {
			Destroy(m_LogoObjectGrade);
			m_LogoObjectGrade = null;
		}
		if (Singleton<EffectManager>.IsValid() && effectGrade != null) {
			Singleton<EffectManager>.I.Destroy(effectGrade);
			effectGrade = null;
		}
		DestroyObj ();
	}

	/// <summary>
	/// Returns false when no InGameManager exists, so the default branches run outside a live game.
	/// </summary>
	protected bool JudgeQuestGameType(Refer.QuestGameType type)
	{
		return Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.JudgeQuestGameType(type);
	}

	//===============================================
	// public関数
	//===============================================

	// 初期化
	public virtual void Init(QuestCompleteModel.Param in_result)
	{
		// Stores the result and derives the fields, then hides the window and OK button until Open
		// runs. Leftover cells and infos from an earlier run are cleared before new infos are
		// gathered.
		m_Result = in_result;
		SetupParameters();

		m_WindowObj.gameObject.SetActive( false );

		m_ButtonOK.gameObject.SetActive(false);

		m_RewardItemInfos.Clear();

		foreach (UI_ResultDropItem uiDropItem in m_RewardItems)
		{
			Destroy(uiDropItem.gameObject);
		}
		m_RewardItems.Clear();

		// The call order fixes the grid order: cards first, then weapons, then grouped items.
		SumupCard();
		SumupWeapon();
		SumupItem();
	}

	/// <summary>
	/// If the result has no time attack rewards, this returns early and every derived field keeps
	/// its previous value, including the gold and soul gains. Otherwise userStatus must be present,
	/// since its before and after values are read without checks.
	/// </summary>
	protected virtual void SetupParameters() {
		if (m_Result == null || m_Result.retRewards == null || m_Result.retRewards.timeAttackRewards == null) {
			return;
		}

		m_GetCards = m_Result.retRewards.timeAttackRewards.rewards.getCards;
		m_GetWeapons = m_Result.retRewards.timeAttackRewards.rewards.getWeapons;
		m_GetAccessories = m_Result.retRewards.timeAttackRewards.rewards.getAccessories;
		m_GetFragments = m_Result.retRewards.timeAttackRewards.rewards.getFragments;
		m_GetItems = m_Result.retRewards.timeAttackRewards.rewards.getItems;
		m_GetOrnaments = m_Result.retRewards.timeAttackRewards.rewards.getOrnaments;
		m_GetPassiveItems = m_Result.retRewards.timeAttackRewards.rewards.getPassiveItems; // パッシブアイテム
		m_Grade = m_Result.retRewards.timeAttackRewards.timeAttackGrade;

		m_RestTieme = m_Result.retRewards.timeAttackRewards.restTime;
		m_IsNewRecoards = m_Result.retRewards.timeAttackRewards.IsNewRecord;
		m_playingTime = m_Result.retRewards.timeAttackRewards.playingTime;

		// Example: 1000 gold before and 1500 after gives m_addGold = 500, which the gold count-up
		// later displays.
		m_addGold = m_Result.userStatus.after.gold - m_Result.userStatus.before.gold;
		m_addSoul = m_Result.userStatus.after.soul - m_Result.userStatus.before.soul;
	}

	// カード
	protected virtual void SumupCard()
	{
		if (m_GetCards == null) return;
		foreach (var card in m_GetCards)
		{
			// Each card id is matched against ucId in the player's stock. A card not found there
			// still gets a cell, but with an empty texture path.
			var query = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c => c.ucId == card);
			var path = query.Count() <= 0 ? string.Empty : query.First().GetImagePath(CardModel.Param.ImageKind.Icon);
			var info = new UI_ResultDropItem.DropItemInfo();
			info.texturePath = path;
			info.num = 1;
			info.type = UI_ResultDropItem.DropItemInfo.Type.Card;
			m_RewardItemInfos.Add(info);
		}
	}

	// 武器
	protected virtual void SumupWeapon()
	{
		if (m_GetWeapons == null) return;
		foreach (var weapon in m_GetWeapons)
		{
			// Each weapon entry becomes its own cell with num 1; duplicates are not merged as
			// items are. If the weapon is not in stock, the path is empty and weaponModelParam is
			// null.
			var query = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Where(w => w.uwId == weapon);
			var path = query.Count() <= 0 ? string.Empty : query.First().GetImagePath();
			var weaponModelParam = query.Count() <= 0 ? null : query.First();
			var info = new UI_ResultDropItem.DropItemInfo();
			info.texturePath = path;
			info.num = 1;
			info.type = UI_ResultDropItem.DropItemInfo.Type.Weapon;
			info.weaponModelParam = weaponModelParam;
			m_RewardItemInfos.Add(info);
		}
	}

	// アイテム
	protected virtual void SumupItem()
	{
		if (m_GetItems == null) return;
		// Items are grouped by id, giving one cell per distinct id whose num is the count.
		// Example: [5, 5, 9] gives id 5 with num 2 and id 9 with num 1, in order of first
		// appearance.
		var groups = m_GetItems.GroupBy(i => i);
		var counts = groups.Select(g => new { iId = g.Key, num = g.Count() });
		foreach (var item in counts)
		{
			var path = ItemModel.GetImagePath((int)item.iId);
			var info = new UI_ResultDropItem.DropItemInfo();
			info.texturePath = path;
			info.num = (int)item.num;
			info.type = UI_ResultDropItem.DropItemInfo.Type.Item;
			m_RewardItemInfos.Add(info);
		}
	}

	//=========================================
	// 
	//=========================================
	//
	public virtual void Open(AssetsModel in_assets,System.Action onClose)
	{
		// Keeps the asset set for the texture lookups in OpenImp, then runs the whole display as a
		// coroutine; Init must have run first.
		assets = in_assets;
		StartCoroutine(OpenImp(onClose));
	}

	/// <summary>
	/// Every phase follows one pattern: set iTweenWait to the number of pending tweens, start
	/// tweens whose oncomplete callbacks decrement it, then yield each frame until it reaches 0.
	/// Phases whose tweens are named "iTweenSkipOK" can be cut short by skip.
	/// </summary>
	IEnumerator OpenImp(System.Action onClose)
	{
		m_OnClose = onClose;

		// Shared by all phases. The drop phase depends on it being set to 1 there and released
		// only when the drop sequence finishes or when there is nothing to drop.
		int iTweenWait = 0;
		int grade = m_Grade;

		// Hides every part of the screen before the slide-in. Optional references are
		// null-checked; the others must be assigned.
		m_WindowObj.gameObject.SetActive( false );

		m_ButtonOK.gameObject.SetActive(false);

		m_PlaceRestTime.gameObject.SetActive(false);
		m_LabelRestTime.text = string.Empty;

		m_SpriteBestRecord.gameObject.SetActive(false);

		m_PlaceGrade.gameObject.SetActive(false);
		foreach(UITexture texture in m_TextureGrade)
		{
			texture.gameObject.SetActive(false);
		}
		if (m_PlaceReward != null)
		{
			m_PlaceReward.gameObject.SetActive(false);
		}
		if (m_PlaceSoul != null)
		{
			m_PlaceSoul.gameObject.SetActive(false);
		}
		if (m_PlaceGold != null)
		{
			m_PlaceGold.gameObject.SetActive(false);
		}
		if(m_LabelRewardTitle != null)
		{
			m_LabelRewardTitle.text = string.Empty;
		}
		if(m_LabelGoldAdd != null)
		{
			m_LabelGoldAdd.text = string.Empty;
			// The boost color is applied here, before any text is shown; when not boosted, the
			// label keeps its own color.
			m_LabelGoldAdd.color = (IsBoostMoney()) ? m_BoostLabelColor : m_LabelGoldAdd.color;
		}
		if(m_LabelSoulAdd != null)
		{
			m_LabelSoulAdd.text = string.Empty;
			m_LabelSoulAdd.color = (IsBoostSoul()) ? m_BoostLabelColor : m_LabelSoulAdd.color;
		}
		if(m_LabelCardNothing != null)
		{
			m_LabelCardNothing.gameObject.SetActive(false);
		}

		m_PlaceLogoItemBoost.gameObject.SetActive(false);

		if (m_LabelTopTitle != null && m_Result != null && !string.IsNullOrEmpty(m_Result.resultTitle))
		{
			m_LabelTopTitle.text = m_Result.resultTitle;
		}

		// Attaches the loaded texture to each info by its path. This must happen before the drop
		// phase calls Open on the cells.
		foreach(var dropItemInfo in m_RewardItemInfos)
		{
			dropItemInfo.texture = assets.results[dropItemInfo.texturePath].asset as Texture2D;
		}

		// ドロップ
		if (m_PlaceCard != null)
		{
			// Rows are rounded up and kept at 3 or more. Example: 19 infos give 19/8 = 2 with 3
			// left over, so 3 rows; 30 infos give 3 with 6 left over, so 4 rows, which is 32
			// cells.
			int rowNum = m_RewardItemInfos.Count / m_DropItemColNum;
			if (m_RewardItemInfos.Count % m_DropItemColNum >= 1)
			{
				rowNum++;
			}
			rowNum = Mathf.Max(rowNum, m_DropItemRowNum);

			for (int rowIndex = 0; rowIndex < rowNum; rowIndex++)
			{
				for (int colIndex = 0; colIndex < m_DropItemColNum; colIndex++)
				{
					// Each cell is parented under m_PlaceCard so it scrolls with it. The cell at
					// row r, column c is placed at (80c, -80r).
					GameObject resultDropItemObj = Instantiate( Resources.Load("UI/Prefabs/UI_ResultDropItem") ) as GameObject;
					resultDropItemObj.transform.parent = m_PlaceCard.transform;
					resultDropItemObj.transform.localScale = Vector3.one;
					resultDropItemObj.transform.localPosition = m_DropItemMarginV * rowIndex + m_DropItemMarginH * colIndex;
					UI_ResultDropItem uiDropItem = resultDropItemObj.GetComponent<UI_ResultDropItem>();

					m_RewardItems.Add(uiDropItem);
				}
			}
			// Resets the scroll view after every cell is added, so it starts at the top of the new
			// content.
			m_PlaceCard.GetComponent<UIScrollView>().ResetPosition();
		}

		if(m_LabelCardNothing != null)
		{
			m_LabelCardNothing.gameObject.SetActive(false);
		}


		// itemboostロゴの表示判定
		if(IsBoost())
		{
			string logo_path = "Logo/Prefabs/logo_itemboost";
			if(m_Result.IsItemBoosted() && m_Result.IsCampaignBoosted())
			{
				logo_path = "Logo/Prefabs/logo_itemkyoryokuboost";
			}
			else if(m_Result.IsCampaignBoosted())
			{
				logo_path = "Logo/Prefabs/logo_kyoryokuboost";
			}
			UnityEngine.Object prefab_resource = Resources.Load(logo_path);
			if (prefab_resource != null)
			{
				var logo = ((GameObject)Instantiate(prefab_resource)).GetComponent<LogoItemBoost>();
				logo.transform.parent		= m_PlaceLogoItemBoost.transform;
				logo.transform.localPosition	= Vector3.zero;
				logo.transform.localScale	= Vector3.one;
			}
		}

		// Clears any auto-skip left over from an earlier run and starts in Default skip mode.
		resetAutoSkip();
		setSkipMode( SkipMode.Default );


		// 窓が左からゆっくり表示される
		iTweenWait = 1;
		m_WindowObj.gameObject.SetActive( true );
		// The tween starts 1280 units to the right and ends at the current position. It has no
		// "iTweenSkipOK" name, so skip() does not shorten it.
		Vector3 winStart	= m_WindowObj.transform.localPosition + Vector3.right * 1280.0f;
		Vector3 winEnd		= m_WindowObj.transform.localPosition;
		iTween.MoveFrom(this.gameObject, iTween.Hash("position", winStart, "time", 0.5f, "delay", 0.0f, "islocal", true, "easetype", iTween.EaseType.easeInSine, 
													"oncomplete", (System.Action<Vector3>)((v) => {
														m_WindowObj.transform.localPosition = winEnd;
														--iTweenWait;
													}) ) );
		while(iTweenWait > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		// 掛かった時間が左からズドーンと表示される(スコアも)
		m_PlaceRestTime.SetActive(true);
		if(m_LabelTimeText != null && m_Result != null && !string.IsNullOrEmpty(m_Result.resultTimeText))
		{
			m_LabelTimeText.text = m_Result.resultTimeText;
		}

		iTweenWait = 1;
		Vector3 placeTimeStart	= m_PlaceRestTime.transform.localPosition + Vector3.right * 1280.0f;
		Vector3 placeTimeEnd	= m_PlaceRestTime.transform.localPosition;
		m_PlaceRestTime.gameObject.SetActive( true );
		// Named "iTweenSkipOK", so a skip completes it; its oncomplete snaps the panel to its
		// final position and releases the wait.
		iTween.MoveFrom( m_PlaceRestTime.gameObject, iTween.Hash("name", "iTweenSkipOK", "position", placeTimeStart, "time", 0.25f, "delay", 0.0f, "islocal", true, "easetype", iTween.EaseType.easeInSine, 
														"oncomplete", (System.Action<Vector3>)((v) => {
															m_PlaceRestTime.transform.localPosition = placeTimeEnd;
															--iTweenWait;
														}) ) );
		// checkAutoSkip runs one frame after the tween starts, so a skip requested earlier also
		// completes this tween.
		yield return new WaitForEndOfFrame();
		checkAutoSkip();

		while(iTweenWait > 0) {
			yield return new WaitForEndOfFrame();
		}

		// 得点数量をパチパチアニメーションして更新
		if (m_needScoreCount) {
			// Runs as a nested coroutine, so the best-record phase waits until the time count-up
			// has finished.
			yield return StartCoroutine(CountupScoreNumAsync());
		}

		//====================================================
		// ベストレコードが表示される
		//====================================================
		if(	m_IsNewRecoards && m_needBestRecordEffect)
		{
			// ベストレコードのロゴを生成
			if (m_IsShowNewRecoads) {
				GameObject bestrecordObj = PopLogoBestRecord();
				if( null != bestrecordObj )
				{
					bestrecordObj.transform.parent		= m_PlaceLogoNewRecord.transform;
					bestrecordObj.transform.localPosition	= Vector3.zero;
					bestrecordObj.transform.localScale	= m_BestRecoardScale;

					Animation animation = bestrecordObj.transform.GetComponentInChildren<Animation>();
					// Plays the logo clip, waits until it ends, then destroys the logo. The logo
					// must have an Animation in its children.
					animation.Play(m_BestRecordeAnimation);

					while( animation.isPlaying )
					{
						yield return new WaitForEndOfFrame();
					}

					Destroy(bestrecordObj);
				}
			}

			// ベストレコードの表示
			iTweenWait = 1;
			float time = 0.1f;
			m_SpriteBestRecord.gameObject.SetActive(true);
			var spriteScale = m_SpriteBestRecord.gameObject.transform.localScale;
			// The sprite grows from 0.01 to its authored scale over 0.1 seconds.
			m_SpriteBestRecord.gameObject.transform.localScale = Vector3.one * 0.01f;
			iTween.ScaleTo(m_SpriteBestRecord.gameObject, iTween.Hash("scale", spriteScale,"time", time, "islocal", true, "easetype", iTween.EaseType.linear,
														"oncomplete", (System.Action<Vector3>)((v) =>
														{
															--iTweenWait;
														}) ) );
			while(iTweenWait > 0)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		//====================================================
		// ランクが表示される
		//====================================================
		if (m_needGradeEffect) {
			m_PlaceGrade.gameObject.SetActive(true);
			iTweenWait = 1;
			Vector3 gradeStart	= m_PlaceGrade.transform.localPosition + Vector3.right * 1280.0f;
			Vector3 gradeEnd	= m_PlaceGrade.transform.localPosition;
			iTween.MoveFrom( m_PlaceGrade.gameObject, iTween.Hash("name", "iTweenSkipOK", "position", gradeStart, "time", 0.25f, "delay", 0.0f, "islocal", true, "easetype", iTween.EaseType.easeInSine, 
															"oncomplete", (System.Action<Vector3>)((v) => {
																m_PlaceGrade.transform.localPosition = gradeEnd;
																--iTweenWait;
															}) ) );
			yield return new WaitForEndOfFrame();
			checkAutoSkip();
			while(iTweenWait > 0)
			{
				yield return new WaitForEndOfFrame();
			}


			//===========================================
			// sランク以上の場合はアニメーション付きのロゴで表示する
			//===========================================
			if( grade == 7 || grade == 8 || grade == 9 || grade == 10 )
			{
				if( m_LogoObjectGrade != null )
				{
					Destroy( m_LogoObjectGrade );
					m_LogoObjectGrade	= null;
				}

				Vector3 logopos = new Vector3(-30.0f, -165.0f, 0.0f);
				Vector3 logoscale = new Vector3( 6.0f, 6.0f, 6.0f );

				// Grade 10 and grade 9 take their position from the virtual properties at scale 5.
				// Grades 8 and 7 keep the default position (-30, -165) at scale 6.
				if (grade == 10){
					Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Build_lvup, false );
					m_LogoObjectGrade	= Instantiate( Resources.Load("Logo/Prefabs/logo_sss") ) as GameObject;
					logopos = SSSGradePosition;
					logoscale = Vector3.one * 5f;
				} else if ( grade == 9 ) {
					Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Build_lvup, false );
					m_LogoObjectGrade = Instantiate(Resources.Load("Logo/Prefabs/logo_ssp")) as GameObject;
					logopos = SSPGradePositoin;
					logoscale = Vector3.one * 5f;
				}else if(grade == 8)
				{
					Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Build_lvup, false );
					m_LogoObjectGrade	= Instantiate( Resources.Load("Logo/Prefabs/logo_ss") ) as GameObject;
				}else
				{
					Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Build_lvup, false );
					m_LogoObjectGrade	= Instantiate( Resources.Load("Logo/Prefabs/logo_s") ) as GameObject;
				}

				m_LogoObjectGrade.transform.parent    = m_PlaceLogoRootGrade.transform;
				// For OverkillHitScoreAttack, this position and scale replace the per-grade values
				// for every logo.
				if (JudgeQuestGameType(Refer.QuestGameType.OverkillHitScoreAttack)) {
					m_LogoObjectGrade.transform.localPosition = new Vector3(0f, -130f, 0f);
					m_LogoObjectGrade.transform.localScale    = new Vector3(4.4f, 4.4f, 4.4f);
				} else {
					m_LogoObjectGrade.transform.localPosition = logopos;
					m_LogoObjectGrade.transform.localScale    = logoscale;
				}
				Animation animat = m_LogoObjectGrade.transform.GetComponentInChildren<Animation>();
				animat.Play("Take 001");

				// The logo animation is not a named tween, so it plays out in full even in
				// auto-skip.
				while(animat.isPlaying)
				{
					yield return new WaitForEndOfFrame();
				}

				Singleton<SoundManager>.I.Play( SoundManager.SE.bukigacha_open, false, 0f );
			}else
			{
				m_TextureGrade[grade].gameObject.SetActive(true);

				// The count is 2 because the scale tween and the rotate tween each decrement it
				// once.
				iTweenWait = 2;
				m_TextureGrade[grade].transform.localScale	= Vector3.one * 5.0f;
				m_TextureGrade[grade].transform.localRotation	= new Quaternion(0f, 0f, -90f, 0f);
				iTween.ScaleTo(m_TextureGrade[grade].gameObject, iTween.Hash("scale", Vector3.one,"time", 0.25f, "islocal", true, "easetype", iTween.EaseType.linear,
															"oncomplete", (System.Action<Vector3>)((v) => {
																Singleton<SoundManager>.I.Play (SoundManager.SE.bukigacha_open, false, 0f);
																--iTweenWait;
															}) ) );
				//----------------------------------------

				iTween.RotateTo(m_TextureGrade[grade].gameObject, iTween.Hash("z", 0f, "islocal", true, "time", 0.25f, "easetype", iTween.EaseType.linear,
					"oncomplete", (System.Action<Vector3>)((v) => 
					{
						--iTweenWait;
					}) ));

				while(iTweenWait > 0)
				{
					yield return new WaitForEndOfFrame();
				}

				if( effectGrade != null ) {
					Singleton<EffectManager>.I.Destroy(effectGrade);
					effectGrade = null;
				}
				// Grade 6 (A in GradeNames) gets its own effect; grades 0 to 5 share the generic
				// one. Any earlier effect is destroyed first.
				if( grade == 6 ) {
					effectGrade	= Singleton<EffectManager>.I.Create(EffectManager.Effect.TimeAttackGradeA);
				}else {
					effectGrade	= Singleton<EffectManager>.I.Create(EffectManager.Effect.TimeAttackGrade);
				}
				if( effectGrade != null ) {
					effectGrade.Parent = m_PlaceLogoRootGrade.transform;
					effectGrade.LocalPosition = Vector3.zero;
					effectGrade.LocalScale = Vector3.one;
				}


				iTweenWait = 1;
				// A short pulse from 1.1 back to 1 after the effect appears; the rotation is reset
				// once it ends.
				m_TextureGrade[grade].transform.localScale	= Vector3.one * 1.1f;
				iTween.ScaleTo(m_TextureGrade[grade].gameObject, iTween.Hash("scale", Vector3.one,"time", 0.15f, "islocal", true, "easetype", iTween.EaseType.linear,
															"oncomplete", (System.Action<Vector3>)((v) => 
															{
																--iTweenWait;
															}) ) );
				while( iTweenWait > 0 ) {
					yield return new WaitForEndOfFrame();
				}

				m_TextureGrade[grade].transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
			}
		}

		// The boost logo built at the start of OpenImp is shown only now, after the grade phase.
		if (IsBoost()) {
			m_PlaceLogoItemBoost.gameObject.SetActive(true);
		}

		//====================================================
		// 「ResultReward」が表示される
		//====================================================
		if( m_needGredeRewardEffect ) {
			if(m_LabelRewardTitle != null)
			{
				// Example: grade 7 gives "S" followed by the reward-title message.
				m_LabelRewardTitle.text = GetRewardTitle();
			}
			iTweenWait = 1;
			m_PlaceReward.gameObject.SetActive(true);
			// The reward panel grows in from zero width over 0.25 seconds; this tween is not
			// skippable.
			iTween.ScaleFrom(m_PlaceReward.gameObject, iTween.Hash("x", 0f, "time", 0.25f, "delay", 0.0f, "islocal", true, "easetype", iTween.EaseType.easeInSine, 
														"oncomplete", (System.Action<Vector3>)((v) => 
														{
															--iTweenWait;
														}) ) );
			while(iTweenWait > 0)
			{
				yield return new WaitForEndOfFrame();
			}

			//====================================================
			// ソフトが表示される
			//====================================================
			iTweenWait = 1;
			Vector3 goldPositionEnd = m_PlaceGold.transform.localPosition;
			Vector3 goldPositionStart	= m_PlaceGold.transform.localPosition + Vector3.right * 1280.0f;
			m_PlaceGold.gameObject.SetActive(true);
			iTween.MoveFrom( m_PlaceGold.gameObject, iTween.Hash("name", "iTweenSkipOK", "position", goldPositionStart, "time", 0.25f, "delay", 0.0f, "islocal", true, "easetype", iTween.EaseType.easeInSine, 
															"oncomplete", (System.Action<Vector3>)((v) => 
															{
																m_PlaceGold.transform.localPosition = goldPositionEnd;
																--iTweenWait;
															}) ) );
			yield return new WaitForEndOfFrame();
			checkAutoSkip();
			while(iTweenWait > 0)
			{
				yield return new WaitForEndOfFrame();
			}

			//====================================================
			// ソフトの加算がカウントアップされる
			//====================================================
			iTweenWait = 1;
			int se_count = 0;
			// iTween passes values from 0 to 1, and the label shows m_addGold scaled by that
			// value. Example: 2500 at 0.5 shows "1,250". A count sound plays on every second
			// update.
			System.Action<float> updateGoldObjValue = new System.Action<float>((float val) =>
				{
					se_count++;
					if( se_count % 2 == 0 ) {
						Singleton<SoundManager>.I.Play( SoundManager.SE.count, false, 5.0f );
					}
					if(m_LabelGoldAdd != null)
					{
						float score = m_addGold * val;
						m_LabelGoldAdd.text = score.ToString("#,0");
					}
				});
			// With no gain the tween lasts only 0.01 seconds. The oncomplete calls the update with
			// 1, so the final figure is exact even after a skip.
			iTween.ValueTo(this.gameObject, iTween.Hash("name", "iTweenSkipOK", "from", 0, "to", 1, "time", (m_addGold <= 0) ? 0.01f : 1f, "onupdate", updateGoldObjValue,
															"oncomplete", (System.Action)(() => {
																updateGoldObjValue(1f);
																--iTweenWait;
															}) ) );
			yield return new WaitForEndOfFrame();
			checkAutoSkip();
			while (iTweenWait > 0) {
				yield return new WaitForEndOfFrame();
			}

			//====================================================
			// フォースが表示される
			//====================================================
			iTweenWait = 1;
			Vector3 soulPositionEnd = m_PlaceSoul.transform.localPosition;
			Vector3 soulPositionStart	= m_PlaceSoul.transform.localPosition + Vector3.right * 1280.0f;
			m_PlaceSoul.gameObject.SetActive(true);
			iTween.MoveFrom( m_PlaceSoul.gameObject, iTween.Hash("name", "iTweenSkipOK", "position", soulPositionStart, "time", 0.25f, "delay", 0.0f, "islocal", true, "easetype", iTween.EaseType.easeInSine, 
															"oncomplete", (System.Action<Vector3>)((v) => 
															{
																m_PlaceSoul.transform.localPosition = soulPositionEnd;
																--iTweenWait;
															}) ) );
			yield return new WaitForEndOfFrame();
			checkAutoSkip();
			while(iTweenWait > 0)
			{
				yield return new WaitForEndOfFrame();
			}

			//====================================================
			// フォースの加算がカウントアップされる
			//====================================================
			iTweenWait = 1;
			int se_count_soul = 0;
			System.Action<float> updateSoulObjValue = new System.Action<float>((float val) =>
				{
					se_count_soul++;
					if( se_count_soul % 2 == 0 ) {
						Singleton<SoundManager>.I.Play( SoundManager.SE.count, false, 5.0f );
					}
					if(m_LabelSoulAdd != null)
					{
						float score = m_addSoul * val;
						m_LabelSoulAdd.text = score.ToString("#,0");
					}
				});
			// Same count-up as the gold, applied to the soul gain and label.
			iTween.ValueTo(this.gameObject, iTween.Hash("name", "iTweenSkipOK", "from", 0, "to", 1, "time", (m_addSoul <= 0) ? 0.01f : 1f, "onupdate", updateSoulObjValue,
															"oncomplete", (System.Action)(() => {
																updateSoulObjValue(1f);
																--iTweenWait;
															}) ) );
			yield return new WaitForEndOfFrame();
			checkAutoSkip();
			while (iTweenWait > 0) {
				yield return new WaitForEndOfFrame();
			}


			//====================================================
			// カードのアニメーション
			//====================================================
			setSkipMode( SkipMode.Drop );
			// This is released only by the "drop_after" tween after the last cell opens, or
			// directly when there is nothing to drop.
			iTweenWait = 1;
			// Counts cells scheduled but not yet opened. The loop below schedules every cell
			// before the coroutine yields, so it reaches its full count first.
			int dropWait = 0;
			// Schedules a "drop" tween delayed by 0.1 seconds per index; its completion opens the
			// cell and plays a sound. When the last pending cell opens, a 0.25-second "drop_after"
			// tween plays the item-get jingle and releases iTweenWait.
			System.Action<int, UI_ResultDropItem, UI_ResultDropItem.DropItemInfo> playItemDropDeploy = (frameIndex, uiDropItem, dropItemInfo) => {
				++dropWait;

				float intervalSec = 0.1f;
				System.Action callback_drop = () => {
					    uiDropItem.Open(dropItemInfo);
						Singleton<SoundManager>.I.Play( SoundManager.SE.count, false, -5f );
						if ( --dropWait <= 0 ) {
							iTween.ValueTo(this.gameObject, iTween.Hash("name", "drop_after", "from", 0, "to", 1, "time", 0.25f, "onupdate", string.Empty, "oncomplete",
								(System.Action)( () => {
									Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Result_itemget, false );
									--iTweenWait;
								} ) ) );
						}
					};
				iTween.ValueTo(this.gameObject, iTween.Hash("name", "drop", "from", 0, "to", 1, "time", intervalSec, "delay", intervalSec * frameIndex, "onupdate", string.Empty, "oncomplete", callback_drop));

				System.Action callback_dopFinish = () => {
					enableColliderPlaceCard();
				};
				// Only the last shown cell gets a second "drop" tween with the same timing, which
				// turns on the cell colliders once it lands. A Drop-mode skip completes it as
				// well.
				if(Mathf.Min(m_RewardItemInfos.Count, m_RewardItems.Count) == frameIndex + 1)
				{
					iTween.ValueTo(this.gameObject, iTween.Hash("name", "drop", "from", 0, "to", 1, "time", intervalSec, "delay", intervalSec * frameIndex, "onupdate", string.Empty, "oncomplete", callback_dopFinish));
				}

			};

			// The first 24 cells (3 rows of 8) fit in view, and scrolling starts only when more
			// than 24 are shown. Example: 25 or 30 cells give one scroll tween, started after 2.4
			// seconds. 40 cells give showFrameIndex 16 and lastRowIndex 2, so three scroll tweens
			// are started, spaced 0.8 seconds apart.
			System.Action<int> playScrolling = (frameIndex) =>
			{
				float intervalSec = 0.1f;

				int showFrameIndexMax = m_DropItemRowNum * m_DropItemColNum;
				int showFrameIndex = 0;
				int lastRowIndex = 0;
				if( showFrameIndexMax <= frameIndex)
				{
					showFrameIndex = frameIndex - showFrameIndexMax;
					lastRowIndex = showFrameIndex / m_DropItemColNum;
				}

				float delayStartUp = intervalSec * showFrameIndexMax;
				float intervalStartUp = intervalSec * m_DropItemColNum;
				float scrollVal = 77f;

				// Completes any scroll still running before starting the next one, so each step
				// moves the full 77 units. The value tween feeds moveScrollView over 0.3 seconds.
				System.Action startScroll = () =>
				{
					m_StartScrollDiff = 0f;
					if(iTween.IsRunningByName(this.gameObject, "drop_scrollViewMove"))
					{
						iTween.StopAndCompleteByName(this.gameObject, "drop_scrollViewMove");
					}
					iTween.ValueTo(this.gameObject, iTween.Hash("name", "drop_scrollViewMove", "from", 0f, "to", scrollVal, "time", 0.3f, "onupdate", "moveScrollView"));
				};

				if(showFrameIndexMax < frameIndex)
				{
					for(var index2 = 0; index2 <= lastRowIndex; index2++)
					{
						iTween.ValueTo(this.gameObject, iTween.Hash("name", "drop_scrollView", "from", 0, "to", 1, "time", intervalSec, "delay", delayStartUp + (index2 * intervalStartUp), "onupdate", string.Empty, "oncomplete", startScroll));
					}
				}
			};

			// Every grid cell gets the grade, including cells that will stay empty.
			foreach (UI_ResultDropItem rewardItem in m_RewardItems)
			{
				rewardItem.SetTimeAttackGrade(grade);
			}

			// Only as many cells are dealt as both lists hold; extra infos beyond the grid are not
			// shown.
			int showRewardItemCount = Mathf.Min(m_RewardItemInfos.Count, m_RewardItems.Count);
			for(int rewardItemIndex = 0; rewardItemIndex < showRewardItemCount; rewardItemIndex++)
			{
				playItemDropDeploy(rewardItemIndex, m_RewardItems[rewardItemIndex], m_RewardItemInfos[rewardItemIndex]);
			}
			playScrolling(showRewardItemCount);

			// Hides the grid, shows the "nothing" label and releases the wait, because no
			// drop_after tween will ever run.
			if(dropWait <= 0) // m_RewardItemInfos.Count <= 0のとき
			{
				if(m_PlaceCard != null)
				{
					m_PlaceCard.gameObject.SetActive(false);
				}

				if(m_LabelCardNothing != null)
				{
					m_LabelCardNothing.gameObject.SetActive(true);
				}

				iTweenWait--;
			}
		}

		//====================================================
		// ボタンが表示される
		//====================================================
		yield return new WaitForEndOfFrame();
		// This skip runs in Drop mode, so an auto-skip opens all pending cells at once.
		checkAutoSkip();
		while(iTweenWait > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		setSkipMode( SkipMode.Default );

		//====================================================
		// 特別イベント
		//====================================================
		yield return StartCoroutine( PlugEffect() );

		yield return StartCoroutine(ShowOrnamentDialog());

		yield return StartCoroutine(ShowAccessoryDialog());

		yield return StartCoroutine(ShowExSoulBoardDialog());

		yield return StartCoroutine(ShowGetStampDialog());

		//====================================================
		// パシブアイテムが表示される
		//====================================================
		yield return StartCoroutine(ShowPassiveItemDialog());

		// The OK button's handler clears this flag through startClose, which ends the wait loop
		// below.
		wait_close = true;
		m_ButtonOK.gameObject.SetActive(true);

		//====================================================
		// 終了ボタンで終了する
		//====================================================
		while(wait_close)
		{
			yield return new WaitForEndOfFrame();
		}

		m_ButtonOK.gameObject.SetActive(false);

		//====================================================
		// 窓が右へ移動して終了
		//====================================================
		iTweenWait = 1;
		// Moves the window 1280 units to the left of where it stands, over 0.25 seconds.
		Vector3 hidePosition = m_WindowObj.gameObject.transform.localPosition - Vector3.right * 1280.0f;
		iTween.MoveTo(m_WindowObj.gameObject, iTween.Hash("position", hidePosition, "time", 0.25f, "delay", 0.0f, "islocal", true, "easetype", iTween.EaseType.easeInSine,
														"oncomplete", (System.Action<Vector3>)((v) => {
															--iTweenWait;
														}) ) );
		while(iTweenWait > 0) yield return new WaitForEndOfFrame();

		// Runs the callback given to Open once the window is off screen.
		Close();
		yield break;
	}

	/// <summary>
	/// iTween passes the running value from 0 to 77, and this turns it into a delta for
	/// MoveRelative. Example: updates of 10 and then 25 move the view by 10 and then by 15.
	/// </summary>
	public void moveScrollView (float moveVal)
	{
		float moveDiff = moveVal - m_StartScrollDiff;
		m_StartScrollDiff += moveDiff;

		if (m_PlaceCard != null)
		{
			m_PlaceCard.GetComponent<UIScrollView>().MoveRelative(new Vector3(0f, moveDiff, 0f));
		}
	}

	/// <summary>
	/// DangerousTimeAttack counts up the time actually played; other modes count up the remaining
	/// time. The value is in milliseconds and is shown as minutes, seconds and hundredths.
	/// </summary>
	protected virtual IEnumerator CountupScoreNumAsync()
	{
		int iTweenWait = 1;
		int time = (JudgeQuestGameType(Refer.QuestGameType.DangerousTimeAttack)) ? m_playingTime : m_RestTieme;
		int se_count = 0;
		System.Action<float> UpdateRestTImeView = new System.Action<float>((float val) =>
			{
				se_count++;
				if( se_count % 2 == 0 ) {
					Singleton<SoundManager>.I.Play( SoundManager.SE.count, false, 5.0f );
				}
				// Example: 83456 ms gives min 1, sec 83 % 60 = 23, and ms 8345 % 100 = 45, so the
				// label shows "01:23.45".
				float gagetime = time * val;
				int min = (int)(gagetime / 1000.0f / 60.0f);
				int sec = (int)(gagetime / 1000) % 60;
				int ms = (int)((gagetime / 1000.0f) * 100) % 100;
				m_LabelRestTime.text   = string.Format("{0:D2}:{1:D2}.{2:D2}",  min, sec, ms);
			});
		System.Action CompleteRestTimeView = new System.Action(() =>
			{
				Singleton<SoundManager>.I.Play( SoundManager.SE.gold, false, 0f );
				UpdateRestTImeView(1f);
				--iTweenWait;
			});
		// A zero or negative time finishes in 0.01 seconds. The completion plays the gold sound
		// and writes the exact final value.
		iTween.ValueTo(this.gameObject, iTween.Hash("name", "iTweenSkipOK", "from", 0, "to", 1, "time", (time <= 0) ? 0.01f : 1f, "onupdate", UpdateRestTImeView,
														"oncomplete", CompleteRestTimeView ) );

		yield return new WaitForEndOfFrame();
		checkAutoSkip();

		while (iTweenWait > 0) {
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Makes every grid cell clickable, filled or not. Each cell must have a child
	/// "ItemBG(TimeAttack)" with a BoxCollider.
	/// </summary>
	public void enableColliderPlaceCard ()
	{
		foreach(var dropItem in m_RewardItems)
		{
			var coli = dropItem.transform.FindChild("ItemBG(TimeAttack)").gameObject.GetComponent<BoxCollider>();
			coli.enabled = true;
		}
	}

	//----------------------------------------------------
	// 拠点施設
	//----------------------------------------------------
	IEnumerator ShowOrnamentDialog()
	{
		// The building master data is loaded first. One dialog then lists every building with its
		// level 1 model and a formatted message, and the method waits until the dialog reports it
		// closed.
		List<int> getOrnaments = m_GetOrnaments;
		if (getOrnaments == null || getOrnaments.Count == 0)
		{
			yield break;
		}

		yield return StartCoroutine(TownManager.LoadBuildingMaster(getOrnaments, this));

		List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> messageInfos = new List<UI_ResultOpenBuildingListItem.OpenBuildingInfo>();
		foreach (var buildingId in getOrnaments)
		{
			BuildingModel.Param buildingMaster = Singleton<GlobalDataManager>.I.buildingMaster[buildingId];
			BuildingModel.BuildingInfo buildingInfo = buildingMaster.cityBuildlingLevelMasterArr.Find(o => o.bLevel == 1);

			var minfo = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();
			minfo.message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_NEW_KEEP_ORNAMENT), buildingMaster.name);
			minfo.modelId = buildingInfo.GetModelId(0);
			messageInfos.Add(minfo);
		}

		bool bClosed = false;

		GameObject dialogObj = Instantiate( Resources.Load("UI/Prefabs/UI_ResultOpenBuildingDialog") ) as GameObject;
		UI_ResultOpenBuildingDialog dialog = dialogObj.GetComponent<UI_ResultOpenBuildingDialog>();
		dialog.transform.parent			= transform;
		dialog.transform.localPosition	= Vector3.zero;
		dialog.transform.localScale		= Vector3.one;
		dialog.Open(messageInfos, () =>{
			bClosed = true;
		});
		Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");

		while(!bClosed)
		{
			yield return new WaitForEndOfFrame();
		}

		Destroy(dialogObj);
	}

	//----------------------------------------------------
	// パッシブアイテム
	//----------------------------------------------------
	IEnumerator ShowPassiveItemDialog()
	{
		// These passive items come from the result's drops rather than the time attack rewards.
		// Ids without a model in passiveItemInfo are skipped, and their images are loaded before
		// the dialog opens.
		List<int> getPassiveItems = m_Result.retRewards.drops.getPassiveItems;
		if (getPassiveItems == null || getPassiveItems.Count == 0)
		{
			yield break;
		}

		List<UI_ResultOpenPassiveItemDialog.OpenPassiveItemInfo> messageInfos = new List<UI_ResultOpenPassiveItemDialog.OpenPassiveItemInfo>();
		List<string> pathList = new List<string>(messageInfos.Count);

		foreach (var passiveItemId in getPassiveItems)
		{

			LocationModel.PassiveItemModel passiveItemModel = m_Result.passiveItemInfo.GetPassiveItemModel(passiveItemId);
			if (passiveItemModel == null)
			{
				continue;
			}

			pathList.Add(passiveItemModel.ImagePath);

			var minfo = new UI_ResultOpenPassiveItemDialog.OpenPassiveItemInfo();
			minfo.header = m_Result.passiveItemInfo.name;
			minfo.message = passiveItemModel.name;
			minfo.id = passiveItemModel.id;
			messageInfos.Add(minfo);
		}        
        
        bool loading = true;
        // The callback only clears the loading flag, and the loop below polls it once per frame.
        Singleton<ResourceManager>.I.LoadAsyncRequest(pathList, this, (AssetsModel asset) => { loading = false; }, true, false, true);
        
		while(loading)
		{
			yield return new WaitForEndOfFrame();
		}

		bool bClosed = false;

		GameObject dialogObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultOpenPassiveItemDialog")) as GameObject;

		UI_ResultOpenPassiveItemDialog dialog = dialogObj.GetComponent<UI_ResultOpenPassiveItemDialog>();
		dialog.transform.parent = transform;
		dialog.transform.localPosition = Vector3.zero;
		dialog.transform.localScale = Vector3.one;
		dialog.Open(messageInfos, () => {
			bClosed = true;
		});
		Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");

		while (!bClosed) {
			yield return new WaitForEndOfFrame();
		}

		Destroy(dialogObj);
	}

	//----------------------------------------------------
	// アクセサリ
	//----------------------------------------------------
	IEnumerator ShowAccessoryDialog()
	{
		// One dialog per accessory, shown one after another. Ids not found in the player's stock
		// by uaId are skipped, and a frame passes between dialogs.
		List<string> getAccessories = m_GetAccessories;
		if (getAccessories == null || getAccessories.Count == 0)
		{
			yield break;
		}

		foreach (var name in getAccessories)
		{
			AccessoryModel.Param accessory = null;
			foreach (var temp in Singleton<GlobalDataManager>.I.m_Player.stockAccessories)
			{
				if (temp.uaId == name)
				{
					accessory = temp;
					break;
				}
			}
			if (accessory == null)
			{
				continue;
			}

			bool bClosed = false;

			GameObject dialogObj = Instantiate( Resources.Load("UI/Prefabs/UI_ResultAccessoryDialog") ) as GameObject;
			UI_ResultAccessoryDialog dialog = dialogObj.GetComponent<UI_ResultAccessoryDialog>();
			dialog.transform.parent			= transform;
			dialog.transform.localPosition	= Vector3.zero;
			dialog.transform.localScale		= Vector3.one;
			dialog.Open(accessory, () =>{
				bClosed = true;
			});
			Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");

			while(!bClosed)
			{
				yield return new WaitForEndOfFrame();
			}

			Destroy(dialogObj);
			yield return 0;
		}
	}

	//----------------------------------------------------
	// エクササイズボード
	//----------------------------------------------------
	IEnumerator ShowExSoulBoardDialog()
	{
		// Same flow as the accessory dialogs, matching each fragment id against ufId in the
		// player's stock.
		List<string> getFragments = m_GetFragments;
		if (getFragments == null || getFragments.Count == 0)
		{
			yield break;
		}

		foreach (var name in getFragments)
		{
			ExBoardModel.Param exboard = null;
			foreach (var temp in Singleton<GlobalDataManager>.I.m_Player.stockFragments)
			{
				if (temp.ufId == name)
				{
					exboard = temp;
					break;
				}
			}
			if (exboard == null)
			{
				continue;
			}

			bool bClosed = false;

			GameObject dialogObj = Instantiate( Resources.Load("UI/Prefabs/UI_ResultExSoulBoardDialog") ) as GameObject;
			UI_ResultExSoulBoardDialog dialog = dialogObj.GetComponent<UI_ResultExSoulBoardDialog>();
			dialog.transform.parent = transform;
			dialog.transform.localPosition	= Vector3.zero;
			dialog.transform.localScale		= Vector3.one;
			dialog.Open(exboard, () =>{
				bClosed = true;
			});
			Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");

			while(!bClosed)
			{
				yield return new WaitForEndOfFrame();
			}

			Destroy(dialogObj);
			yield return 0;
		}
	}

	//----------------------------------------------------
	// スタンプ
	//----------------------------------------------------
	IEnumerator ShowGetStampDialog()
	{
		// Stamps come from the quest rewards. Both a missing reward block and an empty list end
		// the phase at once.
		if (m_Result.retRewards.questRewards == null) yield break;
		List<StampModel.StampReceiveParam> getStamps = m_Result.retRewards.questRewards.getStamps;
		if (getStamps == null || getStamps.Count == 0) yield break;

		yield return StartCoroutine( ShowGetStamp (getStamps));
	}

	//=============================================
	// UIHelper
	//=============================================
	private bool wait_close = true;
	/// <summary>
	/// wait_close starts true and is set true again before OK appears. Clearing it lets OpenImp
	/// slide the window out.
	/// </summary>
	private void startClose()
	{
		wait_close= false;
	}

	/// <summary>
	/// Does nothing if Open was given no callback.
	/// </summary>
	public void Close()
	{
		if ( m_OnClose!=null ) m_OnClose();
	}

	/// <summary>
	/// Called right after each skippable tween starts, so a skip requested once keeps applying to
	/// every later phase.
	/// </summary>
	protected void checkAutoSkip()
	{
		if ( auto_skip )
		{
			skip();
		}
	}

	protected void resetAutoSkip()
	{
		auto_skip = false;
	}

	//=============================================
	// Skip
	//=============================================
	private void setSkipMode( SkipMode in_mode )
	{
		// Decides which tweens the next skip() call completes or stops.
		skip_mode = in_mode;
	}

	private void skip()
	{
		// Completing a tween runs its oncomplete, which snaps final values and releases the waits
		// in OpenImp. In Drop mode, every cell opens at once, while the scroll tweens are stopped
		// without completing.
		switch(skip_mode)
		{
		case SkipMode.Drop:
			iTween.StopAndCompleteByName(this.gameObject, "drop"); // ドロップアイテムのskip処理
			iTween.StopByName(this.gameObject, "drop_scrollView"); // ドロップのスクロールskip
			iTween.StopByName(this.gameObject, "drop_scrollViewMove"); // ドロップのスクロールskip
			break;

		default:
			iTween.StopAndCompleteByName(this.gameObject, "iTweenSkipOK");
			break;
		}
		return;
	}
	//---------------------------------------------------------
	// ボタンイベント
	//---------------------------------------------------------
	private void OnButton(GameObject buttonObj)
	{
		// Buttons are told apart by object name. The background button enables auto-skip and skips
		// the current phase; the OK button ends the final wait. Any other name is ignored.
		switch(buttonObj.name)
		{
		case "Button (BG)":
			auto_skip = true;
			skip();
			break;

		case "Button OK":
			startClose();
			break;

		default:
			break;
		}
	}


	//=================================================
	// Virtual
	//=================================================

	protected virtual GameObject PopLogoBestRecord()
	{
		// Plays a jingle and returns a new logo. The caller parents it, plays its animation and
		// destroys it.
		Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Challenge, false );
		GameObject logoNewRecord = Instantiate(Resources.Load("Logo/Prefabs/logo_Bestrecord")) as GameObject;

		return logoNewRecord;
	}

	/// <summary>
	/// An empty hook that runs after the reward phase; it finishes at once unless overridden.
	/// </summary>
	protected virtual IEnumerator PlugEffect()
	{
		yield break;
	}

	/// <summary>
	/// The title is the grade's name followed by the reward-title message; m_Grade must be a valid
	/// index into GradeNames.
	/// </summary>
	protected virtual string GetRewardTitle()
	{
		return GradeNames[m_Grade] + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_ATTACK_REWARD_TITLE);
	}

	/// <summary>
	/// An empty hook called from OnDestroy after the grade logo and effect are freed.
	/// </summary>
	protected virtual void DestroyObj()
	{
	}

	/// <summary>
	/// Decides whether the item boost logo is built and shown.
	/// </summary>
	protected virtual bool IsBoost()
	{
		return m_Result.IsBoosted();
	}

	/// <summary>
	/// When true, the gold gain label uses the boost color.
	/// </summary>
	protected virtual bool IsBoostMoney()
	{
		return m_Result.IsBoostedMoney();
	}

	/// <summary>
	/// When true, the soul gain label uses the boost color.
	/// </summary>
	protected virtual bool IsBoostSoul()
	{
		return m_Result.IsBoostedSoul();
	}
}
