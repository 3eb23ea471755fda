/*
 * Runs an untargetable boss that only ballista attacks can damage and that ignores status effects.
 * Any other attacker plays the ineffective sound and is turned into a guarded hit with zero
 * damage. Death sends a Death message trigger in place of the base death, and ResetHp adds MaxHp
 * back and shows the HP bar.
 */
using UnityEngine;

public class Monster_2077 : BossMonster
{

    private string[] execActionObjectName = new[] {
        "ResetHp",
        "SetBGMVolumeRate"
    };

    protected override void Start()
    {
        base.Start();

        IsTargetable = false;

        PlayEffect(Effect.RZBossRunEffect, string.Empty, Vector3.zero);
    }

    /// <summary>
    /// Empty override, so no status is ever applied.
    /// </summary>
    public override void Status(StatusData status)
    {
    }

    public override int Damage(DamageData damage)
    {
        MountableBallista ballista = damage.Attacker as MountableBallista;
        if (ballista == null)
        {
            Singleton<SoundManager>.I.Play(SoundManager.SE.ineffective, false, 0f);

            // The hit still passes through base.Damage, as a guarded hit with zero damage and zero
            // element damage.
            damage.IsGuard = true;
            damage.DamageValue = 0;
            damage.ElementDamageValue = 0;
        }
        return base.Damage(damage);
    }

    public override void PlayMotionWalk()
    {
        PlayMotionIdle();
    }

    public override void PlayMotionRun()
    {
        PlayMotionIdle();
    }

    public override void PlayMotionIdleStun()
    {
        PlayMotionIdle();
    }

    public override void Death()
    {
        // base.Death is not called; only the Death message is sent.
        OnMessageTrriger("Death");
    }

    private void ResetHp()
    {
        // Adds MaxHp to current HP, then refreshes the slider and shows the HP bar with 3f.
        AddHp(MaxHp, false, false);
        SetHpSlider();
        ShowHpBar(3f);
    }

    protected override bool IsSlowCamera()
    {
        return false;
    }

    public override void ActionPlayAnime(string anime_name, float now_timer)
    {
        // Requests to play motion list entry 0 are dropped; every other motion passes to the base.
        if (anime_name != GetMotionNameWithMotionList(0))
        {
            base.ActionPlayAnime(anime_name, now_timer);
        }
    }

    public override string[] ForceExecActionObjectName()
    {
        return execActionObjectName;
    }

    public override void ShowExplamationMark()
    {
    }
}
