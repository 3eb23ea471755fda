/*
 * Drives a white-rate material property between 0 and 1 each time the switch logic changes,
 * blocking targeting and attacks until the tween finishes.
 */
using UnityEngine;

public class AttackOnOffSwitch : AttackSwitchBase
{
	protected override void OnLogicChange()
	{
		// Re-enabled only in OnCompleteColor, so the switch cannot be hit again while the tween
		// runs.
		IsTargetable = false;
		IsAttackable = false;
		if (IsValid)
		{
			iTween.ValueTo(gameObject, iTween.Hash
			( 
				"from", 0f,
				"to", 1f,
				"onupdate", "OnUpdateColor",
				"oncomplete", "OnCompleteColor"
			));
		}
		else
		{
			iTween.ValueTo(gameObject, iTween.Hash
			( 
				"from", 1f,
				"to", 0f, 
				"onupdate", "OnUpdateColor",
				"oncomplete", "OnCompleteColor"
			));
		}	
	}

	void OnCompleteColor()
	{
		IsTargetable = true;
		IsAttackable = true;
	}

	void OnUpdateColor(float value)
	{
		foreach (var rend in GetComponentsInChildren<Renderer>())
		{
			// Renderer.materials returns per-renderer instances, so this switch's own copies
			// change; materials lacking _WhiteRate are skipped.
			foreach (var mat in rend.materials)
			{
				if (!mat.HasProperty("_WhiteRate"))
					continue;
				
				mat.SetFloat("_WhiteRate", value);
			}
		}
	}
}
