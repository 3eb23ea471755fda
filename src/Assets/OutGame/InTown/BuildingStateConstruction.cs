/*
 * Runs the construction phase of a town building as a state on its owner. Start sets up the scene.
 * When the owner's Info.status is 3 it only spawns carpenters at the building's origin; otherwise
 * it picks a scaffold model from the grid footprint and spreads carpenters around it. Each Update
 * works out the remaining time from the buildRestTime string and the owner's ConstructStartTime,
 * then drives the progress slider and label. Once that time reaches zero it hands off to the
 * owner's completion handler. OnSelect and OnUnselect forward selection to the owner.
 */
using System;
using UnityEngine;

/// <summary>
/// Base for building states; OnSelect and OnUnselect are empty hooks that a state overrides to
/// react to selection.
/// </summary>
public class BuildingStateBase : StateBase<Building>
{
	public BuildingStateBase(Building b) : base(b)
	{
	}

	public virtual void OnSelect()
	{
	}

	public virtual void OnUnselect()
	{
	}
}
public class BuildingStateConstruction : BuildingStateBase
{
    private bool bCancel;
    /// <summary>
    /// Offsets for two or three carpenters, in units of the footprint's shorter side; Start
    /// multiplies them by that value.
    /// </summary>
    private Vector3[] carpenterPos2;
    private Vector3[] carpenterPos3;
    /// <summary>
    /// Carpenter j gets j × 0.6 as the last GetCarpenter argument, so the values step up by 0.6 per
    /// carpenter.
    /// </summary>
    private float moveCarpenterInterval;
    /// <summary>
    /// Holds the last parsed buildRestTime; starting as TimeSpan.Zero's string next to a zero span
    /// keeps the pair consistent before any parse.
    /// </summary>
    private string m_restTimeStringCache;
    private TimeSpan m_restTimeSpanCache;
    /// <summary>
    /// Last whole-second remaining time written to the label, used to skip label rebuilds between
    /// ticks.
    /// </summary>
    private int remainingTimeTotalSecondsCache;
    private BuildingModel.BuildingInfo m_buildingInfoCache;

    public BuildingStateConstruction(Building b) : base(b)
    {
        carpenterPos2 = new Vector3[]
        {
            new Vector3(-0.6f, 0f, 0f),
            new Vector3(0.6f, 0f, 0f)
        };
        carpenterPos3 = new Vector3[]
        {
            new Vector3(0f, 0f, 0.3f),
            new Vector3(0.67f, 0f, -0.5f),
            new Vector3(-0.67f, 0f, -0.5f)
        };
        moveCarpenterInterval = 0.6f;
        TimeSpan timeSpan = TimeSpan.Zero;
        m_restTimeStringCache = timeSpan.ToString();
        m_restTimeSpanCache = TimeSpan.Zero;
    }

    public override int GetID()
	{
		return 1;
	}

	public bool IsWorking
	{
		get;
		set;
	}

	public override void Start()
	{
		bool flag = false;
		if (this.owner.Info != null)
		{
			flag = (3 == this.owner.Info.status);
		}
		if (flag)
		{
			this.owner.isStartup = true;
			// In this branch every carpenter gets a zero offset and zero stagger, and none is told
			// to StartWorking.
			for (int i = 0; i < this.owner.Info.useCarpenterNum; i++)
			{
				Character carpenter = Singleton<TownManager>.I.GetCarpenter(this.owner, new Vector3(0f, 0f, 0f), 0f);
				if (carpenter != null)
				{
					this.owner.AddCharacter(carpenter);
				}
			}
			this.owner.ProgressSlider.value = 0f;
			Singleton<TownManager>.I.RefreshTownInfo();
		}
		else
		{
			string model = string.Empty;
			// The footprint picks the scaffold: 1×1, 2×2, 3×2, 3×3 and 4×3 map to entries 0 to 4,
			// and any other size falls back to entry 5.
			if (this.owner.GridX == 1 && this.owner.GridZ == 1)
			{
				model = TownManager.constructModelNames[0];
			}
			else if (this.owner.GridX == 2 && this.owner.GridZ == 2)
			{
				model = TownManager.constructModelNames[1];
			}
			else if (this.owner.GridX == 3 && this.owner.GridZ == 2)
			{
				model = TownManager.constructModelNames[2];
			}
			else if (this.owner.GridX == 3 && this.owner.GridZ == 3)
			{
				model = TownManager.constructModelNames[3];
			}
			else if (this.owner.GridX == 4 && this.owner.GridZ == 3)
			{
				model = TownManager.constructModelNames[4];
			}
			else
			{
				model = TownManager.constructModelNames[5];
			}
			this.owner.CreateModelObject(model, false);
			this.owner.isStartup = true;
			// The owner's own count wins; Info's count is used only when that is 0.
			int carpenterNum = this.owner.useCarpenterNum;
			if (carpenterNum == 0 && this.owner.Info != null)
			{
				carpenterNum = this.owner.Info.useCarpenterNum;
			}
			// The shorter side of the footprint scales every offset, e.g. 3 for a 4×3 building.
			float gridSize = (float)((this.owner.GridX >= this.owner.GridZ) ? this.owner.GridZ : this.owner.GridX);
			Vector3 offset = new Vector3(0f, 0f, 0f);
			for (int j = 0; j < carpenterNum; j++)
			{
				if (carpenterNum == 1)
				{
					offset = new Vector3(0f, 0f, 0f);
				}
				else if (carpenterNum == 2)
				{
					offset = this.carpenterPos2[j] * gridSize;
				}
				else if (carpenterNum == 3)
				{
					offset = this.carpenterPos3[j] * gridSize;
				}
				else
				{
					// Four or more carpenters sit evenly on a circle of radius 0.8 × gridSize;
					// e.g. 4 carpenters on a 2-wide footprint put carpenter 1 at angle π/2, giving
					// x = 1.6 and z ≈ 0.
					offset.x = gridSize * 0.8f * Mathf.Sin(6.28318548f / (float)carpenterNum * (float)j);
					offset.z = gridSize * 0.8f * Mathf.Cos(6.28318548f / (float)carpenterNum * (float)j);
				}
				Character carpenter = Singleton<TownManager>.I.GetCarpenter(this.owner, offset, (float)j * this.moveCarpenterInterval);
				if (carpenter != null)
				{
					this.owner.AddCharacter(carpenter);
					TownCarpenterController townCarpenterController = (TownCarpenterController)carpenter.controller;
					if (this.IsWorking)
					{
						townCarpenterController.StartWorking();
					}
				}
			}
			this.owner.ProgressSlider.value = 0f;
			Singleton<TownManager>.I.RefreshTownInfo();
		}
	}

