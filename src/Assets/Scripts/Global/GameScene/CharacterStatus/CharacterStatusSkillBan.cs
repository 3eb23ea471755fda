/// <summary>
/// Skill ban status 34 with effect 636 that puts the owner into idle when applied, unless a
/// ChargeShootBullet status is present. When the owner is driven by a UserController, the status
/// calls UpdatePunicon(true) both after Start and after OnDestroy, so the control pad is refreshed
/// when the ban begins and when it ends.
/// </summary>
public class CharacterStatusSkillBan : CharacterStatus
{
    public CharacterStatusSkillBan()
    {
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 636);
        statusId = 34;

        // チャージショット中の場合はアイドル状態にしない
        if (null != owner.GetStatus(Refer.Status.ChargeShootBullet))
        {
        }
        else
        {
            owner.Idle(false);
        }
    }

    protected override void Start()
    {
        base.Start();

        UserController userController = owner.controller as UserController;
        if (null != userController)
        {
            userController.UpdatePunicon(true);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        UserController userController = owner.controller as UserController;
        if (null != userController)
        {
            userController.UpdatePunicon(true);
        }
    }
}
