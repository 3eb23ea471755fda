/*
 * Shows one unit's level and combat stats as labels and hosts a unit icon created from a prefab.
 * Open must run first: it stores the unit and the weapon callback, fills the labels, and creates
 * the icon under m_UnitListItemParent. It then wires the icon's click to the caller's handler and
 * its long press to spawning an enhance tree. OnButton forwards presses on the object named
 * "Button" to the stored weapon callback.
 */
using UnityEngine;
using System;

/// <summary>
/// ユニットのステータス情報アイテム.
/// </summary>
public class UI_UnitStatusListItem : MonoBehaviour {

    //------------------------------------
    // データ.
    //------------------------------------
    // ユニットステータス情報.
    [SerializeField]
    private UILabel m_LabelLevel;   // レベル.
    [SerializeField]
    private UILabel m_LabelHP;      // HP.
    [SerializeField]
    private UILabel m_LabelSP;      // SP.
    [SerializeField]
    private UILabel m_LabelAtk;     // 攻撃力.
    [SerializeField]
    private UILabel m_LabelDef;     // 防御力.
    [SerializeField]
    private UILabel m_LabelHit;     // 命中力.
    [SerializeField]
    private UILabel m_LabelAgi;     // 回避力.
    [SerializeField]
    private GameObject m_UnitListItemParent;    // ユニットリストアイテム生成親.
    [SerializeField]
    public UIButton m_ButtonWeaponEquip;    // 武器装備ボタン.
    // ボタンコールバック.
    private Action<UI_UnitStatusListItem> m_OnButtonWeapon;
    // ユニットリストアイテム.
    private UI_UnitListItem m_UnitListItem;
    // ユニット.
    public UnitModel.Param m_Unit;

    //------------------------------------
    // メソッド.
    //------------------------------------

    /// <summary>
    /// 開く.
    /// </summary>
    public void Open(UnitModel.Param unit,System.Action<UI_UnitStatusListItem> onButtonWeapon,Action<UI_UnitListItem> onButtonIcon)
    {
        // m_Unit is read by the owning list when it reports centering and button presses.
        m_Unit = unit;
        m_OnButtonWeapon = onButtonWeapon;
        
        // ステータス.
        m_LabelLevel.text = m_Unit.Level.ToString();
        m_LabelHP.text = m_Unit.HP.ToString();
        m_LabelSP.text = m_Unit.SP.ToString();
        m_LabelAtk.text = m_Unit.Atk.ToString();
        m_LabelDef.text = m_Unit.Def.ToString();
        m_LabelHit.text = m_Unit.Hit.ToString();
        m_LabelAgi.text = m_Unit.Agi.ToString();

        // ユニットアイテム生成.
        GameObject obj_item = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
        obj_item.transform.parent = m_UnitListItemParent.transform;
        obj_item.transform.localScale = Vector3.one;
        obj_item.transform.localPosition = Vector3.zero;
        m_UnitListItem = obj_item.GetComponent<UI_UnitListItem>();        
        m_UnitListItem.Open(m_Unit);
        // Icon taps go straight to the caller's handler, without passing through this item.
        m_UnitListItem.m_OnClick = onButtonIcon;
        // A long press spawns an enhance tree as a child of this item, at zero scale and y=-1500.
        // The tree's m_OnClose destroys that same instance.
        m_UnitListItem.m_OnLongPress = delegate (UI_UnitListItem item)
        {
            GameObject obj = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTree")) as GameObject;
            obj.transform.parent = transform;
            obj.transform.localScale = Vector3.zero;
            obj.transform.localPosition = new Vector3(0, -1500, 0);
            var tree = obj.GetComponent<UI_UnitEnhanceTree>();
            tree.m_OnClose = () =>
            {
                Destroy(tree.gameObject);
            };
        };
    }

    /// <summary>
    /// ボタン押下時.
    /// </summary>
    private void OnButton(GameObject buttonObj)
    {
        // Only a button named "Button" is handled; any other name does nothing. An unset callback
        // is skipped.
        switch (buttonObj.name)
        {            
            case "Button":
                if (null != m_OnButtonWeapon)
                    m_OnButtonWeapon(this);
                break;
        }
    }
}
