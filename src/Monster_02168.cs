/// <summary>
/// 月の湊
/// </summary>
public class Monster_2168 : BossMonster {
	/// <summary>
	/// 走り用のモーション
	/// </summary>
	public override void PlayMotionRun()
	{
		// Running plays the walk motion, so this monster never shows a run animation.
		PlayMotionWalk();
	}
	protected override void SetupShadow()
	{
		// Shadows use the Root node, and the base setup uses size 2.0.
		if (this.shadows.Count == 0) {
			string[] nodeNames = new string[] { "Root" };
			SearchShadows(nodeNames, this.myTransform, ref this.shadows);
		}
		base.SetupShadow(2.0f);
	}
}
