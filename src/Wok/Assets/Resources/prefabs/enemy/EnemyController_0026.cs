/// <summary>
/// Monster.
/// 低レベルボス専用
/// </summary>
public class Monster_0026 : LowMonster {

	/// <summary>
	/// Plaies the motion run.
	/// </summary>
	public override void PlayMotionRun() {
		string clipName = this.GetMotionName(8);
		// Falls back to walking when the model has no clip for motion 8.
		if (this.animation.GetClip(clipName) == null) {
			this.PlayMotionWalk();
		} else {
			base.PlayMotionRun();
		}
	}
}
