// A stand-in for the A* Pathfinding Project's AstarPath (not its code): the scene's pathfinding
// core; it holds the graphs, scans them and answers the seekers' path requests.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
	public static AstarPath active;

	public AstarData astarData = new AstarData();

	bool m_scanned;

	void Awake()
	{
		active = this;
		astarData.active = this;
		foreach (NavGraph g in astarData.graphs) g.active = this;
	}

	void OnDestroy()
	{
		if (active == this) active = null;
	}

	public void Scan()
	{
		foreach (NavGraph g in astarData.graphs)
		{
			g.active = this;
			g.ScanGraph();
		}
		m_scanned = true;
	}

	/// <summary>The node nearest to the position over all graphs, walkable or not.</summary>
	public NNInfo GetNearest(Vector3 position)
	{
		NNInfo best = new NNInfo { position = position };
		float bestD = float.MaxValue;
		foreach (NavGraph g in astarData.graphs)
		{
			GraphNode n = g.Nearest(position, false);
			if (n == null) continue;
			float d = (n.position - position).sqrMagnitude;
			if (d < bestD) { bestD = d; best.node = n; best.position = n.position; }
		}
		return best;
	}

	// the graphs check again the nodes within the bounds (an obstacle moved)
	internal void UpdateGraphs(Bounds bounds)
	{
		if (!m_scanned) return;
		foreach (NavGraph g in astarData.graphs) g.UpdateArea(bounds);
	}

	// the first graph that finds a way; null when none does or nothing was scanned
	internal List<Vector3> FindPath(Vector3 start, Vector3 end)
	{
		if (!m_scanned) return null;
		foreach (NavGraph g in astarData.graphs)
		{
			List<Vector3> p = g.FindPath(start, end);
			if (p != null) return p;
		}
		return null;
	}

	internal bool Scanned { get { return m_scanned; } }
}
