/*
 * Builds one category's grid of item buttons from a shared item list, three per row, replacing any
 * buttons from the previous call. RefreshItems rebuilds the grid with the stored category and
 * textures, and getHeight reports the grid's height for layout. Pushes on any button are passed on
 * through OnPushItem.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class UI_RuneListRow : MonoBehaviour
{
    [SerializeField]
    private UILabel m_LabelRuneType;
    [SerializeField]
    private Transform  m_RowsTrans;

    private Dictionary<string, Texture2D> m_Textures;

    private int m_CategoryId;

    private Vector3 m_ItemPosOffset = new Vector3(-150, 0, 0);
    private Vector3 m_ItemPosMarginX = Vector3.right * 150f;
    private Vector3 m_ItemPosMarginY = Vector3.down * 180f;

    private int m_ItemColNum = 3;

    public Action<ItemModel.Param> OnPushItem;


    /// <summary>
    /// 内包しているアイテムリスト
    /// </summary>
    private List<UI_ItemListItemButton> m_UIListItems = new List<UI_ItemListItemButton>();

    public void SetItems(int categoryId, List<ItemModel.Param> items, Dictionary<string, Texture2D> textures)
    {
        m_CategoryId = categoryId;
        m_Textures = textures;

        foreach (var item in m_UIListItems)
        {
            Destroy(item.gameObject);
        }
        m_UIListItems.Clear();

        var filter = items.Where(w => w.cId == m_CategoryId);

        // The row title is the category name of the first matching item, or null when none match.
        m_LabelRuneType.text = filter.Select(w => w.cName).FirstOrDefault();

        int index = 0;
        foreach (var item in filter)
        {
            // Items whose image has no loaded texture are skipped without taking a grid cell, so
            // the grid stays packed.
            if (!textures.ContainsKey(item.GetImagePath()))
            {
                continue;
            }

            // With index 4, row 1 and col 1 give (-150,0,0) + (150,0,0) + (0,-180,0) = (0,-180,0).
            int row = index / m_ItemColNum;
            int col = index % m_ItemColNum;

            GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_ItemListItemButton")) as GameObject;
            obj.transform.parent = m_RowsTrans;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = m_ItemPosOffset + m_ItemPosMarginX * col + m_ItemPosMarginY * row;
            var itemBtn = obj.GetComponent<UI_ItemListItemButton>();
            itemBtn.SetItem(item, textures);
            itemBtn.OnPushItem = _item =>
            {
                // The row's OnPushItem is read at push time, so it can be assigned after the
                // buttons are built.
                if (OnPushItem != null) OnPushItem(_item);
            };

            m_UIListItems.Add(itemBtn);
            index++;
        }
    }

    public void RefreshItems(List<ItemModel.Param> items)
    {
        SetItems(m_CategoryId, items, m_Textures);
    }

    public float getHeight()
    {
        // Rows are (count-1)/3+1 with at least one row: 0 or 3 buttons give 180, and 4 buttons
        // give 360.
        int count = m_UIListItems.Count <= 0 ? 0 : m_UIListItems.Count - 1;
        return ((count / m_ItemColNum) + 1) * Mathf.Abs(m_ItemPosMarginY.y);
    }
}
