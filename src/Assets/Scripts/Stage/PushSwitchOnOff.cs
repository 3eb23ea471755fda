/*
 * A push switch that toggles each time a character steps onto it while it is empty. A rise of
 * pushingCount from 0 flips the valid state, and state changes fade the child materials'
 * "_WhiteRate" over 0.5 s.
 */
using UnityEngine;

public class PushSwitchOnOff : PushSwitch
{
	protected int prevUserCount;

	private void Start()
	{
		base.Start();
		prevUserCount = 0;
	}

	protected override void OnLogicChange()
	{
		iTween.Stop(base.gameObject);
		if (IsValid)
		{
			// iTween calls OnUpdateColor with each value between 0 and 1.
			iTween.ValueTo(base.gameObject, iTween.Hash("from", 0f, "to", 1f, "onupdate", "OnUpdateColor", "time", 0.5f));
		}
		else
		{
			iTween.ValueTo(base.gameObject, iTween.Hash("from", 1f, "to", 0f, "onupdate", "OnUpdateColor", "time", 0.5f));
		}
	}

	protected override void UpdateSwitchState()
	{
		// The switch toggles only on a rising edge. For example, counts 0, 1, 2, 0, 1 toggle at
		// the second and fifth frames.
		if (pushingCount > 0 && prevUserCount == 0)
		{
			if (IsValid)
			{
				Invalidate();
			}
			else
			{
				Validate();
			}
		}
		RemoveUserListFromIgnoreCharacter();
		prevUserCount = pushingCount;
	}

	private void OnUpdateColor(float value)
	{
		Renderer[] componentsInChildren = GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in componentsInChildren)
		{
			Material[] materials = renderer.materials;
			foreach (Material material in materials)
			{
				if (material.HasProperty("_WhiteRate"))
				{
					material.SetFloat("_WhiteRate", value);
				}
			}
		}
	}
}
