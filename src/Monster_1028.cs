/*
 * Makes the monster grab nearby friendly characters and later damage them. StartCatch picks a node
 * and sets catcherRadius. While that radius is above zero, each Update grabs every original or
 * standalone friend that is not being preyed on and lies near the midpoint between the monster and
 * the node. If its node is found, CatchDamage hurts the held characters plus others in range, and
 * then ReleaseChara zeroes the radius and frees everyone. The radius is the only switch these
 * steps share, so EndCatch or ReleaseChara must run to stop the grabbing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Monster_1028 : MiddleMonster
{
    private float catcherRadius = 0f;
    private AIRuntimeController aiRuntimeController;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        // Start may already find the runtime controller, and in that case the reset block in
        // Update never runs.
        var aiController = controller as EnemyAIController;
        if(null != aiController)
        {
            aiRuntimeController = aiController.aiRuntimeController;
            
            if(null != aiRuntimeController)
            {
            }
        }
    }

    protected override void Update()
    {
        base.Update();

        // This block runs only when the runtime controller appears after Start. On the first frame
        // it exists, hit mode is restored, held characters are released and the monster goes idle.
        if(null == aiRuntimeController)
        {
            var aiController = controller as EnemyAIController;
            if(null != aiController)
            {
                aiRuntimeController = aiController.aiRuntimeController;
                
                if(null != aiRuntimeController)
                {
                    SetHitMode(true);
                    ReleaseAllCatchCharacter(false);
                    Idle(false);
                }
            }
        }

        // とらえる効果
        if(0 < catcherRadius && null != CatchTransform)
        {
            // The catch point is the midpoint of the body and the node. For example, a body at
            // (0,0,0) and a node at (4,0,2) give (2,0,1).
            Vector3 catchPos = (myTransform.position + CatchTransform.position) / 2f;

            List<Character> charas = CharacterManager.I.SearchValidFriends();
            foreach(Character chara in charas)
            {
                // Only characters that are original or standalone are grabbed.
                if(!chara.IsOriginal && !chara.IsStandalone)
                    continue;

                if(chara.IsPredation())
                    continue;

                Vector3 distance = chara.GetCenterPosition() - catchPos;

                // Squared distances are compared so no square root is needed. A character that
                // stays in range is passed to CatchCharacter again on every frame.
                if(distance.sqrMagnitude < (catcherRadius * catcherRadius))
                {               
                    CatchCharacter(chara);
                }
            }
        }
    }

    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);

        SetHitMode(true);
    }

    private void StartCatch(object[] args)
    {
        string positionNodeName = (string)args[0];
        float radius = (float)args[1];

        // Anything held from an earlier catch is let go before the new node is looked up, even if
        // the lookup then fails.
        ReleaseAllCatchCharacter(false);

        // とらえる座標オブジェクトを探す
        Transform node = SearchTransform(positionNodeName);
        // With no node the radius keeps its old value, so an earlier active catch keeps running.
        if(null == node)
        {
            return;
        }

        // The node becomes the catch transform, and the radius is scaled by the stage enemy scale.
        // For example, radius 2 at scale 1.5 gives 3.
        SetCatchTransform(node);

        // 座標オブジェクトからとらえる範囲を計算
        catcherRadius = stageEnemyData.param.scale * radius;
    }
    
    private void EndCatch()
    {
        // Zero turns off the per-frame grab in Update, because that check needs a radius above
        // zero.
        catcherRadius = 0f;

    }

    private void ReleaseChara()
    {
        // とらえる終了
        EndCatch();

        // とらえているキャラ解放
        ReleaseAllCatchCharacter(true);
    }

    public void CatchDamage(object[] args)
    {
        // The args are the attack id, the node name and a radius. Unlike in StartCatch, this
        // radius is not multiplied by the enemy scale.
        int attackId = (int)args[0];
        string positionNodeName = (string)args[1];
        float radius = (float)args[2];

        // とらえる座標計算
        Transform catchNode = SearchTransform(positionNodeName);
        List<Character> damageCharas = new List<Character>();

        if(null != catchNode)
        {
            Vector3 catchPos = (myTransform.position + catchNode.position) / 2f;
            Character[] catchCharas = GetCatchCharacters();


            List<Character> charas = CharacterManager.I.SearchValidFriends();
            foreach(Character chara in charas)
            {
                if(!chara.IsOriginal && !chara.IsStandalone)
                    continue;

                // Characters already held take damage whatever their distance, while others must
                // lie within the radius of the midpoint. Characters being preyed on are not
                // skipped here.
                if(null != catchCharas && catchCharas.Contains(chara))
                {
                    damageCharas.Add(chara);
                    continue;
                }

                Vector3 distance = chara.GetCenterPosition() - catchPos;
                if(distance.sqrMagnitude < (radius * radius))
                {
                    damageCharas.Add(chara);
                }
            }
        }

        // ダメージ情報
        AttackCollision attackInfo = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, attackId, Vector3.zero, Vector3.one);

        // The attack info is built even when no node was found. In that case the list is empty and
        // only the release below happens.
        foreach(var chara in damageCharas)
        {
            chara.BeHurt(chara.GetWeakPointTransform(this).gameObject, attackInfo);
        }

        // とらえた効果をなくす
        ReleaseChara();
    }

    //! とらえられた
    protected override void OnCatchCharacter(Character target)
    {
        base.OnCatchCharacter(target);
    }
}
