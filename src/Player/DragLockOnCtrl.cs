/*
 * Lets the owner player lock on to enemies by dragging on screen. The drag stretches and rotates
 * an area effect, and each lockable enemy inside that area is locked through the LockOnCtrl base.
 * FirstStartLockOnSearch subscribes touch-down, touch and touch-up handlers on the UserController.
 * Touch-down records where the gesture starts. Each drag update rotates the owner, rescales the
 * area and then searches it. Touch-up hides the area and invokes attackStandby if the base allows
 * an attack. FinishLockOn unsubscribes the handlers, clears all locks, destroys the effect and
 * restores owner rotation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DragLockOnCtrl : LockOnCtrl
{
	public class DragLockOnCtrlData : LockOnCtrl.LockOnCtrlData
	{
		public int lockOnAreaEffectId;

		public float lockOnAreaScale;

		public float lockOnMaxDistance;

		/// <summary>
		/// Child names under the area effect whose transforms form the polygon tested in
		/// SearchLockOnAreaInside.
		/// </summary>
		public string[] lockOnAreaVertexNames;
	}

	/// <summary>
	/// Area lengths below this value hide the area effect.
	/// </summary>
	private const float GESTURE_DEAD_VALUE = 0.3f;

	/// <summary>
	/// Screen position where the current drag began; null while no drag is active, so drag updates
	/// are ignored until a touch-down.
	/// </summary>
	private Vector2? baseGesturePos;

	public bool canGesture = true;

	private readonly float MaxLockOnAreaDistance;

	private readonly float LockOnAreaScale;

	private EffectController lockOnAreaEffect;

	private Action attackStandby;

	private Transform[] checkLockAreaPoints;

	public DragLockOnCtrl(DragLockOnCtrl.DragLockOnCtrlData dragLockOnCtrlData, Action attackStandby) : base(dragLockOnCtrlData)
	{
		UserController userController = this.Owner.controller as UserController;
		// Without a UserController the constructor stops here, leaving the effect, distance,
		// scale, vertex points and callback unset.
		if (userController == null)
		{
			return;
		}
		this.MaxLockOnAreaDistance = dragLockOnCtrlData.lockOnMaxDistance;
		this.LockOnAreaScale = dragLockOnCtrlData.lockOnAreaScale;
		this.lockOnAreaEffect = LockOnCtrl.CreateEffect(dragLockOnCtrlData.owner, dragLockOnCtrlData.lockOnAreaEffectId);
		this.lockOnAreaEffect.isDependRotation = true;
		this.HideLockOnSearchAreaEffect();
		// Returns null unless every named vertex is found under the effect's transform.
		this.checkLockAreaPoints = this.GetLockAreaPoints(this.lockOnAreaEffect.myTransform, dragLockOnCtrlData.lockOnAreaVertexNames);
		this.attackStandby = (Action)Delegate.Combine(this.attackStandby, attackStandby);
	}

	public void FirstStartLockOnSearch()
	{
		this.StartLockOnGesture();
		this.StartLockOnSearch();
		this.canGesture = true;
	}

	public void StartLockOnSearch()
	{
		this.Owner.IsRotateEnable = false;
		this.canAttackFlag = true;
		this.HideLockOnSearchAreaEffect();
	}

	public void EndLockOnSearch()
	{
		this.canAttackFlag = false;
	}

	public void FinishLockOn()
	{
		this.EndLockOnGesture();
		base.ClearAllLockOn();
		this.DestroyLockOnSearchAreaEffect();
		this.Owner.IsRotateEnable = true;
	}

	private void StartLockOnGesture()
	{
		UserController userController = this.Owner.controller as UserController;
		if (userController == null)
		{
			return;
		}
		userController.OnTouchDownDelegate = (Action<Vector2>)Delegate.Combine(userController.OnTouchDownDelegate, new Action<Vector2>(this.OnStartLockOnSearch));
		userController.OnTouchDelegate = (Action<Vector2>)Delegate.Combine(userController.OnTouchDelegate, new Action<Vector2>(this.OnLockOnSearch));
		userController.OnTouchUpDelegate = (Action<Vector2>)Delegate.Combine(userController.OnTouchUpDelegate, new Action<Vector2>(this.OnEndLockOnSearch));
	}

	private void EndLockOnGesture()
	{
		UserController userController = this.Owner.controller as UserController;
		if (userController == null)
		{
			return;
		}
		// Fresh delegate instances can remove the earlier subscriptions because delegates compare
		// equal by target and method.
		userController.OnTouchDownDelegate = (Action<Vector2>)Delegate.Remove(userController.OnTouchDownDelegate, new Action<Vector2>(this.OnStartLockOnSearch));
		userController.OnTouchDelegate = (Action<Vector2>)Delegate.Remove(userController.OnTouchDelegate, new Action<Vector2>(this.OnLockOnSearch));
		userController.OnTouchUpDelegate = (Action<Vector2>)Delegate.Remove(userController.OnTouchUpDelegate, new Action<Vector2>(this.OnEndLockOnSearch));
	}

	private void OnStartLockOnSearch(Vector2 pos)
	{
		if (!this.canGesture)
		{
			return;
		}
		this.baseGesturePos = new Vector2?(pos);
	}

	private void OnLockOnSearch(Vector2 pos)
	{
		if (!this.canGesture)
		{
			return;
		}
		if (!this.baseGesturePos.HasValue)
		{
			return;
		}
		this.LockOnAreaUpdate(pos);
		this.SearchLockOnAreaInside();
	}

	private void OnEndLockOnSearch(Vector2 pos)
	{
		this.HideLockOnSearchAreaEffect();
		// attackStandby runs only when the game is not paused, attacks are allowed and at least
		// one target is locked.
		if (base.CanAttack())
		{
			this.attackStandby();
		}
		this.baseGesturePos = null;
	}

	private void LockOnAreaUpdate(Vector2 pos)
	{
		if (Singleton<InGameManager>.I.IsDuringPause)
		{
			return;
		}
		if (this.lockOnAreaEffect == null)
		{
			return;
		}
		// The drag length in screen units is scaled and then capped. A 100-unit drag with scale
		// 0.02 and max 5 gives 2, which is shown because it is at least 0.3.
		float areaLength = Vector3.Distance(pos, this.baseGesturePos.Value);
		areaLength *= this.LockOnAreaScale;
		areaLength = Mathf.Min(areaLength, this.MaxLockOnAreaDistance);
		if (areaLength < 0.3f)
		{
			this.HideLockOnSearchAreaEffect();
		}
		else
		{
			this.ShowLockOnSearchAreaEffect();
		}
		Vector3 basePos = new Vector3(this.baseGesturePos.Value.x, 0f, this.baseGesturePos.Value.y);
		Vector3 currentPos = new Vector3(pos.x, 0f, pos.y);
		// Points from the current touch back to the start, so the owner faces opposite to the drag
		// direction.
		Vector3 normalized = (basePos - currentPos).normalized;
		this.Owner.myTransform.rotation = Quaternion.FromToRotation(Vector3.forward, normalized);
		// Keeps only the yaw. The field camera's yaw is then added so screen directions become
		// camera-relative world directions.
		this.Owner.myTransform.localEulerAngles = new Vector3(0f, this.Owner.myTransform.localEulerAngles.y, 0f);
		FieldCamera fieldCamera = Singleton<CameraManager>.I.root3DFieldCamera;
		this.Owner.myTransform.localEulerAngles += new Vector3(0f, 1f, 0f) * fieldCamera.transform.localEulerAngles.y;
		// Stretching only along z makes the area's length follow the drag length.
		this.lockOnAreaEffect.transform.localScale = new Vector3(1f, 1f, areaLength);
	}

	private void SearchLockOnAreaInside()
	{
		// Gathers targetable objects and characters. An object listed in both is rejected the
		// second time by CanLock's duplicate check.
		List<StageObject> candidates = new List<StageObject>();
		int targetableCount = Util.Size(Singleton<StageManager>.I.targetableObjects);
		for (int i = 0; i < targetableCount; i++)
		{
			StageObject stageObject = Singleton<StageManager>.I.targetableObjects[i];
			if (stageObject != null)
			{
				candidates.Add(stageObject);
			}
		}
		int characterCount = Util.Size(Singleton<CharacterManager>.I.characters);
		for (int j = 0; j < characterCount; j++)
		{
			Character character = Singleton<CharacterManager>.I.characters[j];
			if (character != null)
			{
				candidates.Add(character);
			}
		}
		int candidateCount = Util.Size(candidates);
		for (int k = 0; k < candidateCount; k++)
		{
			if (!(candidates[k] == null))
			{
				// Only objects on another team that CanLock accepts and whose transform lies
				// inside the area polygon get locked.
				if (candidates[k].TeamID != this.Owner.TeamID)
				{
					if (base.CanLock(candidates[k]))
					{
						bool isInside = PlaneArea.CheckInsidePos(this.checkLockAreaPoints, candidates[k].myTransform);
						if (isInside)
						{
							this.LockOn(candidates[k]);
						}
					}
				}
			}
		}
	}

	private void ShowLockOnSearchAreaEffect()
	{
		if (this.lockOnAreaEffect == null)
		{
			return;
		}
		this.lockOnAreaEffect.gameObject.SetActive(true);
	}

	private void HideLockOnSearchAreaEffect()
	{
		if (this.lockOnAreaEffect == null)
		{
			return;
		}
		this.lockOnAreaEffect.gameObject.SetActive(false);
	}

	private void DestroyLockOnSearchAreaEffect()
	{
		Singleton<EffectManager>.I.Destroy(this.lockOnAreaEffect, false);
	}

	private Transform[] GetLockAreaPoints(Transform rectVertexParent, string[] pointNames)
	{
		if (rectVertexParent == null)
		{
			return null;
		}
		// All-or-nothing: a single missing child makes the whole result null.
		Transform[] points = new Transform[pointNames.Length];
		for (int i = 0; i < pointNames.Length; i++)
		{
			points[i] = rectVertexParent.FindChild(pointNames[i]);
			if (points[i] == null)
			{
				return null;
			}
		}
		return points;
	}
}
