/*
 * Links a monster to its AI runtime and exposes a run-permission flag. Start stores the flag as
 * false and tries to fetch the runtime. Update retries each frame while the runtime is missing.
 * CanRunning reports whatever value is currently stored under the flag's key.
 */
using UnityEngine;

/// <summary>
/// 0071：双頭ガーゴイルのAI
/// </summary>
public class Monster_0071 : LowMonster {

    /// <summary>
    /// AIランタイム
    /// </summary>
    AIRuntimeController aiRuntimeController = null;

	/// <summary>
	/// ストーン化した時にエフェクト、あたり判定を無くす
	/// </summary>
	static readonly string[] execActionObjectName = {"SetHitMode", "SetShowRender"};
	public override string[] ForceExecActionObjectName() { return execActionObjectName; }

    /// <summary>
    /// 走りフラグのパラメータキー
    /// </summary>
    private const string PARAM_KEY_CAN_RUNNING = "ParameterKey_CanRunning";

    protected override void Start () {
		base.Start();

		this.SetParameter<bool>(PARAM_KEY_CAN_RUNNING, false);

		FetchAIParam();
	}

	protected override void Update () 
	{
		base.Update();

		if (this.aiRuntimeController == null)
		{
            FetchAIParam();
            return;
		}
	}

    /// <summary>
    /// 挙動に必要なパラメータをAI側から取得します
    /// </summary>
    private void FetchAIParam()
    {
        // 行動制御部分からdiを行います
        EnemyAIController aiController = this.controller as EnemyAIController;
        
        if ( aiController == null)
        {
            return;
        }

        this.aiRuntimeController = aiController.aiRuntimeController;
        // まだ準備が整っていないので、次回のアップデートで試行する
        if (this.aiRuntimeController == null)
        {
            return;
        }

		// 初期化
		SetHitMode(true);
		// Hit detection and rendering are switched back on only once, when the runtime is first
		// found, because Update stops calling FetchAIParam after that.
		SetShowRender(true);
    }

	/// <summary>
	/// 走行フラグを取得する
	/// </summary>
	/// <returns><c>true</c> 走行可能な場合; otherwise, <c>false</c>.</returns>
    public override bool CanRunning()
    {
        return this.GetParameter<bool>(PARAM_KEY_CAN_RUNNING);
    }
}
