/*
 * Variant of Monster_2062 that adds a cloud effect on Start and reports 0 as its next stage id.
 */
using UnityEngine;

public class Monster_2064 : Monster_2062
{
    /// <summary>
    /// 初回Update直前に呼ばれる
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // 飛行中の雲を加える
        this.PlayEffect(Monster.Effect.DarkTezcatlipocaEffect, "Cloud", Vector3.zero);
    }

    public override int GetNextStageId()
    {
        // 無効化
        return 0;
    }
}
