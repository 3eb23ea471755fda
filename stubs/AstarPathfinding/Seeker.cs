// A stand-in for the A* Pathfinding Project's Seeker (not its code): asks the scene's AstarPath for
// a path; the search runs at the next frame, as the real one runs apart from the caller. The path
// starts and ends at the exact points asked for. With no scanned graph in the scene nothing stands
// in the way, and the path is the straight line; where no way is found it has no points.
using System.Collections.Generic;
using UnityEngine;

public class Seeker : MonoBehaviour
{
	public List<Vector3> lastCompletedVectorPath;

	bool m_pending;
	Vector3 m_start, m_end;

	/// <summary>
	/// Returns nothing here, whereas the library's Seeker.StartPath returns the Path it queues.
	/// </summary>
	public void StartPath(Vector3 start, Vector3 end)
	{
		m_start = start;
		m_end = end;
		m_pending = true;
	}

	public bool IsDone() { return !m_pending; }

	void Update()
	{
		if (!m_pending) return;
		m_pending = false;
		AstarPath astar = AstarPath.active;
		List<Vector3> path;
		if (astar == null || !astar.Scanned) path = new List<Vector3> { m_start, m_end };
		else
		{
			path = astar.FindPath(m_start, m_end) ?? new List<Vector3>();
			if (path.Count > 0) { path[0] = m_start; path.Add(m_end); }
		}
		lastCompletedVectorPath = path;
	}
}
