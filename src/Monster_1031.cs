/// <summary>
/// Sets up this majin variant with a thunder absorb element, a skin effect and a skin skill count.
/// </summary>
public class Monster_1031 : Monster_MajinBase
{
	protected override void SetupMajinInfo()
	{
        //属性
        absorbElement = Refer.ElementType.Thunder;

		skinEffectId = 5495;
		enemySkinSkillNum = 3;
	}
}
