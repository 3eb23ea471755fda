/// <summary>
/// 式神
/// </summary>
public class Monster_1057 : ShikigamiBase
{
	/// <summary>
	/// Adds Rolling and Resurrection to the shared skill layout, and is protected so subclasses can
	/// use it.
	/// </summary>
	protected enum eSkillNo
	{
		AppearAttack	= 0,
		ReturningAttack	= 1,
		LightAttack		= 2,
		BeamAttack		= 3,
		SpecialAttack	= 4,
		WarpMove		= 5,
		Rolling			= 6,
		Resurrection	= 7,
		Max,
	}
	/// <summary>
	/// A percent chance used by IsEscapePlayableAI. Random.Range(0, 100) yields 0 through 99, so 30
	/// succeeds on 30 of 100 outcomes, 0 never succeeds, and 100 or more always does.
	/// SetAvoidPercentage stores its value without clamping.
	/// </summary>
	private int avoidParcentage = 30;
	/// <summary>
	/// True from AppearAction until OnAppearActionEnd. While it is set, OnReturningActionEnd skips
	/// the base cleanup.
	/// </summary>
	private bool m_bAppearAction;

	#region General Methods
	public void SetAvoidPercentage(int parcentage)
    {
		avoidParcentage = parcentage;
    }
	#endregion

	#region Override Interface and Method
	public override int ResurrectionActionSkillNo
	{
		get { return (int)eSkillNo.Resurrection; }
	}

	public override int WaitResurrectionActionSkillNo
	{
		// Waiting for resurrection reuses the ReturningAttack skill number.
		get { return (int)eSkillNo.ReturningAttack; }
	}

	public override int AppearActionSkillNo
	{
		// デフォルトの登場アクションの場合、種別ごとに固定です
		// 固定値です
		get { return (int)eSkillNo.AppearAttack; }
	}

	public override int ReturningActionSkillNo
	{
		// デフォルトの帰還アクションの場合、種別ごとに固定です
		// 固定値です
		get { return (int)eSkillNo.ReturningAttack; }
	}

	public override int WarpActionSkillNo
	{
		// ワープアクションの場合、種別ごとに固定です
		// 固定値です
		get { return (int)eSkillNo.WarpMove; }
	}

	protected override int AuraEffectId
	{
		get { return 12287; }
	}

	protected override int SetSkillWeight(int skillNo)
	{
		// SpecialAttack weighs 70 and LightAttack 30; BeamAttack, Rolling and the rest get 0.
		switch ((eSkillNo)skillNo)
		{
			case eSkillNo.LightAttack: return 30;
			case eSkillNo.SpecialAttack: return 70;
		}
		return 0;
	}

	public override void AppearAction()
	{
		// The flag is set before the base call so that a returning end during the appearance keeps
		// the object. Animation is forced to run even when off-screen.
		m_bAppearAction = true;

		if (null != base.animation)
		{
            isPlayAnimationForce = true;
            base.animation.cullingType = UnityEngine.AnimationCullingType.AlwaysAnimate;
        }
		base.AppearAction();

		//オブジェクトの削除を見えないように処理している為、ルートを動かしておく
		rootTransform.localPosition = new UnityEngine.Vector3(1000.0f, -1000, 0.0f);
	}

	protected override void OnAppearActionEnd()
	{
		base.OnAppearActionEnd();
		m_bAppearAction = false;
	}

	public override void ReturningAction()
	{
		// Repeated calls while already returning are ignored.
		if (IsReturning)
			return;
		base.ReturningAction();
	}

	protected override void OnPreReturningAction()
	{
		// For a Player owner that is neither original nor standalone, the SummonsMonster status is
		// removed before the base runs.
		if (SummonsOwner is Player &&
			SummonsOwner.IsOriginal == false &&
			SummonsOwner.IsStandalone == false)
		{
			Player me = SummonsOwner as Player;
			me.RemoveStatus(Refer.Status.SummonsMonster);
		}
		base.OnPreReturningAction();
	}

	protected override void OnReturningActionEnd()
	{
		// 復帰中は消さない
		if(m_bAppearAction == false )
		{ 
			base.OnReturningActionEnd();
		}
		// IsReturning is cleared whether or not the base cleanup ran.
		IsReturning = false;
	}

	public override void OnModeChange(int id)
	{
		base.OnModeChange(id);
		if (null != animation)
        {
			animation.cullingType = UnityEngine.AnimationCullingType.AlwaysAnimate;
			isPlayAnimationForce = true;
		}
	}

	protected override void SetupShadow()
	{
		// The bones are searched only while the list is empty, so repeated setups do not add
		// duplicates.
		if (shadows.Count == 0)
		{
			string[] shadowTransforms = new string[] { "Foot_R", "Foot_L", "Spine", "Hand_L", "Hand_R", "Head" };
			SearchShadows(shadowTransforms, myTransform, ref shadows);
		}

		base.SetupShadow(0.15f, false, false);
	}

	protected override bool IsEscapePlayableAI()
	{
		if (IsNoDamage) return false;
		if (!IsValidRollingEscape()) return false;
		if (!Singleton<InGameManager>.IsValid()) return false;

		// Escape requires damage to be possible, rolling escape to be valid and an InGameManager
		// to exist before the random roll.
		return UnityEngine.Random.Range(0, 100) < avoidParcentage;
	}

	public override void ForceRolling(UnityEngine.Vector3 direction)
	{
		// The monster faces the direction instantly. The table's rolling skill is used when it
		// exists; otherwise a fixed action path plays, and either way AI thinking is turned off
		// for the action.
		TargetRotate = Util.LookRotation(direction);
		transform.rotation = TargetRotate;

		int skill_no = GetEnemySkillId((int)eSkillNo.Rolling);
		CharacterStateAction action;
		if (ActionSkillTable.Datas.ContainsKey(skill_no))
		{
			action = Skill(skill_no);
		}
		else
		{
			string anime = "act_11057102";
			action = PlayActionPath(anime, Character.ActingActionMode.Normal, true);
		}

		action.IsRolling = true;
		action.isThinkingValid = false;
	}

	protected override void OnWaitResurrectionActionEnd()
	{
		// The object is deactivated before the base end handler, and ResurrectionAction
		// reactivates it before the base resurrection runs.
		gameObject.SetActive(false);
		base.OnWaitResurrectionActionEnd();
	}

	public override void ResurrectionAction(System.Action ResurrectionActionEndCallback = null)
	{
		gameObject.SetActive(true);
		base.ResurrectionAction(ResurrectionActionEndCallback);
	}
	#endregion
}
