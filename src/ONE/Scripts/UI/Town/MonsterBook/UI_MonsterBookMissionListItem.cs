/*
 * Wraps one monster book mission in the reusable town mission row. Awake creates the inner row,
 * SetMission stores the mission, and Setup converts it into a town mission record and opens the
 * row with callbacks that pass this wrapper to the accept and detail handlers set by the owning
 * list.
 */
using System;
using static MonsterBook;
using UnityEngine;

public class UI_MonsterBookMissionListItem : MonoBehaviour
{
	private TownMissionModel.Param m_TownMission;

	private UI_TownMissionListItem m_TownMissionListItem;

	/// <summary>
	/// Starts as an empty mission, so GetMission returns an object even before SetMission is
	/// called.
	/// </summary>
	private MonsterBook.MissionModel.Mission m_Mission = new MonsterBook.MissionModel.Mission();

	private Action<UI_MonsterBookMissionListItem> m_DetailHandler;

	private Action<UI_MonsterBookMissionListItem> m_AcceptHandler;

	public void Setup()
	{
		// A new record is built on each Setup, so calling Setup again after SetMission reflects
		// the new mission.
		this.m_TownMission = new TownMissionModel.Param();
		this.m_TownMission.val = this.m_Mission.val;
		this.m_TownMission.name = this.m_Mission.text;
		this.m_TownMission.type = this.m_Mission.type;
		// State 1 maps to cleared and state 2 to achieved; any other state sets both flags from
		// false.
		this.m_TownMission.isCleared = MonsterBookExtension.Methods.ToInt(this.m_Mission.state == 1);
		this.m_TownMission.isAchieved = MonsterBookExtension.Methods.ToInt(this.m_Mission.state == 2);
		// The status reuses the paging message with progress and total, for example 3 and 10.
		this.m_TownMission.status = MonsterBookExtension.Methods.GetMessage(Message.Common_msg.MONSTER_BOOK_PAGEING, new object[]
		{
			this.m_Mission.progress,
			this.m_Mission.total
		});
		// Float division: progress 3 and total 10 give 0.3, and a total of 0 gives infinity or NaN
		// rather than an exception.
		this.m_TownMission.progression = (float)this.m_Mission.progress / (float)this.m_Mission.total;
		this.m_TownMission.linkType = 0;
		// The inner row's callbacks ignore their argument and pass this wrapper instead, so the
		// handlers can read the mission through GetMission.
		this.m_TownMissionListItem.Open(this.m_TownMission, delegate(UI_TownMissionListItem _)
		{
			Util.SafeInvoke(this.m_AcceptHandler, this);
		}, delegate(UI_TownMissionListItem _)
		{
			Util.SafeInvoke(this.m_DetailHandler, this);
		});
	}

	public MonsterBook.MissionModel.Mission GetMission()
	{
		return this.m_Mission;
	}

	public void SetMission(MonsterBook.MissionModel.Mission mission)
	{
		this.m_Mission = mission;
	}

	public void SetDetailHandler(Action<UI_MonsterBookMissionListItem> detailHalder)
	{
		this.m_DetailHandler = detailHalder;
	}

	public void SetAcceptHandler(Action<UI_MonsterBookMissionListItem> acceptHandler)
	{
		this.m_AcceptHandler = acceptHandler;
	}

	private void Awake()
	{
		// The inner row is created in Awake so that it exists before Setup calls Open on it.
		this.m_TownMissionListItem = MonsterBookHelper.UI.Create<UI_TownMissionListItem>(base.transform);
	}
}
