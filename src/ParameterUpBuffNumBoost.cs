/// <summary>
/// Adds stat rates scaled by how many basic enhance statuses a character currently has. AddParamter
/// sums the per-status rates from each passive param. CalcParameter multiplies them by the status
/// count and adds the result to the caller's accumulators.
/// </summary>
public class ParameterUpBuffNumBoost
{
	private float addAtkRate;

	private float addDefRate;

	private float addHitRate;

	private float addMoveSpdRate;

	private float addAtkSpdRate;

	public void AddParamter(PassiveSkill.ParameterUpBuffNumBoostParam param)
	{
		this.addAtkRate += param.atkUpRate;
		this.addDefRate += param.defUpRate;
		this.addHitRate += param.hitUpRate;
		this.addMoveSpdRate += param.moveSppedUpRate;
		this.addAtkSpdRate += param.atkSpeedUpRate;
	}

	public void CalcParameter(Character chara, ref float atkRate, ref float defRate, ref float hitRate, ref float moveSpdRate, ref float atkSpdRate)
	{
		int targetBuffCount = this.GetTargetBuffCount(chara);
		// For example, addAtkRate 0.05 with 3 active statuses adds 0.15 to whatever atkRate
		// already holds.
		atkRate += this.addAtkRate * (float)targetBuffCount;
		defRate += this.addDefRate * (float)targetBuffCount;
		hitRate += this.addHitRate * (float)targetBuffCount;
		moveSpdRate += this.addMoveSpdRate * (float)targetBuffCount;
		atkSpdRate += this.addAtkSpdRate * (float)targetBuffCount;
	}

	private int GetTargetBuffCount(Character chara)
	{
		int num = 0;
		foreach (Refer.Status status in Character.BASIC_ENHANCE_STATUSES)
		{
			// A status counts only when GetStatus returns a CharacterStatus; null does not count.
			if (chara.GetStatus(status) is CharacterStatus)
			{
				num++;
			}
		}
		return num;
	}
}
