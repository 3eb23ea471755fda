/*
 * Plays a named sound effect through the sound manager, and does nothing when no manager is
 * available.
 */
using UnityEngine;

[System.Serializable]
public class VoteEventListener : MonoBehaviour
{

	public enum SEType
	{
		live_audience_decresc,
		bighandclap_decresc,
		applause,
		fly,
		foot,
		lance_small,
		lance_small_2,
		glove_large,
		pitfall_falling,
		runway_se_01,
		runway_se_02,
		runway_se_03,
		runway_se_04,
	}
	/// <summary>
	/// This list is indexed by SEType's integer value, so each entry must keep the position of its
	/// enum member.
	/// </summary>
	public static string[] UseSoundList = new string[]
	{
		"dl_live_audience_decresc",
		"dl_bighandclap_decresc",
		"dl_applause",
		"dl_fly",
		"dl_foot",
		"dl_lance_small",
		"dl_lance_small_2",
		"dl_glove_large",
		"dl_pitfall_falling",
		"dl_runway_se_01",
		"dl_runway_se_02",
		"dl_runway_se_03",
		"dl_runway_se_04",
	};

	public void PlaySE( SEType type )
	{
		if( Singleton<SoundManager>.IsValid() )
		{
			Singleton<SoundManager>.I.PlaySplitSE( UseSoundList[(int)type], false, 0.0f, false, false, -1f );
		}
	}
	
}
