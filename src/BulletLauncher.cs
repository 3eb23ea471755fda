/*
 * Turret that finds the nearest eligible character inside its angle area, turns toward it, fires a
 * bullet and repeats. Its settings come from a comma-separated generate-data string parsed by
 * ParseVariable, and Start builds the angle area from them. A state cycle of idle, targeting and
 * shooting drives it. Any valid hit switches to a damage pause when damageDuration is positive.
 * Each of these states returns to idle, which picks a target again. Damage is applied only when
 * the object is breakable.
 */
using UnityEngine;
using System.Collections.Generic;

//
// 弾発射台
//
public class BulletLauncher : EncampmentObject
{
    /// <summary>
    /// Used when generate data gives an attack id of 0 or less.
    /// </summary>
    private const int DefaultAtkId = 20007000;

    // 設定変数
    public struct Settings
    {
        public int weaponType;	// 使用する武器タイプ
        public int criticalValue;
        public int speedValue;	// 弾速
        // 攻撃エリアの設定
        public int radius;      // 攻撃エリアの半径
        public int degree;      // 攻撃エリアの角度（半分）
        public float rotateDuration;	// 回転にかける時間（0で瞬間回転）
        public float shootDuration;		// 一発撃つまでにかける時間（0で発射アニメーションできない可能性）
        public float damageDuration;		// ダメージリアクションでビタ止まりする時間（0で止まらない）
        public bool areadisp;	// 攻撃エリア表示
        public bool isAttackableToMonster;
        public int targetTeamId;
        public int breakEffect;
    }

    /// <summary>
    /// Created in Start from the radius and degree settings, and used by the idle and targeting
    /// states for range tests.
    /// </summary>
    protected AngleArea angleArea;
    protected Transform shotTransform;
    protected Transform rotateNode;
    private Settings setting;

    private int atkId;
    /// <summary>
    /// Taken from generate data lv.
    /// </summary>
    private int specialMonsterAttackValue;

    //パースルール
    //"武器タイプ,弾速,攻撃範囲距離,攻撃範囲角(半径),範囲表示フラグ（true or false）,クリティカル率,回転にかける時間(ms),射撃ポーズ時間(ms),ダメージリアクションポーズ時間(ms),モンスターに攻撃"
    //例）"3112,30,10,360,false,0,100,1000,1000"
    public static BulletLauncher.Settings ParseVariable(string variable)
    {
        // Starts from defaults, then overrides fields by position. A shorter string leaves later
        // fields at their defaults, and int.Parse or bool.Parse errors are not caught. The sample
        // gives weapon type 3112, speed 30, radius 10, degree 360, no area display, critical 0,
        // and durations of 0.1, 1 and 1 seconds. isAttackableToMonster stays false, targetTeamId
        // stays -1 and breakEffect stays 0.
        var s = new Settings()
        {
            weaponType = 34,
            criticalValue = 100,
            speedValue = 30,
            radius = 10,
            degree = 360,
            rotateDuration = 1.0f,
            shootDuration = 1.0f,
            damageDuration = 1.0f,
            targetTeamId = -1,
        };

        // Null or empty input returns the defaults, with areadisp, isAttackableToMonster and
        // breakEffect at their zero values.
        if (string.IsNullOrEmpty(variable))
            return s;

        var vars = variable.Split(',');
        if (vars.Length > 0)
        {
            s.weaponType = int.Parse(vars[0]);
        }
        if (vars.Length > 1)
        {
            s.speedValue = int.Parse(vars[1]);
        }
        if (vars.Length > 2)
        {
            s.radius = int.Parse(vars[2]);
        }
        if (vars.Length > 3)
        {
            s.degree = int.Parse(vars[3]);
        }
        if (vars.Length > 4)
        {
            s.areadisp = bool.Parse(vars[4]);
        }
        if (vars.Length > 5)
        {
            s.criticalValue = int.Parse(vars[5]);
        }
        if (vars.Length > 6)
        {
            // Milliseconds become seconds: 100 gives 0.1.
            s.rotateDuration = int.Parse(vars[6]) / 1000.0f;
        }
        if (vars.Length > 7)
        {
            s.shootDuration = int.Parse(vars[7]) / 1000.0f;
        }
        if (vars.Length > 8)
        {
            s.damageDuration = int.Parse(vars[8]) / 1000.0f;
        }
        if (vars.Length > 9)
        {
            s.isAttackableToMonster = bool.Parse(vars[9]);
        }
        if (vars.Length > 10)
        {
            s.targetTeamId = int.Parse(vars[10]);
        }
        if (vars.Length > 11)
        {
            s.breakEffect = int.Parse(vars[11]);
        }

        return s;
    }


