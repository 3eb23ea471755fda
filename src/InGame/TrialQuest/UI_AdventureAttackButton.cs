/*
 * Drives an adventure button that launches an attack at the player's own character instead of a
 * skill. SetupAdventureAttackBtn must run first: it builds the recast and attack strategy objects,
 * loads the icon textures and looks up the attack table row. Each frame the UpdateRecast override
 * recolours the button from the recast percentage. A click passes the shared character checks,
 * spends the recast through RecastController.Use, and then lets the AttackController supply the
 * target. Attack either applies the hits at once or flies an effect from the button to the
 * character and applies them when it lands.
 */
using System;

using UnityEngine;

public partial class UI_AdventureAttackButton : UI_AdventureButton
{
    /// <summary>
    /// Set only by SetupAdventureAttackBtn; the update and click paths dereference these and
    /// m_recast, so that call must come before the first Update.
    /// </summary>
    private QuestGenerateModel.AdventureAttack m_advAttack;
    private RecastController m_recast;
    private AttackController m_attack;
    /// <summary>
    /// Stays null when adAttackId has no AttackTable row, which makes every click return early.
    /// </summary>
    private AttackTable.Data m_hit;

    public void SetupAdventureAttackBtn(QuestGenerateModel.AdventureAttack advAttack)
    {
        m_advAttack = advAttack;
        m_recast = RecastController.Create(advAttack.Recast, advAttack.adRecastParam, advAttack.adRecastInterval);
        m_attack = AttackController.Create(advAttack.Target);

        m_mainTexture = Singleton<ResourceManager>.I.Load(m_advAttack.GetAdventureIconPath()) as Texture2D;
        if (m_advAttack.HasAdventureSubIcon())
        {
            m_subTexture = Singleton<ResourceManager>.I.Load(m_advAttack.GetAdventureSubIconPath()) as Texture2D;
        }

        if (m_mainTexture != null)
        {
            AdventureIcon.mainTexture = m_mainTexture;
        }

        AttackTable.Datas.TryGetValue(advAttack.adAttackId, out m_hit);
    }

    protected override void UpdateRecast()
    {
        if (!Singleton<CharacterManager>.IsValid())
        {
            return;
        }

        Character chara = Singleton<CharacterManager>.I.myChara;
        if (chara == null)
        {
            return;
        }

        // Ready only when the percentage reaches 1 and the button is enabled; with RecastNone the
        // percentage is always 0, so the red gauge stays shown at fill 0.
        float percent = m_recast.GetRecastPercent(chara);

        if (percent >= 1.0f && m_enable)
        {
            m_BG.color = Color.white;
            m_icon.color = Color.white;
            m_gaugeBG.gameObject.SetActive(true);
            m_gaugeGreen.gameObject.SetActive(true);
            m_gaugeRed.gameObject.SetActive(false);
        }
        else
        {
            m_BG.color = m_disableColor;
            m_icon.color = m_disableColor;
            m_gaugeBG.gameObject.SetActive(true);
            m_gaugeGreen.gameObject.SetActive(false);
            m_gaugeRed.gameObject.SetActive(true);
            m_gaugeRed.fillAmount = percent;
        }
    }

    protected override void OnClickAdventureBtn(GameObject buttonObj)
    {
        if (!Singleton<CharacterManager>.IsValid())
        {
            return;
        }

        Character chara = Singleton<CharacterManager>.I.myChara;
        if (chara == null)
        {
            return;
        }

        if (m_hit == null)
        {
            return;
        }

        // 状態チェック
        if (!IsValidState(chara))
        {
            return;
        }

        // 利用時に行う処理
        if (!m_recast.Use(chara))
        {
            return;
        }

        // AttackPlayer calls back with the current character; AttackNone never calls back, so no
        // hit is applied.
        m_attack.Attack(Attack);
    }

    private void Attack(Character chara)
    {
        // A non-positive effect id means there is no projectile, so the hits are applied
        // immediately.
        if (m_advAttack.adEffectId <= 0)
        {
            Hit(chara);
            return;
        }

        // 座標計算
        Vector3 screenPoint = Singleton<CameraManager>.I.root2D.WorldToScreenPoint(this.transform.position);
        // Projects the button's 2D screen position into the 3D camera at depth 1 so the effect
        // starts visually over the button.
        screenPoint.z = 1.0f;
        Vector3 effectPos = Singleton<CameraManager>.I.root3D.ScreenToWorldPoint(screenPoint);

        var effect = Singleton<EffectManager>.I.Create(m_advAttack.adEffectId, effectPos, Quaternion.identity);
        
        // 着弾可視化
        Singleton<LWTweenManager>.I.AddTween(0f, 1.0f, 
            0.5f, 0f, 
            new LWTween.Ease(LWTween.EaseType.linear), 
            (val) =>
            {
                // The end point is read on every tween step, so the effect follows the character
                // if it moves during the flight.
                Vector3 cEnd = chara.GetCenterPosition();
                Vector3 lerp = Vector3.Lerp(effectPos, cEnd, val);

                effect.transform.position = lerp;
            },
            () =>
            {
                // Hits are applied only when the tween completes, and the effect object is
                // destroyed at the same time.
                Hit(chara);
                UnityEngine.Object.Destroy(effect);
            });
    }

    private void Hit(Character chara)
    {
        // Applies one status setup per entry in hitDatas, passing the entry index; with three
        // entries it calls SetupStatus with indices 0, 1 and 2.
        for(int i=0;i<m_hit.hitDatas.Count;i++)
        {
            chara.SetupStatus(chara, 0.0f, m_hit.attackId, i, false, 0);
        }
    }
}

public partial class UI_AdventureAttackButton
{
    /// <summary>
    /// Picks the recipient of the attack; only the Player target type resolves to a character, and
    /// any other type maps to AttackNone.
    /// </summary>
    public abstract class AttackController
    {
        public static AttackController Create(QuestGenerateModel.AdventureAttack.TargetType type)
        {
         switch (type)
            {
                case QuestGenerateModel.AdventureAttack.TargetType.Player:
                    return new AttackPlayer();
                default:
                    return new AttackNone();
            }
        }

        public abstract void Attack(Action<Character> onAttack);

        public class AttackNone : AttackController
        {

            public override void Attack(Action<Character> onAttack)
            {

            }
        }

        public class AttackPlayer : AttackController
        {

            /// <summary>
            /// Looks up the local character at call time and passes it to the callback only when
            /// the manager exists and a character is present.
            /// </summary>
            public override void Attack(Action<Character> onAttack)
            {
                if (!Singleton<CharacterManager>.IsValid())
                {
                    return;
                }

                Character chara = Singleton<CharacterManager>.I.myChara;
                if (chara == null)
                {
                    return;
                }

                Util.SafeInvoke(onAttack, chara);
            }
        }
    }
}
