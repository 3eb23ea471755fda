/// <summary>
/// 復活ステート. HP を HpRate の割合まで戻し、起き上がりのモーションが終われば待機へ.
/// </summary>
public class CharacterStateResurrection : CharacterState
{
    /// <summary>蘇生してくれたキャラのスロット（いなければ -1）</summary>
    public int reviverSlotId = -1;

    public CharacterStateResurrection(Character p, float hpRate, float spRate, int atkId, int hitId, bool summonMonster, int reviverSlotId) : base(p)
    {
        HpRate = hpRate;
        SpRate = spRate;
        AtkId = atkId;
        HitId = hitId;
        SummonMonster = summonMonster;
        this.reviverSlotId = reviverSlotId;
    }

    /// <summary>戻す HP の割合</summary>
    public float HpRate { get; private set; }
    /// <summary>戻す SP の割合</summary>
    public float SpRate { get; private set; }
    /// <summary>復活時の攻撃ID（無ければ -1）</summary>
    public int AtkId { get; private set; }
    /// <summary>復活時の攻撃のヒット番号（無ければ -1）</summary>
    public int HitId { get; private set; }
    /// <summary>召喚モンスターも戻す</summary>
    public bool SummonMonster { get; private set; }

    public override int GetID()
    {
        return (int)ID.Resurrection;
    }

    /// <summary>
    /// Start does the actual revive; the constructor only stores the settings.
    /// </summary>
    public override void Start()
    {
        owner.MoveSpeed = 0f;
        // HP is the truncated fraction of max but at least 1: MaxHp 1000 with HpRate 0.25 gives
        // 250, and HpRate 0 still gives 1.
        owner.Hp = UnityEngine.Mathf.Max(1, (int)(owner.MaxHp * HpRate));
        owner.PlayMotionStandUp();
    }

    public override IState Update()
    {
        // The state lasts as long as the stand-up motion; once that motion is no longer playing,
        // the character idles.
        if (!Motion.IsPlaying(owner.animation, owner.currentAnimationName))
        {
            owner.Idle(false);
        }
        return this;
    }

    /// <summary>
    /// While rising, the character can't think, be controlled, take damage or die.
    /// </summary>
    public override bool IsThinkingValid() { return false; }
    public override bool IsEnableControl() { return false; }
    public override bool IsEnableDamage() { return false; }
    public override bool IsEnableDie() { return false; }
}
