using System;
using UnityEngine;


public class Monster_0013 : LowMonster
{
	/// <summary>
	/// ステップ処理ステートを保持する
	/// </summary>
	private CharacterStateAction stepState;

	#region

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		// 親クラスの処理を呼び出す.
		base.Awake();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start()
	{
		// 親クラスの処理を呼び出す.
		base.Start();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update()
	{
		// 親クラスの処理を呼び出す.
		base.Update();
	}

	/// <summary>
	/// ステップ開始
	/// </summary>
	private void Step()
	{
		// Kept so StartStep and EndStep can steer the running action.
		stepState = PlayActionPath("act_10013010", Character.ActingActionMode.Normal, false, null, true);
	}
	
	/// <summary>
	/// ステップ開始時処理.
	/// </summary>
	private void StartStep()
	{
		// Does nothing unless Step has run.
		if (stepState == null) {
			return;
		}
		/* 力の単位等決まっていないので、細かいパラメータ調整は、危険のため行わない */
		// 右か左どちらかに寄る
		int ran = UnityEngine.Random.Range(0, 100);
		// Even chance of sidestepping right (90) or left (270), at speed 8 until EndStep.
		if (ran < 50) {
			// 右
			stepState.moveRotation = Quaternion.Euler(0f, 90f, 0f);
		} else {
			// 左
			stepState.moveRotation = Quaternion.Euler(0f, 270f, 0f);
		}

		stepState.moveSpeed = 8f;
	}
	
	/// <summary>
	/// ステップ終了時処理.
	/// </summary>
	private void EndStep()
	{
		// Does nothing unless Step has run. Zero speed stops the sidestep while the action goes
		// on.
		if (stepState == null) {
			return;
		}
		stepState.moveSpeed = 0f;
	}
	#endregion
}
