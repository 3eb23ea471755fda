/*
 * Tints the switch through the _RedRate shader float: Start sets 0 when IsValid and 1 otherwise. A
 * logic change tweens the value with iTween, 0 to 1 when valid and 1 to 0 when not, and blocks
 * targeting and attacks until OnCompleteColor allows them again.
 */
using UnityEngine;

/// <summary>
/// 攻撃を受けると色が変わって、接触も攻撃もできなくなるスイッチ
/// </summary>
public class AttackColorSwitch : AttackSwitchBase
{
	protected override void Start()
	{
		base.Start();
		if (IsValid)
		{
			OnUpdateColor(0f);
		}
		else
		{
			OnUpdateColor(1f);
		}
	}

	protected override void OnLogicChange()
	{
		IsTargetable = false;
		IsAttackable = false;
		if (IsValid)
		{
			iTween.ValueTo(gameObject, iTween.Hash(new object[]
			{
				"from", 0.0f,
				"to", 1.0f,
				"onupdate", "OnUpdateColor",
				"oncomplete", "OnCompleteColor"
			}));
		}
		else
		{
			iTween.ValueTo(gameObject, iTween.Hash(new object[]
			{
				"from", 1.0f,
				"to", 0.0f,
				"onupdate", "OnUpdateColor",
				"oncomplete", "OnCompleteColor"
			}));
		}
	}

	protected virtual void OnCompleteColor()
	{
		IsTargetable = true;
		IsAttackable = true;
	}

	/// <summary>
	/// iTween calls this at each step with the current value; materials without _RedRate are
	/// skipped.
	/// </summary>
	private void OnUpdateColor(float value)
	{
		Renderer[] model = GetComponentsInChildren<Renderer>();

		foreach (Renderer obj in model)
		{
			foreach (Material m in obj.materials)
			{
				if (!m.HasProperty("_RedRate"))
				{
					continue;
				}

				m.SetFloat("_RedRate", value);
			}
		}
	}
}
