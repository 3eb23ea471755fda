/*
 * Renders one monster card for the quest info window and the small attribute icons inside it.
 * Setup fills in the name, the race text, element-tinted backgrounds and an async thumbnail, then
 * rebuilds two icon grids: weak points under m_ObjWeakParent, and resistances or absorptions under
 * m_ObjResistParent. Each grid places an icon according to the current count of its list, so the
 * order of creation decides the position. A status line lists stun and the enabled abnormal
 * states, and ChangeView flips between the icon block and that line. The parent list reads the
 * window height and the weak icon types after Setup, so Setup must run first.
 */
using System.Collections.Generic;
using System.Linq;
using Message;
using UnityEngine;

/// <summary>
/// Single icon: a sprite picked from a weapon attribute or an element value, plus an absorb marker;
/// it remembers which value was applied.
/// </summary>
public class UI_MonsterInfoListItemIcon : MonoBehaviour
{
	[SerializeField]
	private UISprite m_SpriteIcon;

	[SerializeField]
	private UISprite m_SpriteSuction;

	private Refer.WeaponAttribute weaponType;

	private Refer.ElementType elementType;

	public Refer.WeaponAttribute WeaponType => weaponType;

	public Refer.ElementType ElementType => elementType;

	/// <summary>
	/// Accepts values 1 to 4 and names the sprite with two digits, e.g. 3 gives "att_ene_03"; other
	/// values leave the sprite and WeaponType unchanged, so WeaponType stays 0 on element icons.
	/// </summary>
	public void SetWeaponAttributeIcon(Refer.WeaponAttribute attribute)
	{
		int value = (int)attribute;
		if (value > 0 && value < 5)
		{
			m_SpriteIcon.spriteName = "att_ene_" + value.ToString("D2");
			weaponType = attribute;
		}
	}

	/// <summary>
	/// Accepts values 1 to 5, e.g. 5 gives "att_05"; values outside that range keep the previous
	/// sprite and ElementType.
	/// </summary>
	public void SetElementIcon(Refer.ElementType element)
	{
		int value = (int)element;
		if (value > 0 && value < 6)
		{
			m_SpriteIcon.spriteName = "att_" + value.ToString("D2");
			elementType = element;
		}
	}

	public void SetSuctionIcon(bool isVisible)
	{
		m_SpriteSuction.gameObject.SetActive(isVisible);
	}
}
public class UI_MonsterInfoListItem : MonoBehaviour
{
	public enum OtherNote
	{
		None,
		IsParts,
		ChangeBlock
	}

	/// <summary>
	/// Same values as the Setup defaults for m_iconMaxNum and m_iconSpace.
	/// </summary>
	protected const int ICON_MAX_NUM = 5;

	protected const float ICON_SPACE = 42f;

	[SerializeField]
	private UILabel m_LabelName;

	[SerializeField]
	private UITexture m_TextureIcon;

	[SerializeField]
	private UILabel[] m_LabelRace;

	[SerializeField]
	private UISprite[] m_SpriteRace;

	[SerializeField]
	private UILabel m_LabelStatus;

	[SerializeField]
	private UILabel m_LabelOther;

	[SerializeField]
	private UISprite m_SpriteNameBase;

	[SerializeField]
	private UISprite m_SpriteWindowBase;

	[SerializeField]
	private GameObject m_ObjWeakParent;

	[SerializeField]
	private GameObject m_ObjResistParent;

	[SerializeField]
	private GameObject m_ObjBlock;

	[SerializeField]
	private GameObject m_ObjStatus;

	private QuestModel.Param.MonsterInfo m_info;

	private List<UI_MonsterInfoListItemIcon> m_weakIconList = new List<UI_MonsterInfoListItemIcon>();

	private List<UI_MonsterInfoListItemIcon> m_blockIconList = new List<UI_MonsterInfoListItemIcon>();

	/// <summary>
	/// Icons per grid row and horizontal spacing, both replaced by Setup's arguments.
	/// </summary>
	private int m_iconMaxNum = 5;

	private float m_iconSpace = 42f;

	/// <summary>
	/// Indexed by the clamped element index 0 to 5; indexes 0 to 4 are translucent white and index
	/// 5 is an opaque gold tone.
	/// </summary>
	protected Color[] m_raceBaseColor = new Color[6]
	{
		new Color(1f, 1f, 1f, 0.7f),
		new Color(1f, 1f, 1f, 0.7f),
		new Color(1f, 1f, 1f, 0.7f),
		new Color(1f, 1f, 1f, 0.7f),
		new Color(1f, 1f, 1f, 0.7f),
		new Color(230f / 255f, 185f / 255f, 95f / 255f)
	};

