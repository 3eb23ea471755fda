/*
 * Signals its AI to dig after waiting with a target, and to die after enough damaging hits. Start
 * reads the dig time from val2 and looks up IsDeth and IsDig; Update retries that lookup while it
 * has failed. Then, only on the original or standalone instance, Update counts up digWaitTime
 * while a target exists, sets IsDig once the wait reaches digLimitTime, and sets IsDeth once
 * damageLimitCount reaches 0. Each damaging hit resets the dig timer and lowers the count. Items
 * drop only through DigDropItems, because the DropItems override is empty.
 */
using UnityEngine;

/// <summary>
/// 不良隊スケルトン(盾+剣)
// 0019-体力依存
/// </summary>
public class Monster_0048 : LowMonster
{
    private AIRuntimeController aiRuntimeController = null;
    private AISystem.BoolParameter isDeathParameter = null;
    private AISystem.BoolParameter isDigParameter = null;

	/// <summary>
	/// Defaults to 50 seconds and is replaced by val2 when val2 is positive.
	/// </summary>
	private float digLimitTime = 50.0f;
	private float digWaitTime = 0;
	/// <summary>
	/// The number of HP-removing hits before IsDeth is set. After the fifth such hit the flag turns
	/// on at the next Update.
	/// </summary>
	private int damageLimitCount = 5;

    public Monster_0048() : base()
    {
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        if (0 < stageEnemyData.data.val2)
        {
            digLimitTime = stageEnemyData.data.val2;
        }

        EnemyAIController enemyAi = controller as EnemyAIController;
        if (null != enemyAi)
        {
            aiRuntimeController = enemyAi.aiRuntimeController;

            if (null != aiRuntimeController)
            {
                isDeathParameter = (AISystem.BoolParameter)(aiRuntimeController.controller.GetParameter("IsDeth"));
                if (null != isDeathParameter)
                {
                    isDeathParameter.Value = false;
                }

                isDigParameter = (AISystem.BoolParameter)(aiRuntimeController.controller.GetParameter("IsDig"));
                if (null != isDigParameter)
                {
                    isDigParameter.Value = false;
                }
            }
        }
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        if (null == aiRuntimeController)
        {
            EnemyAIController enemyAi = controller as EnemyAIController;
            if (null != enemyAi)
            {
                aiRuntimeController = enemyAi.aiRuntimeController;

                if (null != aiRuntimeController)
                {
                    isDeathParameter = (AISystem.BoolParameter)(aiRuntimeController.controller.GetParameter("IsDeth"));
                    if (null != isDeathParameter)
                    {
                        isDeathParameter.Value = false;
                    }

                    isDigParameter = (AISystem.BoolParameter)(aiRuntimeController.controller.GetParameter("IsDig"));
                    if (null != isDigParameter)
                    {
                        isDigParameter.Value = false;
                    }

                    digWaitTime = 0;
                    Idle(false);
                }
            }
        }

        // サーバからの情報として処理する敵以外はここより先の処理は行わない
        // 簡易対戦の副敵はサーバから情報を受け取って処理しているので、自身に判定がある判定はスキップしちゃって良い
        // 逆に共有（コード共有）部分の処理はこの制御外で行う
        if (!IsOriginal && !IsStandalone)
        {
            return;
        }

        // Once the count is 0 or below, the flag is set every frame. Only the controller retry
        // block sets it back to false.
        if (null != isDeathParameter && 0 >= damageLimitCount)
        {
            isDeathParameter.Value = true;
        }

        if (null != TargetObject)
        {
            // Accumulates DeltaTime3D while a target exists. With a limit of 50, IsDig turns on
            // after 50 seconds. Losing the target resets the timer but leaves IsDig as it is.
            if (digLimitTime > digWaitTime)
            {
                digWaitTime += Singleton<TimeManager>.I.DeltaTime3D;
            }
            else
            {
                if (null != isDigParameter)
                {
                    isDigParameter.Value = true;
                }
            }
        }
        else
        {
            digWaitTime = 0;
        }
    }
	
	protected override int EvaluateDamageData(DamageData damage)
	{
		int subtractHp = base.EvaluateDamageData(damage);
		
		// Only hits that actually remove HP count. A 0-damage hit neither resets the timer nor
		// lowers the count.
		if (0 < subtractHp)
		{
			digWaitTime = 0;
			damageLimitCount--;
		}
		
		return subtractHp;
	}

    private void ToIdle()
    {
        Idle(false);
    }

    private void Vanish()
    {
        // Goes through Death. This class's PlayMotionDie override is empty, so it plays no death
        // motion of its own.
        Death();
    }

	// アイテム判定.
	// 通常ではアイテムは出ない（隊長以外）.
    protected override void DropItems( Item[] items )
    {
    }

    private void DigDropItems()
    {
        // Calls the base implementation directly to get past the empty DropItems override.
        base.DropItems(items.ToArray());
    }

	// motion.死亡.
	public override void PlayMotionDie()
	{
	}
}
