/*
 * Keeps at most one instance of the loaded GameObject: OnLoad destroys the previous copy through
 * OnUnload, then instantiates the new one under m_parent.
 */
using UnityEngine;

public class GameObjectLoader : ObjectLoader<GameObject>
{
    [SerializeField]
    private Transform m_parent;

    private GameObject m_obj;

    protected override void OnLoad(GameObject obj)
    {
        OnUnload();

        m_obj = Instantiate(obj) as GameObject;
        m_obj.transform.SetParent(m_parent, false);
    }

    protected override void OnUnload()
    {
        if (m_obj != null)
        {
            Destroy(m_obj);
            m_obj = null;
        }
    }
}
