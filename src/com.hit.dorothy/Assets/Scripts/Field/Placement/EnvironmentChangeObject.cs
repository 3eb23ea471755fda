/*
 * Shows the "env_night" child when the current stage map's TimeZone1 is Evening, Night, Dark or
 * Fushigi. Other time zones leave it as placed, and nothing happens unless InGameManager and
 * StageManager both exist.
 */
using UnityEngine;

public class EnvironmentChangeObject : PlacementObject
{
    [SerializeField]
	Refer.TimeZone timeZone;

	protected override void Start()
	{
		base.Start();
		if ( ! Singleton<InGameManager>.IsValid() ||
		     ! Singleton<StageManager>.IsValid() )
		{
			return;
		}


	    timeZone = Singleton<StageManager>.I.CurrentStage.map.TimeZone1;

        if ( Singleton<InGameManager>.I.IsHardMode() )
        {
            timeZone = Singleton<StageManager>.I.CurrentStage.map.TimeZone1;
        }

		switch ( timeZone )
		{
			case Refer.TimeZone.Evening:
			case Refer.TimeZone.Night:
			case Refer.TimeZone.Dark:
			case Refer.TimeZone.Fushigi:
				Transform nightChangeTransform = this.myTransform.Find("env_night");
				GameObject nightChange = nightChangeTransform != null ? nightChangeTransform.gameObject : null;
				// A missing child is ignored.
				if ( nightChange != null )
				{
					nightChange.SetActive(true);
				}
				break;
			default:
				break;
		}
	}
}
