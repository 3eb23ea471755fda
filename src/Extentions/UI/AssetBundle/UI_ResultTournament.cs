/*
 * Runs the tournament result screen as one long coroutine of staged iTween animations. Init copies
 * the result, destroys any old drop cells and builds the reward list from card, weapon and item
 * ids. Open stores the preloaded assets and starts OpenImp, which slides in the window, counts up
 * the time and best time, shows the grade and rank, counts up gold and soul, drops rewards into a
 * grid, shows follow-up dialogs and waits for OK before sliding out and calling the close
 * callback. Stages block on a shared iTweenWait counter that tween callbacks decrement, and
 * skipping works by finishing tweens by name. Call Init before GetPreLoadAssets and Open, because
 * OpenImp looks up textures by the paths Init collected.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
//-----------------------------------------------------------
//  トーナメントのリザルト処理
//-----------------------------------------------------------
public class UI_ResultTournament : UI_ResultGameTypeBase
{
	/// <summary>
	/// Chooses which named tweens skip() cuts short: Default completes the "iTweenSkipOK" stage
	/// tweens, Drop completes the "drop" tweens and stops the grid scroll tweens.
	/// </summary>
	enum SkipMode
	{
		Default,
		Drop
	}

	private SkipMode skip_mode = SkipMode.Default;
    /// <summary>
    /// Set by the background button; while true, each checkAutoSkip call skips the stage that just
    /// started, so one press fast-forwards the rest. OpenImp clears it at its start through
    /// resetAutoSkip.
    /// </summary>
    private bool auto_skip = false;

	/// <summary>
	/// Callback given to Open; Close invokes it once the window has slid out.
	/// </summary>
	private Action m_OnClose = null;

	[SerializeField] GameObject m_WindowObj = null;

	[SerializeField] GameObject m_PlaceRestTime = null;
	[SerializeField] UILabel m_LabelRestTime = null;

	GameObject m_LogoObjectGrade = null;
	/// <summary>
	/// Created in OpenImp once the rank icon has landed, replacing any earlier one, and released
	/// through EffectManager in OnDestroy.
	/// </summary>
	EffectController effectGrade = null;
	EffectController effectFloorValue = null;

	[SerializeField] protected GameObject m_PlaceLogoNewRecord = null;
	[SerializeField] GameObject m_PlaceReward = null;
	[SerializeField] GameObject m_PlaceGold = null;
	[SerializeField] GameObject m_PlaceSoul = null;
	[SerializeField] GameObject m_PlaceCard = null;
	[SerializeField] UILabel m_LabelGoldAdd = null;
	[SerializeField] UILabel m_LabelSoulAdd = null;
	[SerializeField] UILabel m_LabelCardNothing = null;

	[SerializeField] UIButton m_ButtonOK = null;

	/// <summary>
	/// OpenImp polls this after showing the OK button; startClose clears it to let the close
	/// animation run.
	/// </summary>
	bool wait_close = true;

	[SerializeField] GameObject m_PlaceLogoAllClear = null;
	GameObject m_LogoObjectAllClear = null;
	[SerializeField] GameObject m_PlaceLogoItemBoost = null;
	
	// タイムアタック追加定義項目
	[SerializeField] GameObject m_PlaceGrade = null;
	[SerializeField] GameObject m_PlaceLogoRootGrade = null;
	[SerializeField] GameObject m_BestTimeRoot = null;
	[SerializeField] UILabel m_BestTimeLabel = null;
	[SerializeField] GameObject m_RankRoot = null;
	[SerializeField] GameObject m_TopRankObject = null;
	[SerializeField] GameObject m_RankObject = null;
	[SerializeField] UISprite m_TopRankSprite = null;
	[SerializeField] UISprite m_RankSprite = null;
	[SerializeField] UILabel m_LabelRewardTitle = null;
	// タイムアタック定義ここまで

	protected QuestCompleteModel.Param m_Result = new QuestCompleteModel.Param();

	/// <summary>
	/// Grid layout: 8 columns and at least 3 rows, each cell 80 units right of and below its
	/// neighbour, measured from the m_PlaceCard origin.
	/// </summary>
	int m_DropItemColNum = 8;
	int m_DropItemRowNum = 3;
	Vector3 m_DropItemMarginH = Vector3.right * 80f;
	Vector3 m_DropItemMarginV = Vector3.down * 80f;

	protected AssetsModel assets = null;

	/// <summary>
	/// Filled by Init in order cards, weapons, items; entry i is shown in grid cell
	/// m_RewardItems[i].
	/// </summary>
	List<UI_ResultDropItem.DropItemInfo> m_RewardItemInfos = new List<UI_ResultDropItem.DropItemInfo>();
	public List<UI_ResultDropItem.DropItemInfo> RewardItemInfos { get { return m_RewardItemInfos; } }
	List<UI_ResultDropItem> m_RewardItems = new List<UI_ResultDropItem>();

	protected string m_BestRecordeAnimation = "Take 001";
	Color m_BoostLabelColor = new Color(1f, 0.27f, 0.43f, 1f);

	/// <summary>
	/// Replaces the serialized window reference with the child named "Anchor", so the prefab needs
	/// that direct child or the lookup fails here.
	/// </summary>
	public void Awake()
	{
		Transform trans = gameObject.transform;
		m_WindowObj = trans.FindChild("Anchor").gameObject;
	}

	/// <summary>
	/// Effects are handed back to EffectManager only while its singleton is still valid; fields are
	/// nulled so a second destroy pass does nothing.
	/// </summary>
	public void OnDestroy()
	{
		if (Singleton<EffectManager>.IsValid())
		{
			if (effectFloorValue != null) { Singleton<EffectManager>.I.Destroy(effectFloorValue, true); effectFloorValue = null; }
			if (effectGrade != null) { Singleton<EffectManager>.I.Destroy(effectGrade, true); effectGrade = null; }
		}
		if (m_LogoObjectAllClear != null)
		{
			UnityEngine.Object.Destroy(m_LogoObjectAllClear);
			m_LogoObjectAllClear = null;
		}
	}

	/// <summary>
	/// Returns one texture path per reward entry, duplicates included, so it only has content after
	/// Init. OpenImp reads each of these paths from assets.results, so the AssetsModel passed to
	/// Open needs an entry for every one.
	/// </summary>
	public virtual List<string> GetPreLoadAssets()
	{
		List<string> list = new List<string>();
		list.AddRange(RewardItemInfos.Select(i => i.texturePath));
		return list;
	}

	/// <summary>
	/// Resets the screen for a new result: hides the window and OK button, destroys grid cells from
	/// an earlier run and rebuilds the reward list.
	/// </summary>
	public virtual void Init(QuestCompleteModel.Param in_result)
	{
		m_Result = in_result;

		// 閉じた状態に遷移
		m_WindowObj.gameObject.SetActive(false);
		m_ButtonOK.gameObject.SetActive(false);

		m_RewardItemInfos.Clear();
		foreach (UI_ResultDropItem i in m_RewardItems)
		{
			Destroy(i.gameObject);
		}
		m_RewardItems.Clear();

		SumupCard();
		SumupWeapon();
		SumupItem();
	}

	/// <summary>
	/// Adds one entry per card id, each with count 1. The icon path comes from the first stock card
	/// whose ucId matches; with no match the path is empty.
	/// </summary>
	void SumupCard()
	{
		foreach (string card in m_Result.retRewards.rankingRewards.rewards.getCards)
		{
			// カードの画像
			var sameIdCards = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c => c.ucId == card);
			string fName = sameIdCards.Count() <= 0 ? string.Empty : sameIdCards.First().GetImagePath(CardModel.Param.ImageKind.Icon);

			UI_ResultDropItem.DropItemInfo r = new UI_ResultDropItem.DropItemInfo();
			r.texturePath = fName;
			r.num = 1;
			r.type = UI_ResultDropItem.DropItemInfo.Type.Card;
			m_RewardItemInfos.Add(r);
		}
	}

	void SumupWeapon()
	{
		// Adds one entry per weapon id with count 1. Path and weaponModelParam come from the first
		// stock weapon whose uwId matches, and both are empty or null when none does.
		foreach (string weapon in m_Result.retRewards.rankingRewards.rewards.getWeapons)
		{
			// 武器の画像
			var sameIdWeapons = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Where(w => w.uwId == weapon);
			string fName = sameIdWeapons.Count() <= 0 ? string.Empty : sameIdWeapons.First().GetImagePath();
			WeaponModel.Param param = sameIdWeapons.Count() <= 0 ? null : sameIdWeapons.First();

			// 武器アイテムの画像
			UI_ResultDropItem.DropItemInfo r = new UI_ResultDropItem.DropItemInfo();
			r.texturePath = fName;
			r.num = 1;
			r.type = UI_ResultDropItem.DropItemInfo.Type.Weapon;
			r.weaponModelParam = param;
			m_RewardItemInfos.Add(r);
		}
	}

	void SumupItem()
	{
		// Collapses repeated item ids into one entry with a count: getItems [5, 5, 9] gives (5, 2)
		// then (9, 1), keeping the order in which each id first appears.
		var groupByItemId = m_Result.retRewards.rankingRewards.rewards.getItems.GroupBy(i => i).Select(g => new ItemIdCount<int, int>(g.Key, g.Count()));
		foreach (var g in groupByItemId)
		{
			// アイテムの画像
			string fName = ItemModel.GetImagePath(g.iId);
			// アイテムアイテムの画像
			UI_ResultDropItem.DropItemInfo r = new UI_ResultDropItem.DropItemInfo();
			r.texturePath = fName;
			r.num = g.num;
			r.type = UI_ResultDropItem.DropItemInfo.Type.Item;
			m_RewardItemInfos.Add(r);
		}
	}

	/// <summary>
	/// Only stores the assets and starts the coroutine; all showing happens in OpenImp.
	/// </summary>
	public virtual void Open(AssetsModel in_assets, Action onClose)
	{
		assets = in_assets;

		StartCoroutine(OpenImp(onClose));
	}

	/// <summary>
	/// Scroll offset last applied by moveScrollView; reset to 0 before each new scroll tween.
	/// </summary>
	private float m_StartScrollDiff = 0f;
	/// <summary>
	/// iTween passes the tweened absolute value, so this turns it into a delta from the previous
	/// call: values 30 then 77 move the view by 30, then 47, for 77 in all.
	/// </summary>
	public void moveScrollView(float moveVal)
	{
		float diff = moveVal - m_StartScrollDiff;
		m_StartScrollDiff += diff;
		m_PlaceCard.GetComponent<UIScrollView>().MoveRelative(new Vector3(0f, diff, 0f));
	}

	/// <summary>
	/// Enables the BoxCollider on each cell's "ItemBG(TimeAttack)" child. It runs when the last
	/// drop tween finishes, so cells only get collider hits after the drop animation.
	/// </summary>
	public void enableColliderPlaceCard()
	{
		foreach(UI_ResultDropItem item in m_RewardItems)
		{
			item.transform.FindChild("ItemBG(TimeAttack)").gameObject.GetComponent<BoxCollider>().enabled = true;
		}
	}

	private IEnumerator OpenImp(Action onClose)
	{
		m_OnClose = onClose;

		// Shared wait counter: set to the number of tweens in a stage, decremented in each tween's
		// oncomplete, and polled every frame until it reaches 0.
		int iTweenWait = 0;

		// 閉じた状態に遷移
		m_WindowObj.gameObject.SetActive(false);
		m_ButtonOK.gameObject.SetActive(false);

		m_PlaceRestTime.gameObject.SetActive(false);
		// タイムアタック時の処理
		m_PlaceGrade.gameObject.SetActive(false);
		// タイムアタック時のエフェクト
		m_PlaceReward.gameObject.SetActive(false);
		m_PlaceSoul.gameObject.SetActive(false);
		m_PlaceGold.gameObject.SetActive(false);

		m_LabelGoldAdd.text = string.Empty;
		m_LabelSoulAdd.text = string.Empty;
		// ドロップアイテムが0.5s分見えるので予めデフォルトの表示はOFFにしておく.
		m_LabelRewardTitle.text = string.Empty;
		m_LabelCardNothing.gameObject.SetActive(false);
		m_PlaceLogoItemBoost.gameObject.SetActive(false);

		// Boosted gains get the pink label colour; otherwise the label keeps its current colour.
		m_LabelGoldAdd.color = m_Result.IsBoostedMoney() ? m_BoostLabelColor : m_LabelGoldAdd.color;
		m_LabelSoulAdd.color = m_Result.IsBoostedSoul() ? m_BoostLabelColor : m_LabelSoulAdd.color;
		m_BestTimeRoot.gameObject.SetActive(false);


		foreach (UI_ResultDropItem.DropItemInfo info in m_RewardItemInfos)
		{
			// Every texture comes from the preloaded assets under the same path Init stored.
			info.texture = assets.results[info.texturePath].asset as Texture2D;
		}
		

		// Rows = count / 8 rounded up, but never fewer than 3. For example, 19 entries give 3
		// rows, 25 give 4, and 0 still give 3 rows of 24 empty cells.
		int rowCount = m_RewardItemInfos.Count / m_DropItemColNum;
		if (m_RewardItemInfos.Count % m_DropItemColNum >= 1)
		{
			rowCount++;
		}
		rowCount = Mathf.Max(rowCount, m_DropItemRowNum);

		for (int i = 0; i < rowCount; i++)
		{
			for (int j = 0; j < m_DropItemColNum; j++)
			{
				GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultDropItem")) as GameObject;
				obj.transform.parent = m_PlaceCard.transform;
				obj.transform.localScale = Vector3.one;
				// For example, the cell at row 1, column 2 sits at (160, -80, 0) under
				// m_PlaceCard.
				obj.transform.localPosition = m_DropItemMarginV * i + m_DropItemMarginH * j;
				UI_ResultDropItem item = obj.GetComponent<UI_ResultDropItem>();
				m_RewardItems.Add(item);
			}
		}

		// Put the scroll view back at its start after the cells are added.
		m_PlaceCard.GetComponent<UIScrollView>().ResetPosition();
		
		// リザルトアイテム画像のリストを作る
		m_LabelCardNothing.gameObject.SetActive(false);

		// The item boost logo is the default. Item plus campaign boost uses the combined logo, and
		// campaign alone uses the campaign logo. It is parented under the still-hidden
		// m_PlaceLogoItemBoost, which is shown only after the rank lands.
		if (m_Result.IsBoosted() == true)
		{
			string logoPath = "Logo/Prefabs/logo_itemboost";
			if (m_Result.IsItemBoosted() && m_Result.IsCampaignBoosted())
				logoPath = "Logo/Prefabs/logo_itemkyoryokuboost";
			else if (m_Result.IsCampaignBoosted())
				logoPath = "Logo/Prefabs/logo_kyoryokuboost";

			UnityEngine.Object logo = Resources.Load(logoPath);

			if (logo != null)
			{
				LogoItemBoost boost = ((GameObject)Instantiate(logo)).GetComponent<LogoItemBoost>();
				boost.transform.parent = m_PlaceLogoItemBoost.transform;
				boost.transform.localPosition = Vector3.zero;
				boost.transform.localScale = Vector3.one;
			}
		}

		// Each run starts unskipped and in Default mode.
		resetAutoSkip();
		setSkipMode(SkipMode.Default);

		// 開くときの演出
		//=====================================================
		iTweenWait = 1;
		m_WindowObj.gameObject.SetActive(true);
		// The root object slides in from 1280 units to the right. This tween has no name, so skip
		// cannot shorten it; its oncomplete pins m_WindowObj to its resting position.
		Vector3 windowStart = m_WindowObj.transform.localPosition + Vector3.right * 1280f;
		{
			Vector3 windowEnd = m_WindowObj.transform.localPosition;
			iTween.MoveFrom(gameObject, iTween.Hash(
				"position", windowStart,
				"time", 0.5f,
				"delay", 0f,
				"islocal", true,
				"easetype", iTween.EaseType.easeInSine,
				"oncomplete", (Action<Vector3>)((Vector3 v) => { m_WindowObj.transform.localPosition = windowEnd; iTweenWait--; })
			));
		}
		while (iTweenWait > 0) yield return new WaitForEndOfFrame();


		// 制限時間の演出
		// 残り時間の時間
		yield return StartCoroutine(ClearTimeEffect());

		// グレード
		iTweenWait = 1;
		{
			// Each slide-in records its resting position before moving, so oncomplete can snap
			// back to it even when skip ends the tween early.
			Vector3 posStart = m_PlaceGrade.transform.localPosition + Vector3.right * 1280f;
			{
				Vector3 posEnd = m_PlaceGrade.transform.localPosition;
				m_PlaceGrade.gameObject.SetActive(true);

				iTween.MoveFrom(m_PlaceGrade.gameObject, iTween.Hash(
					"name", "iTweenSkipOK",
					"position", posStart,
					"time", 0.25f,
					"delay", 0f,
					"islocal", true,
					"easetype", iTween.EaseType.easeInSine,
					"oncomplete", (Action<Vector3>)((Vector3 v) => { m_PlaceGrade.transform.localPosition = posEnd; iTweenWait--; })
				));
			}
		}
		// A frame passes before checkAutoSkip so the tween just added is running when skip looks
		// it up by name.
		yield return new WaitForEndOfFrame();
		checkAutoSkip();
		while (iTweenWait > 0) yield return new WaitForEndOfFrame();

		// ランクの表示
		int rank = m_Result.retRewards.rankingRewards.rank;
		// For example, rank 2 uses "tower_rank_num_superior_02" on the top-rank object, and rank
		// 15 uses "tower_rank_num_15" on the normal one.
		if (rank <= 3)
		{
			// 3位以内は別のアイコン表示
			m_TopRankObject.SetActive(true);
			m_RankObject.SetActive(false);
			m_TopRankSprite.SetSprite(string.Format("tower_rank_num_superior_{0:D2}", rank));
		}
		else{
			m_TopRankObject.SetActive(false);
			m_RankObject.SetActive(true);
			m_RankSprite.SetSprite(string.Format("tower_rank_num_{0:D2}", rank));
		}
		
		m_RankRoot.gameObject.SetActive(true);
		// Two tweens run together, a scale from 5x to 1x and a rotation, and the count of 2 waits
		// for both. The scale tween also plays the landing sound.
		iTweenWait = 2;
		m_RankRoot.transform.localScale = Vector3.one * 5f;
		m_RankRoot.transform.localRotation = new Quaternion(0F, 0F, -90F, 0F);
		iTween.ScaleTo(
			m_RankRoot.gameObject,
			iTween.Hash(
				"scale",
				Vector3.one,
				"time",
				0.25F,
				"islocal",
				true,
				"easetype",
				iTween.EaseType.linear,
				"oncomplete",
				(Action<Vector3>) ( v => {
					Singleton<SoundManager>.I.Play(SoundManager.SE.bukigacha_open, false, 0f);
					iTweenWait--;
				}))
			);
		
		iTween.RotateTo(
			m_RankRoot.gameObject,
			iTween.Hash(
				"z",
				0F,
				"islocal",
				true,
				"time",
				0.25f,
				"easetype",
				iTween.EaseType.linear,
				"oncomplete",
				(Action<Vector3>) ( v => {
					iTweenWait--;
			}))
			);

		while (iTweenWait > 0) yield return new WaitForEndOfFrame();

		// Any grade effect from an earlier run is destroyed before a new one is attached under
		// m_PlaceLogoRootGrade.
		if (effectGrade != null) { Singleton<EffectManager>.I.Destroy(effectGrade, true); effectGrade = null; }
		effectGrade = Singleton<EffectManager>.I.Create(EffectManager.Effect.TimeAttackGrade);
		if (effectGrade != null)
		{
			effectGrade.Parent = m_PlaceLogoRootGrade.transform;
			effectGrade.LocalPosition = Vector3.zero;
			effectGrade.LocalScale = Vector3.one;
		}
		
		// 着地感で反動
		iTweenWait = 1;
		// Small bounce: scales from 1.1x back to 1x in 0.15 s.
		m_RankRoot.transform.localScale = Vector3.one * 1.1F;
		iTween.ScaleTo(
			m_RankRoot.gameObject,
			iTween.Hash(
				"scale", Vector3.one, 
				"time", 0.15f,
				"islocal", true,
				"easetype", iTween.EaseType.linear,
				"oncomplete",
				(Action<Vector3>)( v=>{
					iTweenWait--;
				}))
			);

		while (iTweenWait > 0) yield return new WaitForEndOfFrame();
		
		m_RankRoot.transform.localRotation = new Quaternion(0F, 0F, 0F, 0F);
		
		// The boost logo built earlier becomes visible only now.
		if (m_Result.IsBoosted() == true)
		{
			m_PlaceLogoItemBoost.gameObject.SetActive(true);
		}
		
		// ドロップアイテムの表示
		m_LabelRewardTitle.text = "4F" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWER_ATTACK_RESULT_REWARD_TITLE);
		iTweenWait = 1;
		{
			m_PlaceReward.gameObject.SetActive(true);

			// ScaleFrom with x = 0 makes the reward panel grow sideways from nothing.
			iTween.ScaleFrom(m_PlaceReward.gameObject, iTween.Hash(
				"x", 0f,
				"time", 0.25f,
				"delay", 0f,
				"islocal", true,
				"easetype", iTween.EaseType.easeInSine,
				"oncomplete", (Action<Vector3>)((Vector3 v) => { iTweenWait--; })
			));
			
		}
		while (iTweenWait > 0) yield return new WaitForEndOfFrame();
		
		// 獲得の演出
		iTweenWait = 1;
		{
			Vector3 posEnd = m_PlaceGold.transform.localPosition;
			Vector3 posStart = m_PlaceGold.transform.localPosition + Vector3.right * 1280f;
			m_PlaceGold.gameObject.SetActive(true);

			iTween.MoveFrom(m_PlaceGold.gameObject, iTween.Hash(
				"name", "iTweenSkipOK",
				"position", posStart,
				"time", 0.25f,
				"delay", 0f,
				"islocal", true,
				"easetype", iTween.EaseType.easeInSine,
				"oncomplete", (Action<Vector3>)((Vector3 v) => { m_PlaceGold.transform.localPosition = posEnd; iTweenWait--; })
			));
		}
		yield return new WaitForEndOfFrame();
		checkAutoSkip();
		while (iTweenWait > 0) yield return new WaitForEndOfFrame();

		// 所持金
		iTweenWait = 1;
		// Gold gained = after minus before. The label shows gain times tween progress with "#,0",
		// so a gain of 12000 at progress 0.25 reads "3,000".
		int distGoldValue = m_Result.userStatus.after.gold - m_Result.userStatus.before.gold;
		int se_count = 0;
		// The count sound plays on every second update to thin out the ticks.
		Action<float> UpdateGoldView = new Action<float>((float val) =>
			{
				se_count++;
				if( se_count%2 == 0)
					Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5f);
				float currentValue = distGoldValue * val;
				m_LabelGoldAdd.text = currentValue.ToString("#,0");
			});
		// Shows the exact final value, which also covers a tween cut short by skip, and then
		// releases the stage.
		Action CompleteGoldView = new Action(() =>
			{
				UpdateGoldView.Invoke(1f);
				iTweenWait--;
			});
		// A gain of 0 or less uses a 0.01 s tween so the stage passes almost at once.
		iTween.ValueTo(gameObject, iTween.Hash(
			"name", "iTweenSkipOK",
			"from", 0,
			"to", 1,
			"time", distGoldValue <= 0 ? 0.01f : 1.0f,
			"onupdate", UpdateGoldView,
			"oncomplete", CompleteGoldView
		));
		yield return new WaitForEndOfFrame();
		checkAutoSkip();
		while (iTweenWait > 0) yield return new WaitForEndOfFrame();

		//取得した武器精霊
		iTweenWait = 1;
		{
			Vector3 posEnd = m_PlaceSoul.transform.localPosition;
			Vector3 posStart = m_PlaceSoul.transform.localPosition + Vector3.right * 1280f;
			m_PlaceSoul.gameObject.SetActive(true);

			iTween.MoveFrom(m_PlaceSoul.gameObject, iTween.Hash(
				"name", "iTweenSkipOK",
				"position", posStart,
				"time", 0.25f,
				"delay", 0f,
				"islocal", true,
				"easetype", iTween.EaseType.easeInSine,
				"oncomplete", (Action<Vector3>)((Vector3 v) => { m_PlaceSoul.transform.localPosition = posEnd; iTweenWait--; })
			));
		}
		yield return new WaitForEndOfFrame();
		checkAutoSkip();
		while (iTweenWait > 0) yield return new WaitForEndOfFrame();

		// ソウルポイント
		iTweenWait = 1;
		// Same count-up as gold, using the soul difference.
		int distSoulValue = m_Result.userStatus.after.soul - m_Result.userStatus.before.soul;
		int soul_se_count = 0;
		Action<float> UpdateSoulView = new Action<float>((float val) =>
		{
			soul_se_count++;
			if (soul_se_count % 2 == 0)
				Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5f);
			float currentValue = distSoulValue * val;
			m_LabelSoulAdd.text = currentValue.ToString("#,0");
		});
		Action CompleteSoulView = new Action(() =>
		{
			UpdateSoulView.Invoke(1f);
			iTweenWait--;
		});
		iTween.ValueTo(gameObject, iTween.Hash(
			"name", "iTweenSkipOK",
			"from", 0,
			"to", 1,
			"time", distSoulValue <= 0 ? 0.01f : 1.0f,
			"onupdate", UpdateSoulView,
			"oncomplete", CompleteSoulView
		));
		yield return new WaitForEndOfFrame();
		checkAutoSkip();
		while (iTweenWait > 0) yield return new WaitForEndOfFrame();

		// カードの演出
		{
			// Skips during the drop stage now act on the drop tweens instead of "iTweenSkipOK".
			setSkipMode(SkipMode.Drop);

			iTweenWait = 1;
			int dropCardCountAll = 0;
			// Runs once per shown cell and raises the pending-drop count. It schedules a 0.1 s
			// "drop" tween delayed by 0.1 s times the index, and that tween's completion opens the
			// cell with its info. When the count falls back to 0, a 0.25 s "drop_after" tween
			// plays the jingle and releases iTweenWait. With 5 items, cells open at 0.1 to 0.5 s
			// and the jingle comes about 0.25 s later.
			Action<int, UI_ResultDropItem, UI_ResultDropItem.DropItemInfo> CompleteMakeOneCardView = new Action<int, UI_ResultDropItem, UI_ResultDropItem.DropItemInfo>(
				(int frameIndex, UI_ResultDropItem uiDropItem, UI_ResultDropItem.DropItemInfo dropItemInfo) =>
				{
					dropCardCountAll++;
					float oneDropTime = 0.1f;
					Action OnOneCompleteScale = new Action(() =>
					{
						uiDropItem.Open( dropItemInfo );
						Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, -5f);
						if (--dropCardCountAll <= 0)
						{	//消えた後
							iTween.ValueTo(gameObject, iTween.Hash(
								"name", "drop_after",
								"from", 0,
								"to", 1,
								"time", 0.25f,
								"onupdate", string.Empty,
								"oncomplete", new Action(()=>
								{
									Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
									iTweenWait--;
								})
							));
						}
					});
					//出すとき
					iTween.ValueTo(gameObject, iTween.Hash(
						"name", "drop",
						"from", 0,
						"to", 1,
						"time", oneDropTime,
						"delay", oneDropTime * frameIndex,
						"onupdate", string.Empty,
						"oncomplete", OnOneCompleteScale
					));

					Action OnEnableCollider = new Action(()=>{
						enableColliderPlaceCard();
					});

					// The last cell gets a second "drop" tween with the same timing, which turns
					// on the cell colliders.
					if(Mathf.Min( m_RewardItemInfos.Count, m_RewardItems.Count ) == frameIndex+1)
					{	//最後のカードにSEをつける
						iTween.ValueTo(gameObject, iTween.Hash(
							"name", "drop",
							"from", 0,
							"to", 1,
							"time", oneDropTime,
							"delay", oneDropTime * frameIndex,
							"onupdate", string.Empty,
							"oncomplete", OnEnableCollider
						));
					}
				});

			// Runs once with the shown item count. colCount is the 24 visible cells; beyond those,
			// it schedules addRow + 1 "drop_scrollView" tweens, the first at 2.4 s and then one
			// every 0.8 s, each scrolling the grid 77 units. For example, 30 items give one
			// scroll, and 41 items give addRow 2, so 3 scrolls at 2.4, 3.2 and 4.0 s.
			Action<int> CompleteMakeAllCardView = new Action<int>((int frameIndex) =>
				{
					float oneDropTime = 0.1f;
					int colCount = (int)m_DropItemRowNum * (int)m_DropItemColNum;
					int nextFrame = 0;
					int addRow = 0;
					float timePreset = oneDropTime * colCount;
					float timeOnePath = oneDropTime * (int)m_DropItemColNum;
					float scrollVal = 77f;	// 1段分+スクロールバー分

					if (colCount <= frameIndex)
					{
						nextFrame = frameIndex - colCount;
						addRow = nextFrame/m_DropItemColNum;
					}

					Action AfterTweenDropItem = new Action(() =>
					{
						m_StartScrollDiff = 0.0f;
						// Any scroll still running is finished before the next one starts from 0,
						// so two scrolls never feed moveScrollView at once.
						if(iTween.IsRunningByName ( gameObject, "drop_scrollViewMove" )){
							iTween.StopAndCompleteByName ( gameObject, "drop_scrollViewMove" );
						}

						iTween.ValueTo(gameObject, iTween.Hash(
							"name", "drop_scrollViewMove",
							"from", 0.0f,
							"to", scrollVal,
							"time", 0.3f,
							"onupdate", "moveScrollView"
						));
					});
					if(colCount < frameIndex)
					{
						for(int i = 0; i <= addRow; ++i)
						{
							// ドロップ演出
							iTween.ValueTo (gameObject, iTween.Hash (
							"name", "drop_scrollView",
							"from", 0,
							"to", 1,
							"time", oneDropTime,
							"delay", timePreset + i * timeOnePath,
							"onupdate", string.Empty,
							"oncomplete", AfterTweenDropItem
							));
						}

						
					}
				});

			// Cells were made for every entry, so this normally equals the entry count.
			int dropItemCount = Mathf.Min( m_RewardItemInfos.Count, m_RewardItems.Count );
			for (int i = 0; i < dropItemCount; i++)
			{
				CompleteMakeOneCardView.Invoke( i, m_RewardItems[i], m_RewardItemInfos[i] );
			}

			CompleteMakeAllCardView.Invoke( dropItemCount );

			// With no rewards, no drop tween was scheduled to release the wait. The grid is
			// hidden, the "nothing" label is shown, and the counter is released here.
			if (dropCardCountAll <= 0)
			{
				m_PlaceCard.gameObject.SetActive(false);
				m_LabelCardNothing.gameObject.SetActive(true);
				iTweenWait--;
			}

			yield return new WaitForEndOfFrame();
			checkAutoSkip();
			while (iTweenWait > 0) yield return new WaitForEndOfFrame();
		}

		setSkipMode(SkipMode.Default);

		// Hook for extra effects, then the reward dialogs one after another, each waiting for its
		// own close.
		yield return StartCoroutine(PlugEffect());

		yield return StartCoroutine(ShowOrnamentDialog());
		yield return StartCoroutine(ShowAccessoryDialog());
		yield return StartCoroutine(ShowExSoulBoardDialog());
		yield return StartCoroutine(ShowGetStampDialog());

		// 閉じるボタン表示
		wait_close = true;
		// The screen stays here until the OK button calls startClose.
		m_ButtonOK.gameObject.SetActive(true);
		//=====================================================
		while (wait_close)	yield return new WaitForEndOfFrame();

		m_ButtonOK.gameObject.SetActive(false);
		iTweenWait = 1;
		// Slides out 1280 units to the left, then runs the close callback.
		Vector3 closeTo = m_WindowObj.gameObject.transform.localPosition - Vector3.right * 1280f;
		iTween.MoveTo(m_WindowObj.gameObject, iTween.Hash(
			"position", closeTo,
			"time", 0.25f,
			"delay", 0f,
			"islocal", true,
			"easetype", iTween.EaseType.easeInSine,
			"oncomplete", (Action<Vector3>)((Vector3 v) => { --iTweenWait; })
		));
		while (iTweenWait > 0) yield return new WaitForEndOfFrame();

		Close();
		yield break;
	}

	/// <summary>
	/// Loads building master data for the ornament ids, builds one message per id, and shows them
	/// all in one dialog. It then waits for that dialog's close callback and destroys the dialog.
	/// </summary>
	private IEnumerator ShowOrnamentDialog()
	{
		List<int> getOrnaments = m_Result.retRewards.rankingRewards.rewards.getOrnaments;
		if (getOrnaments == null || getOrnaments.Count == 0)
			yield break;

		yield return StartCoroutine(TownManager.LoadBuildingMaster(getOrnaments, this, null));
		
		List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> messageInfos = new List<UI_ResultOpenBuildingListItem.OpenBuildingInfo>();
		foreach (var buildingId in getOrnaments)
		{
			// The model id comes from the level-1 entry of the building's level list.
			BuildingModel.Param buildingMaster = Singleton<GlobalDataManager>.I.buildingMaster[buildingId];

			//モデルIDのみ取得したいので別に取得
			BuildingModel.BuildingInfo buildingInfo = buildingMaster.cityBuildlingLevelMasterArr
				  .Find(o => o.bLevel == 1);

			UI_ResultOpenBuildingListItem.OpenBuildingInfo minfo = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();
			minfo.message = string.Format(
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_NEW_KEEP_ORNAMENT), buildingMaster.name);
			minfo.modelId = buildingInfo.GetModelId(0);
			messageInfos.Add(minfo);
		}

		bool bClosed = false;
		GameObject dialogObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultOpenBuildingDialog"))as GameObject;
		UI_ResultOpenBuildingDialog dialog = dialogObj.GetComponent<UI_ResultOpenBuildingDialog>();
		dialog.transform.parent = transform;
		dialog.transform.localPosition = Vector3.zero;
		dialog.transform.localScale = Vector3.one;
		dialog.Open(messageInfos, () => { bClosed = true; });
		// Moves the whole dialog hierarchy onto the "SystemGUI" layer.
		Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");

		while (!bClosed)
			yield return new WaitForEndOfFrame();
		
		Destroy(dialogObj);
	}
	
	/// <summary>
	/// Shows one dialog per accessory id that matches an accessory in the player's stock by uaId;
	/// ids with no match are skipped. Each dialog must close before the next one appears.
	/// </summary>
	private IEnumerator ShowAccessoryDialog()
	{
		List<string> getAccessories = m_Result.retRewards.rankingRewards.rewards.getAccessories;
		if(getAccessories == null || getAccessories.Count == 0)
			yield break;
		
		foreach(var name in getAccessories)
		{
			AccessoryModel.Param accessory = null;
			foreach(var temp in Singleton<GlobalDataManager>.I.m_Player.stockAccessories)
			{
				if(temp.uaId == name)
				{
					accessory = temp;
					break;
				}
			}
			
			if(accessory == null)
				continue;
			
			bool bClosed = false;
			GameObject dialogObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultAccessoryDialog"))as GameObject;
			UI_ResultAccessoryDialog dialog = dialogObj.GetComponent<UI_ResultAccessoryDialog>();
			dialog.transform.parent = transform;
			dialog.transform.localPosition = Vector3.zero;
			dialog.transform.localScale = Vector3.one;
			dialog.Open(accessory, () => { bClosed = true; });
			Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");

			while(!bClosed)
				yield return new WaitForEndOfFrame();
			
			Destroy(dialogObj);
			// Waits one frame after destroying a dialog before the next one opens.
			yield return 0;
		}
	}
	
	/// <summary>
	/// Same flow as the accessory dialogs, but matching fragment ids against the player's stock
	/// fragments by ufId.
	/// </summary>
	private IEnumerator ShowExSoulBoardDialog()
	{
		List<string> getFragments = m_Result.retRewards.rankingRewards.rewards.getFragments;
		if(getFragments == null || getFragments.Count == 0)
			yield break;
		
		foreach(var name in getFragments)
		{
			ExBoardModel.Param exboard = null;
			foreach(var temp in Singleton<GlobalDataManager>.I.m_Player.stockFragments)
			{
				if(temp.ufId == name)
				{
					exboard = temp;
					break;
				}
			}
			
			if(exboard == null)
				continue;
			
			bool bClosed = false;
			GameObject dialogObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultExSoulBoardDialog"))as GameObject;
			UI_ResultExSoulBoardDialog dialog = dialogObj.GetComponent<UI_ResultExSoulBoardDialog>();
			dialog.transform.parent = transform;
			dialog.transform.localPosition = Vector3.zero;
			dialog.transform.localScale = Vector3.one;
			dialog.Open(exboard, () => { bClosed = true; });
			Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");

			while(!bClosed)
				yield return new WaitForEndOfFrame();
			
			Destroy(dialogObj);
			yield return 0;
		}
	}

	private IEnumerator ShowGetStampDialog()
	{
		// Stamps come from questRewards rather than rankingRewards, and that object may be
		// missing.
		if(m_Result.retRewards.questRewards == null)
			yield break;

		List<StampModel.StampReceiveParam> getStamps = m_Result.retRewards.questRewards.getStamps;
		if(getStamps == null || getStamps.Count == 0)
			yield break;
		
		yield return StartCoroutine(ShowGetStamp(getStamps));
	}
	
	void startClose()
	{
		wait_close = false;
	}

	public void Close()
	{
		if (m_OnClose != null)
			m_OnClose();
	}

	protected void checkAutoSkip()
	{
		// Only acts after the background button has set auto_skip.
		if (this.auto_skip)skip();
	}

	protected void resetAutoSkip()
	{
		this.auto_skip = false;
	}

	private void setSkipMode( SkipMode in_mode )
	{
		skip_mode = in_mode;
	}

	/// <summary>
	/// In Drop mode, the per-cell drop tweens are completed at once while the scroll tweens are
	/// only stopped. Otherwise, every running "iTweenSkipOK" tween is completed, and its oncomplete
	/// snaps positions and final values into place.
	/// </summary>
	private void skip()
	{
		switch( this.skip_mode )
		{
		case SkipMode.Drop:
			iTween.StopAndCompleteByName (gameObject, "drop");
			iTween.StopByName (gameObject, "drop_scrollView");
			iTween.StopByName ( gameObject, "drop_scrollViewMove");
			break;
		default:
			iTween.StopAndCompleteByName(gameObject, "iTweenSkipOK");
			break;
		}
	}

	void OnButton(GameObject buttonObj)
	{
		// Buttons are told apart by GameObject name, so renaming them in the prefab breaks this
		// switch.
		switch (buttonObj.name)
		{
		case "Button (BG)":
			// Pressing the background skips the current stage and, through auto_skip, every later
			// one.
			this.auto_skip = true;
			skip();
			break;

		case "Button OK":
			startClose();
			break;
		}
	}

	protected virtual GameObject PopLogoBestRecord ()
	{
		// Plays the challenge jingle and returns a new best-record logo; the caller parents and
		// destroys it.
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Challenge, false);
		GameObject pop = Instantiate (Resources.Load ("Logo/Prefabs/logo_Bestrecord")) as GameObject;
		return pop;
	}

	//残り時間表示処理
	protected virtual IEnumerator ClearTimeEffect()
    {
		// Slides in the time panel, counts its value up from 0, then slides in the best time, with
		// each step skippable.
		int iTweenWait = 1;
		m_PlaceRestTime.SetActive(true);
		m_LabelRestTime.text = string.Empty;
		{
			Vector3 posStart = m_PlaceRestTime.transform.localPosition + Vector3.right * 1280f;
			{
				Vector3 posEnd = m_PlaceRestTime.transform.localPosition;
				m_PlaceRestTime.gameObject.SetActive(true);

				iTween.MoveFrom(m_PlaceRestTime.gameObject, iTween.Hash(
					"name", "iTweenSkipOK",
					"position", posStart,
					"time", 0.25f,
					"delay", 0f,
					"islocal", true,
					"easetype", iTween.EaseType.easeInSine,
					"oncomplete", (Action<Vector3>)((Vector3 v) => { m_PlaceRestTime.transform.localPosition = posEnd; iTweenWait--; })
				));
			}
		}
		yield return new WaitForEndOfFrame();
		checkAutoSkip();
		while (iTweenWait > 0) yield return new WaitForEndOfFrame();

		iTweenWait = 1;
		// The time is in milliseconds: 83456 becomes min 1, sec 23 and centiseconds 45, shown as
		// "01:23.45".
		int rest_time = m_Result.retRewards.rankingRewards.time;
		int se_count = 0;
		Action<float> UpdateRestTImeView = new Action<float>((float val) =>
		{
			se_count++;
			if (se_count % 2 == 0)
				Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5f);
			float currentValue = rest_time * val;
			int min = (int)(currentValue / 1000f / 60f);
			int sec = (int)currentValue / 1000 % 60;
			int csec = (int)(currentValue / 1000f * 100f ) % 100;
			m_LabelRestTime.text = string.Format("{0:D2}:{1:D2}.{2:D2}", min, sec, csec);
		});
		Action CompleteRestTimeView = new Action(() =>
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.gold, false, 0f);
			UpdateRestTImeView.Invoke(1f);
			iTweenWait--;
		});
		iTween.ValueTo(gameObject, iTween.Hash(
			"name", "iTweenSkipOK",
			"from", 0,
			"to", 1,
			"time", rest_time <= 0 ? 0.01f : 1.0f,
			"onupdate", UpdateRestTImeView,
			"oncomplete", CompleteRestTimeView
		));
		yield return new WaitForEndOfFrame();
		checkAutoSkip();
		while (iTweenWait > 0) yield return new WaitForEndOfFrame();

		// ベスト表示
		int bestTime = m_Result.retRewards.rankingRewards.bestTime;
		int min_rest;
		int sec_rest;
		int csec_rest;
		// The best time is passed to BreakDownTime in seconds, not milliseconds.
		UI_Util.BreakDownTime( bestTime / 1000f, out min_rest, out sec_rest, out csec_rest );
		m_BestTimeLabel.text = string.Format("{0:D2}:{1:D2}.{2:D2}", min_rest, sec_rest, csec_rest );
		iTweenWait = 1;

		{
			Vector3 posStart = m_BestTimeRoot.transform.localPosition + Vector3.right * 1280f;
			{
				Vector3 posEnd = m_BestTimeRoot.transform.localPosition;
				m_BestTimeRoot.gameObject.SetActive(true);

				iTween.MoveFrom(m_BestTimeRoot.gameObject, iTween.Hash(
					"name", "iTweenSkipOK",
					"position", posStart,
					"time", 0.25f,
					"delay", 0f,
					"islocal", true,
					"easetype", iTween.EaseType.easeInSine,
					"oncomplete", (Action<Vector3>)((Vector3 v) => { m_BestTimeRoot.transform.localPosition = posEnd; iTweenWait--; })
				));
			}
		}
		yield return new WaitForEndOfFrame();
		checkAutoSkip();
		while (iTweenWait > 0) yield return new WaitForEndOfFrame();
    }

	//討伐数表示
	protected virtual IEnumerator PlugEffect()
	{
		// Runs between the drop stage and the dialogs. It does nothing here but is virtual, so a
		// derived screen can add a stage.
		yield break;
	}
}
