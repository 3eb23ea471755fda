/*
 * Defines a summoned monster that its player owner shoots out, that fights with three weighted
 * attacks and that returns with an absorb effect. AppearAction hides the owner's parts and
 * OnReturningActionEnd shows them again, so the two bracket the time the monster is out. Update
 * fetches the AI runtime controller on the first frame it exists and clears its IsAppearning flag.
 */
using UnityEngine;

public class Monster_1032 : SummonsMonster
{
    /// <summary>
    /// The values are the skill numbers used by SetSkillWeight and by the appear and returning
    /// properties.
    /// </summary>
    private enum eSkillNo
    {
        AppearAttack = 0,       //出現攻撃
        ReturningAttack,        //帰還攻撃
        LightAttack,            //弱い攻撃
        HighAttack,             //強い攻撃
        JumpAttac,              //ジャンプ攻撃
    }

    public override string AppearActionSkillAnimationName
    {
        
        get {return "anm_11032500";}
    }

    public override int AppearActionSkillNo { get { return (int)eSkillNo.AppearAttack; } }
    
    public override int ReturningActionSkillNo { get { return (int)eSkillNo.ReturningAttack; } }

    //影設定
    protected override void SetupShadow()
    {
        // The node lookup runs only while the shadow list is empty, so later calls reuse the
        // shadows already found.
        if(shadows.Count == 0)
        {
            string[] shadowsNodeNames = new string[]{"Foot_R", "Foot_L", "Spine", "Hand_L", "Hand_R", "Head"};
            SearchShadows(shadowsNodeNames, myTransform, ref shadows);
        }
		base.SetupShadow(0.75f, false);
    }

    /// <summary>
    /// Stun and death both fall back to the idle motion.
    /// </summary>
    public override void PlayMotionIdleStun()
    {
        PlayMotionIdle();
    }
    
    public override void PlayMotionDie()
    {
        PlayMotionIdle();
    }

    /// <summary>
    /// Light, High and Jump weigh 300, 200 and 100, a 3:2:1 split. Any other number, including the
    /// appear and returning skills, falls to 100.
    /// </summary>
    protected override int SetSkillWeight(int skillNo)
    {
        switch ((eSkillNo)skillNo)
        {
        case eSkillNo.LightAttack:  { return 300; }
        case eSkillNo.HighAttack:   { return 200; }
        case eSkillNo.JumpAttac:    { return 100; }
        default:                    { return 100; }
        }
    }
    
    protected override void Update()
    {
        base.Update();
        
        //AI
        if(aiRuntimeController == null && controller is EnemyAIController)
        {
            // This runs once, on the first frame both controllers exist. The as cast gives null
            // when the parameter is not a BoolParameter, and that case is checked.
            EnemyAIController aiController = controller as EnemyAIController;
            aiRuntimeController = aiController.aiRuntimeController;
            
            if(aiRuntimeController != null)
            {
                IsAppearningParameter = aiRuntimeController.controller.GetParameter("IsAppearning") as AISystem.BoolParameter;

				if(IsAppearningParameter != null)
				{
                	IsAppearningParameter.Value = false;
				}
            }
        }
    }
    
    public override void AppearAction()
    {
        SummonsOwnerPartsSetActive(false);
        PlayAnimationAndActionSkillName(AppearActionSkillAnimationName, "act_11032200", ModeType.Appear);
    }

    //! 出現演出が始まる直前。
    protected override void OnPreAppearAction()
    {
        base.OnPreAppearAction();

        // The shoot request goes only to a Player owner, so other owners get no launch.
        Player player = SummonsOwner as Player;
        if(null != player)
        {
            object[] args = {
				2, // 発射モーション
				8f, // 出現位置:前方の距離
				397, //発射objId
				3f, // モンスターが出現するまでの時間
				0, // 合体ボタン押した時エフェクト
				0f, // 見た目上の追加位置:手前に出す
				-1, // フィールド効果ID
            };
            
            player.SummonsMonsterPositionShoot(args);
        }
    }

    public override void ReturningAction()
    {
        base.ReturningAction();

	    // 帰還武器エフェクト
	    if(SummonsOwner is Player)
	    {
            Player player = SummonsOwner as Player;

            // The absorb effect is played on the owner's option node by name, and it is started
            // only if it was created.
            if(null != player.OptionNode)
            {
                var effectCon = player.PlayEffect(4337, player.OptionNode.name, Vector3.zero); // 吸収
                if(null != effectCon)
                {
                    effectCon.PlayDefault();
                }
            }
	    }
    }
    
    protected override void OnReturningActionEnd()
    {
        base.OnReturningActionEnd();

        // Restores the owner parts hidden in AppearAction.
        SummonsOwnerPartsSetActive(true);
    }
}
