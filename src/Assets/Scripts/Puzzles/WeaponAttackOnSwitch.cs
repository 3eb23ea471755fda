/*
 * A switch that only turns on when hit by specific weapons. Quest data lists the allowed weapon
 * ids. A hit from a player holding another weapon plays a guard sound and effect and is not passed
 * on, while an allowed hit goes to the base switch logic. Once the switch becomes valid, it stops
 * being targetable or attackable, sets the Attack animator flag and fades its materials'
 * _WhiteRate from 0 to 1.
 */
using UnityEngine;
using System.Linq;
using System.Xml.Schema;
using System.Collections.Generic;

/// <summary>
/// ソードスイッチタイプ
/// </summary>
public class WeaponAttackOnSwitch : AttackSwitchBase
{
    #region Member

    const string ANIM_PARAM_ATTACK = "Attack";

    EffectController m_GurdEffect;
    Animator m_Animator;

    List<int> m_AttackableWeaponIds = new List<int>();
    List<Renderer> m_RendererList = new List<Renderer>();
    #endregion

    #region Methods

    /// <summary>
    /// Start
    /// </summary>
    protected override void Start()
    {
        m_Animator = GetComponent<Animator>();

        // The animator and renderers are gathered before base.Start runs.
        m_RendererList.AddRange(GetComponentsInChildren<Renderer>());
        base.Start();

        // A switch that is already valid at start shows the attacked pose and cannot be targeted
        // or hit again.
        if (IsValid == true)
        {
            IsTargetable = false;
            IsAttackable = false;
            m_Animator.SetBool(ANIM_PARAM_ATTACK, true);
        }
        else
        {
            IsTargetable = true;
            IsAttackable = true;
            m_Animator.SetBool(ANIM_PARAM_ATTACK, false);
        }
    }

    /// <summary>
    /// クエストデータの設定.
    /// </summary>
    /// <param name="data">Data.</param>
    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);

        //セーブデータがnullならなにもしない.
        var saveData = this.baseData as InGameManager.PlacementObject;
        if (saveData == null)
        {
            return;
        }

        //設定ファイルのデータがnullならなにもしない.
        if (saveData.generateData == null)
        {
            return;
        }

        string talkEvent = saveData.generateData.talkEventName;

        if (string.IsNullOrEmpty(talkEvent))
        {
            return;
        }

        // talkEventName is read as a comma-separated id list: "101,x,205" gives [101, 205], with
        // unparsable entries dropped. The list is cleared first, so a repeated setup replaces the
        // ids rather than appending to them.
        string[] splitAttackableWeaponIds = talkEvent.Split(',');
        
        m_AttackableWeaponIds.Clear();

        foreach (string attackableWeaponId in splitAttackableWeaponIds)
        {
            int idTemp = 0;
            if (int.TryParse(attackableWeaponId, out idTemp) == false)
            {
                continue;
            }

            m_AttackableWeaponIds.Add(idTemp);
        }
    }

    /// <summary>
    /// ロジックの有効.
    /// </summary>
    protected override void Validate()
    {
        base.Validate();

        // After validation the switch can no longer be targeted or attacked. Invalidate below does
        // nothing in this class, so these flags are not restored.
        IsTargetable = false;
        IsAttackable = false;
    }

    /// <summary>
    /// ロジックの無効.
    /// </summary>
    protected override void Invalidate()
    {
    }
  
    /// <summary>
    /// Attack処理
    /// </summary>
    /// <param name="collider">Collider.</param>
    protected override void HitReaction(Collider collider)
    {
        AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();
        HitReaction_Impl(ac);
    }

    protected override void HitReaction(AttackCollision ac)
    {
        HitReaction_Impl(ac);
    }

    private void HitReaction_Impl(AttackCollision ac)
    {
        // Hits with no attacker are ignored. With an empty weapon list every hit is ignored: there
        // is no guard reaction and no activation.
        if (ac.Attacker == null)
        {
            return;
        }

        //攻撃できる武器がなければなにもしない.
        if (m_AttackableWeaponIds == null || m_AttackableWeaponIds.Count == 0)
            return;

        Player player = ac.Attacker as Player;

        //装備中の武器が攻撃できない武器ならガードエフェクトだして終わり.
        if (m_AttackableWeaponIds.Contains(player.EquipWeapon.weaponId) == false)
        {
            // A disallowed weapon stops here, so base.HitReaction never sees the hit.
            PlayGurdReaction();
            return;
        }

        //違う場合は当たり判定
        base.HitReaction(ac);
    }

    /// <summary>
    /// ガードエフェクトの再生
    /// </summary>
    void PlayGurdReaction()
    {
        //Se処理
        Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false, 0.0f);

        if (m_GurdEffect != null)
        {
            // Any guard effect still alive is destroyed first, so at most one exists. The new one
            // is created at unit scale and parented to this object's transform.
            Singleton<EffectManager>.I.Destroy(m_GurdEffect, true);
            m_GurdEffect = null;
        }


        m_GurdEffect = Singleton<EffectManager>.I.Create(
                EffectManager.Effect.PuzzleSwitchSkillAtk, this.transform);
        m_GurdEffect.LocalScale = Vector3.one;
        m_GurdEffect.Parent = myTransform;
    }


    /// <summary>
    /// ロジックの変更.
    /// </summary>
    protected override void OnLogicChange()
    {
        if (IsValid == true)
        {
            m_Animator.SetBool(ANIM_PARAM_ATTACK, true);
            // iTween calls OnUpdateColor by name on this GameObject as the value goes from 0 to 1,
            // so renaming that method stops the fade.
            iTween.ValueTo(this.gameObject,
                iTween.Hash(
                    "from", 0.0f,
                    "to", 1.0f,
                    "onupdate", "OnUpdateColor"));
            IsTargetable = false;
            IsAttackable = false;
        }

    }

    /// <summary>
    /// Color値の更新
    /// </summary>
    /// <param name="value"></param>
    void OnUpdateColor(float value)
    {
        // Renderer.materials returns this renderer's own material instances, so the fade leaves
        // shared materials unchanged. Materials without a _WhiteRate property are skipped.
        foreach (Renderer re in m_RendererList)
        {
            foreach (Material m in re.materials)
            {
                if (m.HasProperty("_WhiteRate") == false)
                    continue;

                m.SetFloat("_WhiteRate", value);
            }
        }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Destroys a guard effect that is still alive when the switch goes away.
        if (m_GurdEffect != null)
        {
            Singleton<EffectManager>.I.Destroy(m_GurdEffect, true);
        }
    }

    #endregion
}
