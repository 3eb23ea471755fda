/*
 * Shows a revive gauge for a player, following the player on screen or sitting in that player's UI
 * slot when the player object is inactive. SetRaysGaugeParam sets the frame sprite, the remaining
 * revive count, the charge fill and the end marker from a revival parameter, and can attach an
 * effect to the player once. Each Update while displayed re-checks the player's state, hides the
 * gauge when it no longer applies, places it on screen and makes the full-charge overlay blink.
 * PlayFullGauge fades that overlay out and then hides the gauge.
 */
using UnityEngine;

public class UI_RaysGauge : MonoBehaviour
{
	/// <summary>
	/// Valid and InValid double as indexes into IconNames.
	/// </summary>
	private enum EGaugeType
	{
		Valid,
		InValid,
		Max,
	}

	#region SerializeField
	private static readonly string[] IconNames =
	{
		"raise_frame",
		"raise_unavailable",
	};
	[SerializeField]
	private exSprite m_exGauge;
	[SerializeField]
	private exSprite m_exGaugeBase;
	[SerializeField]
	private exSprite m_exGaugeText;
	[SerializeField]
	private exSprite m_exGaugeInValid;
	[SerializeField]
	private exSprite m_exGaugeFull;
	[SerializeField]
	private exSprite m_exGaugeEnd;
	[SerializeField]
	private UILabel m_countLabel;
	[SerializeField]
	private GameObject m_child;
	#endregion

	#region private field
	protected bool isDisplay = false;
	/// <summary>
	/// True while PlayFullGauge is fading; it pauses the blink and keeps a living player's gauge
	/// visible until the fade ends.
	/// </summary>
	protected bool isAnimation = false;
	private EffectController m_actionEffect = null;
	/// <summary>
	/// Sine phase for the blink of the full-charge overlay; it is reset each time the gauge is
	/// shown.
	/// </summary>
	private float m_fadeTime = 0.0f;
	#endregion

	/// <summary>
	/// Multiplied by the player's Height to place the gauge above the head.
	/// </summary>
	protected Vector3 labelOffset = Vector3.up * 1.6f;
	/// <summary>
	/// Offset and scale used only when the gauge is parented to the player's in-game UI slot.
	/// </summary>
	protected Vector3 uiOffset = new Vector3(-10, -48, -25);
	protected Vector3 uiScale = new Vector3(1.6f, 1.6f, 1.0f);
	public Player parent;

	/// <summary>
	/// End-marker x at a full charge; the marker's x is this value times the charge rate.
	/// </summary>
	private Vector3 m_gaugeEndPos = new Vector3(64.8f, 0f, -0.5f);
	/// <summary>
	/// Slot of the player to revive, -1 until a parameter is set; while it is negative
	/// IsEnableVanish returns true.
	/// </summary>
	private int m_revivePlayerSlotNo = -1;

	#region property
	public bool IsDisplay { get { return isDisplay; } }
	#endregion

	#region MonoBehaviour Event
	private void Update()
	{
		if (isDisplay == true) {
			UpdatePosition();
		}
	}
	private void OnDestroy()
	{
		DestroyEffect();
	}
	#endregion MonoBehaviour Event

	#region public function
	public void SetDisplay(bool flag)
	{
		// Only the change from hidden to shown resets the blink phase and re-parents and positions
		// the gauge.
		if (flag && isDisplay != flag) {
			m_fadeTime = 0.0f;
			InitPosition();
			UpdatePosition();
		}

		isDisplay = flag;

		if (gameObject.activeSelf != flag) {
			gameObject.SetActive(flag);
		}

		// Hiding always removes the attached effect.
		if (flag == false)
			DestroyEffect();
	}

	public void SetRaysGaugeParam(CharacterRevivalField.Param param, int effectId = -1)
	{
		if (param == null) {
			return;
		}

		if (param.IsAbleRevive == false) {
			m_exGaugeBase.SetSprite(m_exGaugeBase.atlas, m_exGaugeBase.atlas.GetIndexByName(IconNames[(int)EGaugeType.InValid]));

			m_exGaugeText.gameObject.SetActive(false);
			m_exGauge.gameObject.SetActive(false);
			m_exGaugeInValid.gameObject.SetActive(true);
		}
		else {
			m_exGaugeBase.SetSprite(m_exGaugeBase.atlas, m_exGaugeBase.atlas.GetIndexByName(IconNames[(int)EGaugeType.Valid]));

			// Remaining revives: for example limitCount 3 and raysCount 1 show "1".
			m_countLabel.text = string.Format("{0}", param.limitCount - param.raysCount);
			m_exGaugeText.gameObject.SetActive(true);
			m_exGauge.gameObject.SetActive(true);
			m_exGaugeInValid.gameObject.SetActive(false);

			Vector2 scale = m_exGauge.scale;
			// The rate is capped at 1: a charge of 0.4 scales the fill to 0.4 and moves the end
			// marker to 64.8 × 0.4 = 25.92.
			float rate = Mathf.Min(1.0f, param.GetChargeRate);
			scale.x = rate;
			m_exGauge.scale = scale;

			Vector3 pos = m_exGaugeEnd.transform.localPosition;
			pos.x = m_gaugeEndPos.x * rate;
			m_exGaugeEnd.transform.localPosition = pos;
		}
		m_exGaugeFull.gameObject.SetActive(param.IsCanReviveAction);
		m_revivePlayerSlotNo = param.slotNo;

		// roomキャラがいて、ReviveCharactorを利用但し、RaysCounter本体のchargeは手動で更新するので、disableになった場合、自分でeffect管理しないといけません
		if (Singleton<EffectManager>.IsValid() && effectId > 0 && parent != null && m_actionEffect == null && isDisplay && param.IsAbleRevive && parent.gameObject.activeInHierarchy) {
			var statusTransform = parent.statusTransform;
			m_actionEffect = Singleton<EffectManager>.I.Create(effectId, statusTransform);
			if (m_actionEffect != null) {
				m_actionEffect.Parent = statusTransform;
				m_actionEffect.LocalPosition = Vector3.zero;
				m_actionEffect.LocalScale = Vector3.one;
				m_actionEffect.isDependRotation = false;
			}
		}
	}
	#endregion public function

