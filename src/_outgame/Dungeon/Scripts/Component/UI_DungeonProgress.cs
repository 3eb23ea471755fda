/*
 * Shows a dungeon progress window: it loads a map texture and a sprite atlas, lays out the map,
 * label and icon, and calls back when the player closes it. Open runs the animated version. It
 * loads assets, slides the window in from the right, scrolls the map from startPosY to endPosY,
 * pops in the label, spawns a result effect and then shows the OK button. OpenOutGame loads the
 * same assets but shows the window at once at startPosY, shows the Close button and fires
 * onComplete. Both store the close callback that OnButton triggers. OnDestroy releases the effect
 * and every loaded asset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_DungeonProgress : MonoBehaviour
{
	/// <summary>
	/// Height given to the mask sprite whenever the map does not start at position zero.
	/// </summary>
	const int MASK_POSITION_UPDATE = 350;// スクロールさせる座標幅
	/// <summary>
	/// Offset of the result effect from the label sprite's local position.
	/// </summary>
	private const int EFFECT_ADD_POS_X = 150;
	private const int EFFECT_ADD_POS_Y = -100;
	/// <summary>
	/// Effect id used when the progress data gives zero or a negative id.
	/// </summary>
	private const int DEFAULT_EFFECT = 713;

	[SerializeField] private UIPanel m_MapPanel = null;
	[SerializeField] private GameObject m_MaskObj = null;
	[SerializeField] private GameObject m_WindowObj = null;
	[SerializeField] private UISprite m_SpriteBG = null;

	[SerializeField] private GameObject m_MapObj = null;
	[SerializeField] private UITexture m_MapTexture = null;
	[SerializeField] private UIPanel m_ScrollPanel = null;
	[SerializeField] private UIScrollView m_ScrollView = null;
	[SerializeField] private GameObject m_LabelObject = null;
	[SerializeField] private UISprite m_LabelSprite = null;
	[SerializeField] private UILabel m_MapAreaLabel = null;
	[SerializeField] private UISprite m_MaskSprite = null;
	[SerializeField] private UISprite m_FrameSprite = null;
	[SerializeField] private UISprite m_IconSprite = null;

	[SerializeField] private GameObject m_CloseButton = null;
	[SerializeField] private GameObject m_OkButton = null;
	System.Action m_OnClose = null;
	System.Action m_OnComplete = null;
	private EffectController m_ResultEffect = null;
	private InfiniteTopModel.InfiniteProgress m_DungeonProgress = null;
	private AssetsModel m_Assets = null;

	/// <summary>
	/// Uses the same id fallback as OpenImp, so the effect preloaded here is the one that Create
	/// later asks for.
	/// </summary>
	public List<string> GetPreLoadPath(InfiniteTopModel.InfiniteProgress param)
	{
		List<string> pathList = new List<string>();

		// エフェクトを保持しておく
		pathList.Add(AssetModel.Effect.GetAssetPath(GetResultEffectId(param)));
		return pathList;
	}

	private static int GetResultEffectId(InfiniteTopModel.InfiniteProgress param)
	{
		// Example: resultEffect 0 or -5 gives 713, and 25 gives 25.
		return (param.resultEffect <= 0) ? DEFAULT_EFFECT : param.resultEffect;
	}

	/** 
	 * @breaf	ダンジョン背景画像(Texture)
	 * @param	path	ファイル名
	 * @return	"パス/ファイル名.拡張子"
	 */
	private string GetDungeonBGImage(string path = "image_infiniteDungeon_meisei")
	{
		// Null or empty names give an empty string rather than a path. The default name applies
		// only when the argument is omitted.
		if (string.IsNullOrEmpty(path))
		{
			return string.Empty;
		}
		// Example: "abc" becomes "OutGame/Dungeon/Textures/abc.png". The same string is both
		// requested for loading and used as the key into m_Assets.results, so both uses must build
		// it identically.
		return string.Format("OutGame/Dungeon/Textures/{0}.png", path);
	}

	/** 
	 * @breaf	ダンジョン背景画像(Atlas)
	 * @param	path	ファイル名
	 * @return	"パス/ファイル名.拡張子"
	 */
	private string GetAtlasPath(string path)
	{
		if (string.IsNullOrEmpty(path))
		{
			return string.Empty;
		}
		return string.Format("OutGame/Dungeon/Atlas/{0}.prefab", path);
	}

	/// <summary>
	/// 初期座標かどうか
	/// </summary>
	/// <param name="nowPos"></param>
	/// <returns></returns>
	private bool IsStartArea(int nowPos)
	{
		// A start position of exactly zero counts as the start area, and any other value counts as
		// scrolled in.
		return (nowPos == 0) ? true : false;
	}

	/// <summary>
	/// マスク画像の表示/非表示
	/// </summary>
	/// <param name="maskFlagNum"></param>
	private bool IsMaskInvalid(int maskFlagNum)
	{
		// Only the value 1 hides the mask. Every other value leaves it as the prefab set it.
		return (maskFlagNum == 1) ? true : false;
	}

	/// <summary>
	/// 見出し名表示
	/// </summary>
	/// <param name="text"></param>
	private void SetUpdateAreaTitle(string text)
	{
		if (m_MapAreaLabel != null) m_MapAreaLabel.text = text;
	}

	/// <summary>
	/// Start method
	/// </summary>
	public void Awake()
	{
		// デザイン調整用対応
		if (m_WindowObj == null)
		{
			Transform trans = this.gameObject.transform;
			// Falls back to the child named "BGParts" when the field is unassigned. This must
			// happen before Init, which dereferences m_WindowObj.
			m_WindowObj = trans.FindChild("BGParts").gameObject;
		}

		Init();
	}

	/// <summary>
	/// 破棄時の後処理
	/// </summary>
	public void OnDestroy()
	{
		// エフェクト削除
		if (Singleton<EffectManager>.IsValid() && m_ResultEffect != null)
		{
			// The effect is destroyed before the assets are unloaded.
			Singleton<EffectManager>.I.Destroy(m_ResultEffect, true);
			m_ResultEffect = null;
		}

		if (m_Assets != null && Singleton<ResourceManager>.IsValid())
		{
			foreach (string key in m_Assets.results.Keys)
			{
				// Unloads each loaded key with this component as owner, matching the owner passed
				// to LoadAsync.
				Singleton<ResourceManager>.I.Unload(key, this);
			}
			m_Assets = null;
		}

		// Clearing the callbacks drops the references to the caller's delegates.
		m_OnClose = null;
		m_OnComplete = null;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Init()
	{
		// OKボタン・Closeボタン
		if ((m_CloseButton != null) && (m_CloseButton.activeSelf)) m_CloseButton.SetActive(false);
		if ((m_OkButton != null) && (m_OkButton.activeSelf)) m_OkButton.SetActive(false);

		// The mask and window stay hidden until Open or OpenOutGame activates them.
		m_MaskObj.SetActive(false);
		m_WindowObj.SetActive(false);
	}

	/// <summary>
	/// 非同期ロード
	/// </summary>
	/// <returns></returns>
	private IEnumerator ProgressAssetLoadAsync()
	{
		// Both paths depend on m_DungeonProgress, so it must be set before this runs.
		var paths = new List<string>();
		// マップに使うの
		paths.Add(GetDungeonBGImage(m_DungeonProgress.mapImagePath));
		// アニメーションフレーム
		paths.Add(GetAtlasPath(m_DungeonProgress.atlasPath));

		// ロード処理
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (res) =>
		{
			// LoadProcess reads m_Assets only after this coroutine finishes, so it relies on this
			// callback having run by then.
			m_Assets = res;
		}, true, false, true, false));
	}

	/// <summary>
	/// アセットデータのロード
	/// </summary>
	/// <returns></returns>
	private IEnumerator LoadProcess()
	{
		yield return StartCoroutine(ProgressAssetLoadAsync());

		// map画像の読み込み
		m_MapTexture.mainTexture = m_Assets.results[GetDungeonBGImage(m_DungeonProgress.mapImagePath)].asset as Texture;
		// animationFrame画像の読み込み
		GameObject animGameObj = m_Assets.results[GetAtlasPath(m_DungeonProgress.atlasPath)].asset as GameObject;
		// If the prefab has no UIAtlas, the five sprites keep their prefab atlas and sprite names.
		UIAtlas atlasBase = animGameObj.GetComponent<UIAtlas>();
		if (atlasBase != null)
		{
			m_SpriteBG.atlas = atlasBase;
			m_SpriteBG.spriteName = m_DungeonProgress.mapBaseBg;

			m_LabelSprite.atlas = atlasBase;
			m_LabelSprite.spriteName = m_DungeonProgress.mapLabelSprite;

			m_IconSprite.atlas = atlasBase;
			m_IconSprite.spriteName = m_DungeonProgress.mapIcon;

			m_MaskSprite.atlas = atlasBase;
			m_MaskSprite.spriteName = m_DungeonProgress.mapMaskImage;

			m_FrameSprite.atlas = atlasBase;
			m_FrameSprite.spriteName = m_DungeonProgress.mapFrameImage;
		}

		yield return null;
	}

	/// <summary>
	/// BG画像の再設定(原因：Prefab側で登録されているTextureデータの拡縮実行しても反映されないため)
	/// </summary>
	/// <param name="nowPosY"></param>
	private void SetMapImageData(float nowPosY)
	{
		// The texture is resized first because SetMapPosition divides by the new
		// m_MapTexture.height.
		SetMainMapBGData();
		SetMapPosition(nowPosY);
	}

	private void SetMainMapBGData()
	{
		if (m_MapTexture.mainTexture == null)
		{
			return;
		}

		// アスペクト比から手動計算することでテクスチャサイズとマップサイズの違いを吸収させる
		m_MapTexture.width = (int)m_ScrollPanel.width;
		float aspect = m_MapTexture.mainTexture.height / (float)m_MapTexture.mainTexture.width;
		m_MapTexture.height = (int)(m_ScrollPanel.width * aspect);
	}

	/// <summary>
	/// マップの座標位置変更
	/// </summary>
	/// <param name="_y"></param>
	private void SetMapPosition(float _y)
	{
		if (m_MapObj == null || m_ScrollPanel == null || m_MapTexture == null) return;

		// マップのサイズに合わせて正確な位置を計算する
		float posY = _y / m_MapTexture.height;
		// Converts a pixel offset into a vertical drag fraction. Example: _y 320 with height 1280
		// gives 0.25.
		m_ScrollView.SetDragAmount(0, posY, false);
	}

	/// <summary>
	/// 文字画像の座標位置変更
	/// </summary>
	/// <param name="_x"></param>
	/// <param name="_y"></param>
	private void SetLabelImagePosition(int _x, int _y)
	{
		if (m_LabelObject == null)
		{
			return;
		}

		m_LabelObject.transform.localPosition = new Vector3(_x, _y, 0);
	}

	/// <summary>
	/// アイコン画像の座標位置変更
	/// </summary>
	/// <param name="_x"></param>
	/// <param name="_y"></param>
	private void SetIconImagePosition(int _x, int _y)
	{
		if (m_IconSprite == null)
		{
			return;
		}

		m_IconSprite.gameObject.transform.localPosition = new Vector3(_x, _y, 0);
	}

	/// <summary>
	/// ダンジョン進捗
	/// </summary>
	/// <param name="param"></param>
	public void Open(InfiniteTopModel.InfiniteProgress param, System.Action onClose)
	{
		// Must be stored before OpenImp starts, because every step there reads it.
		m_DungeonProgress = param;

		SetIngamePanel();

		StartCoroutine(OpenImp(onClose));
	}

	/// <summary>
	/// 表示モード(InGame)にて表示するときのセットアップ
	/// </summary>
	private void SetIngamePanel()
	{
		// OG側で出ているUIの描画順序に関して、変更しているがOuterventureとAnimationFrame以外表示されてこないので、下記対応とする
		if (m_MapPanel == null)
		{
			return;
		}

		// The map panel draws from queue 2000 and this object's panel from 1000, so the map
		// content renders after the root panel.
		m_MapPanel.renderQueue = UIPanel.RenderQueue.StartAt;
		m_MapPanel.startingRenderQueue = 2000;

		UIPanel panel = this.gameObject.GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.renderQueue = UIPanel.RenderQueue.StartAt;
			panel.startingRenderQueue = 1000;
		}
	}

	/// <summary>
	///ダンジョン進捗を表示
	/// </summary>
	private IEnumerator OpenImp(System.Action onClose)
	{
		m_OnClose = onClose;

		// One WaitForEndOfFrame instance is reused by every polling loop below.
		var Wait = new WaitForEndOfFrame();
		yield return StartCoroutine(LoadProcess());

		// Counter for tween completion. It is raised before each tween, lowered in that tween's
		// oncomplete, and each while loop yields until it reaches zero.
		int iTweenWait = 0;

		// 開始前の状態設定
		m_LabelObject.SetActive(false);
		// The window and OK button are offset from where they are now, not set to fixed values, so
		// the starting layout feeds into these positions.
		m_WindowObj.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		m_WindowObj.transform.localPosition += new Vector3(0f, 80f, 0f);
		m_OkButton.transform.localPosition -= new Vector3(0f, 120f, 0f);

		// 表示背景を右側から登場
		iTweenWait++;
		m_MaskObj.gameObject.SetActive(true);
		m_WindowObj.gameObject.SetActive(true);

		// 画像・マップとラベルの位置設定
		SetMapImageData(m_DungeonProgress.startPosY);
		SetUpdateAreaTitle(m_DungeonProgress.mapName);
		SetLabelImagePosition(m_DungeonProgress.labelPosX, m_DungeonProgress.labelPosY);
		SetIconImagePosition(m_DungeonProgress.charaIconPosX, m_DungeonProgress.charaIconPosY);

		if (IsStartArea(m_DungeonProgress.startPosY) == false)
		{
			m_MaskSprite.height = MASK_POSITION_UPDATE;
		}

		// マスク表示/非表示
		if (IsMaskInvalid(m_DungeonProgress.maskInvalid))
		{
			m_MaskSprite.gameObject.SetActive(false);
		}

		// MoveFrom places the window 1280 units to the right and tweens it back. The oncomplete
		// handler then snaps it to the exact stored position.
		Vector3 posStart = m_WindowObj.transform.localPosition + Vector3.right * 1280f;
		Vector3 posEnd = m_WindowObj.transform.localPosition;
		iTween.MoveFrom(m_WindowObj, iTween.Hash(
				"position", posStart,
				"time", 0.5f,
				"delay", 0f,
				"islocal", true,
				"easetype", iTween.EaseType.easeInSine,
				"oncomplete", (System.Action<Vector3>)((v) =>
				{
					m_WindowObj.transform.localPosition = posEnd;
					iTweenWait--;
				})
			)
		);

		while (iTweenWait > 0)
		{
			yield return Wait;
		}

		// スクロールさせる速さを設定
		iTweenWait = 1;
		// Pixel positions become drag fractions. Example: startPosY 0 and endPosY 640 on a
		// 1280-high map scroll from 0 to 0.5 over 3 seconds.
		float start = (float)m_DungeonProgress.startPosY / m_MapTexture.height;
		float end = (float)m_DungeonProgress.endPosY / m_MapTexture.height;
		// iTween calls OnUpdateScroll by name with each interpolated value, so that method must
		// stay public under that name.
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", start,
			"to", end,
			"time", 3.0f,
			"delay", 0f,
			"easeType", iTween.EaseType.easeInOutQuart,
			"loopType", iTween.LoopType.none,
			"onupdate", "OnUpdateScroll",
			"onupdatetarget", this.gameObject,
			"oncomplete", (System.Action<Vector3>)((v) =>
			{
				iTweenWait--;
			})
			)
		);

		while (iTweenWait > 0)
		{
			yield return Wait;
		}

		// ラベル拡大・終了時にOkボタン表示
		iTweenWait = 1;
		m_LabelObject.SetActive(true);
		// The label starts at five times its size and shrinks to normal over 0.25 seconds.
		m_LabelObject.transform.localScale = Vector3.one * 5f;
		iTween.ScaleTo(m_LabelObject, iTween.Hash(
			"scale", Vector3.one,
			"time", 0.25f,
			"islocal", true,
			"easetype", iTween.EaseType.linear,
			"oncomplete", (System.Action<Vector3>)((v) =>
			{
				iTweenWait--;
			})
			)
		);

		while (iTweenWait > 0)
		{
			yield return Wait;
		}

		// エフェクト込みで再生
		if (m_ResultEffect != null)
		{
			// Any earlier effect is destroyed so that only one exists at a time.
			Singleton<EffectManager>.I.Destroy(m_ResultEffect, true);
			m_ResultEffect = null;
		}

		// ランク演出エフェクトの取得
		m_ResultEffect = Singleton<EffectManager>.I.Create(GetResultEffectId(m_DungeonProgress));

		if (m_ResultEffect != null)
		{
			// サイズ、座標を設定する
			m_ResultEffect.Parent = m_LabelSprite.gameObject.transform;
			m_ResultEffect.LocalScale = Vector3.one;
			var pos = m_LabelSprite.gameObject.transform.localPosition;
			pos.x += EFFECT_ADD_POS_X;
			pos.y += EFFECT_ADD_POS_Y;
			m_ResultEffect.LocalPosition = pos;
		}

		// A 0.7 second pause after the effect starts, before the OK button appears.
		yield return new WaitForSeconds(0.7f);

		// OKボタンを表示させる
		if ((m_OkButton != null) && (!m_OkButton.activeSelf)) m_OkButton.SetActive(true);
	}

	/// <summary>
	/// 更新スクロール位置
	/// </summary>
	/// <param name="now"></param>
	public void OnUpdateScroll(float now)
	{
		// スクロール
		if (m_ScrollView != null)
		{
			// now is the 0–1 fraction that ValueTo produces, applied directly as the vertical drag
			// amount.
			m_ScrollView.SetDragAmount(0, now, false);
		}
	}

	/// <summary>
	/// アウトゲーム側で表示するときの表示(暫定対応 2014/11/19)
	/// </summary>
	/// <returns></returns>
	public IEnumerator OpenOutGame(InfiniteTopModel.InfiniteProgress param, System.Action onComplete, System.Action onClose)
	{
		// Unlike Open, this skips the slide, scroll, label scaling and result effect. The caller
		// must run it as a coroutine to get the completion callback.
		m_DungeonProgress = param;
		m_OnClose = onClose;
		m_OnComplete = onComplete;

		yield return StartCoroutine(LoadProcess());

		if (m_WindowObj != null && m_MaskObj != null)
		{
			m_WindowObj.SetActive(true);
			m_MaskObj.SetActive(true);
		}

		// アウトゲーム側で表示する場合、全部の位置が同じにするので、変更
		SetMapImageData(m_DungeonProgress.startPosY);
		SetLabelImagePosition(m_DungeonProgress.labelPosX, m_DungeonProgress.labelPosY);
		SetIconImagePosition(m_DungeonProgress.charaIconPosX, m_DungeonProgress.charaIconPosY);

		if (IsStartArea(m_DungeonProgress.startPosY) == false)
		{
			m_MaskSprite.height = MASK_POSITION_UPDATE;
		}

		// マスク表示/非表示
		if (IsMaskInvalid(m_DungeonProgress.maskInvalid))
		{
			m_MaskSprite.gameObject.SetActive(false);
		}

		// The out-game view offers the Close button, while the animated view offers OK.
		if ((m_CloseButton != null) && (!m_CloseButton.activeSelf)) m_CloseButton.SetActive(true);
		SetUpdateAreaTitle(m_DungeonProgress.mapName);

		// onComplete fires only after loading and layout are finished.
		if (m_OnComplete != null)
		{
			m_OnComplete();
		}
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	private void Close()
	{
		// Close only invokes the stored callback and leaves hiding or destroying this object to
		// the caller.
		if (m_OnClose != null)
		{
			m_OnClose();
		}
	}

	/// <summary>
	/// ボタン(共通)
	/// </summary>
	/// <param name="buttonObj"></param>
	private void OnButton(GameObject buttonObj)
	{
		// Both button names lead to Close, and any other name is ignored.
		switch (buttonObj.name)
		{
			case "Button Close":
				Close();
				break;
			case "Button OK":
				Close();
				break;
		}
	}
}
