/*
 * An iron ball that rolls like its RockBall base only after a condition from its placement data is
 * met. SetupQuestData parses the condition, level, roll limit and attack id, and Start applies the
 * attack hit data and shows the ball at once only for type 0. Until the condition holds, Update
 * runs JudgeAppear and a reset every frame. Appear then sets appearFlag, shows an optional line
 * and adds the ball to the minimap. After appearing, each Reset counts a roll, and once the limit
 * is passed the ball is removed with Hp 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 鉄球 表示条件が満たされるまで非表示になる
/// </summary>
public class IronBall : RockBall
{
	public enum AppearType
	{
		/// <summary>
		/// 条件なし
		/// </summary>
		None,
		/// <summary>
		/// 敵グループ全滅で出現
		/// </summary>
		EnemyGroupCrush,
		/// <summary>
		/// スイッチが押されたら出現
		/// </summary>
		SwitchValid,
		/// <summary>
		/// 時間で出現
		/// </summary>
		Time,
		/// <summary>
		/// スイッチが解除されたら出現
		/// </summary>
		SwitchInvalid,
		/// <summary>
		/// イベントスイッチが踏まれたら出現
		/// </summary>
		Event,
    }

    /// <summary>
    /// Line shown in a dialog when the ball appears; Appear skips the dialog when this is null.
    /// </summary>
    private string msg = string.Empty;

	/// <summary>
	/// Number of rolls allowed after appearing; it stays -1, meaning unlimited, unless the generate
	/// data gives a positive num.
	/// </summary>
	private int rollNum = -1;

	private AttackTable.Data attackData = null;

	private bool appearFlag = false;

	/// <summary>
	/// Condition selector parsed from the first variable field; its values 0 to 5 follow the order
	/// of AppearType.
	/// </summary>
	private int appearType = 0;

	private int appearVal1 = 0;

	private int appearVal2 = 0;

	private List<InGameManager.Enemy> checkEnemyList = null;

	private float timer = 0f;

    private bool monsterTargetFlag = false;

    private int rollCount;

    private int stageObjectLv;

    private List<SwitchBase> switches = null;

    private List<StageEvent> events = null;

    public int StageObjectLv
    {
        get { return this.stageObjectLv; }
    }

    private List<SwitchBase> Switches
    {
        get
        {
            // Cached after the first non-null result from StageManager; a null result is not
            // cached, so later reads ask again.
            if (this.switches != null)
            {
                return this.switches;
            }
            this.switches = Singleton<StageManager>.I.GetSwitchs(this.appearVal1);
            return this.switches;
        }
    }

    private List<StageEvent> Events
    {
        get
        {
            if (this.events != null)
            {
                return this.events;
            }
            // Collects every StageEvent whose EventID equals appearVal1. An empty result is stored
            // as null, so the scan repeats on each read until a match exists.
            int eventID = this.appearVal1;
            this.events = new List<StageEvent>(50);
            List<StageObject> stageObjects = Singleton<StageManager>.I.stageObjects;
            for (int i = 0; i < stageObjects.Count; i++)
            {
                StageEvent stageEvent = stageObjects[i] as StageEvent;
                if (stageEvent == null)
                {
                    continue;
                }
                if (stageEvent.EventID != eventID)
                {
                    continue;
                }
                this.events.Add(stageEvent);
            }
            if (this.events.Count < 1)
            {
                this.events = null;
            }
            return this.events;
        }
    }

    protected override void Start()
	{
		base.Start();
		if (this.attackData != null)
		{
			this.attackCollision.hit = this.attackData.hitDatas[0];
		}
		// Only type 0 is visible from the start, and the shadow follows that state.
		this.appearFlag = (0 == this.appearType);
		this.msg = this.GetTalkEventName();
		this.shadow.SetActive(this.appearFlag);
	}

    public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		InGameManager.PlacementObject placementObject = baseData as InGameManager.PlacementObject;
		if (placementObject == null)
		{
			return;
		}
		if (placementObject.generateData == null)
		{
			return;
		}
		// The variable reads type:val1:val2; for example 2:5:3 gives appearType 2, appearVal1 5
		// and appearVal2 3. Fewer than one or more than three parts are ignored, and a part that
		// fails to parse becomes 0, so a bad type field makes the ball visible at once.
		string variable = placementObject.generateData.variable;
		if (!string.IsNullOrEmpty(variable))
		{
			string[] variableParts = variable.Split(':');
			if (1 <= variableParts.Length && variableParts.Length <= 3)
			{
				int.TryParse(variableParts[0], out this.appearType);
				if (variableParts.Length > 1)
				{
					int.TryParse(variableParts[1], out this.appearVal1);
				}
				if (variableParts.Length > 2)
				{
					int.TryParse(variableParts[2], out this.appearVal2);
				}
			}
		}
        // A level of 1 or more lets the ball hit monsters, and the level is reported as the
        // special monster attack value.
        this.monsterTargetFlag = placementObject.generateData.lv >= 1;
        this.stageObjectLv = placementObject.generateData.lv;
        if (0 < placementObject.generateData.num)
        {
            this.rollNum = placementObject.generateData.num;
        }
        // With no matching attack entry, attackData stays null and Start keeps the collision's
        // existing hit data.
        int atkId = placementObject.generateData.atkId;
        if (!AttackTable.Datas.ContainsKey(atkId))
        {
            return;
        }
        this.attackData = AttackTable.Datas[atkId];
	}

	protected override void Update()
	{
		// Once appearFlag is set, JudgeAppear is no longer called, so Appear runs at most once.
		if (this.appearFlag)
		{
			base.Update();
		}
		else if (Singleton<InGameManager>.IsValid())
		{
			this.JudgeAppear();
			this.Reset();
		}
	}

    public override bool IsAttackableToMonster()
	{
		return this.monsterTargetFlag;
	}

    public override bool IsSpecialMonsterAttack()
    {
        return this.monsterTargetFlag;
    }

    public override int GetSpecialMonsterAttackValue()
    {
        return this.StageObjectLv;
    }

    public override bool IsDispInMiniMap()
	{
		return this.appearFlag;
	}

	protected override void Reset()
	{
		if (this.appearFlag)
		{
			// Rolls are counted only when a limit is set. With rollNum 3, the first three resets
			// run normally, and the fourth removes the ball from the minimap and sets Hp to 0
			// instead of resetting.
			if (this.rollNum > 0)
			{
				this.rollCount++;
			}
			if (this.rollNum > 0 && this.rollCount > this.rollNum)
			{
				if (Singleton<InGameManager>.IsValid())
				{
					Singleton<InGameManager>.I.InGameUI.MiniMap.RemovePlacement(this);
				}
				this.Hp = 0;
				return;
			}
		}
		base.Reset();
		// A hidden ball keeps its shadow off after the base reset.
		if (!this.appearFlag)
		{
			this.shadow.SetActive(false);
		}
	}

	private void JudgeAppear()
	{
		if (!Singleton<InGameManager>.IsValid())
		{
			return;
		}
		switch (this.appearType)
		{
		case 0:
			break;
		case 1:
			// The enemy list for group appearVal1 in the current stage is built once, leaving out
			// enemies whose appear value is 6.
			if (this.checkEnemyList == null)
			{
				List<InGameManager.Enemy> enemyDatasFromGroup = Singleton<InGameManager>.I.GetEnemyDatasFromGroup(Singleton<StageManager>.I.CurrentStage.data.stageId, this.appearVal1);
				this.checkEnemyList = enemyDatasFromGroup.FindAll((InGameManager.Enemy o) => 6 != o.data.appear);
			}
			if (this.checkEnemyList == null)
			{
				break;
			}
			int deadCount = 0;
			using (List<InGameManager.Enemy>.Enumerator enumerator = this.checkEnemyList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					InGameManager.Enemy enemy = enumerator.Current;
					if (!enemy.IsAlive)
					{
						deadCount++;
					}
				}
			}
			// An appearVal2 of -1 requires the whole list to be dead; otherwise appearVal2 deaths
			// are enough. With 5 enemies and appearVal2 3 the ball appears on the third death; an
			// empty list with -1 makes it appear at once.
			if (this.appearVal2 == -1)
			{
				if (this.checkEnemyList.Count <= deadCount)
				{
					this.Appear();
				}
			}
			else if (this.appearVal2 <= deadCount)
			{
				this.Appear();
			}
			break;
		case 2:
			{
				if (this.Switches == null)
				{
					return;
				}
				// -1 means every switch. The test is equality, so with 3 switches and appearVal2 2
				// the ball appears only on a frame where exactly 2 are valid.
				int num2 = this.appearVal2;
                if (num2 == -1)
				{
                    num2 = this.Switches.Count;
				}
				int num3 = 0;
				for (int i = 0; i < this.Switches.Count; i++)
				{
					if (this.Switches[i].IsValid)
					{
						num3++;
					}
				}
				if (num3 == num2)
				{
					this.Appear();
				}
				break;
			}
		case 3:
			// appearVal1 is a delay in seconds of 3D time; with 5 the ball appears on the first
			// frame the timer exceeds 5.
			this.timer += Singleton<TimeManager>.I.DeltaTime3D;
			if (this.timer > (float)this.appearVal1)
			{
				this.Appear();
			}
			break;
		case 4:
			{
				if (this.Switches == null)
				{
					return;
				}
				// Same counting as type 2, but over switches that are not valid.
				int num4 = this.appearVal2;
                if (num4 == -1)
				{
                    num4 = this.Switches.Count;
				}
				int num5 = 0;
				for (int j = 0; j < this.Switches.Count; j++)
				{
					if (!this.Switches[j].IsValid)
					{
						num5++;
					}
				}
				if (num5 == num4)
				{
					this.Appear();
				}
				break;
			}
		case 5:
			// The ball appears when any collected event reports IsTouchTrigger; with no matching
			// events nothing happens this frame.
			if (null != this.Events)
			{
				bool hasTouchTrigger = false;
				for (int k = 0; k < this.Events.Count; k++)
				{
					if (this.Events[k].IsTouchTrigger)
					{
						hasTouchTrigger = true;
						break;
					}
				}
				if (hasTouchTrigger)
				{
					this.Appear();
				}
			}
			break;
		}
	}

	private void Appear()
	{
		this.appearFlag = true;
	    if (this.msg != null)
	    {
            Singleton<UIManager>.I.CommonUI.OpenLineDialog(this.msg, null);
        }
		// Adds the ball to the minimap, where IsDispInMiniMap now returns true.
		if (Singleton<InGameManager>.IsValid())
		{
			Singleton<InGameManager>.I.InGameUI.MiniMap.AddPlacementObject(this);
		}
	}
}
