using UnityEngine;

/// <summary>
/// 行動しないタウンキャラ
/// </summary>
public class TownDummyCitizenController : TownCitizenController
{
	protected override void Start()
	{
		// The flag is cleared, but the overridden Thinking never acts.
		isStopThinking = false;
	}

	/// <summary>
	/// 思考時間しないのでなにもしない
	/// </summary>
	public override void SetStopThinking(bool bStop)
	{
	}

	/// <summary>
	/// 待機なので、なにもしない
	/// </summary>
	public override bool Thinking()
	{
		// Always reports handled without moving.
		return true;
	}

	/// <summary>
	/// なにもしない
	/// </summary>
	public virtual void ResetIdling()
	{
	}
}
