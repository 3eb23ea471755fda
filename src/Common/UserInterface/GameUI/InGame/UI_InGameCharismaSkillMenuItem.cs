/*
 * Animates one face icon in the selection menu from its appearance to its choice. Start records
 * the original scales, hides the light and disables the collider, and then AppearCoroutine grows
 * the icon in and turns the light and collider on. While the item is clickable, Update keeps the
 * light pulsing, and it hides the icon while the pause dialog is open. OnClick accepts one valid
 * selection and tells the menu through onClick. DecideCoroutine then grows and hides the light,
 * waits DecideWaitTime, enlarges the icon and calls onComplete.
 */
using UnityEngine;
using System.Collections;

public class UI_InGameCharismaSkillMenuItem : MonoBehaviour
{
    [SerializeField]
    private Transform m_light;
    [SerializeField]
    private UI_FaceIcon faceIcon;
    [SerializeField]
    private Collider m_collider;
    [HideInInspector]
    public System.Action<int> onClick;
    public System.Action onComplete;

    private bool isShaking = false;

    public float DecideWaitTime = 0.8f;

    /// <summary>
    /// Captured in Start before any animation, so every tween grows from or returns to these
    /// scales.
    /// </summary>
    private float faceIconOriginalScale;
    private float lightOriginalScale;

    private Coroutine shakeCoroutine;

    private bool selected = false;

    public UI_FaceIcon FaceIcon
    {
        get
        {
            return faceIcon;
        }
    }

    public int Index { get; set; }
    public Player Owner { get; set; }

    // Use this for initialization
    void Start()
    {
        faceIconOriginalScale = faceIcon.gameObject.transform.localScale.x;
        lightOriginalScale = m_light.gameObject.transform.localScale.x;
        m_light.gameObject.SetActive(false);
        faceIcon.gameObject.SetActive(false);
        m_collider.enabled = false;
        StartCoroutine(AppearCoroutine());
    }

    // Update is called once per frame
    void Update()
    {
        // A new pulse starts whenever the last one has ended, so the light keeps pulsing until a
        // selection stops it.
        if (m_light.gameObject.activeSelf && m_collider.enabled && !isShaking)
        {
            shakeCoroutine = StartCoroutine(ShakeIconCoroutine(m_light));
            isShaking = true;
        }

        if (Singleton<InGameManager>.I.InGameUI.IsOpenPauseDialog)
        {
            if (faceIcon.gameObject.activeSelf)
            {
                faceIcon.gameObject.SetActive(false);
            }
        }
        else
        {
            if (!faceIcon.gameObject.activeSelf)
            {
                faceIcon.gameObject.SetActive(true);
            }
        }
    }

    IEnumerator AppearCoroutine()
    {
        faceIcon.gameObject.SetActive(true);

        float t = 0f;
        // t rises by 5 per second, so the icon grows from 0.1 to full size in about 0.2 s.
        while (t < 1f)
        {
            var s = Mathf.Lerp(0.1f, faceIconOriginalScale, t);
            faceIcon.gameObject.transform.localScale = new Vector3(s, s, 1f);
            t += Time.deltaTime * 5f;
            yield return null;
        }
        faceIcon.gameObject.transform.localScale = new Vector3(faceIconOriginalScale, faceIconOriginalScale, 1f);
        m_light.gameObject.SetActive(true);
        m_collider.enabled = true;
    }

    IEnumerator ShakeIconCoroutine(Transform trans)
    {
        var timeStart = Time.time;
        var timeNow = timeStart;
        // The pulse lasts 2π seconds. d = sin(8·diff)·0.1 + 0.1 ranges from 0 to 0.2 and is added
        // to the x and y scale.
        var timeEnd = timeStart + Mathf.PI * 2f;
        var diff = 0.0f;

        var originPos = trans.localScale;

        while (timeNow < timeEnd)
        {
            timeNow = Time.time;
            diff = timeNow - timeStart;

            var d = Mathf.Sin(diff * 8.0f) * 0.1f + 0.1f;
            trans.localScale = new Vector3(originPos.x + d, originPos.y + d, originPos.z);

            yield return null;
        }

        // Restores the scale taken at the start; clearing isShaking lets Update start the next
        // pulse.
        trans.localScale = originPos;
        isShaking = false;
    }

    public void SetupWeaponIcon(Refer.WeaponType type)
    {
        var icon = faceIcon.transform.FindChild("WeaponIcon").gameObject.GetComponent<exSprite>();

        // For None the icon sprite is left unchanged.
        if (type != Refer.WeaponType.None)
        {
            int idx = icon.atlas.GetIndexByName(CardModel.Param.GetWeaponIconSpriteName(type));
            if (icon.index != idx)
            {
                icon.SetSprite(icon.atlas, idx, false);
            }
        }
    }

    public void OnClick()
    {
        // Clicks are rejected for a missing, dead or IsPredation owner, before the appear
        // animation enables the collider, and after a selection.
        if (Owner == null)
            return;
        if (Owner.IsDead())
            return;
        if (Owner.IsPredation())
            return;

        if (m_collider == null)
            return;
        if (!m_collider.enabled)
            return;
        if (selected)
            return;

        // selected makes the click happen only once, and it also keeps Disapper from destroying
        // this item.
        selected = true;

        m_collider.enabled = false;

        StartCoroutine(DecideCoroutine());

        if (onClick != null)
            onClick(Index);
    }

    IEnumerator DecideCoroutine()
    {
        // 光を二倍に大きくしてフェードアウト
        if (isShaking)
        {
            // isShaking stays true after this stop, so Update does not start another pulse.
            StopCoroutine(shakeCoroutine);
        }
        {
            float t = 0f;
            while (t < 1f)
            {
                var s = Mathf.Lerp(lightOriginalScale, lightOriginalScale * 2f, t);
                m_light.gameObject.transform.localScale = new Vector3(s, s, 1f);
                // The light doubles in size over about 0.25 s (t rises by 4 per second) and is
                // then hidden.
                t += Time.deltaTime * 4f;
                yield return null;
            }
        }
        m_light.gameObject.SetActive(false);

        // 一呼吸おく
        yield return new WaitForSeconds(DecideWaitTime);

        // アイコンを拡大してフェードアウト
        {
            float t = 0f;
            while (t < 1f)
            {
                var s = Mathf.Lerp(faceIconOriginalScale, faceIconOriginalScale * 3f, t);
                faceIcon.gameObject.transform.localScale = new Vector3(s, s, 1f);
                // The icon triples in size over about 0.1 s before onComplete runs.
                t += Time.deltaTime * 10f;
                yield return null;
            }
        }

        if (onComplete != null)
            onComplete();
    }

    public void Disapper()
    {
        // The selected item ignores this call, so only the other items are removed.
        if (selected)
            return;

        Destroy(gameObject);
    }
}
