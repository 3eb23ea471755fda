/*
 * Placement object whose health bar acts as a target marker. The bar is created hidden at setup.
 * Each frame it is shown only while the local character's FookTarget is this object. Changes to
 * its visibility are applied at the end of the frame by a coroutine, and the bar is destroyed
 * along with the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FookShotTarget : PlacementObject
{
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		if (hpBar == null)
		{
			SetupHpBar();
			hpBar.gameObject.SetActive(false);
		}
		SetupIcon(UI_Life.IconType.FookTarget);
	}

	protected override void Update()
	{
		base.Update();
		UpdateIcon();
	}

	private void UpdateIcon()
	{
		if (!(Singleton<CharacterManager>.I.myChara == null))
		{
			bool show = Singleton<CharacterManager>.I.myChara.FookTarget == this;
			SetActiveIcon(show);
		}
	}

	public void SetActiveIcon(bool show)
	{
		// Nothing is scheduled when the bar already matches the requested state. A missing bar
		// still starts the coroutine, which then does nothing.
		if (!(hpBar == null) && hpBar.gameObject.activeInHierarchy == show)
		{
			return;
		}
		StartCoroutine(SetActiveIcon_Impl(show));
	}

	private IEnumerator SetActiveIcon_Impl(bool show)
	{
		yield return new WaitForEndOfFrame();
		if (!(hpBar == null))
		{
			hpBar.gameObject.SetActive(show);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (!(hpBar == null))
		{
			UnityEngine.Object.Destroy(hpBar.gameObject);
		}
	}
}
