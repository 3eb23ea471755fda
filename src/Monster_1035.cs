/*
 * Makes a walking monster that treats being near its move target as arrival and goes idle. It
 * never runs, and it adds an absorb buff behaviour.
 */
using UnityEngine;

public class Monster_1035 : MiddleMonster
{
    private EnemyAIController  aiController;

	protected override void Start()
	{
		base.Start();

        aiController = controller as EnemyAIController;
    }

    protected override void Update()
    {
        base.Update();

        // If Start found no AI controller, this keeps casting each frame until the controller is
        // an EnemyAIController. Idle is forced only if that frame also has a runtime controller
        // and the monster is alive.
        if(null == aiController)
        {
            aiController = controller as EnemyAIController;
            if(null != aiController &&
               null != aiController.aiRuntimeController &&
               IsAlive())
            {
                Idle(false);
            }
        }

        // 目的地付近まで来たらIdleに行く
        if(IsOriginal || IsStandalone)
        {
            // 移動中
            if(StateContext.CurrentState is CharacterStateMoveToTarget)
            {
                float distThreashold = 3f;
                Vector3 diffPos = GetTargetPosition() - myTransform.position;
                // Height is ignored, so arrival is measured on the flat. For example, a difference
                // of (2,5,2) gives 8, which is within 3 squared.
                diffPos.y = 0f;

                // 一定距離まで近づいたら到着とみなす
                if(diffPos.sqrMagnitude <= distThreashold * distThreashold)
                {
                    Idle(false);
                }
            }
        }
    }
    
    //影設定
    protected override void SetupShadow()
    {
        if(shadows.Count == 0)
        {
            string[] shadowsNodeNames = new string[]{"Head", "Spine", "Tail1", "Weapon"};
            SearchShadows(shadowsNodeNames, myTransform, ref shadows);
        }
		base.SetupShadow(0.75f, false);
    }
    
    public override void PlayMotionRun()
    {
        PlayMotionWalk();
    }

    /// <summary>
    /// Returning the walk speed keeps the pace in line with the walk motion that is used for
    /// running.
    /// </summary>
    public override float GetRunSpeed()
    {
        return GetWalkSpeed();
    }
    
    public override void SetupBehaviour()
    {
        base.SetupBehaviour();
        
        //SetupBehaviour内でのみ、モンスタービヘイビアを作成可能
        behaviourAbsorbBuff = CreateBehaviour(MonsterBehaviour.BehaviourType.AbsorbBuff) as MonsterBehaviourAbsorbBuff;
    }
}
