/// <summary>
/// Sets up this majin variant with a water absorb element, a skin effect and a skin skill count.
/// </summary>
public class Monster_1030 : Monster_MajinBase
{
	protected override void SetupMajinInfo()
	{
		//属性
		absorbElement = Refer.ElementType.Water;
		
		//透過スキンもエフェクトをそのまま使います。
		skinEffectId = 5089;
		enemySkinSkillNum = 3;
	}
}
