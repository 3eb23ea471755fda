/*
 * Implements an attack switch that cycles through a fixed number of animator states and is valid
 * only while the current state equals the correct one. SwitchReaction advances the state modulo
 * the count, stores it in the placement data and locks the switch until a tween completes, after
 * which validity is rechecked. Player-skill hits only show a guard effect. In co-op, hits are
 * broadcast, and received HIT, VALIDATE and INVALIDATE packets update the state. OnSwitchEffected
 * fades a _WhiteRate material property to show validity.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class ObjectStateSwitch : AttackSwitchBase
{
    private const string OpenDoorSound = "dl_obj_open_door";
    private const string SwitchSound = "dl_obj_switch";

    private Animator m_animator;
    private int m_currentState;
    /// <summary>
    /// These defaults are replaced in Awake from animator integers, and the correct state is
    /// replaced again in SetupQuestData.
    /// </summary>
    private int m_collectState = 2;
    private int m_maxStateCount = 4;
    private int m_hitInterval = 1;
    private Material[] m_materials;
    private EffectController m_effect;
    private LWTween m_reactionTween;
    private LWTween m_effectedTween;

    public static List<string> GetPreloadPaths()
    {
        var paths = new List<string>();

        paths.Add(AssetModel.Sound.GetAssetPath(OpenDoorSound));
        paths.Add(AssetModel.Sound.GetAssetPath(SwitchSound));

        return paths;
    }

    public override string GetOpenDoorSound()
    {
        return OpenDoorSound;
    }

    protected override void Awake()
    {
        base.Awake();
        m_animator = GetComponent<Animator>();
        m_currentState = m_animator.GetInteger("state");
        m_maxStateCount = m_animator.GetInteger("stateMax");
        m_hitInterval = m_animator.GetInteger("interval");
        // The correct state defaults to half the count (stateMax 4 gives 2) until SetupQuestData
        // replaces it with atkId.
        m_collectState = m_maxStateCount / 2;

        var renderers = GetComponentsInChildren<Renderer>();
        // Renderer.materials returns per-renderer instances; they are kept for SetColor and
        // destroyed in OnDestroy.
        m_materials = renderers.SelectMany(r => r.materials).ToArray();
    }

    protected override void Start()
    {
        base.Start();
        IsTargetable = true;
        IsAttackable = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // HACK: OnDestroyで確実に削除する
        foreach (var material in m_materials)
        {
            DestroyImmediate(material);
        }

        // Pending tweens are removed so their callbacks do not touch this object after
        // destruction.
        if (m_reactionTween != null && !m_reactionTween.IsFinished)
        {
            Singleton<LWTweenManager>.I.RemoveTween(m_reactionTween);
        }

        if (m_effectedTween != null && !m_effectedTween.IsFinished)
        {
            Singleton<LWTweenManager>.I.RemoveTween(m_effectedTween);
        }
    }

    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);

        var d = (InGameManager.Switch) data;
        if (d == null || d.generateData == null) return;

        m_collectState = d.generateData.atkId;
        m_currentState = d.state;
        m_animator.SetInteger("state", d.state);

        // The switch starts valid only when the saved state already equals the correct one.
        d.isValid = m_collectState == m_currentState;
    }

    protected override void HitReaction(Collider co)
    {
        var ac = co.GetComponent<AttackCollision>();

        // 通常攻撃or発動スキル
        if (ac != null && ac.IsPlayerSkill())
        {
            // Player skills are answered with a guard effect and are neither broadcast nor passed
            // to the base reaction.
            ShowGuardEffect();

            return;
        }

        // In co-op the hit is broadcast first, and other clients run SwitchReaction for it through
        // HandleCoopEvent.
        SendReaction();
        base.HitReaction(co);
    }

    protected override void HitReaction(AttackCollision ac)
    {
        if (ac.IsPlayerSkill())
        {
            ShowGuardEffect();

            return;
        }

        SendReaction();
        base.HitReaction(ac);
    }

    private void ShowGuardEffect()
    {
        // Only one guard effect exists at a time; a previous one is destroyed before the next is
        // created.
        if (m_effect != null)
        {
            Singleton<EffectManager>.I.Destroy(m_effect);
            m_effect = null;
        }

        m_effect = Singleton<EffectManager>.I.Create(3132, transform);
    }

    private void SendReaction()
    {
        if (!Singleton<CoopManager>.I.IsCoop) return;

        var packet = new Coop_Model_Hit()
        {
            dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this)
        };

        Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(packet);
    }

    protected override void SwitchReaction()
    {
        // With a count of 4, state 3 wraps to 0.
        m_currentState = (m_currentState + 1) % m_maxStateCount;
        m_animator.SetInteger("state", m_currentState);
        ((InGameManager.Switch) baseData).state = m_currentState;

        Singleton<SoundManager>.I.PlaySplitSE(SwitchSound);

        // Hits are locked out until the tween below completes. Leaving the correct state
        // invalidates immediately, while validation waits for completion.
        IsTargetable = false;
        IsAttackable = false;
        if (m_currentState != m_collectState && IsValid)
        {
            Invalidate();
        }

        // A tween still running from an earlier hit is removed, so only the latest completion
        // callback runs.
        if (m_reactionTween != null && !m_reactionTween.IsFinished)
        {
            Singleton<LWTweenManager>.I.RemoveTween(m_reactionTween);
        }

        m_reactionTween = Singleton<LWTweenManager>.I.AddTween(
            0f, 1f, m_hitInterval, 0f,
            new LWTween.Ease(LWTween.EaseType.linear),
            null, () =>
            {
                if (m_currentState == m_collectState && !IsValid)
                {
                    Validate();
                }

                IsTargetable = true;
                IsAttackable = true;
            });
    }

    public override void OnSwitchEffected(bool valid)
    {
        if (m_effectedTween != null && !m_effectedTween.IsFinished)
        {
            Singleton<LWTweenManager>.I.RemoveTween(m_effectedTween);
        }

        m_effectedTween = Singleton<LWTweenManager>.I.AddTween(
            0f, 1f, m_hitInterval, 0f,
            new LWTween.Ease(LWTween.EaseType.linear),
            v =>
            {
                // When valid, _WhiteRate fades from 0 to 1; when invalid, it fades from 1 to 0.
                SetColor(valid ? v : 1f - v);
            },
            null);
    }

    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        switch (model.packet_type)
        {
            // Applies a remote hit locally without rebroadcasting, since SendReaction runs only in
            // HitReaction.
            case PACKET_TYPE.HIT:
                SwitchReaction();
                break;
            case PACKET_TYPE.SWITCHBASE_VALIDATE:
                m_currentState = m_collectState;
                m_animator.SetInteger("state", m_currentState);
                break;
            case PACKET_TYPE.SWITCHBASE_INVALIDATE:
                // Steps one state past the correct one only if currently on it; with a correct
                // state of 2, the state becomes 3.
                if (m_currentState == m_collectState)
                {
                    m_currentState = (m_currentState + 1) % m_maxStateCount;
                    m_animator.SetInteger("state", m_currentState);
                }
                break;
        }

        // The base handler also sees every packet, including the ones handled above.
        return base.HandleCoopEvent(model);
    }

    private void SetColor(float value)
    {
        foreach (var material in m_materials)
        {
            if (!material.HasProperty("_WhiteRate")) continue;

            material.SetFloat("_WhiteRate", value);
        }
    }
}
