/*
 * Shows the tower-attack result window and plays its reveal sequence. Init stores the result and
 * builds a flat list of reward entries from cards, weapons and grouped items. Open then runs
 * OpenImp as a coroutine on this object. OpenImp slides the window in, counts up the remaining
 * time, shows the floor reached and an optional all-clear logo, counts gold and soul, and reveals
 * the drops in a grid. Each step starts an iTween and polls the shared anime_phase counter, which
 * the tween's oncomplete lowers. Tweens named "iTweenSkipOK" or "drop" can be forced to finish by
 * skip(), according to skip_mode. After the drops, the follow-up dialogs run one by one, then the
 * window waits for OK, slides out and calls the close callback.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 攻城結果処理
/// </summary>
public class UI_ResultTowerAttack : UI_ResultGameTypeBase
{
	// スキップ情報種別
	enum SkipMode
	{
		/// <summary>
		/// While this mode is set, skip() completes the running tweens named "iTweenSkipOK"
		/// (slide-ins and count-ups).
		/// </summary>
		Default = 0,	/// デフォルト
		/// <summary>
		/// While this mode is set, skip() completes the "drop" tweens and stops the scroll tweens.
		/// </summary>
		Drop,			/// ドロップ
	}
	
	#region public
	
	/// <summary>
	/// Returns the same list instance that Init clears and refills, so a later Init changes what an
	/// earlier caller holds.
	/// </summary>
	public List<UI_ResultDropItem.DropItemInfo> RewardItemInfos { get { return m_RewardItemInfos; } }
	
	#endregion public
	
	#region private
	
	/// <summary>
	/// Loaded through ResourceManager in OpenImp's basement branch, and returned by GetPreLoadPaths
	/// so it can be loaded before the result plays.
	/// </summary>
	private const string PATH_LOGO_ALL_CLEAR_BASEMENT = "Logo/Prefabs/Quest/GameTypeTowerAttack/logo_TowerResult_AllClear_Basement.prefab";

	// オート or マニュアルか(スキップしたかどうか)
	private SkipMode	skip_mode = SkipMode.Default;

	// 自動スキップフラグ(ドロップのまま停止はいや orz)
	private bool		auto_skip = false;
	
	// ダイアログを閉じた時のイベント
	private System.Action m_OnClose;
	
	// ウィンドウのオブジェ
	[SerializeField]
	private GameObject m_WindowObj;

	// 残時間の配置ノード
	[SerializeField]
	private GameObject	m_PlaceRestTime;
	// フロア表示の配置ノード
	[SerializeField]
	private GameObject	m_PlaceFloor;
	/// <summary>
	/// OpenImp scales this node to 5x, shrinks it to 1x, then plays a short 1.1x bounce.
	/// </summary>
	[SerializeField]
	private GameObject	m_PlaceFloorValue;
	// 報酬の配置ノード
	[SerializeField]
	private GameObject m_PlaceReward;
	/// <summary>
	/// Slides in from the right before the gold count-up.
	/// </summary>
	[SerializeField]
	private GameObject m_PlaceGold;
	/// <summary>
	/// Slides in from the right before the soul count-up.
	/// </summary>
	[SerializeField]
	private GameObject m_PlaceSoul;
	/// <summary>
	/// Parent of the instantiated drop slots, and owner of the UIScrollView that OpenImp resets and
	/// moveScrollView scrolls. It is hidden when nothing dropped.
	/// </summary>
	[SerializeField]
	private GameObject m_PlaceCard;

	// 残時間のラベル
	[SerializeField]
	private UILabel	m_LabelRestTime;
	// フロア到達数のラベル
	[SerializeField]
	private UILabel	m_LabelFloor;
	/// <summary>
	/// Fades in together with m_LabelFloor.
	/// </summary>
	[SerializeField]
	private UILabel m_LabelFloorUnit;
	/// <summary>
	/// Holds "/20F" on normal towers or "/B20" in basement mode.
	/// </summary>
	[SerializeField]
	private UILabel m_LabelFloorMax;
	// 報酬のラベル
	[SerializeField]
	private UILabel m_LabelRewardTitle;
	/// <summary>
	/// Count-up text; it switches to m_BoostLabelColor when the money boost flag is set.
	/// </summary>
	[SerializeField]
	private UILabel m_LabelGoldAdd;
	/// <summary>
	/// Count-up text; it switches to m_BoostLabelColor when the soul boost flag is set.
	/// </summary>
	[SerializeField]
	private UILabel m_LabelSoulAdd;
	/// <summary>
	/// Shown only when there are no drop entries to reveal.
	/// </summary>
	[SerializeField]
	private UILabel m_LabelCardNothing;

	// OK ボタン
	[SerializeField]
	private UIButton m_ButtonOK;
	
	// 全クリアロゴの配置ノード
	[SerializeField]
	private GameObject	m_PlaceLogoAllClear;

	// アイテムブーストロゴの配置ノード
	[SerializeField]
	private GameObject	m_PlaceLogoItemBoost;

	/// <summary>
	/// Effect attached to the floor label. OpenImp recreates it, releasing the previous one first,
	/// and OnDestroy releases it through EffectManager.
	/// </summary>
	private EffectController effectFloorValue;


	/// <summary>
	/// OpenImp creates this only while it is null, so the logo's sound and animation play at most
	/// once per component.
	/// </summary>
	private GameObject m_LogoObjectAllClear = null;

	// ボーナスラベルの色
	private Color m_BoostLabelColor = new Color(1.0f, 0.27f, 0.43f, 1f);

	// 閉じるための待ちフラグ
	private bool		wait_close = true;
	
	// リザルトパラメタ
	QuestCompleteModel.Param m_Result = new QuestCompleteModel.Param();

	/// ドロップアイテム表示数
	private int m_DropItemColNum	= 8;	//横
	/// <summary>
	/// Minimum number of rows built. Together with the column count, it gives the 24 slots that
	/// addDone treats as visible before scrolling.
	/// </summary>
	private int m_DropItemRowNum	= 3;	//縦

	/// ドロップアイテム間隔
	private Vector3 m_DropItemMarginH	= Vector3.right * 80f;	//横
	/// <summary>
	/// Both margins are multiplied by the slot's row and column, so the slot at row 1, column 2
	/// sits at (160, -80, 0).
	/// </summary>
	private Vector3 m_DropItemMarginV	= Vector3.down  * 80f;	//縦

	/// <summary>
	///  報酬アイテム
	/// </summary>
	List<UI_ResultDropItem.DropItemInfo> m_RewardItemInfos = new List<UI_ResultDropItem.DropItemInfo>();
	/// <summary>
	/// One slot per grid cell, in row-major order, so slot index equals drop index. Init destroys
	/// them before the next OpenImp builds new ones.
	/// </summary>
	List<UI_ResultDropItem> m_RewardItems = new List<UI_ResultDropItem>();
	/// <summary>
	/// Set by Open; its results must hold a loaded texture under every entry's texturePath.
	/// </summary>
	private AssetsModel assets = null;

	// スクロール移動量
	private float m_StartScrollDiff;
	
	#endregion private

	/// <summary>
	/// 事前読み込みが必要なアセットのリストを取得(ResultAnimationLoader.cs から)
	/// </summary>
	public static List<string> GetPreLoadPaths()
	{
		// Holds at most one path; it stays empty when no InGameManager exists or basement mode is
		// off.
		List<string> result = new List<string>();

		if (Singleton<InGameManager>.IsValid()) 
		{
			if (Singleton<InGameManager>.I.IsTowerAttackBasementMode)
			{
				result.Add(PATH_LOGO_ALL_CLEAR_BASEMENT);
			}
		}

		return result;
	}

	/// <summary>
	/// 初期化時
	/// </summary>
	public void Awake()
	{
		// 配下のオブジェクトのポインタ取得
		var node = gameObject.transform;
		// Replaces any serialized window reference with the child named "Anchor". That child must
		// exist, because .gameObject is read on the lookup result.
		m_WindowObj = node.FindChild("Anchor").gameObject;
	}

	/// <summary>
	/// 破棄する時
	/// </summary>
	public void OnDestroy()
	{
		if (effectFloorValue != null)
		{
			// The effect is handed back to EffectManager rather than destroyed directly.
			Singleton<EffectManager>.I.Destroy(effectFloorValue, true);
			effectFloorValue = null;
		}

		if (m_LogoObjectAllClear != null)
		{
			UnityEngine.Object.Destroy(m_LogoObjectAllClear);
			m_LogoObjectAllClear = null;
		}
	}

	/// <summary>
	/// 初期化 (山場戦場から)
	/// </summary>
	public void Init(QuestCompleteModel.Param in_result)
	{
		// 結果
		m_Result = in_result;
		
		// 非表示にしておく
		m_WindowObj.gameObject.SetActive (false);
		// Hidden here so no part of the window shows between Init and Open.
		m_ButtonOK.gameObject.SetActive (false);
		// Clearing the entries and destroying the old slots lets Init be called again on the same
		// object.
		m_RewardItemInfos.Clear ();
		foreach (var obj in m_RewardItems)
		{
			GameObject.Destroy(obj.gameObject);
		}
		m_RewardItems.Clear();
		
		// 今回のカードを集計
		SumupCard ();
		
		// 今回の武器を集計
		SumupWeapon ();
		
		// 今回のアイテムを集計
		SumupItem ();
	}
	
	/// <summary>
	/// ドロップしたカードの集計
	/// </summary>
	private void SumupCard()
	{
		// One entry with num 1 per card id, so a card id listed twice gives two entries.
		foreach (var card in m_Result.retRewards.towerAttackRewards.rewards.getCards)
		{
			// Looks up the dropped card in the player's stock by ucId to get its icon.
			var models = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c => c.ucId == card);
			// When no stock card matches, the texture path is left empty.
			string texPath = (models.Count () <= 0 ? "" : models.First ().GetImagePath (CardModel.Param.ImageKind.Icon));
			var info = new UI_ResultDropItem.DropItemInfo();
			info.texturePath = texPath;
			info.num = 1;
			info.type = UI_ResultDropItem.DropItemInfo.Type.Card;
			m_RewardItemInfos.Add (info);
		}
	}
	
	/// <summary>
	/// ドロップした武器の集計
	/// </summary>
	private void SumupWeapon()
	{
		foreach (var weapon in m_Result.retRewards.towerAttackRewards.rewards.getWeapons)
		{
			// Weapons are matched the same way, by uwId in the player's stock.
			var models = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Where (w => w.uwId == weapon);
			string texPath = (models.Count () <= 0 ? "" : models.First ().GetImagePath ());
			// Null when no stock weapon matches; the display entry carries this parameter
			// alongside the icon path.
			WeaponModel.Param weaponModelParam = (models.Count () <= 0 ? null : models.First ());
			var info = new UI_ResultDropItem.DropItemInfo();
			info.texturePath = texPath;
			info.num = 1;
			info.type = UI_ResultDropItem.DropItemInfo.Type.Weapon;
			info.weaponModelParam = weaponModelParam;
			m_RewardItemInfos.Add (info);
		}
	}

	/// <summary>
	/// ドロップしたアイテムの集計
	/// </summary>
	private void SumupItem()
	{
		// Groups the raw id list by value. For example, getItems [5, 5, 7] becomes two entries: id
		// 5 with num 2 and id 7 with num 1. Groups keep the order in which each id first appears.
		var group = m_Result.retRewards.towerAttackRewards.rewards.getItems.GroupBy (i => i).Select (g => new { iId = g.Key, num = g.Count () });
		foreach (var pair in group) 
		{	
			// The icon path comes from the item id alone, with no stock lookup.
			string texPath = ItemModel.GetImagePath (pair.iId);
			var info = new UI_ResultDropItem.DropItemInfo();
			info.texturePath = texPath;
			info.num = pair.num;
			info.type = UI_ResultDropItem.DropItemInfo.Type.Item;
			m_RewardItemInfos.Add (info);
		}
	}
	
	/// <summary>
	/// クリア表示 (from タイムアタックリザルト)
	/// </summary>
	public void Open(AssetsModel in_assets, System.Action onClose)
	{
		assets = in_assets;
		// The coroutine runs on this MonoBehaviour, so it stops if this object is disabled or
		// destroyed.
		StartCoroutine (OpenImp (onClose));
	}
	
	/// <summary>
	/// クリア表示 (from タイムアタックリザルト)
	/// </summary>
	private IEnumerator OpenImp(System.Action onClose)
	{
		// 閉じた時のイベント
		m_OnClose = onClose;
		
		// 全体の表示フェーズ
		int anime_phase = 0;
		
		// ウィンドウを非表示
		m_WindowObj.gameObject.SetActive (false);
		// Every section is hidden or emptied here so that each one can be revealed in turn below.
		m_ButtonOK.gameObject.SetActive (false);
		
		// 初期
		m_PlaceRestTime.gameObject.SetActive(false);
		m_PlaceFloor.gameObject.SetActive(false);
		m_LabelFloor.text = string.Empty;
		m_LabelFloorMax.text = string.Empty;
		m_PlaceReward.gameObject.SetActive(false);
		m_PlaceSoul.gameObject.SetActive(false);
		m_PlaceGold.gameObject.SetActive(false);
		m_LabelRewardTitle.text = string.Empty;
		m_LabelGoldAdd.text = string.Empty;
		m_LabelSoulAdd.text = string.Empty;
		m_LabelCardNothing.gameObject.SetActive(false);
		m_PlaceLogoItemBoost.gameObject.SetActive(false);

		// When the boost flag is not set, the label keeps whatever color it already has.
		m_LabelGoldAdd.color = m_Result.IsBoostedMoney() ? m_BoostLabelColor : m_LabelGoldAdd.color;
		m_LabelSoulAdd.color = m_Result.IsBoostedSoul() ? m_BoostLabelColor : m_LabelSoulAdd.color;

		foreach (var info in m_RewardItemInfos) 
		{
			// Each entry gets its texture from the preloaded assets, keyed by its path.
			info.texture = (assets.results [info.texturePath].asset as Texture2D);
		}

		// アイテム生成
		float         rowCount = m_RewardItemInfos.Count / m_DropItemColNum;
		if ((int)m_RewardItemInfos.Count % m_DropItemColNum >= 1.0f)
			rowCount += 1.0f;
		// At least three rows are always built. With 0 entries the grid still gets 24 empty slots.
		rowCount = (int)Mathf.Max (rowCount, m_DropItemRowNum);
		for (var row = 0; row < (int)rowCount; row++)
		{
			for (var col = 0; col < m_DropItemColNum; col++)
			{
				// リソースの生成
				var UI_DropItemGO = Instantiate(Resources.Load("UI/Prefabs/UI_ResultDropItem")) as GameObject;
				UI_DropItemGO.transform.parent = m_PlaceCard.transform;
				UI_DropItemGO.transform.localScale = Vector3.one;
				UI_DropItemGO.transform.localPosition = m_DropItemMarginV * (float)row + m_DropItemMarginH * (float)col;
				// 参照を取得
				var uiDropItem = UI_DropItemGO.GetComponent<UI_ResultDropItem>();
				// Because rowCount is at least ceil(count/8), there are never fewer slots than
				// entries.
				m_RewardItems.Add (uiDropItem);
			}
		}
		// Resets the scroll view after all slots have been added under it.
		m_PlaceCard.GetComponent<UIScrollView>().ResetPosition();
		m_LabelCardNothing.gameObject.SetActive(false);

		// Item plus campaign boost uses the combined logo; campaign alone uses the campaign logo;
		// any other boost keeps the item-boost logo. The logo's parent stays hidden until after
		// the all-clear step.
		if (m_Result.IsBoosted())
		{
			string prefabPath = "Logo/Prefabs/logo_itemboost";

			if (m_Result.IsItemBoosted() && m_Result.IsCampaignBoosted())
			{
				prefabPath = "Logo/Prefabs/logo_itemkyoryokuboost";
			}
			else if (m_Result.IsCampaignBoosted())
			{
				prefabPath = "Logo/Prefabs/logo_kyoryokuboost";
			}

			UnityEngine.Object objLogo = Resources.Load(prefabPath);
			if (objLogo != null)
			{
				// The prefab must carry a LogoItemBoost component, because the result is used
				// without a check.
				LogoItemBoost logo = ((GameObject)Instantiate(objLogo)).GetComponent<LogoItemBoost>();
				logo.transform.parent = m_PlaceLogoItemBoost.transform;
				logo.transform.localPosition = Vector3.zero;
				logo.transform.localScale = Vector3.one;
			}
		}

		// Clears any auto-skip left from an earlier Open, and starts in Default mode for the slide
		// and count-up steps.
		resetAutoSkip();
		setSkipMode(SkipMode.Default);

		// ウィンドウのスライドイン
		anime_phase = 1;
		m_WindowObj.gameObject.SetActive (true);
		// The slide starts 1280 units to the right of the recorded position; the oncomplete puts
		// the window back at that recorded position. This tween has no name, so skip() cannot
		// shorten it.
		Vector3 window_pos_from = m_WindowObj.transform.localPosition + Vector3.right * 1280;
		Vector3 window_pos = m_WindowObj.transform.localPosition;
		iTween.MoveFrom(gameObject, iTween.Hash("position", window_pos_from,
		                                        "time", 0.5f,
		                                        "delay", 0.0f,
		                                        "islocal", true,
		                                        "easetype", iTween.EaseType.easeInSine,
		                                        "oncomplete", (Action<Vector3>)( v =>
		{
			m_WindowObj.transform.localPosition = window_pos;
			anime_phase--;
		})));
		// This is the wait used by every step: anime_phase is set to 1, a tween is started, and
		// the coroutine polls each frame until the tween's oncomplete lowers the counter.
		while (anime_phase > 0){ yield return new WaitForEndOfFrame(); }

		// 残時間
		if ( !Singleton<InGameManager>.IsValid() || Singleton<InGameManager>.I.HasTowerAttackTimeLimit )
		{
			m_PlaceRestTime.SetActive(true);

			anime_phase = 1;
			Vector3 rest_time_pos_from = m_PlaceRestTime.transform.localPosition + Vector3.right * 1280;
			Vector3 rest_time_pos = m_PlaceRestTime.transform.localPosition;
			m_PlaceRestTime.gameObject.SetActive (true);
			// Named "iTweenSkipOK" so that a tap or auto-skip completes the slide at once.
			iTween.MoveFrom(m_PlaceRestTime.gameObject, iTween.Hash("position", rest_time_pos_from,
                                                                    "name", "iTweenSkipOK",
			                                                        "time", 0.25f,
			                                                        "delay", 0.0f,
			                                                        "islocal", true,
			                                                        "easetype", iTween.EaseType.easeInSine,
			                                                        "oncomplete", (Action<Vector3>)( v =>
			                                                        {
				m_PlaceRestTime.transform.localPosition = rest_time_pos;
				anime_phase--;
			})));

			// Waits one frame after starting the tween. If an earlier background tap set
			// auto_skip, checkAutoSkip then completes this step right away.
			yield return new WaitForEndOfFrame();
			checkAutoSkip();
			while (anime_phase > 0){ yield return new WaitForEndOfFrame(); }
			
			anime_phase = 1;
			int rest_time = m_Result.retRewards.towerAttackRewards.restTime; // ms
			int val_int = 0;
			// Called for each tween update with val from 0 to 1. It plays the count sound on every
			// second update and formats rest_time * val. For 83456 ms at val 1 it gives minutes 1,
			// seconds 83 % 60 = 23 and hundredths 8345 % 100 = 45, shown as "01:23.45".
			Action<float> onUpdateRestTime = ( val =>
			{
				val_int++;
				if ((val_int % 2) == 0)
					Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5.0f);	// カウント音

				float val_flt = rest_time * val;
				int min = (int)(val_flt / 1000 / 60);
				int sec = (int)(val_flt / 1000) % 60;
				int ms_100 = (int)(val_flt / 1000 * 100) % 100;
				m_LabelRestTime.text = string.Format("{0:D2}:{1:D2}.{2:D2}", min, sec, ms_100);
			});
			iTween.ValueTo(gameObject, iTween.Hash("name", "iTweenSkipOK",
                                                    "from", 0, "to", 1,
			                                        "time", (rest_time <= 0)?0.01f:1f,
			                                        "onupdate", onUpdateRestTime,
			                                        "oncomplete", (Action)( () =>
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.gold, false, 0.0f); // 金額加算音

				// The final call with 1 makes the label show the exact total, even when the tween
				// was forced to complete early.
				onUpdateRestTime(1f);
				anime_phase--;
			})));
			yield return new WaitForEndOfFrame();
			checkAutoSkip();
			while (anime_phase > 0){ yield return new WaitForEndOfFrame(); }
		}
		
		// フロア
		if (Singleton<InGameManager>.IsValid() && !Singleton<InGameManager>.I.HasTowerAttackTimeLimit)
		{
			Vector3 floor_rect = m_PlaceFloor.transform.position;
			floor_rect.x = 0f;
			m_PlaceFloor.transform.position = floor_rect;
		}
		m_PlaceFloor.gameObject.SetActive(true);
		if ( Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsTowerAttackBasementMode )
		{
			// In basement mode the labels read, for example, "B12" and "/B20"; otherwise they read
			// "12" and "/20F".
			m_LabelFloor.text = "B" + m_Result.retRewards.towerAttackRewards.clearFloor.ToString();
			m_LabelFloorMax.text = "/B" + m_Result.retRewards.towerAttackRewards.totalFloor.ToString();
		}
		else
		{
			m_LabelFloor.text = m_Result.retRewards.towerAttackRewards.clearFloor.ToString();
			m_LabelFloorMax.text = "/" + m_Result.retRewards.towerAttackRewards.totalFloor.ToString() + "F";
		}
		anime_phase = 1;
		// Starts at 5x scale; the alpha fade below runs first, then the shrink back to 1x.
		m_PlaceFloorValue.transform.localScale = Vector3.one * 5.0f;
		// The fade has no name, so skip() in Default mode does not shorten it; checkAutoSkip after
		// it affects only "iTweenSkipOK" tweens.
		iTween.ValueTo(
			gameObject,
			iTween.Hash("from", 0f,
			            "to", 1f,
			            "time", 0.15f,
			            "onupdate", (Action<float>)( value =>
			{
				// フロア値
				m_LabelFloor.color = new Color(m_LabelFloor.color.r, m_LabelFloor.color.g, m_LabelFloor.color.b, value);
				m_LabelFloor.effectColor = new Color(m_LabelFloor.effectColor.r, m_LabelFloor.effectColor.g, m_LabelFloor.effectColor.b, value);

				// 単位
				m_LabelFloorUnit.color = new Color(m_LabelFloorUnit.color.r, m_LabelFloorUnit.color.g, m_LabelFloorUnit.color.b, value);
				m_LabelFloorUnit.effectColor = new Color(m_LabelFloorUnit.effectColor.r, m_LabelFloorUnit.effectColor.g, m_LabelFloorUnit.effectColor.b, value);
			}),
			            "oncomplete", (Action)( () =>
			{
				// フロア値
				m_LabelFloor.color = new Color(m_LabelFloor.color.r, m_LabelFloor.color.g, m_LabelFloor.color.b, 1.0f);
				m_LabelFloor.effectColor = new Color(m_LabelFloor.effectColor.r, m_LabelFloor.effectColor.g, m_LabelFloor.effectColor.b, 1.0f);

				// 単位
				m_LabelFloorUnit.color = new Color(m_LabelFloorUnit.color.r, m_LabelFloorUnit.color.g, m_LabelFloorUnit.color.b, 1.0f);
				m_LabelFloorUnit.effectColor = new Color(m_LabelFloorUnit.effectColor.r, m_LabelFloorUnit.effectColor.g, m_LabelFloorUnit.effectColor.b, 1.0f);

				anime_phase--;
			})));

		yield return new WaitForEndOfFrame();
		checkAutoSkip();
		while (anime_phase > 0){ yield return new WaitForEndOfFrame(); }
		
		anime_phase = 1;
		// The shrink is also unnamed and always runs its full 0.25 s, ending with the reveal
		// sound.
		iTween.ScaleTo(m_PlaceFloorValue.gameObject, iTween.Hash("scale", Vector3.one,
		                                                         "time", 0.25f,
		                                                         "islocal", true,
		                                                         "easetype", iTween.EaseType.linear,
		                                                         "oncomplete", (Action<Vector3>)( v =>
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.bukigacha_open, false, 0.0f);
			anime_phase--;
		})));
		while (anime_phase > 0){ yield return new WaitForEndOfFrame(); }

		m_PlaceFloorValue.transform.localRotation = new Quaternion( 0.0f, 0.0f, 0.0f, 0.0f );
		// Releases any effect left from an earlier Open before creating a new one.
		if (this.effectFloorValue != null)
		{
			Singleton<EffectManager>.I.Destroy(this.effectFloorValue, true);
			this.effectFloorValue = null;
		}

		this.effectFloorValue = Singleton<EffectManager>.I.Create(EffectManager.Effect.TimeAttackGrade);
		// Create may return null; the effect is attached to the floor label only when one was
		// made.
		if (this.effectFloorValue != null)
		{
			this.effectFloorValue.Parent = m_LabelFloor.transform;
			this.effectFloorValue.LocalPosition = new Vector3(0.0f, 0.0f, 0.0f);
			this.effectFloorValue.LocalScale = Vector3.one;
		}

		anime_phase = 1;
		// A short 1.1x bounce played after the effect appears.
		m_PlaceFloorValue.transform.localScale = Vector3.one * 1.1f;
		iTween.ScaleTo(m_PlaceFloorValue.gameObject, iTween.Hash("scale", Vector3.one,
		                                                         "time", 0.15f,
		                                                         "islocal", true,
		                                                         "easetype", iTween.EaseType.linear,
		                                                         "oncomplete", (Action<Vector3>)( v =>
		{
			anime_phase--;
		})));
		while (anime_phase > 0)
		{ 
			yield return new WaitForEndOfFrame();
		}

		// 全クリアロゴ
		if (m_Result.retRewards.towerAttackRewards.allClear == 1)
		{
			if (m_LogoObjectAllClear == null)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.logo_TowerResult_AllClear, false, 0.0f);

				if (Singleton<InGameManager>.IsValid () && Singleton<InGameManager>.I.IsTowerAttackBasementMode)
				{
					// The basement logo is loaded through ResourceManager (the path listed by
					// GetPreLoadPaths), and its instance is null-checked before use.
					m_LogoObjectAllClear = Instantiate (Singleton<ResourceManager>.I.Load (PATH_LOGO_ALL_CLEAR_BASEMENT)) as GameObject;
					
					if (null != m_LogoObjectAllClear)
					{
						m_LogoObjectAllClear.transform.parent = m_PlaceLogoAllClear.transform;
						m_LogoObjectAllClear.transform.localPosition = Vector3.zero;
						m_LogoObjectAllClear.transform.localScale = new Vector3 (5.0f, 5.0f, 5.0f);
							
						// The prefab needs an Animation with a clip named "Take 001" in its
						// children; the coroutine waits until that clip stops playing.
						var anim = m_LogoObjectAllClear.transform.GetComponentInChildren<Animation> ();
						anim.Play ("Take 001");
						while (anim.isPlaying) 
						{ 
							yield return new WaitForEndOfFrame (); 
						}
					}
				}
				else
				{
					// The normal logo is loaded from Resources and placed the same way, at 5x
					// scale.
					m_LogoObjectAllClear = (GameObject)Instantiate(Resources.Load("Logo/Prefabs/logo_TowerResult_AllClear"));
					m_LogoObjectAllClear.transform.parent = m_PlaceLogoAllClear.transform;
					m_LogoObjectAllClear.transform.localPosition = Vector3.zero;
					m_LogoObjectAllClear.transform.localScale = new Vector3(5.0f, 5.0f, 5.0f);
					
					var anim = m_LogoObjectAllClear.transform.GetComponentInChildren<Animation>();
					anim.Play("Take 001");
					while (anim.isPlaying)
					{
						yield return new WaitForEndOfFrame();
					}
				}
			}

			// A 0.25 s pause after the logo, before the boost logo and the rewards appear.
			yield return new WaitForSeconds(0.25f);
		}

		if (m_Result.IsBoosted())
		{
			// The boost logo prepared earlier becomes visible only at this point.
			m_PlaceLogoItemBoost.gameObject.SetActive(true);
		}
		
		// 報酬タイトル
		if (Singleton<InGameManager>.IsValid () && Singleton<InGameManager>.I.IsTowerAttackBasementMode)
		{
			// The title is prefixed with the floor: "B12" in basement mode, "12F" otherwise,
			// followed by the shared message text.
			m_LabelRewardTitle.text = 
				"B" + m_Result.retRewards.towerAttackRewards.clearFloor.ToString () + Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWER_ATTACK_RESULT_REWARD_TITLE);
		}
		else
		{
			m_LabelRewardTitle.text =
				m_Result.retRewards.towerAttackRewards.clearFloor.ToString () + "F" + Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWER_ATTACK_RESULT_REWARD_TITLE);
		}

		// ポップアップ
		anime_phase = 1;
		m_PlaceReward.gameObject.SetActive(true);
		// Pops the reward block open horizontally from x scale 0. This tween is unnamed and not
		// skippable.
		iTween.ScaleFrom(m_PlaceReward.gameObject, iTween.Hash("x", 0f,
		                                                                           "time", 0.25f,
		                                                                           "delay", 0.0f,
		                                                                           "islocal", true,
		                                                                           "easetype", iTween.EaseType.easeInSine,
		                                                                           "oncomplete", (Action<Vector3>)( v =>
		{
			anime_phase--;
		})));
		while (anime_phase > 0){ yield return new WaitForEndOfFrame(); }
		
		anime_phase = 1;
		Vector3 gold_pos = m_PlaceGold.transform.localPosition;
		Vector3 gold_pos_from = m_PlaceGold.transform.localPosition + Vector3.right * 1280;
		m_PlaceGold.gameObject.SetActive(true);
		// Gold slides in; the name makes this step skippable.
		iTween.MoveFrom(m_PlaceGold.gameObject, iTween.Hash("position", gold_pos_from,
                                                            "name", "iTweenSkipOK",
		                                                    "time", 0.25f,
		                                                    "delay", 0.0f,
		                                                    "islocal", true,
		                                                    "easetype", iTween.EaseType.easeInSine,
		                                                    "oncomplete", (Action<Vector3>)( v =>
		{
			m_PlaceGold.transform.localPosition = gold_pos;
			anime_phase--;
		})));
		yield return new WaitForEndOfFrame();
		checkAutoSkip();
		while (anime_phase > 0){ yield return new WaitForEndOfFrame(); }
		
		// ゴールド
		anime_phase = 1;
		// Gold shown is after minus before. When that is zero or negative, the count-up lasts only
		// 0.01 s.
		int m_GoldDiff = m_Result.userStatus.after.gold - m_Result.userStatus.before.gold;
		int val_int_g = 0;
		Action<float> onUpdateGold = ( val =>
		{
			val_int_g++;
			if ((val_int_g % 2) == 0)
				Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5.0f);	// カウント音

			// The running total is diff * val with "#,0" grouping; a 20000 gain at val 0.5 shows
			// "10,000".
			float val_flt = m_GoldDiff * val;
			m_LabelGoldAdd.text = val_flt.ToString("#,0");
		});
		iTween.ValueTo(gameObject, iTween.Hash("name", "iTweenSkipOK",
                                                "from", 0, "to", 1,
		                                        "time", (m_GoldDiff <= 0)?0.01f:1f,
		                                        "onupdate", onUpdateGold,
		                                        "oncomplete", (Action)( () =>
		{
			onUpdateGold(1f);
			anime_phase--;
		})));
		yield return new WaitForEndOfFrame();
		checkAutoSkip();
		while (anime_phase > 0){ yield return new WaitForEndOfFrame(); }
		
		anime_phase = 1;
		Vector3 soul_pos = m_PlaceSoul.transform.localPosition;
		Vector3 soul_pos_from = m_PlaceSoul.transform.localPosition + Vector3.right * 1280;
		m_PlaceSoul.gameObject.SetActive(true);
		iTween.MoveFrom(m_PlaceSoul.gameObject, iTween.Hash("position", soul_pos_from,
                                                            "name", "iTweenSkipOK",
		                                                    "time", 0.25f,
		                                                    "delay", 0.0f,
		                                                    "islocal", true,
		                                                    "easetype", iTween.EaseType.easeInSine,
		                                                    "oncomplete", (Action<Vector3>)( v =>
		{
			m_PlaceSoul.transform.localPosition = soul_pos;
			anime_phase--;
		})));
		yield return new WaitForEndOfFrame();
		checkAutoSkip();
		while (anime_phase > 0){ yield return new WaitForEndOfFrame(); }
		
		// メダル
		anime_phase = 1;
		// Soul uses the same after-minus-before count as gold, with the same short duration when
		// it is not positive.
		int m_SoulDiff = m_Result.userStatus.after.soul - m_Result.userStatus.before.soul;
		int val_int_s = 0;
		Action<float> onUpdateSoul = ( val =>
		{
			val_int_s++;
			if ((val_int_s % 2) == 0)
				Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5.0f);	// カウント音

			float val_flt = m_SoulDiff * val;
			m_LabelSoulAdd.text = val_flt.ToString("#,0");
		});
		iTween.ValueTo(gameObject, iTween.Hash("name", "iTweenSkipOK",
                                                "from", 0, "to", 1,
		                                        "time", (m_SoulDiff <= 0)?0.01f:1f,
		                                        "onupdate", onUpdateSoul,
		                                        "oncomplete", (Action)( () =>
		{
			onUpdateSoul(1f);
			anime_phase--;
		})));
		yield return new WaitForEndOfFrame();
		checkAutoSkip();
		while (anime_phase > 0){ yield return new WaitForEndOfFrame(); }

		// From here, taps complete the "drop" tweens instead of the "iTweenSkipOK" ones.
		setSkipMode(SkipMode.Drop);
		anime_phase = 1;

		// カウント値
		var count_drop = 0;
		// ドロップアイテム出現
		var addCard = (Action<int, UI_ResultDropItem, UI_ResultDropItem.DropItemInfo> )((frameIndex, uiDropItem, dropItemInfo) =>
		               {
			count_drop ++;
			
			// アイテム出現にかかる時間
			float dt = 0.1f;
			var anim = (Action)(() =>
			                    {
				// レアアイテム出現
				uiDropItem.Open (dropItemInfo);
				Singleton<SoundManager>.I.Play (SoundManager.SE.count, false, -5.0f);
				// すべてのアイテムが出現しきったら、リザルトジングルを再生する
				if ((count_drop -= 1) <= 0) 
				{
					iTween.ValueTo (gameObject, iTween.Hash ("name", "drop_after", 
					                                         "from", 0,
					                                         "to", 1,
					                                         "time", 0.25f, 
					                                         "onupdate", "",
					                                         "oncomplete", (Action)(() => 
					                                                                {
						                                                                Singleton<SoundManager>.I.Play (SoundManager.JINGLE.Result_itemget, false);
						                                                                anime_phase--;
					                                                                })));
				}
			});
			
			iTween.ValueTo(gameObject,
			               iTween.Hash(
				"name", "drop",
				"from", 0,
				"to", 1,
				"time", dt,
				"delay", dt * frameIndex,
				"onupdate", "",
				"oncomplete", anim));

			Action cbFunc = () =>
			{
				enableColliderPlaceCard();
			};

			// かーどぉのすべてのコライダーを有効にする
			if (Mathf.Min(m_RewardItemInfos.Count, m_RewardItems.Count) == frameIndex + 1)
			{
				iTween.ValueTo(gameObject,
				               iTween.Hash(
					"name", "drop",
					"from", 0,
					"to", 1,
					"time", dt,
					"delay", dt * frameIndex,
					"onupdate", "",
					"oncomplete", cbFunc));
			}
		});

		// Called once with the total count N. Slots past the 24 visible ones cause scrolling:
		// overNum = N - 24 and scrollNum = overNum / 8. The steps start at 2.4 s and are spaced
		// 0.8 s apart.
		var addDone = (Action<int>)((frameIndex) =>
		                            {
			
			// アイテム出現にかかる時間
			float dt = 0.1f;
			
			int visibleNum = m_DropItemRowNum * m_DropItemColNum;
			int overNum = 0;
			int scrollNum = 0;
			float scrollDelay = dt * visibleNum;
			float rowDelay = dt * m_DropItemColNum;
			if (visibleNum <= frameIndex) 
			{
				overNum = frameIndex - visibleNum;
				scrollNum = overNum / m_DropItemColNum;
			}
			
			float	scrollVal = 77f;
			// Each step scrolls 77 units. A still-running step is completed first so the steps do
			// not overlap. iTween calls moveScrollView by name with the tweened value.
			var scrollViewMove = (Action)(() =>
			                              {
				m_StartScrollDiff = 0;
				if (iTween.IsRunningByName (gameObject, "drop_scrollViewMove"))
				{
					iTween.StopAndCompleteByName (gameObject, "drop_scrollViewMove");
				}
				iTween.ValueTo (gameObject, iTween.Hash ("name", "drop_scrollViewMove",
				                                         "from", 0.0f,
				                                         "to", scrollVal, 
				                                         "time", 0.3f,
				                                         "onupdate", "moveScrollView"));
			});
			// Scrolls only when N is greater than 24. With N = 30, scrollNum is 0, so one step
			// runs at 2.4 s. With N = 40, scrollNum is 2, so steps run at 2.4, 3.2 and 4.0 s.
			if (visibleNum < frameIndex) 
			{
				for (int i = 0; i <= scrollNum; i++) 
				{
					iTween.ValueTo (gameObject, iTween.Hash ("name", "drop_scrollView",
					                                         "from", 0,
					                                         "to", 1,
					                                         "time", dt, 
					                                         "delay", scrollDelay + i * rowDelay,
					                                         "onupdate", "",
					                                         "oncomplete", scrollViewMove));
				}
			}
		});		

		// グレード設定
		int grade = m_Result.retRewards.towerAttackRewards.grade;
		foreach (var item in m_RewardItems)
		{
			item.SetTimeAttackGrade(grade);
		}

		// Opens one slot per entry; the minimum here equals the entry count, given the grid sizing
		// above.
		for(int dropFrameIndex = 0;dropFrameIndex < Mathf.Min(m_RewardItemInfos.Count, m_RewardItems.Count);dropFrameIndex++)
		{
			addCard.Invoke(dropFrameIndex, m_RewardItems[dropFrameIndex], m_RewardItemInfos[dropFrameIndex]);
		}
		addDone.Invoke(Mathf.Min((int)m_RewardItemInfos.Count, (int)m_RewardItems.Count));

		// ドロップがない場合
		if (count_drop <= 0) 
		{
			m_PlaceCard.gameObject.SetActive(false);
			m_LabelCardNothing.gameObject.SetActive(true);
			anime_phase--;
		}

// ドロップ完了するのにかかる時間
		yield return new WaitForEndOfFrame();
		// In Drop mode an active auto-skip completes all pending appearances at once.
		checkAutoSkip();
		while (anime_phase > 0){ yield return new WaitForEndOfFrame(); }
		
		// スキップ情報をデフォに戻す
		setSkipMode(SkipMode.Default);

		// 城主アイテム開放ダイアログの表示
		yield return StartCoroutine(ShowOrnamentDialog());

		// アクセサリー入手ダイアログの表示
		yield return StartCoroutine(ShowAccessoryDialog());

		// 武器・EX枠盤面解放予告ダイアログの表示
		yield return StartCoroutine(ShowExSoulBoardDialog());

		// 新規スタンプ取得ダイアログ
		yield return StartCoroutine(ShowGetStampDialog());
		
		// ボタン待ち
		wait_close = true;
		m_ButtonOK.gameObject.SetActive (true);
		while (wait_close) 
		{
			yield return new WaitForEndOfFrame();
		}
		m_ButtonOK.gameObject.SetActive (false);
		
		// ウィンドウのスライドアウト
		anime_phase = 1;
		// Slides the window 1280 units to the left; this tween is unnamed and not skippable.
		Vector3 window_pos_to = m_WindowObj.gameObject.transform.localPosition - Vector3.right * 1280;
		iTween.MoveTo(m_WindowObj.gameObject, iTween.Hash("position", window_pos_to,
		                                                  "time", 0.25f,
		                                                  "delay", 0.0f,
		                                                  "islocal", true,
		                                                  "easetype", iTween.EaseType.easeInSine,
		                                                  "oncomplete", (Action<Vector3>)( v =>
		{
			anime_phase--;
		})));
		while (anime_phase > 0){ yield return new WaitForEndOfFrame(); }
		
		// Runs the close callback given to Open.
		Close ();
	}

	/// <summary>
	/// Turns the absolute tweened value into a change per update. Updates at 20, 50 and 77 give
	/// moves of 20, 30 and 27, which add up to exactly one 77-unit step; m_StartScrollDiff is reset
	/// at the start of each step.
	/// </summary>
	public void moveScrollView(float moveVal)
	{
		var scrollVal = moveVal - m_StartScrollDiff;
		m_StartScrollDiff += scrollVal;
		m_PlaceCard.GetComponent<UIScrollView>().MoveRelative(new Vector3(0f, scrollVal, 0.0f));
	}

	public void enableColliderPlaceCard()
	{
		foreach (var item in m_RewardItems)
		{
			// Every slot must have a child named "ItemBG(TimeAttack)" with a BoxCollider; empty
			// slots are enabled too.
			var drop = item.transform.FindChild("ItemBG(TimeAttack)").gameObject;
			drop.GetComponent<BoxCollider>().enabled = true;
		}
	}

	// 城主アイテム解放
	IEnumerator ShowOrnamentDialog()
	{
		// 城主アイテム(建物)ドロップリスト
		List<int> getOrnaments = m_Result.retRewards.towerAttackRewards.rewards.getOrnaments;
		// Nothing is shown when no ornaments dropped.
		if( getOrnaments == null || getOrnaments.Count == 0 )
		{
			yield break;
		}
		// The building master data must be loaded before buildingMaster is indexed by these ids.
		yield return StartCoroutine( TownManager.LoadBuildingMaster(getOrnaments, this ) );

		// ダイアログ表示用リスト作成
		List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> messageInfos = new List<UI_ResultOpenBuildingListItem.OpenBuildingInfo>();
		foreach( int buildingId in getOrnaments )
		{
			var buildingMaster = Singleton<GlobalDataManager>.I.buildingMaster[buildingId];

			// モデル取得
			var buildingInfo =  buildingMaster.cityBuildlingLevelMasterArr.Find( o=>o.bLevel==1 );

			UI_ResultOpenBuildingListItem.OpenBuildingInfo minfo = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();

			// メッセージ
			minfo.message  = string.Format( 
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_NEW_KEEP_ORNAMENT ),
				buildingMaster.name
			);

			// 画像
			minfo.modelId = buildingInfo.GetModelId(0);
			messageInfos.Add( minfo );
		}
		bool bClosed = false;

		// ダイアログを生成・表示
		var dialogObj = Instantiate( Resources.Load ("UI/Prefabs/UI_ResultOpenBuildingDialog") ) as GameObject;
		var dialog = dialogObj.GetComponent<UI_ResultOpenBuildingDialog> (); 
		dialog.transform.parent = this.transform;
		dialog.transform.localPosition = Vector3.zero;
		dialog.transform.localScale = Vector3.one;
		dialog.Open( 
			messageInfos,
			()=>
			{
				// The dialog's close callback sets this flag, which ends the wait loop below.
				bClosed = true;
			}
		);
		Util.SetLayerInChildren( dialogObj.transform,"SystemGUI");

		// ダイアログが閉じられるのを待つ
		while( !bClosed )
		{
			yield return new WaitForEndOfFrame(); 
		}

		// ダイアログを破棄
		GameObject.Destroy( dialogObj );
	}

	// アクセサリー解放
	IEnumerator ShowAccessoryDialog()
	{
		// アクセサリードロップリスト
		List<string> getAccessories = m_Result.retRewards.towerAttackRewards.rewards.getAccessories;
		if( getAccessories == null || getAccessories.Count == 0 )
		{
			yield break;
		}

		// アクセサリ分ループ
		foreach ( var name in  getAccessories )
		{
			// 所持アクセサリから、ドロップしたアクセサリを探す
			AccessoryModel.Param accessory = null;
			// Linear search of the player's stock by uaId; the first match is used.
			foreach ( var temp in Singleton<GlobalDataManager>.I.m_Player.stockAccessories ) 
			{
				if( temp.uaId == name )
				{
					accessory = temp;
					break;
				}
			}
			// 見つからなかった場合は飛ばす
			if( accessory == null )
			{
				// Dropped accessories that are not found in stock get no dialog.
				continue;
			}

			bool bClosed = false;
			
			// ダイアログを表示
			var dialogObj = Instantiate( Resources.Load ("UI/Prefabs/UI_ResultAccessoryDialog") ) as GameObject;
			var dialog = dialogObj.GetComponent<UI_ResultAccessoryDialog> (); 
			dialog.transform.parent = this.transform;
			dialog.transform.localPosition = Vector3.zero;
			dialog.transform.localScale = Vector3.one;

			Action cbFunc = ()=>
			{
				bClosed = true;
			};

			dialog.Open( accessory, cbFunc );
			Util.SetLayerInChildren( dialogObj.transform,"SystemGUI");
			
			// ダイアログが閉じられるのを待つ
			while( !bClosed )
			{
				yield return new WaitForEndOfFrame(); 
			}
			
			// ダイアログを破棄
			GameObject.Destroy( dialogObj );
			
			// 次のアクセサリへ
			yield return 0;
		}
	}

	// 武器・EX枠盤面解放予告ダイアログ
	IEnumerator ShowExSoulBoardDialog()
	{
		// EXボードドロップリスト
		List<string> getFragments = m_Result.retRewards.towerAttackRewards.rewards.getFragments;
		if( getFragments == null || getFragments.Count == 0 )
		{
			yield break;
		}

		// EXボード分ループ
		foreach ( var name in  getFragments )
		{
			// 所持EXボードから、ドロップしたEXボードを探す
			ExBoardModel.Param exboard = null;
			// EX boards are matched by ufId in the stock fragments, the same way accessories are.
			foreach ( var temp in Singleton<GlobalDataManager>.I.m_Player.stockFragments ) 
			{
				if( temp.ufId == name )
				{
					exboard = temp;
					break;
				}
			}
			// 見つからなかった場合は飛ばす
			if( exboard == null )
			{
				// Unmatched boards are skipped without a dialog.
				continue;
			}

			bool bClosed = false;
			
			// ダイアログを表示
			var dialogObj = Instantiate( Resources.Load ("UI/Prefabs/UI_ResultExSoulBoardDialog") ) as GameObject;
			var dialog = dialogObj.GetComponent<UI_ResultExSoulBoardDialog> (); 
			dialog.transform.parent = this.transform;
			dialog.transform.localPosition = Vector3.zero;
			dialog.transform.localScale = Vector3.one;
			
			Action cbFunc = ()=>
			{
				bClosed = true;
			};
			
			dialog.Open( exboard, cbFunc );
			Util.SetLayerInChildren( dialogObj.transform,"SystemGUI");
			
			// ダイアログが閉じられるのを待つ
			while( !bClosed )
			{
				yield return new WaitForEndOfFrame(); 
			}
			
			// ダイアログを破棄
			GameObject.Destroy( dialogObj );
			
			// 次のボードへ
			yield return 0;
		}
	}

	// 新規スタンプ取得ダイアログ
	IEnumerator ShowGetStampDialog()
	{
		// A result without quest rewards shows no stamp dialog.
		if (m_Result.retRewards.questRewards == null)
			yield break;

		// スタンプドロップリスト
		var getStamps = m_Result.retRewards.questRewards.getStamps;
		if( getStamps == null || getStamps.Count == 0 )
		{
			yield break;
		}
		
		// Showing the stamps is handed to ShowGetStamp, and this waits for it to finish.
		yield return StartCoroutine(ShowGetStamp(getStamps));
	}
	
	/// <summary>
	/// フレーム待ち状態を解除
	/// </summary>
	private void startClose()
	{
		// Ends the OK-button wait loop in OpenImp.
		wait_close = false;
	}
	
	/// <summary>
	/// ダイアログを閉じる
	/// </summary>
	public void Close()
	{
		// Does nothing when Open was given no callback.
		if (m_OnClose != null) 
		{
			m_OnClose();
		}
	}
	
	/// <summary>
	/// スキップ/ドロップしているかどうかで分岐
	/// </summary>
	private void checkAutoSkip()
	{
		// 自動スキップなら、関答えで決定し続ける
		if (auto_skip) 
		{
			// Called right after each skippable step starts, so once a tap has set auto_skip,
			// every later step is completed as soon as it begins.
			skip ();
		}
	}
	
	/// <summary>
	/// 自動スキップフラグを解除
	/// </summary>
	private void resetAutoSkip()
	{
		// Called at the start of each Open so auto-skip does not carry over.
		auto_skip = false;
	}
	
	/// <summary>
	/// スキップ or ドロップ を設定
	/// </summary>
	private void setSkipMode(SkipMode in_mode)
	{
		skip_mode	= in_mode;
	}
	
	/// <summary>
	/// すべてスキップ/ドロップ
	/// </summary>
	private void skip()
	{
		// Drop mode completes the pending appearances but only stops the scroll tweens, leaving
		// the view where it is. Default mode completes only tweens named "iTweenSkipOK"; unnamed
		// tweens keep running.
		switch(skip_mode)
		{
		case SkipMode.Drop:
			iTween.StopAndCompleteByName (gameObject, "drop");
			iTween.StopByName (gameObject, "drop_scrollView");
			iTween.StopByName (gameObject, "drop_scrollViewMove");
			break;
			
		default:
			iTween.StopAndCompleteByName(gameObject, "iTweenSkipOK");
			break;
		}
	}
		
	/// <summary>
	/// Touch Event
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		// Dispatches on the tapped object's name; names not listed are ignored.
		switch(buttonObj.name)
		{
		case "Button (BG)": 
			// A background tap skips the current step and turns on auto-skip for the rest of this
			// Open.
			auto_skip = true;
			skip (); 
			break;
			
		case "Button OK": 
			// The OK button lets the sequence continue to the slide-out.
			startClose(); 
			break;
		}
	}
}
