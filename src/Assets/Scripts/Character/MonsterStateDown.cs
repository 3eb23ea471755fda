/// <summary>
/// Runs a three-phase knockdown. Start triggers the down-start motion. Update waits for that motion
/// to end, holds the down motion for downTime seconds, then waits for the end motion before calling
/// Idle.
/// </summary>
public class MonsterStateDown : CharacterStateDown
{

	private enum DowMode
	{
		DownStart,
		Down,
		DownEnd
	}
	private DowMode downMode;
	private float elapsedTime;
	private float downTime;

	public float DownTime { get { return downTime; } }

	public MonsterStateDown(Character p, float dt) : base(p) { downTime = dt; }

	public override void Start()
	{
		owner.StartMonsterDown();
		owner.PlayMotionDownStart();
		owner.MoveSpeed = 0f;
		downMode = DowMode.DownStart;
	}

	public override IState Update()
	{
		switch (downMode)
		{
		case DowMode.DownStart:
			{
				// Checks whichever animation the owner last named, so each phase advances only
				// after the motion it started has finished.
				if (Motion.IsPlaying(owner.animation, owner.currentAnimationName) == false)
				{
					downMode = DowMode.Down;
					owner.PlayMotionDown();
				}
			}
			break;
		case DowMode.Down:
			{
				elapsedTime += Singleton<TimeManager>.I.DeltaTime3D;
				// しばらく経ったら終了モーションへ
				if (elapsedTime > downTime)
				{
					downMode = DowMode.DownEnd;
					owner.PlayMotionDownEnd();
				}
			}
			break;
		case DowMode.DownEnd:
			if (Motion.IsPlaying(owner.animation, owner.currentAnimationName) == false)
			{
				// 待機に戻る
				owner.Idle();
			}
			break;
		}

		return this;
	}

	public override void OnExit(IState next_state)
	{
	}
}
