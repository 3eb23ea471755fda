/*
 * Runs a boss that can dive out of reach and deal area attacks. While diving it cannot be targeted
 * or damaged and idles in a dive-loop motion. An action first builds a fan-shaped area with
 * CreateAttackAngleArea, then registers collisions with StartAreaAttack. Every fifth frame Update
 * applies those collisions to characters inside the area, and each character is hurt only once
 * until EndAreaAttack clears the lists. The boss also caps damage during three skills, reattaches
 * to a new AI controller when the old one is gone, and aims curve bullets near its target with
 * random scatter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Monster_2059 : BossMonster
{
    /// <summary>
    /// These are skill indexes, not skill ids; GetEnemySkillId turns them into real ids. The three
    /// constants here are exactly the ones IsSpecificSkill checks.
    /// </summary>
    private const int SkillId_AttackH_left = 1;
    private const int SkillId_AttackH_right = 2;
    private const int SkillId_SkillCounter = 6;

    private enum eSkillNo
    {
        /// <summary>
        /// OnActionEnd compares ended skills against this index to clear the diving state.
        /// </summary>
        DivingEnd = 5,
    };

    /// <summary>
    /// Index into the motion list for the looping dive clip that PlayMotionIdle uses while isDiving
    /// is true.
    /// </summary>
    private const int MotionIndex_DiveLoop = 10;

    /// <summary>
    /// UpdateAreaAttack runs only on frames whose Time.frameCount is a multiple of this, e.g.
    /// frames 5, 10 and 15.
    /// </summary>
    private const int AreaAttackUpdateInterval = 5;
    /// <summary>
    /// Initial capacity of the three lists below; more entries still fit, because List grows.
    /// </summary>
    private const int CheckCharaMax = 16;

    /// <summary>
    /// Taken from the EnemyAIController by InitializeEnemyAI. While it is null, Update calls
    /// RestartEnemyAI on every frame.
    /// </summary>
    private AIRuntimeController aiRuntimeController = null;

    private bool isDiving = false;
    /// <summary>
    /// Holds the result of one area scan and is cleared at the end of UpdateAreaAttack.
    /// </summary>
    private List<Character> cacheCharaList = new List<Character>(CheckCharaMax);
    /// <summary>
    /// Characters already hit by the current area. FillterAttackChara excludes them until
    /// EndAreaAttack clears the list.
    /// </summary>
    private List<Character> attackCharaList = new List<Character>(CheckCharaMax);
    /// <summary>
    /// Collisions added by StartAreaAttack. Each one is applied to every new character in the area.
    /// </summary>
    private List<AttackCollision> areaAttackCollisions = new List<AttackCollision>(CheckCharaMax);

    // 初期化.
    protected override void Awake()
    {
        base.Awake();
    }

    // 初回Update直前に呼ばれる
    protected override void Start()
    {
        base.Start();
        // If the controller is not ready yet, this fails quietly and Update retries through
        // RestartEnemyAI.
        InitializeEnemyAI();
        SetupDefaultShader();
    }

    protected override void SetupShadow()
    {
        // The bone search runs only when no shadows are set, so a second call keeps the existing
        // entries instead of adding copies.
        if (this.shadows.Count == 0)
        {
            var srcTbl = new string[] { "Spine", "Head", "Tail1" };
            SearchShadows(srcTbl, myTransform, ref this.shadows);
        }

        base.SetupShadow(5.0f, false, false);
    }

    public override Shader GetDefaultShader()
    {
        // Returns null when CharacterManager is not valid, so callers must allow for no shader.
        if (!CharacterManager.IsValid())
        {
            return null;
        }

        return CharacterManager.I.outlineShaderZTest;
    }

    public override void PlayMotionIdle()
    {
        // While diving, idle is replaced by the dive-loop clip. If that clip is missing from the
        // animation, the normal idle plays instead.
        if (this.isDiving)
        {
            // ダイブ終了時に呼ばれて下に潜航するモーションになる
            string diveLoop = GetMotionNameWithMotionList(MotionIndex_DiveLoop);
            AnimationClip diveLoopClip = animation.GetClip(diveLoop);

            if (null != diveLoopClip)
            {
                this.currentAnimationName = diveLoop;
                Motion.CrossFade(this.animation, this.currentAnimationName, -1f);
            }
            else
            {
                base.PlayMotionIdle();
            }
        }
        else
        {
            base.PlayMotionIdle();
        }
    }

    public override void PlayMotionRun()
    {
        PlayMotionWalk();
    }

    protected override void Update()
    {
        base.Update();

        if (Time.frameCount % AreaAttackUpdateInterval == 0)
        {
            UpdateAreaAttack();
        }

        // RestartEnemyAI is a no-op until a controller exists, so this check repeats every frame
        // until reattachment succeeds.
        if (null == this.aiRuntimeController)
        {
            // 元のAIが殺された時に、次のAIとターゲットをつなげてやる
            RestartEnemyAI();
        }
    }

    public override int Damage(DamageData damageData)
    {
        // During the three skills from IsSpecificSkill, any non-zero damage becomes 1 and element
        // damage becomes 0. For example, 350 becomes 1, while 0 stays 0.
        CharacterStateAction character = this.StateContext.CurrentState as CharacterStateAction;
        if (character != null && IsSpecificSkill(character.SkillId))
        {
            damageData.DamageValue = (damageData.DamageValue == 0) ? 0 : 1;
            damageData.ElementDamageValue = 0;
        }

        return base.Damage(damageData);
    }

    private bool IsSpecificSkill(int skillId)
    {
        if (skillId == GetEnemySkillId(SkillId_AttackH_left)) return true;
        if (skillId == GetEnemySkillId(SkillId_AttackH_right)) return true;
        if (skillId == GetEnemySkillId(SkillId_SkillCounter)) return true;
        return false;
    }

    // アクションによる攻撃範囲が有効であれば当たり判定を作成
    private void UpdateAreaAttack()
    {
        if (null == effectArea)
        {
            return;
        }

        // The filter keeps only characters that are not the owner and not already in
        // attackCharaList.
        this.effectArea.GetCharactersInside(ref this.cacheCharaList, this.FillterAttackChara);

        // A character found while areaAttackCollisions is still empty takes no hit, but it is
        // still recorded below and so is skipped until EndAreaAttack.
        foreach (Character chara in this.cacheCharaList)
        {
            if (null == chara)
            {
                continue;
            }

            // Each collision hits separately, so with two registered collisions one character
            // receives BeHurt twice in the same pass.
            foreach (AttackCollision attackCollision in this.areaAttackCollisions)
            {
                chara.BeHurt(this.gameObject, attackCollision);
            }
        }

        // Recording the hit characters here is what makes each character take the area attack only
        // once per area.
        this.attackCharaList.AddRange(this.cacheCharaList);
        this.cacheCharaList.Clear();
    }

    // 当たり判定をキャラクターに浴びせていいかチェック
    private bool FillterAttackChara(StageObject owner, StageObject chara)
    {
        // オーナーもしくはキャラクターが取得できない時
        if (null == owner || null == owner.gameObject)
        {
            return false;
        }

        if (null == chara || null == chara.gameObject)
        {
            return false;
        }

        if (owner.gameObject == chara.gameObject)
        {
            // 当たり判定の所有者は無視
            return false;
        }

        // Matches by GameObject, so a recorded entry and a fresh reference to the same character
        // count as the same one.
        if (this.attackCharaList.Find(o => o != null && o.gameObject == chara.gameObject) != null)
        {
            // 既に当たり判定を浴びているキャラクターは無視
            return false;
        }

        return true;
    }

    // 攻撃範囲（扇形）表示とAttackCollisionの作成
    private void CreateAttackAngleArea(object[] args)
    {
        // Destroys any previous area so that only one area exists at a time.
        if (null != effectArea)
        {
            GameObject.Destroy(effectArea.gameObject);
        }

        // Expected args: width, range and radius as float, colour as a Vector3 of RGB, then a bool
        // for debug display. Unboxing a value of another type, such as a boxed int, throws
        // InvalidCastException.
        float width = (float)args[0];
        float range = (float)args[1];
        float radius = (float)args[2];

        Vector3 color = (Vector3)args[3];

		bool debug = (bool)args[4];

        effectArea = CreateAngleArea(width, range, radius, new Color(color.x, color.y, color.z));
        // The area still detects characters when its renderer is hidden; debug only controls
        // visibility.
        effectArea.renderer.enabled = debug;
    }
    private void StartAreaAttack(int attackId)
    {
        // Returns without adding anything unless an attack is running and attackId indexes a
        // non-null entry. With 3 hitDatas, only ids 0 to 2 pass.
        if (currentAttack == null)
        {
            return;
        }

        if (attackId < 0)
        {
            return;
        }

        if (currentAttack.hitDatas.Count <= attackId)
        {
            return;
        }

        if (null == currentAttack.hitDatas[attackId])
        {
            return;
        }

        // Each call adds one more collision, so calling this twice with the same id makes the area
        // hit twice per character.
        AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(this, this.gameObject, currentAttack, attackId, Vector3.zero, Vector3.zero, string.Empty, 1.0f);
        attackCollision.attack.IsStatusOnly = true; // ステータス付与のみ
        this.areaAttackCollisions.Add(attackCollision);
    }
    private void EndAreaAttack()
    {
        // The area, its collisions and the hit record are all reset together, so the next area
        // starts with no one marked as hit.
        EraseAngleArea(effectArea, 0f);
        effectArea = null;
        this.areaAttackCollisions.Clear();
        this.attackCharaList.Clear();
    }

    // EnemyAI初期化
    private bool InitializeEnemyAI()
    {
        // Returns true only when the controller is an EnemyAIController and its
        // aiRuntimeController is non-null. The field is overwritten either way, so it can become
        // null here.
        EnemyAIController enemyAIController = this.controller as EnemyAIController;
        if (null == enemyAIController)
        {
            return false;
        }

        this.aiRuntimeController = enemyAIController.aiRuntimeController;

        if (null == this.aiRuntimeController)
        {
            return false;
        }

        return true;
    }

    // EnemyAI再起動
    private void RestartEnemyAI()
    {
        // Returns early while no AI is available, so the state reset below happens once, on the
        // frame reattachment succeeds.
        if (!InitializeEnemyAI())
        {
            return;
        }

        // ターゲットを一旦リリースする
        this.LostTarget();

        // 最寄りのターゲットを登録する
        this.controller.targetMode = ControllerBase.TargetMode.MaxHate;

        // ステートを新規に起こさないと動かない
        this.controller.Thinking();


        // Clears any leftover dive so the boss is visible, can be hit and returns to idle under
        // the new AI.
        SetDiving(false);
        SetShowRender(true);
        SetHitMode(true);
        Idle(false);
    }

    // ダイビング状態フラグのセット
    private void SetDiving(bool flag)
    {

        // 潜航中は無敵。ただし、アクションでコリジョンは出る
        this.isDiving = flag;
        // These four settings always change together: while diving, the boss cannot be targeted,
        // has no shadow root, does not take hits and takes no damage.
        this.IsTargetable = !this.isDiving;
        this.SetActiveShadowRoot(!this.isDiving);
        this.SetHitMode(!this.isDiving);
        this.IsNoDamage = this.isDiving;
    }

    public override  void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);
        // Only the DivingEnd skill clears diving; other skills ending leave the flag unchanged.
        if (skill.skillId == GetEnemySkillId((int)eSkillNo.DivingEnd))
        {
            // ダイビング終了スキルを設定
            SetDiving(false);
        }
    }

	/// <summary>
	/// Expected args: bullet category id and attack id as int, speed and range as float, node name
	/// as string and offset as Vector3. Returns null when no attack is running.
	/// </summary>
	public BulletController ShootBulletAtTarget(object[] args)
	{
		if (currentAttack == null)
		{
			return null;
		}
 
		int bulletCategoryID = (int)args[0];
		int attackId = (int)args[1];
		float shootSpeed = (float)args[2];
		float shootRange = (float)args[3];
		string nodeName = (string)args[4];
		Vector3 offset = (Vector3)args[5];

		
		BulletController bullet = base.Shoot(bulletCategoryID, attackId, shootSpeed, shootRange, nodeName, offset, false, 0.0f, 10.0f, false, false);
        
        // A bullet that is not a CurveBulletController is returned as base.Shoot made it.
        CurveBulletController curveBullet = bullet as CurveBulletController;
        if (curveBullet != null)
        {
            Vector3 targetPosition = myTransform.forward * 4.0f;
            if (TargetObject != null)
            {
                // Aims at the target's weak point but flattened to the boss's own height.
                targetPosition = TargetObject.GetWeakPointTransform(null).position;
                targetPosition.y = myTransform.position.y;
            }
            // Adds up to one unit of random scatter on both x and z.
            targetPosition += new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0.0f, UnityEngine.Random.Range(-1.0f, 1.0f));

            // The point is shifted along the line from the target to the boss by a random amount
            // from -0.5 up to the distance, capped at 5.5. For a distance of 3 the shift lies in
            // [-0.5, 3], where positive values pull it toward the boss.
            Vector3 targetDistance = myTransform.position - GetTargetPosition();
            float targetDistance2 = targetDistance.magnitude;
            targetDistance.Normalize();
            targetPosition += targetDistance * UnityEngine.Random.Range(-0.5f, Mathf.Min(targetDistance2, 5.5f));

            // The curve bullet ends at this point with easeInSine easing.
            curveBullet.SetupEndPosition(targetPosition, iTween.EaseType.easeInSine, 1.0f, 1.0f);
        }

        return bullet;
	}

}
