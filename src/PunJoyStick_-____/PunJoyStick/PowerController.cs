/*
 * Drives the on-screen stick and the skill gauges for each slot, from calls made by input and
 * skill code. StartController moves the whole object to the touch point and centres the stick,
 * MoveController then offsets the stick within VirtualStick.stickMaxRadius, and EndController
 * centres it again. The move circle shows only while display is allowed and a touch is active.
 * Gauge calls address slots by index, ignore numbers out of range, and scale each gauge's height
 * from the full height captured in Awake.
 */
using UnityEngine;

/// <summary>
/// バーチャルスティックの見た目（タッチ位置に出る移動サークルとスティック）と、
/// パニコンごとのスキルゲージ・満タンエフェクトの表示
/// </summary>
public class PowerController : MonoBehaviour
{
	/// <summary>パニコン1つ分のゲージ表示</summary>
	[System.Serializable]
	public class GaugeSlot
	{
		public exSprite		chargeBaseSprite;	// ゲージの下地
		public exSprite		gaugeSprite;		// ゲージ（高さで溜まり具合を表す）
		public GameObject	fullChargeEffect;	// 満タン時のエフェクト
		public GameObject	skillBanEffect;		// 満タンだがスキルを使えない時の表示
		public GameObject	skillIcon;			// スキルのアイコン
		public GameObject	invalidCover;		// 使えない時にアイコンを暗くする覆い
		public GameObject	invalidMark;		// 使えない時の×印
		public GameObject[]	categoryIcons = new GameObject[0];	// スキル種別ごとのアイコン（Refer.ActionSkillCategory順）

		/// <summary>
		/// Captured from the sprite in Awake; it stays 0 when no gauge sprite is assigned.
		/// </summary>
		[HideInInspector] public float gaugeHeight;		// ゲージが満タンの時の高さ
		/// <summary>
		/// Set by SetVisibleGaugeSprite and read by UpdateRecastSkillGauge to choose the gauge
		/// colour.
		/// </summary>
		[HideInInspector] public bool  isBeforeSkill;	// スキル使用前（初回のチャージ中）か
	}

	[SerializeField]
	private exSprite	m_MoveCircle;	// 移動サークル（タッチした位置に出す）
	[SerializeField]
	private exSprite	m_Stick;		// 指に付いていくスティック
	[SerializeField]
	private GameObject	m_SkillRoot;	// スキル（パニコン）表示の親
	[SerializeField]
	private GaugeSlot[]	m_Slots = new GaugeSlot[0];

	private bool m_IsVisible;		// 表示してよいか
	private bool m_IsControlling;	// 操作中か
	private bool m_IsSkillVisible;	// スキル表示中か

	void Awake()
	{
		for (int i = 0; i < m_Slots.Length; i++)
		{
			if (m_Slots[i].gaugeSprite != null)
			{
				// This must run before any gauge update, since SetGauge scales from this stored
				// full height, not the current one.
				m_Slots[i].gaugeHeight = m_Slots[i].gaugeSprite.height;
			}
		}
	}

	/// <summary>移動サークルの表示を切り替える（操作中のみ出る）</summary>
	public void SetVisible(bool flag)
	{
		m_IsVisible = flag;
		UpdateCircleVisible();
	}

	/// <summary>タッチした位置で操作を始める</summary>
	public void StartController(Vector3 pos)
	{
		// The whole controller, circle included, jumps to the touch point; later stick offsets are
		// measured from here.
		transform.localPosition = pos;
		if (m_Stick != null)
		{
			m_Stick.transform.localPosition = Vector3.zero;
		}
		m_IsControlling = true;
		UpdateCircleVisible();
	}

	/// <summary>スティックを指の位置へ動かす（サークルの外には出さない）</summary>
	public void MoveController(Vector3 pos)
	{
		if (!m_IsControlling || m_Stick == null)
		{
			return;
		}
		Vector3 offset = pos - transform.localPosition;
		// z is zeroed so only the distance on the screen plane is limited.
		offset.z = 0f;
		if (offset.magnitude > VirtualStick.stickMaxRadius)
		{
			// Example: with radius 50, a finger at offset (60, 80) is 100 away, so the offset is
			// scaled to (30, 40).
			offset = offset.normalized * VirtualStick.stickMaxRadius;
		}
		m_Stick.transform.localPosition = offset;
	}

	/// <summary>操作を終える（isKeepVisible: 移動サークルを出したままにするか）</summary>
	public void EndController(bool isKeepVisible)
	{
		m_IsControlling = false;
		if (m_Stick != null)
		{
			m_Stick.transform.localPosition = Vector3.zero;
		}
		// Unlike StartController, this can leave the circle showing after release, when both
		// SetVisible and isKeepVisible are true.
		SetCircleActive(m_IsVisible && isKeepVisible);
	}

	private void UpdateCircleVisible()
	{
		SetCircleActive(m_IsVisible && m_IsControlling);
	}

	private void SetCircleActive(bool visible)
	{
		if (m_MoveCircle != null)
		{
			m_MoveCircle.gameObject.SetActive(visible);
		}
		if (m_Stick != null)
		{
			m_Stick.gameObject.SetActive(visible);
		}
	}

	private GaugeSlot GetSlot(int slotNo)
	{
		// A slot number out of range returns null, which every caller treats as a no-op, or as
		// false for the getter.
		return (slotNo >= 0 && slotNo < m_Slots.Length) ? m_Slots[slotNo] : null;
	}

