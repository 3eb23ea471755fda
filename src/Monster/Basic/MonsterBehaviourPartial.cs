/*
 * Makes the owner a part attached to a parent monster. SetParentMonster subscribes to the parent's
 * destruction and death, gives the parent's GameObject to the AI's Parent parameter and tells the
 * parent that a part was set. The parent's death forces the part to die. The part's own death and
 * destruction are reported back to the parent.
 */
using UnityEngine;

public class MonsterBehaviourPartial : MonsterBehaviour
{
    private Monster parentMonster;
    private AIRuntimeController aiRuntimeController = null;
    private AISystem.GameObjectParameter aiParamParent = null;

    public MonsterBehaviourPartial(Monster owner) : base(owner)
    { }

    public Monster ParentMonster { get { return parentMonster; } }

    public override BehaviourType GetBehaviourType()
    {
        return BehaviourType.Partial;
    }

    public override void Setup()
    {
        FetchAIParam();
    }

    public void SetParentMonster(Monster monster)
    {
        parentMonster = monster;

        if (parentMonster != null)
        {
            parentMonster.OnDestroyed += OnDestroyedParent;
            parentMonster.OnDead += OnDeadParent;

            // The AI parameter is written only if FetchAIParam has already found it.
            if (aiParamParent != null)
            {
                // AIにMonsterを渡す.
                aiParamParent.Value = parentMonster.gameObject;
            }

            parentMonster.OnSetPartialMonster();
        }
    }

    public override void Update()
    {
        // Setup's fetch finds nothing when the controller is not an EnemyAIController or has no
        // runtime controller. This retries every frame until one is found.
        if (aiRuntimeController == null)
        {
            FetchAIParam();
        }
    }

    /// <summary>
    /// AI情報取得.
    /// </summary>
    void FetchAIParam()
    {
        var aiCont = owner.controller as EnemyAIController;
        if (aiCont == null)
        {
            return;
        }

        aiRuntimeController = aiCont.aiRuntimeController;
        if (aiRuntimeController == null)
        {
            return;
        }

        aiParamParent = (AISystem.GameObjectParameter)aiRuntimeController.controller.GetParameter("Parent");
    }

    public override void OnDead()
    {
        if (parentMonster != null)
        {
            parentMonster.OnMessageTrriger("OnDeadPartial");
        }
    }

    /// <summary>
    /// The parent is told about the removal before the handlers are detached.
    /// </summary>
    public override void OnDestroy()
    {
        if (parentMonster != null)
        {
            parentMonster.OnDestroyPartialMonster(owner);
            parentMonster.OnMessageTrriger("OnDestroyPartial");
            parentMonster.OnDestroyed -= OnDestroyedParent;
            parentMonster.OnDead -= OnDeadParent;
        }
    }

    void OnDestroyedParent()
    {
        parentMonster = null;
    }

    void OnDeadParent()
    {
        owner.ForceDeath();
    }
}
