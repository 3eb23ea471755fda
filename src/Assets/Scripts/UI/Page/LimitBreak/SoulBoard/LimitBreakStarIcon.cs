/*
 * One star of the progress row. Create loads its prefab from Resources and parents it at local
 * position and unit scale. The other methods forward rainbow animation and color to the inner
 * RainbowStarIcon or toggle a lock sprite.
 */
using UnityEngine;
using Message;

public class LimitBreakStarIcon : MonoBehaviour
{
    [SerializeField]
    RainbowStarIcon m_starIcon;
    [SerializeField]
    UISprite m_spriteLock;

    public static LimitBreakStarIcon Create(Transform parent)
    {
        var obj = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/LimitBreakStarIcon")) as GameObject;
        obj.transform.SetParent(parent, false);
        obj.transform.localScale = Vector3.one;
        return obj.GetComponent<LimitBreakStarIcon>();
    }

    public void StartRainbow()
    {
        m_starIcon.StartRainbow();
    }

    public void SetLock(bool isLock)
    {
        m_spriteLock.gameObject.SetActive(isLock);
    }

    public void SetColor(Color color)
    {
        m_starIcon.SetColor(color);
    }
}
