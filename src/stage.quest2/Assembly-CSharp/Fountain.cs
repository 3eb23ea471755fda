/*
 * Plays an Approach animation when the user-controlled player enters the trigger, and a Depart
 * animation after they leave. On exit a coroutine waits in 3-second steps and re-checks
 * isPlayerInside after each step, so re-entering during the wait postpones Depart.
 * isAnimationPlaying keeps Approach from firing again while it is already playing.
 */
using System.Collections;
using UnityEngine;

public class Fountain : ApproachEventObjectBase
{
	private const float PlayTime = 3f;

	public bool isAnimationPlaying;

	public bool isPlayerInside;

	private Coroutine handleCoroutine;

	protected override void OnTriggerEnter(Collider collider)
	{
		if (IsPlayerControlledByUser(collider))
		{
			isPlayerInside = true;
			if (!isAnimationPlaying)
			{
				PlayAnimApproach();
			}
		}
	}

	protected void OnTriggerExit(Collider collider)
	{
		if (isAnimationPlaying && IsPlayerControlledByUser(collider))
		{
			isPlayerInside = false;
			if (handleCoroutine != null)
			{
				// Stopping the old wait keeps only one pending, and a new exit restarts the 3 s
				// count.
				StopCoroutine(handleCoroutine);
			}
			handleCoroutine = StartCoroutine(WaitForDepartAndPlayAnimDepart());
		}
	}

	private void PlayAnimApproach()
	{
		animator.SetTrigger("Approach");
		isAnimationPlaying = true;
	}

	private void PlayAnimDepart()
	{
		animator.SetTrigger("Depart");
		isAnimationPlaying = false;
	}

	private IEnumerator WaitForDepartAndPlayAnimDepart()
	{
		do
		{
			yield return new WaitForSeconds(3f);
		}
		while (isPlayerInside);
		PlayAnimDepart();
		handleCoroutine = null;
	}
}
