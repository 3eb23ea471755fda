/*
 * Plays the retreat popup that moves the player from one floor label to another. The popup waits
 * for OK, slides out, runs the close callback and destroys itself. Open sets both labels and
 * starts OpenImp, which runs its stages in order. Each stage sets iTweenWait to the number of
 * tweens whose oncomplete will decrement it, then polls every frame until it reaches zero. A
 * background tap marks auto-skip and completes named tweens. An OK tap calls Close directly, and
 * destroying the object also ends the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

//------------------------------------------------------------------------------
/// @brief	インフィニット撤退.
//------------------------------------------------------------------------------
public class UI_InfiniteRetire : MonoBehaviour
{
	enum SkipMode
	{
		Default,	///< デフォルト
		Drop,		///< ドロップ
	}

	/// <summary>
	/// Chooses which named tweens skip() completes or stops.
	/// </summary>
	private SkipMode skip_mode = SkipMode.Default;

	/// <summary>
	/// Set by a background tap so that checkAutoSkip keeps skipping later stages.
	/// </summary>
	private bool auto_skip = false;
	
	private System.Action m_OnClose;

	[SerializeField]
	private GameObject m_WindowObj;
	[SerializeField]
	private GameObject m_PlaceFloor;

	[SerializeField]
	private	UIButton m_ButtonOK;

	[SerializeField]
	private UILabel		m_FloorToLabel;
	[SerializeField]
	private UILabel		m_FloorFromLabel;
	[SerializeField]
	private GameObject	m_Notification;

	private EffectController effectFloorValue = null;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	public void Awake()
	{
		Transform myTransform = this.gameObject.transform;
		// Replaces the serialized window reference with the child named "Anchor", so the prefab
		// must have that child.
		m_WindowObj = myTransform.FindChild("Anchor").gameObject;
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	public void OnDestroy()
	{
		// The floor effect is released through EffectManager rather than Destroy, and the
		// reference is cleared.
		if (effectFloorValue != null) {
			Singleton<EffectManager>.I.Destroy(effectFloorValue, true);
			effectFloorValue = null;
		}
	}
	
	/// <summary>
	/// Open the specified onClose.
	/// </summary>
	public void Open(string fromFloor, string toFloor, Action onClose)
	{
		m_FloorToLabel.text = toFloor;
		m_FloorFromLabel.text = fromFloor;
		StartCoroutine(OpenImp(onClose));
	}

	/// <summary>
	/// OpenImp
	/// </summary>
	private IEnumerator OpenImp(Action onClose)
	{
		m_OnClose = onClose;

		int iTweenWait = 0;
		
		// Everything starts hidden and the skip state is reset, so each open replays the full
		// sequence.
		m_WindowObj.gameObject.SetActive(false);
		m_ButtonOK.gameObject.SetActive(false);
		m_Notification.SetActive(false);
		resetAutoSkip();
		setSkipMode(SkipMode.Default);

		// ポップアップウィンドエフェクト再生
		iTweenWait = 1;
		m_WindowObj.gameObject.SetActive(true);
		// The slide-in starts 1280 units to the right over 0.5 s. The tween moves this GameObject,
		// and its oncomplete pins the window at its original local position and releases the wait.
		Vector3 posStart = m_WindowObj.transform.localPosition +  new Vector3(1280, 0);
		Vector3 posEnd = m_WindowObj.transform.localPosition;
		iTween.MoveFrom (this.gameObject, iTween.Hash ("position", posStart, "time", 0.5f, "delay", 0f, "islocal", true, "easetype", iTween.EaseType.easeInSine, "oncomplete",
		                                           (System.Action<Vector3>)((Vector3 v) => { m_WindowObj.transform.localPosition = posEnd; iTweenWait--; })));
		while (iTweenWait > 0) {
			yield return new WaitForEndOfFrame();
		}

		// Only in game: the floor marker is centred horizontally in world space before it is
		// shown.
		if(Singleton<InGameManager>.IsValid())
		{
			//エフェクト表示
			Vector3 tmpPos = m_PlaceFloor.transform.position;
			tmpPos.x = 0;
			m_PlaceFloor.transform.position = tmpPos;
		}
		m_PlaceFloor.gameObject.SetActive(true);
		// The "to" label starts at 5x and shrinks to 1x over 0.25 s, and the sound plays when it
		// lands.
		m_FloorToLabel.transform.localScale = Vector3.one * 5;
		iTweenWait = 1;
		iTween.ScaleTo(m_FloorToLabel.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.25f, "islocal", true, "easetype", iTween.EaseType.linear,
		                                                      "oncomplete", (System.Action<Vector3>)((Vector3 v) => { Singleton<SoundManager>.I.Play(SoundManager.SE.bukigacha_open, false); iTweenWait--; })));
		while (iTweenWait > 0) {
			yield return new WaitForEndOfFrame();
		}
		m_FloorToLabel.transform.localRotation = new Quaternion(0, 0, 0, 0);

		yield return new WaitForSeconds (0.5f);

		// The count is 2 because only the two MoveTo tweens decrement it. The ValueTo fades call
		// UpdateFromLabel and UpdateToLabel by name on this object, and the stage does not wait
		// for them. The "from" label drops to y -400 and fades out, while the "to" label moves to
		// y -100 and fades in.
		iTweenWait = 2;
		iTween.MoveTo(m_FloorFromLabel.gameObject, iTween.Hash("position", new Vector3(0,-400,0), "time", 1f, "delay", 0f, "islocal", true, "easetype", iTween.EaseType.easeInSine,
		                                                       "oncomplete", (System.Action<Vector3>)((Vector3 v) => { iTweenWait--; })));
		iTween.ValueTo(m_FloorFromLabel.gameObject, iTween.Hash("from", 1f, "to", 0f, "onupdate", "UpdateFromLabel", "onupdatetarget", this.gameObject, "time", 1f));
		iTween.MoveTo(m_FloorToLabel.gameObject, iTween.Hash("position", new Vector3(0, -100,0), "time", 1f, "delay", 0f, "islocal", true, "easetype", iTween.EaseType.easeInSine,
		                                                       "oncomplete", (System.Action<Vector3>)((Vector3 v) => { iTweenWait--; })));
		iTween.ValueTo(m_FloorToLabel.gameObject, iTween.Hash("from", 0f, "to", 1f, "onupdate", "UpdateToLabel", "onupdatetarget", this.gameObject, "time", 1f));

		while (iTweenWait > 0) {
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForSeconds (0.3f);

		iTweenWait = 1;
		// The notification pops from zero to full scale over 0.15 s.
		m_Notification.transform.localScale = Vector3.zero;
		m_Notification.SetActive(true);
		iTween.ScaleTo(m_Notification, iTween.Hash("scale", Vector3.one, "time", 0.15f, "islocal", true, "easetype", iTween.EaseType.linear,
		                                                      "oncomplete", (System.Action<Vector3>)((Vector3 v) => { iTweenWait--; })));
		while (iTweenWait > 0) {
			yield return new WaitForEndOfFrame();
		}

		setSkipMode(SkipMode.Default);
		// wait_close is set just before OK is shown, and the loop ends only when startClose clears
		// it.
		wait_close = true;
		m_ButtonOK.gameObject.SetActive(true);

		while (wait_close) {
			yield return new WaitForEndOfFrame();
		}
		
		m_ButtonOK.gameObject.SetActive(false);

		// ポップアップウィンドエフェクト終了
		iTweenWait = 1;
		// The slide-out is the mirror of the slide-in: 1280 units to the left over 0.25 s, and
		// then Close runs.
		posEnd = m_WindowObj.gameObject.transform.localPosition - new Vector3(1280, 0);
		iTween.MoveTo (m_WindowObj.gameObject, iTween.Hash ("position", posEnd, "time", 0.25f, "delay", 0f, "islocal", true, "easetype", iTween.EaseType.easeInSine, "oncomplete",
		                                               (System.Action<Vector3>)((Vector3 v) => { iTweenWait--; })));
		while (iTweenWait > 0) {
			yield return new WaitForEndOfFrame();
		}
		
		Close();
	}

	/// <summary>
	/// ToLabelコントロール.
	/// </summary>
	/// <param name="value">Value.</param>
	public void UpdateToLabel(float value)
	{
		// The label keeps its white colour, and only its alpha follows the tween value.
		m_FloorToLabel.color = new Color(1, 1, 1, value);
	}

	/// <summary>
	/// FromLabelコントロール.
	/// </summary>
	/// <param name="value">Value.</param>
	public void UpdateFromLabel(float value)
	{
		m_FloorFromLabel.color = new Color(1, 1, 1, value);
	}	
	
	/// <summary>
	/// Start close.
	/// </summary>
	bool	wait_close = true;
	void	startClose()
	{
		wait_close = false;
	}

	/// <summary>
	/// Close this instance.
	/// </summary>
	public void Close()
	{
		// The callback runs before Destroy, which Unity carries out at the end of the frame.
		if (m_OnClose != null)
		{
			m_OnClose();
		}

		Destroy(this.gameObject);
	}

	/// <summary>
	/// Checks the auto skip.
	/// </summary>
	void	checkAutoSkip()
	{
		if (auto_skip){
			skip();
		}
	}
	
	/// <summary>
	/// Resets the auto skip.
	/// </summary>
	void	resetAutoSkip()
	{
		auto_skip = false;
	}

	/// <summary>
	/// Sets the skip mode.
	/// </summary>
	/// <param name="in_mode">In_mode.</param>
	void	setSkipMode(SkipMode in_mode)
	{
		skip_mode = in_mode;
	}
	
	/// <summary>
	/// スキップ(モードで切り替え)
	/// </summary>
	void	skip()
	{
		// Default completes the tween named "iTweenSkipOK". Drop completes "drop" and stops the
		// two scroll tweens without completing them.
		switch(skip_mode){
		case SkipMode.Default:
			iTween.StopAndCompleteByName(this.gameObject, "iTweenSkipOK");
			break;
		case SkipMode.Drop:
			iTween.StopAndCompleteByName(this.gameObject, "drop");
			iTween.StopByName(this.gameObject, "drop_scrollView");
			iTween.StopByName(this.gameObject, "drop_scrollViewMove");
			break;
		}
	}
	
	/// <summary>
	/// スキップボタン.
	/// </summary>
	void	OnButton(GameObject buttonObj)
	{
		// Buttons are matched by GameObject name, so these strings must equal the object names
		// exactly. A background tap skips now and turns on auto-skip, while OK closes at once
		// without the slide-out.
		switch(buttonObj.name){
		case "Button (BG)":
			auto_skip = true;
			skip();
			break;
		case "Button OK":
			Close();
			break;
		}
	}
}
