/*
 * Its overrides all do nothing: Start and OnDestroy skip the base setup and cleanup, so no icons
 * or collider are made, and motions, greeting and targeting are empty, with a run speed of 1.
 */
using UnityEngine;

//タウン画面でのキャラクター単体の操作制御
public class TownDummyCharacter : TownCharacter
{
	protected override void Start()
	{
	}

	/// <summary>
	/// Marked virtual rather than override, so it hides TownCharacter's method instead of replacing
	/// it.
	/// </summary>
	public virtual void ShowEventIcon(bool bShow)
	{
	}

	protected override void OnDestroy()
	{
	}

	// 待機アニメーション
	public override void PlayMotionIdle() {}
	// 歩行アニメーション
	public override void PlayMotionWalk(){}
	// 走行アニメーション
	public override void PlayMotionRun(){}

	// ゲーム内速度
	public override float GetRunSpeed()
	{
		return 1.0f;
	}

	// 挨拶
	public override void Greet(){}

	public override void SetupParameterFromUnitModel(UnitModel.Param unit)
	{
	}

	// 歩行モーション再生中かどうか
	public override bool IsWalkPlaying(){return false;}
	// 走行モーション再生中かどうか
	public override bool IsRunPlaying(){return false;}
	public override StageObject GetHandlingTargetObject()
	{
		return null;
	}
	
	public virtual int SortDistance(StageObject a, StageObject b)
	{
		return 0;
	}
}
