/*
 * Full-screen closeup of a still with pinch zoom, drag panning and tap handling, driven by gesture
 * events subscribed in OnEnable and removed in OnDisable. Open sizes and assigns the texture and
 * fades a black background in over 0.2 seconds; during that fade, Close, pinch and drag are all
 * ignored. Zoom keeps m_ZoomMagnitude between 0 and the texture width, maps it linearly to a scale
 * of 1 to 3, and then re-clamps the pan offset, whose limit grows with zoom. A tap while zoomed
 * animates the zoom back to 0; any other tap closes and resets the view.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 立ち絵をクローズアップするレイヤー
/// </summary>
public class UI_ShareHouseAlbumDetailCloseup : MonoBehaviour
{
	private const float MaxTime = 0.200f;
	private const float MinZoom = 0.0f;

	[SerializeField]
	private UITexture					m_BG;

	[SerializeField]
	private UITexture					m_Texture;

	/// <summary>クローズ時のコールバック</summary>
	private System.Action m_OnClose;

	/// <summary>ひろがるアニメーションのコルーチン</summary>
	private Coroutine m_OpenCoroutine;

	/// <summary>拡大の最大値</summary>
	private float MaxZoom { get { return m_Texture.width; } }

	/// <summary>張った時のポジション保存用</summary>
	private Vector3 m_StartTexturePosition; 

	/// <summary>ズーム量</summary>
	private float m_ZoomMagnitude;

	/// <summary>ズームフラグ</summary>
	private bool m_IsZoom;

	/// <summary>リセットフラグ</summary>
	private bool m_IsReset;

	/// <summary>
	/// The rate is the magnitude divided by the texture width. A width of 600 with a magnitude of
	/// 300 gives 0.5, which becomes a scale of 2 in Zoom.
	/// </summary>
	private float ZoomRate { get { return m_ZoomMagnitude / MaxZoom; } }

	private bool IsOpenning { get { return m_OpenCoroutine != null; } }

	private void Start()
	{
		Vector2 size = UI_Util.GetScreenSize();
		m_BG.width = (int)size.x;
		m_BG.height = (int)size.y;

		// The start position is captured once, and every pan offset is measured from it.
		m_StartTexturePosition = m_Texture.transform.localPosition;
	}

	/// <summary>
	/// 開く
	/// </summary>
	public void Open(Texture texture, int width, int height, System.Action onClose)
	{
		gameObject.SetActive(true);

		m_OnClose			= onClose;
		m_Texture.width		= width;
		m_Texture.height	= height;
		m_Texture.mainTexture	= texture;
		// The coroutine handle stays non-null until the fade finishes, and IsOpenning reads it.
		m_OpenCoroutine		= StartCoroutine(_OpenImple());
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		// A close request during the opening fade is ignored.
		if (IsOpenning) return;

		gameObject.SetActive(false);

		m_Texture.transform.localPosition = m_StartTexturePosition;
		m_Texture.transform.localScale = Vector3.one;
		m_ZoomMagnitude = MinZoom;
		m_IsReset = false;

		// テクスチャをスムーズに解放したいわけではないので、こりでOK
		m_Texture.mainTexture	= null;

		if (m_OnClose != null)
		{
			m_OnClose();
		}
	}

	private IEnumerator _OpenImple()
	{
		m_BG.gameObject.SetActive(true);
		// The background starts as fully transparent black, and its alpha is then interpolated up
		// to 1.
		m_BG.color = new Color(0, 0, 0, 0);
		m_Texture.gameObject.SetActive(true);

		var startColor	= m_BG.color;
		var endColor	= m_BG.color;
		endColor.a		= 1.0f;

		float timer = 0.0f;
		while (timer <= MaxTime)
		{
			float t = timer / MaxTime;
			var c	= Color.Lerp(startColor, endColor, t);

			m_BG.color = c;

			timer += Time.deltaTime;
			yield return null;
		}

		m_BG.color = endColor;
		m_OpenCoroutine = null;
	}

	private IEnumerator _Reset()
	{
		// The reset flag blocks pinch and drag until the zoom has returned to 0.
		m_IsReset = true;

		const float endMaginutude = MinZoom;
		var startMagnitude = m_ZoomMagnitude;

		float timer = 0;
		while (timer <= MaxTime)
		{
			float t = timer / MaxTime;
			m_ZoomMagnitude = Mathf.Lerp(startMagnitude, endMaginutude, t);
			// A zero delta reapplies the scale and re-clamps the position for the interpolated
			// magnitude.
			Zoom(0f);
			timer += Time.deltaTime;
			yield return null;
		}

		m_ZoomMagnitude = MinZoom;
		Zoom(0f);

		m_IsReset = false;
	}

	private void Zoom(float delta)
	{
		// Pinch passes the negated magnitude, which is added here and clamped. With a width of
		// 600, the magnitude never leaves 0..600.
		m_ZoomMagnitude = Mathf.Clamp(m_ZoomMagnitude + delta, MinZoom, MaxZoom);

		var endScale = new Vector3(3f, 3f, 3f);
		var startScale = Vector3.one;
		m_Texture.transform.localScale = Vector3.Lerp(startScale, endScale, ZoomRate);

		// ズーム量によって動かせる量は変わってくるので、動かせる量のクランプ処理をした上で動かす
		Move(Vector2.zero);
	}

	private void Move(Vector2 delta)
	{
		// 追加する移動量
		var tr = m_Texture.transform;
		Vector3 moveDelta = UI_Util.ConvertScreenPosScale(delta);
		var nextPos = (tr.localPosition - m_StartTexturePosition) + moveDelta;

		// 逆方向を向いていたらmin以上、逆方向なら(-min)以下なら
		// ズレても画面に収まる
		float maxWidth = Mathf.Lerp(0.0f, m_Texture.width, ZoomRate);
		float maxHeight = Mathf.Lerp(0.0f, m_Texture.height, ZoomRate);

		// The offset limit is the texture size times the zoom rate. At width 600 and rate 0.5, x
		// is held within ±300; at rate 0 the texture snaps back to its start position.
		float x = Mathf.Clamp(nextPos.x, -maxWidth, maxWidth);
		float y = Mathf.Clamp(nextPos.y, -maxHeight, maxHeight);

		var result = new Vector3(x, y, 0.0f);
		tr.localPosition = m_StartTexturePosition + result;
	}

	private void OnDisable()
	{
		// ジェスチャー登録解除
		Gesture.onPinchE -= OnPinch;
		Gesture.onDraggingE -= OnDragging;
		Gesture.onShortTapE -= OnTap;
	}

	private void OnEnable()
	{
		// Subscribing on enable and removing on disable limits gesture handling to while the
		// closeup is active.
		Gesture.onPinchE += OnPinch;
		Gesture.onDraggingE += OnDragging;
		Gesture.onShortTapE += OnTap;
	}

	private void OnPinch(PinchInfo pinchInfo)
	{
		if (IsOpenning) return;
		if (m_IsReset) return;

		m_IsZoom = true;
		Zoom(-pinchInfo.magnitude);
	}

	private void OnDragging(DragInfo dg)
	{
		if (IsOpenning) return;
		if (m_IsReset) return;
		// Panning works only after a pinch has set the zoom flag, and only with a single finger.
		if (!m_IsZoom) return;
		if (dg.fingerCount > 1) return;

		Move(dg.delta);
	}

	private void OnTap(Vector2 pos)
	{
		// ズーム中はリセット
		if (m_IsZoom)
		{
			// The flag is cleared at once, so the next tap closes the view instead of resetting
			// again.
			m_IsZoom = false;
			StartCoroutine(_Reset());
		}
		else
		{
			Close();
		}
	}

	private void OnDestroy()
	{
		// Unsubscribing again here is harmless, because removing a handler that is not attached
		// leaves a C# event unchanged.
		OnDisable();
	}
}
