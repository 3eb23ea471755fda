/// <summary>
/// Tracks one stackable buff over eight stats, each bonus being the stack count times a per-stack
/// unit value. Callers set the Unit properties and BuffCountMax after Init. StackBuff adds one
/// stack below the cap and ClearStack returns to zero, each recomputing the bonuses, and
/// OnDamageBuffParam sums several such units.
/// </summary>
public class OnDamageBuffUnit
{
	/// <summary>
	/// Stack count, from 0 to BuffCountMax, changed only by Init, StackBuff and ClearStack.
	/// </summary>
	private int m_BuffCount;

	public int BuffCountMax;

	public float addAtkValue { get; private set; }

	public float addDefValue { get; private set; }

	public float addHitValue { get; private set; }

	public float addAtkRate { get; private set; }

	public float addDefRate { get; private set; }

	public float addHitRate { get; private set; }

	public float addAtkSpeedRate { get; private set; }

	public float addMoveSpeedRate { get; private set; }

	public float addAtkValueUnit { get; set; }

	public float addDefValueUnit { get; set; }

	public float addHitValueUnit { get; set; }

	public float addAtkRateUnit { get; set; }

	public float addDefRateUnit { get; set; }

	public float addHitRateUnit { get; set; }

	public float addAtkSpeedRateUnit { get; set; }

	public float addMoveSpeedRateUnit { get; set; }

	/// <summary>
	/// Zeroes everything including the cap, so units and cap must be configured after this.
	/// </summary>
	public void Init()
	{
		this.addAtkValue = 0f;
		this.addDefValue = 0f;
		this.addHitValue = 0f;
		this.addAtkRate = 0f;
		this.addDefRate = 0f;
		this.addHitRate = 0f;
		this.addAtkSpeedRate = 0f;
		this.addMoveSpeedRate = 0f;
		this.addAtkValueUnit = 0f;
		this.addDefValueUnit = 0f;
		this.addHitValueUnit = 0f;
		this.addAtkRateUnit = 0f;
		this.addDefRateUnit = 0f;
		this.addHitRateUnit = 0f;
		this.addAtkSpeedRateUnit = 0f;
		this.addMoveSpeedRateUnit = 0f;
		this.m_BuffCount = 0;
		this.BuffCountMax = 0;
	}

	/// <summary>
	/// Fails at the cap; right after Init the cap is 0, so it returns false until a cap is set.
	/// </summary>
	public bool StackBuff()
	{
		bool result = false;
		if (this.m_BuffCount < this.BuffCountMax)
		{
			this.m_BuffCount++;
			this.UpdateParam();
			result = true;
		}
		return result;
	}

	public void ClearStack()
	{
		this.m_BuffCount = 0;
		this.UpdateParam();
	}

	/// <summary>
	/// For example, count 2 with addAtkValueUnit 10 gives addAtkValue 20.
	/// </summary>
	private void UpdateParam()
	{
		this.addAtkValue = (float)this.m_BuffCount * this.addAtkValueUnit;
		this.addDefValue = (float)this.m_BuffCount * this.addDefValueUnit;
		this.addHitValue = (float)this.m_BuffCount * this.addHitValueUnit;
		this.addAtkRate = (float)this.m_BuffCount * this.addAtkRateUnit;
		this.addDefRate = (float)this.m_BuffCount * this.addDefRateUnit;
		this.addHitRate = (float)this.m_BuffCount * this.addHitRateUnit;
		this.addAtkSpeedRate = (float)this.m_BuffCount * this.addAtkSpeedRateUnit;
		this.addMoveSpeedRate = (float)this.m_BuffCount * this.addMoveSpeedRateUnit;
	}
}