    #region ステート
    /// <summary>
    /// Scans all valid characters each frame and keeps the closest one that passes the team, death,
    /// targetability and range checks and is not a player returning or appearing. It stores that
    /// character as TargetObject and moves to targeting, or stays idle if none qualifies.
    /// </summary>
    public class BulletLauncherStateIdol : StateBase<BulletLauncher>
    {
        public BulletLauncherStateIdol(BulletLauncher owner) : base(owner) { }

        public override IState Update()
        {
            List<Character> charas = Singleton<CharacterManager>.I.GetValidCharas();

            // ターゲッティングする
            float minDistance = float.MaxValue;
            Character minCharacter = null;
            for (int i=0; i<charas.Count; i++)
            {
                Character c = charas[i];

                // 自陣営以外を対象にする設定なら同じチームは除外
                if (owner.setting.targetTeamId == -2)
                {
                    if (owner.baseData.questData.teamID == c.TeamID)
                    {
                        continue;
                    }
                }

                // 対象チームの決定（-1は敵）
                if (owner.setting.targetTeamId >= 0 && owner.setting.targetTeamId != c.TeamID)
                {
                    continue;
                }

                // 死んでたらダメ
                if (c.IsDead()) continue;

                // ダメージ受けられないやつもダメ
                if (!c.IsTargetable) continue;

                // 攻撃範囲外ならダメ
                float distance;
                if (!owner.angleArea.IsInside(c, out distance)) continue;

                // A character at exactly the current minimum distance still replaces it, so the
                // later one in the list wins a tie. When targetTeamId is -1, neither team check
                // above skips anyone.
                if (distance > minDistance) continue;

                Player p = c as Player;
                if (p != null)
                {
                    if (p.IsReturning || p.IsAppearing)
                    {
                        continue;
                    }
                }
                // ここから最短キャラが決まったっぽ
                minDistance = distance;
                minCharacter = c;
            }

            // だれも見つからず
            if (minCharacter == null)
            {
                return this;
            }

            owner.TargetObject = minCharacter;

            return new BulletLauncherStateTargeting(owner);
        }
    }

    public class BulletLauncherStateTargeting : StateBase<BulletLauncher>
    {
        private float duration;

        public BulletLauncherStateTargeting(BulletLauncher owner) : base(owner) { }

        /// <summary>
        /// Turns toward the target for rotateDuration seconds, then snaps to face it and shoots.
        /// Losing the target or leaving the area returns to idle first.
        /// </summary>
        public override IState Update()
        {
            if (!owner.TargetObject || !owner.angleArea.IsInside(owner.TargetObject))
            {
                return new BulletLauncherStateIdol(owner);
            }

            duration += Singleton<TimeManager>.I.DeltaTime3D;
            if (duration >= owner.setting.rotateDuration)
            {
                // The look point uses the rotate node's own height, so the final turn stays
                // horizontal.
                owner.rotateNode.LookAt(new Vector3(owner.TargetObject.transform.position.x, owner.rotateNode.position.y, owner.TargetObject.transform.position.z));

                return new BulletLauncherStateShoot(owner);
            }

            // ターゲット方向を計算
            Vector3 direction = owner.TargetObject.transform.position - owner.rotateNode.position;
            direction.Normalize();

            // Each frame lerps from the current rotation rather than the starting one, so the turn
            // closes faster than linearly; at rotateDuration 1 and duration 0.5 it moves halfway
            // from wherever it is now. A rotateDuration of 0 never reaches here, because the check
            // above passes on the first frame.
            float t = duration / owner.setting.rotateDuration;
            owner.rotateNode.rotation = Quaternion.Lerp(owner.rotateNode.rotation, Quaternion.LookRotation(direction), t);

            return this;
        }
    }

