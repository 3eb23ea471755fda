/*
 * Turns the drawer's own touches into stage points. On release, the drawer broadcasts a copy of
 * the points in co-op play and starts a cursor along them, while remote copies get the same points
 * through CreateLineAttackCoop. Update moves the cursor at a fixed speed scaled by DeltaTime3D,
 * spawning the effect at the start and at each point reached, then calls onReach once at the end.
 * Finish stops drawing and movement and calls onEnd at most once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 線を描いて攻撃する. なぞった所をステージ上の点に直して並べ、指を離したら
/// 線の始めから終わりまで攻撃（エフェクト）を進める. 終わりに着いたら onReach、Finish で onEnd.
/// 協力プレイでは描いた線を送り、受けた側は CreateLineAttackCoop で同じ線をたどる.
/// Setup の引数: [0] 開始か(true), [1] 線に沿って出すエフェクトID
/// </summary>
public class DrawLineAttack : MonoBehaviour
{
	/// <summary>
	/// A touch point closer than 0.5 to the last kept point is dropped. The check compares squared
	/// distances.
	/// </summary>
	private const float MIN_POINT_DISTANCE = 0.5f;
	private const float MOVE_SPEED = 15f;

	private Player owner;
	private SkillCameraAnimePlayer cameraPlayer;
	private Action onReach;
	private Action onEnd;
	private int effectId = -1;

	private List<Vector3> points = new List<Vector3>();
	private bool isDrawing;
	private bool isMoving;
	private int pointIndex;
	private Vector3 cursor;

	/// <summary>描いた線の点</summary>
	public List<Vector3> Points { get { return points; } }

	public void Setup(object[] args, Player owner, SkillCameraAnimePlayer cameraPlayer, Action onReach, Action onEnd)
	{
		this.owner = owner;
		this.cameraPlayer = cameraPlayer;
		this.onReach = onReach;
		this.onEnd = onEnd;
		// args[1] is the effect id. If it is missing or null, the id stays -1, which CreateEffect
		// treats as off.
		effectId = (args != null && args.Length > 1 && args[1] != null) ? Convert.ToInt32(args[1]) : -1;
		points.Clear();
		isMoving = false;

		// Only the local or standalone player subscribes to touches. Other copies get their line
		// through CreateLineAttackCoop.
		if (owner.IsOriginal || owner.IsStandalone)
		{
			isDrawing = true;
			Gesture.onTouchE += OnTouch;
			Gesture.onTouchUpE += OnTouchUp;
		}
	}

	private void OnTouch(Vector2 pos)
	{
		if (!isDrawing || cameraPlayer == null)
		{
			return;
		}
		Vector3 p = cameraPlayer.ConvertTouchPosToStagePos(pos);
		if (points.Count == 0 || (p - points[points.Count - 1]).sqrMagnitude >= MIN_POINT_DISTANCE * MIN_POINT_DISTANCE)
		{
			points.Add(p);
		}
	}

	private void OnTouchUp(Vector2 pos)
	{
		if (!isDrawing)
		{
			return;
		}
		StopDrawing();
		if (CoopManager.IsSynchronize && owner != null && owner.IsOriginal)
		{
			Coop_Model_DrawLineAttack model = new Coop_Model_DrawLineAttack();
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(owner);
			// A new list is sent, so later changes to points do not alter the packet.
			model.points = new List<Vector3>(points);
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model);
		}
		StartMove();
	}

	/// <summary>他の人が描いた線をたどる</summary>
	public void CreateLineAttackCoop(Coop_Model_DrawLineAttack model)
	{
		StopDrawing();
		points.Clear();
		if (model != null && model.points != null)
		{
			points.AddRange(model.points);
		}
		StartMove();
	}

	private void StartMove()
	{
		// With no points there is no movement, and onReach is never called.
		if (points.Count == 0)
		{
			return;
		}
		isMoving = true;
		pointIndex = 0;
		cursor = points[0];
		CreateEffect(cursor);
	}

	private void Update()
	{
		if (!isMoving)
		{
			return;
		}
		float step = MOVE_SPEED * Singleton<TimeManager>.I.DeltaTime3D;
		// Step left over after reaching a point carries on to the next one. At speed 15 and a
		// delta of 0.1 the step is 1.5. With the next point 1.0 away, the cursor reaches it,
		// spawns an effect and moves 0.5 toward the point after, all in one frame.
		while (step > 0f && pointIndex < points.Count)
		{
			Vector3 target = points[pointIndex];
			float dist = Vector3.Distance(cursor, target);
			if (dist > step)
			{
				cursor = Vector3.MoveTowards(cursor, target, step);
				break;
			}
			cursor = target;
			step -= dist;
			pointIndex++;
			CreateEffect(cursor);
		}
		if (pointIndex >= points.Count)
		{
			isMoving = false;
			if (onReach != null)
			{
				onReach();
			}
		}
	}

	private void CreateEffect(Vector3 pos)
	{
		// An id of zero or below spawns nothing.
		if (effectId <= 0 || !Singleton<EffectManager>.IsValid())
		{
			return;
		}
		Singleton<EffectManager>.I.Create(effectId, pos, Quaternion.identity);
	}

	private void StopDrawing()
	{
		if (isDrawing)
		{
			isDrawing = false;
			// Unsubscribing here, from Finish and from OnDestroy keeps Gesture from calling a
			// destroyed component. The isDrawing check prevents removing the handlers twice.
			Gesture.onTouchE -= OnTouch;
			Gesture.onTouchUpE -= OnTouchUp;
		}
	}

	/// <summary>線の攻撃を終える</summary>
	public void Finish()
	{
		StopDrawing();
		isMoving = false;
		if (onEnd != null)
		{
			var end = onEnd;
			// onEnd is cleared before the call, so a repeated Finish, even from inside the
			// callback, does not run it again.
			onEnd = null;
			end();
		}
	}

	private void OnDestroy()
	{
		StopDrawing();
	}
}
