/*
 * Plays the "Approach" animator trigger the first time a Player-layer collider or valid damage
 * touches the balloon, or it takes a hit reaction. After the animation finishes, it hides every
 * direct child except the one named "kusabi".
 */
using UnityEngine;

public class Balloon : ApproachEventObjectBase
{
	private bool wasAnimationPlayed = false;

	protected override void OnTriggerEnter (Collider collider)
	{
		if (wasAnimationPlayed)
						return;
		if (collider.gameObject.layer == LayerMask.NameToLayer ("Player") || IsValidDamage (collider)) {
			PlayAnimation ();
		}
	}

	protected override void HitReaction (AttackCollision ac)
	{
		if (wasAnimationPlayed)
			return;
		PlayAnimation();
	}

	void PlayAnimation()
	{
		animator.SetTrigger ("Approach");
		// Set only here and never reset, so each entry path plays the animation at most once.
		wasAnimationPlayed = true;
	}

	public override void FinishAnimation()
	{
		base.FinishAnimation();
		//右左判定しか置いていないので、hitRightAndLeftActiveChildrenをつかってない。
		foreach (Transform child in myTransform)
		{
			if(child.gameObject.name != "kusabi")
			{
				child.gameObject.SetActive(false);
			}
		}
	}
}
