/*
 * Clones each child renderer's shared material once and tweens the clones toward white only when
 * the switch becomes valid. Invalidate is overridden empty, so later hits do not turn it back off.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackOnSwitch : AttackSwitchBase
{	
	/// <summary>
	/// Maps each original shared material to its single clone; renderers that shared a material
	/// keep sharing the clone.
	/// </summary>
	Dictionary<Material, Material> orgingInstacedPair = new Dictionary<Material, Material>();
	
	protected override void Start()
	{
		foreach (var Rend in GetComponentsInChildren<Renderer>())
		{
			Material orginMat = Rend.sharedMaterial;
			if (!orgingInstacedPair.ContainsKey(orginMat))
			{
				var instMat = new Material(orginMat);
				orgingInstacedPair.Add(orginMat, instMat);
			}
			Rend.material = orgingInstacedPair[orginMat];
		}

		base.Start();

		// Sets the starting look without a tween: valid is fully white and unhittable, invalid is
		// 0 and hittable.
		if (IsValid)
		{
			IsTargetable = false;
			IsAttackable = false;
			OnUpdateColor(1f);
		}
		else
		{
			IsTargetable = true;
			IsAttackable = true;
			OnUpdateColor(0f);
		}
	}

	/// <summary>
	/// Empty, so LogicChange on a valid switch changes nothing.
	/// </summary>
	protected override void Invalidate()
	{
	}

	protected override void OnLogicChange()
	{
		if (IsValid)
		{
			IsTargetable = false;
			IsAttackable = false;
			iTween.ValueTo(gameObject, iTween.Hash
			(
				"from", 0f,
				"to", 1f, 
				"onupdate", "OnUpdateColor"
			));
		}
	}

	void OnUpdateColor(float value)
	{
		foreach (var item in orgingInstacedPair)
		{
			if (!item.Value.HasProperty("_WhiteRate"))
				continue;
			
			item.Value.SetFloat("_WhiteRate", value);
		}

	}
}
