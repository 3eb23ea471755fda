/*
 * Base for StageManager states; input stays disabled unless a state overrides IsInputEnable.
 */
using UnityEngine;

/// <summary>
/// ステートマシンStageManager用基底クラス
/// </summary>
public class StageManagerStateBase : StateBase<StageManager>
{
	public StageManagerStateBase(StageManager sm) : base(sm)
	{}
	
	public virtual bool IsInputEnable()
	{
		return false;
	}
}
