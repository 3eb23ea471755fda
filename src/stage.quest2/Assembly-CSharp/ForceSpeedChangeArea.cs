/*
 * Area that overrides the move and attack speed of characters inside it with rates from quest
 * data, and shows a screen effect for the local character. Characters enter through
 * AddAttackPlayer or Affect, which set the override, and leave through ThroughAttackPlayer or
 * RemoveAttackPlayer, which restore rates of 1 and reset the attack-speed rate. The character's
 * IsSpeedForceDefined flag keeps the start and end steps from repeating. Disabling or destroying
 * the area restores every tracked entry, clears the list and removes the screen effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class ForceSpeedChangeArea : AffectingObject
{
	/// <summary>
	/// The same path is returned by GetPreloadPaths and loaded in SetupScreenEffect.
	/// </summary>
	private const string UIPath = "OutGame/UIEffect/ScreenEffectGasSpeedDown.prefab";

	private ScreenEffect_PlaceEffectGasDamage screenEffect;

	/// <summary>
	/// A rate of 1 leaves speed unchanged until quest data supplies a positive value.
	/// </summary>
	private float m_ForceDefinedMoveSpeed = 1f;

	private float m_ForceDefinedAttackSpeed = 1f;

	public static List<string> GetPreloadPaths()
	{
		List<string> list = new List<string>();
		list.Add("OutGame/UIEffect/ScreenEffectGasSpeedDown.prefab");
		return list;
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		InGameManager.PlacementObject placementObject = baseData as InGameManager.PlacementObject;
		if (placementObject != null && placementObject.generateData != null)
		{
			if (placementObject.generateData.atk > 0)
			{
				// Quest atk and def are percentages: atk 50 gives a move rate of 0.5 and def 150
				// an attack rate of 1.5. Zero or negative keeps 1.
				m_ForceDefinedMoveSpeed = (float)placementObject.generateData.atk * 0.01f;
			}
			if (placementObject.generateData.def > 0)
			{
				m_ForceDefinedAttackSpeed = (float)placementObject.generateData.def * 0.01f;
			}
			// The interval is set to 0.2 only when generate data exists.
			m_IntervalTime = 0.2f;
		}
	}

	protected override bool AddAttackPlayer(Character c)
	{
		if (!c.IsSpeedForceDefined)
		{
			StartForceDefaultSpeed(c);
		}
		Character myChara = Singleton<CharacterManager>.I.myChara;
		// Only the local character gets the screen effect.
		if (myChara == c)
		{
			SetupScreenEffect();
		}
		return base.AddAttackPlayer(c);
	}

	protected override void ThroughAttackPlayer(AffectingObject.TargetParam tParam)
	{
		if (tParam == null)
		{
			return;
		}
		Character chara = tParam.chara;
		if (chara.IsSpeedForceDefined)
		{
			EndForceDefaultSpeed(chara);
		}
	}

	protected override void RemoveAttackPlayer(int index)
	{
		Character chara = m_TargetParams[index].chara;
		if (chara.IsSpeedForceDefined)
		{
			EndForceDefaultSpeed(chara);
		}
		Player player = Singleton<CharacterManager>.I.myChara as Player;
		if (player == chara)
		{
			CleanupScreenEffect();
		}
		// The entry at index is read before the base call removes it, because removal would shift
		// the list.
		base.RemoveAttackPlayer(index);
	}

	protected override void Affect(AffectingObject.TargetParam tParam)
	{
		if (tParam != null && !tParam.chara.IsSpeedForceDefined)
		{
			StartForceDefaultSpeed(tParam.chara);
		}
	}

	protected override void OnDestroy()
	{
		ResetAllCharaSpeed();
		CleanupScreenEffect();
		base.OnDestroy();
	}

	protected override void OnDisable()
	{
		ResetAllCharaSpeed();
		CleanupScreenEffect();
		base.OnDisable();
	}

	private void ResetAllCharaSpeed()
	{
		for (int i = 0; i < m_TargetParams.Count; i++)
		{
			Player chara = m_TargetParams[i].player;
			EndForceDefaultSpeed(chara);
		}
		// Clearing after restoring leaves nothing for a second call to restore again.
		m_TargetParams.Clear();
	}

	private void StartForceDefaultSpeed(Character c)
	{
		c.IsSpeedForceDefined = true;
		c.ForceDefinedMoveSpeed = m_ForceDefinedMoveSpeed;
		// The attack-speed rate is set directly to the forced value. EndForceDefaultSpeed undoes
		// this through ResetAttackSpeedRate.
		c.AttackSpeedRate = (c.ForceDefinedAttackSpeed = m_ForceDefinedAttackSpeed);
	}

	private void EndForceDefaultSpeed(Character c)
	{
		c.IsSpeedForceDefined = false;
		c.ForceDefinedMoveSpeed = (c.ForceDefinedAttackSpeed = 1f);
		c.ResetAttackSpeedRate();
	}

	protected override bool IsAffectTarget(AffectingObject.TargetParam tParam)
	{
		if (tParam == null)
		{
			return false;
		}
		Character character = tParam.chara;
		if (character.IsDead())
		{
			return false;
		}
		return true;
	}

	private void SetupScreenEffect()
	{
		// Only one instance exists at a time, so a second local entry reuses it.
		if (!(screenEffect != null))
		{
			screenEffect = ((GameObject)UnityEngine.Object.Instantiate(Singleton<ResourceManager>.I.Load("OutGame/UIEffect/ScreenEffectGasSpeedDown.prefab"))).GetComponent<ScreenEffect_PlaceEffectGasDamage>();
			screenEffect.transform.parent = Singleton<UIManager>.I.UIScreenEffect.transform;
			screenEffect.transform.localPosition = new Vector3(0f, 0f, 9f);
			screenEffect.transform.localRotation = Quaternion.identity;
			screenEffect.transform.localScale = Vector3.one;
			screenEffect.parentPanel = Singleton<InGameManager>.I.InGameUI.panel;
			screenEffect.SetColorFrameAuto();
			// Fades the effect in by tweening a value from 0 to 1 over 0.5 s. iTween delivers each
			// value to OnUpdateValue on the effect object.
			iTween.ValueTo(screenEffect.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnUpdateValue", "onupdatetarget", screenEffect.gameObject));
		}
	}

	private void CleanupScreenEffect()
	{
		// Removal is only requested while InGameManager exists. The reference is dropped either
		// way, so the next SetupScreenEffect creates a new effect.
		if (Singleton<InGameManager>.IsValid() && screenEffect != null)
		{
			screenEffect.OnCompleteRemove();
		}
		screenEffect = null;
	}
}
