using UnityEngine;


/// <summary>
/// 不死鬼
/// </summary>
public class Monster_0007 : LowMonster {
	public Monster_0007()
	{
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// 警戒移動
	/// </summary>
	private void SetStateCautionIdle()
	{
		// Same caution timings as Monster_0002 and Monster_0003.
		StateContext.SetState(new MonsterStateCautionIdle(this, 1.5f, 2f, 1f, true));
	}


	/// <summary>
	///  プレイヤーに気づかれていない状態で歩き回っているときのアニメーション再生
	/// </summary>
	/// <param name="isRight">If set to <c>true</c> is right.</param> 
	public override void PlayWalkStealthily( bool isRight )
	{
		base.PlayWalkStealthily( isRight );

		// Both directions use one clip. It replaces the base motion only if that clip exists.
		string anm = "anm_10007001";

		if (animation.GetClip(anm) != null) {
			currentAnimationName = anm;
			Motion.CrossFade(animation, currentAnimationName);
		}
	}
}
