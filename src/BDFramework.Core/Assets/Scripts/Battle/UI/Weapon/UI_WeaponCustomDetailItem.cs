/*
 * Displays one custom skill slot of a weapon. Setup stores the slot index, skill, display mode and
 * lock-limit flag, and derives the slot level from the skill. SetupUI then redraws every widget
 * from that stored state. A slot counts as released when its level is above zero, and that one
 * test picks the icon or placeholder, the name color, the key mark and the status text.
 * PlayReleaseAnim fades the key sprite with iTween, then forces level 1 and redraws.
 * PlayLevelUpAnim waits in a coroutine, then applies the new level and redraws. The lock button
 * raises OnToggleSlotLock through OnButton and leaves the lock change to the subscriber.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class UI_WeaponCustomDetailItem : MonoBehaviour
{
	public enum DisplayType : int
	{
		None = 0,
		WeaponParam,
		WeaponDetail,
		Result
	}

	/// <summary>
	/// Starts as an empty delegate, so OnButton can invoke it with no null check while the item is
	/// alive.
	/// </summary>
	public event Action<UI_WeaponCustomDetailItem> OnToggleSlotLock = delegate{};

	[SerializeField]
	private GameObject m_ObjSkillIcon;
	/// <summary>
	/// Fetched from m_ObjSkillIcon on the first redraw of a released slot and reused after that.
	/// </summary>
	private UISprite m_SpriteSkillIcon;

	[SerializeField]
	private GameObject m_ObjNonSkillIcon;

	[SerializeField]
	private UIWidget m_SpriteStatusBase;
	[SerializeField]
	private UILabel m_LabelStatus;

	/// <summary>
	/// A name longer than this many characters turns on m_LabelNameDeco.
	/// </summary>
	[SerializeField]
	private int m_IntDefaultNameLength = 10;
	[SerializeField]
	private UILabel m_LabelName;
	[SerializeField]
	private UILabel m_LabelNameDeco;

	[SerializeField]
	private GameObject m_ObjLock;
	[SerializeField]
	private GameObject m_ObjSlotLock;
	[SerializeField]
	private UIButton m_ButtonSlotLock;
	[SerializeField]
	private GameObject m_MaskSlotLock;
	[SerializeField]
	private UISprite m_SpriteSlotLock;

	[SerializeField]
	private Transform m_RightAnchorOriginal;
	[SerializeField]
	private Transform m_RightAnchorWithLockButton;

	/// <summary>
	/// Only index 0 is read here: it is the default name color and the base passed to
	/// GetAutoSkillNameColor.
	/// </summary>
	[SerializeField]
	private UnityEngine.Color[] dispAutoSkillColors = new UnityEngine.Color[]{
		new UnityEngine.Color(121f / 255f, 82f / 255f, 56f / 255f, 1f),
		new UnityEngine.Color(220f / 255f, 10f / 255f, 10f / 255f, 1f),
		new UnityEngine.Color(10f / 255f, 10f / 255f, 220f / 255f, 1f)
	};

	/// <summary>
	/// Index 1 is used below max level or when no max is set; index 0 is used at max level.
	/// </summary>
	[SerializeField]
	private UnityEngine.Color[] dispStatusColors = new UnityEngine.Color[]{
		new UnityEngine.Color(121f / 255f, 82f / 255f, 56f / 255f, 1f),
		new UnityEngine.Color(220f / 255f, 10f / 255f, 10f / 255f, 1f)
	};
	[SerializeField]
	private UnityEngine.Color notReleaseSkillColor = new UnityEngine.Color(121f / 255f, 82f / 255f, 56f / 255f, 230f / 255f);


	[SerializeField]
	private UISprite m_SpriteKey;
	[SerializeField]
	private GameObject m_SpriteBase;


	private int m_SlotIndex;
	private UI_WeaponSkillDetail.Skill m_Skill;
	private int m_SlotLv;
	/// <summary>
	/// When true, the lock button is disabled unless this slot is already locked, so only unlocking
	/// stays possible.
	/// </summary>
	private bool m_ReachedMaxLockable;

	private UI_WeaponCustomDetailItem.DisplayType m_DisplayType;


	public int SlotIndex { get { return this.m_SlotIndex; } }
	public UI_WeaponSkillDetail.Skill Skill { get { return this.m_Skill; } }

	/// <summary>
	/// Setup gives level 0 to a null skill, so an empty slot always counts as unreleased.
	/// </summary>
	private bool m_IsRelease
	{
		get { return m_SlotLv > 0; }
	}


	private void OnDestroy()
	{
		// Drops the subscriber references when the item is destroyed.
		OnToggleSlotLock = null;
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup(int slotIndex, UI_WeaponSkillDetail.Skill skill, bool reachedMaxLockable, UI_WeaponCustomDetailItem.DisplayType type = UI_WeaponCustomDetailItem.DisplayType.None)
	{
		this.m_SlotIndex = slotIndex;
		this.m_Skill = skill;
		this.m_DisplayType = type;
		// A null skill yields level 0, which draws the slot as unreleased.
		this.m_SlotLv = (skill == null) ? 0 : skill.CustomSlotLv;
		this.m_ReachedMaxLockable = reachedMaxLockable;
		this.SetupUI();
	}

	/// <summary>
	/// Passes false for reachedMaxLockable, so the lock button is never disabled by the limit.
	/// </summary>
	public void Setup(int slotIndex, UI_WeaponSkillDetail.Skill skill, UI_WeaponCustomDetailItem.DisplayType type = UI_WeaponCustomDetailItem.DisplayType.None)
	{
		this.Setup(slotIndex, skill, false, type);
	}

	public void ShowLockButton( bool flag )
	{
		if( m_ObjSlotLock == null ) return;

		m_ObjSlotLock.TrySetActive( flag );
	}

	/// <summary>
	/// UIのセットアップ
	/// </summary>
	private void SetupUI()
	{
		// スキルアイコン
		if (this.m_ObjSkillIcon != null)
		{
			this.m_ObjSkillIcon.SetActive(this.m_IsRelease);

			if (this.m_IsRelease)
			{
				if (this.m_SpriteSkillIcon == null)
				{
					this.m_SpriteSkillIcon = this.m_ObjSkillIcon.GetComponent<UISprite>();
				}

				// The sprite name depends on both the slot index and the current level.
				this.m_SpriteSkillIcon.spriteName = UI_WeaponSkillDetail.Skill.GetCustomSlotIconName(this.m_SlotIndex, this.m_SlotLv);
			}
		}

		if (this.m_ObjNonSkillIcon != null)
		{ 
			this.m_ObjNonSkillIcon.SetActive(!this.m_IsRelease);
		}


		if (this.m_LabelNameDeco != null)
		{
			// Hidden first; SetupAutoSkillUI shows it again for long names when m_LabelName
			// exists.
			this.m_LabelNameDeco.gameObject.SetActive(false);
		}

		// オートスキル
		this.SetupAutoSkillUI();

		// ステータスラベル
		this.SetupStatusLabel();

		// 鍵
		if (this.m_ObjLock != null)
		{
			// The key mark appears only for a skill that exists but is not released yet; empty and
			// released slots hide it.
			this.m_ObjLock.SetActive(!this.m_IsRelease && this.m_Skill != null);
		}
		if (this.m_ButtonSlotLock != null)
		{
			bool flag = this.m_Skill != null;
			bool isLocked = flag && this.m_Skill.CustomLockStatus == WeaponModel.CustomSkillLockStatus.Locked;
			this.m_ButtonSlotLock.gameObject.SetActive(flag);
			this.m_MaskSlotLock.SetActive(flag && isLocked);
			// The name label and status base end at the lock button when the button is shown, and
			// at the original edge otherwise.
			var anchor = (flag) ? this.m_RightAnchorWithLockButton : this.m_RightAnchorOriginal;
			this.m_SpriteStatusBase.rightAnchor.target = anchor;
			this.m_LabelName.rightAnchor.target = anchor;
			if (flag)
			{
				// With the limit reached, an unlocked slot gets a disabled button, while a locked
				// slot stays enabled so it can be unlocked.
				this.m_ButtonSlotLock.isEnabled = (!this.m_ReachedMaxLockable || isLocked);
				this.m_SpriteSlotLock.spriteName = (!isLocked) ? "SkillLockButton_off" : "SkillLockButton_on";
			}
		}
	}

	/// <summary>
	/// オートスキルのUIセットアップ
	/// </summary>
	private void SetupAutoSkillUI()
	{
		string defaultName = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL);

		if (this.m_LabelName != null)
		{
			// A null skill or an empty name falls back to the no-skill message.
			this.m_LabelName.text = (this.m_Skill != null && !String.IsNullOrEmpty(this.m_Skill.Name)) ? this.m_Skill.Name : defaultName;
			this.m_LabelName.color = GetSkillNameColor();

			// The unreleased color overrides any skill color; the deco label below then copies the
			// final color.
			if( ! m_IsRelease )
			{
				m_LabelName.color = notReleaseSkillColor;
			}

			if (this.m_LabelNameDeco != null)
			{
				// With the default of 10, an 11-character name shows the deco label.
				this.m_LabelNameDeco.gameObject.SetActive(this.m_LabelName.text.Length > m_IntDefaultNameLength);
				this.m_LabelNameDeco.color = this.m_LabelName.color;
			}
		}
	}

	/// <summary>
	/// ステータスラベルのセットアップ
	/// </summary>
	private void SetupStatusLabel()
	{
		if (this.m_LabelStatus != null)
		{
			// The text and color are still set for any skill even when the label stays hidden
			// because the type is None.
			this.m_LabelStatus.gameObject.SetActive(this.m_DisplayType != DisplayType.None && this.m_Skill != null);
			if (this.m_Skill != null)
			{
				this.m_LabelStatus.text = GetStatusLabelString();
				// With max 3, level 2 takes index 1 and level 3 takes index 0; a max of 0 always
				// takes index 1.
				this.m_LabelStatus.color = (this.m_Skill.CustomSlotMaxLv <= 0 || this.m_SlotLv < this.m_Skill.CustomSlotMaxLv) ? this.dispStatusColors[1] : this.dispStatusColors[0];
			}
		}
	}

	/// <summary>
	/// ステータスラベルの文字列を取得
	/// </summary>
	private string GetStatusLabelString()
	{
		if (this.m_IsRelease)
		{
			// Multi-level slots show their level number; single-level slots show only the release
			// text.
			if (this.m_Skill.CustomSlotMaxLv > 1)
			{
				return string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_CUSTOM_SLOT_LV), this.m_SlotLv);
			}
			else
			{
				return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_CUSTOM_SKILL_RELEASE);
			}
		}
		else
		{
			// WeaponParam mode shows a plain not-released text; other modes format the release
			// condition with needExp.
			if( m_DisplayType == DisplayType.WeaponParam )
				return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EX_SOUL_BOARD_NO_RELEASE);

			return string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_CUSTOM_SKILL_RELEASE_CONDITION), this.m_Skill.needExp);
		}
	}

	/// <summary>
	/// スキル名の文字色を取得
	/// </summary>
	private UnityEngine.Color GetSkillNameColor()
	{
		// A skill with ColorType 0, or no skill, keeps the default color; otherwise the skill
		// derives its color from that default.
		if (this.m_Skill == null || this.m_Skill.ColorType == 0)
		{
			// 通常色
			return this.dispAutoSkillColors[0];
		}
		return this.m_Skill.GetAutoSkillNameColor(this.dispAutoSkillColors[0]);
	}

	/// <summary>
	/// 解放演出
	/// </summary>
	public void PlayReleaseAnim(float delay = 0.0f, System.Action onComplete = null)
	{
		// Starts the fade from the key's current alpha, so a half-faded key does not jump; uses 1
		// when there is no key sprite.
		float alpha = 1;
		if( m_SpriteKey != null )
		{
			alpha = m_SpriteKey.alpha;
		}

		// iTween finds UpdateLockFade and OnCompLockFade by method name on this GameObject, so
		// renaming those methods silently breaks the animation.
		iTween.ValueTo(
				this.gameObject,
				iTween.Hash(
					"name", "lock",
					"from", alpha,
					"to", 0.0f,
					"time", 0.20f,
					"delay", delay,
					"onupdate", "UpdateLockFade",
					"oncomplete", "OnCompLockFade",
					"oncompleteparams", onComplete
				)
			);
	}

	/// <summary>
	/// レベルアップ演出
	/// </summary>
	public void PlayLevelUpAnim(int slotLv, float delay, System.Action onComplete = null)
	{
		// Runs as a coroutine on this component, so deactivating or destroying the object stops it
		// before onComplete is called.
		this.StartCoroutine(this.PlayLevelUpAnimImpl(slotLv, delay, onComplete));
	}

	private IEnumerator PlayLevelUpAnimImpl(int slotLv, float delay, System.Action onComplete)
	{
		// The added 0.2 s equals the key fade time used in PlayReleaseAnim.
		yield return new WaitForSeconds(delay + 0.2f);

		// Changes only the displayed level; the skill's own CustomSlotLv is left as it was.
		this.m_SlotLv = slotLv;
		this.SetupUI();

		Util.SafeInvoke(onComplete);
	}

	// 鍵マークオブジェクトを取得
	public GameObject GetKeyObject(){
		// Returns m_SpriteBase, the key's base object, not the m_SpriteKey sprite that gets faded.
		return m_SpriteBase;
	}

	private void UpdateLockFade( float val ){
		if( m_SpriteKey != null )
		{
			m_SpriteKey.alpha = val;
		}
	}

	private void OnCompLockFade(System.Action onComplete)
	{
		// Release always shows level 1, whatever level the skill stores.
		this.m_SlotLv = 1;
		this.SetupUI();

		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// UIボタンイベント
	/// </summary>
	private void OnButton(GameObject buttonObject)
	{
		// Dispatches on the GameObject name; only "ButtonSlotLock" is handled and any other name
		// is ignored.
		switch (buttonObject.name)
		{
		case "ButtonSlotLock": this.OnToggleSlotLock(this); break;
		}
	}
}
