/*
 * Gathers the child SkinnedMeshRenderers, inactive ones included, by shared material. Each group
 * of two or more is merged into one skinned mesh on the group's first renderer, and the rest of
 * the group is disabled. Each Combine call replaces m_CombinedRenderers with the renderers that
 * received a merged mesh.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 描画バッチング用. 子のSkinnedMeshRendererを同じマテリアルごとに1つのメッシュへまとめる.
/// まとめた先のレンダラーが CombinedRenderers, まとめられた側は非表示にする.
/// </summary>
public class SkinnedMeshCombiner : MonoBehaviour
{
	private SkinnedMeshRenderer[] m_CombinedRenderers = new SkinnedMeshRenderer[0];

	public SkinnedMeshRenderer[] CombinedRenderers
	{
		get { return m_CombinedRenderers; }
	}

	/// <summary>まとめる. 1つでもまとめられたら true</summary>
	public bool Combine()
	{
		var groups = new Dictionary<Material, List<SkinnedMeshRenderer>>();
		var order = new List<Material>();
		foreach (SkinnedMeshRenderer r in GetComponentsInChildren<SkinnedMeshRenderer>(true))
		{
			if (r.sharedMesh == null || r.sharedMaterial == null) continue;
			List<SkinnedMeshRenderer> list;
			if (!groups.TryGetValue(r.sharedMaterial, out list))
			{
				list = new List<SkinnedMeshRenderer>();
				groups.Add(r.sharedMaterial, list);
				order.Add(r.sharedMaterial);
			}
			list.Add(r);
		}

		var combined = new List<SkinnedMeshRenderer>();
		foreach (Material mat in order)
		{
			List<SkinnedMeshRenderer> list = groups[mat];
			// A renderer alone with its material gains nothing from merging and is left as it is.
			if (list.Count < 2) continue;
			var instances = new CombineInstance[list.Count];
			var bones = new List<Transform>();
			var bindposes = new List<Matrix4x4>();
			var weights = new List<BoneWeight>();
			for (int i = 0; i < list.Count; i++)
			{
				instances[i] = new CombineInstance { mesh = list[i].sharedMesh, transform = Matrix4x4.identity };
				// Bone indices are shifted past the bones already gathered, so if the first
				// renderer has 20 bones, index 3 of the second becomes 23.
				int offset = bones.Count;
				foreach (BoneWeight src in list[i].sharedMesh.boneWeights)
				{
					BoneWeight w = src;
					w.boneIndex0 += offset;
					w.boneIndex1 += offset;
					w.boneIndex2 += offset;
					w.boneIndex3 += offset;
					weights.Add(w);
				}
				bones.AddRange(list[i].bones);
				bindposes.AddRange(list[i].sharedMesh.bindposes);
			}
			var mesh = new Mesh();
			mesh.name = mat.name + "_combined";
			// Submeshes merge into one and transforms are not applied. Bone weights and bindposes
			// are then set from lists gathered in the same mesh order as the vertices.
			mesh.CombineMeshes(instances, true, false);
			mesh.boneWeights = weights.ToArray();
			mesh.bindposes = bindposes.ToArray();
			list[0].bones = bones.ToArray();
			list[0].sharedMesh = mesh;
			for (int i = 1; i < list.Count; i++)
			{
				list[i].enabled = false;
			}
			combined.Add(list[0]);
		}
		m_CombinedRenderers = combined.ToArray();
		return 0 < m_CombinedRenderers.Length;
	}
}
