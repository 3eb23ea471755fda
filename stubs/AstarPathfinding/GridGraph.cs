// A stand-in for the A* Pathfinding Project (not its code): the graph data of an AstarPath, and
// the grid graph. Scan lays width x depth nodes around the centre, drops each onto the ground found
// by a ray down (heightMask) and marks it blocked where a collider of the mask fills the capsule
// above it; the attribute texture adds penalties. FindPath searches the nodes with A*.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public enum NumNeighbours { Four, Eight }

	public enum ColliderType { Sphere, Capsule, Ray }

	public class AstarData
	{
		public AstarPath active;
		public NavGraph[] graphs = new NavGraph[0];
		public GridGraph gridGraph;

		public NavGraph AddGraph(Type type)
		{
			NavGraph g = (NavGraph)Activator.CreateInstance(type);
			g.active = active;
			Array.Resize(ref graphs, graphs.Length + 1);
			graphs[graphs.Length - 1] = g;
			if (gridGraph == null) gridGraph = g as GridGraph;
			return g;
		}
	}

	public abstract class NavGraph
	{
		public AstarPath active;

		internal abstract void ScanGraph();
		/// <summary>Checks again the nodes that lie within the bounds.</summary>
		internal abstract void UpdateArea(Bounds bounds);
		/// <summary>The points of the cheapest way from start to end, or null where none is.</summary>
		internal abstract List<Vector3> FindPath(Vector3 start, Vector3 end);
		internal abstract GraphNode Nearest(Vector3 position, bool walkableOnly);
	}

	/// <summary>A point of a graph that paths go through.</summary>
	public class GraphNode
	{
		/// <summary>Extra cost of going through the node (a thousand is one world unit).</summary>
		public uint Penalty { get; set; }

		internal int x, z;
		internal Vector3 position;
		internal bool walkable;
	}

	/// <summary>The answer to AstarPath.GetNearest: the node nearest to the point asked about.</summary>
	public struct NNInfo
	{
		public GraphNode node;
		public Vector3 position;
	}

	public class GraphCollision
	{
		public bool collisionCheck = true;
		public ColliderType type = ColliderType.Capsule;
		public float diameter = 1f;
		public float height = 2f;
		public float collisionOffset;
		public LayerMask mask;
		public bool heightCheck = true;
		public LayerMask heightMask = -1;
		public float fromHeight = 100f;
	}

	public class GridGraph : NavGraph
	{
		public class TextureData
		{
			public enum ChannelUse { None, Penalty, Position, WalkablePenalty }

			public bool enabled;
			public Texture2D source;
			public ChannelUse[] channels = new ChannelUse[3];
			public float[] factors = new float[3];

			Color[,] m_pixels;

			/// <summary>Reads the source texture's pixels for the next scan.</summary>
			public void Initialize()
			{
				m_pixels = null;
				if (!enabled || source == null || source.width == 0 || source.height == 0) return;
				m_pixels = new Color[source.width, source.height];
				for (int x = 0; x < source.width; x++)
					for (int y = 0; y < source.height; y++) m_pixels[x, y] = source.GetPixel(x, y);
			}

			// node (x, z) of a width x depth grid reads the pixel at the same place of the texture
			internal void Apply(GraphNode node, int x, int z, int width, int depth)
			{
				if (!enabled || m_pixels == null) return;
				int w = m_pixels.GetLength(0), h = m_pixels.GetLength(1);
				Color c = m_pixels[Math.Min(w - 1, x * w / Math.Max(1, width)), Math.Min(h - 1, z * h / Math.Max(1, depth))];
				// channel values count 0..255, as the texture's bytes
				float[] v = { Mathf.Round(c.r * 255f), Mathf.Round(c.g * 255f), Mathf.Round(c.b * 255f) };
				for (int i = 0; i < 3; i++)
				{
					switch (channels[i])
					{
						case ChannelUse.Penalty: node.Penalty += (uint)Math.Round(v[i] * factors[i]); break;
						case ChannelUse.Position: node.position.y += v[i] * factors[i]; break;
						case ChannelUse.WalkablePenalty:
							if (v[i] <= 0f) node.walkable = false;
							else node.Penalty += (uint)Math.Round((v[i] - 1f) * factors[i]);
							break;
					}
				}
			}
		}

		public float nodeSize = 1f;
		public int width = 10;
		public int depth = 10;
		public Vector3 center;
		public int erodeIterations;
		public float maxClimb = 0.4f;
		public NumNeighbours neighbours = NumNeighbours.Eight;
		public bool cutCorners = true;
		public uint initialPenalty;
		public GraphCollision collision = new GraphCollision();
		public TextureData textureData = new TextureData();

		Vector2 m_worldSize;
		GraphNode[,] m_nodes;

		/// <summary>Takes the graph's size in the world from its node count and node size.</summary>
		public void UpdateSizeFromWidthDepth()
		{
			m_worldSize = new Vector2(width * nodeSize, depth * nodeSize);
		}

		internal override void ScanGraph()
		{
			if (m_worldSize.x <= 0f || m_worldSize.y <= 0f) UpdateSizeFromWidthDepth();
			float step = width > 0 ? m_worldSize.x / width : nodeSize;
			m_nodes = new GraphNode[Math.Max(0, width), Math.Max(0, depth)];
			List<KeyValuePair<Bounds, int>> blockers = Blockers();
			for (int x = 0; x < width; x++)
				for (int z = 0; z < depth; z++)
				{
					GraphNode n = new GraphNode { x = x, z = z, Penalty = initialPenalty };
					n.position = center + new Vector3((x - width * 0.5f + 0.5f) * step, 0f, (z - depth * 0.5f + 0.5f) * step);
					Check(n, blockers);
					textureData.Apply(n, x, z, width, depth);
					m_nodes[x, z] = n;
				}
			for (int i = 0; i < erodeIterations; i++) Erode();
		}

		internal override void UpdateArea(Bounds bounds)
		{
			if (m_nodes == null) return;
			List<KeyValuePair<Bounds, int>> blockers = Blockers();
			float r = Radius();
			foreach (GraphNode n in m_nodes)
			{
				Vector3 p = n.position;
				if (p.x + r < bounds.min.x || p.x - r > bounds.max.x || p.z + r < bounds.min.z || p.z - r > bounds.max.z) continue;
				n.position = new Vector3(p.x, center.y, p.z);
				n.Penalty = initialPenalty;
				Check(n, blockers);
				textureData.Apply(n, n.x, n.z, width, depth);
			}
		}

		float Radius() { return Math.Max(0.001f, collision.diameter * nodeSize * 0.5f); }

		// the world boxes of the enabled solid colliders, with their layers
		static List<KeyValuePair<Bounds, int>> Blockers()
		{
			List<KeyValuePair<Bounds, int>> list = new List<KeyValuePair<Bounds, int>>();
			foreach (Collider c in UnityEngine.Object.FindObjectsOfType<Collider>())
				if (c.enabled && !c.isTrigger && c.gameObject.activeInHierarchy)
					list.Add(new KeyValuePair<Bounds, int>(c.bounds, c.gameObject.layer));
			return list;
		}

		void Check(GraphNode n, List<KeyValuePair<Bounds, int>> blockers)
		{
			n.walkable = true;
			GraphCollision col = collision;
			if (col.heightCheck)
			{
				Vector3 from = n.position + Vector3.up * col.fromHeight;
				if (Physics.Raycast(from, Vector3.down, out RaycastHit hit, col.fromHeight + 0.005f, col.heightMask)) n.position = hit.point;
				else { n.walkable = false; return; }
			}
			if (!col.collisionCheck) return;
			float r = Radius();
			Vector3 c;
			Vector3 half;
			switch (col.type)
			{
				case ColliderType.Sphere: c = n.position + Vector3.up * col.collisionOffset; half = new Vector3(r, r, r); break;
				case ColliderType.Ray: c = n.position + Vector3.up * (col.collisionOffset + col.height * 0.5f); half = new Vector3(0f, col.height * 0.5f, 0f); break;
				default: c = n.position + Vector3.up * (col.collisionOffset + col.height * 0.5f); half = new Vector3(r, col.height * 0.5f + r, r); break;
			}
			Bounds box = new Bounds(c, half * 2f);
			foreach (KeyValuePair<Bounds, int> b in blockers)
				if ((col.mask.value & (1 << b.Value)) != 0 && b.Key.Intersects(box)) { n.walkable = false; return; }
		}

		// walkable nodes next to blocked ones become blocked
		void Erode()
		{
			List<GraphNode> edge = new List<GraphNode>();
			foreach (GraphNode n in m_nodes)
			{
				if (!n.walkable) continue;
				for (int d = 0; d < 4; d++)
				{
					GraphNode o = At(n.x + DX[d], n.z + DZ[d]);
					if (o == null || !o.walkable) { edge.Add(n); break; }
				}
			}
			foreach (GraphNode n in edge) n.walkable = false;
		}

		static readonly int[] DX = { 1, 0, -1, 0, 1, -1, -1, 1 };
		static readonly int[] DZ = { 0, 1, 0, -1, 1, 1, -1, -1 };

		GraphNode At(int x, int z) { return x >= 0 && z >= 0 && x < width && z < depth && m_nodes != null ? m_nodes[x, z] : null; }

		internal override GraphNode Nearest(Vector3 p, bool walkableOnly)
		{
			if (m_nodes == null) return null;
			GraphNode best = null;
			float bestD = float.MaxValue;
			foreach (GraphNode n in m_nodes)
			{
				if (walkableOnly && !n.walkable) continue;
				float d = (n.position - p).sqrMagnitude;
				if (d < bestD) { bestD = d; best = n; }
			}
			return best;
		}

		bool Linked(GraphNode a, GraphNode b)
		{
			return b != null && b.walkable && Mathf.Abs(a.position.y - b.position.y) <= maxClimb;
		}

		internal override List<Vector3> FindPath(Vector3 start, Vector3 end)
		{
			if (m_nodes == null) return null;
			GraphNode s = Nearest(start, true), g = Nearest(end, true);
			if (s == null || g == null) return null;
			// A*: costs in thousandths of a world unit plus the node's penalty
			Dictionary<GraphNode, float> cost = new Dictionary<GraphNode, float> { [s] = 0f };
			Dictionary<GraphNode, GraphNode> from = new Dictionary<GraphNode, GraphNode>();
			PriorityQueue<GraphNode, float> open = new PriorityQueue<GraphNode, float>();
			HashSet<GraphNode> closed = new HashSet<GraphNode>();
			open.Enqueue(s, 0f);
			int dirs = neighbours == NumNeighbours.Eight ? 8 : 4;
			while (open.Count > 0)
			{
				GraphNode n = open.Dequeue();
				if (!closed.Add(n)) continue;
				if (n == g) break;
				for (int d = 0; d < dirs; d++)
				{
					GraphNode o = At(n.x + DX[d], n.z + DZ[d]);
					if (!Linked(n, o) || closed.Contains(o)) continue;
					if (d >= 4)
					{
						// a diagonal step passes between its two side nodes: both free, or one with cutCorners
						bool a = Linked(n, At(n.x + DX[d], n.z)), b = Linked(n, At(n.x, n.z + DZ[d]));
						if (cutCorners ? !(a || b) : !(a && b)) continue;
					}
					float c = cost[n] + Vector3.Distance(n.position, o.position) * 1000f + o.Penalty;
					if (cost.TryGetValue(o, out float old) && old <= c) continue;
					cost[o] = c;
					from[o] = n;
					open.Enqueue(o, c + Vector3.Distance(o.position, g.position) * 1000f);
				}
			}
			if (!closed.Contains(g)) return null;
			List<Vector3> path = new List<Vector3>();
			for (GraphNode n = g; n != null; n = from.TryGetValue(n, out GraphNode p) ? p : null) path.Add(n.position);
			path.Reverse();
			return path;
		}
	}
}