    /// <summary>
    /// Plays the onDamage trigger, holds still for damageDuration seconds, then returns to idle to
    /// pick a target again.
    /// </summary>
    public class BulletLauncherStateDamage : StateBase<BulletLauncher>
    {
        private float duration;

        public BulletLauncherStateDamage(BulletLauncher owner) : base(owner) { }

        public override void OnEnter(IState prev)
        {
            owner.animator.SetTrigger("onDamage");
        }

        public override IState Update()
        {
            duration += Singleton<TimeManager>.I.DeltaTime3D;
            if (duration >= owner.setting.damageDuration)
            {
                return new BulletLauncherStateIdol(owner);
            }

            return this;
        }
    }

    /// <summary>
    /// Fires once on entry and keeps the isShoot animator flag set until exit, waiting
    /// shootDuration seconds before returning to idle.
    /// </summary>
    public class BulletLauncherStateShoot : StateBase<BulletLauncher>
    {
        private float duration;

        public BulletLauncherStateShoot(BulletLauncher owner) : base(owner) { }

        public override void OnEnter(IState prev)
        {
            owner.animator.SetBool("isShoot", true);
            owner.Shoot();
        }

        public override void OnExit(IState next)
        {
            owner.animator.SetBool("isShoot", false);
        }

        public override IState Update()
        {
            duration += Singleton<TimeManager>.I.DeltaTime3D;
            if (duration >= owner.setting.shootDuration)
            {
                return new BulletLauncherStateIdol(owner);
            }

            return this;
        }
    }
    #endregion


