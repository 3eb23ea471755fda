/*
 * A shikigami with fixed appear animation and action names, and appear, return and warp skill
 * numbers taken from its enum. Only light and heavy attacks get weights, 70 and 30. Shadows are
 * gathered once from six bones and then set up with size 0.2.
 */
using UnityEngine;

public class Monster_1087 : ShikigamiBase
{
	/// <summary>
	/// 行動パターン.
	/// </summary>
	private enum eSkillNo
	{
		AppearAttack = 0,
		ReturningAttack,
		LightAttack,
		HighAttack,
		SpecialAttack,
		WarpMove,
		Max,
	}

	public override string AppearActionSkillAnimationName {	get { return "anm_11087500"; } }
	protected override string AppearActionSkillActionName {	get { return "act_11087500"; } }
	//------------------------------
	public override int AppearActionSkillNo {	get { return (int)eSkillNo.AppearAttack; } }
	public override int ReturningActionSkillNo {	get { return (int)eSkillNo.ReturningAttack; } }
	public override int WarpActionSkillNo {	get { return (int)eSkillNo.WarpMove; } }


	// 個別設定(アクション・パターンA).
	protected override int SetSkillWeight( int skillNo )
	{
		// Any other number, including values outside the enum, gets weight 0.
		switch( (eSkillNo)skillNo )
		{
		case eSkillNo.LightAttack:
			return 70;

		case eSkillNo.HighAttack:
			return 30;
		}
		return 0;
	}

	// 影の数と座標設定
	protected override void SetupShadow()
	{
		// The search runs only while the list is empty, so a repeated SetupShadow adds no
		// duplicate shadows.
		if( shadows.Count == 0 )
		{
			string[] searchNameList = new string[]
			{
				"Foot_R", "Foot_L", "Spine", "Hand_L", "Hand_R", "Head"
			};

			SearchShadows( searchNameList, myTransform, ref shadows );
		}

		base.SetupShadow( 0.2f, false, false );
	}
}
