/*
 * Tests whether stage objects fall inside a flat, ring-shaped sector, and draws that sector with a
 * mesh whose shader angle, colour, yaw and scale are refreshed every Update. IsInsideArea and the
 * weak-point overload share the same test: a horizontal distance band widened by the target's
 * weak-point radius, an optional height cap, and a cosine check against half the sector angle. The
 * query methods walk the CharacterManager, StageManager or TownManager lists and run that test on
 * each entry. The private progress callbacks animate degree, radius or alpha from a 0..1 value,
 * and finishing the erase destroys the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AngleArea : AreaBase
{
	private const int TemporaryCapacityNum = 10;

	private const int TemporaryCapacityNumForTargetable = 30;

	public StageObject owner;

	public float degree;

	public float radius;

	/// <summary>
	/// Target value for both the degree and the radius growth callbacks.
	/// </summary>
	public float endValue;

	public float ignoreRadius;

	public Color color = Color.white;

	public float offsetDegree;

	/// <summary>
	/// Values of zero or below turn the vertical cap off; -1 is the default.
	/// </summary>
	public float height = -1f;

	protected Transform myTransform;

	/// <summary>
	/// Time.frameCount of the last cached character query; -1 means nothing is cached.
	/// </summary>
	private int lastCalcFrameCount = -1;

	/// <summary>
	/// The same instance is returned by every GetCharactersInside call, so its contents are
	/// overwritten on the next frame's query.
	/// </summary>
	private List<Character> temporaryCacheInsideCharacters = new List<Character>(TemporaryCapacityNum);

	private List<StageObject> insideTargetableObject = new List<StageObject>(TemporaryCapacityNumForTargetable);

	protected void Awake()
	{
		// Until this runs, the distance-returning IsInside returns false.
		myTransform = transform;
	}

	protected virtual void UpdateAngle()
	{
		base.renderer.material.SetFloat("_Angle", degree);
		base.renderer.material.color = color;
		// The yaw is offsetDegree - degree/2, so degree 90 gives -45°. IsInside undoes this by
		// adding degree/2 when there is no owner.
		base.transform.localRotation = Quaternion.Euler(0f, (0f - degree) * 0.5f + offsetDegree, 0f);
		// A radius of 3 gives a uniform scale of 6.
		base.transform.localScale = Vector3.one * radius * 2f;
	}

	private void Update()
	{
		UpdateAngle();
		// The area's height is pinned to 0.05 every frame, whatever its parent does.
		base.transform.position = new Vector3(base.transform.position.x, 0.05f, base.transform.position.z);
	}

	public override bool IsInside(StageObject chara)
	{
		float sqrDistance;
		return IsInside(chara, out sqrDistance);
	}

	public bool IsInside(StageObject chara, out float sqrDistance)
	{
		// Early returns leave 0, which looks the same as a target at the centre.
		sqrDistance = 0f;
		if (myTransform == null)
		{
			return false;
		}
		Vector3 myForward;
		if (owner == null)
		{
			myForward = Quaternion.Euler(0f, degree * 0.5f + offsetDegree, 0f) * myTransform.forward;
		}
		else
		{
			// With an owner, the sector faces the owner's forward plus offsetDegree, and this
			// object's own rotation is ignored.
			myForward = Quaternion.Euler(0f, offsetDegree, 0f) * owner.myTransform.forward;
		}
		return IsInsideArea(chara, myTransform.position, myForward, radius, degree, ignoreRadius, height, out sqrDistance);
	}

	public static bool IsInsideArea(StageObject chara, Vector3 myPosition, Vector3 myForward, float radius, float degree, float ignoreRadius, float height, out float sqrDistance)
	{
		sqrDistance = 0f;
		if (chara == null)
		{
			return false;
		}
		// Distance is measured to the character's weak-point transform, not to its root.
		Vector3 vector = chara.GetWeakPointTransform(null).position - myPosition;
		if (height > 0f && vector.y > height)
		{
			return false;
		}
		// Flattening makes sqrDistance and the angle test horizontal only.
		vector.y = 0f;
		sqrDistance = vector.sqrMagnitude;
		// The target's radius widens the band on both sides. For radius 5, ignoreRadius 1 and weak
		// radius 0.5, the band is 0.5 to 5.5; the inner edge never drops below 0.
		float outerRadius = radius + chara.GetWeakPointRadius();
		float innerRadius = ignoreRadius - chara.GetWeakPointRadius();
		if (innerRadius < 0f)
		{
			innerRadius = 0f;
		}
		// The outer edge is exclusive and the inner edge is inclusive.
		if (sqrDistance < outerRadius * outerRadius && sqrDistance >= innerRadius * innerRadius)
		{
			if (degree >= 360f)
			{
				return true;
			}
			// A target lies inside when its angle from the centre direction is at most degree/2.
			// For degree 90, halfAngleCos is about 0.707, so a target 30° off (cos 0.866) passes.
			// A target exactly at the position has a zero normalized vector, so it passes only
			// when degree is 180 or more.
			float forwardCos = Vector3.Dot(myForward, vector.normalized);
			float halfAngleCos = Mathf.Cos(Mathf.Deg2Rad * degree * 0.5f);
			// Rounding both cosines to 3 decimals makes directions on the sector edge compare
			// equal despite float error.
			forwardCos = (float)Math.Round(forwardCos, 3, MidpointRounding.AwayFromZero);
			halfAngleCos = (float)Math.Round(halfAngleCos, 3, MidpointRounding.AwayFromZero);
			return forwardCos >= halfAngleCos;
		}
		return false;
	}

	public override bool IsInside(Character.ExtWeakPointInfo weakPoint)
	{
		// Weak points below world y = 0 are never inside.
		if (0f > weakPoint.transform.position.y)
		{
			return false;
		}
		Vector3 vector = weakPoint.transform.position - myTransform.position;
		if (height > 0f && vector.y > height)
		{
			return false;
		}
		vector.y = 0f;
		float outerRadius = radius + weakPoint.radius;
		float innerRadius = ignoreRadius - weakPoint.radius;
		if (innerRadius < 0f)
		{
			innerRadius = 0f;
		}
		if (vector.sqrMagnitude < outerRadius * outerRadius && vector.sqrMagnitude >= innerRadius * innerRadius)
		{
			if (degree >= 360f)
			{
				return true;
			}
			// This uses the same centre direction as the other overload, but it is worked out only
			// after the distance band passes.
			Vector3 myForward = (owner == null) ? (Quaternion.Euler(0f, degree * 0.5f + offsetDegree, 0f) * myTransform.forward) : (Quaternion.Euler(0f, offsetDegree, 0f) * owner.myTransform.forward);
			float forwardCos = Vector3.Dot(myForward, vector.normalized);
			float halfAngleCos = Mathf.Cos(Mathf.Deg2Rad * degree * 0.5f);
			forwardCos = (float)Math.Round(forwardCos, 3, MidpointRounding.AwayFromZero);
			halfAngleCos = (float)Math.Round(halfAngleCos, 3, MidpointRounding.AwayFromZero);
			return forwardCos >= halfAngleCos;
		}
		return false;
	}

	public override List<Character> GetCharactersInside(Func<StageObject, StageObject, bool> filter = null)
	{
		// On a repeat call in the same frame, the cached list is returned and this call's filter
		// is not applied.
		if (lastCalcFrameCount == Time.frameCount)
		{
			return temporaryCacheInsideCharacters;
		}
		lastCalcFrameCount = Time.frameCount;
		temporaryCacheInsideCharacters.Clear();
		GetCharactersInside(ref temporaryCacheInsideCharacters, filter);
		return temporaryCacheInsideCharacters;
	}

	public override void GetCharactersInside(ref List<Character> ret, Func<StageObject, StageObject, bool> filter)
	{
		// Matches are appended without clearing ret. If the manager is not valid, ret is left
		// unchanged.
		if (Singleton<CharacterManager>.IsValid())
		{
			List<Character> validCharas = Singleton<CharacterManager>.I.GetValidCharas();
			for (int i = 0; i < validCharas.Count; i++)
			{
				Character character = validCharas[i];
				// The filter gets the owner first and the candidate second; a false result skips
				// the candidate.
				if (filter != null && !filter(owner, character))
				{
					continue;
				}
				if (IsInside(character))
				{
					ret.Add(character);
				}
			}
		}
	}

	public override List<StageObject> GetStageObjectsInside(Func<StageObject, StageObject, bool> filter = null)
	{
		List<StageObject> insideObjects = new List<StageObject>(10);
		if (Singleton<StageManager>.IsValid())
		{
			foreach (StageObject stageObject in Singleton<StageManager>.I.stageObjects)
			{
				if (filter != null && !filter(owner, stageObject))
				{
					continue;
				}
				if (IsInside(stageObject))
				{
					insideObjects.Add(stageObject);
				}
			}
		}
		return insideObjects;
	}

	public List<PlacementObject> GetPlacementObjectsInside(ref List<PlacementObject> ret, Func<StageObject, PlacementObject, bool> filter = null)
	{
		if (Singleton<StageManager>.IsValid())
		{
			foreach (StageObject stageObject in Singleton<StageManager>.I.stageObjects)
			{
				// Objects that are not PlacementObjects or are inactive are skipped. Matches go
				// into ret, and that same list is returned.
				PlacementObject placementObject = stageObject as PlacementObject;
				if (!(placementObject == null))
				{
					if (!(placementObject.gameObject == null) && placementObject.gameObject.activeInHierarchy)
					{
						if (filter != null && !filter(owner, placementObject))
						{
							continue;
						}
						if (IsInside(stageObject))
						{
							ret.Add(placementObject);
						}
						continue;
					}
				}
			}
		}
		return ret;
	}

	public List<StageObject> GetTargetableObjectsInside()
	{
		if (Singleton<StageManager>.IsValid())
		{
			// The stage branch reuses one shared list, while the town branch builds a new one each
			// call. Both skip targets on the owner's team, so owner must be set.
			insideTargetableObject.Clear();
			for (int i = 0; i < Singleton<StageManager>.I.targetableObjects.Count; i++)
			{
				StageObject stageObject = Singleton<StageManager>.I.targetableObjects[i];
				if (owner.TeamID == stageObject.TeamID)
				{
					continue;
				}
				if (IsInside(stageObject))
				{
					insideTargetableObject.Add(stageObject);
				}
			}
			return insideTargetableObject;
		}
		if (Singleton<TownManager>.IsValid())
		{
			List<StageObject> insideBuildings = new List<StageObject>();
			// Iteration runs over a copy of Buildings.
			List<StageObject> buildings = new List<StageObject>(Singleton<TownManager>.I.Buildings.ToArray());
			foreach (StageObject building in buildings)
			{
				if (!building.IsTargetable)
				{
					continue;
				}
				if (owner.TeamID == building.TeamID)
				{
					continue;
				}
				if (IsInside(building))
				{
					insideBuildings.Add(building);
				}
			}
			return insideBuildings;
		}
		// With neither manager valid, an empty list is returned.
		return new List<StageObject>();
	}

	public List<StageObject> GetPlayerCharaInside(Func<StageObject, StageObject, bool> filter = null)
	{
		List<StageObject> insidePlayers = new List<StageObject>(10);
		if (Singleton<CharacterManager>.IsValid())
		{
			foreach (Character item in Singleton<CharacterManager>.I.GetActiveFriends())
			{
				if (filter != null && !filter(owner, item))
				{
					continue;
				}
				if (IsInside(item))
				{
					insidePlayers.Add(item);
				}
			}
		}
		return insidePlayers;
	}

	public bool FilterOwner(StageObject owner, StageObject chara)
	{
		// Excludes a candidate that shares the owner's GameObject. Its parameter hides the owner
		// field.
		return chara.gameObject != owner.gameObject;
	}

	public bool FilterOtherTeamId(StageObject owner, StageObject target)
	{
		// A target with a negative TeamID never passes.
		if (target.TeamID < 0)
		{
			return false;
		}
		return owner.TeamID != target.TeamID;
	}

	private void OnUpdateCreateDegree(float value)
	{
		// endValue 120 with value 0.5 gives a degree of 60.
		degree = Mathf.Lerp(0f, endValue, value);
	}

	private void OnCompleteCreateDegree()
	{
		degree = endValue;
	}

	private void OnUpdateCreateRadius(float value)
	{
		radius = Mathf.Lerp(0f, endValue, value);
	}

	private void OnUpdateErase(float value)
	{
		// The faded colour reaches the material on the next Update through UpdateAngle.
		color.a = Mathf.Lerp(1f, 0f, value);
	}

	private void OnCompleteErase()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void ResetLastCalcFrameCount()
	{
		lastCalcFrameCount = -1;
	}
}
