/*
 * Tracks, per collider, the set of TriggerObjects it currently overlaps, so code attached to
 * several triggers can react to a collider once. TriggerEnter, TriggerStay and TriggerExit update
 * that set in m_entries, and m_enteredColliders lists colliders with at least one overlap. Update
 * sweeps destroyed, disabled or inactive colliders from that list and clears their sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 使い方:
///   使いたいOnTrigger関数内でTriggerEntered,TriggerStay,TriggerExitいずれかを呼ぶ。
///   戻り値がTrueの場合は初めてそのコライダーがこのトリガーに触れた時(そのフレーム内で)、
///   マスターUpdate用のOnTrigger実装でreturnしたコライダーがその時点では未処理ということ。
/// このクラスの使い道:
///   このクラスの存在意義は状況に応じて中身の挙動を最適化できる点以外になし。
///   実際の用途はヒット通知用で、特定のコライダーがキャッチしたときに中身を処理する場合に使う。
///   複数のトリガーオブジェクトが同時に離れる前提でOnTriggerEnter内でキャッチ処理を行うと
///   複数回同一オブジェクトで呼び出されることになるので、それを防ぐクラスです。
/// </summary>
public class TriggerEventCompositor
{
    private class ColliderEntry
    {
        public HashSet<TriggerObject> enteredTriggers = new HashSet<TriggerObject>();
        /// <summary>
        /// The physics time of the last TriggerStay that returned true; -1 makes the first stay
        /// return true.
        /// </summary>
        public float lastStayedTime = -1;

        public void Clear()
        {
            enteredTriggers.Clear();
            lastStayedTime = -1;
        }
    }

    /// <summary>
    /// Entries are created on demand and only cleared, never removed from the dictionary.
    /// </summary>
    private Dictionary<Collider, ColliderEntry> m_entries = new Dictionary<Collider, ColliderEntry>(32);
    private List<Collider> m_enteredColliders = new List<Collider>(32);

    ColliderEntry GetEntry(Collider collider)
    {
        ColliderEntry entry = null;
        if (false == m_entries.TryGetValue(collider, out entry))
        {
            entry = new ColliderEntry();
            m_entries.Add(collider, entry);
        }

        return entry;
    }

    /// <summary>
    /// コライダーが既に非アクティブになっていないかを確認して、
    /// なっていたら削除する。
    /// Updateなどのタイミングでキャンセルにある程度追随したい場合に使う
    /// </summary>
    public void Update()
    {
        // Walking backwards keeps RemoveAt from skipping the next element.
        for (int i = m_enteredColliders.Count - 1; i >= 0; i--)
        {
            Collider collider = m_enteredColliders[i];

            bool needSweep = false;
            if (collider == null)
            {
                needSweep = true;
            }
            else
            {
                if (false == collider.enabled || false == collider.gameObject.activeSelf)
                {
                    needSweep = true;
                }
            }

            if (needSweep)
            {
                ColliderEntry entry = null;
                // A destroyed collider is dropped from the list, but its entry is not cleared.
                if (collider != null && m_entries.TryGetValue(collider, out entry))
                {
                    entry.Clear();
                }
                m_enteredColliders.RemoveAt(i);
            }
        }
    }

    /// <summary>OnTriggerEnter内から呼ぶ</summary>
    public bool TriggerEnter(TriggerObject trigger, Collider collider)
    {
        ColliderEntry entry = GetEntry(collider);
        bool isFirst = (entry.enteredTriggers.Count == 0);

        bool isNotReplace = !entry.enteredTriggers.Add(trigger);

        // BOX2個重ねのダッシュ中にキューブギミックを触れさせたとき、BOXそれぞれのコライダーが当たって落下した。
        // 以下の処理が無いとスルーされるので追加。
        if (isFirst)
        {
            m_enteredColliders.Add(collider);
        }

        // The first trigger for a collider returns true. After that, true means this trigger was
        // already in the set. For example: enter A returns true, enter B while in A returns false,
        // and enter A again while still tracked returns true.
        return isFirst ? true : isNotReplace;
    }

    /// <summary>OnTriggerStay内から呼ぶ</summary>
    public bool TriggerStay(TriggerObject trigger, Collider collider)
    {
        ColliderEntry entry = GetEntry(collider);
        bool isFirst = (entry.enteredTriggers.Count == 0);

        entry.enteredTriggers.Add(trigger);

        if (isFirst)
        {
            m_enteredColliders.Add(collider);
        }

        float time = Time.fixedTime;
        // fixedTime is the same for every stay call in one physics step, so this returns true at
        // most once per step per collider, however many triggers report it.
        if (entry.lastStayedTime < time)
        {
            entry.lastStayedTime = time;
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>OnTriggerExit内から呼ぶ</summary>
    public bool TriggerExit(TriggerObject trigger, Collider collider)
    {
        ColliderEntry entry = GetEntry(collider);
        // Removing an untracked trigger does nothing. An exit for a collider with no entry still
        // returns true, because GetEntry creates an empty set.
        entry.enteredTriggers.Remove(trigger);

        bool isLast = (0 == entry.enteredTriggers.Count);

        if (isLast)
        {
            m_enteredColliders.Remove(collider);
        }

        return isLast;
    }
}
