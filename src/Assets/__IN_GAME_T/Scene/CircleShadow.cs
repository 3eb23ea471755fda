/*
 * Keeps a flat shadow under a Parent transform in LateUpdate, after other movement, in edit mode
 * too. In local mode, with LocalRoot and Parent set, it takes the parent's x and z in LocalRoot's
 * space at local height 0. Otherwise it sits unrotated in world space at y 0.02, or at 0.02 plus
 * the parent's height above BaseY when IsHeight is set. The config-driven renderer toggle runs
 * only in the world-space case.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CircleShadow : MonoBehaviour {
    Transform parent;
    MeshRenderer meshRenderer;

    public Transform Parent
    {
        get { return parent; }
        set { parent = value; }
    }

    public float BaseY { get; set; }
    public bool IsHeight { get; set; }
    public bool IsLocal { get; set; }
    public Transform LocalRoot { get; set; }

    void Start() {
        meshRenderer = GetComponent<MeshRenderer>();
    }

    void Update() { }

    void LateUpdate()
    {
        // A successful local placement returns early, which skips both the world placement and the
        // renderer toggle.
        if (LocalUpdate()) { return; }

        transform.rotation = Quaternion.identity;

        if (Parent != null)
        {
            if (IsHeight)
            {
                // Parent y 5 with BaseY 3 puts the shadow at 2.02.
                transform.position = new Vector3(Parent.position.x, 0.02f + Parent.position.y - BaseY, Parent.position.z);
            }
            else
            {
                transform.position = new Vector3(Parent.position.x, 0.02f, Parent.position.z);
            }
        }

        if (meshRenderer != null)
        {
            meshRenderer.enabled = Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll;
        }
    }

    bool LocalUpdate()
    {
        if (!IsLocal) { return false; }
        if (LocalRoot == null) { return false; }
        if (Parent == null) { return false; }

        transform.localRotation = Quaternion.identity;

        // The parent's world position is converted into LocalRoot's space, and only its x and z
        // are kept.
        Vector3 pos = LocalRoot.worldToLocalMatrix.MultiplyPoint(Parent.position);

        transform.localPosition = new Vector3(pos.x, 0, pos.z);

        return true;
    }
}
