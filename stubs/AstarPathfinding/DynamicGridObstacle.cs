// A stand-in for the A* Pathfinding Project's DynamicGridObstacle (not its code): watches the
// collider on its GameObject and has the graphs check again the ground it covered and covers
// when it has moved more than updateError, or when told to.
using UnityEngine;

public class DynamicGridObstacle : MonoBehaviour
{
	public float updateError = 1f;

	Collider m_collider;
	Bounds m_prevBounds;
	bool m_hasBounds;

	void Start()
	{
		m_collider = GetComponent<Collider>();
		UpdateBounds();
	}

	void Update()
	{
		if (m_collider == null || !m_hasBounds) return;
		Bounds now = m_collider.bounds;
		if ((now.min - m_prevBounds.min).sqrMagnitude > updateError * updateError || (now.max - m_prevBounds.max).sqrMagnitude > updateError * updateError)
			DoUpdateGraphs();
	}

	void OnDestroy()
	{
		if (m_hasBounds && AstarPath.active != null) AstarPath.active.UpdateGraphs(m_prevBounds);
	}

	/// <summary>Takes the collider's present bounds as the ones last known.</summary>
	public void UpdateBounds()
	{
		if (m_collider == null) m_collider = GetComponent<Collider>();
		if (m_collider == null) return;
		m_prevBounds = m_collider.bounds;
		m_hasBounds = true;
	}

	/// <summary>Has the graphs check again where the collider was and where it is now.</summary>
	public void DoUpdateGraphs()
	{
		if (m_collider == null) m_collider = GetComponent<Collider>();
		if (m_collider == null) return;
		Bounds now = m_collider.bounds;
		if (AstarPath.active != null)
		{
			if (m_hasBounds) AstarPath.active.UpdateGraphs(m_prevBounds);
			AstarPath.active.UpdateGraphs(now);
		}
		m_prevBounds = now;
		m_hasBounds = true;
	}
}
