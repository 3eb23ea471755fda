/*
 * Holds five resistance values, one per element, each capped at Max, and answers queries over
 * them. Every setter passes through ClampBlockValue, so a stored value never exceeds Max.
 * BlockValue maps an element to its field and is the lookup that GetWeakPointList,
 * GetResistanceList and IsAllResistance share. Those three, like GetLowBlock, walk element indices
 * from 1 up to Refer.ElementType.MAX and skip index 0. GetLowBlock builds its own Param entries
 * instead of calling BlockValue, and returns them sorted.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class AttributeBlock
{
    /// <summary>
    /// Upper cap applied by every property setter. There is no lower bound, so negative values are
    /// stored as given.
    /// </summary>
    public const int Max = 100;
    protected int fireBlock;
    protected int waterBlock;
    protected int thunderBlock;
    protected int darkBlock;
    protected int lightBlock;

    public int FireBlock {
        get {
            return fireBlock;
        }
        set {
            fireBlock = this.ClampBlockValue(value);
        }
    }
    public int WaterBlock {
        get {
            return waterBlock;
        }
        set {
            waterBlock = this.ClampBlockValue(value);
        }
    }
    public int ThunderBlock {
        get {
            return thunderBlock;
        }
        set {
            thunderBlock = this.ClampBlockValue(value);
        }
    }
    public int DarkBlock {
        get {
            return darkBlock;
        }
        set {
            darkBlock = this.ClampBlockValue(value);
        }
    }
    public int LightBlock {
        get {
            return lightBlock;
        }
        set {
            lightBlock = this.ClampBlockValue(value);
        }
    }

    // 変換した属性値
    protected int ClampBlockValue( int block ){
        // Only the upper end is clamped: 150 becomes 100, while -20 is returned unchanged.
        if( Max < block ){
            return Max;
        }
        return block;
    }

    // 各属性を比較し、値の低い属性(弱点)を優先度順に並び替え(高い順)で返却する.同値の場合は、火、水、雷、闇、光の順.
    public List<Param> GetLowBlock()
    {
        // Entries come out in ascending order of block value, lowest first, and equal values fall
        // back to the smaller element index. For Fire 30, Water 10, Thunder 40, Dark 50 and Light
        // 20, the order is Water, Light, Fire, Thunder, Dark.
        List<Param> result = new List<Param>();
        for (int i = 0; i < (int)Refer.ElementType.MAX; i++) {
            if (i == 0) {
                continue;
            }
            // An index that matches none of the five elements keeps elemBlock at 0 and is still
            // added.
            Param newParam = new Param();
            newParam.elemType = i;
            if (newParam.elemType == (int)Refer.ElementType.Fire) {
                newParam.elemBlock = this.FireBlock;
            }
            if (newParam.elemType == (int)Refer.ElementType.Water) {
                newParam.elemBlock = this.WaterBlock;
            }
            if (newParam.elemType == (int)Refer.ElementType.Thunder) {
                newParam.elemBlock = this.ThunderBlock;
            }
            if (newParam.elemType == (int)Refer.ElementType.Dark) {
                newParam.elemBlock = this.DarkBlock;
            }
            if (newParam.elemType == (int)Refer.ElementType.Light) {
                newParam.elemBlock = this.LightBlock;
            }
            
            result.Add( newParam );
        }
        // The comparer returns a positive value when a has the higher block, so a sorts later. The
        // elemType difference only breaks ties.
        result.Sort(( a, b ) => {
            if ( a.elemBlock > b.elemBlock ) {
                return 1;
            } else if ( a.elemBlock < b.elemBlock ) {
                return -1;
            } else {
                return a.elemType - b.elemType;
            }
        });

        return result;
    }
    
    /// <summary>
    /// Assigns through the setters, so each value is clamped to Max again. A null argument throws
    /// NullReferenceException.
    /// </summary>
    public void Copy( AttributeBlock _element ) {
        FireBlock    = _element.FireBlock;
        WaterBlock   = _element.WaterBlock;
        ThunderBlock = _element.ThunderBlock;
        DarkBlock    = _element.DarkBlock;
        LightBlock   = _element.LightBlock;
    }

    // return elemType 属性値の取得
    // 属性値を返す.
    public int BlockValue( Refer.ElementType type ) {
        // Types outside the five elements, including index 0, fall through the switch and yield 0.
        int value = 0;
        switch( type ) {
        case Refer.ElementType.Fire    : value = this.FireBlock;     break;
        case Refer.ElementType.Water   : value = this.WaterBlock;    break;
        case Refer.ElementType.Thunder : value = this.ThunderBlock; break;
        case Refer.ElementType.Dark    : value = this.DarkBlock;     break;
        case Refer.ElementType.Light   : value = this.LightBlock;   break;
        }
        return value;
    }

    // 弱点の確認
    // return judgeValue 判定値
    // 引数にて渡された判定値より、属性の値が低いものを返す.
    public List<int> GetWeakPointList( int judgeValue = 0 ) {
        // The test is strictly below. With the default judgeValue of 0, only negative values count
        // as weak, and an element exactly at judgeValue lands in neither this list nor
        // GetResistanceList.
        List<int> result = new List<int>();
        for (int i = 0; i < (int)Refer.ElementType.MAX; i++) {
            if (i == 0) {
                continue;
            }

            int value = this.BlockValue((Refer.ElementType)i);
            if (value >= judgeValue ) {
                continue;
            }

            result.Add( i );
        }

        return result;
    }

    // 耐性の確認
    // return judgeValue 判定値
    // 引数にて渡された判定値より、属性の値が高いものを返す.
    public List<int> GetResistanceList( int judgeValue = 0 ) {
        // The test is strictly above judgeValue, so with the default of 0 any positive value
        // counts as a resistance.
        List<int> result = new List<int>();
        for (int i = 0; i < (int)Refer.ElementType.MAX; i++) {
            if (i == 0) {
                continue;
            }

            int value = this.BlockValue((Refer.ElementType)i);
            if (value <= judgeValue ) {
                continue;
            }

            result.Add( i );
        }

        return result;
    }

    // すべての属性が耐性
    // 全耐性であるか判定
    public bool IsAllResistance() {
        // Returns false on the first element whose value is zero or negative, so one unset element
        // is enough to fail.
        for (int i = 0; i < (int)Refer.ElementType.MAX; i++) {
            if (i == 0) {
                continue;
            }

            int value = this.BlockValue((Refer.ElementType)i);
            if (value <= 0 ) {
                return false;
            }
        }

        return true;
    }


    #region 外部クラス
    /// <summary>
    /// Pairs an element index with its block value, as produced by GetLowBlock.
    /// </summary>
    public class Param
    {
        public int elemType;
        public int elemBlock;
    }
    #endregion
}
