/*
 * Lays out a grid's children like NGUI's UIGrid, with three additions. It can step by each item's
 * measured widget bounds instead of fixed cells, push items or whole lines apart when their bounds
 * overlap, and align each line horizontally to a pivot. Reposition walks the children once,
 * placing each at the running line and item offsets and correcting it against the item before. A
 * line closes when maxPerLine items are placed; it is then corrected against the previous line and
 * passed to AdjustPivot. The trailing partial line is handled after the loop, and
 * onRepositionCompleted fires last.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// カスタマイズしたGrid
/// NGUI の GridのソースをClone
/// </summary>
public class UIGridCustom : UIGrid
{
    public enum Pivot
    {
        None = 0,
        Left,
        Right,
        Center
    }

    /// <summary>
    /// Horizontal alignment that AdjustPivot applies to each line; None leaves positions unchanged.
    /// </summary>
    public Pivot m_Pivot = Pivot.None;

    // ここで設定されていない場合は(各Itemの有効値未満でも)幅を詰める。
    // スクロール幅を調整したい事や、子要素の座標を数値で調整したいなどのケースで設定してください
    public bool m_IsNoMerginWidth;
    public bool m_IsNoMerginHeight;

    // 要素を上からoverwrap(重ね合わせ)で表示するかどうか
    public bool m_IsCovered;

    /// <summary>
    /// 配置完了時の処理
    /// </summary>
    public Action onRepositionCompleted;

    [ContextMenu("Reposition")]
	public override void Reposition ()
	{
        // Gathers the children in sibling order, dropping inactive ones only when hideInactive is
        // set.
        var ts = new List<Transform>();
		Transform t = transform;

        for ( int i = 0; i < t.childCount; ++i )
		{
            Transform tr = t.GetChild ( i );
            if ( tr )
            {
                if ( !hideInactive || tr.gameObject.activeSelf )
                {
                    ts.Add(tr);
                }
            }
		}

		if (sorted) Sort(ts);

		Vector3 lineOffset = Vector3.zero;
		Vector3 offset = Vector3.zero;
        Vector3 maxItemSizePerLine = Vector3.zero;

        // itemの比較サイズ(基準Item)
        Bounds prevChildBounds = new Bounds();
        // 比較すべきItemがあるかどうか
        bool isPrevChild = false;

        // lineの比較サイズ(基準Item)
        var prevLineBounds = new Bounds();
        // 比較すべきlineがあるかどうか
        bool isPrevLine = false;

        // 行データ
        var baseItemList = new List<Transform>();

        //item
        for (int i = 0, imax = ts.Count; i < imax; i++)
        {
            Transform trans = ts[i];
            
            if(trans.gameObject.activeSelf == false && hideInactive){
                continue;
            }
            
            // An item starts at the current line origin plus its offset within the line; z is kept
            // from the item so its depth is untouched.
            Vector3 pos = lineOffset + offset;
            pos.z = trans.localPosition.z;

            // 配置
            if (animateSmoothly && Application.isPlaying)
            {
                SpringPosition.Begin(trans.gameObject, pos, 15f);
            }
            else
            {
                trans.localPosition = pos;
            }

            // 重ね合わせ共通
            if (isPrevChild)
            {
                // Only the second and later items of a line are pushed away from the item before
                // them. This needs a bounds-based width or height, and items that are not meant to
                // overlap.
                if (m_IsNoMerginWidth || m_IsNoMerginHeight)
                {
                    if (!m_IsCovered)
                    {
                        var bounds = CalculateBoundsSize(base.transform, trans);
                        trans.localPosition += CalculateOverlapOffsetPerItem(bounds, prevChildBounds);
                    }
                }
            }

            // 行サイズ(cell : 個別セルサイズ/ bounds : 個別セルサイズ + 空き)
            float cCellHeight = cellHeight;
            // With bounds-based sizing the cell value becomes a gap added to the measured size:
            // with cellWidth 10 and items 100 wide, each item starts 110 further along. Bounds are
            // measured after the overlap push, so the next item is compared with the corrected
            // position.
            float cCellWidth = cellWidth;
            {
                var bounds = CalculateBoundsSize(base.transform, trans);

                prevChildBounds = bounds;
                isPrevChild = true;

                // マージンを調整
                if (this.m_IsNoMerginWidth)
                {
                    cCellWidth = bounds.size.x + cellWidth;
                }
                if (this.m_IsNoMerginHeight)
                {
                    cCellHeight = bounds.size.y + (cellHeight);
                }

                //最大サイズ調整
                maxItemSizePerLine = Vector3.Max(maxItemSizePerLine, bounds.size);
            }
            offset += (arrangement == Arrangement.Horizontal) ? new Vector3(cCellWidth, 0f, 0f) : new Vector3(0f, -cCellHeight, 0f);
            baseItemList.Add(trans);
            
			//改行
			if (baseItemList.Count >= this.maxPerLine && this.maxPerLine > 0 )
			{
                // 重ね合わせ
                if (!m_IsCovered)
                {
                    // The first closed line has no predecessor and stays put. Later lines move by
                    // their overlap with the previous line; the bounds kept for the next
                    // comparison are taken before this shift is applied.
                    Vector3 offset2 = Vector3.zero;
                    if (isPrevLine)
                    {
                        if (m_IsNoMerginWidth || m_IsNoMerginHeight)
                        {
                            var bounds = CalculateBoundsSize(baseItemList.ToArray());
                            offset2 = CalculateOverlapOffsetPerLine(bounds, prevLineBounds);
                        }
                    }

                    prevLineBounds = CalculateBoundsSize(baseItemList.ToArray());
                    isPrevLine = true;

                    for (int j = 0; j < baseItemList.Count; ++j)
				    {
                        baseItemList[j].localPosition += offset2;
                    }
                }
					
				// 位置を調整
				if (baseItemList.Count > 0 && this.arrangement != Arrangement.Vertical) {
					// Vertical grids skip per-line alignment here and align all items at once
					// after the loop.
					AdjustPivot (baseItemList.ToArray());
				}
					
                baseItemList.Clear ();
                // With bounds-based sizing, the line step is the largest item size seen in the
                // line, with no cell gap added, unlike the step between items.
                float lineCellHeight = cellHeight;
                float lineCellWidth = cellWidth;
                if (this.m_IsNoMerginWidth)
                {
                    lineCellWidth = maxItemSizePerLine.x;
                }
                if (this.m_IsNoMerginHeight)
                {
                    lineCellHeight = maxItemSizePerLine.y;
                }
                lineOffset += (this.arrangement == Arrangement.Horizontal) ?
				    new Vector3(0f, -lineCellHeight, 0f) : new Vector3 (lineCellWidth, 0f);
				// Clearing the in-line offset, the size maximum and then the previous-item flag
				// means a new line's first item is never compared with the last item of the line
				// before.
				offset = Vector3.zero;
                maxItemSizePerLine = Vector3.zero;

                // リセット
                isPrevChild = false;
			}
		}

        // The trailing, partly filled line gets the same overlap correction against the last
        // closed line; prevLineBounds is not updated afterwards because no line follows.
        if (isPrevLine)
        {
            if (m_IsNoMerginWidth || m_IsNoMerginHeight)
            {
                if (baseItemList.Count > 0 && !m_IsCovered)
                {
                    var bounds = CalculateBoundsSize(baseItemList.ToArray());
                    var lineOffset2 = CalculateOverlapOffsetPerLine(bounds, prevLineBounds);

                    for (int j = 0; j < baseItemList.Count; ++j)
                    {
                        baseItemList[j].localPosition += lineOffset2;
                    }
                }
            }
        }

        // 位置を調整
        if (baseItemList.Count > 0 && this.arrangement != Arrangement.Vertical)
        {
            // Full lines were already aligned in the loop, so only a trailing partial line is left
            // here. When the last line was full the list is empty and nothing moves twice.
            AdjustPivot(baseItemList.ToArray());
        }
        else if(this.arrangement == Arrangement.Vertical)
        {
            AdjustPivot(ts.ToArray());
        }

        if (keepWithinPanel && mPanel != null)
        {
            mPanel.ConstrainTargetToBounds(transform, true);
        }

        Util.SafeInvoke(onRepositionCompleted);
    }

    /// <summary>
    /// ItemのOffset計算
    /// </summary>
    private Vector3 CalculateOverlapOffsetPerItem(Bounds currentBounds, Bounds prevBounds)
    {
        // Horizontal: a negative gap between this item's left edge and the previous item's right
        // edge is undone by moving right. With previous max.x 50 and current min.x 40 the gap is
        // -10, so the item moves +10. Vertical: if this item's top is above the previous item's
        // bottom, it moves down by that amount.
        Vector3 offset2 = Vector3.zero;

        switch (arrangement)
        {
            case UIGrid.Arrangement.Horizontal:
                {
                    Vector3 currentOverlap = currentBounds.min - prevBounds.max;
                    if (m_IsNoMerginWidth && currentOverlap.x < 0f)
                    {
                        offset2 = new Vector3(-currentOverlap.x, 0);
                    }
                }
                break;
            case UIGrid.Arrangement.Vertical:
                {
                    Vector3 currentOverlap = currentBounds.max - prevBounds.min;
                    if (m_IsNoMerginHeight && currentOverlap.y > 0)
                    {
                        offset2 = new Vector3(0, -currentOverlap.y);
                    }
                }
                break;
        }
        
        return offset2;
    }

    /// <summary>
    /// LineのOffset計算
    /// </summary>
    private Vector3 CalculateOverlapOffsetPerLine(Bounds currentBounds, Bounds prevBounds)
    {
        // Same test as for items with the axes swapped, because the lines of a vertical grid sit
        // side by side and the lines of a horizontal grid stack downward.
        Vector3 offset2 = Vector3.zero;

        switch (arrangement)
        {
            case UIGrid.Arrangement.Vertical:
                {
                    Vector3 currentOverlap = currentBounds.min - prevBounds.max;
                    if (m_IsNoMerginWidth && currentOverlap.x < 0f)
                    {
                        offset2 = new Vector3(-currentOverlap.x, 0);
                    }
                }
                break;
            case UIGrid.Arrangement.Horizontal:
                {
                    Vector3 currentOverlap = currentBounds.max - prevBounds.min;
                    if (m_IsNoMerginHeight && currentOverlap.y > 0)
                    {
                        offset2 = new Vector3(0, -currentOverlap.y);
                    }
                }
                break;
        }
        
        return offset2;
    }

    private Bounds CalculateBoundsSize(Transform root, Transform target)
    {
        return NGUIMath.CalculateRelativeWidgetBounds(root, target, true);
    }

    private Bounds CalculateBoundsSize(Transform[] ts)
    {
        // Null or empty input yields an empty Bounds at the origin; otherwise the result encloses
        // every item's bounds relative to the grid.
        if ( ts == null || ts.Length <= 0 ) return new Bounds();

        var bounds = CalculateBoundsSize(base.transform, ts[0]);
        for (int i = 1; i < ts.Length; ++i)
        {
            var itemBounds = CalculateBoundsSize(transform, ts[i]);
            bounds.Encapsulate(itemBounds);
        }

        return bounds;
    }
    
    /// <summary>
    /// 位置調整
    /// </summary>
    private void AdjustPivot(Transform[] targetList)
    {
        //自身とターゲットの差異を計算
        var outline = CalculateBoundsSize(targetList);
        // Every item of the line moves by the same amount, so the line's outline meets the pivot
        // without changing spacing.
        var outline_diffPos = CalculateToPivot(m_Pivot, outline);

        for (int i = 0; i < targetList.Length; i++)
        {
            var target = targetList[i];
            target.localPosition += outline_diffPos;
        }
    }

    /// <summary>
    /// Pivot位置計算
    /// </summary>
    private Vector3 CalculateToPivot(Pivot pivot, Bounds bounds)
    {
        // Only x moves, since y and z are zeroed. With the grid's localPosition.x at 0 and a line
        // spanning x 0 to 300: Center gives -150, Left gives 0, Right gives -300, and None returns
        // zero.
        Vector3 result = Vector3.zero;

        // 自分の位置にあわせる
        switch (m_Pivot)
        {
            case Pivot.Center:
                result = transform.localPosition - bounds.center;
                result.y = 0f;
                break;

            case Pivot.Left:
                var bLeft = bounds.center - new Vector3(bounds.extents.x, 0f, 0f);
                result = transform.localPosition - bLeft;
                result.y = 0f;
                break;

            case Pivot.Right:
                var bRight = bounds.center + new Vector3(bounds.extents.x, 0f, 0f);
                result = transform.localPosition - bRight;
                result.y = 0f;
                break;
        }
        
        // Outlineは触らない
        result.z = 0f;

        return result;
    }
}
