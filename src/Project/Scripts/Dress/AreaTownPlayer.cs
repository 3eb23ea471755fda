/// <summary>
/// Town variant of the player. Idle, walk and run motions come from the card's town motion getters
/// with index 0 and jobStyleScene, and are cross-faded with -1f. A fall puts the transform back at
/// StartPos, and dash speed is 0. A shader name set through SetChangeShader overrides the base
/// default shader whenever it is non-empty.
/// </summary>
public class AreaTownPlayer : Player
{

	/// <summary>
	/// Position that OnFallDown teleports the player back to; it must be set before a fall can
	/// happen.
	/// </summary>
	public UnityEngine.Vector3 StartPos { get; set; }
	string m_changeShader = string.Empty;

	/// <summary>
	/// 待機モーション再生
	/// </summary>
	public override void PlayMotionIdle()
	{
		currentAnimationName = unit.Card.GetTownIdleMotion(0, jobStyleScene);
		Motion.CrossFade(animation, currentAnimationName, -1f);
	}
	/// <summary>
	/// 歩きモーション再生
	/// </summary>

	public override void PlayMotionWalk()
	{
		currentAnimationName = unit.Card.GetTownWalkMotion(0, jobStyleScene);
		Motion.CrossFade(animation, currentAnimationName, -1f);
	}

	/// <summary>
	/// 走りモーション再生
	/// </summary>
	public override void PlayMotionRun()
	{
		currentAnimationName = unit.Card.GetTownRunMotion(0,jobStyleScene);
		Motion.CrossFade(animation, currentAnimationName, -1f);
	}

	/// <summary>
	/// 歩きモーションが再生中か？
	/// </summary>
	public override bool IsWalkPlaying()
	{
		return Motion.IsPlaying(animation, unit.Card.GetWalkMotion(unit.Card.extendData, 0,jobStyleScene));
	}

	/// <summary>
	/// 走りモーションが再生中か？
	/// </summary>
	public override bool IsRunPlaying()
	{
		return Motion.IsPlaying(animation, unit.Card.GetRunMotion(unit.Card.extendData, 0,jobStyleScene));
	}
	protected override void OnFallDown()
	{
		//地面に当たり判定が無い想定のため落ちてきたら初期位置に強制移動させる
		myTransform.position = StartPos;
	}

	public override float GetDashSpeed()
	{
		return 0;
	}

	public void SetChangeShader(string _shader)
	{
		m_changeShader = _shader;
	}

	public override UnityEngine.Shader GetDefaultShader()
	{
		//TOWN用Shaderがあればそっちをデフォルトにする
		if (!string.IsNullOrEmpty(m_changeShader))
		{
			UnityEngine.Shader shader = UnityEngine.Shader.Find(m_changeShader);
			return shader;
		}
		return base.GetDefaultShader();
	}
}
