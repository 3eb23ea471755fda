/*
 * Turns the current quest's stage talk events into a list of pending triggers and plays each one
 * once, when its condition is met. SetupEventList keeps entries for the current stage and
 * resolves, per trigger type, the stage event, switches, enemy group or monster ids the trigger
 * needs. UpdateStageTalkEvent runs each frame: it advances a timer, checks every entry, and plays
 * and removes the ones that fire. In coop, only the host or a single player evaluates triggers and
 * broadcasts the event id, and other peers play it through PacketProcess. Enemies reported through
 * SetCheckCharacter are checked once and then cleared. Broken objects reported through
 * RemoveBreakeObject satisfy BreakedObject triggers.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageTalkEventListener {

	public enum EventTriggerType
	{
		Time = 0, 
		OnTrigger = 1,
		SwitchValid = 2,
		SwitchInValid = 3,
		EnemyGoupDestroy = 4,
		EnemySkill = 5,	
		EnemiesHp = 6,
		BreakedObject = 7,
	}

	private float startTimer;
	private List<StageTalkEventData> stageTalkEventDataList;
	private List<Character> checkCharacterList = new List<Character>();

	public class StageTalkEventData
	{
		public int eventId;
		public EventTriggerType triggerType;
		public float timer;
		public StageEvent stageEvent;
		public List<SwitchBase> switches;
		public List<InGameManager.Enemy> enemyGroup;
		public int hpRate;
		public List<int> monsterIds;
		public List<int> objectIds;
		public int skillId;
	}

	public void SetupEventList(int stageId)
	{
		// Resetting the timer and list here makes a repeated setup start over from no pending
		// events.
		startTimer = 0f;
		stageTalkEventDataList = new List<StageTalkEventData>();

		for (int i = 0; i < Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.stageTalkEvent.Count; i++)
		{
			var stageEventData = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.stageTalkEvent[i];
			 
			// Entries are filtered against the stage currently loaded in StageManager.
			if(Singleton<StageManager>.I.CurrentStage.data.stageId != stageEventData.stageId)
			{
				continue;
			}

			StageTalkEventData stageTalkEventData = new StageTalkEventData();
			stageTalkEventData.eventId = stageEventData.eventId;
			stageTalkEventData.triggerType = (EventTriggerType)stageEventData.triggerType;

			switch(stageTalkEventData.triggerType)
			{
			case EventTriggerType.Time:
				stageTalkEventData.timer = stageEventData.val1;
				break;
			// Takes the first stage object that is a StageEvent with a matching EventID; if none
			// matches, stageEvent stays null and this trigger never fires.
			case EventTriggerType.OnTrigger:
				for(int j = 0; j < Singleton<StageManager>.I.stageObjects.Count; j++)
				{
					var stageEvent = Singleton<StageManager>.I.stageObjects[j] as StageEvent;
					if(stageEvent == null)
					{
						continue;
					}
					if(stageEvent.EventID == stageEventData.val1)
					{
						stageTalkEventData.stageEvent = stageEvent;
						break;
					}
				}
				break;
			case EventTriggerType.SwitchValid:
				stageTalkEventData.switches = Singleton<StageManager>.I.GetSwitchs(stageEventData.val1, (int)stageEventData.val2);
				break;
			case EventTriggerType.SwitchInValid:
				stageTalkEventData.switches = Singleton<StageManager>.I.GetSwitchs(stageEventData.val1, (int)stageEventData.val2);
				break;
			case EventTriggerType.EnemyGoupDestroy:
				stageTalkEventData.enemyGroup = Singleton<InGameManager>.I.GetEnemyDatasFromGroup(stageEventData.stageId, (int)stageEventData.val1);
				break;
			case EventTriggerType.EnemySkill:
				stageTalkEventData.monsterIds = new List<int>();
				stageTalkEventData.monsterIds.Add((int)stageEventData.val1);
				stageTalkEventData.skillId = (int)stageEventData.val2;
				break;
			case EventTriggerType.EnemiesHp:
				stageTalkEventData.monsterIds = new List<int>();
				// val1 to val2 is an inclusive id range: val1 3 and val2 5 give ids 3, 4 and 5. A
				// reversed range such as 5 and 3 keeps only 5. val3 is the HP threshold in
				// percent.
				if(stageEventData.val1 > stageEventData.val2)
				{
					stageTalkEventData.monsterIds.Add((int)stageEventData.val1);
				}
				else
				{
					for(int j = (int)stageEventData.val1; j <= (int)stageEventData.val2; j++)
					{
						stageTalkEventData.monsterIds.Add(j);
					}
				}
				stageTalkEventData.hpRate = (int)stageEventData.val3;
				break;
			case EventTriggerType.BreakedObject:
				stageTalkEventData.objectIds = new List<int>();
				stageTalkEventData.objectIds.Add((int)stageEventData.val1);
				break;
			}

			stageTalkEventDataList.Add(stageTalkEventData);
		}
	}

	public void UpdateStageTalkEvent()
	{
		if(stageTalkEventDataList == null)
		{
			return;
		}
		bool isCoopMode = CoopManager.IsSynchronize;
		// Non-host coop peers do not evaluate triggers; they play events only when the host's
		// packet arrives.
		if(isCoopMode && !Singleton<CoopManager>.I.IsHostPlayer() && !Singleton<CoopManager>.I.IsSinglePlayer())
		{
			return;
		}
		// Time triggers compare against this accumulated 3D delta time, in seconds since setup.
		startTimer += Singleton<TimeManager>.I.DeltaTime3D;

		for(int i = 0; i < this.stageTalkEventDataList.Count; i++)
		{
			var stageTalkEventData = this.stageTalkEventDataList[i];

			if(CheckEventTrigger(stageTalkEventData))
			{
				if(isCoopMode)
				{
					Coop_Model_Integer model = new Coop_Model_Integer();
					model.itv = stageTalkEventData.eventId;
					model.dest_object_id = 1003;

					Singleton<CoopManager>.I.SendInGamePacketBroadcast<Coop_Model_Integer>( model );
				}
				// CallEventImpl removes entry i, so the index steps back to check the entry that
				// shifted into its place.
				CallEventImpl(i);
				i--;
			}
		}

		// Characters have to be reported again before the next update to count for the EnemySkill
		// and EnemiesHp checks.
		this.checkCharacterList.Clear();
	}

	public bool PacketProcess( Coop_Model_Base model )
	{
		PACKET_TYPE packet_type = model.packet_type;
		switch( packet_type )
		{
		case PACKET_TYPE.INTEGER:
		{
			Coop_Model_Integer packet = model as Coop_Model_Integer;
			
			// Returns true for any packet type; an event id no longer in the list is ignored by
			// CallEvent.
			this.CallEvent(packet.itv);
		}
		break;
		}
		return true;
	}

	private void CallEventImpl(int index)
	{
		// Plays the talk, then removes the entry so it can never fire twice.
		Singleton<InGameManager>.I.InGameUI.ui_stageTalkEvent.PlayTalkEvent(this.stageTalkEventDataList[index].eventId);
		this.stageTalkEventDataList.RemoveAt(index);
	}

	private void CallEvent(int eventId)
	{
		for (int i = 0; i < this.stageTalkEventDataList.Count; i++)
		{
			if (eventId == this.stageTalkEventDataList[i].eventId)
			{
				this.CallEventImpl(i);
				break;
			}
		}
	}

	private bool CheckEventTrigger(StageTalkEventData stageTalkEventData)
	{
		switch(stageTalkEventData.triggerType)
		{
		case EventTriggerType.Time:
			if(startTimer >= stageTalkEventData.timer)
			{
				return true;
			}
			break;
		case EventTriggerType.OnTrigger:
			if(stageTalkEventData.stageEvent != null && stageTalkEventData.stageEvent.IsTouchTrigger)
			{
				return true;
			}
			break;
		case EventTriggerType.SwitchValid:
			if(ConfirmSwitches(true, stageTalkEventData.switches))
			{
				return true;
			}
			break;
		case EventTriggerType.SwitchInValid:
			if(ConfirmSwitches(false, stageTalkEventData.switches))
			{
				return true;
			}
			break;
		case EventTriggerType.EnemyGoupDestroy:
			// An enemy counts as defeated if it is marked with the DOWN appear type or is no
			// longer alive; an empty group fires at once, because 0 equals 0.
			int deathCount = 0;
			for(int i = 0; i < stageTalkEventData.enemyGroup.Count; i++)
			{
				var enemy = stageTalkEventData.enemyGroup[i];
				if(enemy.data.appear == (int)StageEnemyData.Appear.DOWN)
				{
					deathCount++;
				} else if (!enemy.IsAlive )
				{
					deathCount++;
				}
			}
			if(deathCount == stageTalkEventData.enemyGroup.Count)
			{
				return true;
			}
			break;
		case EventTriggerType.EnemySkill:
			for(int i = 0; i < checkCharacterList.Count; i++)
			{
				Character character = checkCharacterList[i];
				if(character == null || character.stageEnemyData == null)
				{
					continue;
				}
				// Only the first monster id is used, and the trigger fires when that monster's
				// current action state uses the configured skill.
				if((int)character.stageEnemyData.param.monsterId != stageTalkEventData.monsterIds[0])
				{
					continue;
				}
				var action = character.StateContext.CurrentState as CharacterStateAction;
				if(action == null)
				{
					continue;
				}

				if(action.SkillId != stageTalkEventData.skillId)
				{
					continue;
				}
				else 
				{
					return true;
				}
			}
			break;
		case EventTriggerType.EnemiesHp:
			for(int i = 0; i < checkCharacterList.Count; i++)
			{
				Character character = checkCharacterList[i];
				
				if(character == null || character.stageEnemyData == null)
				{
					continue;
				}
				if(stageTalkEventData.monsterIds.Contains(character.stageEnemyData.data.naviId))
				{
					// hpRate 30 with MaxHp 1000 gives a threshold of 300. Each id that drops to or
					// below it is removed for good, so the trigger fires once every listed id has
					// crossed it. Matching uses naviId.
					float EventHpRate = stageTalkEventData.hpRate * 0.01f;
					if(character.Hp <= character.MaxHp * EventHpRate)
					{
						stageTalkEventData.monsterIds.Remove(character.stageEnemyData.data.naviId);
					}
				}
			}

			if(stageTalkEventData.monsterIds.Count == 0)
			{
				return true;
			}
			break;
		case EventTriggerType.BreakedObject:
			// objectIds shrinks only through RemoveBreakeObject.
			if(stageTalkEventData.objectIds.Count <= 0)
			{
				return true;
			}
			break;
		}
		return false;
	}

	private bool ConfirmSwitches(bool valid, List<SwitchBase> switches)
	{
		// A null list never fires; an empty list fires immediately, since no switch disagrees.
		if(switches == null)
		{
			return false;
		}
		for(int i = 0; i < switches.Count; i++)
		{
			var sw = switches[i];
			if(sw.IsValid != valid)
			{
				return false;
			}
		}

		return true;
	}

	public void SetCheckCharacter( Character chara )
	{
		// Only enemies with stage enemy data are tracked, each once per update.
		if (chara == null || !chara.IsEnemy() || chara.stageEnemyData == null)
		{
			return;
		}
		if (!this.checkCharacterList.Contains(chara))
		{
			this.checkCharacterList.Add(chara);
		}
	}

	public void RemoveBreakeObject(int spawnId)
	{
		if(stageTalkEventDataList == null)
		{
			return;
		}
		for(int i = 0; i < stageTalkEventDataList.Count; i++)
		{
			var stageTalkEventData = stageTalkEventDataList[i];
			if(stageTalkEventData != null
			   && stageTalkEventData.triggerType == EventTriggerType.BreakedObject 
			   && stageTalkEventData.objectIds.Contains(spawnId))
			{
				// The id is removed from every BreakedObject entry that lists it, not just the
				// first.
				stageTalkEventData.objectIds.Remove(spawnId);
			}
		}
	}
}
