/// <summary>
/// Walks instead of running; its shadows come from six bones, gathered once, with size 0.4.
/// </summary>
public class Monster_1091 : MiddleMonster
{
	#region Override
	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}

	protected override void SetupShadow()
	{
		if( shadows.Count == 0 )
		{
			string[] searchNameList = new string[]
			{
				"Foot_R", "Foot_L", "Spine", "Hand_L", "Hand_R", "Head"
			};

			SearchShadows( searchNameList, myTransform, ref shadows );
		}

		base.SetupShadow( 0.4f, false, false );
	}
	#endregion
}
