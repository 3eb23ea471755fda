/*
 * Runs a summoned monster that maps its action roles to fixed skill numbers and chooses Attack1 or
 * Attack2 at a 30 to 70 weight. While appearing, or after a mode change, its animation plays even
 * when culled. It creates no aura. When returning, it removes the SummonsMonster status from an
 * owning player that is neither the original nor standalone.
 */
using UnityEngine;

public class Monster_1063 : ShikigamiBase
{

	/// <summary>
	/// スキル振り分け.
	/// </summary>
	private enum eSkillNo
	{
		AppearAttack = 0,
		Returning,			
		Attack1,
		Attack2,
		Skill2,
		WarpMove,
		Max,
	}

	public Monster_1063()
	{
	}

	public override int AppearActionSkillNo
	{
		get{
			return ((int)eSkillNo.AppearAttack);
		}
	}
	
	public override int ReturningActionSkillNo
	{
		get {
			return ((int)eSkillNo.Returning);
		}
	}

	public override int WarpActionSkillNo
	{
		get {
			return ((int)eSkillNo.WarpMove);
		}
	}
	
	public override void AppearAction()
	{
		// 登場中は間引きを解除する
		if (animation != null) {
			// Forces animation while appearing so it is not culled.
			isPlayAnimationForce = true;
			animation.cullingType = AnimationCullingType.AlwaysAnimate;
		}
		base.AppearAction();
	}

	public override void OnModeChange(int id)
	{
		base.OnModeChange(id);

		// 間引きを解除する
		if (animation != null) {
			animation.cullingType = AnimationCullingType.AlwaysAnimate;
			isPlayAnimationForce = true;
		}
	}

	/// <summary>
	/// スキル振り分け重み付け.
	/// </summary>
	/// <returns>The skill weight.</returns>
	/// <param name="skillNo">Skill number.</param>
	protected override int SetSkillWeight(int skillNo)
	{
		switch ((eSkillNo)skillNo) {
		case eSkillNo.Attack1:
			return 30;
		case eSkillNo.Attack2:
			return 70;
		}
		// Every other skill number, including appear and return, gets weight 0.
		return 0;
	}

	protected override void CreateAuraEffect()
	{
		//! シキガミのオーラを生成しない
	}

	protected override void OnPreReturningAction()
	{
		// 掴みスキル関係なく、リターンした時操作キャラクターが残っていたら殺す
		if (SummonsOwner is Player &&
		    !SummonsOwner.IsOriginal &&
		    !SummonsOwner.IsStandalone) {
			Player player = SummonsOwner as Player;
			// Clears the summon status of a remote player owner before the base return runs.
			player.RemoveStatus( Refer.Status.SummonsMonster );
		}
		base.OnPreReturningAction ();
	}

	/// <summary>
	/// 影の初期化.
	/// </summary>
	protected override void SetupShadow()
	{
		if (shadows.Count == 0) {
			SearchShadows(new string[]{"Root"}, myTransform, ref shadows);
		}
		base.SetupShadow(0.4f, false, false);
	}
}
