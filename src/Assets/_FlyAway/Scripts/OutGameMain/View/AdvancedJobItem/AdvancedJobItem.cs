/*
 * A single grid slot that shows an icon when owned and an empty frame otherwise, with a flash
 * overlay toggled on its own. SetExistWithAnimation waits a delay, marks the slot owned, then
 * shrinks the icon from ten times its size to normal with a cubic ease-in, drawing it above its
 * neighbours meanwhile, and finally calls the completion callback.
 */
using UnityEngine;

public class AdvancedJobItem : MonoBehaviour
{
    [SerializeField] private UISprite m_Background;
    [SerializeField] private UISprite m_Icon;
    [SerializeField] private GameObject m_Flash;
    [SerializeField] private GameObject m_FrameOff;
    [SerializeField] private GameObject m_FrameOn;
    
    private int m_InitialIconDepth;
    
    private void Start()
    {
        // Baseline depth that the pop-in animation raises temporarily and then restores.
        m_InitialIconDepth = m_Icon.depth;
    }

    public void Initialize()
    {
        SetStatus(false);
        SetFlash(false);
    }

    /// <summary>
    /// Emptiness is read from the icon's visibility, which SetStatus drives; an inactive parent
    /// also makes the slot report empty.
    /// </summary>
    public bool IsEmpty { get { return !m_Icon.gameObject.activeInHierarchy; } }

    /// <summary>
    /// 光らせる
    /// </summary>
    public void SetFlash(bool isFlash)
    {
        m_Flash.SetActive(isFlash);
    }

    /// <summary>
    /// 持っている状態にします
    /// </summary>
    public void SetStatus(bool isExist)
    {
        m_Icon.gameObject.SetActive(isExist);
        m_FrameOff.SetActive(!isExist);
        m_FrameOn.SetActive(isExist);
    }

    /// <summary>
    /// 手に入れるアニメーション
    /// </summary>
    public void SetExistWithAnimation(float time, float delay,System.Action onComplete)
    {
        StartCoroutine(_SetExistWithAnimation(time, delay, onComplete));
    }

    private System.Collections.IEnumerator _SetExistWithAnimation(float time, float delay,System.Action onComplete)
    {
        yield return new WaitForSeconds(delay);

        SetStatus(true);

        var startScale = Vector3.one * 10f;
        var endScale = Vector3.one;

        m_Icon.transform.localScale = startScale;
        m_Icon.depth = m_InitialIconDepth + 10;
        float timer = 0f;
        // t = timer / time runs from 0 toward 1; e.g. time 0.2 at 60 fps takes about 12 frames.
        while (timer <= time)
        {
            float t = timer / time;
            t = iTween.easeInCubic(0, 1, t);

            m_Icon.transform.localScale = Vector3.Lerp(startScale, endScale, t);

            timer += Time.deltaTime;
            yield return null;
        }

        // The last sampled t can fall short of 1, so the final scale and depth are set explicitly.
        m_Icon.transform.localScale = endScale;
        m_Icon.depth = m_InitialIconDepth;

        Util.SafeInvoke(onComplete);
    }
}