	#region private function
	private void UpdatePosition()
	{
		if (parent != null) {
			// Read as (alive and not fading) or enemy or returning; any of these hides the gauge.
			if (parent.IsAlive() && isAnimation == false || parent.IsEnemy() || parent.IsReturning) {
				SetDisplay(false);
				return;
			}
			// With the player object inactive, a co-op gauge for another client's character is
			// hidden; otherwise it stays where InitPosition put it in the UI slot.
			if (!parent.gameObject.activeInHierarchy) {
				if ((m_revivePlayerSlotNo >= 0) && Singleton<CoopManager>.I.IsCoop && (!Singleton<CoopManager>.I.IsMyChara(m_revivePlayerSlotNo))) {
					SetDisplay(false);
					return;
				}
			} else {
				Vector3 pos = parent.myTransform.position + labelOffset * parent.Height;
				if (Singleton<CameraManager>.IsValid()) {
					Vector3 posVP = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(pos);
					// The viewport point is clamped to 0.1–0.9 horizontally and 0.05–0.98
					// vertically, so the gauge stays inside the screen when the player is
					// off-screen.
					posVP.x = Mathf.Clamp(posVP.x, 0.1f, 0.9f);
					posVP.y = Mathf.Clamp(posVP.y, 0.05f, 0.98f);
					if (Singleton<CameraManager>.I.root2D != null) {
						Vector3 DownPos = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(posVP);
						DownPos.z = 0f;
						transform.position = DownPos;
					}
				}

				if (Singleton<StageManager>.IsValid()) {
					float readabilityScale = Singleton<StageManager>.I.HpBarScale;
					transform.localScale = new Vector3(readabilityScale, readabilityScale, 1.0f);
				}
			}

			// ゲージ点滅
			if (m_exGaugeFull.gameObject.activeInHierarchy && isAnimation == false) {
				// The phase advances by 2π per second of 3D delta time, so alpha = 0.5 + 0.5·sin
				// cycles from 0 to 1 and back once a second.
				m_fadeTime += Singleton<TimeManager>.I.DeltaTime3D * Mathf.PI * 2f;
				float alpha = 0.5f + (0.5f * Mathf.Sin(m_fadeTime));
				var color = m_exGaugeFull.color;
				color.a = alpha;
				m_exGaugeFull.color = color;
			}


		}
	}

	public void PlayFullGauge()
	{
		// A second call during the fade is ignored.
		if (isAnimation) {
			return;
		}
		DestroyEffect();

		m_exGaugeFull.gameObject.SetActive(true);
		isAnimation = true;
		// Fades the overlay's alpha from 1 to 0 over 0.5 seconds, then hides the overlay and the
		// gauge and clears isAnimation.
		iTween.ValueTo
		(
			gameObject,
			iTween.Hash
			(
				"from", 1.0f,
				"to", 0.0f,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeInQuad,
				"onupdate", (iTween.OnUpdateDelegate)((value) =>
			     {
					var color = m_exGaugeFull.color;
					color.a = value;
					m_exGaugeFull.color = color;
				}),
				"oncomplete", (System.Action)(() =>
				{
					m_exGaugeFull.gameObject.SetActive(false);
					SetDisplay(false);
					isAnimation = false;
				})
			)
		);
	}

	private void DestroyEffect()
	{
		if (Singleton<EffectManager>.IsValid() && m_actionEffect != null) {
			Singleton<EffectManager>.I.Destroy(m_actionEffect, true);
			m_actionEffect = null;
		}
	}

	private void InitPosition()
	{
		if (parent != null) {
			if (!parent.gameObject.activeInHierarchy) {
				// An inactive player gets the gauge under the matching player-info panel; a slot
				// of -1 or a null panel leaves the parent unchanged.
				int slotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(parent.PlayerSlotNo);
				if (slotNo != -1) {
					var ui_ingameplayer = Singleton<InGameManager>.I.InGameUI.playerInfos[slotNo];
					if (ui_ingameplayer != null) {
						transform.parent = ui_ingameplayer.transform;
						transform.localPosition = uiOffset;
						transform.localScale = uiScale;
						m_child.transform.SetLocalPositionZ(0f);
					}
				}
				
				return;
			}
			// An active player gets the gauge under the HP-bar root, with the child pushed to z 11
			// instead of the 0 used in the UI slot.
			transform.parent = Singleton<UIManager>.I.UIHpBars.gameObject.transform;
			transform.localPosition = Vector3.zero;
			transform.localScale = Vector3.one;

			m_child.transform.SetLocalPositionZ(11f);			// 表示のため付けました
		}
	}
	#endregion

	#region public function
	public bool IsEnableVanish()
	{
		return m_revivePlayerSlotNo < 0;
	}
	#endregion public function
}
