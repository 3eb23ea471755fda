/*
 * Base for quest-type UI listeners: every hook is a virtual no-op that subclasses override, and
 * the controller calls them only through its listener reference. Score changes pass through
 * OnChangedScore, which records LastScore and then raises ChangedScore. GetPreloadPaths and
 * GetDropItemPoint return null and HandleCoopEvent returns true unless overridden.
 */
using UnityEngine;
using System.Collections.Generic;


public class QuestTypeEventListener : MonoBehaviour
{

	public delegate void ChangeScoreEventHandler(int score);
	public event ChangeScoreEventHandler ChangedScore;
	/// <summary>最後に通知したスコア</summary>
	public int LastScore { get; private set; }
	public void OnChangedScore(int score)
	{
		LastScore = score;
		// Copying the delegate first keeps it from changing between the null check and the call.
		var handler = ChangedScore;
		if (handler != null)
		{
			handler(score);
		}
	}

	public virtual void Setup(QuestGenerateModel.Param generate)
	{
	}

	public virtual List<string> GetPreloadPaths()
	{
		// Null means there is nothing to preload; the controller passes it back unchanged.
		return null;
	}

	public virtual GameObject GetDropItemPoint(DropItem dropItem)
	{
		return null;
	}

	public virtual void OnUpdateTime()
	{
	}

	public virtual void OnStageEvent(StageEvent data)
	{
	}

	public virtual void OnObjectDamaged(BreakableObjectBase obj, DamageData damage)
	{
	}

	public virtual void OnBreakObject(PlacementObject obj)
	{
	}

	public virtual void OnCharacterDeath(Character character)
	{
	}

	public virtual void OnEnemyDeath(Character character)
	{
	}

	public virtual void OnCharacterDamaged(Character character, DamageData damage, int damageValue)
	{
	}

	public virtual void OnStageCreate()
	{
	}

	public virtual void OnStageChange(QuestGenerateModel.Stage stage)
	{
	}

	public virtual void OnQuestCleared()
	{
	}

	public virtual void OnQuestFailed()
	{
	}

	public virtual void OnSwitchReaction(SwitchBase sw)
	{
	}

	public virtual void OnStageObjectEvent(StageObject obj)
	{
	}

	public virtual void OnHandnessTypeChanged( InGameEventChangeHandednessType ev )
	{
	}

	public virtual void OnCatchItem(Item value)
	{
	}

	/// <summary>
	/// The result becomes the controller's PacketProcess result, so true means handled.
	/// </summary>
	public virtual bool HandleCoopEvent(Coop_Model_Base model)
	{
		return true;
	}

	public virtual void OnPopedEnemy(Character enemy)
	{
	}

	public virtual void OnAppearPlayer(Player player)
	{
	}

	public virtual void OnReturnPlayer(Player player)
	{
	}

	public virtual void OnEnemyTargetChanged(Character enemy, StageObject target)
	{
	}

	public virtual void OnAddStatus(Character character, CharacterStatus status)
	{
	}

	public virtual void OnRemoveStatus(Character character, Refer.Status statusId)
	{
	}

	public virtual void OnUpdateCountDownTimer(float time)
	{
	}
}
