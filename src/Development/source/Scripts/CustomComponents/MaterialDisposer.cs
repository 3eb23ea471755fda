/*
 * On destroy, frees the material of each Renderer found under this object at Awake. It uses
 * DestroyImmediate in the editor.
 */
using UnityEngine;

public class MaterialDisposer : MonoBehaviour
{
    private Renderer[] renderers;

    private void Awake()
    {
        renderers = GetComponentsInChildren<Renderer>();
    }

    private void OnDestroy()
    {

        // Renderers added after Awake are not in the array.
        for (int i = 0; i < renderers.Length; ++i)
        {
            if (Application.isEditor)
            {
                DestroyImmediate(renderers[i].material);
            }
            else
            {
                Destroy(renderers[i].material);
            }
        }
    }
}
