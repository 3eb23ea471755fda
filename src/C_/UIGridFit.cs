/*
 * Shrinks a grid's children and cell spacing so that all active child widgets fit the attached
 * widget's width or height, then lays them out with UIGrid's Reposition. The first call records
 * the first child's size and the cell sizes. These are restored once there is room for at least
 * one more child. Only the first child is measured, so the totals assume every child shares its
 * size.
 */
using UnityEngine;
using System.Collections.Generic;

// 指定したSizeサイズにGridを成形する
[RequireComponent(typeof(UIWidget))]
public class UIGridFit : UIGrid
{
    private UIWidget widget;
    /// <summary>
    /// Captured on the first Reposition that finds children and never cleared, so later restores
    /// always return to these values.
    /// </summary>
    private Vector2? defaultChildSize;
    private Vector2? defaultCellSpace;

    private UIWidget[] GetChildWiegets()
    {
        var widgets = new List<UIWidget>();

        for (int i = 0; i < transform.childCount; ++i)
        {
            var tr = transform.GetChild(i);
            if (!NGUITools.GetActive(tr.gameObject) && hideInactive) continue;

            var wg = tr.GetComponent<UIWidget>();
            if (wg == null) continue;
            widgets.Add(wg);
        }

        return widgets.ToArray();
    }

    // 子要素の総サイズを計算する
    private float CulcOverChildrenSize(UIWidget baseWidget, int nodeCount, bool isVertical)
    {
        // Returns how far the children overshoot the base widget along the axis; a positive value
        // means too large. Example: base 600, child 100, cell 120 and 6 children give 6*100 + 5*20
        // - 600 = 100.
        var childSize = (isVertical) ? baseWidget.height : baseWidget.width;
        var baseSize = (isVertical) ? this.widget.height : this.widget.width;
        var cellSize = (isVertical) ? this.cellHeight : this.cellWidth;
        var overSize = cellSize - childSize;

        var allChildSize = childSize * nodeCount + overSize * (nodeCount-1);
        var resizedValue = allChildSize - baseSize;

        return resizedValue;
    }

    private void Resize(float adjustValue, UIWidget[] childWidgets, bool isVertical)
    {
        var maxCount = childWidgets.Length;

        if (isVertical)
        {
            for (int i = 0; i < maxCount; ++i)
            {
                // Children shrink by the truncated whole amount while the cell shrinks by the
                // exact value: with 16.66, each child loses 16 and the cell loses 16.66.
                childWidgets[i].height -= (int)adjustValue;
            }
            this.cellHeight -= adjustValue;
        }
        else
        {
            for (int i = 0; i < maxCount; ++i)
            {
                childWidgets[i].width -= (int)adjustValue;
            }
            this.cellWidth -= adjustValue;
        }
    }

    private void DefaultResize(UIWidget[] childWidgets, bool isVertical)
    {
        // Restores both axes whatever isVertical is, and does nothing until the defaults have been
        // captured.
        if (defaultChildSize == null || defaultCellSpace == null) return;

        var maxCount = childWidgets.Length;
        for(int i=0; i<maxCount; ++i)
        {
            childWidgets[i].width = (int)defaultChildSize.Value.x;
            childWidgets[i].height = (int)defaultChildSize.Value.y;
        }

        this.cellWidth = defaultCellSpace.Value.x;
        this.cellHeight = defaultCellSpace.Value.y;
    }

    [ContextMenu("Reposition")]
    public override void Reposition ()
    {
        if (this.widget == null)
        {
            this.widget = GetComponent<UIWidget>();
        }

        var widgets = GetChildWiegets();
        var maxCount = widgets.Length;
        if (maxCount <= 0) return;

        
        if (defaultChildSize == null)
        {
            defaultChildSize = new Vector2(widgets[0].width, widgets[0].height);
        }
        if (defaultCellSpace == null)
        {
            defaultCellSpace = new Vector2(cellWidth, cellHeight);
        }

        bool isVertical = (this.arrangement == Arrangement.Vertical);

        // 最初のオブジェクトの衝突解消
        float resize = CulcOverChildrenSize(widgets[0], maxCount, isVertical);
        if (resize > 0)
        {
            // 一つあたりの調整値
            var adjustValue = resize / maxCount;

            // 小数点第二位で切り捨てる
            adjustValue = (Mathf.FloorToInt(adjustValue * 100)) * 0.01f;
                
            this.Resize(adjustValue, widgets, isVertical);
        }
        else
        {
            // Adding one child's size back tests whether the free space is at least a whole child;
            // if it is, the saved original sizes are restored.
            resize += ((isVertical) ? widgets[0].height : widgets[0].width);

            // 子要素がないと計算できないので、デフォルト値に戻す
            if (resize <=0 )
            {
                DefaultResize(widgets, isVertical);
            }
        }

        base.Reposition();
    }
}
