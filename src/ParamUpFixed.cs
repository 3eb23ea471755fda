/// <summary>
/// Records, for five stats indexed in SetType order (Attack 0 through AtkSpeed 4), whether a fixed
/// up-rate applies and its value. Setup merges incoming params. An enabled slot switches on and
/// keeps the larger of the held and incoming rates. Disabled incoming slots change nothing, and
/// nothing switches a slot off again. Each getter reads one slot.
/// </summary>
public class ParamUpFixed
{
	public enum SetType
	{
		Attack,
		Defence,
		Hit,
		MoveSpeed,
		AtkSpeed,
		Max
	}

	public class Param
	{
		/// <summary>
		/// Five entries, one per SetType value before Max.
		/// </summary>
		public bool[] enable = new bool[5];

		public float[] upRate = new float[5];
	}

	private ParamUpFixed.Param m_param = new ParamUpFixed.Param();

	public void Setup(ParamUpFixed.Param param)
	{
		for (int i = 0; i < 5; i++)
		{
			if (param.enable[i])
			{
				if (this.m_param.enable[i])
				{
					// For example, a held 0.2 with an incoming 0.1 stays 0.2; an incoming 0.3
					// replaces it.
					if (this.m_param.upRate[i] < param.upRate[i])
					{
						this.m_param.upRate[i] = param.upRate[i];
					}
				}
				else
				{
					this.m_param.enable[i] = true;
					this.m_param.upRate[i] = param.upRate[i];
				}
			}
		}
	}

	public bool IsAttackParamFixed()
	{
		return this.m_param.enable[0];
	}

	public float GetAttackUpRate()
	{
		return this.m_param.upRate[0];
	}

	public bool IsDefenceParamFixed()
	{
		return this.m_param.enable[1];
	}

	public float GetDefenceUpRate()
	{
		return this.m_param.upRate[1];
	}

	public bool IsHitParamFixed()
	{
		return this.m_param.enable[2];
	}

	public float GetHitUpRate()
	{
		return this.m_param.upRate[2];
	}

	public bool IsMoveSpeedParamFixed()
	{
		return this.m_param.enable[3];
	}

	public float GetMoveSpeedUpRate()
	{
		return this.m_param.upRate[3];
	}

	public bool IsAttackSpeedParamFixed()
	{
		return this.m_param.enable[4];
	}

	public float GetAtkSpeedUpRate()
	{
		return this.m_param.upRate[4];
	}
}
