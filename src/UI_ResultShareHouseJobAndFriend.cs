/*
 * Adds a friend panel to the share-house job result screen, which animates one character's heart
 * gauge from its before state to its after state. Init reads the before level and gauge rate from
 * the quest result and places the name decorations. It then pushes the panel 800 units right and
 * hides its title. Open assigns the icon texture from the preloaded assets. When the base class
 * runs AddEffectAction, StartFriendHeartCountUp slides the panel in once and tweens the gauge.
 * Each pass that ends below the after level raises the shown level, plays the heart effect and
 * starts another pass, until isFrendPointActionEnd releases the coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Message;

public class UI_ResultShareHouseJobAndFriend : UI_ResultShareHouseJob
{
    /// <summary>
    /// Effect id resolved through AssetModel.Effect.GetAssetPath; it is preloaded in
    /// GetPreLoadPaths and instantiated on every heart level-up in ShowFriendHeartUp.
    /// </summary>
    protected const int HEART_EFFECT_ID = 11474;

    [SerializeField]
    protected UISlider m_SliderFriendGauge;
    [SerializeField]
    protected UILabel m_LabelHeartNum;
    [SerializeField]
    protected UILabel m_LabelFriendName;
    [SerializeField]
    protected UITexture m_TextureCharaIcon;
    [SerializeField]
    protected UISprite m_SpriteDecoLeft;
    [SerializeField]
    protected UISprite m_SpriteDecoRight;

    [SerializeField]
    protected GameObject m_PlaceFriend ;
    [SerializeField]
    protected GameObject m_PlaceFriendTitle ;

    /// <summary>
    /// Gauge rate and heart level currently on screen; they start at the before values and advance
    /// pass by pass during the count-up loop.
    /// </summary>
    protected float m_NowFriendHeartRate;
    protected int m_NowFriendHeartLv;
    /// <summary>
    /// Stays null unless Init found friend data in the result.
    /// </summary>
    protected QuestCompleteModel.ShareHouseCharaInfo m_shareHouseCharaInfo;
    /// <summary>
    /// Set by OnCompleteFriendWindow, so the slide-in and title scale run only on the first
    /// StartFriendHeartCountUp call and not on level-up repeats.
    /// </summary>
    protected bool isFriendStart = false;

    /// <summary>
    /// Polled every frame by AddEffectAction; it is set only when a pass finishes with the shown
    /// level at the after level.
    /// </summary>
    protected bool isFrendPointActionEnd = false;

    /// <summary>
    /// Target of the current gauge tween, written back on completion so the gauge and the stored
    /// rate finish exactly on it.
    /// </summary>
    protected float m_CompleteHeartRate;

    public override List<string> GetPreLoadPaths()
    {
        var paths = base.GetPreLoadPaths();

        // The icon and effect paths are added only if Init already stored friend data, so Init has
        // to run before this for Open's asset lookup to succeed.
        if (paths != null && m_shareHouseCharaInfo != null)
        {
            paths.Add(m_shareHouseCharaInfo.GetIconPath());
            paths.Add(AssetModel.Effect.GetAssetPath(HEART_EFFECT_ID));
        }

        return paths;
    }

    public override void Init(QuestCompleteModel.Param in_result)
    {
        base.Init(in_result);

        // When there is no friend data, every friend field keeps its default and Open skips the
        // icon.
        if (in_result.retRewards != null && in_result.retRewards.shareHouseRewards.IsFriendData)
        {
            m_shareHouseCharaInfo = in_result.retRewards.shareHouseRewards.shareHouseCharacters;

            m_NowFriendHeartRate = m_shareHouseCharaInfo.beforeInfo.GetGaugeRate;
            m_NowFriendHeartLv = m_shareHouseCharaInfo.beforeInfo.heartLevel;

            m_SliderFriendGauge.value = m_NowFriendHeartRate;

            m_LabelFriendName.text = m_shareHouseCharaInfo.name;
            m_LabelHeartNum.text = m_shareHouseCharaInfo.beforeInfo.heartLevel.ToString();

            // 名前の位置で帯の位置が異なるので、名前の幅を取得して位置計算
            var labelhalfW = m_LabelFriendName.printedSize.x * 0.5f;

            // Each decoration sits 30 units past its end of the centred name, at height 26; a name
            // printed 100 wide puts them at x -80 and 80.
            m_SpriteDecoLeft.transform.localPosition = new Vector3(-30f - labelhalfW, 26f, 0f);
            m_SpriteDecoRight.transform.localPosition = new Vector3(30f + labelhalfW, 26f, 0f);
        }

        //初期状態を消しておく
        m_PlaceFriend.transform.localPosition += Vector3.right * 800f;
        m_PlaceFriendTitle.gameObject.SetActive(false);
    }

    public override void Open(AssetsModel in_assets, System.Action onClose)
    {
        base.Open(in_assets, onClose);
        if (m_shareHouseCharaInfo != null && in_assets != null)
        {
            m_TextureCharaIcon.gameObject.SetActive(true);
            // Indexes in_assets.results by the icon path, which must have been supplied through
            // GetPreLoadPaths.
            m_TextureCharaIcon.mainTexture = in_assets.results[m_shareHouseCharaInfo.GetIconPath()].asset as Texture2D;
        }
    }

    /// <summary>
    /// Runs the whole heart sequence, yields once per frame until the last pass completes, then
    /// holds for 0.2 s.
    /// </summary>
    protected override IEnumerator AddEffectAction()
    {
        // 宿ハート演出開始
        StartFriendHeartCountUp();
        while (!isFrendPointActionEnd)
        {
            yield return 0;
        }

        yield return new WaitForSeconds(0.2f);
    }


    // ウィンドウ演出、宿友ハート演出（順に移行）
    protected void StartFriendHeartCountUp()
    {
        var delayTime = 0f;
        // First call only: the window tweens from its offscreen x to 0 over 0.2 s after a 0.25 s
        // delay. delayTime of 0.45 (0.25 + 0.2) holds the gauge tween until the window has
        // arrived.
        if (isFriendStart == false)
        {
            //stamp delay
            System.Action<float> OnUpdate = OnUpdateFriendWindow;
            System.Action OnComplete = OnCompleteFriendWindow;

            float from = m_PlaceFriend.transform.localPosition.x;
            delayTime = 0.45f;

            iTween.ValueTo(gameObject, iTween.Hash("name", "iTweenSkipOK",
                "from", from, "to", 0f,
                "time", 0.2f,
                "delay", 0.25f,
                "onupdate", OnUpdate,
                "oncomplete", OnComplete));

            //煽り
            m_PlaceFriendTitle.gameObject.SetActive(true);
            iTween.ScaleFrom(m_PlaceFriendTitle.gameObject, iTween.Hash("x", 0f, "time", 0.25f, "delay", 0f, "islocal", true, "easetype", iTween.EaseType.easeInSine));
        }

        waitStep = true;

        float baseValue = m_NowFriendHeartRate;
        // Fills to the after rate once the shown level reaches the after level; otherwise it fills
        // to 1 and loops. Example: before Lv2 at 0.4 and after Lv3 at 0.3 gives a pass 0.4→1, then
        // Lv3 from 0 to 0.3.
        float endValue = m_NowFriendHeartLv >= m_shareHouseCharaInfo.afterInfo.heartLevel ? m_shareHouseCharaInfo.afterInfo.GetGaugeRate : 1f;
        if (m_shareHouseCharaInfo.afterInfo.IsLvMax)
        {
            endValue = 1f;
        }

        m_CompleteHeartRate = endValue;

        float value = endValue - baseValue;
        float addDate = m_shareHouseCharaInfo.afterInfo.heartLevel - m_shareHouseCharaInfo.beforeInfo.heartLevel;
        // The duration scales with the distance, divided by the total level gain. In the example
        // above, the first pass is 2×0.6/1 = 1.2 s and the second 0.6 s. With no level gain, the
        // time equals the distance (0.4→0.7 takes 0.3 s); Mathf.Max enforces a 0.1 s minimum.
        float countTime = addDate > 0 ? (2 * value / addDate) : value;
        System.Action<float> onUpdate = OnUpdateFriendPointCountUp;
        System.Action onComplete = OnCompleteFriendPointCountUp;
        iTween.ValueTo(gameObject, iTween.Hash("name", "iTweenSkipOK",
            "from", baseValue, "to", endValue,
            "time", Mathf.Max(countTime, 0.1f),
            "delay", delayTime,
            "onupdate", onUpdate,
            "oncomplete", onComplete));
    }

    // ウィンドウの移動演出
    protected void OnUpdateFriendWindow(float val)
    {
        var pos = m_PlaceFriend.transform.localPosition;

        pos.x = val;

        m_PlaceFriend.transform.localPosition = pos;
    }

    /// <summary>
    /// Snaps the window to x 0 in case the tween stopped short, then marks the slide-in as done.
    /// </summary>
    protected void OnCompleteFriendWindow()
    {
        var pos = m_PlaceFriend.transform.localPosition;

        pos.x = 0f;

        m_PlaceFriend.transform.localPosition = pos;
        isFriendStart = true;

        resetAutoSkip();
    }




    /// <summary>
    /// Mirrors the tween value into the stored rate and slider, and plays the count sound on every
    /// second update using the inherited m_CountSE counter.
    /// </summary>
    protected void OnUpdateFriendPointCountUp(float val)
    {
        m_NowFriendHeartRate = val;

        m_SliderFriendGauge.value = val;

        ++m_CountSE;

        if (m_CountSE % 2 == 0)
        {
            Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);
        }
    }

    protected void OnCompleteFriendPointCountUp()
    {
        Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);

        m_NowFriendHeartRate = m_CompleteHeartRate;
        m_SliderFriendGauge.value = m_CompleteHeartRate;

        // Below the after level: the gauge shows full, the level goes up by one, and the next pass
        // starts at 0. If the after level is max, the rate stays at 1, so the next pass tweens 1→1
        // over the 0.1 s minimum.
        if (m_NowFriendHeartLv < m_shareHouseCharaInfo.afterInfo.heartLevel)
        {
            // 次のハートレベル演出へ
            m_SliderFriendGauge.value = 1;
            m_NowFriendHeartLv++;

            if (!m_shareHouseCharaInfo.afterInfo.IsLvMax)
            {
                m_NowFriendHeartRate = 0f;

            }

            resetAutoSkip();

            StartCoroutine(ShowFriendHeartUp());
        }
        else
        {
            // 終了
            isFrendPointActionEnd = true;
        }
    }

    /// <summary>
    /// Shows the new level, spawns the heart effect under the level label at z -10, waits 0.5 s and
    /// starts the next pass; isFriendStart is already true, so the window does not slide again.
    /// </summary>
    protected IEnumerator ShowFriendHeartUp()
    {
        m_LabelHeartNum.text = m_NowFriendHeartLv.ToString();

        GameObject effectObject = GameObject.Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.Effect.GetAssetPath(HEART_EFFECT_ID))) as GameObject;
        effectObject.transform.parent = m_LabelHeartNum.transform;
        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.localEulerAngles = Vector3.zero;
        effectObject.transform.localPosition = new Vector3(0f, 0f, -10f);

        yield return new WaitForSeconds(.5f);

        StartFriendHeartCountUp();
    }
}
