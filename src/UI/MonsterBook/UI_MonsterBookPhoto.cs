/*
 * Runs the monster book photo mode: it opens in portrait, toggles orientation, and on the shutter
 * hides the UI, captures the screen and saves it to the device. Setup needs SetMonsterBookCamera
 * called first, because Open moves that camera. Every open or rotate re-centres the camera and
 * calls the open handler, which can read the orientation through GetLandscape. While a capture
 * coroutine runs, m_IsCapturing makes the rotate, shutter and close buttons do nothing.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// モンスター図鑑詳細: 撮影モード (縦/横の切り替えと撮影して保存)
/// </summary>
public class UI_MonsterBookPhoto : MonoBehaviour
{
	// 撮影時に隠すUI
	[SerializeField] private GameObject m_UIRoot = null;
	[SerializeField] private NativeImageSaveObject m_SaveObj = null;

	private bool m_IsLandscape = false;
	private bool m_IsCapturing = false;
	private MonsterBookCamera m_MonsterBookCamera = null;
	private Action<UI_MonsterBookPhoto> m_OpenHandler = null;
	private Action m_CloseHandler = null;

	public void SetOpenHandler(Action<UI_MonsterBookPhoto> openHandler)
	{
		m_OpenHandler = openHandler;
	}

	public void SetCloseHandler(Action closeHandler)
	{
		m_CloseHandler = closeHandler;
	}

	public void SetMonsterBookCamera(MonsterBookCamera monsterBookCamera)
	{
		m_MonsterBookCamera = monsterBookCamera;
	}

	/// <summary>横向きで撮影中か</summary>
	public bool GetLandscape()
	{
		return m_IsLandscape;
	}

	/// <summary>撮影モードを開く (縦向きから)</summary>
	public void Setup()
	{
		m_IsLandscape = false;
		gameObject.SetActive(true);
		m_UIRoot.SetActive(true);
		Open();
	}

	private void Open()
	{
		m_MonsterBookCamera.MoveTo(Vector2.zero);
		Util.SafeInvoke(m_OpenHandler, this);
	}

	private void Awake()
	{
		// The object starts inactive, so the mode appears only through Setup.
		gameObject.SetActive(false);
	}

	#region Callback

	/// <summary>
	/// The parameter named gameObject hides the component's own property, which is why
	/// OnButtonClose writes this.gameObject.
	/// </summary>
	private void OnButtonRotate(GameObject gameObject)
	{
		if (m_IsCapturing) return;
		m_IsLandscape = !m_IsLandscape;
		Open();
	}

	private void OnButtonShutter(GameObject gameObject)
	{
		if (m_IsCapturing) return;
		StartCoroutine(Capture());
	}

	private void OnButtonClose(GameObject gameObject)
	{
		if (m_IsCapturing) return;
		this.gameObject.SetActive(false);
		Util.SafeInvoke(m_CloseHandler);
	}

	#endregion

	// UIを隠して撮影し、端末へ保存
	private IEnumerator Capture()
	{
		m_IsCapturing = true;

		bool isFinished = false;
		bool isSuccess = false;
		// Each native step reports through a callback, and the coroutine checks a local flag once
		// per frame until it arrives. If permission is refused, nothing is captured and only
		// m_IsCapturing is reset.
		m_SaveObj.HasPermission((bool b) => { isFinished = true; isSuccess = b; });
		while (!isFinished) yield return null;

		if (isSuccess)
		{
			// The UI root stays hidden until a texture comes back, so the screenshot excludes it.
			m_UIRoot.SetActive(false);
			Texture2D capture = null;
			m_SaveObj.CaptureScreenShot((Texture2D tex) => { capture = tex; });
			while (capture == null) yield return null;
			m_UIRoot.SetActive(true);

			isFinished = false;
			// The save result is not used. The texture is destroyed and the decide sound plays
			// once the save has called back.
			m_SaveObj.SaveTextureToNative(capture, (bool b) => { isFinished = true; });
			while (!isFinished) yield return null;

			Destroy(capture);
			Singleton<SoundManager>.I.Play(SoundManager.SE.decide);
		}

		m_IsCapturing = false;
	}
}
