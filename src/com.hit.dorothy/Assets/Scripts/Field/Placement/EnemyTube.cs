/*
 * Monitoring object drawn as an invisible full circle whose radius comes from generateData.di when
 * positive, else 3. When monitoring stops, it removes that area and plays a break sound, effect
 * and animation. It then enables touch triggering one frame later and spawns the stage-gimmick
 * enemies whose spawn id equals its EventID. InitState shows an already stopped one as broken
 * without repeating those steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class EnemyTube : MonitoringCameraObjectBase
{
	private float angleRadius = 3f;

	protected override void InitState()
	{
		if( CurrentStateId == StateID.STOP_MONITORING)
		{
			PlayBreakAnimation();
		}
		else
		{
			ChangeState(CurrentStateId, false);
		}
	}

	public override void SetupQuestData( InGameManager.PlacementObject data )
	{
		BaseSetupQuestData( data );

		var placementObjData = this.baseData as InGameManager.PlacementObject;
		if ( placementObjData == null )
		{
			return;
		}
		
		if ( placementObjData.generateData == null )
		{
			return;
		}
		
		if ( placementObjData.generateData.di > 0 )
		{
 			angleRadius = placementObjData.generateData.di;
		}
	}
	
	protected override void StopMonitoring()
	{
		if( angleArea != null )
		{
			Destroy( angleArea.gameObject );
			angleArea = null;
		}
		Singleton<SoundManager>.I.PlaySE( SoundManager.SE.shield_break.ToString(), playOneShot: false, fadeTime: 0f, dontCut:false);
		// The coroutine waits for end of frame before setting IsTouchTrigger, so the flag flips
		// after this frame's processing.
		StartCoroutine("ChangeTrigger");

		SpawnEnemy();

		int effectId = GetTubeBreakEffet();
		if ( 0 < effectId )
		{
			EffectManager effectMgr = Singleton<EffectManager>.I;
			effectMgr.Create(effectId, this.transform);
		}
 		PlayBreakAnimation();
	}

	/// <summary>
	/// The break effect is chosen by this object's name; any other name returns 0 and
	/// StopMonitoring creates no effect.
	/// </summary>
	private int GetTubeBreakEffet()
	{
		if ( this.name == "obj_00170010" )
		{
			return (int)EffectManager.Effect.EnhanceEnemyATKBreak;
		}
		else if ( this.name == "obj_00170012" )
		{
			return (int)EffectManager.Effect.EnhanceEnemyDEFBreak;
		}

		return 0;
	}

	private IEnumerator ChangeTrigger()
	{
		yield return new WaitForEndOfFrame();
		IsTouchTrigger = true;
	}

	private void PlayBreakAnimation()
	{
		animator.SetBool( "isBreak", true );
	}

	protected override void SpawnEnemy()
	{
		List<InGameManager.Enemy> resultSpawnEnemyList = new List<InGameManager.Enemy>();
		int targetSpawnId = EventID;
		InGameManager.Enemy[] enemyArr = Singleton<StageManager>.I.CurrentStage.enemies.Where(p => p.data.spawnId == targetSpawnId && p.data.appear == (int)Refer.SpawnTrigger.StageGimmick).ToArray();
		foreach (var enemy in enemyArr)
		{
			// Each matching enemy is restored to full HP before the group is passed to
			// SpawnEnemies.
			enemy.questData.hp = enemy.questData.maxHp;
			resultSpawnEnemyList.Add(enemy);
		}

		Singleton<StageManager>.I.SpawnEnemies(new KeyValuePair<int, List<InGameManager.Enemy>>(targetSpawnId, resultSpawnEnemyList), false);
	}

	public override void StartMonitoring()
	{
		Color color = Color.clear;
		SetAngleArea(360, angleRadius, 0, color);
	}

	protected override void SetAngleArea(float degree, float radius, float time, Color color)
	{
		angleArea = (Instantiate( Resources.Load("Common/Prefabs/ScalableAngleArea")) as GameObject ).GetComponent<ScalableAngleArea>();
		angleArea.owner		= this;
		angleArea.color = color;
		angleArea.renderer.enabled = true;
		angleArea.transform.parent			= myTransform;
		angleArea.transform.localPosition	= Vector3.zero;
		angleArea.transform.localRotation	= Quaternion.identity;
		angleArea.radius	= radius;
		angleArea.degree	= degree;
		// The prefab is scaled to the diameter, so radius 3 gives a scale of 6 on each axis.
		angleArea.transform.localScale = Vector3.one * angleArea.radius * 2;
	}

	/// <summary>
	/// Left empty so the area keeps the size and colour set when it was created.
	/// </summary>
	protected override void UpdateAngleArea()
	{
	}
}
