/*
 * Wandering behaviour for town NPCs. After idling a random 5 to 15 seconds, it picks a random
 * direction and step count and builds a path of road or region cells in that direction. While
 * moving, it goes idle near the target or after 30 seconds. TargetRoad keeps the last reached cell
 * index, so each walk starts where the previous one ended. When base Thinking returns true, all of
 * this is skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// タウン内のNPCの行動を決定するスクリプト
/// </summary>
public class TownCitizenController : ControllerBase
{
	private enum MoveType
	{
		North = 0,
		East,
		South,
		West,
	    Max,
	}

	private const float minIdleTime = 5.0f;
	private const float maxIdleTime = 15.0f;
	private const float maxMovingMove = 30.0f;
	
	private const int minMovePanel = 5;
	/// <summary>
	/// Integer Random.Range excludes the upper bound, so walks have 5 to 19 steps.
	/// </summary>
	private const int maxMovePanel = 20;
	
	public StageObject move_target;
	private float idlingTimer = 0;
	private float idlingMaxTime = 0;
	private float moveingTime = 0;
	
	// 次の移動方向決定に使う配列
	private readonly int[] movePosOffset = new int[]{-1, 0, 1};
	
	/// <summary>
	/// 次の目的地の道IDを返す
	/// </summary>
	public int TargetRoad { get; set; }
	public TownMasterModel.RegionPos TargetRoadPos{ get; private set; }

	protected override void Start()
	{
		owner.Idle(false);
	}

	public virtual void SetStopThinking(bool bStop)
	{
		// Also clears the moving timer, so a resumed walk gets its full 30 seconds.
		moveingTime = 0.0f;
		isStopThinking = bStop;
	}
	
	public override bool Thinking()
	{       
		if (base.Thinking())
		{
			return true;
		}
        
        Character.StateID state = (Character.StateID)owner.StateContext.CurrentState.GetID();

		if (owner.targetObject != null)
		{
			// With a target, the NPC only faces it and neither wanders nor stops.
			owner.FoceLookupTarget();
		}
		else
		{
			// 待機中
			if (state == Character.StateID.Idle)
			{
				idlingTimer += Singleton<TimeManager>.I.DeltaTime3D; 
				
				// idlingMaxTime starts at zero, so the first walk is chosen on the first idle
				// update with positive delta time.
				if (idlingTimer > idlingMaxTime)
				{
					idlingMaxTime = UnityEngine.Random.Range(minIdleTime, maxIdleTime);

					List<TownMasterModel.RegionPos> useList;
					// TargetRoad indexes RoadPosList when it is in range; otherwise RegionPosList
					// is used.
					if (Singleton<TownManager>.I.RoadPosList.Count > TargetRoad)
					{
						useList = Singleton<TownManager>.I.RoadPosList;
					}
					else
					{
						useList = Singleton<TownManager>.I.RegionPosList;
					}

					TownMasterModel.RegionPos Position = useList[TargetRoad];
					
					// 歩く方向の位置を決める。
					int movePanel = UnityEngine.Random.Range(minMovePanel, maxMovePanel);
					// Max is excluded by integer Random.Range, so one of the four directions is
					// chosen.
					MoveType type = (MoveType)(UnityEngine.Random.Range(0, (int)MoveType.Max));
					List<Vector3> nextPos = GetNextMovePath(useList, Position, type, movePanel);
					
					if (0 < nextPos.Count)
					{
						owner.MoveToTargetPaths(nextPos);
					}
					
					// The timer resets even when no path was found, so the NPC waits again before
					// the next try.
					idlingTimer = 0;
				}
			}
			
			// 道を移動中
			if (state == Character.StateID.MoveToTarget)
			{
				moveingTime += Singleton<TimeManager>.I.DeltaTime3D; 
				// 停止による思考停止
				if( 0.5f * 0.5f > GetTargetDistanceSqr() || maxMovingMove < moveingTime )
				{
					moveingTime = 0;
					owner.Idle(false);
				}
			}
		}

		return true;
    }
    
	public virtual void ResetIdling()
	{
		// Setting the timer to the limit makes the next idle update with positive delta exceed it
		// and start a walk.
		idlingTimer = idlingMaxTime;
		moveingTime = 0.0f;
	}

	/// <summary>
	/// 指定の方向に動ける道を検出する
	/// </summary>
	private List<Vector3>  GetNextMovePath(List<TownMasterModel.RegionPos> regionPosList, TownMasterModel.RegionPos targetPos, MoveType type, int movePanel)
	{
		List<Vector3> result = new List<Vector3>();
		
		for (int i = 0; i < movePanel; ++i)
		{
			int DestinationId = -1;

			for (int j = 0; j < movePosOffset.Length; ++j)
			{
				// 進行方向の中央から徐々にずらしながら、移動できる道を検出する
				TownMasterModel.RegionPos nextPos = GetNextPos(type, targetPos, i, movePosOffset[j]);
				int findId = regionPosList.FindIndex((o) =>
				{
					return o.posX == nextPos.posX && o.posZ == nextPos.posZ;
				});
				
				if (findId == -1)
				{
					continue;
				}
				
				// A cell must be in the list and also accepted by IsValidMoveRoad.
				if (false == Singleton<TownManager>.I.IsValidMoveRoad(nextPos.posX, nextPos.posZ))
				{
					continue;
				}
				
				DestinationId = findId;
				break;
			}
			
			if (DestinationId == -1)
			{
				break;
			}
			else
			{
				TargetRoad = DestinationId;
				TargetRoadPos = regionPosList[TargetRoad];

				Vector3 posVector = GetPosFromIndex(TargetRoadPos);
				result.Add(posVector);
			}
		}
		
		return result;
	}
    
	private Vector3  GetPosFromIndex(TownMasterModel.RegionPos targetPos)
	{
		// The world position is shifted one unit on X and Z from the field position of the cell.
		return Building.GetFieldPosition(targetPos.posX, targetPos.posZ) + new Vector3(1f, 0, 1f);
	}
	
	/// <summary>
	/// 次のオブジェクト位置を返す
	/// </summary>
	private TownMasterModel.RegionPos GetNextPos(MoveType type, TownMasterModel.RegionPos targetPos, int index, int offset)
	{
		TownMasterModel.RegionPos nextPos = new TownMasterModel.RegionPos();

		switch (type)
		{
		// North lowers Z and South raises it; East raises X and West lowers it; the offset shifts
		// along the other axis.
		case MoveType.North:
			nextPos.posX = targetPos.posX + offset;
			nextPos.posZ = targetPos.posZ - index;
			break;
		case MoveType.East:
			nextPos.posX = targetPos.posX + index;
			nextPos.posZ = targetPos.posZ + offset;
			break;
		case MoveType.South:
			nextPos.posX = targetPos.posX + offset;
			nextPos.posZ = targetPos.posZ + index;
			break;
		case MoveType.West:
			nextPos.posX = targetPos.posX - index;
			nextPos.posZ = targetPos.posZ + offset;
			break;
		}
		
		return nextPos;
	}
}
