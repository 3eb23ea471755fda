/*
 * Fades the screen to and from a color with a full-screen UI texture, and runs a cross-fade that
 * slides a captured screen image away. Each fade drives an iTween value tween on this object. That
 * tween sends onupdate, onstart and oncomplete messages to the handler methods here. Start takes
 * the fade plane and collider from UIManager's common UI once UIManager is valid. Until then,
 * fades tint the camera backgrounds and keep the color in reserveColor. A cross-fade expects
 * CaptureCrossFade, then EnableCrossFadePlane, then CrossFadeIn.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 画面の色を徐々に変化させるクラス
/// </summary>
public class TransitionManager : Singleton<TransitionManager>
{
	/// <summary>
	/// Parameters for one transition. ColorOut and ColorIn rescale its time in place. The same
	/// instance is handed back to the start and complete handlers.
	/// </summary>
	public class TransitionInfo
	{
		public Color             color      = Color.black;       // フェードで使う色
		public float             delay      = 0.0f;              // フェードの遅延
		public float             time       = 1.0f;              // フェードに使う時間
		public System.Action     onStart    = null;              // 始動の処理（null）
		public System.Action     onComplete = null;              // 完了後の処理（null）
		public bool              isShowHint = false;             // ヒント表示の有無（デフォで非表示）
	}

	

	/// <summary>
	/// True from CrossFadeIn until OnCompleteCrossFade runs.
	/// </summary>
	public bool IsCrossFading { get; private set; }
	/// <summary>
	/// Set when a color fade starts and cleared in OnCompleteColor.
	/// </summary>
	public bool IsBusy { get; private set; }

	/// <summary>
	/// Tells OnUpdateColor and OnCompleteColor whether the current fade goes toward the color
	/// (true) or away from it. CrossFadeIn also clears it.
	/// </summary>
	private bool _isOut = false;
	
	[SerializeField]
	private UnityEngine.Camera _screenBackCamera = null; // スクリーンバックキャプチャー用カメラ
	public Camera ScreenBackCamera
	{
		set { _screenBackCamera = value; }
	}

	private UIPanel  panel       = null;   // UIPanelのハンドル
	private UITexture fadePlane   = null;  // 画面色を覆う為の板のハンドル
	private Collider fadeCollider = null;  // フェードトランジション中のタッチバグ防止にする
	
	public  UITexture crossFadePlane = null; // クロスフェード用板のハンドル
	
	/// <summary>
	/// Panel size plus 10 pixels. It is read once in Start and applied to both planes every Update.
	/// </summary>
	private int panelWidth  = 0;   // UIPanelの幅
	private int panelHeight = 0;   // UIPanelの高さ
	
	/// <summary>
	/// Records that a fade started before fadePlane existed, so Start can show the plane with
	/// reserveColor.
	/// </summary>
	private bool  isReserveVisible = false;
	private Color reserveColor     = new Color(0f, 0f, 0f, 1f);
	/// <summary>
	/// Set through the Color overload of ColorOut. It makes the fade-out end at the color's own
	/// alpha instead of 1. Because it is instance state, it stays in effect until a fade-out
	/// completes.
	/// </summary>
	private bool m_fadeAlphaFromColor;

	/// <summary>
	/// One-shot callbacks. OnCompleteColor clears each one before invoking it, so a callback can
	/// register a new one without it running in the same completion.
	/// </summary>
	public System.Action m_OnInComplete;
	public System.Action m_OnOutComplete;

	/// <summary>
	/// Awake
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		// 初期化
		Setup();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Setup()
	{
	}

	/// <summary>
	/// 開始処理
	/// </summary>
	private IEnumerator Start()
	{
		// Waits frame by frame until UIManager exists. Fades requested meanwhile see a null
		// fadePlane.
		while (!Singleton<UIManager>.IsValid())
		{
			yield return new WaitForEndOfFrame();
		}
		
		this.panel = Singleton<UIManager>.I.CommonUI.GetComponent<UIPanel>();
		
		panelWidth  = (int)this.panel.width  + 10;
		panelHeight = (int)this.panel.height + 10;
		
		this.fadePlane = Singleton<UIManager>.I.CommonUI.FadeTexture;
		
		// fadePlaneがNullならReserveが設定されている
		if (this.isReserveVisible)
		{
			// Applies the fade state reserved before the plane existed. The plane stays visible
			// only if the reserved alpha is above zero.
			this.fadePlane.gameObject.SetActive(true);
			this.isReserveVisible = false;
			this.fadePlane.color  = this.reserveColor;
			this.fadePlane.gameObject.SetActive(this.fadePlane.color.a > 0f);
		}
		
		this.fadeCollider = Singleton<UIManager>.I.CommonUI.FadeCollider;
	}

	/// <summary>
	/// フェードアウト開始
	/// </summary>
	public void ColorOut(TransitionInfo info)
	{
		// Stops any tween on this object so that only the new fade drives OnUpdateColor.
		iTween.Stop(this.gameObject);
		IsBusy = true;
		_isOut = true;

		float begin;

		if (fadePlane != null)
		{
			begin = this.fadePlane.color.a;
		}
		else
		{
			begin = 0f;
		}
		
		// Scales the duration by the alpha still to cover. Starting from alpha 0.25, a time of 2
		// gives 1.5 seconds. From full alpha it gives zero, which the next line clamps.
		info.time *= (1f - begin);
		// 最低0時間で済まない様に
		info.time = Mathf.Max(info.time, 0.001f);

		float target_value = 1f;
		if (m_fadeAlphaFromColor)
		{
			target_value = info.color.a;
		}
		
		// 色の濃さの数値を動かす指示（ValueTo）の作成とキック
		Hashtable hash = iTween.Hash(
			"name",       "ColorOut",
			"from",       begin,
			"to",         target_value,
			"delay",      info.delay,
			"time",       info.time,
			"onupdate",   "OnUpdateColor"
		);
		// iTween calls these named methods on this object and passes info as their argument.
		hash.Add("onstart",       "OnStartColorWithCallBack");
		hash.Add("onstartparams", info);
		hash.Add("oncomplete",       "OnCompleteColorWithCallBack");
		hash.Add("oncompleteparams", info);
		iTween.ValueTo(this.gameObject, hash);

		if (this.fadePlane != null)
		{
			// Applies the target color at the starting alpha right away, so the tween only has to
			// move alpha.
			this.fadePlane.color = new Color(info.color.r, info.color.g, info.color.b, begin);
			this.fadePlane.gameObject.SetActive(fadePlane.color.a > 0f);
		}
		else
		{
			// Without the plane, the color is reserved for Start and also painted on the 3D and 2D
			// camera backgrounds.
			this.reserveColor = new Color(info.color.r, info.color.g, info.color.b, begin);
			if (CameraManager.IsValid())
			{
				if (Singleton<CameraManager>.I.root3D != null)
				{
					Singleton<CameraManager>.I.root3D.camera.backgroundColor = this.reserveColor;
				}
				if (Singleton<CameraManager>.I.root2D != null)
				{
					Singleton<CameraManager>.I.root2D.camera.backgroundColor = this.reserveColor;
				}
			}
		}
	}

	/// <summary>
	/// フェードアウト開始（指定の透明度を上塗りする
	/// </summary>
	public void ColorOut(Color color, float delay, float time, System.Action on_start_colorout = null, System.Action on_complete_colorout = null, bool fadeAlphaFromColor = false)
	{
		m_fadeAlphaFromColor = fadeAlphaFromColor;
		TransitionInfo info = new TransitionInfo();
		info.color      = color;
		info.delay      = delay;
		info.time       = time;
		info.onStart    = on_start_colorout;
		info.onComplete = on_complete_colorout;

		this.ColorOut(info);
	}

	/// <summary>
	/// フェードアウト開始時の処理
	/// </summary>
	private void OnStartColor(TransitionInfo info)
	{
		// Shows the plane once the delay ends. If the plane doesn't exist yet, Start shows it
		// later.
		if (this.fadePlane != null)
		{
			this.fadePlane.gameObject.SetActive(true);
		}
		else
		{
			this.isReserveVisible = true;
		}
	}
	
	/// <summary>
	/// OnStartColor必要な処理が増えたのでコールバックを作成する
	/// </summary>
	private void OnStartColorWithCallBack(TransitionInfo info)
	{
		OnStartColor(info);
		
		if (info.onStart != null)
		{
			info.onStart();
		}
	}

	/// <summary>
	/// フェードアウト中の更新処理
	/// </summary>
	private void OnUpdateColor(float value)
	{
		// 色の更新（色の濃さの数値 / １～０で動く
		if (this.fadePlane != null)
		{
			// value runs from the tween's start alpha to its target. Only alpha changes, and the
			// plane is hidden whenever alpha reaches zero.
			Color color = this.fadePlane.color;
			this.fadePlane.color = new Color(color.r, color.g, color.b, value);
			this.fadePlane.gameObject.SetActive(this.fadePlane.color.a > 0f);
		}
		
		// フェードアウト最中ならタッチを無効にする
		if (this.fadeCollider != null)
		{
			// The touch-blocking collider is on only during fade-outs. During a fade-in, input
			// passes even while the screen is still covered.
			this.fadeCollider.enabled = this._isOut;
		}
	}

	/// <summary>
	/// フェードアウト完了時の処理
	/// </summary>
	private void OnCompleteColor(TransitionInfo info)
	{
		float alpha = 0.0f;
		
		IsBusy = false;
		
		// Snaps alpha to the end value: 1, or the color's own alpha, after a fade-out, and 0 after
		// a fade-in.
		if (this._isOut)
		{
			alpha = 1.0f;
			if (m_fadeAlphaFromColor)
			{
				alpha = info.color.a;
				m_fadeAlphaFromColor = false;
			}

			System.Action on_complete = m_OnOutComplete;
			m_OnOutComplete = null;
			
			if (on_complete != null)
			{
				on_complete();
			}
		}
		else
		{
			alpha = 0.0f;
			
			System.Action on_complete = m_OnInComplete;
			m_OnInComplete = null;

			if (on_complete != null)
			{
				on_complete();
			}
		}
		
		// Hint visibility follows info.isShowHint, which every overload here leaves false.
		Singleton<UIManager>.I.CommonUI.ShowHintWindow(info.isShowHint);
		
		// 色の更新
		// ここで再度変更をかける。理由はOnUpdateでvalueが切れて変になることがあるため。
		// またvalueで＝0にしても中途半端に残る事があるため。
		if (this.fadePlane != null)
		{
			Color color = this.fadePlane.color;
			if (this.fadePlane != null)
			{
				this.fadePlane.color = new Color(color.r, color.g, color.b, alpha);
				this.fadePlane.Update();
				this.fadePlane.gameObject.SetActive(this.fadePlane.color.a > 0f);
			}
		}
	}
	
	/// <summary>
	/// OnCompleteColor必要な処理が増えたのでコールバックを作成する
	/// </summary>
	private void OnCompleteColorWithCallBack(TransitionInfo info)
	{
		// Internal state and the m_On…Complete callbacks are settled before info.onComplete runs,
		// so that callback can start another fade.
		OnCompleteColor(info);
		
		if (info.onComplete != null)
		{
			info.onComplete();
		}
	}
	
	/// <summary>
	/// フェードイン開始
	/// </summary>
	public void ColorIn(TransitionInfo info)
	{
		iTween.Stop(this.gameObject);
		IsBusy = true;
		_isOut = false;

		Hashtable hash = null;
		float     begin;

		if (fadePlane != null)
		{
			begin = this.fadePlane.color.a;
		}
		else
		{
			// Without the plane, the fade-in assumes a fully covered screen.
			begin = 1.0f;
		}
		
		// The duration shrinks with the alpha left to remove. From alpha 0.5, a 2-second fade-in
		// takes 1 second.
		info.time *= begin;
		info.time = Mathf.Max(info.time, 0.001f);

		// Update処理で始動する内容を設定する
		hash = iTween.Hash(
			"name",       "ColorIn",
			"from",       begin,
			"to",         0.0f,
			"time",       info.time,
			"onupdate",   "OnUpdateColor",
			"ignoretimescale", true
		);
		// Unlike the fade-out, the fade-in ignores the time scale. A delay is added only when it
		// is nonzero.
		if (info.delay != 0.0f)
		{
			hash.Add("delay", info.delay);
		}
		hash.Add("onstart",       "OnStartColorWithCallBack");
		hash.Add("onstartparams", info);

		hash.Add("oncomplete",       "OnCompleteColorWithCallBack");
		hash.Add("oncompleteparams", info);
		iTween.ValueTo(this.gameObject, hash);
		
		// fadePlaneがnullならReservとして保持
		if (this.fadePlane != null)
		{
			this.fadePlane.color = new Color(info.color.r, info.color.g, info.color.b, begin);
			this.fadePlane.gameObject.SetActive(fadePlane.color.a > 0f);
		}
		else
		{
			this.reserveColor = new Color(info.color.r, info.color.g, info.color.b, begin);
			if (CameraManager.IsValid())
			{
				if (Singleton<CameraManager>.I.root3D != null)
				{
					Singleton<CameraManager>.I.root3D.camera.backgroundColor = this.reserveColor;
				}
				if (Singleton<CameraManager>.I.root2D != null)
				{
					Singleton<CameraManager>.I.root2D.camera.backgroundColor = this.reserveColor;
				}
			}
		}
		
		// The hint window is hidden as soon as a fade-in starts.
		Singleton<UIManager>.I.CommonUI.ShowHintWindow(false);
	}

	/// <summary>
	/// ColorIn処理（透明になりつつ上塗りの色を無くしていくタイプのフェードイン開始用
	/// </summary>
	public void ColorIn(Color color, float delay, float time, System.Action on_start_colorin = null, System.Action on_complete_colorin = null)
	{
		TransitionInfo info = new TransitionInfo();
		info.color      = color;
		info.delay      = delay;
		info.time       = time;
		info.onStart    = on_start_colorin;
		info.onComplete = on_complete_colorin;

		this.ColorIn(info);
	}
	
	/// <summary>
	/// FadeOut処理（黒）
	/// </summary>
	public void FadeOut(float delay, float time, System.Action on_start_fadeout = null, System.Action on_complete_fadeout = null)
	{
		ColorOut(Color.black, delay, time, on_start_fadeout, on_complete_fadeout);
	}
	
	/// <summary>
	/// FadeIn処理（黒）
	/// </summary>
	public void FadeIn(float delay, float time, System.Action on_start_fadein = null, System.Action on_complete_fadein = null)
	{
		ColorIn(Color.black, delay, time, on_start_fadein, on_complete_fadein);
	}

	/// <summary>
	/// フェードイン＆フェードアウト処理
	/// </summary>
	public void FadeInAndOut(float delay, float time, Action on_fade)
	{
		// Each half gets time/2, so a time of 1 gives 0.5 seconds each. The fade-in starts from
		// the fade-out's complete callback. on_fade runs as the fade-in starts, while the screen
		// is still fully covered.
		this.FadeOut(delay, time / 2.0f, null, () =>
		{
			this.FadeIn(0.0f, time / 2.0f, () =>
			{
				if (on_fade != null)
				{
					on_fade();
				}
			}, null);
		});
	}

	/// <summary>
	/// カメラのスクリーンキャプチャー
	/// </summary>
	public void CaptureCrossFade()
	{
		// Stops a running cross-fade before reusing the capture camera. _screenBackCamera and
		// CameraManager's root3D must both be set.
		iTween.StopByName(this.gameObject, "CrossFadeIn");
		
		_screenBackCamera.gameObject.SetActive(true);
		
		// カメラのバックグラウンドカラー更新
		_screenBackCamera.backgroundColor = Singleton<CameraManager>.I.root3D.backgroundColor;
		
		// OnCaptured assigns the render texture before its first yield, so targetTexture is set
		// when this call returns. The camera is switched off again one frame later.
		StartCoroutine("OnCaptured");
	}
	
	/// <summary>
	/// スクリーンキャプチャーの移動方向指定＆表示してみる
	/// </summary>
	public void EnableCrossFadePlane(Vector3 direction)
	{
		// Prefers the in-game UI's cross-fade plane when one exists. Otherwise the assigned field
		// is kept.
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.InGameUI != null)
		{
			this.crossFadePlane = Singleton<InGameManager>.I.InGameUI.crossfade;
		}
		
		if (this.crossFadePlane != null)
		{
			this.crossFadePlane.transform.localRotation = Quaternion.identity;
			this.crossFadePlane.gameObject.SetActive(true);
			// Shows the texture captured by CaptureCrossFade, so that call must come first.
			this.crossFadePlane.mainTexture = this._screenBackCamera.targetTexture;
			this.crossFadePlane.color  = Color.white;
		}

		// Resets the slide to 0 and sets its direction before CrossFadeIn animates it.
		this.SetCrossfadeRate(0f);
		this.SetCrossfadeDirection(direction);
	}

	/// <summary>
	/// CrossFade処理
	/// </summary>
	public void CrossFadeIn(TransitionInfo info)
	{
		_isOut = false;
		IsCrossFading = true;
		// Animates _MoveRate from 0 to 1 with ease-in. Unlike the color fades, it neither stops
		// other tweens nor touches IsBusy.
		Hashtable hash = iTween.Hash(
			"name",       "CrossFadeIn",
			"from",       0.0f,
			"to",         1.0f,
			"delay",      info.delay,
			"time",       info.time,
			"easetype",   iTween.EaseType.easeInQuad,
			"onupdate",   "OnUpdateCrossFade"
		);
		hash.Add("onstart",       "OnStartCrossFade");
		hash.Add("onstartparams", info);

		hash.Add("oncomplete",       "OnCompleteCrossFade");
		hash.Add("oncompleteparams", info);
		iTween.ValueTo(this.gameObject, hash);
	}
	
	public void CrossFadeIn(float delay, float time, System.Action on_start_crossfadein = null, System.Action on_complete_crossfadein = null)
	{
		TransitionInfo info = new TransitionInfo();
		info.color      = Color.white;
		info.delay      = delay;
		info.time       = time;
		info.onStart    = on_start_crossfadein;
		info.onComplete = on_complete_crossfadein;

		this.CrossFadeIn(info);
	}

	/// <summary>
	/// スクリーンキャプチャーのスクロール処理用に表示モードに移行を行う
	/// </summary>
	private void OnStartCrossFade(TransitionInfo info)
	{
		if (this.crossFadePlane != null)
		{
			this.crossFadePlane.gameObject.SetActive(true);
		}
		
		if (info != null && info.onStart != null)
		{
			info.onStart();
		}
	}
	
	private void OnUpdateCrossFade(float value)
	{
		SetCrossfadeRate(value);
	}
	
	private void SetCrossfadeRate(float value)
	{
		if (this.crossFadePlane != null)
		{
			// Writes the value to the draw call's material copy, when one exists, as well as to
			// the widget's material.
			if (this.crossFadePlane.drawCall != null)
			{
				this.crossFadePlane.drawCall.dynamicMaterial.SetFloat("_MoveRate", value);
			}
			
			this.crossFadePlane.material.SetFloat("_MoveRate", value);
		}
	}
	
	private void SetCrossfadeDirection(Vector3 dir)
	{
		if (this.crossFadePlane != null)
		{
			// Converts the world direction to camera space with the 3D camera's view matrix. The
			// Vector3 becomes a Vector4 with w = 0, so only rotation applies.
			dir = Singleton<CameraManager>.I.root3D.worldToCameraMatrix * dir;
			
			if (this.crossFadePlane.drawCall != null)
			{
				this.crossFadePlane.drawCall.dynamicMaterial.SetVector("_Direction", new Vector4(dir.x, dir.y, dir.z, 0));
			}
			
			this.crossFadePlane.material.SetVector("_Direction", new Vector4(dir.x, dir.y, dir.z, 0));
		}
	}
	
	/// <summary>
	/// クロスフェードイン完了時の処理
	/// </summary>
	private void OnCompleteCrossFade(TransitionInfo info)
	{
		IsCrossFading = false;

		if (this.crossFadePlane != null)
		{
			if (this.crossFadePlane.mainTexture != null)
			{
				// Returns the capture to Unity's temporary texture pool and detaches it from the
				// camera and the plane, so the next capture gets a new texture.
				RenderTexture.ReleaseTemporary(this.crossFadePlane.mainTexture as RenderTexture);
				if (this._screenBackCamera != null)
				{
					this._screenBackCamera.targetTexture = null;
				}
				
				this.crossFadePlane.mainTexture = null;
			}
			
			this.crossFadePlane.gameObject.SetActive(false);
		}

		if (info != null && info.onComplete != null)
		{
			info.onComplete();
		}
	}

	/// <summary>
	/// FadeOut終了コールバック
	/// </summary>
	private void OnCompleteFadeOut()
	{
		// カメラを止める
		this.camera.enabled = false;
		
		// RenderTextureを開放する
		if (this.fadePlane != null)
		{
			this.fadePlane.mainTexture = null;
		}
	}
	
	/// <summary>
	/// キャプチャー用カメラにRenderTextureを割り当てて1フレーム描画させる
	/// </summary>
	private IEnumerator OnCaptured()
	{
		// テンポラリーレンダリングテクスチャを取得する
		_screenBackCamera.targetTexture = RenderTexture.GetTemporary(
			256,
			512,
			24,
			RenderTextureFormat.ARGB32);
		
		// 1フレーム待つ
		yield return null;
		
		// キャプチャー用カメラを無効化する
		_screenBackCamera.gameObject.SetActive(false);
	}

	/// <summary>
	/// Update
	/// </summary>
	void Update()
	{
		// UIPanelのサイズに変更があったら追従する
		if (this.panel != null)
		{
			// Every frame, sets both planes to the size stored in Start.
			if (this.fadePlane != null)
			{
				this.fadePlane.width  = panelWidth;
				this.fadePlane.height = panelHeight;
			}

			if (this.crossFadePlane != null)
			{
				this.crossFadePlane.width  = panelWidth;
				this.crossFadePlane.height = panelHeight;
			}
		}
	}

	/// <summary>
	/// OnDestroy
	/// </summary>
	protected override void OnDestroy()
	{
		if (this.crossFadePlane != null)
		{
			if (this.crossFadePlane.mainTexture != null)
			{
				// Releases a capture still attached if this object is destroyed mid cross-fade,
				// then resets the shader values to their defaults.
				RenderTexture.ReleaseTemporary(this.crossFadePlane.mainTexture as RenderTexture);
				this.crossFadePlane.mainTexture = null;
			}
			
			// マテリアルを強制的に初期状態に戻す
			this.crossFadePlane.material.SetFloat("_MoveRate", 0f);
			this.crossFadePlane.material.SetVector("_Direction", new Vector4(1f, 0f, 0f, 0f));
		}

		base.OnDestroy();
	}

	public void SetFadePlaneColor(Color ca)
	{
		// Requires fadePlane, which is set only after Start has found UIManager.
		this.fadePlane.color = ca;
	}
}
