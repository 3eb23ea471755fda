/*
 * Builds a horizontal scroll list with one status item per unit and reports which unit is
 * centered. Open destroys the old items, resets the panel scroll and creates one item prefab per
 * unit, spaced 320 apart with the current unit at the origin. It then reports that unit through
 * m_OnCenter. Afterwards, UICenterOnChild's onStart triggers the same report for whichever child
 * gets centered. Weapon-button presses on an item go to m_OnButton, and icon taps open the unit
 * detail menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
///	ユニットステータス情報用のスクロールリスト.
/// </summary>
public class UI_UnitStatusList : MonoBehaviour
{
    //------------------------------------
    // データ.
    //------------------------------------
    [SerializeField]
    private UIPanel m_UIPanel;      // スクロール用パネル.
    [SerializeField]
    private UICenterOnChild m_UICenterOfChild;  // 中心子オブジェクト.

    /// <summary>
    /// リストボタンアイテム.
    /// </summary>
    public List<UI_UnitStatusListItem> m_Items = new List<UI_UnitStatusListItem>();
    /// <summary>
    /// Receives the unit of the centered item. It is raised both at the end of Open and whenever
    /// centering starts.
    /// </summary>
    public Action<UnitModel.Param> m_OnCenter;
    /// <summary>
    /// Receives the unit of the item whose weapon button was pressed. Items forward to it through
    /// the delegate built in Open.
    /// </summary>
    public Action<UnitModel.Param> m_OnButton;

    //------------------------------------
    // プロパティ.
    //------------------------------------
    public bool IsValid
    {
        // True only after Open has built at least one item.
        get { return m_Items.Count > 0; }
    }
    //------------------------------------
    // MonoBehaviour.
    //------------------------------------

    /// <summary>
    /// Awake.
    /// </summary>
    void Awake()
    {
        // Subscribed here and removed in OnDestroy, so the handler never outlives this component.
        m_UICenterOfChild.onStart += OnCenterOfChild;
    }

    /// <summary>
    /// Destroy.
    /// </summary>
    void OnDestroy()
    {
        m_UICenterOfChild.onStart -= OnCenterOfChild;
    }


    /// <summary>
    /// 中心オブジェクトのコールバック.
    /// </summary>
    void OnCenterOfChild()
    {
        // The centered object is read from UICenterOnChild at the moment onStart fires.
        OnCenterOfChild(m_UICenterOfChild.centeredObject);
    }

    /// <summary>
    /// 中心オブジェクトのコールバック.
    /// </summary>
    void OnCenterOfChild(GameObject centeredObject)
    {
        // Objects without an item component, or an unset m_OnCenter, are silently ignored.
        UI_UnitStatusListItem item = centeredObject.GetComponent<UI_UnitStatusListItem>();
        if (null != item && null != m_OnCenter)
            m_OnCenter(item.m_Unit);

    }

    /// <summary>
    /// スクロールリストアイテムを開く.
    /// </summary>
    public void Open(List<UnitModel.Param> units, int currentNo)
    {
        // ユニット数を超過しているIndexであれば0
        if (units.Count <= currentNo)
            currentNo = 0;

        // 現在存在するアイテムを全削除.
        foreach (var item in m_Items)
        {
            // Destroy takes effect at the end of the frame, so the Clear below is what drops the
            // references straight away.
            Destroy(item.gameObject);
        }

        m_Items.Clear();
        // Resets the panel scroll before the new items are placed around the origin.
        Util.ClearPanelScroll(m_UIPanel, Vector3.zero);

        // リストアイテム生成.
        foreach (var v in units.Select((v, i) => new { v, i }))
        {
            GameObject obj_item = Instantiate(Resources.Load("UI/Prefabs/UI_UnitStatusListItem")) as GameObject;
            obj_item.transform.parent = m_UIPanel.transform;
            obj_item.transform.localScale = Vector3.one;
            // Places the current unit at x=0. For example, with currentNo=2, index 0 lands at
            // -640, index 1 at -320 and index 3 at 320.
            obj_item.transform.localPosition = Vector3.right * 320 * (v.i - currentNo);
            UI_UnitStatusListItem item = obj_item.GetComponent<UI_UnitStatusListItem>();
            item.Open(v.v, delegate (UI_UnitStatusListItem listItem)
            {
                // ボタン選択時のイベント.
                if (null != m_OnButton)
                    m_OnButton(listItem.m_Unit);
            }, delegate (UI_UnitListItem unitItem)
            {
                // アイテム選択時のイベント.
                Singleton<OutGameManager>.I.Menu.OpenUnitDetail(unitItem.m_Unit, null);
            });
            // Items are added in unit order, so m_Items indices match the units list.
            m_Items.Add(item);
        }

        // With an empty units list, currentNo was reset to 0 but no item exists, so nothing is
        // reported.
        if (currentNo < m_Items.Count)
            OnCenterOfChild(m_Items[currentNo].gameObject);
    }
}
