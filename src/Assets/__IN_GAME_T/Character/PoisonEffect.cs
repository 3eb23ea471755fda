/*
 * Scales a mesh uniformly by m_Scale every frame. It rebuilds the vertices from a copy of the
 * original positions taken in Awake, so repeated frames never compound the scale.
 */
using UnityEngine;

/// <summary>
/// 毒テクスチャにblink対策を施す
/// </summary>
public class PoisonEffect : MonoBehaviour 
{
    public float m_Scale;

    private MeshFilter mMeshFilter;

    private Vector3[] mVertices;
    private Vector3[] mOriVertices;
    private int		  mVerticesCount;

    void Awake()
    {
        mMeshFilter = GetComponent<MeshFilter>();

        mOriVertices = mMeshFilter.mesh.vertices;

        mVertices    = new Vector3[ mOriVertices.Length ];

        // This overrides any value set in the inspector, so the mesh starts at its original size.
        m_Scale      = 1.0f;
    }

    void Update()
    {
        var i = 0;
        var len = mVertices.Length;

        while( len > 0 )
        {
            // Always scaling from mOriVertices keeps the result exact; m_Scale 2 doubles every
            // vertex no matter how many frames have run.
            mVertices[i] = mOriVertices [i] * m_Scale;
            ++i;
            --len;
        }

        mMeshFilter.mesh.vertices = mVertices;
    }
}
