/*
 * Links the owner to a partner monster. Setup asks the owner to set its pair. SetPairMonster
 * stores the partner and subscribes to its OnDestroyed, so the reference is cleared when the
 * partner goes away. The owner's death and destruction are sent to the partner as messages, and
 * destruction also unsubscribes.
 */
using UnityEngine;

public class MonsterBehaviourPairMonster : MonsterBehaviour
{
    Monster m_PairMonster;

    public MonsterBehaviourPairMonster(Monster owner) : base(owner)
    { }

    public Monster PairMonster { get { return m_PairMonster; } }

    public bool IsMainPairMonster { get; set; }

    public override BehaviourType GetBehaviourType()
    {
        return BehaviourType.PairMonster;
    }

    public override void Setup()
    {
        owner.SetPairMonster();
    }

    public void SetPairMonster(Monster monster)
    {
        m_PairMonster = monster;

        if (m_PairMonster != null)
        {
            m_PairMonster.OnDestroyed += OnDestroyedPairMonster;
        }
    }

    public override void OnDead()
    {
        if (m_PairMonster != null)
        {
            m_PairMonster.OnMessageTrriger("OnDeadPairMonster");
        }
    }

    public override void OnDestroy()
    {
        if (m_PairMonster != null)
        {
            m_PairMonster.OnMessageTrriger("OnDestroyPairMonster");
            m_PairMonster.OnDestroyed -= OnDestroyedPairMonster;
        }
    }

    void OnDestroyedPairMonster()
    {
        m_PairMonster = null;
    }
}
