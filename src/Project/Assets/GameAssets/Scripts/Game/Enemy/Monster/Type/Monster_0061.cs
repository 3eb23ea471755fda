/*
 * Sets its own warp start and end animation names before base Awake runs.
 */
using UnityEngine;

/// <summary>
/// ワープ時チビトレスが捕らえてる棒の電撃モーション分け込み
/// </summary>
public class Monster_0061 : Monster_0015
{
	protected override void Awake()
	{

		warpStartAnimationName = "anm_10061005_s";
		warpEndAnimationName = "anm_10061005_e";

		base.Awake();
	}
}
