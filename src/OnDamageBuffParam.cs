/*
 * Combines several OnDamageBuffUnit stacks into one set of eight stat totals. Init creates the
 * list once and AddBuffParam registers units. StackBuff and ClearStack forward to every unit, and
 * the private UpdateParam re-sums the totals from zero.
 */
using System.Collections.Generic;

public class OnDamageBuffParam
{
	private List<OnDamageBuffUnit> m_BuffParams;

	public float addAtkValue { get; private set; }

	public float addDefValue { get; private set; }

	public float addHitValue { get; private set; }

	public float addAtkRate { get; private set; }

	public float addDefRate { get; private set; }

	public float addHitRate { get; private set; }

	public float addAtkSpeedRate { get; private set; }

	public float addMoveSpeedRate { get; private set; }

	/// <summary>
	/// Zeroes the totals but keeps an existing list and its units. AddBuffParam called before the
	/// first Init finds the list still null.
	/// </summary>
	public void Init()
	{
		this.InitCachedParam();
		if (this.m_BuffParams == null)
		{
			this.m_BuffParams = new List<OnDamageBuffUnit>();
		}
	}

	private void InitCachedParam()
	{
		this.addAtkValue = 0f;
		this.addDefValue = 0f;
		this.addHitValue = 0f;
		this.addAtkRate = 0f;
		this.addDefRate = 0f;
		this.addHitRate = 0f;
		this.addAtkSpeedRate = 0f;
		this.addMoveSpeedRate = 0f;
	}

	/// <summary>
	/// Using `|=` still calls StackBuff on every unit, so each unit below its cap gains a stack.
	/// Totals are recomputed only if at least one grew, and the result is false when all units are
	/// capped or the list is empty.
	/// </summary>
	public bool StackBuff()
	{
		bool flag = false;
		foreach (OnDamageBuffUnit current in this.m_BuffParams)
		{
			flag |= current.StackBuff();
		}
		if (flag)
		{
			this.UpdateParam();
		}
		return flag;
	}

	public void ClearStack()
	{
		foreach (OnDamageBuffUnit current in this.m_BuffParams)
		{
			current.ClearStack();
		}
		this.UpdateParam();
	}

	/// <summary>
	/// Adding a unit does not refresh the totals; they include it after the next successful
	/// StackBuff or ClearStack.
	/// </summary>
	public void AddBuffParam(OnDamageBuffUnit param)
	{
		this.m_BuffParams.Add(param);
	}

	/// <summary>
	/// Totals are rebuilt from zero so repeated calls don't double-count.
	/// </summary>
	private void UpdateParam()
	{
		this.InitCachedParam();
		foreach (OnDamageBuffUnit current in this.m_BuffParams)
		{
			this.addAtkValue += current.addAtkValue;
			this.addDefValue += current.addDefValue;
			this.addHitValue += current.addHitValue;
			this.addAtkRate += current.addAtkRate;
			this.addDefRate += current.addDefRate;
			this.addHitRate += current.addHitRate;
			this.addAtkSpeedRate += current.addAtkSpeedRate;
			this.addMoveSpeedRate += current.addMoveSpeedRate;
		}
	}
}