	/// <summary>
	/// Returns 0 before Setup; the parent list compares this value to skip duplicate monsters.
	/// </summary>
	public int MonsterId
	{
		get
		{
			if (m_info == null)
			{
				return 0;
			}
			return m_info.id;
		}
	}

	protected virtual void Destroy()
	{
		DestroyIcon();
	}

	/// <summary>
	/// Called at the start of Setup so that a repeated Setup replaces the icons instead of adding
	/// to them.
	/// </summary>
	protected virtual void DestroyIcon()
	{
		for (int i = 0; i < m_weakIconList.Count; i++)
		{
			UI_MonsterInfoListItemIcon weakIcon = m_weakIconList[i];
			if (weakIcon != null)
			{
				UnityEngine.Object.Destroy(weakIcon.gameObject);
			}
		}
		for (int j = 0; j < m_blockIconList.Count; j++)
		{
			UI_MonsterInfoListItemIcon blockIcon = m_blockIconList[j];
			if (blockIcon != null)
			{
				UnityEngine.Object.Destroy(blockIcon.gameObject);
			}
		}
		m_weakIconList.Clear();
		m_blockIconList.Clear();
	}

	public void Setup(QuestModel.Param.MonsterInfo info, int iconMaxNum = 5, float iconSpace = 42f)
	{
		RaceNameMasterModel.Param raceNameMaster = Singleton<GlobalDataManager>.I.m_RaceNameMaster;
		m_info = info;
		m_LabelName.text = m_info.name;
		m_iconMaxNum = iconMaxNum;
		m_iconSpace = iconSpace;
		// Race text is written only when more than one race label is serialized, and always into
		// the first label; ids from lineage, then tribe, are joined with "／", and an empty list
		// shows GetRaceName(0).
		if (m_LabelRace.Count() > 1)
		{
			List<int> list = new List<int>();
			list.AddRange(m_info.lineage);
			list.AddRange(m_info.tribe);
			if (list.Count <= 0)
			{
				m_LabelRace[0].text = raceNameMaster.GetRaceName(0);
			}
			else
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (i == 0)
					{
						m_LabelRace[0].text = raceNameMaster.GetRaceName(list[i]);
						continue;
					}
					m_LabelRace[0].text += "／";
					m_LabelRace[0].text += raceNameMaster.GetRaceName(list[i]);
				}
			}
		}
		// Element values outside 0..5 fall back to 0, which keeps m_raceBaseColor and the sprite
		// name in range; e.g. 5 gives "m_info_title_base_05" and a dark name color.
		int elementIndex = ((info.elementType >= 0 && info.elementType < 6) ? info.elementType : 0);
		int s = 0;
		for (int spriteCount = m_SpriteRace.Count(); s < spriteCount; s++)
		{
			m_SpriteRace[s].color = m_raceBaseColor[elementIndex];
		}
		m_SpriteNameBase.spriteName = "m_info_title_base_" + elementIndex.ToString("D2");
		if (elementIndex == 5)
		{
			m_LabelName.color = new Color(101f / 255f, 69f / 255f, 49f / 255f, 1f);
		}
		// Secret monsters keep the prefab's texture; otherwise the callback assigns the texture
		// only when this card still exists and the asset loaded.
		if (!m_info.isSecret)
		{
			Singleton<ResourceManager>.I.LoadAsyncRequest(GetMonsterIconPath(m_info.id), this, delegate(AssetModel asset)
			{
				if (!(this == null) && asset != null && asset.asset != null)
				{
					m_TextureIcon.mainTexture = asset.asset as Texture2D;
				}
			}, true, false, true);
		}
		DestroyIcon();
		WeaponAttributeBlock weaponBlock = info.WeaponBlock;
		AttributeBlock elementBlock = info.ElementBlock;
		// Resistances under threshold 30 are counted across both blocks; eight or more switch both
		// the weak and the resistance queries to 31 instead of 0 and 30.
		int weaponResistCount = weaponBlock.GetResistanceList(30).Count();
		int elementResistCount = elementBlock.GetResistanceList(30).Count();
		int resistCount = weaponResistCount + elementResistCount;
		bool isManyResist = resistCount >= 8;
		int elementType = 0;
		if (isManyResist)
		{
			elementType = 31;
		}
		if (weaponBlock != null)
		{
			List<int> weakPointList = weaponBlock.GetWeakPointList(isManyResist ? elementType : 0);
			for (int j = 0; j < weakPointList.Count; j++)
			{
				// The grid slot comes from the count so far, using integer division: with 5 icons
				// per row and 42 spacing, the 7th icon (count 6) lands at x = 42, y = −49.
				float posX = m_weakIconList.Count() % m_iconMaxNum * iconSpace;
				float posY = m_weakIconList.Count() / m_iconMaxNum * -49f;
				UI_MonsterInfoListItemIcon weaponAttributeIcon = GetWeaponAttributeIcon((Refer.WeaponAttribute)weakPointList[j], m_ObjWeakParent.transform, posX, posY);
				m_weakIconList.Add(weaponAttributeIcon);
			}
			List<int> resistanceList = weaponBlock.GetResistanceList(isManyResist ? elementType : 30);
			for (int k = 0; k < resistanceList.Count; k++)
			{
				float posX2 = m_blockIconList.Count() % m_iconMaxNum * iconSpace;
				float posY2 = m_blockIconList.Count() / m_iconMaxNum * -49f;
				UI_MonsterInfoListItemIcon weaponAttributeIcon2 = GetWeaponAttributeIcon((Refer.WeaponAttribute)resistanceList[k], m_ObjResistParent.transform, posX2, posY2);
				m_blockIconList.Add(weaponAttributeIcon2);
			}
		}
		if (elementBlock != null)
		{
			List<int> weakPointList2 = elementBlock.GetWeakPointList(isManyResist ? elementType : 0);
			for (int l = 0; l < weakPointList2.Count; l++)
			{
				Refer.ElementType elementType2 = (Refer.ElementType)weakPointList2[l];
				// A weak element that fails IsElementIconLastJudge goes into the resistance grid
				// with the absorb marker instead of the weak grid.
				if (IsElementIconLastJudge(m_info, elementType2))
				{
					CreateRegistIcon(m_weakIconList, m_ObjWeakParent.transform, elementType2, isAbsorb: false);
				}
				else
				{
					CreateRegistIcon(m_blockIconList, m_ObjResistParent.transform, elementType2, isAbsorb: true);
				}
			}
			// Resistance grid order is: weapon resistances, weak elements moved here, absorptions,
			// then element resistances.
			CreateElementAbsorptList();
			List<int> resistanceList2 = elementBlock.GetResistanceList(isManyResist ? elementType : 30);
			for (int m = 0; m < resistanceList2.Count; m++)
			{
				CreateRegistIcon(m_blockIconList, m_ObjResistParent.transform, (Refer.ElementType)resistanceList2[m], isAbsorb: false);
			}
		}
		SetStatusBlockLabel();
	}

	protected UI_MonsterInfoListItemIcon GetWeaponAttributeIcon(Refer.WeaponAttribute attribute, Transform trans, float posX, float posY)
	{
		GameObject iconObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_MonsterInfoListItemIcon")) as GameObject;
		iconObject.transform.parent = trans;
		iconObject.transform.localScale = Vector3.one;
		iconObject.transform.localPosition = new Vector3(posX, posY, 0f);
		UI_MonsterInfoListItemIcon icon = iconObject.GetComponent<UI_MonsterInfoListItemIcon>();
		icon.gameObject.SetActive(value: true);
		icon.SetWeaponAttributeIcon(attribute);
		Util.SetLayerInChildren(icon.transform, "SystemGUI");
		return icon;
	}

	protected UI_MonsterInfoListItemIcon GetElementAttributeIcon(Refer.ElementType element, Transform trans, float posX, float posY)
	{
		GameObject iconObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_MonsterInfoListItemIcon")) as GameObject;
		iconObject.transform.parent = trans;
		iconObject.transform.localScale = Vector3.one;
		iconObject.transform.localPosition = new Vector3(posX, posY, 0f);
		UI_MonsterInfoListItemIcon icon = iconObject.GetComponent<UI_MonsterInfoListItemIcon>();
		icon.gameObject.SetActive(value: true);
		icon.SetElementIcon(element);
		Util.SetLayerInChildren(icon.transform, "SystemGUI");
		return icon;
	}

	protected string GetMonsterIconPath(int id)
	{
		return "TexturesDL/Monster/ThumbnailTextures/mns_" + id.ToString("D8") + ".png";
	}

	public static bool IsElementIconLastJudge(QuestModel.Param.MonsterInfo info, Refer.ElementType element)
	{
		// Returns false only for the four listed script numbers, each paired with one element;
		// every other case returns true.
		int scriptNo = Monster.GetScriptNo(info.id);
		bool result = true;
		switch (scriptNo)
		{
		case 1014:
			if (element == Refer.ElementType.Fire)
			{
				result = false;
			}
			break;
		case 1030:
			if (element == Refer.ElementType.Water)
			{
				result = false;
			}
			break;
		case 1031:
			if (element == Refer.ElementType.Thunder)
			{
				result = false;
			}
			break;
		case 1046:
			if (element == Refer.ElementType.Dark)
			{
				result = false;
			}
			break;
		}
		return result;
	}

	protected void CreateRegistIcon(List<UI_MonsterInfoListItemIcon> iconList, Transform parentTransform, Refer.ElementType element, bool isAbsorb)
	{
		// Uses the passed list's own count, so the weak and resistance grids are laid out
		// independently.
		float posX = iconList.Count() % m_iconMaxNum * m_iconSpace;
		float posY = iconList.Count() / m_iconMaxNum * -49f;
		UI_MonsterInfoListItemIcon elementAttributeIcon = GetElementAttributeIcon(element, parentTransform, posX, posY);
		elementAttributeIcon.SetSuctionIcon(isAbsorb);
		iconList.Add(elementAttributeIcon);
	}

	private void CreateElementAbsorptList()
	{
		// Adds absorb icons in the fixed order Fire, Water, Thunder, Dark, Light, one for each
		// positive absorb value.
		if (m_info != null)
		{
			if (m_info.fireAbsorpt > 0)
			{
				CreateRegistIcon(m_blockIconList, m_ObjResistParent.transform, Refer.ElementType.Fire, isAbsorb: true);
			}
			if (m_info.waterAbsorpt > 0)
			{
				CreateRegistIcon(m_blockIconList, m_ObjResistParent.transform, Refer.ElementType.Water, isAbsorb: true);
			}
			if (m_info.thunderAbsorpt > 0)
			{
				CreateRegistIcon(m_blockIconList, m_ObjResistParent.transform, Refer.ElementType.Thunder, isAbsorb: true);
			}
			if (m_info.blackAbsorpt > 0)
			{
				CreateRegistIcon(m_blockIconList, m_ObjResistParent.transform, Refer.ElementType.Dark, isAbsorb: true);
			}
			if (m_info.whiteAbsorpt > 0)
			{
				CreateRegistIcon(m_blockIconList, m_ObjResistParent.transform, Refer.ElementType.Light, isAbsorb: true);
			}
		}
	}

	/// <summary>
	/// The parent list stacks cards using this height, which it reads right after Setup.
	/// </summary>
	public float GetWindowSize()
	{
		return m_SpriteWindowBase.height;
	}

	public void SetOtherLabel(OtherNote type)
	{
		// Text is appended, not replaced, so repeated calls keep earlier notes; showing any note
		// sets the window height to 196, which GetWindowSize returns from then on.
		if (type == OtherNote.None)
		{
			m_LabelOther.gameObject.SetActive(false);
			return;
		}
		switch (type)
		{
		case OtherNote.IsParts:
			m_LabelOther.text += "パーツごとに耐性が違います。";
			break;
		case OtherNote.ChangeBlock:
			m_LabelOther.text += "ゲーム中耐性が変化します。";
			break;
		}
		m_LabelOther.gameObject.SetActive(true);
		m_SpriteWindowBase.height = 196;
	}

	private void SetStatusBlockLabel()
	{
		if (m_info != null)
		{
			// Joins stun (when faint > 0) and each enabled state with "、"; e.g. faint 1 with
			// states Poison and Sleep gives the stun, poison and sleep messages in that order, and
			// with nothing listed the label is empty.
			List<int> enableAbnormalState = m_info.EnableAbnormalState;
			string text = string.Empty;
			if (m_info.faint > 0)
			{
				text += Singleton<MessageManager>.I.GetMessage(Common_msg.STATUS_STAN);
				if (enableAbnormalState.Count() > 0)
				{
					text += "、";
				}
			}
			for (int i = 0; i < enableAbnormalState.Count(); i++)
			{
				Refer.AbnormalState state = (Refer.AbnormalState)enableAbnormalState[i];
				if (i > 0)
				{
					text += "、";
				}
				text += GetStatusName(state);
			}
			m_LabelStatus.text = text;
		}
	}

	public static string GetStatusName(Refer.AbnormalState state)
	{
		// States without a case resolve to the BLANK message.
		Common_msg msgId = Common_msg.BLANK;
		switch (state)
		{
		case Refer.AbnormalState.Flame:
			msgId = Common_msg.WEAPON_ADDITIONAL_EFFECT_BURN;
			break;
		case Refer.AbnormalState.Slow:
			msgId = Common_msg.WEAPON_ADDITIONAL_EFFECT_SLOW;
			break;
		case Refer.AbnormalState.Shock:
			msgId = Common_msg.WEAPON_ADDEFFECT_SHOCK;
			break;
		case Refer.AbnormalState.DontMove:
			msgId = Common_msg.STATUS_DONTMOVE;
			break;
		case Refer.AbnormalState.Poison:
			msgId = Common_msg.WEAPON_ADDEFFECT_POISON;
			break;
		case Refer.AbnormalState.Dark:
			msgId = Common_msg.WEAPON_ADDEFFECT_DARKNESS;
			break;
		case Refer.AbnormalState.Freeze:
			msgId = Common_msg.WEAPON_ADDEFFECT_FREEZE;
			break;
		case Refer.AbnormalState.DevilFreeze:
			msgId = Common_msg.WEAPON_ADDITIONAL_EFFECT_DEVILFREEZE;
			break;
		case Refer.AbnormalState.Sleep:
			msgId = Common_msg.WEAPON_ADDITIONAL_EFFECT_SLEEP;
			break;
		case Refer.AbnormalState.Stickiness:
			msgId = Common_msg.STATUS_STICKINESS;
			break;
		case Refer.AbnormalState.SuperiorSleep:
			msgId = Common_msg.STATUS_SUPERIORSLEEP;
			break;
		case Refer.AbnormalState.Dominant:
			msgId = Common_msg.STATUS_DOMINANT;
			break;
		case Refer.AbnormalState.DebuffAtkDown:
			msgId = Common_msg.STATUS_DOWN_ATTACK;
			break;
		case Refer.AbnormalState.DebuffDefDown:
			msgId = Common_msg.STATUS_DOWN_DEFENCE;
			break;
		case Refer.AbnormalState.DebuffAllElementDown:
			msgId = Common_msg.STATUS_DOWN_ELEMENT;
			break;
		case Refer.AbnormalState.DebuffAllStatusDown:
			msgId = Common_msg.STATUS_DOWN_STATUSBLOCK;
			break;
		case Refer.AbnormalState.DebuffWeakBlockDown:
			msgId = Common_msg.STATUS_DOWN_WEAKWEAPON;
			break;
		case Refer.AbnormalState.SuperiorFlame:
			msgId = Common_msg.STATUS_SUPERIORFLAME;
			break;
		case Refer.AbnormalState.SuperiorFaint:
			msgId = Common_msg.STATUS_SUPERIORFAINT;
			break;
		}
		return Singleton<MessageManager>.I.GetMessage(msgId);
	}

	public void ChangeView()
	{
		// Each object flips on its own, so the two views alternate only if they start in opposite
		// states.
		m_ObjBlock.gameObject.SetActive(!m_ObjBlock.activeSelf);
		m_ObjStatus.gameObject.SetActive(!m_ObjStatus.activeSelf);
	}

	public bool IsIconView()
	{
		return m_ObjBlock.gameObject.activeSelf;
	}

	public List<int> GetWeakWeapon()
	{
		// Returns only icons with a nonzero WeaponType, that is, weapon icons whose value was
		// accepted.
		List<int> list = new List<int>();
		for (int i = 0; i < m_weakIconList.Count; i++)
		{
			UI_MonsterInfoListItemIcon icon = m_weakIconList[i];
			if (icon.WeaponType != 0)
			{
				list.Add((int)icon.WeaponType);
			}
		}
		return list;
	}

	public List<int> GetWeakElement()
	{
		// Mirrors GetWeakWeapon for element icons in the weak grid only; weak elements moved to
		// the resistance grid are not included.
		List<int> list = new List<int>();
		for (int i = 0; i < m_weakIconList.Count; i++)
		{
			UI_MonsterInfoListItemIcon icon = m_weakIconList[i];
			if (icon.ElementType != 0)
			{
				list.Add((int)icon.ElementType);
			}
		}
		return list;
	}
}
