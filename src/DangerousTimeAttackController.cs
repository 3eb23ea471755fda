/*
 * Two quest-type controllers that feed game state to the stage AI. The countdown controller keeps
 * the latest score and copies it into the AI parameter "GameScore" every frame. While the AI flag
 * "IsCountDown" is set, it reads the "CountDownTimer" timer. Each change in the whole-second value
 * goes to the listener, and in synchronized co-op the room owner also broadcasts it as an integer
 * packet, which other clients apply in PacketProcess. The destroy-count controller writes each
 * score change straight into "GameScore" and reports the quest's starting value on stage entry.
 */
using UnityEngine;

public class DangerousTimeAttackController : QuestTypeEventController {

	int m_gameScore = 0;
	// カウントダウン系
	int m_countDownTimer = 0;

	AIRuntimeController AIController
	{
		get
		{
			// Yields null until the stage manager and its event listener exist; Update uses this
			// to skip frames early in stage setup.
			if (Singleton<StageManager>.IsValid() == false || Singleton<StageManager>.I.StageEventListener == null)
			{
				return null;
			}

			return Singleton<StageManager>.I.StageEventListener.aiRuntimeController;
		}
	}

	public override void Setup(QuestGenerateModel.Param generate)
	{
		base.Setup(generate);

		// Must follow base.Setup, since the ChangedScore subscription only takes effect once the
		// base has created a listener.
		ChangedScore += delegate (int s)
		{
			m_gameScore = s;
		};

		Singleton<StageManager>.I.OnPopEnemy += OnPopedEnemy;
	}

	public override bool IsUpdateTime()
	{
		return false;
	}

	bool IsCountDown()
	{
		// Dereferences AIController directly, so it is only called after Update's null check.
		var p = AIController.controller.GetParameter("IsCountDown") as AISystem.BoolParameter;
		return p != null && p.Value;
	}

	public void Update()
	{
		if (AIController == null)
		{
			return;
		}

		FetchAIParameter();

		if (IsCountDown())
		{
			float time;
			if (AIController.timers.TryGetValue("CountDownTimer", out time))
			{
				// Rounds the remaining time down after adding one, e.g. 2.3 seconds shows 3 and
				// 0.2 shows 1.
				var timeInt = Mathf.FloorToInt(time + 1f);
				if (timeInt != m_countDownTimer)
				{
					OnUpdateCountDownTimer(timeInt);
					// Remembering the last value limits listener updates and packets to once per
					// second change.
					m_countDownTimer = timeInt;

					if (CoopManager.IsSynchronize && Singleton<CoopManager>.I.IsRoomOwner())
					{
						var ev1 = new Coop_Model_Integer(); ev1.IntegerValue=timeInt; ev1.dest_object_id = Coop_Model_Integer.Dest_Object.GENERIC;
						Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(ev1);
					}
				}
			}
		}
		else
		{
			// Resetting to 0 makes the first value of the next countdown count as a change.
			m_countDownTimer = 0;
		}
	}

	void FetchAIParameter()
	{
		var gameScore = AIController.GetParameter("GameScore") as AISystem.IntParameter;
		if (gameScore != null)
		{
			gameScore.Value = m_gameScore;
		}
	}

	public override bool PacketProcess(Coop_Model_Base model)
	{
		base.PacketProcess(model);

		// Unsynchronized play and the room owner ignore incoming values, because the owner is the
		// one broadcasting them.
		if (CoopManager.IsSynchronize == false || Singleton<CoopManager>.I.IsRoomOwner() == true)
		{
			return true;
		}

		switch (model.packet_type)
		{
		case PACKET_TYPE.INTEGER:
		{
			var ev = model as Coop_Model_Integer;
			if (ev != null)
			{
				m_countDownTimer = ev.IntegerValue;
				OnUpdateCountDownTimer(m_countDownTimer);
			}
		}
		break;
		}
		return true;
	}
}

// ========================================================================

public class DestroyNumTimeAttackController : QuestTypeEventController {

	int m_gameScore = 0;

	public override void Setup(QuestGenerateModel.Param generate)
	{
		base.Setup(generate);

        ChangedScore += delegate (int s)
		{
			// Looks the AI controller up on every score change rather than caching it.
			AIRuntimeController aiController = Singleton<StageManager>.I.StageEventListener.aiRuntimeController;
			
			var gameScore = aiController.GetParameter("GameScore") as AISystem.IntParameter;
			if (gameScore != null)
			{
				gameScore.Value = s;
			}
		};

        // The starting score comes from the quest data and is reported to the listener in StageIn.
        m_gameScore = generate.questGameVal;
    }

    public override void StageIn(bool isFirstStage)
    {
        if (Listener != null)
        {
            Listener.OnChangedScore(m_gameScore);
        }
    }

    public override bool IsUpdateTime()
    {
        return false;
    }
}
