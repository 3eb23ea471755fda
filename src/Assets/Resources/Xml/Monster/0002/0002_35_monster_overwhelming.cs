using UnityEngine;

public class Monster_0002 : LowMonster
{
	private bool isDropping;

	/// <summary>
	/// Initializes a new instance of the <see cref="Monster_0002"/> class.
	/// </summary>
	public Monster_0002()
	{
	}

	/// <summary>
	/// Ises the mimicry.
	/// </summary>
	/// <returns><c>true</c>, if mimicry was ised, <c>false</c> otherwise.</returns>
	private bool IsMimicry()
	{
		// 6 matches eAiType.Mimicry.
		return MonsterAi == 6;
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// The mimic form starts dropping: untargetable and on the CharacterIgnore layer.
		if (IsMimicry()) {
			SetDropFlag(true);
		}
	}

	/// <summary>
	/// Plaies the motion idle.
	/// </summary>
	/// <returns>The motion idle.</returns>
	public override void PlayMotionIdle()
	{
		string anm = string.Empty;
		// 落下中か
		if (isDropping) {
			// While dropping, idle uses motion list entry 15. Walk and run both use 12.
			anm = GetMotionNameWithMotionList(15);
		} else {
			// アイドルアニメ名を取得する.
			anm = GetMotionName(0);
		}
		
		// If the clip is missing, the current animation and its name stay unchanged.
		if (animation.GetClip(anm) != null) {
			currentAnimationName = anm;
			Motion.CrossFade(animation, currentAnimationName);
		}
	}

	/// <summary>
	/// Plaies the motion walk.
	/// </summary>
	public override void PlayMotionWalk()
	{
		string anm = string.Empty;
		// 落下中か
		if (isDropping) {
			anm = GetMotionNameWithMotionList(12);
		} else {
			// 歩きアニメ名を取得する.
			anm = GetMotionName(1);
		}

		if (animation.GetClip(anm) != null) {
			currentAnimationName = anm;
			Motion.CrossFade(animation, currentAnimationName);
		}
	}

	/// <summary>
	/// Plaies the motion run.
	/// </summary>
	public override void PlayMotionRun()
	{
		string anm = string.Empty;
		// 落下中か
		if (isDropping) {
			// Run reuses the walk motion, both while dropping and on the ground.
			anm = GetMotionNameWithMotionList(12);
		} else {
			// 歩きアニメ名を取得する.
			anm = GetMotionName(1);
		}
		
		if (animation.GetClip(anm) != null) {
			currentAnimationName = anm;
			Motion.CrossFade(animation, currentAnimationName);
		}
	}

	/// <summary>
	/// Plaies the motion damage.
	/// </summary>
	/// <returns>The motion damage.</returns>
	public override void PlayMotionDamage()
	{
		// 落下中なら、ダメージアニメは再生しない.
		if (!isDropping) {
			base.PlayMotionDamage();
		}
	}

	public override void PlayWalkStealthily(bool isRight)
	{
		// The base motion plays first and is replaced only when the side-specific clip exists.
		base.PlayWalkStealthily(isRight);

		string anm = isRight ? "anm_10002012_right" : "anm_10002012_left";
		if (animation.GetClip(anm) != null) {
			currentAnimationName = anm;
			Motion.CrossFade(animation, currentAnimationName);
		}
	}
	
	/// <summary>
	/// Targetability and layer change together. Clearing the flag puts the object back on the
	/// "Monster" layer.
	/// </summary>
	private void SetDropFlag(bool flag)
	{
		isDropping = flag;
		if (flag) {
			IsTargetable = false;
			gameObject.layer = LayerMask.NameToLayer("CharacterIgnore");
		} else {
			IsTargetable = true;
			gameObject.layer = LayerMask.NameToLayer("Monster");
		}
	}

	/// <summary>
	/// 警戒移動
	/// </summary>
	private void SetStateCautionIdle()
	{
		StateContext.SetState(new MonsterStateCautionIdle(this, 1.5f, 2f, 1f, true));
	}

	public override void Death()
	{
		base.Death();
		// SOUND
		Singleton<SoundManager>.I.Play( SoundManager.SE.HoshiTanukiDeath ,false  ,0f );
	}

	enum eAiType{
		Mimicry = 6,
	}
}