    protected override int GetDefaultHP()
    {
        return 200;
    }

    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);

        // Without generate data, setting stays the zeroed struct rather than ParseVariable's
        // defaults, and atkId stays 0.
        if (data.generateData == null)
            return;

        setting = ParseVariable(data.generateData.variable);

        atkId = data.generateData.atkId <= 0 ? DefaultAtkId : data.generateData.atkId;

        specialMonsterAttackValue = data.generateData.lv;
    }

    // 弾を発射する
    protected void Shoot()
    {
        // Uses the first hit data of the attack table entry for atkId, with
        // GetAttackValueFromGenerateData(100) as the attack value.
        BulletController bullet = Shoot(AttackTable.Datas[atkId].hitDatas[0], setting.weaponType, setting.speedValue, shotTransform.position, shotTransform.rotation, GetAttackValueFromGenerateData(100), setting.criticalValue, shotTransform, false);

        // Dropping the vertical part makes the bullet face horizontally whatever the muzzle's
        // pitch.
        Vector3 forward = bullet.transform.forward;
        forward.y = 0.0f;
        bullet.transform.rotation = Quaternion.LookRotation(forward);
        // The boost equals the generated attack value minus this object's AttackValue.
        bullet.AttackBoostValue = -this.AttackValue + GetAttackValueFromGenerateData(100);
    }


    public override void PlayBreakEffect()
    {
        if (setting.breakEffect > 0)
        {
            Singleton<EffectManager>.I.Create(setting.breakEffect, myTransform);
        }
    }

    public override void PlayBreakSE()
    {
    }

    /// <summary>
    /// An lv of 0 or 1 counts as no special monster attack.
    /// </summary>
    public override bool IsSpecialMonsterAttack()
    {
        return specialMonsterAttackValue > 1;
    }

    public override int GetSpecialMonsterAttackValue()
    {
        return specialMonsterAttackValue;
    }

    public override bool IsAttackableToMonster()
    {
        return setting.isAttackableToMonster;
    }


    #region ゲームオブジェクトイベント
    protected override void Awake()
    {
        base.Awake();

        StateContext.SetState(new BulletLauncherStateIdol(this));
    }


    protected override void HitReaction(Collider c)
    {
        AttackCollision ac = c.gameObject.GetComponent<AttackCollision>();
        HitReaction_impl(ac);
    }
    protected override void HitReaction(AttackCollision ac)
    {
        HitReaction_impl(ac);
    }
    /// <summary>
    /// Ignores null collisions, the turret's own attacks, attacks failing IsValidAttackRelationship
    /// and hits after death. A valid hit starts the damage pause when damageDuration is positive,
    /// even on an unbreakable turret. An attacking player's stealth ends in either case.
    /// </summary>
    private void HitReaction_impl(AttackCollision ac)
    {
        if (ac == null)
        {
            return;
        }

        // 自分の攻撃なら無視（おかしいと思うけど一応無視）
        if (ac.Attacker == this)
        {
            return;
        }

        if (IsValidAttackRelationship(ac) == false)
        {
            return;
        }

        // 死んでたら無視
        if (IsDead())
        {
            return;
        }

        if (setting.damageDuration > 0.0f)
        {
            // ダメージ受けたので静止する
            StateContext.SetState(new BulletLauncherStateDamage(this));
        }

        // 壊れるときだけダメージを受ける
        if (IsBreakable)
        {
            // ダメージ生成
            // カスタマイズは受けない
            DamageData damage = CreateDamageData(gameObject, ac, false);

            // A hit flagged to be ignored while only 1 HP remains is forced to deal 1 damage.
            if (damage.IsIgnoreDamage && Hp == 1)
            {
                damage.DamageValue = 1;
            }

            // クエストタイプのイベント処理
            if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.QuestTypeEventController != null)
            {
                Singleton<InGameManager>.I.QuestTypeEventController.OnObjectDamaged(this, damage);
            }

            // ダメージを与える
            Damage(damage);
        }

        // 攻撃したのがプレイヤーなら
        var player = ac.Attacker as Player;
        if (player != null)
        {
            // ステルスを解除する
            player.EndStealth();
        }
    }

    /// <summary>
    /// Unbreakable turrets return early; otherwise the angle area is hidden after the base death
    /// handling.
    /// </summary>
    public override void Death()
    {
        // 壊れないのでここに来てはいけない
        if (!IsBreakable) return;

        base.Death();

        angleArea.renderer.enabled = false;
    }

    protected override void SetupItems()
    {
        SetupItems(0, 0);
    }

    /// <summary>
    /// Only player attackers gain SP from hits on this object.
    /// </summary>
    protected override void UpdatePlayerSp(DamageData damage, int damageValue)
    {
        var player = damage.Attacker as Player;
        if(player != null)
            player.AddSpByHitDamage(damage, damageValue);

    }

    protected override void Start()
    {
        base.Start();

        isPlayScaleDestroyEffect = false;
        isColliderBreak = false;

        // Instantiates the AngleArea prefab from Resources and attaches it at the turret's origin
        // with identity rotation and unit scale. Display, radius and degree are read from setting
        // here, so later changes to setting do not reach the area.
        angleArea = ((GameObject)GameObject.Instantiate(Resources.Load("Common/Prefabs/AngleArea"))).GetComponent<AngleArea>();
        angleArea.transform.parent = transform;
        angleArea.transform.localPosition = Vector3.zero;
        angleArea.transform.localRotation = Quaternion.identity;
        angleArea.transform.localScale = Vector3.one;
        angleArea.owner = this;
        angleArea.renderer.enabled = setting.areadisp;
        angleArea.color = Color.red;
        angleArea.radius = setting.radius;
        angleArea.degree = setting.degree;

        // Bullets start from the child named shoot1, and turning is applied to the child named
        // Yrotate.
        shotTransform = SearchTransform("shoot1");
        rotateNode = SearchTransform("Yrotate");

        Height = 1/*m*/;
    }
    #endregion ゲームオブジェクトイベント
}
