/*
 * Drives the fire breath. Action events call CreateFireBreath with a flag to open an angle-shaped
 * area and start a repeating damage coroutine, or to close the area again. fireBreathArea is the
 * shared state: the coroutine keeps ticking only while the same area instance is still stored, so
 * erasing or replacing it ends the loop. Death and ErasefireBreathArea also erase and clear it.
 * The class also switches turning speed on or off, plays walk in place of run, strengthens poison,
 * and uses a scalable area prefab for any AI type other than the default.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 不良隊ゴーレム
/// </summary>
public partial class Monster_0044 : LowMonster
{
    /// <summary>
    /// The currently active breath area, or null when no breath is active. FireDamage compares it
    /// by reference to detect that a breath ended or was replaced.
    /// </summary>
    AngleArea fireBreathArea = null;

    public Monster_0044() : base()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        // Starting turn speed. SetTargetRotateOn and SetTargetRotateOff later switch it to 1 or 0.
        RotateSpeed = 5f;
    }
    // Use this for initialization
    protected override void Start()
    {
        base.Start();
    }

    public void ErasefireBreathArea(float time)
    {
        if (null != fireBreathArea)
        {
            EraseAngleArea(fireBreathArea, time);
            fireBreathArea = null;
        }
    }

    /// <summary>
    /// 特定条件でプレイヤーにダメージを与えてくる。
    /// </summary>
    void CreateFireBreath(object[] args)
    {
        // Argument layout: [0] on/off flag; [1]–[3] floats passed to CreateAngleArea, with [3]
        // also used as the erase time when turning off; [4] hit data index; [5] damage interval in
        // seconds. A wrong element type throws an InvalidCastException.
        bool set_flg = (bool)args[0];

        if (set_flg == true)
        {
            // 炎の当たり判定の生成
            fireBreathArea = CreateAngleArea((float)args[1], (float)args[2], (float)args[3], Color.red);
            // Each breath starts its own damage loop, which keeps running only while
            // fireBreathArea still refers to the area created here.
            StartCoroutine(FireDamage((int)args[4], (float)args[5]));
        }
        else
        {
            // ここの処理はnullになることなどありえないんですが、
            // たまに消してるのに、このメソッドが実行されているらしいです。
            // 原因不明ですが、以下のような暫定処理でしのいでます。
            if (null != fireBreathArea)
            {
                EraseAngleArea(fireBreathArea, (float)args[3]);

                fireBreathArea = null;
            }
        }
    }

    /// <summary>
    /// 指定した間隔でダメージを与える
    /// </summary>
    IEnumerator FireDamage(int attackID, float spaceTime)
    {
        // Captures the area at start so that after each wait the loop can tell whether the same
        // breath is still active.
        AngleArea area = fireBreathArea;
        // Waits half the interval before hitting and half after. With spaceTime 1.0 the first hit
        // lands at 0.5 s and later hits follow every 1.0 s.
        yield return new WaitForSeconds(spaceTime * 0.5f);
        if (null != fireBreathArea && area == fireBreathArea)
        {
            var charas = fireBreathArea.GetCharactersInside(fireBreathArea.FilterOwner);
            var objs = fireBreathArea.GetStageObjectsInside(fireBreathArea.FilterOtherTeamId);
            // Each tick adds a fresh AttackCollision to the area object to carry this tick's
            // attacker and hit data.
            var ac = fireBreathArea.gameObject.AddComponent<AttackCollision>();

            // 攻撃元として自身を指定させます
            ac.SetupAttacker(this);
            ac.attack.IsFlying = true;

            ac.SetCollisionData(1.0f, AttackValue, Hit);
            if (null != currentAttack)
            {
                // The current attack's hit data, indexed by args[4], replaces what
                // SetCollisionData set. Without a current attack, that value stays.
                ac.hit = currentAttack.hitDatas[attackID];
            }
            foreach (var chara in charas)
            {
                chara.BeHurt( chara.gameObject, ac );
            }

            foreach (var obj in objs)
            {
                var defence = obj.defence;
                var damageData = ac.CreateDamageData(defence, false);
                obj.Damage(damageData);
            }
        
            yield return new WaitForSeconds(spaceTime * 0.5f);
            // Re-launches itself as a new coroutine instead of looping. The chain ends once the
            // area has been erased or replaced.
            if (area == fireBreathArea) StartCoroutine(FireDamage(attackID, spaceTime));
        }
    }

    /// <summary>
    /// 完全に死亡してしまったかの確認
    /// </summary>
    public override void OnCompleteDead()
    {
        base.OnCompleteDead();
        if (null != fireBreathArea)
        {
            EraseAngleArea(fireBreathArea, 0.25f);
            fireBreathArea = null;
        }
    }

    /// <summary>
    ///  ターゲットに向く
    /// </summary>
    void SetTargetRotateOn()
    {
        // A turn speed of 1 lets the monster keep turning toward its target.
        RotateSpeed = 1f;
    }

    /// <summary>
    ///  ターゲットに向かない
    /// </summary>
    void SetTargetRotateOff()
    {
        // A turn speed of 0 freezes its facing.
        RotateSpeed = 0f;
    }
	
	// doAction処理を省略.
    void SetLookupTargetAction()
    {
        // 見渡す
		PlayActionPath("act_10044006");
    }

    // motion.歩行.
    public override void PlayMotionRun()
    {
        // 走り使用していないため、未使用
        base.PlayMotionWalk();
        return;
    }

    // ステータス処理の変更.
    public override CharacterStatus AddStatus(CharacterStatus status)
    {
        // 通常ねずみに合わせて、毒のダメージを10(倍)にする.
        if (status is CharacterStatusPoison)
        {
            CharacterStatusPoison poison = status as CharacterStatusPoison;
            poison.DamageRate = 10.0f;
        }

        // 基底クラス処理.
        return base.AddStatus (status);
    }
    
    // 生成処理の変更-「隊長」専用追加処理を差し込む.
    public override AngleArea CreateAngleArea()
    {
        // Any AI type other than DEFAULT loads the scalable prefab from Resources and instantiates
        // a new object on every call.
        if ((int)eEnemyAiType.DEFAULT == MonsterAi)
        {
            // デフォルトAI
            return base.CreateAngleArea();
        }
        else
        {
            // 拡大縮小するAngleArea.
            GameObject effect_object = UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/ScalableRotateAngleArea")) as GameObject;
            return effect_object.GetComponent<ScalableRotateAngleArea>();
        }
    }
}
