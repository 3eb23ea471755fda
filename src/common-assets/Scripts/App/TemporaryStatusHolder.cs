/*
 * Defers the removal of chosen statuses on a character. Callers register protected statuses, and
 * HoldTargetStatus reports true for a protected status while recording it as held. ApplyAll later
 * removes every held status at once and may play an effect. ApplyAll does nothing until SetTarget
 * has been given a character.
 */
using System.Collections.Generic;

namespace InGame
{
    /// <summary>
    /// アクション中に保護する状態（回復で消さずに残しておく状態）を覚え、アクションが終わったらまとめて消す.
    /// </summary>
    public class TemporaryStatusHolder
    {
        private Character m_Target;
        private HashSet<Refer.Status> m_TargetStatuses = new HashSet<Refer.Status>();
        private List<Refer.Status> m_HeldStatuses = new List<Refer.Status>();
        private int m_EffectId = -1;

        /// <summary>状態を持っているキャラクター</summary>
        public void SetTarget(Character target)
        {
            m_Target = target;
        }

        /// <summary>保護する状態の設定・解除</summary>
        public void SetTargetStatus(Refer.Status status, bool enable)
        {
            if (enable) {
                m_TargetStatuses.Add(status);
            } else {
                m_TargetStatuses.Remove(status);
            }
        }

        /// <summary>保護中の状態なら、消すのを後回しにして true を返す</summary>
        public bool HoldTargetStatus(Refer.Status status)
        {
            if (!m_TargetStatuses.Contains(status)) {
                return false;
            }
            // A status held twice is stored once, so ApplyAll removes it only once.
            if (!m_HeldStatuses.Contains(status)) {
                m_HeldStatuses.Add(status);
            }
            return true;
        }

        /// <summary>後回しにした状態があるか</summary>
        public bool IsActive()
        {
            return m_HeldStatuses.Count > 0;
        }

        /// <summary>後回しにした状態を消す時に出す回復エフェクト</summary>
        public void OverwriteEffectId(int effectId)
        {
            m_EffectId = effectId;
        }

        /// <summary>後回しにした状態をまとめて消す</summary>
        public void ApplyAll()
        {
            if (m_Target == null) {
                return;
            }
            // ApplyAll leaves the held list in place, so a second call removes the same statuses
            // again unless Clear runs in between.
            for (int i = 0; i < m_HeldStatuses.Count; i++) {
                m_Target.RemoveStatus(m_HeldStatuses[i]);
            }
            // The effect plays only for a positive id and only when at least one status was held;
            // the -1 set by Clear keeps it off.
            if (m_EffectId > 0 && m_HeldStatuses.Count > 0 && Singleton<EffectManager>.IsValid()) {
                Singleton<EffectManager>.I.Create(m_EffectId, m_Target.myTransform);
            }
        }

        /// <summary>
        /// Resets held and protected statuses and the effect id but keeps the target character.
        /// </summary>
        public void Clear()
        {
            m_HeldStatuses.Clear();
            m_TargetStatuses.Clear();
            m_EffectId = -1;
        }
    }
}
