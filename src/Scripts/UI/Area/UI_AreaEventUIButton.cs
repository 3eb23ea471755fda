/*
 * An area event button driven by an AdditionalEventButtonInfo. Create instantiates the prefab, and
 * Setup parents and positions it. The Setup_Impl coroutine then loads any type-specific extra
 * parts, loads the icon texture and decides on the first-appearance effect, and calls onComplete
 * only at the end. When the effect is due, a disabled dummy copy is created under CommonUI and
 * this button is disabled. PlayFirstAnimation later animates that dummy. OnButton routes clicks to
 * the soldier-rank window, a webview, an unread help page, or the callback. OnDestroy unloads the
 * icon and destroys the new icon, extra parts and dummy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// エリアイベント用UIボタン表示
/// </summary>
public class UI_AreaEventUIButton : MonoBehaviour
{
	public static readonly int LocationDepth = 17;

	// コライダー
	[SerializeField] private BoxCollider m_boxCollider = null;
	// ボタン
	[SerializeField] private UIButton	m_Button		= null;
	// ボタン用テクスチャ
	[SerializeField] private UITexture	m_TexButton		= null;
	// NEW表示用
	[SerializeField] private GameObject m_NewIconParent = null;
	// 初回表示演出
	[SerializeField] private UnityEngine.Animation	m_Animation	= null;

	[SerializeField] UIController.UIBadge	m_Badge				= null;

	private UI_NewIcon						m_newIcon			= null;
	private AdditionalEventButtonInfo		m_EventButtonInfo	= null;

	// UIのDepth
	private int m_buttonDepth = 0;

	// ボタン演出用
	private bool						m_firstAppearEffect = false;
	/// <summary>
	/// The copy used only for the first-appearance animation. This button owns it and destroys it
	/// in DestroyDummyButton.
	/// </summary>
	private UI_AreaEventUIButton		m_dummyButton		= null;
	// 兵士のランク UIパーツ
	private UI_AreaSoldierRank m_soldierRankParts;
	// ボタン押下時のコールバック
	private System.Action<AdditionalEventButtonInfo> m_onCallBack = null;
	// その他パーツリスト
	private List<GameObject> m_otherPartsUIList = new List<GameObject>();

	/// <summary>
	/// 作成
	/// </summary>
	public static UI_AreaEventUIButton Create(GameObject parent, AdditionalEventButtonInfo info, System.Action onComplete, System.Action<AdditionalEventButtonInfo> onCallBack)
	{
		GameObject prefab = Instantiate(Resources.Load("UI/Prefabs/Area/UI_AreaEventUIButton")) as GameObject;
		UI_AreaEventUIButton button = prefab.GetComponent<UI_AreaEventUIButton>();
		button.Setup(parent, onComplete, info, onCallBack);
		return button;
	}

	public AdditionalEventButtonInfo eventButtonInfo { get { return m_EventButtonInfo; } }
	public AdditionalEventButtonType EventType { get { return m_EventButtonInfo == null ? AdditionalEventButtonType.None : m_EventButtonInfo.EventType; } }

	// 演出対象ならtrue
	public bool FirstAppearEffect { get { return m_firstAppearEffect; } }

	public void OnDestroy()
	{
		// The icon is unloaded only while the ResourceManager singleton is still valid. It is
		// unloaded with this as owner, matching the owner used in Setup_Impl.
		if (Singleton<ResourceManager>.IsValid() && m_EventButtonInfo != null)
		{
			// アンロード
			Singleton<ResourceManager>.I.Unload(m_EventButtonInfo.iconAssetName, this);
		}

		if(m_newIcon != null)
		{
			Destroy(m_newIcon.gameObject);
			m_newIcon = null;
		}

		for(int i = 0; i < m_otherPartsUIList.Count; ++i)
		{
			Destroy(m_otherPartsUIList[i]);
		}
		m_otherPartsUIList.Clear();

		DestroyDummyButton();

		m_EventButtonInfo = null;
		m_soldierRankParts = null;
		m_onCallBack = null;
	}

	private void OnEnable()
	{
		// When the object is re-enabled, the new icon's animation restarts if the icon is visible.
		if (m_newIcon != null)
		{
			if (m_newIcon.gameObject.activeSelf)
			{
				m_newIcon.PlayAnimation();
			}
		}
	}

	// sample path = "TexturesDL/Area/Event/UIButton/{iconAssetName}.png";
	private string GetLoadIconPath(string path)
	{
		return string.Format("TexturesDL/Area/Event/UIButton/{0}.png", path);
	}

	/// <summary>
	/// Depth変更
	/// </summary>
	public void SetDepth(int depth, bool resetNewIcon = false)
	{
		// The depth is kept so that new icons created later in SetupNewIcon layer above the
		// button.
		m_buttonDepth = depth;
		m_TexButton.depth = depth;

		// Only with resetNewIcon are existing new-icon sprites re-layered: ShineAnimation goes to
		// depth+2 and the others to depth+1. For depth 5 that gives 7 and 6.
		if (resetNewIcon)
		{
			if (m_newIcon != null)
			{
				var childSprites = m_newIcon.GetComponentsInChildren<UISprite>(true);

				foreach (var sprite in childSprites)
				{
					if (sprite.name == "ShineAnimation")
					{
						sprite.depth = 2 + m_buttonDepth;
					}
					else
					{
						sprite.depth = 1 + m_buttonDepth;
					}
				}
			}
		}
	}

	// セットアップ
	private void Setup(GameObject objParent, System.Action onComplete, AdditionalEventButtonInfo eventBtnInfo, System.Action<AdditionalEventButtonInfo> onCallBack)
	{
		m_EventButtonInfo = eventBtnInfo;
		// With no info, onComplete still runs at once so the caller is not left waiting. The
		// button is then left unparented.
		if (m_EventButtonInfo == null)
		{
			// 情報がない場合は実行しない。
			Util.SafeInvoke(onComplete);
			return;
		}

		// 位置の調整
		transform.parent = objParent.transform;
		transform.localPosition = new Vector3(m_EventButtonInfo.offSetX, m_EventButtonInfo.offSetY, 0);
		transform.localScale = Vector3.one;

		m_onCallBack = onCallBack;

		// The badge starts at zero until a caller sets a count.
		UpdateBadgeCount(0);

		// onComplete is passed on and runs only after the coroutine finishes loading.
		StartCoroutine(Setup_Impl(onComplete));
	}


	private IEnumerator Setup_Impl(System.Action onComplete)
	{
		var load_icon_path = GetLoadIconPath(m_EventButtonInfo.iconAssetName);

		// 各パーツUI表示
		yield return StartCoroutine(SetupOtherPartsUI());

		// The asynchronous load is awaited before Load fetches the texture.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(load_icon_path, this));
		Texture tex = Singleton<ResourceManager>.I.Load (load_icon_path) as Texture2D;
		// A null texture leaves the prefab's texture and size in place.
		if (tex != null)
		{
			m_TexButton.mainTexture = tex;
			m_TexButton.width = tex.width;
			m_TexButton.height = tex.height;
		}

		var areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
		// 初回表示演出を行うかチェックしてフラグ保持。
		if (m_EventButtonInfo.IsFirstAppearEffect && SetShowAreaUIFirstAppearEffect(areaId, m_EventButtonInfo.iconAssetName))
		{
			m_firstAppearEffect = true;

			// ダミーボタンを生成して大きくする（一旦覆い隠す）
			var dummyButtonInfo = new AdditionalEventButtonInfo();
			dummyButtonInfo.iconAssetName = m_EventButtonInfo.iconAssetName;
			dummyButtonInfo.offSetX = m_EventButtonInfo.offSetX;
			dummyButtonInfo.offSetY = m_EventButtonInfo.offSetY;
			dummyButtonInfo.firstAppearEffect = 0;
			// The dummy gets no callbacks. It goes under CommonUI, and its own Setup_Impl starts
			// as a separate coroutine.
			m_dummyButton = UI_AreaEventUIButton.Create(Singleton<UIManager>.I.CommonUI.gameObject, dummyButtonInfo, null, null);
			// ボタンの有効無効
			m_dummyButton.m_Button.enabled = false;
			// ボタンだけ無くて上下の揺れ挙動が残っちゃうので、Animをとめます
			var buttonScale = m_dummyButton.GetComponentInChildren<UIButtonScale>();
			if (buttonScale != null)
			{
				buttonScale.enabled = false;
			}
			// The dummy stays non-interactive until PlayFirstAnimation_Impl re-enables it.
			m_dummyButton.SetEnabled(false);

			// このボタンを押せなくしておく
			SetEnabled(false);
		}

		// Runs whether or not the effect was set up.
		Util.SafeInvoke(onComplete);
	}

	/// <summary>
	/// 専用のUIがある場合もってくる
	/// </summary>
	private IEnumerator SetupOtherPartsUI()
	{
		// Other event types add no extra parts.
		switch (m_EventButtonInfo.EventType)
		{
			case AdditionalEventButtonType.SoldierRank:
				yield return StartCoroutine(SetupSoldierRankParts());
				break;
			case AdditionalEventButtonType.SpaceAdventureFuel:
				yield return StartCoroutine(SetupSpaceAdventureFuel());
				break;
		}
	}

	public void OnButton(GameObject buttonObj)
	{
		// Priority: SoldierRank opens its window. Otherwise a webview URL is opened. Otherwise an
		// unread help page is shown and the callback runs after it. Otherwise the callback runs at
		// once.
		switch (m_EventButtonInfo.EventType)
		{
			case AdditionalEventButtonType.SoldierRank:
				ShowSoldierRankUI();
				break;
			default:
				if (!string.IsNullOrEmpty(m_EventButtonInfo.webviewUrl))
				{
					var url = NetworkManager.APP_HOST + m_EventButtonInfo.webviewUrl;
					NotificationManager.I.Open(url);
				}
				else
				{
					// done stops the callback from also firing immediately when the help page path
					// already handles it.
					var done = false;
					// url判定
					if (!string.IsNullOrEmpty(m_EventButtonInfo.helpUrl))
					{
						// 既読判定
						var helpUrl = GlobalDataManager.GetNotificationUrl(m_EventButtonInfo.helpUrl);
						if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.IsReadedUrl(helpUrl))
						{
							done = true;
							// 未読であれば、helpを表示して完了後コールバック
							NotificationManager.I.Open(helpUrl, (msg) =>
							{
								// The help page is marked read only when it closes, and the
								// callback follows.
								Singleton<GlobalDataManager>.I.m_CommonSaveData.AddReadedUrl(helpUrl);
								Util.SafeInvoke(m_onCallBack, m_EventButtonInfo);
							});
						}
					}

					if (!done)
					{
						Util.SafeInvoke(m_onCallBack, m_EventButtonInfo);
					}
				}
				break;
		}
	}

	/// <summary>
	/// NEWアイコンの表示
	/// </summary>
	public void SetupNewIcon()
	{
		// Without a parent nothing is created, and m_newIcon stays null.
		if (m_NewIconParent != null)
		{
			GameObject newObj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Common/UI_NewIcon"));
			newObj.transform.SetParent(m_NewIconParent.transform);
			newObj.transform.localScale = Vector3.one;
			newObj.transform.localPosition = Vector3.zero;

			// Depthセット
			var childSprites = newObj.GetComponentsInChildren<UISprite>(true);

			// Uses the same depth rule as SetDepth, based on the depth stored at creation time.
			foreach (var sprite in childSprites)
			{
				if (sprite.name == "ShineAnimation")
				{
					sprite.depth = 2 + m_buttonDepth; 
				}
				else
				{
					sprite.depth = 1 + m_buttonDepth; 
				}
			}

			// Animパーツ取得して回す
			m_newIcon = newObj.GetComponent<UI_NewIcon>();
			m_newIcon.PlayAnimation();
		}
	}

	public void PlayNewAnimation()
	{
		if (m_newIcon != null)
		{
			m_newIcon.PlayAnimation();
		}
	}

	/// <summary>
	/// newアイコン表示切り替え
	/// </summary>
	/// <param name="flag"></param>
	public void ShowNewIcon(bool flag)
	{
		// The icon is created lazily, only on the first request to show it.
		if (flag && m_newIcon == null)
		{
			SetupNewIcon();
		}

		if (m_newIcon != null)
		{
			// 新しく表示にするなら再生
			var playFlag = m_newIcon.gameObject.activeSelf ? false : flag;
			m_newIcon.gameObject.SetActive(flag);
			if (playFlag)
			{
				m_newIcon.PlayAnimation();
			}
		}
	}

	public void UpdateBadgeCount(int count)
	{
		m_Badge.SetNum( count );
	}


	/// <summary>
	/// 兵士ランク用のUIをロードします
	/// </summary>
	private IEnumerator SetupSoldierRankParts()
	{
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync("Area/GiantEvent/UI_SoldierRankDecorationParts.prefab", this, parts_asset =>
			{
				var obj = Instantiate(parts_asset.asset) as GameObject;
				// A loaded asset that is not a GameObject is skipped silently.
				if (obj == null)
				{
					return;
				}
				m_soldierRankParts = obj.GetComponent<UI_AreaSoldierRank>();

				// パラメータセット
				m_soldierRankParts.SetParam();
				// ボタンの画像をランクにあわせて変更
				m_soldierRankParts.SetRankSprite();
				// ボタンに帯を表示して見えるように
				m_soldierRankParts.gameObject.transform.SetParent(m_Button.gameObject.transform, false);
			}));
	}

	/// <summary>
	/// 宇宙アドベンチャー燃料用のUIをロードします
	/// </summary>
	private IEnumerator SetupSpaceAdventureFuel()
	{
		var areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId.ToString();
		string prefabName = m_EventButtonInfo.prefabName;
		var prefabPath = string.Format("Area/{0}/{1}.prefab", areaId, prefabName);

		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(prefabPath, this, parts_asset =>
		{
			var obj = Instantiate(parts_asset.asset) as GameObject;
			if (obj == null)
			{
				return;
			}
			UI_SpaceAdventureFuel uiIcon = obj.GetComponent<UI_SpaceAdventureFuel>();

			// 挿入と位置調整
			Transform p = uiIcon.transform;
			// The part sits under the button's parent at the same offset, which is why it is
			// tracked for destruction.
			p.parent = this.transform.parent;
			p.localPosition = new Vector3(m_EventButtonInfo.offSetX, m_EventButtonInfo.offSetY, 0);
			p.localScale = Vector3.one;

			// セットアップ
			uiIcon.Setup(m_Button.gameObject, int.Parse(m_EventButtonInfo.value), m_EventButtonInfo.itemId);

			// OnDestroyで破棄する
			m_otherPartsUIList.Add(obj);
		}));
	}

	/// <summary>
	/// 兵隊ランクウィンドウ表示
	/// </summary>
	private void ShowSoldierRankUI()
	{
		// The frontal collider stays on until the window's first callback clears it.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		// OutGameMenu
		Singleton<ResourceManager>.I.LoadAsyncRequest("Area/GiantEvent/UI_EventSoldierRank.prefab", this,
			soldier_asset =>
			{
				var obj = Instantiate(soldier_asset.asset) as GameObject;
				var outgameMenuObj = Singleton<OutGameManager>.I.Menu.gameObject;
				var tf = outgameMenuObj.transform;
				obj.transform.SetParent(tf, false);

				UI_EventSoldierRank soldierRankView = obj.GetComponent<UI_EventSoldierRank>();
				if (soldierRankView != null)
				{
					// The first callback turns the frontal collider off, and the second destroys
					// the window.
					soldierRankView.Open(() =>
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					}, () =>
					{
						// 破棄
						Destroy(soldierRankView.gameObject);
						soldierRankView = null;
					});
				}
			});
	}

	public void SetEnabled(bool isEnable)
	{
		m_boxCollider.enabled = isEnable;
		m_Button.isEnabled = isEnable;
		m_TexButton.enabled = isEnable;
	}

	// 最初の演出
	public void PlayFirstAnimation(System.Action onComplete = null)
	{
		// Without a dummy, onComplete is never invoked. The effect flag is cleared in both cases.
		if (m_dummyButton != null)
		{
			// The dummy's routine runs on this component, so its lifetime follows this button.
			StartCoroutine(m_dummyButton.PlayFirstAnimation_Impl(onComplete));
		}
		m_firstAppearEffect = false;
	}

	/// <summary>
	/// 最初UIアニメーションUIのダミーです（押せないようにしている）
	/// </summary>
	private IEnumerator PlayFirstAnimation_Impl(System.Action onComplete)
	{
		// 少しウェイト
		yield return new WaitForSeconds(0.3f);

		// td 演出がいいかんじに見えるように登場時は一番上に出しておく(演出が終わり次第、応じたDepthにします）
		m_TexButton.depth = 11;

		// ボタンの有効化
		SetEnabled(true);
		// 音
		SoundManager.I.Play(SoundManager.SE.result_star, false);

		// 演出開始
		m_Animation.Play();

		// Polls each frame until the animation stops.
		while (m_Animation.isPlaying)
		{
			yield return null;
		}

		// 演出終わった後にちょっと待つ
		yield return new WaitForSeconds(0.2f);

		// 完了
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// 派手にはねる演出のために、一旦親を交換しているので、戻すときに使用
	/// </summary>
	/// <param name="parent">Parent.</param>
	public void SetParent(Transform parent)
	{
		transform.SetParent(parent);
		// Restores the offset position under the new parent after the effect.
		transform.localPosition = new Vector3(m_EventButtonInfo.offSetX, m_EventButtonInfo.offSetY, 0);
	}

	/// <summary>
	/// エリアのUI表示をみせていいか取る
	/// </summary>
	/// <returns><c>true</c>, if area user interface first appear effectwas set, <c>false</c> otherwise.</returns>
	/// <param name="areaId">Area identifier.</param>
	private bool SetShowAreaUIFirstAppearEffect(int areaId, string iconAssetName)
	{
		// The key combines the constant, area id and icon name, so the effect is tracked per area
		// and icon.
		var setId = GlobalDataManager.AREAUI_FIRST_APPEAR_EFFECT + "_" + areaId + "_" + iconAssetName;
		if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsAreaUIFirstAppearEffect(setId))
		{
			// 既に保存済みなら演出しない
			return false;
		}

		// The flag is saved as soon as it is checked, before any animation plays, so the effect
		// shows only once.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetAreaUIFirstAppearEffect(setId);
		return true;
	}

	/// <summary>
	/// ダミーボタンを破棄する
	/// </summary>
	public void DestroyDummyButton()
	{
		// Also called from OnDestroy, so the dummy goes away with this button.
		if (m_dummyButton != null)
		{
			Destroy(m_dummyButton.gameObject);
		}
	}
}
