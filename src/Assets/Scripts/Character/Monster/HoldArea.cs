/*
 * Builds a temporary hold area: a GameObject on the StageCharaHit layer with a mesh collider
 * shaped as four walls around a unit square, 5 units tall, then scaled and turned about Y, with an
 * area effect attached. Vanish plays an optional end effect, destroys the object and the area
 * effect, and runs OnVanish once. IsActive reports whether the object exists.
 */
using System;
using UnityEngine;

public class HoldArea
{
	private readonly int m_holdObjectLayer = LayerMask.NameToLayer("StageCharaHit");

	/// <summary>エリアメッシュの頂点 配置状態を参照のこと</summary>
	private readonly Vector3[] m_holdAreaVerticles = new Vector3[] 
																{
																	new Vector3( 0.5f, 0, -0.5f), new Vector3( 0.5f, 5f, -0.5f), new Vector3( 0.5f, 0,  0.5f), new Vector3( 0.5f, 5f,  0.5f),
																	new Vector3(-0.5f, 0,  0.5f), new Vector3(-0.5f, 5f,  0.5f), new Vector3(-0.5f, 0, -0.5f), new Vector3(-0.5f, 5f, -0.5f),
																};
	/// <summary>エリアメッシュの三角形 頂点はDCCツールで見た状態を参照 法線方向を外向きに</summary>
	private readonly int[] m_holdAreaTriangles = new int[]
																{
																	0, 2, 1, 2, 3, 1, 2, 4, 3, 4, 5, 3, 4, 6, 5, 6, 7, 5, 6, 0, 7, 0, 1, 7
																};

	private GameObject m_holdObject;
	private EffectController m_areaEffect;
	private int m_endEffectId;

	public Action OnVanish;

	public void Create(Vector3 position, float rotate, float scale, int areaEffectId, int endEffectId)
	{
		// Create does nothing while an area already exists.
		if (m_holdObject != null) return;

		m_holdObject = new GameObject("HoldArea");
		m_holdObject.layer = m_holdObjectLayer;
		m_holdObject.transform.position = position;
		// The scale also applies to the 5-unit height, so a scale of 2 gives a 2×2 base that is 10
		// units tall.
		m_holdObject.transform.localScale *= scale;
		m_holdObject.transform.Rotate(new Vector3(0, rotate, 0));

		Mesh mesh = new Mesh();
		mesh.vertices = m_holdAreaVerticles;
		// The triangles form only the four side walls, two triangles each; there is no top face
		// and no bottom face.
		mesh.triangles = m_holdAreaTriangles;
		mesh.RecalculateNormals();

		MeshCollider meshCollider = m_holdObject.AddComponent<MeshCollider>();
		meshCollider.sharedMesh = mesh;

		m_areaEffect = Singleton<EffectManager>.I.Create(areaEffectId, m_holdObject.transform);
		m_areaEffect.LocalScale = Vector3.one;

		m_endEffectId = endEffectId;
	}

	public void Vanish()
	{
		// The end effect plays only for a positive id; setting -1 afterwards stops a repeated
		// Vanish from playing it again.
		if (m_endEffectId > 0)
		{
			Singleton<EffectManager>.I.Create(m_endEffectId, m_holdObject.transform);
		}
		m_endEffectId = -1;

		GameObject.Destroy(m_holdObject);

		Singleton<EffectManager>.I.Destroy(m_areaEffect, true);
		m_areaEffect = null;

		// The callback is cleared after it runs, so each assignment is called at most once.
		Util.SafeInvoke(OnVanish);
		OnVanish = null;
	}

	public bool IsActive()
	{
		return (m_holdObject != null);
	}
}
