/*
 * Adjusts an HP change so that whenever Hp + num would reach TargetHp or less, the owner lands
 * exactly on TargetHp.
 */
using UnityEngine;

public class MonsterBehaviourAvoidInstantDeath : MonsterBehaviour
{
    public MonsterBehaviourAvoidInstantDeath(Monster owner) : base(owner)
    {
    }

    #region プロパティ
    public int TargetHp { get; set; }
    #endregion

    public override BehaviourType GetBehaviourType()
    {
        return BehaviourType.AvoidInstantDeath;
    }

    /// <summary>
    /// 即死回避 即死回避が発動した場合は TargetHp - Hp で算出された値に抑える
    /// </summary>
    /// <returns>即死回避の場合は回避後の値, 即死回避でない場合はnum</returns>
    public int AvoidInstantDeath(int num) {
        // For example, Hp 100, TargetHp 1 and num -150 give -99, leaving 1 HP. Landing exactly on
        // TargetHp also triggers the callback.
        if(owner.Hp + num <= TargetHp)
        {
            num = TargetHp - owner.Hp;
            owner.OnAvoidInstantDeath();
        }
        return num;
    }
}
