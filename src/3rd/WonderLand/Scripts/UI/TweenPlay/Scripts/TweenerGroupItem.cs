/*
 * Exposes the UITweener on this object, fetched on first use and cached, so that a group can drive
 * it with a sampled factor.
 */
using UnityEngine;

[RequireComponent(typeof(UITweener))]
public class TweenerGroupItem : MonoBehaviour 
{
    UITweener m_Tweener;

    public UITweener Tweener
    {
        get
        {
            if (m_Tweener == null)
            {
                m_Tweener = this.GetComponent<UITweener>();
            }

            return m_Tweener;
        }
    }


    public void Sample(float val)
    {
        this.Tweener.Sample(val, false);
    }
}
