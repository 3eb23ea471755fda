/*
 * A shadow-clone round circles its owner and, when it touches a valid target, damages every
 * character within range of it and then destroys itself. Setup fixes the start angle and burst
 * range and takes the hit entry with order 1 from the attack table. Each Update advances a timer
 * that drives the orbit angle, while ApplyRorate eases the orbit radius toward a target value.
 * Bursts and destruction are reported to co-op peers through SendPacket. Warp handlers hide the
 * effect and re-attach it once the warp completes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShadowCloneRound : MonoBehaviour
{
    /// <summary>
    /// Gates SendPacket; Setup turns it on.
    /// </summary>
    public bool IsSendPacket { get; set; }

    protected int id;

    protected int skillId;

    protected EffectController effectController;

    protected int burstEffectId;

    protected float range;

    /// <summary>
    /// Orbit speed in degrees per second: at 40 a full lap takes 9 seconds.
    /// </summary>
    protected float speed = 40f;

    protected AttackTable.HitData hit = new AttackTable.HitData();

    protected Character owner;

    private float timer;

    protected float defaultAngle;

    /// <summary>
    /// Target orbit radius for non-monster owners; ApplyRorate replaces it for monsters.
    /// </summary>
    private float scale = 0.75f;

    /// <summary>
    /// Current orbit radius, eased toward scale; zero means not yet placed.
    /// </summary>
    private float nowDistance;

    public void Setup(int id, Character owner, EffectController effect, int burstEffectId, AttackTable.HitData hit, float rot)
    {
        this.id = id;
        this.owner = owner;
        this.burstEffectId = burstEffectId;
        effectController = effect;
        defaultAngle = rot;
        // value is in hundredths: 300 gives a 3-unit burst range.
        range = hit.value * 0.01f;
        IsSendPacket = true;
        InitTransform();
        skillId = -1;
        CharacterStateAction characterStateAction;
        // Uses the owner's current action skill when it is in an action state; otherwise it stays
        // -1.
        if (owner.StateContext.CurrentState != null)
        {
            characterStateAction = owner.StateContext.CurrentState as CharacterStateAction;
            if (characterStateAction != null)
            {
                skillId = characterStateAction.SkillId;
            }
        }
        // Only the attack id of the passed hit is kept; the hit actually used is the entry with
        // order 1 of that attack.
        int attackId = hit.attackId;
        int orderId = 1;
        AttackTable.Data data = AttackTable.Datas[attackId];
        this.hit = data.hitDatas[orderId];
    }

    public virtual void OnBurstDestory()
    {
        // Object.Destroy takes effect later in the frame, so the burst packet below is still sent
        // from this live object.
        Singleton<EffectManager>.I.Create(burstEffectId, base.transform);
        Object.Destroy(base.gameObject);
        SendPacket(true);
    }

    public virtual void OnStartWarp()
    {
        // Hides the effect during a warp without destroying it.
        effectController.enabled = false;
        effectController.gameObject.SetActive(false);
    }

    public virtual void OnCompleteWarp()
    {
        // Replays the effect and re-attaches it to the owner at its orbit position.
        effectController.PlayDefault();
        InitTransform();
    }

    protected virtual void OnTriggerEnter(Collider collider)
    {
        if (effectController == null)
        {
            return;
        }
        if (InGameSkillUtillty.IsHitTargetObject(collider, owner, (Refer.AttackTarget)hit.target, true))
        {
            AttackCollision ac = CreateAttackColision();
            OnBurst(ac);
        }
    }

    protected virtual void Update()
    {
        float deltaTime3D = Singleton<TimeManager>.I.DeltaTime3D;
        // The timer is never reset, so the orbit angle keeps growing with elapsed time.
        timer += deltaTime3D;
        ApplyRorate(deltaTime3D);
    }

    protected virtual void InitTransform()
    {
        if (effectController != null)
        {
            // Re-parents to the owner with no local rotation and places it at once with a zero
            // time step.
            effectController.myTransform.parent = owner.transform;
            effectController.myTransform.localRotation = Quaternion.identity;
            ApplyRorate(0f);
        }
    }

    protected virtual void OnBurst(AttackCollision ac)
    {
        // Whenever the query returns a list, even an empty one, the round is destroyed after
        // damaging what it found.
        List<Character> charactersInside = InGameSkillUtillty.GetCharactersInside(base.transform.position, owner.TeamID, range);
        if (charactersInside != null)
        {
            using (List<Character>.Enumerator enumerator = charactersInside.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Character current = enumerator.Current;
                    GameObject gameObject = current.gameObject;
                    Transform weakPointTransform = current.GetWeakPointTransform(owner);
                    if (null != weakPointTransform)
                    {
                        gameObject = weakPointTransform.gameObject;
                    }
                    current.BeHurt(gameObject, ac);
                }
            }
            OnBurstDestory();
        }
    }

    protected void SendPacket(bool isBurst, bool isChase = false)
    {
        if (!IsSendPacket)
        {
            return;
        }
        // Only the synchronized original owner broadcasts; the packet carries this body id, the
        // flags and the owner's stage object id.
        if (CoopManager.IsSynchronize && owner.IsOriginal)
        {
            Coop_Model_ShadowCloneRoundCrush cOOP_MODEL = new Coop_Model_ShadowCloneRoundCrush();
            cOOP_MODEL.bodyId = id;
            cOOP_MODEL.isBurst = isBurst;
            cOOP_MODEL.isChase = isChase;
            cOOP_MODEL.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(owner);
            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(cOOP_MODEL);
        }
    }

    protected virtual void ApplyRorate(float dt)
    {
        // Monsters orbit at 1.5 times their scale, so a scale of 2 gives a radius of 3.
        Monster monster = owner as Monster;
        if (null != monster)
        {
            scale = monster.stageEnemyData.param.scale * 1.5f;
        }

        float value = scale;
        // The first call snaps to the target radius. Later calls close 5×dt of the remaining gap,
        // so with dt 0.02 the radius moves 10% of the way each frame.
        if (nowDistance == 0f)
        {
            nowDistance = value;
        }
        else
        {
            nowDistance = Mathf.Lerp(nowDistance, value, 5f * dt);
        }

        // Rotates the forward vector about the vertical axis by the start angle plus timer×speed:
        // with defaultAngle 90 and timer 0, the effect sits nowDistance along +X from the owner.
        effectController.myTransform.position = owner.myTransform.position + Quaternion.AngleAxis(defaultAngle + timer * speed, Vector3.up) * (Vector3.forward * nowDistance);
    }

    protected virtual AttackCollision CreateAttackColision()
    {
        AttackCollision attackCollision = InGameSkillUtillty.CreateAttackColision(hit, owner, skillId);
        if (attackCollision != null)
        {
            // Every collision from this round carries isForcedCutSpAdd.
            attackCollision.isForcedCutSpAdd = true;
        }
        return attackCollision;
    }

    /// <summary>
    /// When the object goes away, its effect is removed and a non-burst packet is sent.
    /// </summary>
    private void OnDestroy()
    {
        DestroyEffect();
        SendPacket(false);
    }

    protected virtual void DestroyEffect()
    {
        if (effectController != null)
        {
            // Goes through EffectManager when it exists, otherwise destroys the object directly;
            // clearing the field makes repeated calls harmless.
            if (Singleton<EffectManager>.IsValid())
            {
                Singleton<EffectManager>.I.Destroy(effectController);
            }
            else
            {
                Object.Destroy(effectController.gameObject);
            }
            effectController = null;
        }
    }
    /// <summary>
    /// Empty hooks for character-change appear and disappear events; subclasses override them.
    /// </summary>
    public virtual void OnCompleteCharaChangeApper()
    {
    }

    public virtual void OnCompleteCharaChangeDisapper()
    {
    }
}
