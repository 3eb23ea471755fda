/*
 * Behaves as Monster_2012 but builds every motion name from the size and model type of one fixed
 * monster id.
 */
using UnityEngine;

public class Monster_2153 : Monster_2012
{
	private static readonly int ORIGINAL_MONSTER_ID = 20000120;

	// Monster_2012は第二形態であるため、モーションをオリジナルのものにしている
	protected override string GenerateMotionName( int id )
	{
		return Monster.GenerateMotionName(Monster.MonsterIdToSizeType(ORIGINAL_MONSTER_ID), Monster.MonsterIdToModelType(ORIGINAL_MONSTER_ID), id );
	}
}
