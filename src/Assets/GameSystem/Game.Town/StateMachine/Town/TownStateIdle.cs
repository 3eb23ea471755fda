/*
 * Serves as the town's resting state. In MyHome mode Start shows the home UI and resumes at most
 * one pending character event, checked in the order evolution, second evolution, memory. Other
 * modes get screen 0. While in MyHome, Update refreshes the carpenter count every 3 seconds of 3D
 * time. OnExit hides the walking characters' event icons, except on the first exit after the owner
 * sets its initial suppress flag.
 */
using UnityEngine;

/// <summary>
/// アイドル状態.
/// </summary>
public class TownStateIdle : StateBase<TownManager>
{

	private float timer = 0.0f;
	/// <summary>
	/// Seconds of accumulated 3D delta time between carpenter refreshes.
	/// </summary>
	private const float CARPENTER_CHECK_TIMER = 3.0f;

	/// <summary>
	/// Initializes a new instance of the
	/// <see cref="TownStateIdle"/> class.
	/// </summary>
	/// <param name="b">B.</param>
	public TownStateIdle(TownManager b) : base(b)
	{
	}

	public override int GetID(){ return (int)TownManager.StateID.Idle; }

	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Start()
	{


		if( owner.NowPlayingMode == TownManager.PlayingMode.MyHome )
		{
			// The third argument is the inverse of the async building setup flag.
			owner.ScreenInUI( 1, true, !owner.IsSetupASyncBuilding );

			// 進化演出だったら戻るコマンドからもどってきたら再生させる.
			if( Singleton<TownManager>.I.IsEvolu )
			{
				Singleton<TownManager>.I.StartCharaEvoluEnd();
			}
			else if( Singleton<TownManager>.I.IsSecondEvolu )
			{
				Singleton<TownManager>.I.StartCharaSecondEvoluEnd();
			}
			// キャラメモリーイベント
			else if( Singleton<TownManager>.I.IsCharaMemoryEvent )
			{
				Singleton<TownManager>.I.CharaMemoryEventEnd();
			}

		}
		else
		{
			owner.ScreenInUI( 0 );

		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	public override IState Update()
	{
		if( owner.NowPlayingMode == TownManager.PlayingMode.MyHome )
		{
			// 定期的にAI建築担当者居る居ないを調べる.
			timer += Singleton<TimeManager>.I.DeltaTime3D;
			// Strictly greater than 3, so with 0.5-second deltas the refresh happens on the
			// seventh frame (3.5 s). Resetting to 0 discards the 0.5 overshoot.
			if( timer > CARPENTER_CHECK_TIMER )
			{
				owner.RefreshCarpenterNum();
				timer = 0;
			}
		}

		return this;
	}

	public override void OnExit(IState next_state)
	{
		// The flag is consumed on the first exit, so every later exit hides the icons.
		if( owner.IsInitialSuppressDsableCharaEventIcon )
		{
			// 最初だけスキップ.
			owner.IsInitialSuppressDsableCharaEventIcon = false;
		}
		else
		{
			owner.ShowWalkCharasEventIcon( false );
		}
	}

}