	/// <summary>ゲージの下地の表示を切り替える</summary>
	public void SetVisibleChargeBaseSprite(int slotNo, bool flag)
	{
		GaugeSlot slot = GetSlot(slotNo);
		if (slot != null && slot.chargeBaseSprite != null)
		{
			slot.chargeBaseSprite.gameObject.SetActive(flag);
		}
	}

	/// <summary>ゲージの下地を表示しているか</summary>
	public bool GetVisibleChargeBaseSprite(int slotNo)
	{
		GaugeSlot slot = GetSlot(slotNo);
		return slot != null && slot.chargeBaseSprite != null && slot.chargeBaseSprite.gameObject.activeSelf;
	}

	/// <summary>ゲージの表示を切り替える（isBeforeSkill: スキル使用前のチャージか）</summary>
	public void SetVisibleGaugeSprite(int slotNo, bool visible, bool isBeforeSkill = false)
	{
		GaugeSlot slot = GetSlot(slotNo);
		if (slot == null)
		{
			return;
		}
		// The flag is stored even when the slot has no gauge sprite, so recast colouring still
		// follows it.
		slot.isBeforeSkill = isBeforeSkill;
		if (slot.gaugeSprite != null)
		{
			slot.gaugeSprite.gameObject.SetActive(visible);
		}
	}

	/// <summary>チャージ中のゲージを更新する</summary>
	public void UpdateChargeSkillGauge(int slotNo, float rate, Color color)
	{
		SetGauge(GetSlot(slotNo), rate, color);
	}

	/// <summary>リキャスト中のゲージを更新する（スキル使用前はチャージの色、使用後はリキャストの色）</summary>
	public void UpdateRecastSkillGauge(int slotNo, float rate, Color color, Color recastColor)
	{
		GaugeSlot slot = GetSlot(slotNo);
		if (slot != null)
		{
			SetGauge(slot, rate, slot.isBeforeSkill ? color : recastColor);
		}
	}

	private void SetGauge(GaugeSlot slot, float rate, Color color)
	{
		if (slot == null || slot.gaugeSprite == null)
		{
			return;
		}
		// Example: full height 120 and rate 0.25 give height 30; rates outside 0–1 are clamped, so
		// 1.5 gives 120.
		slot.gaugeSprite.height = slot.gaugeHeight * Mathf.Clamp01(rate);
		slot.gaugeSprite.color = color;
	}

	/// <summary>満タンのエフェクトを出す（active: 満タンか、skillBan: スキルを使えないか）</summary>
	public void PlayFullChargeEffect(int slotNo, bool active, bool skillBan)
	{
		GaugeSlot slot = GetSlot(slotNo);
		if (slot == null)
		{
			return;
		}
		if (slot.fullChargeEffect != null)
		{
			// The two displays exclude each other: full and usable shows the charge effect, full
			// but banned shows the ban display, and not full hides both.
			slot.fullChargeEffect.SetActive(active && !skillBan);
		}
		if (slot.skillBanEffect != null)
		{
			slot.skillBanEffect.SetActive(active && skillBan);
		}
	}

	/// <summary>スキル（パニコン）表示の切り替え</summary>
	public void SetSkillVisible(bool visible)
	{
		m_IsSkillVisible = visible;
		if (m_SkillRoot != null)
		{
			m_SkillRoot.SetActive(visible);
		}
	}

	/// <summary>スキル（パニコン）を表示しているか</summary>
	public bool IsSkillActive()
	{
		// Returns the last value given to SetSkillVisible, not the root object's actual active
		// state.
		return m_IsSkillVisible;
	}

	/// <summary>スロットのスキルアイコンの表示を切り替える</summary>
	public void SetSkillActive(int slotNo, bool active)
	{
		GaugeSlot slot = GetSlot(slotNo);
		if (slot != null && slot.skillIcon != null)
		{
			slot.skillIcon.SetActive(active);
		}
	}

	/// <summary>スロットのスキルを使えない表示にする（isShowMark: ×印も出すか）</summary>
	public void SetSkillInvalidActive(int slotNo, bool enable, bool isShowMark = true)
	{
		GaugeSlot slot = GetSlot(slotNo);
		if (slot == null)
		{
			return;
		}
		if (slot.invalidCover != null)
		{
			slot.invalidCover.SetActive(enable);
		}
		if (slot.invalidMark != null)
		{
			slot.invalidMark.SetActive(enable && isShowMark);
		}
	}

	/// <summary>スロットのスキル種別アイコンを設定する</summary>
	public void SetSkillCategoryIcon(int slotNo, Refer.ActionSkillCategory category)
	{
		GaugeSlot slot = GetSlot(slotNo);
		if (slot == null)
		{
			return;
		}
		for (int i = 0; i < slot.categoryIcons.Length; i++)
		{
			if (slot.categoryIcons[i] != null)
			{
				// Only the icon whose index equals the category's numeric value is shown; a
				// category beyond the array hides them all.
				slot.categoryIcons[i].SetActive(i == (int)category);
			}
		}
	}

	/// <summary>満タンの表示（エフェクト）の切り替え</summary>
	public void SetSpecialVisible(int slotNo, bool visible)
	{
		GaugeSlot slot = GetSlot(slotNo);
		if (slot == null)
		{
			return;
		}
		if (slot.fullChargeEffect != null)
		{
			// This can only hide, never show: true keeps each effect's current state and false
			// turns it off, so PlayFullChargeEffect is needed to bring it back.
			slot.fullChargeEffect.SetActive(visible && slot.fullChargeEffect.activeSelf);
		}
		if (slot.skillBanEffect != null)
		{
			slot.skillBanEffect.SetActive(visible && slot.skillBanEffect.activeSelf);
		}
	}
}
