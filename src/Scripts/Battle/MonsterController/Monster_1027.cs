/*
 * Controls a summoned monster that can belong to a Player. Its appear action hides the player's
 * OptionNode, has the player shoot it into position and plays its own appear clip. Its return
 * plays an effect on that node and shows the node again once returning ends, so the node stays
 * hidden while the monster is out. Skill 0 is never used, the attack skills get fixed weights, and
 * the stun and death motions fall back to Idle.
 */
using UnityEngine;


//==================================================
// 影闇翼の風見鶏
//==================================================
public class Monster_1027 : SummonsMonster
{
    /// <summary>
    /// スキル番号
    /// </summary>
    private enum eSkillNo
    {
        /// <summary>
        /// Values are skill numbers, cast directly from the int passed to IgnoreSkillNo and
        /// SetSkillWeight.
        /// </summary>
        OldAppearAttack = 0,	//古いAIの登場モーション
        LightAttack = 2,		//弱攻撃
        HighAttack = 3,			//強攻撃
        JumpAttac = 4,			//ジャンプ攻撃
    }
    //--------------------------------------------------
    // 通常系関数

    /// <summary>
    /// 登場アニメーションモーション名
    /// </summary>
    public override string AppearActionSkillAnimationName
    {
        get
        {
            return "anm_11027500";
        }
    }
    /// <summary>
    /// 帰還アクションスキルＮｏ
    /// </summary>
    public override int ReturningActionSkillNo
    {
        get
        {
            // Skill number 1, which eSkillNo does not list, is the return skill.
            return 1;
        }
    }
    /// <summary>
    /// 影を追加
    /// </summary>
    protected override void SetupShadow()
    {
        if (shadows.Count == 0)
        {
            string[] boneNames = new string[] {
			    "Foot_R" ,
			    "Foot_L" ,
			    "Spine" ,
			    "Hand_L" ,
			    "Hand_R",
			    "Head"
		    };
            SearchShadows(boneNames, myTransform, ref shadows);
        }

        //--半径が変えない
        base.SetupShadow(0.75f, false);
    }

    //--------------------------------------------------
    // モーション

    /// <summary>
    /// 使わないのでIdleにしとく
    /// </summary>
    public override void PlayMotionIdleStun()
    {
        PlayMotionIdle();
    }
    /// <summary>
    /// 使わないのでIdleにしとく
    /// </summary>
    public override void PlayMotionDie()
    {
        PlayMotionIdle();
    }

    /// <summary>
    /// 使わないスキルを設定
    /// </summary>
    /// <param name="skillNo"></param>
    /// <returns></returns>
    protected override bool IgnoreSkillNo(int skillNo)
    {
        //--行動しないスキル
        switch ((eSkillNo)skillNo)
        {
            // Skill 0 is always ignored; every other number goes to the base rule.
            case eSkillNo.OldAppearAttack:
                {
                    return true;
                }
        }
        return base.IgnoreSkillNo(skillNo);
    }

    /// <summary>
    /// ウェイト値設定
    /// </summary>
    /// <param name="skillNo">Skill no.</param>
    protected override int SetSkillWeight(int skillNo)
    {
        // LightAttack returns 300 and HighAttack 200; JumpAttac and any unlisted number both
        // return 100.
        switch ((eSkillNo)skillNo)
        {
            case eSkillNo.LightAttack:
                {
                    return 300;
                }
            case eSkillNo.HighAttack:
                {
                    return 200;
                }
            case eSkillNo.JumpAttac:
                {
                    return 100;
                }
        }
        return 100;
    }

    //--------------------------------------------------
    // 更新系関数

    protected override void Update()
    {
        base.Update();

        //--AIコントローラ取得してなかったら取得
        if (null == aiRuntimeController && controller is EnemyAIController)
        {
            EnemyAIController ec = controller as EnemyAIController;
            aiRuntimeController = ec.aiRuntimeController;
            if (null != aiRuntimeController)
            {
                IsAppearningParameter = aiRuntimeController.controller.GetParameter("IsAppearning") as AISystem.BoolParameter;
                if (null != IsAppearningParameter)
                {
                    IsAppearningParameter.Value = false;
                }
            }
        }

    }
    //--------------------------------------------------
    //登場行動
    /// <summary>
    /// 登場攻撃アクションの初期化
    /// </summary>
    public override void AppearAction()
    {
        //--パーツのオンオフが必要
        SummonsOwnerPartsSetActive(false);

        // The animation name comes from the property above and is paired with a fixed action skill
        // in Appear mode.
        PlayAnimationAndActionSkillName(AppearActionSkillAnimationName, "act_11027502", ModeType.Appear);
    }
    /// <summary>
    /// 前処理
    /// </summary>
    protected override void OnPreAppearAction()
    {
        base.OnPreAppearAction();

        //--発射後前はすぐ表示
        if (SummonsOwner is Player)
        {
            Player player = SummonsOwner as Player;
            if (null != player)
            {
                // The argument order is fixed by SummonsMonsterPositionShoot; only the first
                // argument, the shoot type, is named here.
                object[] args = {
					                        (int)Player.eSummonsMonsterShootType.NO_CLIENT,      //--自分はクライアントにならない
					                        8.0f,
					                        397, //剣ダミールートオブジェクト
					                        3.0f,
					                        0,
					                        0.0f,
					                        -1
				                        };
                player.SummonsMonsterPositionShoot(args);
            }
        }
    }

    /// <summary>
    /// 帰還処理
    /// </summary>
    public override void ReturningAction()
    {
        base.ReturningAction();

        if (SummonsOwner is Player)
        {
            Player player = SummonsOwner as Player;

            //--エフェクトを明示的に出す
            if (null != player.OptionNode)
            {
                //パーティクル
                EffectController effectController = player.PlayEffect(4337, player.OptionNode.name, Vector3.zero);
                if (effectController != null)
                {
                    effectController.PlayDefault();
                }
            }
        }
    }
    /// <summary>
    /// 帰還処理終了後ユーザーに返す
    /// </summary>
    protected override void OnReturningActionEnd()
    {
        base.OnReturningActionEnd();

        // Undoes the hiding done in AppearAction.
        SummonsOwnerPartsSetActive(true);
    }
    /// <summary>
    /// パーツのオンオフをする場合、ユーザーに掲示して戻ってくる
    /// </summary>
    private void SummonsOwnerPartsSetActive(bool enable)
    {
        //--モンスターがプレイヤーについている場合は、プレイヤーのオンオフ
        if (SummonsOwner is Player)
        {
            Player player = SummonsOwner as Player;
            //--プレイヤーのパーツをオフ
            if (null != player.OptionNode)
            {
                // Owners that are not a Player are left untouched.
                player.OptionNode.gameObject.SetActive(enable);
            }
        }
    }

}
