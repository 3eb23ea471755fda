/*
 * Plays a sound effect chosen by an animation event. PlaySE turns the SEType ordinal into an index
 * into UseSoundList and passes that name to SoundManager, but only while the singleton is valid.
 */
using UnityEngine;

/// <summary>
/// VS演出系で使用するアニメーションイベントリスナ
/// </summary>
public class VoteMatchUpAnimationEventListener : MonoBehaviour
{

	/// <summary>
	/// The enum order must match UseSoundList. Both have eleven entries, so member i selects name
	/// i.
	/// </summary>
	public enum SEType
	{
		vote_se01,
		vote_se02,
		vote_se03,
		vote_se04,
		vote_se05,
		vote_se06,
		vote_se07,
		vote_se08,
		vote_se09,
		vote_se10,
		vote_se11,
	}


	/// <summary>
	/// 再生で使用するSEの指定先。
	/// <remarks>現在dataListシートの固定タブではAnimationEventのString型引数へ渡せるのは1つだけなのでこの方式で。</remarks>
	/// </summary>
	public static string[] UseSoundList = new string[]
		{
			"dl_vote_se01",
			"dl_vote_se02",
			"dl_vote_se03",
			"dl_vote_se04",
			"dl_vote_se05",
			"dl_vote_se06",
			"dl_vote_se07",
			"dl_vote_se08",
			"dl_vote_se09",
			"dl_vote_se10",
			"dl_vote_se11"
		};


	public void PlaySE(SEType type)
	{
		if(Singleton<SoundManager>.IsValid() == true)
		{
			Singleton<SoundManager>.I.PlaySplitSE(UseSoundList[(int)type], false, 0f, false, false);
		}
	}
}
