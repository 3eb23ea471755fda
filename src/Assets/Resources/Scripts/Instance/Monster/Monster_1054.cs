/// <summary>
/// 爆発攻撃型 
/// </summary>
public class Monster_1054 : ShikigamiBase
{

	/// <summary>
	/// 敵のスキルID
	/// </summary>
	private enum eSkillNo
	{
		AppearAttack = 0,
		ReturningAttack = 1,
		LightAttack = 2,
		HighAttack = 3,
		SpecialAttack = 4,
		WarpMove = 5,
		Max,
	}

	public override string AppearActionSkillAnimationName
	{
		get { return "anm_11054500"; }
	}

	protected override string AppearActionSkillActionName
	{
		get { return "act_11054500"; }
	}

	/// <summary>
	/// The literal 0 and 1 returned by the appear and returning properties match AppearAttack and
	/// ReturningAttack in eSkillNo, while the warp number is read from the enum itself.
	/// </summary>
	public override int AppearActionSkillNo
	{
		// 固定値
		get { return 0; }
	}

	public override int ReturningActionSkillNo
	{
		// 固定値
		get { return 1; }
	}

	public override int WarpActionSkillNo
	{
		// 固定値
		get { return (int)eSkillNo.WarpMove; }
	}

	protected override int AuraEffectId
	{
		get { return 10942; }
	}

	/// <summary>
	/// Only LightAttack and HighAttack get a nonzero weight, 70 and 30, which together make 100.
	/// Every other skill number, including ones outside eSkillNo, falls through to 0.
	/// </summary>
	protected override int SetSkillWeight(int skillNo)
	{
		switch ((eSkillNo)skillNo)
		{
			case eSkillNo.LightAttack: return 70;
			case eSkillNo.HighAttack: return 30;
		}
		return 0;
	}

}
