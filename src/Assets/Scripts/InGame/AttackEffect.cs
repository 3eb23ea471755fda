/*
 * Defines the reactions a character makes to particular statuses when an attack collision hits it.
 * Create maps a Refer.Status to its subclass and returns the shared do-nothing AttackEffectNone
 * for any other status. Each subclass reads its settings from the hit data's number fields in
 * BeHurt. Attraction pulls the owner toward the collision while they stay in contact.
 * Ignore-attack keeps timed attack and order pairs that later collisions are checked against.
 * Pop-enemy asks the attacker to spawn enemies at the owner, force-change swaps or kills the
 * owner, and steal-status moves listed statuses from the owner to the attacker.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackEffect {

    protected readonly Refer.Status m_status;
    protected readonly Character m_owner;
    /// <summary>
    /// A single shared instance with no owner, returned for every status that Create does not
    /// handle.
    /// </summary>
    public static readonly AttackEffect AttackEffectNone = new AttackEffect(Refer.Status.None, null);

    public Refer.Status Status { get { return m_status; } }
    public bool IsEnabled { get; set; }

    protected AttackEffect(Refer.Status status, Character chara) {
        m_status = status;
        m_owner = chara;
    }

    public virtual bool BeHurt(AttackCollision ac) {
        return false;
    }

    public virtual void Update() { }

    public virtual bool IsActive() {
        return false;
    }

    public virtual bool IsValidAttackCollision(AttackCollision ac) {
        return true;
    }

    public virtual void ChangeCharacter(Character next) {
    }

    public virtual bool IsCheckDamageableState() {
        return false;
    }

    public static AttackEffect Create(Refer.Status status, Character chara) {
        switch (status) {
            case Refer.Status.ForceChangeCharacter:
                return new AttackEffectForceChange(status, chara);
            case Refer.Status.PopEnemyAttack:
                return new AttackEffectPopEnemy(status, chara);
            case Refer.Status.IgnoreAttack:
                return new AttackEffectIgnoreAttack(status, chara);
            case Refer.Status.StealStatus:
                return new AttackEffectStealStatus(status, chara);
            case Refer.Status.AttractTarget:
                return new AttackEffectAttractTarget(status, chara);
        }
        return AttackEffectNone;
    }
}

public class AttackEffectAttractTarget : AttackEffect {

    /// <summary>
    /// Forwards OnTriggerStay to subscribers together with the collision object's own transform.
    /// </summary>
    private class CollisionListener : MonoBehaviour {

        public event System.Action<Transform, Collider> OnStayTrigger;

        void OnTriggerStay(Collider collider) {
            Util.SafeInvoke(OnStayTrigger, transform, collider);
        }
    }

    Character m_attacker;
    float m_attractSpeed;
    bool m_isAffectAttckerMove;

    public AttackEffectAttractTarget(Refer.Status status, Character chara)
        : base(status, chara) {
    }

    public override bool BeHurt(AttackCollision ac) {
        if (ac == null) {
            // A missing collision is accepted without attaching anything.
            return true;
        }

        CollisionListener listner = ac.gameObject.GetComponent<CollisionListener>();
        if (listner == null) {
            listner = ac.gameObject.AddComponent<CollisionListener>();
            // The end-of-life callback is set only when the listener is first added, and it
            // destroys the collision's whole game object.
            ac.onLifeTimeEnd = () => {
                Object.Destroy(listner.gameObject);
            };
        }

        listner.OnStayTrigger += OnStayCollider;
        m_attacker = ac.Attacker as Character;
        // Settings come from the latest hit: num0 of 250 gives an attract speed of 2.5, and num1
        // equal to 1 adds the attacker's movement.
        m_attractSpeed = ac.hit.num0 / 100f;
        m_isAffectAttckerMove = ac.hit.num1 == 1;
        return true;
    }

    // コライダーがとどまっている時に呼び出される処理
    private void OnStayCollider(Transform trans, Collider collider) {
        // Only the owner's own collider is pulled; other colliders inside the trigger are ignored.
        if (m_owner == null || m_owner.collider != collider) {
            return;
        }

        //もしオーナーのゲームオブジェクト自体が無効だったら抜ける
        if (!m_owner.gameObject.activeInHierarchy) {
            return;
        }

        // キャラクターが動けない状態なら受けない
        if (m_owner.characterController == null || !m_owner.characterController.enabled) {
            return;
        }

        // 必要ステータスがない
        if (!m_owner.IsAttractEnabled) {
            return;
        }

        //吸い寄せ対策
        //死んでいる場合、あるいは非実体の場合も吸い込まれない
        if (m_owner.IsDead() || !m_owner.IsHitMode()) {
            return;
        }

        //プレイヤーが吹き飛ばずしない状態の場合も引かれない
        if (m_owner is Player && !m_owner.IsEnablePush()) {
            return;
        }

        // The owner's own movement enters negated, and with the attacker flag set, the attacker's
        // movement is added on top.
        Vector3 velocity = m_owner.MoveDirection * m_owner.MoveSpeed * (-1.0f);
        if (m_isAffectAttckerMove && m_attacker != null) {
            velocity += (m_attacker.MoveDirection * m_attacker.MoveSpeed);
        }
        Vector3 dir = trans.position - m_owner.GetCenterPosition();
        // Flattening the direction keeps the pull horizontal: a collider 3 units away on x and 4
        // on z, at speed 2.5, adds (1.5, 0, 2).
        dir.y = 0;
        velocity += dir.normalized * m_attractSpeed;
        m_owner.characterController.SimpleMove(velocity);
    }

}

public class AttackEffectForceChange : AttackEffect {

    public AttackEffectForceChange(Refer.Status status, Character chara)
        : base(status, chara) {
    }

    public override bool BeHurt(AttackCollision ac) {
        // A positive Num2 kills through PredactionAndAllDeath using statVal1 and the attacker;
        // otherwise the owner is force-changed with Num1.
        if (ac.hit.Num2 > 0) {
            m_owner.PredactionAndAllDeath(ac.hit.statVal1, (Character)ac.Attacker);
        } else {
            m_owner.ForceChange(ac.hit.Num1);
        }
        return true;
    }
}

public class AttackEffectIgnoreAttack : AttackEffect {

    /// <summary>
    /// One ignored attack and order pair with its remaining time, counted down by the 3D delta time
    /// until it reaches zero or below.
    /// </summary>
    class IgnoreAttackInfo {
        int attackId;
        int orderId;
        float timer;

        public IgnoreAttackInfo(int id, int ordId, float time) {
            attackId = id;
            orderId = ordId;
            timer = time;
        }

        public void Update() {
            if (timer > 0) {
                timer -= Singleton<TimeManager>.I.DeltaTime3D;
            }
        }

        public bool IsActive() {
            return timer > 0;
        }

        public bool IsMatch(int id, int ordId) {
            return attackId == id && orderId == ordId;
        }

        public void SetTimer(float time) {
            timer = time;
        }
    }

    List<IgnoreAttackInfo> ignoreAttackInfoList = new List<IgnoreAttackInfo>();

    public AttackEffectIgnoreAttack(Refer.Status status, Character chara)
        : base(status, chara) {
    }

    /// <summary>
    /// The copy gets its own list, but the info objects inside are the same instances as the
    /// source's.
    /// </summary>
    public AttackEffectIgnoreAttack(AttackEffectIgnoreAttack src)
        : base(src.Status, src.m_owner) {

        //コピー元のリストから、コピー先のリストを作る
        ignoreAttackInfoList = new List<IgnoreAttackInfo>(src.ignoreAttackInfoList);
    }

    public override bool BeHurt(AttackCollision ac) {
        int attackId = ac.hit.num0;
        int orderId = ac.hit.num1;
        // num2 is in hundredths of a second, so 150 ignores the pair for 1.5 seconds.
        float time = ac.hit.num2 / 100f;

        int length = ignoreAttackInfoList.Count;
        for (int i = 0; i < length; ++i) {
            IgnoreAttackInfo info = ignoreAttackInfoList[i];
            // A pair already listed only has its timer restarted; IsEnabled is set only when a new
            // pair is added.
            if (info.IsMatch(attackId, orderId)) {
                info.SetTimer(time);
                return true;
            }
        }

        ignoreAttackInfoList.Add(new IgnoreAttackInfo(attackId, orderId, time));
        IsEnabled = true;
        return true;
    }

    public override void Update() {
        if (ignoreAttackInfoList.Count == 0) {
            return;
        }

        // Walking backwards lets RemoveAt drop expired entries without skipping the next one.
        for (int i = ignoreAttackInfoList.Count - 1; i >= 0; --i) {
            IgnoreAttackInfo info = ignoreAttackInfoList[i];
            info.Update();
            if (!info.IsActive()) {
                ignoreAttackInfoList.RemoveAt(i);
            }
        }
    }

    public override bool IsActive() {
        return ignoreAttackInfoList.Count > 0;
    }

    public override bool IsValidAttackCollision(AttackCollision ac) {
        for (int i = ignoreAttackInfoList.Count - 1; i >= 0; --i) {
            IgnoreAttackInfo info = ignoreAttackInfoList[i];
            if (!info.IsActive()) {
                continue;
            }

            // Incoming hits are matched by their attackId and orderId against pairs that were
            // stored from num0 and num1 of the ignoring hit.
            if (info.IsMatch(ac.hit.attackId, ac.hit.orderId)) {
                return false;
            }
        }

        return true;
    }

    public override void ChangeCharacter(Character next) {
        if (next == null) {
            return;
        }

        // The pairs move to the next character as a new, disabled effect, and clearing this list
        // makes IsActive false here.
        AttackEffectIgnoreAttack effect = new AttackEffectIgnoreAttack(this);
        effect.IsEnabled = false;
        next.AddAttackEffect(Refer.Status.IgnoreAttack, effect);
        ignoreAttackInfoList.Clear();
    }
}

public class AttackEffectPopEnemy : AttackEffect {

    public AttackEffectPopEnemy(Refer.Status status, Character chara)
        : base(status, chara) {
    }

    /// <summary>
    /// The only effect in this set that asks for the damageable state check.
    /// </summary>
    public override bool IsCheckDamageableState() {
        return true;
    }

    public override bool BeHurt(AttackCollision ac) {
        Character attacker = ac.Attacker as Character;
        if (attacker != null) {
            // The spawn is requested on the attacker with Num0 as an int and the owner's transform
            // as the place.
            attacker.PopEnemyFromAttack((int)ac.hit.Num0, m_owner.myTransform);
        }
        return true;
    }
}

public class AttackEffectStealStatus : AttackEffect {

    public AttackEffectStealStatus(Refer.Status status, Character chara)
        : base(status, chara) {
    }

    public override bool BeHurt(AttackCollision ac) {
        Character attacker = ac.Attacker as Character;
        if (attacker == null) {
            return true;
        }

        bool isFirstProcesser = false;

        // The rows after the current order id list the statuses to steal. With orderId 2 and num0
        // 3, rows 3, 4 and 5 are read, and each row's effect value is taken as a Refer.Status.
        List<AttackTable.HitData> status = AttackTable.Datas[ac.hit.attackId].hitDatas;
        for (int i = 0; i < ac.hit.num0; ++i) {
            AttackTable.HitData hitData = status[ac.hit.orderId + 1 + i];
            Refer.Status statusType = (Refer.Status)hitData.effect;

            CharacterStatus statusObj = m_owner.GetStatus(statusType);
            if (statusObj == null) {
                // Statuses the owner does not have are skipped and do not trigger the effects.
                continue;
            }

            statusObj.End();

            // When syncing in coop and the owner is neither original nor standalone, the status
            // end is broadcast with the owner's stage object id.
            if (CoopManager.IsSynchronize && !m_owner.IsOriginal && !m_owner.IsStandalone) {
                Coop_Model_StatusEnd request = new Coop_Model_StatusEnd(statusObj.statusId);
                request.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(m_owner);
                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(request);
            }
            
            // The stolen status is rebuilt from this hit row against the attacker's defence and
            // applied to the attacker.
            StatusData data = ac.CreateStatusData(attacker.defence);
            data.Setup(ac.attack, hitData);
            attacker.Status(data);

            // Effects play once, on the first status actually taken: num1 on the attacker and num2
            // on the owner, each parented to them, and a value of zero or less skips that effect.
            if (!isFirstProcesser) {
                int effectIdAttacker = ac.hit.num1;
                if (effectIdAttacker > 0) {
                    EffectController effect = Singleton<EffectManager>.I.Create(effectIdAttacker, attacker.myTransform);
                    if (effect != null) {
                        effect.Parent = attacker.myTransform;
                    }
                }

                int effectIdOwner = ac.hit.num2;
                if (effectIdOwner > 0) {
                    EffectController effect = Singleton<EffectManager>.I.Create(effectIdOwner, m_owner.myTransform);
                    if (effect != null) {
                        effect.Parent = m_owner.myTransform;
                    }
                }
                isFirstProcesser = true;
            }
        }
        // After stealing, false is returned, while a hit without a character attacker returns
        // true.
        return false;
    }
}
