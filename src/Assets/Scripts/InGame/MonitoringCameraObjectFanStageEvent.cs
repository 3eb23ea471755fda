/*
 * Fan camera tied to a stage event score. It draws its area yellow and skips detection, sound and
 * spawning when its object counts as already scored. IsAllreadyCountScore treats missing data, id
 * -1, non-main objects and ids already in the result's destroyObjectIds as scored.
 */
using UnityEngine;

public class MonitoringCameraObjectFanStageEvent : MonitoringCameraObjectFan
{
	protected override void InitState()
    {
        // Set before base.InitState so that StartMonitoring draws the area in yellow.
        angleColor = Color.yellow;

        if (IsAllreadyCountScore() == true)
        {
			// An already scored object starts stopped, and this change uses the default sync flag,
			// unlike the base InitState.
			ChangeState(StateID.STOP_MONITORING);
            return;
        }

        base.InitState();
	}

    protected override void SpawnEnemy()
    {
        if (IsAllreadyCountScore() == true)
        {
            return;
        }

        // 破壊判定.
        AddCrashedObjectId();

        // オブジェクトの破壊金色化アニメーションをアンリンク.
        OnStageObjectEvent();
        
        base.SpawnEnemy();
    }

	protected override void StopMonitoring()
    {
        // The area is removed before the score check, so an already scored object still stops
        // drawing it.
        if (angleArea != null)
        {
            Destroy(angleArea.gameObject);
            angleArea = null;
        }

        if (IsAllreadyCountScore() == true)
        {
            return;
        }

        // SE.
        Singleton<SoundManager>.I.PlaySplitSE("dl_stage_event_point");

		StartCoroutine("ChangeTrigger");
		// SpawnEnemy repeats the score check before recording the crash.
		SpawnEnemy();
        StartCoroutine("PlaySpawnAnim");
    }

    #region privateメソッド.

    bool IsAllreadyCountScore()
    {
        if (baseData == null)
        {
            return true;
        }

        var po = baseData as InGameManager.PlacementObject;
        if (po == null)
        {
            return true;
        }
        if(po.generateData == null)
        {
            return true;
        }
        if(po.generateData.id == -1)
        {
            return true;
        }

        if(po.isMain == false)
        {
            // 配置物か紐つけされているオブジェクトは除外する.
            return true;
        }

        foreach(var id in Singleton<InGameManager>.I.result.destroyObjectIds)
        {
            if ((int)id == po.generateData.id)
            {
                return true;
            }
        }

        return false;
    }
    #endregion
}
