/*
 * Lays out a titled sub-group of event location items. Open appends the given items, sorts them
 * with the item RestTime comparer, moves each one under the grid and stacks them downward, then
 * records the total background height. UpdateSortParameter gives the group each item sort key's
 * minimum. This lets the nested comparers order sub-groups the same way the items are ordered.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UI_EventLocationListSubGroup : MonoBehaviour
{
    [SerializeField]
    private UILabel m_Label;
    [SerializeField]
    private UIGridCustom m_Grid;

    /// <summary>
    /// Each item is shrunk to this scale. HeightOffset reserves space above the first item and is
    /// also counted in the background height.
    /// </summary>
    private const float ItemScale = 0.92f;
    private static readonly float HeightOffset = 51.0f;

    private int m_BGHeight;

    /// <summary>
    /// Items are appended by Open, so items from an earlier call stay in the list and are laid out
    /// again.
    /// </summary>
    private List<UI_EventLocationListItem> m_ItemList = new List<UI_EventLocationListItem>();

    public int RecommendOrder { get; set; }
    public int StatusOrder { get; set; }
    public int RestTime { get; set; }
    public int LastPlayed { get; set; }
    public int Popular { get; set; }

    public static GameObject CreatePrefab(Transform parent)
    {
        var obj = Instantiate(Resources.Load("UI/Prefabs/UI_EventLocationListSubGroup")) as GameObject;
        obj.transform.SetParentAndReset(parent);
        return obj;
    }

    /// <summary>
    /// The items are always sorted with the RestTime comparer, whatever sort type is chosen
    /// elsewhere.
    /// </summary>
    public void Open(List<UI_EventLocationListItem> itemList, string subCategoryName)
    {
        m_Label.text = subCategoryName;

        // ロケーション順を保存
        if (itemList.Count > 0)
        {
            m_ItemList.AddRange(itemList);
            var comparer = UI_EventLocationListItem.CreateComparer(ConfigModel.Param.SortTypeEvent.RestTime);
            m_ItemList.Sort(comparer);
        }

        // サブカテゴリ内のアイテムの配置
        float height = -HeightOffset;
        float bgHeight = HeightOffset;
        for (int i = 0, size = m_ItemList.Count; i < size; ++i)
        {
            var itemUI = m_ItemList[i];
            itemUI.transform.parent = m_Grid.transform;
            itemUI.transform.localScale = new Vector3(ItemScale, ItemScale, 1.0f);

            float itemHeight = m_Grid.cellHeight;

            float itemY = height - itemHeight * 0.5f;

            itemUI.transform.localPosition = new Vector3(0.0f, itemY, 0.0f);
            height = height - itemHeight;

            bgHeight = bgHeight + itemHeight;
        }

        // The height is floored to a whole number, and GetHeight returns it as a float.
        m_BGHeight = Mathf.FloorToInt(bgHeight);
    }

    public float GetHeight()
    {
        return m_BGHeight;
    }

    /// <summary>
    /// Each key takes its minimum separately, so one group's keys can come from different items. An
    /// empty list leaves the previous values, which are 0 if never set.
    /// </summary>
    public void UpdateSortParameter()
    {
        // サブカテゴリ内の値の最小値をサブカテゴリの値として適用
        if (m_ItemList.Count == 0)
        {
            return;
        }
        RecommendOrder = m_ItemList.Min(it => it.RecommendOrder);
        StatusOrder = m_ItemList.Min(it => it.StatusOrder);
        RestTime = m_ItemList.Min(it => it.RestTime);
        LastPlayed = m_ItemList.Min(it => it.LastPlayed);
        Popular = m_ItemList.Min(it => it.Popular);
    }

    /// <summary>
    /// Any unlisted sort type falls back to the recommend order.
    /// </summary>
    public static IComparer<UI_EventLocationListSubGroup> CreateComparer(ConfigModel.Param.SortTypeEvent type)
    {
        switch (type)
        {
            case ConfigModel.Param.SortTypeEvent.Recommend: return new ComparerRecommend();
            case ConfigModel.Param.SortTypeEvent.LastPlayed: return new ComparerLastPlayed();
            case ConfigModel.Param.SortTypeEvent.RestTime: return new ComparerRestTime();
            case ConfigModel.Param.SortTypeEvent.Popular: return new ComparerPopular();
            default: return new ComparerRecommend();
        }
    }

    // 比較スーパークラス
    public class ComparerBase : IComparer<UI_EventLocationListSubGroup>
    {
        public ComparerBase() { }

        /// <summary>
        /// Compares up to three keys in turn, and the first non-zero result decides. Levels a
        /// subclass leaves alone return 0 and count as a tie.
        /// </summary>
        public int Compare(UI_EventLocationListSubGroup x, UI_EventLocationListSubGroup y)
        {
            int compare1 = this.CompareFirst(x, y);
            if (compare1 != 0) return compare1; // 0以外だったらそのまま戻り値にして終了

            int compare2 = this.CompareSecond(x, y);
            if (compare2 != 0) return compare2; // 0以外だったらそのまま戻り値にして終了

            return this.CompareThird(x, y);
        }

        protected int CompareDefault(UI_EventLocationListSubGroup x, UI_EventLocationListSubGroup y)
        {
            return x.RecommendOrder - y.RecommendOrder;
        }

        protected virtual int CompareFirst(UI_EventLocationListSubGroup x, UI_EventLocationListSubGroup y) { return 0; }
        protected virtual int CompareSecond(UI_EventLocationListSubGroup x, UI_EventLocationListSubGroup y) { return 0; }
        protected virtual int CompareThird(UI_EventLocationListSubGroup x, UI_EventLocationListSubGroup y) { return 0; }
    }

    // その比較クラス
    public class ComparerRecommend : ComparerBase
    {
        public ComparerRecommend() : base() { }

        protected override int CompareFirst(UI_EventLocationListSubGroup x, UI_EventLocationListSubGroup y) { return this.CompareDefault(x, y); }
    }

    public class ComparerRestTime : ComparerBase
    {
        public ComparerRestTime() : base() { }

        /// <summary>
        /// Groups with no completed location (StatusOrder 0) sort ahead of the rest, then lower
        /// RestTime, then lower RecommendOrder.
        /// </summary>
        protected override int CompareFirst(UI_EventLocationListSubGroup x, UI_EventLocationListSubGroup y) { return x.StatusOrder - y.StatusOrder; }
        protected override int CompareSecond(UI_EventLocationListSubGroup x, UI_EventLocationListSubGroup y) { return x.RestTime - y.RestTime; }
        protected override int CompareThird(UI_EventLocationListSubGroup x, UI_EventLocationListSubGroup y) { return this.CompareDefault(x, y); }
    }

    public class ComparerLastPlayed : ComparerBase
    {
        public ComparerLastPlayed() : base() { }

        protected override int CompareFirst(UI_EventLocationListSubGroup x, UI_EventLocationListSubGroup y) { return x.LastPlayed - y.LastPlayed; }
        protected override int CompareSecond(UI_EventLocationListSubGroup x, UI_EventLocationListSubGroup y) { return this.CompareDefault(x, y); }
    }

    public class ComparerPopular : ComparerBase
    {
        public ComparerPopular() : base() { }

        protected override int CompareFirst(UI_EventLocationListSubGroup x, UI_EventLocationListSubGroup y) { return x.Popular - y.Popular; }
        protected override int CompareSecond(UI_EventLocationListSubGroup x, UI_EventLocationListSubGroup y) { return this.CompareDefault(x, y); }
    }
}
