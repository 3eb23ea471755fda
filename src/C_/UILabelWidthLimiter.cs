/*
 * Caps a label's width: when the width changes to more than m_MaxWidth, the label is switched to
 * shrink its content at that width. A later text change brings back the overflow mode cached at
 * Start.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class UILabelWidthLimiter : MonoBehaviour
{
    [SerializeField]
    private int m_MaxWidth = 0;

    private int m_WidthCache;
    private UILabel m_TargetLabel = null;
    
    private UILabel.Overflow m_CachedOverflow;

    private int m_ShrinkHash = 0;
    
    private void Start()
    {
        m_TargetLabel = GetComponent<UILabel>();
        m_CachedOverflow = m_TargetLabel.overflowMethod;
    }
    
    // Update is called once per frame
    void LateUpdate()
    {
        // Shrinking is tied to the hash of the text it was applied for, so changed text undoes it
        // before the width is checked again.
        if (m_TargetLabel == null) return;

        // テキスト変わっていたら見た目もリセットする
        if (m_TargetLabel.text.GetHashCode() != m_ShrinkHash)
        {
            Reset();
        }

        // While content shrinking is active, width changes are not watched.
        if (m_TargetLabel.overflowMethod == UILabel.Overflow.ShrinkContent)
            return;
        
        

        if (m_TargetLabel.width != m_WidthCache)
        {
            m_WidthCache = m_TargetLabel.width;
            OnChangeWidth(m_WidthCache);
        }
    }

    void OnChangeWidth(float width)
    {
        if(width > m_MaxWidth)
        {
            m_TargetLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
            m_TargetLabel.width = m_MaxWidth;
            m_ShrinkHash = m_TargetLabel.text.GetHashCode();
        }
    }

    [ContextMenu("Reset")]
    public void Reset()
    {
        if (m_TargetLabel == null) return;

        m_TargetLabel.overflowMethod = m_CachedOverflow;
        m_WidthCache = 0;
        m_ShrinkHash = 0;
    }
}
