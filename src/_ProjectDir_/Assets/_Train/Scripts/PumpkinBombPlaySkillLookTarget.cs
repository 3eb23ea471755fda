/*
 * A skill pumpkin bomb that picks a target with ChoiceTarget on every Update and turns toward its
 * weak point on the horizontal plane before the parent update runs. It counts placement against
 * its own type.
 */
using UnityEngine;

// ■地面置き時に対象方向に向くPlaySkill実行パンプキンボム
public class PumpkinBombPlaySkillLookTarget : PumpkinBombPlaySkill
{
    /// <summary>
    /// Replaced every Update and cleared at setup.
    /// </summary>
    private StageObject target;


	public PumpkinBombPlaySkillLookTarget()
	{
	}

    public override void SetupBulletController( StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData, float distanceDamageRate = 0.0f, float choiceRadius = 10.0f )
    {
        base.SetupBulletController( shooter, speed, nowAttackValue, hitData, distanceDamageRate, choiceRadius );
        target = null;
    }
    /// <summary>
    /// Counted by its own type, so its cap does not include other skill bombs.
    /// </summary>
    protected override int CheckBulletNum()
    {
        return CheckBulletCount<PumpkinBombPlaySkillLookTarget>();
    }

    // ■対象方向を向く
    protected override void Update()
	{
        // ■対象を決める
        target = ChoiceTarget();
        if( target != null ) {
            // y is zeroed so the turn is yaw only; without a target the rotation is left as is.
            Vector3 forward = target.GetWeakPointTransform().position - myTransform.position;
            forward.y = 0.0f;
            myTransform.rotation = Util.LookRotation( forward );
        }
        base.Update();
	}
}
