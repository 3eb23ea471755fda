/*
 * Shows one weapon-attribute or element category with its icon, title and up to three unit icons.
 * SetWeaponAttribute and SetElemet rebuild the icons, destroying any earlier ones, and name
 * sprites after the enum value. Tapping an icon outside a coop lobby hides the monster info list
 * and opens unit detail, showing the list again on close. The callbacks registered through
 * AddListener are called around this.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_MonsterInfoCardListItem : MonoBehaviour
{
    #region SerializeField
    
	[SerializeField] private UISprite	m_SpriteTypeIcon;
	[SerializeField] private UISprite	m_SpriteTitleBase;
	[SerializeField] private UILabel	m_LabelType;
	[SerializeField] private GameObject	m_ObjUnitParent;

    #endregion

    #region フィールド

	/// <summary>
	/// Caps the number of icons created; extra units are ignored.
	/// </summary>
	const int CARD_ICON_MAX = 3;

    /** アイコンタップ時イベント */
    private System.Action m_OpenDetailCallback;
    /** 詳細を閉じた時のイベント */
    private System.Action m_CloseDetailCallback;
    /** アイコン */
    private List<UI_UnitListItem> m_UnitList = new List<UI_UnitListItem>();

    #endregion

    #region Publick

	/** リスナーを登録 */
    public void AddListener(System.Action onDetailOpen, System.Action onDetailClose)
    {
        // Replaces any earlier listeners. They are read only when an icon is tapped, so they can
        // be registered after the icons are built.
        m_OpenDetailCallback = onDetailOpen;
        m_CloseDetailCallback = onDetailClose;
    }

    #endregion

    #region MonoBehaviour

    private void OnDestroy()
    {
        DestroyCardIcons();
    }

    private void DestroyCardIcons()
    {
        for (int i = 0; i < m_UnitList.Count; i++)
        {
            UI_UnitListItem unit = m_UnitList[i];
            if (unit != null)
            {
                Destroy(unit.gameObject);
            }
        }
        // Cleared so that new icons are laid out from x 0 again.
        m_UnitList.Clear();
    }

    #endregion
    #region Private

    public void SetWeaponAttribute(Refer.WeaponAttribute attribute, List<UnitModel.Param> units)
    {
        CreateUnitList(units);

        int index = (int)attribute;
        // The sprite name uses the enum value padded to two digits, so value 3 gives att_ene_03.
        // The title base is left unchanged here.
        m_SpriteTypeIcon.spriteName = "att_ene_" + index.ToString("D2");
        m_LabelType.text = CardModel.GetWeaponAttributeText(attribute);
    }

    public void SetElemet(Refer.ElementType element, List<UnitModel.Param> units)
    {
        CreateUnitList(units);

        int index = (int)element;
        m_SpriteTypeIcon.spriteName = "att_" + index.ToString("D2");
        m_SpriteTitleBase.spriteName = "m_info_title_base_" + index.ToString("D2");
        m_LabelType.text = CardModel.GetElementTypeText(element);
        if (element == Refer.ElementType.Light)
        {
            // Light gets a fixed RGB of 101, 69, 49; other elements leave the label color as it
            // is.
            m_LabelType.color = new Color(101.0f / 255.0f, 69.0f / 255.0f, 49.0f / 255.0f, 1.0f);
        }
    }
    private void CreateUnitList(List<UnitModel.Param> units)
    {
        // ユニットアイコン生成
        DestroyCardIcons();
        // For example, five units give three icons and two units give two.
        int count = (units.Count <= CARD_ICON_MAX) ? units.Count : CARD_ICON_MAX;
        for (int i = 0; i < count; i++)
        {
            UI_UnitListItem unit = CreateUnitItem(units[i]);
            // Null units are skipped, so fewer icons than count can result. Later icons close the
            // gap because positions come from the list size.
            if(unit != null)m_UnitList.Add(unit);
        }
    }

    private UI_UnitListItem CreateUnitItem(UnitModel.Param unit)
    {
        if (unit == null) return null;

        GameObject pObj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
        pObj.transform.parent = m_ObjUnitParent.transform;
        pObj.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
        // Each icon is placed 180 units right of the previous one added: 0, 180, 360.
        float ofsX = m_UnitList.Count * 180;
        pObj.transform.localPosition = new Vector3(ofsX, 0f, 0f);

        // ユニットリストアイテム
        UI_UnitListItem uiUnitListItem = pObj.GetComponent<UI_UnitListItem>();
        uiUnitListItem.gameObject.SetActive(true);
        uiUnitListItem.Open(unit,
                            UI_UnitListItem.ParamShowType.None,
                            false, false, false, false, false, false, null, QuestModel.Param.TrialNpcIconType.NORMAL, false);

        // Tapping is enabled only when no coop manager exists or it is not in the lobby; inside a
        // lobby icons are not touchable.
        if (Singleton<CoopManager>.IsValid() == false || Singleton<CoopManager>.I.IsInLobby() == false)
        {
            uiUnitListItem.m_OnClick = (UI_UnitListItem data) =>
            {
                Util.SafeInvoke(m_OpenDetailCallback);
                Singleton<OutGameManager>.I.Menu.SetMonsterInfoListVisible(false);
                Singleton<OutGameManager>.I.Menu.OpenUnitDetail(data.m_Unit, () =>
                {
                    Util.SafeInvoke(m_CloseDetailCallback);
                    Singleton<OutGameManager>.I.Menu.SetMonsterInfoListVisible(true);
                });
            };
            uiUnitListItem.SetTouchEnable(true);
        }
        else
        {
            uiUnitListItem.SetTouchEnable(false);
        }
        
        // The layer is set after Open, so the whole created hierarchy is in SystemGUI.
        Util.SetLayerInChildren(uiUnitListItem.transform, "SystemGUI");

        return uiUnitListItem;
    }

    #endregion
}
