/*
 * Runs a boss that grabs nearby player characters and has a final action in place of dying at
 * once. StartCatch, called with a transform name and a radius, sets the catch point and a radius
 * scaled by the enemy's scale. Each frame UpdateCatch grabs the first eligible friend in range
 * while nobody is held. EndCatch zeroes the radius to stop grabbing. Death sets isLastSkill,
 * mirrors it into the AI's "IsLastSkill" parameter and runs the special skill. Until that action
 * ends, damage, status effects and other skills are refused, and OnActionEnd then calls the base
 * death.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//////////////////////////////////////////////////////////////////////////
public class Monster_2800 : BossMonster
{
    // キャッチ判定を行う半径
    private float catcherRadius;
    private bool isLastSkill;
    private AIRuntimeController aiRuntimeController;
    private AISystem.BoolParameter isLastSkillParameter;

    //////////////////////////////////////////////////////////////////////////
    #region Callback

    /// <summary>
    /// 生成時処理
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        this.RotateSpeed = 0.85f;
    }

    /// <summary>
    /// 開始時呼び出し
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // Links the AI's "IsLastSkill" bool to the current flag if the AI runtime already exists;
        // otherwise Update retries each frame.
        if (this.controller is EnemyAIController)
        {
            var controller = this.controller as EnemyAIController;

            this.aiRuntimeController = controller.aiRuntimeController;

            if (null != this.aiRuntimeController)
            {
                this.isLastSkillParameter = this.aiRuntimeController.GetParameter("IsLastSkill") as AISystem.BoolParameter;

                if (null != this.isLastSkillParameter)
                {
                    this.isLastSkillParameter.Value = this.isLastSkill;
                }
            }
        }
    }

    /// <summary>
    /// 影の初期化
    /// </summary>
    protected override void SetupShadow()
    {
        // The shadow is attached to the "Root" transform; if that transform is missing the boss
        // gets no shadow.
        Transform shadow = this.SearchTransform("Root", false);

        if (null == shadow)
        { return; }

        this.shadows.Add(shadow.gameObject);

        this.SetupShadow(2f, false, false);
    }

    /// <summary>
    /// 毎フレーム呼び出し
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // AI生成前に動作される。コルーチンだと AIRuntimeControllerの動作に間に合わない。
        if (null == this.aiRuntimeController)
        {
            // Retried every frame until the AI runtime controller appears, so the parameter link
            // is made before the AI first runs.
            if (this.controller is EnemyAIController)
            {
                var controller = this.controller as EnemyAIController;

                this.aiRuntimeController = controller.aiRuntimeController;

                if (null != this.aiRuntimeController)
                {
                    this.isLastSkillParameter = this.aiRuntimeController.GetParameter("IsLastSkill") as AISystem.BoolParameter;

                    if (null != this.isLastSkillParameter)
                    {
                        this.isLastSkillParameter.Value = this.isLastSkill;
                    }

                    // Once the AI is found, any held characters are released, hit detection and
                    // rendering are turned back on and the boss goes idle, so the AI starts from a
                    // neutral state.
                    this.ReleaseAllCatchCharacter(false);

                    this.SetHitMode(true);

                    this.SetShowRender(true);

                    this.Idle(false);
                }
            }
        }

        // キャッチ
        this.UpdateCatch();
    }

    protected void UpdateCatch()
    {
        // A radius of zero or less means no catch window is open; EndCatch sets it to 0.
        if (0f >= this.catcherRadius)
        { return; }

        if (null == this.CatchTransform)
        { return; }

        Character[] characters = this.GetCatchCharacters();

        if (null == characters)
        { return; }

        // Only one grab is attempted while the held list is empty; with anyone already held,
        // nobody new is caught.
        if (0 < characters.Length)
        { return; }

        List<Character> validFriends = Singleton<CharacterManager>.I.SearchValidFriends();

        foreach (Character validFriend in validFriends)
        {
            // Only characters that are original or standalone are considered.
            if (! validFriend.IsOriginal && ! validFriend.IsStandalone)
            { continue; }

            // 捕食中のキャラクターは捕食しない
            if (validFriend.StateContext.CurrentState is CharacterStatePredation)
            { continue; }

            // キャッチする
            if ((validFriend.GetCenterPosition() - this.CatchTransform.position).sqrMagnitude < (this.catcherRadius * this.catcherRadius)) 
            {
                // Squared distances are compared to avoid a square root; with a radius of 3, a
                // friend 2.9 away gives 8.41 < 9 and is caught. The loop stops after the first
                // successful catch.
                if (this.CatchCharacter(validFriend))
                { break; }
            }
        }
    }

    /// <summary>
    /// キャッチを開始する
    /// </summary>
    /// <param name="args"></param>
    private void StartCatch(object[] args)
    {
        string attachTransformName  = (string)args[0];
        float radius                = (float)args[1];

        // Anyone still held from an earlier catch is released before the new catch point is set.
        this.ReleaseAllCatchCharacter(false);

        Transform attachTransform = this.SearchTransform(attachTransformName, false);

        if (null == attachTransform)
        { return; }
        
        this.SetCatchTransform(attachTransform);

        float rate = 1f;

        // Without stage enemy data the scale stays 1; with a scale of 1.5 and a radius of 2 the
        // catch radius becomes 3.
        if (null != this.stageEnemyData)
        { rate = this.stageEnemyData.param.scale; }

        this.catcherRadius = rate * radius;
    }

    /// <summary>
    /// キャッチ中のプレイヤーにダメージを与える
    /// </summary>
    /// <param name="args"></param>
    public void CatchDamage(object[] args) 
    { 
        // Damage is dealt only during an attack and while a catch point exists.
        if(null == this.currentAttack)
        { return; }

        if (null == this.CatchTransform)
        { return; }

        int         damage      = (int)  args[0];
        float       catchRadius = (float)args[1];

        Vector3     basePos     = this.CatchTransform.position;
        float       catchRange  = this.stageEnemyData.param.scale * catchRadius;

        // Targets are the characters already held plus any original or standalone friend within
        // the scaled radius of the catch point, each added only once.
        List<Character>     attackCharacters    = new List<Character>(GetCatchCharacters());
        List<Character>     validFriends        = Singleton<CharacterManager>.I.SearchValidFriends();

        foreach (Character validFriend in validFriends) 
        {
            if (!validFriend.IsOriginal && !validFriend.IsStandalone)
            { continue; }

            // 既にキャッチしているキャラクターは除外
            if (attackCharacters.Contains(validFriend))
            { continue; }

            // キャッチする
            if ((validFriend.GetCenterPosition() - basePos).sqrMagnitude < (catchRange * catchRange))
            {
                attackCharacters.Add(validFriend);
            }
        }
        // A single attack collision carries the damage, and every target is hurt through it at its
        // weak point for this boss.
        AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(this, this.gameObject, this.currentAttack, damage, Vector3.zero, Vector3.one, string.Empty, 0.1f);

        foreach (Character attackCharacter in attackCharacters) 
        {
            attackCharacter.BeHurt(attackCharacter.GetWeakPointTransform(this).gameObject, attackCollision);
        }
    }

    /// <summary>
    /// キャッチ判定を終了する
    /// </summary>
    private void EndCatch()
    {
        this.catcherRadius = 0f;
    }

    /// <summary>
    /// キャッチを解放する
    /// </summary>
    void ReleaseCatch()
    {
        // Stops new grabs first, then releases everyone held.
        this.EndCatch();

        this.ReleaseAllCatchCharacter(true);
    }

    /// <summary>
    /// スキルの実行
    /// </summary>
    /// <param name="skillId"></param>
    public override CharacterStateAction Skill(int skillId)
    {
        // During the final action only the special skill id is accepted; any other request returns
        // null and nothing starts.
        if (this.isLastSkill && (this.GetEnemySkillId((int)MonsterCommonParameterTable.TableKey.SKILL_ID_2800_SPECIAL) != skillId))
        { return null; }

        return base.Skill(skillId);
    }

    /// <summary>
    /// 死亡処理
    /// </summary>
	public override void Death()
	{
        // Items drop on every call, before the original/standalone check.
        this.DropItems(this.items.ToArray());

        // オリジナルかスタンドアローン以外はここでストップ
        if (!this.IsOriginal && !this.IsStandalone)
        {
            return;
        }

        // 最終行動に移行済みだったら何もしない
        if (this.isLastSkill)
        {
            return;
        }

        // The flag is set before Skill is called, so the filter in Skill lets only the special
        // skill through. The AI parameter is updated so the AI sees the change.
        this.Idle(false);

        this.isLastSkill = true;

        if (null != this.isLastSkillParameter)
        {
            this.isLastSkillParameter.Value = this.isLastSkill;
        }

        this.Skill(this.GetEnemySkillId((int)MonsterCommonParameterTable.TableKey.SKILL_ID_2800_SPECIAL));
	}

    /// <summary>
    /// ノックバックを行えるか（オーバーライド可能）
    /// </summary>
    protected override bool CanKnockBack()
    {
        // 一定以下になったら怯まない
        if (this.Hp < (int)(this.MaxHp * 0.3f))
        { return false; }

        return base.CanKnockBack();
    }

    /// <summary>
    /// 付加効果を付ける
    /// </summary>
    public override void Status(StatusData status)
    {
        // Status effects are ignored during the final action.
        if (this.isLastSkill)
        { return; }

        base.Status(status);
    }

    /// <summary>
    /// ダメージを受ける
    /// </summary>
    /// <return>与えたダメージ量</return>
    public override int Damage(DamageData damage)
    {
        // During the final action no damage is taken and 0 is reported.
        if (this.isLastSkill)
        { return 0; }

        return base.Damage(damage);
    }

    /// <summary>
    /// アクション終了時に呼ばれる
    /// </summary>
    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        // Hit detection is turned back on when every action ends, before base handling.
        this.SetHitMode(true);

        base.OnActionEnd(skill);

        // オリジナルかスタンドアローンの場合のみ
        if (this.IsOriginal || this.IsStandalone)
        {
            // 最終行動に移行済みだったら、行動を死亡にする
            if (this.isLastSkill)
            {
                // Calls the base Death directly, skipping this override, so the real death happens
                // when the final action finishes.
                base.Death();
            }
        }
    }

    protected override void OnActionEndRelease(ActionSkillTable.Data skill)
    {
        // A catch window left open by an action is closed when that action ends.
        this.EndCatch();

        base.OnActionEndRelease(skill);
    }
    /// <summary>
    /// モーション再生
    /// </summary>
    public override void PlayMotionRun()
    {
        // Requests to run play the walk motion instead.
        this.PlayMotionWalk();
    }
    #endregion
}
