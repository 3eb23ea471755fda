/*
 * Builds and owns one grid graph for pathfinding and reports whether it has been scanned.
 * SetupGridGraph creates a child object with an AstarPath component and configures its grid, Scan
 * builds the nodes and sets the validity flag, and CleanupGridGraph destroys the child and clears
 * the flag. Scan does nothing unless setup has produced a grid graph.
 */
using UnityEngine;
using Pathfinding;

public class PathFindingManager : Singleton<PathFindingManager> 
{
	/// <summary>
	/// The child object holding the AstarPath component; it is parented to this manager and is the
	/// object that CleanupGridGraph destroys.
	/// </summary>
	private GameObject astar;
	public AstarPath path;

	/// <summary>
	/// Becomes true only after a scan has actually run, and goes back to false on cleanup.
	/// </summary>
	private bool isAstarValid = false;

	public bool IsAstarValid {
		get {
			return isAstarValid;
		}
	}

	// Orthogonal graph
	public void SetupGridGraph(int size, int width, int depth, bool is_oct, Texture2D attributeTexture, float collisionHeight = 1.0f, float collisionOffset = 0.5f)
	{
		// create A* GameObject
		astar = new GameObject("A*");
		astar.transform.parent = this.transform;

		path = astar.AddComponent<AstarPath>();
		// A grid graph is added only when the new component has no graphs; if gridGraph is still
		// null afterwards, the whole configuration below is skipped.
		if(path.astarData.graphs.Length == 0) {
			path.astarData.gridGraph = (GridGraph)path.astarData.AddGraph(typeof(GridGraph));
		}

		if(path != null && path.astarData != null && path.astarData.gridGraph != null) {
			// set params
			path.astarData.gridGraph.nodeSize = size;
			path.astarData.gridGraph.width = width;
			path.astarData.gridGraph.depth = depth;
			path.astarData.gridGraph.center = new Vector3((float)0, (float)-0.5, (float)0);
			path.astarData.gridGraph.erodeIterations = 0;
			path.astarData.gridGraph.maxClimb = 0.2f;
			// is_oct allows diagonal moves with eight neighbours instead of four, and because
			// corner cutting is off, no diagonal step can slip past a blocked side.
			path.astarData.gridGraph.neighbours = is_oct? NumNeighbours.Eight : NumNeighbours.Four;
			path.astarData.gridGraph.cutCorners = false;

			// collision
			path.astarData.gridGraph.collision.collisionCheck = true;
			path.astarData.gridGraph.collision.type = ColliderType.Capsule;
			path.astarData.gridGraph.collision.diameter = 0.32f;
			path.astarData.gridGraph.collision.mask = 1 << LayerMask.NameToLayer("StageCharaHit") |
															1 << LayerMask.NameToLayer("StageObject") |
															1 << LayerMask.NameToLayer("BreakableStageObject");
			// The height raycast also hits the Stage layer, so nodes find the floor as well as the
			// objects standing on it.
			path.astarData.gridGraph.collision.heightMask = 1 << LayerMask.NameToLayer("Stage") |
																	1 << LayerMask.NameToLayer("StageObject") |
																	1 << LayerMask.NameToLayer("StageCharaHit") |
																	1 << LayerMask.NameToLayer("BreakableStageObject");
			path.astarData.gridGraph.collision.height = collisionHeight;
			path.astarData.gridGraph.collision.collisionOffset = collisionOffset;
			path.astarData.gridGraph.collision.heightCheck = true;
			path.astarData.gridGraph.collision.fromHeight = 1.0f;	// ほぼ自分より上は当たらないにする

			// attribute
			if(attributeTexture != null) {
				path.astarData.gridGraph.textureData.enabled = true;
				path.astarData.gridGraph.textureData.source = attributeTexture;
				// Both texture channels feed penalty, each scaled by 256, and the base penalty is
				// zero.
				path.astarData.gridGraph.textureData.channels[0] = GridGraph.TextureData.ChannelUse.Penalty;
				path.astarData.gridGraph.textureData.factors[0] = 256f;
				path.astarData.gridGraph.textureData.channels[1] = GridGraph.TextureData.ChannelUse.Penalty;
				path.astarData.gridGraph.textureData.factors[1] = 256f;
				path.astarData.gridGraph.textureData.Initialize();
				path.astarData.gridGraph.initialPenalty = 0;
			}
		}
	}

	public void Scan()
	{
		if(!IsEnableScan()) {
			return;
		}

		// The graph size is recomputed from width, depth and node size, so those values must
		// already be set when Scan runs.
		path.astarData.gridGraph.UpdateSizeFromWidthDepth();
		// scan
		path.astarData.gridGraph.active.Scan();
		isAstarValid = true;
	}

	private bool IsEnableScan()
	{
		if(path == null || path.astarData == null || path.astarData.gridGraph == null) {
			return false;
		}

		return true;
	}

	// 終了処理
	public void CleanupGridGraph()
	{
		// Destroying the child also removes its AstarPath component, and Unity carries this out at
		// the end of the frame.
		Destroy(astar);
		isAstarValid = false;
	}
}
