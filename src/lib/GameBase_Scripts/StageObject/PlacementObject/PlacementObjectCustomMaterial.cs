/*
 * Gathers the materials of named child mesh renderers and sets float or color shader properties on
 * all of them together. SetupTargetMaterial must run first, because the change methods touch only
 * materials already collected. Property IDs are cached per name.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlacementObjectCustomMaterial : PlacementObject
{
	private List<Material> TargetMaterialList = new List<Material>();
	private Dictionary<string, int> materialParamHashHash = new Dictionary<string, int>();

    /// <summary>
    /// Stops at the first name that cannot be found or has no MeshRenderer, keeping the materials
    /// gathered so far; calling again appends to the list.
    /// </summary>
    public void SetupTargetMaterial(string[] objectNames)
    {
        for (int i = 0; i < objectNames.Length; i++)
        {
            Transform t = SearchTransform(objectNames[i], false);
            if (t == null)
            {
                return;
            }
            MeshRenderer mr = t.GetComponent<MeshRenderer>();
            if (mr == null)
            {
                return;
            }
            // Renderer.materials hands back this renderer's own material instances, so changes do
            // not reach other objects sharing the source material.
            Material[] mats = mr.materials;
            int len = mats.Length;
            for (int j = 0; j < len; j++)
            {
                if (mats[j] == null)
                {
                    continue;
                }
                TargetMaterialList.Add(mats[j]);
            }
        }
    }
	
	/// <summary>
	/// Caches Shader.PropertyToID results so each name is converted once.
	/// </summary>
	private int GetMaterialParamHash( string paramName ) {
		if( materialParamHashHash.ContainsKey( paramName ) ) {
			return materialParamHashHash[ paramName ];
		}
		int hash = Shader.PropertyToID( paramName );
		materialParamHashHash.Add( paramName, hash );
		return hash;
	}

    public void ChangeMaterialParamater(string paramName, float param)
    {
        int paramHash = GetMaterialParamHash( paramName );
        int num = Util.Size(TargetMaterialList);
        for (int i = 0; i < num; i++)
        {
            // Materials whose shader lacks the property are skipped.
            if (!TargetMaterialList[i].HasProperty(paramHash))
            {
                continue;
            }
            TargetMaterialList[i].SetFloat(paramHash, param);
        }
    }

    public void ChangeMaterialParamater(string paramName, Color param)
    {
        int paramHash = GetMaterialParamHash( paramName );
        int num = Util.Size(TargetMaterialList);
        for (int i = 0; i < num; i++)
        {
            if (!TargetMaterialList[i].HasProperty(paramHash))
            {
                continue;
            }
            TargetMaterialList[i].SetColor(paramHash, param);
        }
    }
}
