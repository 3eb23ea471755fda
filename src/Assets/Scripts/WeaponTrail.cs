/*
 * Keeps a time-stamped list of base and tip world positions. Itterate appends one sample per call.
 * UpdateTrail drops samples older than currentTime minus time, and ClearTrail empties the list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 武器の軌跡. 根元と先端の位置を時刻つきで記録し、表示時間(time)より古いものを捨てる.
/// </summary>
public class WeaponTrail : MonoBehaviour
{
	/// <summary>軌跡の一点（根元と先端）</summary>
	public struct Section
	{
		public Vector3 basePoint;
		public Vector3 tipPoint;
		public float time;
	}

	/// <summary>軌跡を残す時間（0以下なら出さない）</summary>
	public float time = 0.3f;

	[SerializeField]
	private Transform baseTransform;
	[SerializeField]
	private Transform tipTransform;

	private List<Section> sections = new List<Section>();

	/// <summary>
	/// Returns the live list, not a copy.
	/// </summary>
	public List<Section> Sections { get { return sections; } }

	/// <summary>いまの根元と先端を itterateTime の点として記録する</summary>
	public void Itterate(float itterateTime)
	{
		// Falls back to this object's own transform when a point is not assigned.
		Transform b = baseTransform != null ? baseTransform : transform;
		Transform t = tipTransform != null ? tipTransform : transform;
		Section s = new Section();
		s.basePoint = b.position;
		s.tipPoint = t.position;
		s.time = itterateTime;
		sections.Add(s);
	}

	/// <summary>表示時間を過ぎた点を捨てる</summary>
	public void UpdateTrail(float currentTime, float deltaTime)
	{
		float limit = currentTime - time;
		int removeCount = 0;
		// Assumes samples were added in increasing time. Example with time 0.3 and currentTime
		// 1.0: the limit is 0.7, so samples at 0.6, 0.65 and 0.8 lose the first two.
		while (removeCount < sections.Count && sections[removeCount].time < limit) {
			removeCount++;
		}
		if (removeCount > 0) {
			sections.RemoveRange(0, removeCount);
		}
	}

	public void ClearTrail()
	{
		sections.Clear();
	}
}
