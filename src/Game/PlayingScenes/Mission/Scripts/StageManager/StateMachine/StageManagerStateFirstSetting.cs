/*
 * First stage manager state: it hides the virtual stick, opens the co-op status dialog in co-op,
 * and requests an async load of the current stage data. The load callback moves to the Setting
 * state, and Update just stays put until then.
 */
using UnityEngine;

/// <summary>
/// 最初のセットアップ
/// </summary>
public class StageManagerStateFirstSetting : StageManagerStateBase
{
	public StageManagerStateFirstSetting(StageManager sm) : base(sm)
	{}
	
	/// <summary>
	/// ステートIDを返す
	/// </summary>
	public override int GetID()
	{
		return (int)StageManager.StateID.FirstSetting;
	}
	
	/// <summary>
	/// 開始処理
	/// </summary>
	public override void Start()
	{
		// タッチ操作無効
		if (Singleton<InGameManager>.IsValid()) {
			Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
		}

		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (isCoop) {
			Singleton<UIManager>.I.CommonUI.OpenCoopStatusDialog();
		}

		// 現在ステージの追加データをロードしてからMission実行へ進む
		this.owner.LoadAsyncStageDataRequest(()=>
		{
			this.OnCompleteSetting();
		});
	}
	
	/// <summary>
	/// 動作処理
	/// </summary>
	public override IState Update()
	{
		// Idle until the load callback switches state.
		return this;
	}
	
	/// <summary>
	/// セットアップ完了時
	/// </summary>
	public void OnCompleteSetting()
	{	
		this.owner.StateContext.SetState(new StageManagerStateSetting(this.owner));
	}
}
