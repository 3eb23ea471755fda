/// <summary>
/// Builds motion names from ORIGINAL_MONSTER_ID's size and model type rather than from this
/// monster's own.
/// </summary>
public class Monster_1090 : Monster_1003
{
	static readonly int ORIGINAL_MONSTER_ID = 10000030;

	protected override string GenerateMotionName( int id )
	{
		return GenerateMotionName(
			MonsterIdToSizeType( ORIGINAL_MONSTER_ID ),
			MonsterIdToModelType( ORIGINAL_MONSTER_ID ),
			id
		);
	}
}
