/*
 * GachaEvent exposes three empty callback methods. WeaponGacha keeps a main list and a sub list of
 * pivot objects, one per weapon type, and parents weapon objects under them. It also plays or
 * stops the first Animation found in its children. WeaponGachaMultiple adds a list of renderers
 * whose shared material texture can be swapped, either all at once or by index.
 */
using System.Collections.Generic;
using UnityEngine;

public class GachaEvent : MonoBehaviour
{
    public void OnGachaFlash00()
    {
    }

    public void OnGachaFlash01()
    {

    }

    public void OnGachaFlash02()
    {

    }
}

[System.Serializable]
public class WeaponGacha : MonoBehaviour 
{
    [SerializeField]
    public MeshRenderer m_MeshRendererLion;
    [SerializeField]
    public List<GameObject> m_ObjPivots;
    [SerializeField]
    public List<GameObject> m_ObjSubPivots;

    [SerializeField]
    public GameObject m_ObjRare;
    [SerializeField]
    public GameObject m_ObjNormal;
    [SerializeField]
    public GameObject m_ObjSuperRare;

    public GameObject GetWeaponParent(Refer.WeaponType weaponType, bool isSub = false)
    {
        // Weapon type values are one-based, so type 1 selects element 0 and each list needs an
        // entry for every type in order.
        return isSub ? m_ObjSubPivots[(int)weaponType-1] : m_ObjPivots[(int)weaponType-1];
    }

    public void AttachWeapon(GameObject objWeapon, Refer.WeaponType weaponType, bool isSub = false)
    {
        // Assigning parent keeps the weapon's world position rather than snapping it onto the
        // pivot.
        objWeapon.transform.parent = GetWeaponParent(weaponType, isSub).transform;
    }

    public void Play()
    {
        var animation = GetComponentInChildren<Animation>();
        if(animation != null)
        {
            animation.Play();
        }
    }

    public void Stop()
    {
        var animation = GetComponentInChildren<Animation>();
        if(animation != null)
        {
            animation.Stop();
        }       
    }

    void Update() {
    }

}

public class WeaponGachaMultiple : WeaponGacha
{
    [SerializeField]
    public List<MeshRenderer> m_MeshRendererLionList;
    [SerializeField]
    public GameObject m_LocatorLogoRarity;

    public void SetLionTexture(Texture tex)
    {
        if(m_MeshRendererLionList == null)
        {
            return;
        }

        foreach(MeshRenderer mesh in m_MeshRendererLionList)
        {
            // Setting the shared material changes every renderer that uses that material, not just
            // this one.
            mesh.sharedMaterial.mainTexture = tex;
        }
    }

    public void SetLionTexture(int index ,Texture tex)
    {
        if(m_MeshRendererLionList == null)
        {
            return;
        }

        // Indices at or past the list count are ignored.
        if(m_MeshRendererLionList.Count <= index)
        {
            return ;
        }

        m_MeshRendererLionList[index].sharedMaterial.mainTexture = tex;

    }
}