	/// <summary>
	/// Every path returns this, so Update never changes state through its return value.
	/// </summary>
	public override IState Update()
	{
		if (this.owner == null)
		{
			return this;
		}
		if (!this.owner.isStartup)
		{
			return this;
		}
		if (this.owner.Info == null)
		{
			if (this.owner.ProgressObject.activeInHierarchy)
			{
				this.owner.ProgressObject.SetActive(false);
			}
			return this;
		}
		if (string.IsNullOrEmpty(this.owner.Info.buildRestTime))
		{
			if (this.owner.ProgressObject.activeInHierarchy)
			{
				this.owner.ProgressObject.SetActive(false);
			}
			return this;
		}
		if (!this.owner.ProgressObject.activeInHierarchy)
		{
			this.owner.ProgressObject.SetActive(true);
		}
		string buildRestTime = this.owner.Info.buildRestTime;
		// Re-parsing only when the string differs from the cached one avoids a parse every frame.
		if (this.m_restTimeStringCache != buildRestTime)
		{
			this.m_restTimeStringCache = buildRestTime;
			this.m_restTimeSpanCache = TimeSpan.Parse(buildRestTime);
		}
		// Remaining time is the parsed rest time minus the local-clock time elapsed since
		// ConstructStartTime; e.g. a rest of 10:00 with 4 minutes elapsed leaves 6:00.
		TimeSpan timeSpan = new TimeSpan(this.m_restTimeSpanCache.Ticks - new TimeSpan(DateTime.Now.Ticks - this.owner.ConstructStartTime.Ticks).Ticks);
		double totalSeconds = timeSpan.TotalSeconds;
		// Building info is fetched again only when the owner's level differs from the cached
		// entry's level.
		if (this.m_buildingInfoCache == null || this.owner.Level != this.m_buildingInfoCache.bLevel)
		{
			this.m_buildingInfoCache = this.owner.GetBuildingInfo();
		}
		// Fraction done against the level's total time: with time 600 and 150 seconds left, the
		// slider reads 0.75.
		this.owner.ProgressSlider.value = 1f - (float)(totalSeconds / (double)this.m_buildingInfoCache.time);
		// The label is rebuilt when the whole-second count changes, and on every frame while that
		// count is 0.
		if (this.remainingTimeTotalSecondsCache != (int)totalSeconds || this.remainingTimeTotalSecondsCache == 0)
		{
			this.remainingTimeTotalSecondsCache = (int)totalSeconds;
			this.owner.ProgressLabel.text = TownManager.GetRemainingTimeString(timeSpan);
		}
		// Completion fires on any frame where the remaining time is zero or negative.
		if (timeSpan.Ticks <= TimeSpan.Zero.Ticks)
		{
			this.ComplateConstruct(false);
		}
		return this;
	}

	/// <summary>
	/// bCancel lets only the first call send the cancel request; nothing in this class clears it.
	/// </summary>
	public void CancelConstruct()
	{
		if (this.bCancel)
		{
			return;
		}
		this.bCancel = true;
		Singleton<TownManager>.I.RequestServerConstructCancelBuilding(this.owner);
	}

	public void ComplateNow()
	{
		this.ComplateConstruct(true);
	}

	/// <summary>
	/// Clears the selection and hides the progress UI before the owner runs its completion logic;
	/// bNow is true only when called through ComplateNow.
	/// </summary>
	private void ComplateConstruct(bool bNow = false)
	{
		Singleton<TownManager>.I.CancelSelectBuilding(this.owner, true);
		this.owner.ProgressObject.SetActive(false);
		this.owner.OnConstructionComplete(bNow);
	}

	public override void OnSelect()
	{
		this.owner.SetSelect(true);
	}

	public override void OnUnselect()
	{
		this.owner.SetSelect(false);
	}
}
