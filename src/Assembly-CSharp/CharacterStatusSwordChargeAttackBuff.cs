/// <summary>
/// Parameter-up status whose base setup takes hit.num1 as its value and reports the sword
/// charge-attack buff id.
/// </summary>
public class CharacterStatusSwordChargeAttackBuff : CharacterStatusParamUp
{
    public CharacterStatusSwordChargeAttackBuff(){}

    public override void Setup( Character owner, AttackTable.HitData hit )
    {
        base.Setup(owner, hit, hit.num1 );
    }

    protected override int GetStatusId()
    {
        return (int)Refer.Status.SwordChargeAttackBuff;
    }
}
