// A stand-in for the NGUI UI library (not NGUI itself): UIDrawCall, a batch of a panel's widgets sharing one material.
using System.Collections.Generic;
using UnityEngine;

public class UIDrawCall
{
	public UIPanel panel;
	internal Material baseMaterial;
	internal Texture mainTexture;
	/// <summary>The material this batch draws with: a copy of the base one that callers may change.</summary>
	public Material dynamicMaterial;
	public int renderQueue;
	internal int depthStart;

	/// <summary>Set to make the batch rebuild its geometry / its material on the next panel update.</summary>
	public bool mReset;
	public bool mRebuildMat;

	internal readonly List<UIWidget> widgets = new List<UIWidget>();

	internal UIDrawCall(UIPanel panel, Material mat, Texture tex)
	{
		this.panel = panel;
		baseMaterial = mat;
		mainTexture = tex;
		RebuildMaterial();
	}

	internal void RebuildMaterial()
	{
		dynamicMaterial = new Material(baseMaterial != null ? baseMaterial.shader : Shader.Find("Unlit/Transparent Colored"));
		Texture tex = mainTexture != null ? mainTexture : (baseMaterial != null ? baseMaterial.mainTexture : null);
		if (tex != null) dynamicMaterial.mainTexture = tex;
		dynamicMaterial.renderQueue = renderQueue;
		mRebuildMat = false;
	}
}
