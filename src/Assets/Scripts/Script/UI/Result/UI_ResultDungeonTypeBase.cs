/*
 * Runs the animated result screen for a dungeon quest. Init stores the completion result, rebuilds
 * the reward entry list from dropped cards, weapons and items, and fills the party unit icons.
 * Open stores the preloaded assets and starts OpenImp, which plays a fixed series of stages: the
 * window slides in, then the floor, the stamp, the optional all-clear logo, gold, soul, the
 * dropped items and the follow-up dialogs, and finally it waits for the OK button before invoking
 * the close callback. Each stage adds to the local counter frame_index before it starts its
 * tweens, and their completion callbacks subtract from it, so the coroutine moves on only when the
 * counter returns to zero. Init must run before Open, because OpenImp reads m_Result and
 * m_RewardItemInfos. Tapping the background sets auto_skip, and skip() then ends the tweens that
 * match the current skip_mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UI_ResultDungeonTypeBase : UI_ResultGameTypeBase
{
	/// <summary>
	/// Nothing in this class assigns this. OpenImp runs it as a coroutine after all the other
	/// reward dialogs, so it must hold an enumerator by then.
	/// </summary>
	public	IEnumerator	showSpBox;

	//-------------------------------------------------------
	public List<UI_ResultDropItem.DropItemInfo> RewardItemInfos { get { return m_RewardItemInfos; } }

	/// <summary>
	/// Tint given to the gold or soul count label when the result reports that amount as boosted.
	/// </summary>
	protected static readonly Color m_BoostLabelColor = new Color( 1f, 0.27f, 0.43f, 1f );

	/// <summary>
	/// Starts as an empty Param so the virtual getters that read it have an object before Init
	/// replaces it.
	/// </summary>
	protected QuestCompleteModel.Param m_Result = new QuestCompleteModel.Param();
	
	// 報酬アイテムの表示パラメータ
	private int m_DropItemColNum = 8;
	/// <summary>
	/// m_DropItemColNum is the number of slots in each row. This value is the minimum number of
	/// rows that are built, so at least 8 × 3 = 24 slots exist even when there are few rewards.
	/// </summary>
	private int m_DropItemRowNum = 3;
	/// <summary>
	/// Horizontal step between slots in a row: column j sits at 80 × j to the right.
	/// </summary>
	private Vector3 m_DropItemMarginH = Vector3.right * 80;
	/// <summary>
	/// Vertical step between rows: row i sits at 80 × i downward.
	/// </summary>
	private Vector3 m_DropItemMarginV = Vector3.down * 80;

	/// <summary>
	/// Entry i here is shown in slot m_RewardItems[i]. Entries are added in the order cards, then
	/// weapons, then grouped items.
	/// </summary>
	private List<UI_ResultDropItem.DropItemInfo> m_RewardItemInfos = new List<UI_ResultDropItem.DropItemInfo>();
	/// <summary>
	/// Slot components created by OpenImp. Init destroys their GameObjects and clears the list, so
	/// a repeated Init and Open does not stack old slots.
	/// </summary>
	private List<UI_ResultDropItem> m_RewardItems = new List<UI_ResultDropItem>();
	/// <summary>
	/// Set by subclasses. If it is empty, GetCompleteAssetPath falls back to the default all-clear
	/// prefab.
	/// </summary>
	protected string	m_allCompleteAsset = string.Empty;
	/// <summary>
	/// If this is empty, the built-in full-complete sound effect is played instead.
	/// </summary>
	protected string	m_allCompleteSE = string.Empty;
	/// <summary>
	/// If this is empty, or its texture was not loaded into the assets, the default mark sprite
	/// stays visible.
	/// </summary>
	protected string	m_resultMarkIcon = string.Empty;
	/// <summary>
	/// If this is empty, or its texture was not loaded, the default stamp object is the one
	/// animated.
	/// </summary>
	protected string	m_resultStampIcon = string.Empty;
	/// <summary>
	/// Selects which named tweens skip() ends. It is Drop only while the dropped items are being
	/// revealed.
	/// </summary>
	protected SkipMode	skip_mode;
	/// <summary>
	/// OpenImp loops on this flag after enabling the OK button. startClose clears it, which lets
	/// the slide-out and Close run.
	/// </summary>
	bool				wait_close = true;
	/// <summary>
	/// Set by a background tap and cleared when the sequence starts. checkAutoSkip calls skip()
	/// again after each later stage, so one tap also shortens every skippable stage that follows.
	/// </summary>
	bool				auto_skip;
	/// <summary>
	/// Callback passed to Open and invoked by Close at the end of the sequence.
	/// </summary>
	private System.Action	m_OnClose;

	//リソース取得
	public List<string> GetPreLoadPaths (QuestCompleteModel.Param result)
	{
		// The default all-clear prefab is always listed first. Subclass paths are appended only
		// when Util.Size of the returned list is positive; the base hook returns null.
		List<string> s = new List<string>();
		s.Add(GetDefaultCompleteAsset);
		List<string> list = GetOriginalAssetPath(result);
		if(Util.Size(list) > 0)
		{
			s.AddRange(list);
		}
		return s;
	}

	/// <summary>
	/// Also returned by GetCompleteAssetPath when no custom asset name is set.
	/// </summary>
	protected virtual string		GetDefaultCompleteAsset { get { return "Logo/Prefabs/Dungeon/logo_dungeon_allclear.prefab"; } }
	/// <summary>
	/// Hook for subclasses to add extra assets to preload. The base version adds nothing.
	/// </summary>
	protected virtual List<string>	GetOriginalAssetPath (QuestCompleteModel.Param result) { return null; }
	//バトルの種類によって設定を変更
	protected virtual bool			IsAllComplete { get { return m_Result.endFloor == 1; } }
	/// <summary>
	/// Init copies this into the title label only when it is non-empty.
	/// </summary>
	protected virtual string		GetResultTitle { get { return m_Result.resultTitle; } }
	/// <summary>
	/// Text written into the floor label during the floor stage.
	/// </summary>
	protected virtual string		GetClearFloorText { get { return m_Result.clearFloorTo.txt; } }

	/// <summary>
	/// For example, "abc" gives "TexturesDL/Quest/Dungeon/abc.png". An empty name gives an empty
	/// string, and OpenImp then skips the texture swap.
	/// </summary>
	protected string GetMarkTexturePath(string name)
	{
		if (!string.IsNullOrEmpty(name))
		{
			return "TexturesDL/Quest/Dungeon/" + name + ".png";
		}
		return string.Empty;
	}

	/// <summary>
	/// For example, "abc" gives "Logo/Prefabs/Dungeon/abc.prefab". An empty name gives the default
	/// all-clear prefab.
	/// </summary>
	protected string GetCompleteAssetPath(string name)
	{
		if (!string.IsNullOrEmpty(name))
		{
			return "Logo/Prefabs/Dungeon/" + name + ".prefab";
		}
		return GetDefaultCompleteAsset;
	}

	/// <summary>
	/// Dispatches on the GameObject name of the pressed button. A background tap skips the current
	/// stage and arms auto_skip for later ones; the OK button releases the close wait. Other names
	/// are ignored.
	/// </summary>
	protected void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button (BG)":
			auto_skip = true;
			skip();
			break;

		case "Button OK":
			startClose();
			break;
		}
	}

	/// <summary>
	/// Replaces the serialized m_WindowObj with the child named "Anchor", so that child must exist.
	/// </summary>
	protected virtual void Awake()
	{
		Transform tfArea = gameObject.transform;

		// 報酬待機ウインドウ
		m_WindowObj = tfArea.FindChild("Anchor").gameObject;
	}

	/// <summary>
	/// Empty per-frame hook that subclasses may override.
	/// </summary>
	protected virtual void Update()
	{
	}

	/// <summary>
	/// The two effects are released only while the EffectManager singleton is still valid. The
	/// all-clear logo is destroyed in either case, covering destruction in the middle of its
	/// animation.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (Singleton<EffectManager>.IsValid() == true)
		{
			if (effectFloorValue != null)
			{
				Singleton<EffectManager>.I.Destroy(effectFloorValue);
				effectFloorValue = null;
			}
			if (effectStamp != null)
			{
				Singleton<EffectManager>.I.Destroy(effectStamp);
				effectStamp = null;
			}
		}
		if(m_LogoObjectAllClear != null)
		{
			Destroy(m_LogoObjectAllClear);
			m_LogoObjectAllClear = null;
		}
	}

	///Initパラメータに受け取ったアセット情報
	private AssetsModel assets;
	/// <summary>
	/// Part of the tween value already applied to the scroll view. moveScrollView uses it to turn
	/// the tween's absolute value into a per-update delta, and each new scroll tween resets it to
	/// zero.
	/// </summary>
	private float m_StartScrollDiff = 0.0f;
	private EffectController effectStamp;
	/// <summary>
	/// Held only while the all-clear animation plays, so that OnDestroy can remove it if the screen
	/// goes away early.
	/// </summary>
	private GameObject m_LogoObjectAllClear;

	/// <summary>
	/// Only prepares data and hidden UI; Open starts the visible sequence.
	/// </summary>
	public virtual void Init (QuestCompleteModel.Param in_result)
	{
		///受け取ったクエスト情報
		m_Result = in_result;

		// すべてキャラの表示を消しておく
		m_WindowObj.gameObject.SetActive( false );

		// ボタンは押せない状態にしておく
		m_ButtonOK.gameObject.SetActive( false );

		///タイトルを入れる
		string result_title = GetResultTitle;
		// Keeps the prefab's title when the label is missing or no title is supplied.
		if (m_LabelTitle != null && !string.IsNullOrEmpty(result_title))
		{
			m_LabelTitle.text = result_title;
		}

		// リストをクリア＆Prefabを破棄
		m_RewardItemInfos.Clear();
		// Removes the slots built by a previous Open before the entry list is rebuilt.
		foreach( UI_ResultDropItem item in m_RewardItems )
		{
			Destroy( item.gameObject );
		}
		m_RewardItems.Clear();

		// カードまとめ
		SumupCard();
		// 武器まとめ
		SumupWeapon();
		// アイテムをまとめる
		SumupItem();

		// キャラ同期
		DeckModel.Param deck = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck;
		// Stops at whichever is shorter, the hand or the icon array. Extra hand units get no icon,
		// and extra icons keep their previous state.
		for (int idx = 0; idx < deck.HandUnits.Count; ++idx)
		{
			if (idx >= m_unitListItems.Length) {
				break;
			}

			m_unitListItems[idx].gameObject.SetActive(true);
			m_unitListItems[idx].Open(deck.HandUnits[idx], UI_UnitListItem.ParamShowType.None, false, false, false, false, false, false, null, QuestModel.Param.TrialNpcIconType.NORMAL, false);
			m_unitListItems[idx].SetRareDiable();
		}
	}

	// カードをまとめる
	void SumupCard()
	{
		// Each dropped card id becomes its own entry with a count of 1. When no stock card has
		// that ucId, the texture path stays empty.
		foreach(var card in GetResultDrop().getCards)
		{
			var card_param = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c => c.ucId == card);
			string texture_path =  card_param.Count() <= 0 ? string.Empty : card_param.First().GetImagePath(CardModel.Param.ImageKind.Icon);

			UI_ResultDropItem.DropItemInfo info = new UI_ResultDropItem.DropItemInfo();
			info.texturePath = texture_path;
			info.num         = 1;
			info.type = UI_ResultDropItem.DropItemInfo.Type.Card;
			m_RewardItemInfos.Add( info );
		}
	}

	// 武器をまとめる
	void SumupWeapon()
	{
		// Like SumupCard, but the entry also carries the weapon model from stock, or null when the
		// uwId is not found.
		foreach(var weapon in GetResultDrop().getWeapons)
		{
			var weapon_param = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Where(w => w.uwId == weapon);
			string texture_path =  weapon_param.Count() <= 0 ? string.Empty : weapon_param.First().GetImagePath();
			var model = weapon_param.Count() <= 0 ? null : weapon_param.First();

			UI_ResultDropItem.DropItemInfo info = new UI_ResultDropItem.DropItemInfo();
			info.texturePath = texture_path;
			info.num         = 1;
			info.type = UI_ResultDropItem.DropItemInfo.Type.Weapon;
			info.weaponModelParam = model;
			m_RewardItemInfos.Add( info );
		}
	}

	// アイテムをまとめる
	void SumupItem()
	{
		// Duplicate ids are merged into one entry with a count. For example, [5, 5, 7] gives (5,
		// 2) and (7, 1); GroupBy keeps the order in which each id first appears.
		List<int> iconIds = GetResultDrop().getItems;
		var getItemGroupList = iconIds.GroupBy(i => i)
			.Select(g => new { iId = g.Key, num = g.Count() });

		foreach(var item in getItemGroupList)
		{
			//--------------------------------
			string texture_path = ItemModel.GetImagePath( item.iId );
			
			UI_ResultDropItem.DropItemInfo info = new UI_ResultDropItem.DropItemInfo();
			info.texturePath = texture_path;
			info.num         = item.num;
			info.type = UI_ResultDropItem.DropItemInfo.Type.Item;
			m_RewardItemInfos.Add( info );
		}
	}

	//----------------------------------------------
	public void Open( AssetsModel in_assets, System.Action onClose )
	{
		// OpenImp later reads textures for entries, marks and stamps from this object's results
		// dictionary.
		assets = in_assets;

		StartCoroutine( OpenImp(onClose) );
	}

	/// <summary>
	/// Awaited by OpenImp right after the stamp lands. The base version ends at once.
	/// </summary>
	protected virtual IEnumerator AfterStampActionEffect()
	{
		yield break;
	}

	private IEnumerator OpenImp( System.Action onClose )
	{
		// Stored for Close to invoke after the window slides out.
		m_OnClose = onClose;

		//アセットのリザルト情報から画像を取得
		string path  = GetMarkTexturePath(m_resultMarkIcon);
		// The custom mark replaces the sprite only when the path is non-empty and that path was
		// loaded.
		if (!string.IsNullOrEmpty(path) && assets.results.ContainsKey(path))
		{
			m_TextureReplaceMark.mainTexture = assets.results[path].asset as Texture2D;
			m_TextureReplaceMark.gameObject.SetActive(true);
			m_SpriteMark.gameObject.SetActive(false);
		}
		string stamppath = GetMarkTexturePath(m_resultStampIcon);
		if (!string.IsNullOrEmpty(stamppath) && assets.results.ContainsKey(stamppath))
		{
			m_TextureReplaceStamp.mainTexture = assets.results[stamppath].asset as Texture2D;
			m_TextureReplaceStamp.gameObject.SetActive(true);
			m_Stamp.gameObject.SetActive(false);
		}

		// Number of stage tweens that have not finished yet. Each stage increments it, each
		// completion callback decrements it, and the while loops wait for it to reach zero.
		int frame_index = 0;
		//--------------------------------
		// 1. キャラウインドウを画面外から開く
		m_WindowObj.gameObject.SetActive( false );

		// ボタンは押せない状態にしておく
		m_ButtonOK.gameObject.SetActive( false );

		//--------------------------------
		// 2. フロア達成数表示
		m_PlaceFloor.gameObject.SetActive( false );
		// Everything starts hidden or blank, and each stage reveals its own part.
		m_LabelFloor.text  = string.Empty;

		// --3.報酬アイテム表示処理
		m_PlaceReward.	gameObject.SetActive( false );
		m_PlaceSoul.	gameObject.SetActive( false );
		m_PlaceGold.	gameObject.SetActive( false );
		m_LabelGoldAdd.	text = string.Empty;
		m_LabelSoulAdd.	text = string.Empty;
		m_LabelCardNothing.	gameObject.SetActive( false );
		m_PlaceLogoItemBoost.gameObject.SetActive(false);

		// The label keeps its existing colour unless the result reports a boosted amount.
		m_LabelGoldAdd.color = m_Result.IsBoostedMoney() ? m_BoostLabelColor : m_LabelGoldAdd.color;
		m_LabelSoulAdd.color = m_Result.IsBoostedSoul() ? m_BoostLabelColor : m_LabelSoulAdd.color;

		// Both stamp variants start at zero scale, so neither shows until the stamp stage enlarges
		// one of them.
		m_Stamp.transform.localScale = Vector3.zero;
		m_TextureReplaceStamp.transform.localScale = Vector3.zero;
		//アイテム取得演出用画像取得
		foreach( UI_ResultDropItem.DropItemInfo item in m_RewardItemInfos )
		{
			// Every entry's texturePath, including an empty one, must be a key in assets.results,
			// because the dictionary indexer is used without a check.
			item.texture = assets.results[item.texturePath].asset as Texture2D;
		}

		// アイテムの数から横列を増やす必要がある場合は増やす
		int needColNum = m_RewardItemInfos.Count / m_DropItemColNum;
		// Rounds the row count up. For example, 19 entries give 19 / 8 = 2 with remainder 3, so 3
		// rows; 30 entries give 3 with remainder 6, so 4 rows.
		if( m_RewardItemInfos.Count % m_DropItemColNum >= 1 ) needColNum ++;
		// With no entries at all, this still builds 3 rows of 8 empty slots.
		needColNum = Mathf.Max( needColNum, m_DropItemRowNum );

		// アイテムリストを表示
		for( int i=0; i<needColNum; ++i )
		{
			// Slot (i, j) is placed at 80·j right and 80·i down. For example, i = 1, j = 2 gives
			// (160, -80, 0).
			for( int j=0; j<m_DropItemColNum; ++j )
			{
				// Prefabを生成して 挿入する
				GameObject obj = Instantiate( Resources.Load("UI/Prefabs/UI_ResultDropItem") ) as GameObject;
				// Slots become children of the scroll view object that m_PlaceCard holds.
				obj.transform.parent = m_PlaceCard.transform;
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = m_DropItemMarginV * i + m_DropItemMarginH * j;

				UI_ResultDropItem uiDropItem = obj.GetComponent<UI_ResultDropItem>();

				// 参照用リストの登録
				m_RewardItems.Add( uiDropItem );
			}
		}

		// Re-aligns the scroll view after all the slots have been added.
		m_PlaceCard.GetComponent<UIScrollView>().ResetPosition();

		m_LabelCardNothing.	gameObject.SetActive( false );

		// Both item and campaign boosts use the combined logo, a campaign boost alone uses the
		// campaign logo, and any other boost uses the item-boost logo. The logo is built now under
		// a hidden parent and shown in the reward stage.
		if (m_Result.IsBoosted())
		{
			string name = "Logo/Prefabs/logo_itemboost";
			if (m_Result.IsItemBoosted() && m_Result.IsCampaignBoosted())
			{
				name = "Logo/Prefabs/logo_itemkyoryokuboost";
			}
			else if (m_Result.IsCampaignBoosted())
			{
				name = "Logo/Prefabs/logo_kyoryokuboost";
			}

			Object obj = Resources.Load(name);
			// If the resource does not load, no boost logo is added and the sequence continues.
			if (obj != null)
			{
				LogoItemBoost logo = ((GameObject)Object.Instantiate(obj)).GetComponent<LogoItemBoost>();
				logo.transform.parent = m_PlaceLogoItemBoost.transform;
				logo.transform.localPosition = Vector3.zero;
				logo.transform.localScale = Vector3.one;
			}
		}

		//--------------------------------
		resetAutoSkip();
		// auto_skip was just cleared, so a tap from an earlier run does not carry over. Default
		// mode targets tweens named "iTweenSkipOK".
		setSkipMode(SkipMode.Default);
		// 1. キャラウインドウを画面外から開く
		{
			++frame_index;

			m_WindowObj.gameObject.SetActive( true );

			// Starts 1280 units to the right and eases back. The completion callback also snaps
			// the window to its resting position.
			Vector3 start_pos = m_WindowObj.transform.localPosition + Vector3.right * 1280f;
			Vector3 end_pos   = m_WindowObj.transform.localPosition;
			iTween.MoveFrom( gameObject,
							 iTween.Hash( "position", start_pos,
										  "time", 0.5f,
										  "delay",0.0f,
										  "islocal", true,
										  "easetype", iTween.EaseType.easeInSine,
										  "oncomplete", (System.Action<Vector3>)delegate( Vector3 v ) {
											m_WindowObj.transform.localPosition = end_pos;
											--frame_index;
										  }
							));
		}

		//--------------------------------
		while( frame_index > 0 ) yield return new WaitForEndOfFrame();

		//--------------------------------
		// 2. フロア達成数表示
		{
			++frame_index;

			m_PlaceFloor.gameObject.SetActive( true );
			m_LabelFloor.text  = GetClearFloorText;

	        // The floor value starts at five times its size and shrinks to normal in the next
	        // stage.
	        m_PlaceFloorValue.transform.localScale = Vector3.one * 5f;

			// Fades both floor labels and their effect colours from transparent to opaque over
			// 0.15 s. The completion callback forces alpha to 1 so the final state is exact.
			iTween.ValueTo( gameObject,iTween.Hash
						("from",0f,"to",1f,"time",0.15f,
						 "onupdate",(System.Action<float>)delegate(float value) {
							m_LabelFloor.color = new Color( m_LabelFloor.color.r, m_LabelFloor.color.g, m_LabelFloor.color.b, value );
							m_LabelFloor.effectColor = new Color( m_LabelFloor.effectColor.r, m_LabelFloor.effectColor.g, m_LabelFloor.effectColor.b, value );
							m_LabelFloorUnit.color = new Color( m_LabelFloorUnit.color.r, m_LabelFloorUnit.color.g, m_LabelFloorUnit.color.b, value );
							m_LabelFloorUnit.effectColor = new Color( m_LabelFloorUnit.effectColor.r, m_LabelFloorUnit.effectColor.g, m_LabelFloorUnit.effectColor.b, value );
						 },
						 "oncomplete",(System.Action)delegate() {
							 m_LabelFloor.color = new Color( m_LabelFloor.color.r, m_LabelFloor.color.g, m_LabelFloor.color.b, 1f );
							 m_LabelFloor.effectColor = new Color( m_LabelFloor.effectColor.r, m_LabelFloor.effectColor.g, m_LabelFloor.effectColor.b, 1f );
							 m_LabelFloorUnit.color = new Color( m_LabelFloorUnit.color.r, m_LabelFloorUnit.color.g, m_LabelFloorUnit.color.b, 1f );
							 m_LabelFloorUnit.effectColor = new Color( m_LabelFloorUnit.effectColor.r, m_LabelFloorUnit.effectColor.g, m_LabelFloorUnit.effectColor.b, 1f );
							--frame_index;
						})
			);

			// 一瞬待つ
			yield return new WaitForEndOfFrame();
		}
		// The floor tweens carry no name, so a skip at this point does not shorten them.
		checkAutoSkip();
		while( frame_index > 0 ) yield return new WaitForEndOfFrame();

		//--------------------------------
		{
			++frame_index;

			// Shrinks the floor value from 5× to 1× over 0.25 s and plays a sound as it lands.
			iTween.ScaleTo(m_PlaceFloorValue.gameObject, iTween.Hash
			         	  ("scale", Vector3.one, "time", 0.25f,
					   	   "islocal", true, "easetype", iTween.EaseType.linear,
					       "oncomplete", (System.Action<Vector3>)delegate(Vector3 v) {
						       Singleton<SoundManager>.I.Play(SoundManager.SE.bukigacha_open, false);
						       --frame_index;
						   }
			));
		}
		while( frame_index > 0 ) yield return new WaitForEndOfFrame();

		//--------------------------------
		{
			m_PlaceFloorValue.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
			if (effectFloorValue != null)
			{
				Singleton<EffectManager>.I.Destroy(effectFloorValue);
				effectFloorValue = null;
			}
			// Any earlier effect is destroyed first, so only one effect stays attached to the
			// floor label.
			effectFloorValue = Singleton<EffectManager>.I.Create( EffectManager.Effect.TimeAttackGrade );
			if( effectFloorValue != null )
			{
				effectFloorValue.Parent = m_LabelFloor.transform;
				effectFloorValue.LocalPosition = new Vector3 (0f, 0f, 0f);
				effectFloorValue.LocalScale = Vector3.one;
			}

			yield return new WaitForSeconds( 0.7f );
		}

		//--------------------------------
		// 3. 達成スタンプを押す
		{
			++frame_index;
			// The custom stamp texture is active only if OpenImp loaded it; otherwise the default
			// stamp object is animated the same way.
			if (m_TextureReplaceStamp.gameObject.activeSelf)
			{
				m_TextureReplaceStamp.transform.localScale = Vector3.one * 5f;
				iTween.ScaleTo(m_TextureReplaceStamp.gameObject, iTween.Hash
				                       ("scale", Vector3.one, "time", 0.25f,
						                "islocal", true, "easetype", iTween.EaseType.linear,
						                "oncomplete", (System.Action<Vector3>)delegate(Vector3 v) {
							                Singleton<SoundManager>.I.Play(SoundManager.SE.dungeon_result_stamp, false);
							                --frame_index;
						                }
				));
			}
			else
			{
				m_Stamp.transform.localScale = Vector3.one * 5f;
				iTween.ScaleTo(m_Stamp, iTween.Hash
				                       ("scale", Vector3.one, "time", 0.25f,
						                "islocal", true, "easetype", iTween.EaseType.linear,
						                "oncomplete", (System.Action<Vector3>)delegate(Vector3 v) {
							                Singleton<SoundManager>.I.Play(SoundManager.SE.dungeon_result_stamp, false);
							                --frame_index;
						                }
				));
			}
		}

		while( frame_index > 0 ) yield return new WaitForEndOfFrame();

		// Subclass effects run to completion before the sequence continues.
		yield return StartCoroutine(AfterStampActionEffect());

		//--------------------------------
		{
			++frame_index;

			m_PlaceFloorValue.transform.localScale = Vector3.one * 1f;
			// The tween scales from 1 to 1, so it only holds the sequence for 0.15 s.
			iTween.ScaleTo(m_PlaceFloorValue.gameObject, iTween.Hash
			         	  ("scale", Vector3.one, "time", 0.15f,
					   	   "islocal", true, "easetype", iTween.EaseType.linear,
					       "oncomplete", (System.Action<Vector3>)delegate(Vector3 v) {
						       --frame_index;
						   }
			));
		}
		while( frame_index > 0 ) yield return new WaitForEndOfFrame();

		// The base rule treats the result as all-complete when endFloor equals 1.
		bool	isAllComplete = IsAllComplete;

		if ( isAllComplete )
		{
			// 全クリ達成ロゴ表示
			if (m_LogoObjectAllClear == null)
			{
				//全クリ達成の音を鳴らす
				if (!string.IsNullOrEmpty(m_allCompleteSE))
				{
					// A custom sound effect name takes precedence over the built-in full-complete
					// sound.
					Singleton<SoundManager>.I.PlaySplitSE(m_allCompleteSE, false, 0.0f, false, false, -1);
				}
				else
				{
					Singleton<SoundManager>.I.Play(SoundManager.SE.dungeon_full_complete, false);
				}
				// The logo is scaled by the UI height ratio. The coroutine waits until its
				// animation stops, then destroys it.
				m_LogoObjectAllClear = Instantiate( Singleton<ResourceManager>.I.Load( GetCompleteAssetPath(m_allCompleteAsset) ) ) as GameObject;
				m_LogoObjectAllClear.transform.localPosition = Vector3.zero;
				m_LogoObjectAllClear.transform.localScale *= Singleton<UIManager>.I.DefaultPerActiveHeightRatio;
				while( m_LogoObjectAllClear.animation.isPlaying )
				{
					yield return new WaitForEndOfFrame();
				}

				// Checked again because OnDestroy may have removed the logo while the loop was
				// waiting.
				if (m_LogoObjectAllClear != null)
				{
					Destroy(m_LogoObjectAllClear);
					m_LogoObjectAllClear = null;
				}
			}
		}
		yield return new WaitForSeconds(0.25f);

		// 4. 報酬ウインドウを表示
		{
			// Reveals the boost logo that was built earlier, if any.
			if (m_Result.IsBoosted())
			{
				m_PlaceLogoItemBoost.gameObject.SetActive(true);
			}

			++frame_index;

			m_PlaceReward.gameObject.SetActive( true );

			// Grows the reward panel horizontally from zero width over 0.25 s.
			iTween.ScaleFrom( m_PlaceReward.gameObject, iTween.Hash
			          ("x"     , 0f,
					   "time"  , 0.25f,
					   "delay" , 0f,
					   "islocal", true,
					   "easetype", iTween.EaseType.easeInSine,
					   "oncomplete", (System.Action<Vector3>)delegate( Vector3 v ) {
						--frame_index;
					  }
			));
		}

		while( frame_index > 0 ) yield return new WaitForEndOfFrame();

		// 5. ゴールドウインドウを表示
		{
			++frame_index;

			Vector3 place_gold_pos = m_PlaceGold.transform.localPosition;
			Vector3 place_gold_pos_start = m_PlaceGold.transform.localPosition + Vector3.right * 1280f;

			m_PlaceGold.gameObject.SetActive( true );

			// Named "iTweenSkipOK", so a Default-mode skip ends this slide.
			iTween.MoveFrom( m_PlaceGold.gameObject, iTween.Hash( "name","iTweenSkipOK",
										 "position"		  , place_gold_pos_start,
										 "time"           , 0.25f,
										 "delay"		  , 0f,
										 "islocal"        , true,
										 "easetype"       , iTween.EaseType.easeInSine,
										 "oncomplete"	  , (System.Action<Vector3>)delegate( Vector3 v ) {
										 	m_PlaceGold.transform.localPosition = place_gold_pos;
											--frame_index;
										  }
			));
		}

		// フレームアウトを回避
		yield return new WaitForEndOfFrame();
		// If the background was tapped earlier, this ends the named tween that was just started.
		checkAutoSkip();
		while( frame_index > 0 ) yield return new WaitForEndOfFrame();

		// ゴールド増加
		{
			++frame_index;

			// The amount shown is the difference between the gold after and before. For example,
			// 1200 before and 1500 after gives 300.
			int gold_num = m_Result.userStatus.after.gold - m_Result.userStatus.before.gold;
			int spe_cnt  = 0;
			// Plays the count sound on every second update. The label shows gold_num × val with
			// thousands separators; for example, val = 0.5 gives "150".
			System.Action<float> updateGold = delegate(float val) {
				++spe_cnt;
				if (spe_cnt % 2 == 0)
				{
					Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5);
				}

				float get_val = gold_num * val;
				m_LabelGoldAdd.text = get_val.ToString("#,0");
			};
			// Runs 1 s normally and 0.01 s when nothing was gained. The completion callback calls
			// updateGold(1f), so the label ends on the full amount even after a skip.
			iTween.ValueTo( gameObject, iTween.Hash( "name","iTweenSkipOK",
						"from",0,
						"to",  1,
						"time", (gold_num <= 0) ? 0.01f : 1f,
						"onupdate", updateGold,
						"oncomplete", (System.Action)delegate() {
							updateGold(1f);
							--frame_index;
						}
			));
		}

		// フレームアウトを回避
		yield return new WaitForEndOfFrame();
		checkAutoSkip();
		while( frame_index > 0 ) yield return new WaitForEndOfFrame();

		// 6. 未所持SP表示
		{
			++frame_index;

			Vector3 place_soul_pos = m_PlaceSoul.transform.localPosition;
			Vector3 place_soul_pos_start = m_PlaceSoul.transform.localPosition + Vector3.right * 1280f;

			m_PlaceSoul.gameObject.SetActive( true );

			iTween.MoveFrom( m_PlaceSoul.gameObject, iTween.Hash( "name","iTweenSkipOK",
										 "position"		  , place_soul_pos_start,
										 "time"           , 0.25f,
										 "delay"		  , 0f,
										 "islocal"        , true,
										 "easetype"       , iTween.EaseType.easeInSine,
										 "oncomplete"	  , (System.Action<Vector3>)delegate( Vector3 v ) {
										 	m_PlaceSoul.transform.localPosition = place_soul_pos;
											--frame_index;
										  }
			));
		}

		// フレームアウトを回避
		yield return new WaitForEndOfFrame();
		checkAutoSkip();
		while( frame_index > 0 ) yield return new WaitForEndOfFrame();

		// SP加算
		{
			++frame_index;

			// Same count-up as the gold stage, using the change in soul.
			int soul_num = m_Result.userStatus.after.soul - m_Result.userStatus.before.soul;
			int spe_cnt  = 0;
			System.Action<float> updateSoul = delegate(float val) {
				++spe_cnt;
				if (spe_cnt % 2 == 0)
				{
					Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5);
				}

				float get_val = soul_num * val;
				m_LabelSoulAdd.text = get_val.ToString("#,0");
			};
			// Like the gold tween, this is skippable, and its completion callback writes the final
			// value.
			iTween.ValueTo( gameObject, iTween.Hash( "name","iTweenSkipOK",
						"from",0,
						"to",  1,
						"time", (soul_num <= 0) ? 0.01f : 1f,
						"onupdate", updateSoul,
						"oncomplete", (System.Action)delegate() {
							updateSoul(1f);
							--frame_index;
						}
			));
		}

		// フレームアウトを回避
		yield return new WaitForEndOfFrame();
		checkAutoSkip();
		while( frame_index > 0 ) yield return new WaitForEndOfFrame();

		// カード情報を一つずつ表示
		setSkipMode(SkipMode.Drop);
		{
			// A single increment covers the whole drop stage. It is released either by the last
			// "drop_after" tween or by the empty case below.
			++frame_index;
			// Number of item reveal tweens still pending.
			int myFrameIdx = 0;

			// Item i reveals after a delay of 0.1 × i s; for example, item 3 starts at 0.3 s. Each
			// reveal opens its slot and plays a sound. When the last pending reveal finishes, a
			// 0.25 s tween plays the item jingle and releases frame_index.
			System.Action<int, UI_ResultDropItem, UI_ResultDropItem.DropItemInfo> showDropItem_
			 = (frameIdx, uiDropItem, dropItemInfo) => {
				++myFrameIdx;

				float movTime = 0.1f;
				iTween.ValueTo( gameObject, iTween.Hash(
							 "name",   "drop",
							 "from",   0,
							 "to",     1,
							 "time",   movTime,
					         "delay",  movTime*frameIdx,
				             "onupdate", string.Empty,
				             "oncomplete", (System.Action)delegate() {
								uiDropItem.Open(dropItemInfo);
					            Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, -5);

								if ((--myFrameIdx) <= 0)
								{
									iTween.ValueTo( gameObject, iTween.Hash(
											 "name",   "drop_after",
											 "from",   0,
											 "to",     1,
											 "time",   0.25f,
									         "onupdate", string.Empty,
									         "oncomplete", (System.Action)delegate() {
														Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
														--frame_index;
													}
									));
								}
					         }
					   ));

				System.Action fnComplete = delegate() {
					enableColliderPlaceCard();
				};

				// Only the last item schedules this extra tween. It enables the slot colliders
				// once every item has appeared, and because it shares the name "drop", a skip ends
				// it together with the reveals.
				if ( Mathf.Min(m_RewardItemInfos.Count, m_RewardItems.Count) == frameIdx + 1) {
					iTween.ValueTo( gameObject, iTween.Hash(
								 "name",   "drop",
								 "from",   0,
								 "to",     1,
								 "time",   movTime,
						         "delay",  movTime*frameIdx,
					             "onupdate", string.Empty,
					             "oncomplete", fnComplete
						   ));
				}
			};

			// Receives the total item count and scrolls the view down one row at a time once the
			// items run past the visible 3 × 8 grid.
			System.Action<int> scrollViewAction_ = (frameIdx) => {
				// スクロールビュー
				float movTime = 0.1f;
				
				// Despite its name, this holds a slot count: 3 × 8 = 24.
				int maxRow =  m_DropItemRowNum * m_DropItemColNum;//読み込まれる最大の行
				int nextRow = 0;//折り返しの行
				int rowNum = 0;//折り返しの列

				// With the 0.1 s step, scrolling starts at 2.4 s, when the 24th item appears, and
				// repeats every 0.8 s, once per row of 8.
				float startDelay = movTime * maxRow;//行が折り返すまで待機
				float nextDelay = movTime * m_DropItemColNum;//折り返した後、ディレイをかける
  				// Distance scrolled per row.
  				float valScroll = 20 + 57;

				// For example, 40 items give nextRow = 16 and rowNum = 2.
				if (maxRow <= frameIdx)
				{
					nextRow = frameIdx - maxRow;//1行分を取っ払う
					rowNum = nextRow / m_DropItemColNum;
				}

				// Ends any scroll that is still moving, so each row's scroll starts from a settled
				// position. It then tweens 0 to 77 over 0.3 s, calling moveScrollView by name on
				// each update.
				System.Action fnComplete = delegate() {
					m_StartScrollDiff = 0;
					if (iTween.IsRunningByName(gameObject, "drop_scrollViewMove"))
					{
						iTween.StopAndCompleteByName(gameObject, "drop_scrollViewMove");
					}
					iTween.ValueTo( gameObject, iTween.Hash
					      ( "name", "drop_scrollViewMove",
					        "from", 0f,
					        "to", valScroll,
					        "time", 0.3f,
					        "onupdate", "moveScrollView"
						));
				};

				// Exactly 24 items do not scroll. Otherwise rowNum + 1 scrolls are scheduled; for
				// example, 40 items scroll 3 times, at about 2.5, 3.3 and 4.1 s.
				if (maxRow < frameIdx)
				{
					for(int i = 0; i <= rowNum; i++)
					{
						iTween.ValueTo( gameObject, iTween.Hash(
							 "name",   "drop_scrollView",
							 "from",   0,
							 "to",     1,
							 "time",   movTime,
					         "delay",  startDelay + (i * nextDelay),
				             "onupdate", string.Empty,
				             "oncomplete", fnComplete
						   ));
					}
				}
			};

			// OpenImp builds at least as many slots as entries, so this equals the entry count.
			int nNumDropItem = Mathf.Min(m_RewardItemInfos.Count, m_RewardItems.Count);
			for( int i=0; i<nNumDropItem; ++i )
			{
				showDropItem_.Invoke( i, m_RewardItems[i], m_RewardItemInfos[i] );
			}
			scrollViewAction_.Invoke(nNumDropItem);

			// With no entries, no reveal was scheduled, so the grid is hidden, the "nothing" label
			// is shown and the stage is released directly.
			if (myFrameIdx <= 0)
			{
				m_PlaceCard.gameObject.SetActive( false );
				m_LabelCardNothing.	gameObject.SetActive( true );
				--frame_index;
			}
		}

		yield return new WaitForEndOfFrame();
		checkAutoSkip();
		while( frame_index > 0 ) yield return new WaitForEndOfFrame();

		// Returns skip() to the "iTweenSkipOK" target for the rest of the sequence.
		setSkipMode(SkipMode.Default);
		// The follow-up dialogs run in this fixed order, and each one finishes before the next
		// begins.
		yield return StartCoroutine( ShowOrnamentDialog() );
		yield return StartCoroutine( ShowAccessoryDialog() );
		yield return StartCoroutine( ShowExSoulBoardDialog() );
		yield return StartCoroutine( ShowGetStampDialog() );
		yield return StartCoroutine( ShowGetEmblemDialog() );
		yield return StartCoroutine( ShowPassiveItemDialog() );
		yield return StartCoroutine( showSpBox );

		// 7. 確定ボタンを押可能状態に
		{
			// Re-armed here so that startClose is the only thing that ends the wait below.
			wait_close = true;
			// Enable
			m_ButtonOK.gameObject.SetActive( true );
		}

		//------------------------------------
		// 8. ウインドウを消す
		// 終了待ち
		while( wait_close ) yield return new WaitForEndOfFrame();

		// Disable
		{
			m_ButtonOK.gameObject.SetActive( false );

			++frame_index;
			// Slides the window out 1280 units to the left before Close runs.
			Vector3 endPos = m_WindowObj.gameObject.transform.localPosition - Vector3.right * 1280f;
			iTween.MoveTo( m_WindowObj.gameObject, iTween.Hash
						 ("position", endPos,
						  "time", 0.25f,
						  "delay",0.0f,
						  "islocal", true,
						  "easetype", iTween.EaseType.easeInSine,
						  "oncomplete", (System.Action<Vector3>)delegate( Vector3 v ) {
							--frame_index;
						  }
			));

			// 終了待ち
			while( frame_index > 0 ) yield return new WaitForEndOfFrame();
		}

		// 終了
		Close();
	}

	/// <summary>
	/// Called by name from the scroll tween's onupdate, so its name and float parameter must stay
	/// as they are. For example, updates of 10 and then 25 move the view by 10 and then 15.
	/// </summary>
	public void moveScrollView(float moveVal)
	{
		float distanceVal = moveVal - m_StartScrollDiff;
		m_StartScrollDiff += distanceVal;
		m_PlaceCard.GetComponent<UIScrollView>().MoveRelative(new Vector3(0, distanceVal, 0));
	}

	/// <summary>
	/// Enables the collider on the "ItemBG" child of every slot, including empty ones, so each slot
	/// must have that child with a BoxCollider.
	/// </summary>
	public void enableColliderPlaceCard()
	{
		foreach( UI_ResultDropItem item in m_RewardItems )
		{
			item.transform.FindChild( "ItemBG" ).gameObject.GetComponent<BoxCollider>().enabled = true;
		}
	}

	/// <summary>
	/// Source list for the stamp and emblem dialogs; subclasses may supply another.
	/// </summary>
	protected virtual List<QuestCompleteModel.RewardInfo> GetRewardInfo()
	{
		return m_Result.retRewards.dungeonPresents;
	}

	/// <summary>
	/// Source of every dropped card, weapon, item and dialog id in this class; subclasses may
	/// supply another.
	/// </summary>
	protected virtual QuestCompleteModel.Drop GetResultDrop()
	{
		return m_Result.retRewards.dungeonRewards;
	}

	/// <summary>
	/// Does nothing when the list is null or empty. Otherwise it loads the building master for the
	/// ids and shows one dialog that lists every building, then destroys the dialog after its close
	/// callback fires.
	/// </summary>
	IEnumerator ShowOrnamentDialog()
	{
		List<int> getOrnaments = GetResultDrop().getOrnaments;
		if (getOrnaments == null || getOrnaments.Count == 0)
		{
			yield break;
		}

		yield return StartCoroutine(TownManager.LoadBuildingMaster(getOrnaments, this));

		List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> messageInfos = new List<UI_ResultOpenBuildingListItem.OpenBuildingInfo>();
		foreach (int buildingId in getOrnaments)
		{
			BuildingModel.Param buildingMaster = Singleton<GlobalDataManager>.I.buildingMaster[buildingId];
			// Uses the level-1 entry to pick the model that is shown.
			BuildingModel.BuildingInfo buildingInfo = buildingMaster.cityBuildlingLevelMasterArr.Find(o=>o.bLevel == 1);
			UI_ResultOpenBuildingListItem.OpenBuildingInfo minfo = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();
			minfo.message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_NEW_KEEP_ORNAMENT), buildingMaster.name);
			minfo.modelId = buildingInfo.GetModelId(0);
			messageInfos.Add(minfo);
		}

		bool bClosed = false;
		GameObject dialogObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultOpenBuildingDialog")) as GameObject;
		UI_ResultOpenBuildingDialog dialog = dialogObj.GetComponent<UI_ResultOpenBuildingDialog>();
		dialog.transform.parent = transform;
		dialog.transform.localPosition = Vector3.zero;
		dialog.transform.localScale = Vector3.one;
		dialog.Open(messageInfos, delegate() { bClosed = true; });
		// Moves the dialog and its children to the "SystemGUI" layer.
		Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");
		while (!bClosed)
		{
			yield return new WaitForEndOfFrame();
		}
		Destroy(dialogObj);
	}

	/// <summary>
	/// Works the same way as ShowOrnamentDialog, using the same message key, but reads the passive
	/// item ids.
	/// </summary>
	IEnumerator ShowPassiveItemDialog()
	{
		List<int> getPassiveItems = GetResultDrop().getPassiveItems;
		if (getPassiveItems == null || getPassiveItems.Count == 0)
		{
			yield break;
		}

		yield return StartCoroutine(TownManager.LoadBuildingMaster(getPassiveItems, this));

		List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> messageInfos = new List<UI_ResultOpenBuildingListItem.OpenBuildingInfo>();
		foreach (int buildingId in getPassiveItems)
		{
			BuildingModel.Param buildingMaster = Singleton<GlobalDataManager>.I.buildingMaster[buildingId];
			BuildingModel.BuildingInfo buildingInfo = buildingMaster.cityBuildlingLevelMasterArr.Find(o=>o.bLevel == 1);
			UI_ResultOpenBuildingListItem.OpenBuildingInfo minfo = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();
			minfo.message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_NEW_KEEP_ORNAMENT), buildingMaster.name);
			minfo.modelId = buildingInfo.GetModelId(0);
			messageInfos.Add(minfo);
		}

		bool bClosed = false;
		GameObject dialogObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultOpenBuildingDialog")) as GameObject;
		UI_ResultOpenBuildingDialog dialog = dialogObj.GetComponent<UI_ResultOpenBuildingDialog>();
		dialog.transform.parent = transform;
		dialog.transform.localPosition = Vector3.zero;
		dialog.transform.localScale = Vector3.one;
		dialog.Open(messageInfos, delegate() { bClosed = true; });
		Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");
		while (!bClosed)
		{
			yield return new WaitForEndOfFrame();
		}
		Destroy(dialogObj);
	}

	/// <summary>
	/// Shows one dialog per accessory, one after another. Names with no matching uaId in stock are
	/// skipped, and a frame passes between dialogs.
	/// </summary>
	IEnumerator ShowAccessoryDialog()
	{
		List<string> getAccessories = GetResultDrop().getAccessories;
		if (getAccessories == null || getAccessories.Count == 0)
		{
			yield break;
		}

		foreach (string name in getAccessories)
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
			GameObject dialogObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultAccessoryDialog")) as GameObject;
			UI_ResultAccessoryDialog dialog = dialogObj.GetComponent<UI_ResultAccessoryDialog>();
			dialog.transform.parent = transform;
			dialog.transform.localPosition = Vector3.zero;
			dialog.transform.localScale = Vector3.one;
			dialog.Open(accessory, delegate() { bClosed = true; });
			Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");
			while (!bClosed)
			{
				yield return new WaitForEndOfFrame();
			}
			Destroy(dialogObj);

			yield return 0;
		}
	}

	/// <summary>
	/// Like ShowAccessoryDialog, but for fragments matched by ufId.
	/// </summary>
	IEnumerator ShowExSoulBoardDialog()
	{
		List<string> getFragments = GetResultDrop().getFragments;
		if (getFragments == null || getFragments.Count == 0)
		{
			yield break;
		}

		foreach (string name in getFragments)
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
			GameObject dialogObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultExSoulBoardDialog")) as GameObject;
			UI_ResultExSoulBoardDialog dialog = dialogObj.GetComponent<UI_ResultExSoulBoardDialog>();
			dialog.transform.parent = transform;
			dialog.transform.localPosition = Vector3.zero;
			dialog.transform.localScale = Vector3.one;
			dialog.Open(exboard, delegate() { bClosed = true; });
			Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");
			while (!bClosed)
			{
				yield return new WaitForEndOfFrame();
			}
			Destroy(dialogObj);

			yield return 0;
		}
	}

	/// <summary>
	/// Gathers the stamps from every reward entry and shows them all in a single ShowGetStamp call.
	/// Nothing happens if the reward list is null or yields no stamps.
	/// </summary>
	IEnumerator ShowGetStampDialog()
	{
		List<QuestCompleteModel.RewardInfo> dungeonReward = GetRewardInfo();
		if (dungeonReward == null)
		{
			yield break;
		}

		List<StampModel.StampReceiveParam> getStamps = new List<StampModel.StampReceiveParam>();
		foreach (QuestCompleteModel.RewardInfo ret in dungeonReward)
		{
			if (ret.getStamps != null && ret.getStamps.Count > 0)
			{
				getStamps.AddRange(ret.getStamps);
			}
		}

		if (getStamps == null || getStamps.Count == 0)
		{
			yield break;
		}

		yield return StartCoroutine(ShowGetStamp(getStamps));
	}

	/// <summary>
	/// Gathers the emblems from all reward entries and shows one emblem dialog at a time, each
	/// waiting for its callback.
	/// </summary>
	IEnumerator ShowGetEmblemDialog()
	{
		List<QuestCompleteModel.RewardInfo> dungeonReward = GetRewardInfo();
		if (dungeonReward == null)
		{
			yield break;
		}

		List<EmblemModel.Info> getEmblems = new List<EmblemModel.Info>();
		foreach (QuestCompleteModel.RewardInfo ret in dungeonReward)
		{
			if (Util.Size(ret.getEmblems) > 0)
			{
				getEmblems.AddRange(ret.getEmblems);
			}
		}
		// 見つからなければ処理おわり
		if (Util.Size(getEmblems) <= 0)
		{
			yield break;
		}

		for (int i = 0; i < Util.Size(getEmblems); ++i)
		{
			bool bEnd = false;
			// 獲得紋章演出
			UI_Result.ShowEmblemDialog(getEmblems[i], transform, delegate()
			{
				bEnd = true;
			});
			while (!bEnd)
			{
				yield return 0;
			}
		}
	}

	/// <summary>
	/// Bound to the OK button through OnButton; it only lets OpenImp leave its wait loop.
	/// </summary>
	void startClose()
	{
		wait_close = false;
	}

	//---------------------------------------------------------
	public void Close()
	{
		// Runs the callback stored by OpenImp.
		Util.SafeInvoke(m_OnClose);
	}

	/// <summary>
	/// Called after each stage starts, so that an earlier background tap also ends the tweens that
	/// were just started.
	/// </summary>
	void checkAutoSkip()
	{
		if (auto_skip)
		{
			skip();
		}
	}

	void resetAutoSkip()
	{
		auto_skip = false;
	}

	void setSkipMode(SkipMode in_mode)
	{
		skip_mode = in_mode;
	}

	/// <summary>
	/// Default ends tweens named "iTweenSkipOK"; Drop ends the item reveal tweens.
	/// </summary>
	protected enum SkipMode
	{
		Default,
		Drop,
	}

	/// <summary>
	/// In Drop mode, every tween named "drop" is ended through StopAndCompleteByName, and the two
	/// scroll tween names are only stopped. In Default mode, only the "iTweenSkipOK" tweens are
	/// affected.
	/// </summary>
	void skip()
	{
		switch (skip_mode)
		{
		case SkipMode.Drop:
			iTween.StopAndCompleteByName(gameObject, "drop");
			iTween.StopByName(gameObject, "drop_scrollView");
			iTween.StopByName(gameObject, "drop_scrollViewMove");
			break;

		default:
			iTween.StopAndCompleteByName(gameObject, "iTweenSkipOK");
			break;
		}
	}

	#region // 報酬表示用

	// 報酬アイテムの表示パラメータ
	[SerializeField] protected GameObject		m_WindowObj;
	[SerializeField] protected GameObject		m_PlaceFloor;
	[SerializeField] protected GameObject		m_PlaceFloorValue;
	[SerializeField] protected GameObject		m_PlaceReward;
	[SerializeField] protected GameObject		m_PlaceGold;
	[SerializeField] protected GameObject		m_PlaceSoul;
	/// <summary>
	/// Must carry a UIScrollView component. The reward slots are parented under it, and it is
	/// hidden when there are no rewards.
	/// </summary>
	[SerializeField] protected GameObject		m_PlaceCard;
	[SerializeField] protected	UILabel			m_LabelFloor;
	[SerializeField] protected	UILabel			m_LabelFloorUnit;
	[SerializeField] protected  UILabel			m_LabelGoldAdd;
	[SerializeField] protected  UILabel			m_LabelSoulAdd;
	[SerializeField] protected  UILabel			m_LabelCardNothing;
	[SerializeField] protected  UIButton		m_ButtonOK;
	[SerializeField] protected	GameObject		m_PlaceLogoAllClear;
	[SerializeField] protected	GameObject		m_PlaceLogoItemBoost;
	/// <summary>
	/// Default stamp, animated when no custom stamp texture was loaded.
	/// </summary>
	[SerializeField] protected  GameObject		m_Stamp;
	[SerializeField] protected  UISprite		m_SpriteMark;
	[SerializeField] protected  UITexture		m_TextureReplaceMark;
	[SerializeField] protected  UILabel			m_LabelTitle;
	[SerializeField] protected  UITexture		m_TextureReplaceStamp;
	/// <summary>
	/// Filled by Init from the current deck's hand, one icon per unit up to the array length.
	/// </summary>
	[SerializeField] public     UI_UnitListItem[]	m_unitListItems;
	/// <summary>
	/// Created in the floor stage, and destroyed before any re-creation and in OnDestroy.
	/// </summary>
	private EffectController effectFloorValue;

	#endregion
}
