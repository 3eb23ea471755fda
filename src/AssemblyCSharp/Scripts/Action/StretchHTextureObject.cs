/*
 * Keeps the main texture's horizontal tiling equal to the object's x scale on every child mesh
 * renderer, so the texture repeats instead of stretching when the object widens. Start collects
 * the renderers once. Update re-applies the tiling only when localScale differs from the last
 * scale applied.
 */
using UnityEngine;
using System.Collections.Generic;

//横方向に伸び縮みするオブジェクト
public class StretchHTextureObject : PlacementObject
{
	List<GameObject> stretchs = new List<GameObject>();
	Vector3 baseScale = Vector3.one;

	protected override void Start()
	{
		base.Start();

		MeshRenderer[] mesh = GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer m in mesh)
		{
			stretchs.Add(m.gameObject);
		}

		StretchTexture();
	}

	protected override void Update()
	{
		base.Update();
		if(baseScale != transform.localScale)
		{
			//更新時にタイリング調整
			StretchTexture();
		}
	}

	//テクスチャのタイリングを調整する
	private void StretchTexture()
	{
		foreach(GameObject tex in stretchs)
		{
			// An x scale of 3 tiles the texture three times across; y tiling stays at 1.
			tex.renderer.material.SetTextureScale("_MainTex" , new Vector2(transform.localScale.x , 1.0f));
		}
		baseScale = transform.localScale;
	}
}
