/*
 * Shows a resistance icon for a targeted enemy next to that enemy's HP bar, as status 140. Setup
 * creates the icon and hides it. SetShowRegistChara stores the target and passes it the target's
 * HP bar position, scale and defence. While a target is held, Update keeps the icon on the bar and
 * shows it once the bar is visible. It drops the target when the stage leaves Playing, the target
 * is gone or dead, its bar hides after being shown, or a Player owner is returning. In co-op, a
 * character that is not the owner's original never takes a target.
 */
using UnityEngine;

public class CharacterStatusShowEnemyRegist : CharacterStatus
{
    private Character registShowChara;
    /// <summary>
    /// Mirrors the last value passed to SetVisibleIcon, so it records icon visibility and not the
    /// target's own HP bar state.
    /// </summary>
    private bool      hpBarShow;

    public CharacterStatusShowEnemyRegist()
    {
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, hit.num2);
        statusId = 140;

        this.owner.CreateEnemyRegistIcon();
        SetVisibleIcon(false);

        registShowChara = null;
        hpBarShow = false;
    }

    protected override void Update()
    {
        base.Update();

        // Outside the Playing state the target is dropped on every frame, so a pause or result
        // screen never keeps the icon.
        if (Singleton<StageManager>.I.GetStageStateId() != StageManager.StateID.Playing)
        {
            registShowChara = null;
            SetVisibleIcon(false);
            return;
        }

        // 耐性表示しているキャラクターが存在するとき
        if (registShowChara != null)
        {
            // The icon stays hidden until the target's HP bar first appears; the last test below
            // needs hpBarShow, so a target whose bar is not shown yet is kept rather than dropped.
            if (!hpBarShow && registShowChara.IsShowHpBar()) { SetVisibleIcon(true); }

            if (!registShowChara.gameObject.activeInHierarchy || registShowChara.IsDead() || registShowChara.Hp <= 0 || (!registShowChara.IsShowHpBar() && hpBarShow))
            {
                registShowChara = null;
                SetVisibleIcon(false);
            }
            else
            {
                // Runs each frame so the icon follows the HP bar as the target moves or the bar
                // rescales.
                owner.SetEnemyRegistIconPosAndScale(registShowChara.GetHpBarPos(), registShowChara.GetHpBarScale());
            }
            // リターン中のプレイヤーからの場合はすぐに表示解除する.
            Player player = owner as Player;
            if(player != null && player.IsReturning)
            {
                registShowChara = null;
                SetVisibleIcon(false);
            }
        }
        else
        {
            // Hides an icon that is still shown after the target was dropped elsewhere.
            if (hpBarShow) { SetVisibleIcon(false); }
        }
    }

    protected override void OnDestroy()
    {
        registShowChara = null;
        SetVisibleIcon(false);

        base.OnDestroy();
    }

    public override bool IsBad()
    {
        return false;
    }

    protected override float GetEffectTime()
    {
        float time = base.GetEffectTime();
        return owner.GetBuffTime(time);
    }

    // 敵に標的を合わせた時、標的の敵情報を自分で表示して良いかの設定
    public void SetShowRegistChara(Character chara, StageObject.Defence defence)
    {
        bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        if (isCoop && !owner.IsOriginal)
        {
            registShowChara = null;
            return;
        }

        // 標的の敵情報を自分で表示して良い時
        if (chara != null && owner.IsCreateEnemyRegistIcon())
        {
            registShowChara = chara;
            // Places the icon at once rather than waiting for the next Update, which only
            // repositions after the bar-visibility check.
            owner.SetEnemyRegistIconPosAndScale(chara.GetHpBarPos(), chara.GetHpBarScale());
            owner.SetEnemyRegist(chara, defence);
        }
    }

    public bool IsShowEnemyRegist()
    {
        // CO-OP中、自分のキャラクターではないなら表示しない.
        bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        if (isCoop && !owner.IsOriginal)
        {
            return false;
        }

        // True only when no target is held, so a new target can be taken; a held target blocks
        // replacement until Update drops it.
        return registShowChara == null;
    }

    /// <summary>
    /// The only place that sets hpBarShow, keeping it equal to what was last sent to the owner's
    /// icon.
    /// </summary>
    private void SetVisibleIcon(bool visible)
    {
        owner.SetVisibleRegistIcon(visible);
        hpBarShow = visible;
    }
}
