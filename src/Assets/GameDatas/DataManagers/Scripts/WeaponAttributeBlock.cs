/*
 * Holds block values for slash, beat, stab and magic plus a monster value, with the same queries
 * as the element block. BlockValue returns MonsterBlock for any attribute outside the four named
 * ones. GetWeakPointList, GetResistanceList and IsAllResistance read through BlockValue over
 * indices 1 to Refer.WeaponAttribute.Num minus one. GetLowBlock instead reads the four fields
 * directly. Values are stored without clamping.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class WeaponAttributeBlock
{
    public int SlashBlock;  // 斬
    public int BeatBlock;   // 打
    public int StabBlock;   // 突
    public int MagicBlock;  // 魔力
    public int MonsterBlock;// 魔物特効

    // 各属性を比較し、値の低い属性(弱点)を優先度順に並び替え(高い順)で返却する.同値の場合は、斬,打,突,魔の順.
    public List<Param> GetLowBlock()
    {
        // Sorted ascending by weaponBlock, lowest first, with ties going to the smaller attribute
        // index. An index other than the four named attributes is still added, with weaponBlock 0
        // rather than MonsterBlock.
        List<Param> result = new List<Param>();
        int num=(int)Refer.WeaponAttribute.Num;
        for (int i = 0; i < num; i++) {
            if (i == 0) {
                continue;
            }
            Param newParam = new Param();
            newParam.weaponType = i;
            if (newParam.weaponType == (int)Refer.WeaponAttribute.Slash) {
                newParam.weaponBlock = this.SlashBlock;
            }
            if (newParam.weaponType == (int)Refer.WeaponAttribute.Beat) {
                newParam.weaponBlock = this.BeatBlock;
            }
            if (newParam.weaponType == (int)Refer.WeaponAttribute.Stab) {
                newParam.weaponBlock = this.StabBlock;
            }
            if (newParam.weaponType == (int)Refer.WeaponAttribute.Magic) {
                newParam.weaponBlock = this.MagicBlock;
            }
            
            result.Add( newParam );
        }
        result.Sort(( a, b ) => {
            if ( a.weaponBlock > b.weaponBlock ) {
                return 1;
            }else if ( a.weaponBlock < b.weaponBlock) {
                return -1;
            } else {
                return a.weaponType - b.weaponType;
            }
        });

        return result;
    }
    
    /// <summary>
    /// Copies all five fields, MonsterBlock included. A null argument throws.
    /// </summary>
    public void Copy( WeaponAttributeBlock _weapon ) {
        SlashBlock = _weapon.SlashBlock;
        BeatBlock  = _weapon.BeatBlock;
        StabBlock  = _weapon.StabBlock;
        MagicBlock = _weapon.MagicBlock;
        MonsterBlock = _weapon.MonsterBlock;
    }

    // return 引数の属性値を返す.
    public int BlockValue( Refer.WeaponAttribute att ) {
        // MonsterBlock is the fallback, so index 0 or any attribute beyond the four yields it.
        int value = MonsterBlock;
        switch( att ) {
        case Refer.WeaponAttribute.Slash : value = this.SlashBlock; break;
        case Refer.WeaponAttribute.Beat  : value = this.BeatBlock;  break;
        case Refer.WeaponAttribute.Stab  : value = this.StabBlock;  break;
        case Refer.WeaponAttribute.Magic : value = this.MagicBlock; break;
        }
        return value;
    }

    // 弱点の確認
    // return judgeValue 判定値
    // 引数にて渡された判定値より、属性の値が低いものを返す.
    public List<int> GetWeakPointList( int judgeValue = 0 ) {
        // The test is strictly below judgeValue. Because of the BlockValue fallback, an attribute
        // index outside the four is tested against MonsterBlock here, unlike in GetLowBlock.
        List<int> result = new List<int>();
        int num=(int)Refer.WeaponAttribute.Num;
        for (int i = 0; i < num; i++) {
            if (i == 0) {
                continue;
            }

            int value = this.BlockValue((Refer.WeaponAttribute)i);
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
        List<int> result = new List<int>();
        int num=(int)Refer.WeaponAttribute.Num;
        for (int i = 0; i < num; i++) {
            if (i == 0) {
                continue;
            }

            int value = this.BlockValue((Refer.WeaponAttribute)i);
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
        // Returns false as soon as any attribute is zero or negative, including MonsterBlock
        // reached through the fallback.
        int num=(int)Refer.WeaponAttribute.Num;
        for (int i = 0; i < num; i++) {
            if (i == 0) {
                continue;
            }

            int value = this.BlockValue((Refer.WeaponAttribute)i);
            if (value <= 0 ) {
                return false;
            }
        }

        return true;
    }

    #region 外部クラス
    /// <summary>
    /// Pairs an attribute index with its block value, as produced by GetLowBlock.
    /// </summary>
    public class Param
    {
        public int weaponType;
        public int weaponBlock;
    }
    #endregion
}
