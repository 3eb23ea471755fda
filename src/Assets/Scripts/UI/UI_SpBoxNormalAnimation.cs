/*
 * Plays a treasure-box reveal for a list of rewards, ten boxes per page. AddListItemData and
 * AddListTextureData turn rewards into TreasureBoxAnimation entries in animationList, each pairing
 * a box asset with a hidden icon. Setup(page) takes one page into currentAnimationList and creates
 * and places its boxes. Open then runs the sequence: boxes drop, open with flipping icons, and the
 * icons move into a result layout before onComplete is called. HasNext tells whether another page
 * follows, and Clear destroys the current page's objects before the next Setup. A texture reward
 * switches the whole run to a short reveal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UI_ResultGetSpBox))]
public class UI_SpBoxNormalAnimation : MonoBehaviour, ISpBoxAnimation
{
    const int X_GRID = 400;
    const int Z_GRID = 450;

    const int Y_POSITION = -400;

    /// <summary>
    /// Boxes per page; also the number of slots m_IconAnimationMulti has to cover.
    /// </summary>
    const int PAGE_NUM = 10;

    /// <summary>
    /// The drop sound plays only for boxes whose index on the page is a multiple of this, that is
    /// 0, 3, 6 and 9.
    /// </summary>
    const int cullingSE = 3;



    [SerializeField]
    GameObject m_TreasureRoot;
    [SerializeField]
    UI_InfiniteRewardItem m_Icon;
    [SerializeField]
    Transform m_IconRoot;

    #region 実際の演出情報

    [SerializeField]
    IconAnimationData m_IconAnimationSingle = new IconAnimationData();
    /// <summary>
    /// Per-slot layout indexed by position within a page; it needs an entry for every slot a
    /// multi-box page can use.
    /// </summary>
    [SerializeField]
    IconAnimationData[] m_IconAnimationMulti = new IconAnimationData[PAGE_NUM];

    /// <summary>
    /// Every reward added, across all pages.
    /// </summary>
    List<TreasureBoxAnimation> animationList =
        new List<TreasureBoxAnimation>();
    /// <summary>
    /// The slice of animationList for the page set up last.
    /// </summary>
    List<TreasureBoxAnimation> currentAnimationList =
        new List<TreasureBoxAnimation>();

    /// <summary>
    /// (x, z) for the first five boxes of a multi-box page; later boxes use the grid in Setup.
    /// </summary>
    readonly int[,] TREASURE_POSITION_DATA = { { 0, 450 }, { -400, 450 }, { 400, 450 }, { 0, 900 }, { 0, 0 } };

    #endregion

    #region インスペクタで設定する専用のデータ

    /// <summary>
    /// Set by AddListTextureData; makes StartTreasureBoxAnimation play the short open and skip the
    /// result stage.
    /// </summary>
    bool isShortAnim;

    [System.Serializable]
    public class IconAnimationData
    {

        [Tooltip("開封演出時の表示位置")]
        public Vector3 openPosition;

        [Tooltip("開封演出時後のスケール")]
        public float openScale;

        [Tooltip("結果を並べる時の表示位置")]
        public Vector3 resultPosition;

        /// <summary>
        /// Not serialized because TreasureBoxAnimation.Setup writes it: 1.0 for a single box and
        /// 0.9 otherwise.
        /// </summary>
        [System.NonSerialized]
        public float resultScale = 0.9f;
    }

    #endregion

    #region　演出に必要な定数

    static readonly Vector3 TREASURE_ROOT_SINGLE_POSITION = new Vector3(0, 150, 1200);
    static readonly Quaternion TREASURE_ROOT_SINGLE_ROTATION = Quaternion.Euler(350, 16.3f, 355);
    static readonly Vector3 TREASURE_ROOT_MULTI_POSITION = new Vector3(-130, 0, 1200);
    static readonly Quaternion TREASURE_ROOT_MULTI_ROTATION = Quaternion.Euler(335, 15, 355);

    static readonly Vector3 TREASURE_ROOT_RESULT_POSITION = new Vector3(0, -200, 1600);
    static readonly Quaternion TREASURE_ROOT_RESULT_ROTATION = Quaternion.Euler(305, 0, 0);
    #endregion

    #region 宝箱1個分のアニメーションデータ

    /// <summary>
    /// One reward's box and icon; the box is created only in Setup, and both are destroyed in
    /// Clear.
    /// </summary>
    public class TreasureBoxAnimation
    {
        Object boxAsset;

        public GameObject treasureBox;
        public GameObject icon;
        public IconAnimationData animationData;

        public TreasureBoxAnimation(Object boxAsset, GameObject icon)
        {
            this.boxAsset = boxAsset;
            this.icon = icon;
        }

        static readonly Vector3 OFFSET_BASE = new Vector3(0, -80, 0);
        static readonly Vector3 SCALE_BASE = new Vector3(1, 1, 1);
        static readonly Vector3 REVERSE_SCALE_BASE = new Vector3(-1, 1, 1);

        /// <summary>
        /// 実際に使用する際にセットアップする
        /// </summary>
        /// <param name="animationData"></param>
        /// <param name="isSingle"></param>
        public void Setup(IconAnimationData animationData, bool isSingle)
        {
            this.animationData = animationData;
            // The icon starts with an x scale of 0, so it stays invisible while active until
            // PlayOpenAnimation tweens its scale.
            icon.transform.localScale = new Vector3(0, animationData.openScale, 1);

            // The icon starts below its open position, 80 units for a multi-box page and 160 for a
            // single box, and rises into place while opening.
            var offset = isSingle ? OFFSET_BASE * 2 : OFFSET_BASE;

            icon.transform.localPosition = animationData.openPosition + offset;
            this.animationData.resultScale = isSingle ? 1.0f : 0.9f;

            // A box is instantiated on each Setup call; the outer Setup then parents, places and
            // hides it.
            treasureBox = GameObject.Instantiate(boxAsset) as GameObject;
        }

        /// <summary>
        /// 開封演出
        /// </summary>
        /// <param name="duration"></param>
        /// <param name="delay"></param>
        /// <returns></returns>
        public IEnumerator PlayOpenAnimation(float duration, float delay, bool isShort)
        {

            // Waits out the delay frame by frame with Time.deltaTime before anything plays.
            var timer = delay;
            while (timer > 0)
            {
                timer -= Time.deltaTime;
                yield return null;
            }

            PlayTreasureBoxAnimationImpl("OPEN");
            icon.SetActive(true);

            // The full version splits duration into thirds. The x scale goes to the mirrored open
            // scale in one third, then back to the normal open scale in two, while the position
            // reaches openPosition over two thirds. With a duration of 0.3, the flip takes 0.1 s
            // and the icon settles at 0.3 s.
            if (!isShort)
            {
                float durationUnit = duration / 3;
                TweenScale.Begin(icon, durationUnit, REVERSE_SCALE_BASE * animationData.openScale);
                TweenPosition.Begin(icon, durationUnit * 2, animationData.openPosition);

                yield return new WaitForSeconds(durationUnit);

                TweenScale.Begin(icon, durationUnit * 2, SCALE_BASE * animationData.openScale);

            }
            else
            {
                // Short version: straight to open scale and position in 0.2 s.
                TweenScale.Begin(icon, 0.2f, SCALE_BASE * animationData.openScale);
                TweenPosition.Begin(icon, 0.2f, animationData.openPosition);
            }
        }

        /// <summary>
        /// 落下演出
        /// </summary>
        /// <param name="delay"></param>
        /// <returns></returns>
        public IEnumerator PlayDropAnimation(float delay, bool isPlaySound)
        {
            var timer = delay;
            while (timer > 0)
            {
                timer -= Time.deltaTime;
                yield return null;
            }

            if (isPlaySound)
            {
                Singleton<SoundManager>.I.Play(SoundManager.SE.dungeon_result_treasure, false, 0);
            }

            PlayTreasureBoxAnimationImpl("DROP");
        }

        void PlayTreasureBoxAnimationImpl(string clipName)
        {
            // Activates the box first because the outer Setup leaves it inactive; the clip is
            // played on its legacy Animation component.
            treasureBox.SetActive(true);
            treasureBox.animation.Play(clipName);
        }

        /// <summary>
        /// リザルト演出
        /// </summary>
        /// <param name="duration"></param>
        public void PlayResultIconAnimation(float duration)
        {

            icon.SetActive(true);
            TweenScale.Begin(icon, duration, SCALE_BASE * animationData.resultScale);
            TweenPosition.Begin(icon, duration, animationData.resultPosition);
        }

        /// <summary>
        /// Destroys the icon and box and drops all references; a repeated call only skips the
        /// objects that are already null.
        /// </summary>
        public void Clear()
        {
            if (icon != null)
            {
                GameObject.Destroy(icon);
                icon = null;
            }
            if (treasureBox != null)
            {
                GameObject.Destroy(treasureBox);
                treasureBox = null;
            }

            boxAsset = null;

            animationData = null;
        }

    }

    #endregion

    #region　実装するインターフェースメソッド

    /// <summary>
    /// Reports this animation kind as NORMAL.
    /// </summary>
    public UI_ResultGetSpBox.SP_BOX_TYPE GetType()
    {
        return UI_ResultGetSpBox.SP_BOX_TYPE.NORMAL;
    }

    /// <summary>
    /// Adds one entry per reward in a fixed order: cards, weapons, items, accessories, advanced job
    /// items, fragments, emblems, stamps and ornaments, then gold, crystal and aether when
    /// positive, then tickets. This order sets the box order and the pages. Only items, currencies
    /// and tickets pass a count; the rest use the default of -1.
    /// </summary>
    public IEnumerator AddListItemData(
        Object boxAsset,
        QuestCompleteModel.RewardInfo rewardInfo)
    {

        foreach (var getCard in rewardInfo.getCards)
        {
            AddListItemData(
                boxAsset,
                UI_PresentIcon.ToIconInfo(getCard));
        }

        foreach (var getWeapon in rewardInfo.getWeapons)
        {
            AddListItemData(
                boxAsset,
                UI_PresentIcon.ToIconInfo(getWeapon));
        }

        foreach (var getItem in rewardInfo.getItems)
        {
            AddListItemData(
                boxAsset,
                UI_PresentIcon.ToIconInfo(getItem),
                getItem.num);
        }

        foreach (var getAccessory in rewardInfo.getAccessories)
        {
            AddListItemData(
                boxAsset,
                UI_PresentIcon.ToIconInfo(getAccessory));
        }

        foreach (var getAdvJobItem in rewardInfo.getAdvancedJobItems)
        {
            AddListItemData(
                boxAsset,
                UI_PresentIcon.ToIconInfo(getAdvJobItem));
        }

        foreach (var getFragment in rewardInfo.getFragments)
        {
            AddListItemData(
                boxAsset,
                UI_PresentIcon.ToIconInfo(getFragment));
        }

        foreach (var getEmblem in rewardInfo.getEmblems)
        {
            AddListItemData(
                boxAsset,
                UI_PresentIcon.ToIconInfo(getEmblem));
        }

        foreach (var getStamp in rewardInfo.getStamps)
        {
            AddListItemData(
                boxAsset,
                UI_PresentIcon.ToIconInfo(getStamp));
        }

        foreach (var getOrnament in rewardInfo.getOrnaments)
        {
            // Ornaments need the building master loaded before their level-1 model id can be read,
            // which is why this method is a coroutine.
            yield return StartCoroutine(TownManager.LoadBuildingMaster(getOrnament.bId, this));
            var buildingMaster = Singleton<GlobalDataManager>.I.buildingMaster[getOrnament.bId];
            var buildingInfo = buildingMaster.cityBuildlingLevelMasterArr.Find(o => o.bLevel == 1);

            var iconInfo = UI_PresentIcon.CreateBuildingIconInfo();
            iconInfo.idString = buildingInfo.GetModelId(0);

            AddListItemData(boxAsset, iconInfo);
        }

        if (rewardInfo.getMoney > 0)
        {
            AddListItemData(boxAsset, UI_PresentIcon.CreateGoldIconInfo(), rewardInfo.getMoney);
        }
        if (rewardInfo.getCrystal > 0)
        {
            AddListItemData(boxAsset, UI_PresentIcon.CreateCrystalIconInfo(), rewardInfo.getCrystal);
        }
        if (rewardInfo.getAether > 0)
        {
            AddListItemData(boxAsset, UI_PresentIcon.CreateAetherIconInfo(), rewardInfo.getAether);
        }

        foreach (var getTicket in rewardInfo.getTicket)
        {
            AddListItemData(boxAsset, UI_PresentIcon.CreateTicketIconInfo(), getTicket.getNum);
        }

        yield break;
    }

    /// <summary>
    /// Creates a 650 by 650 UITexture icon 299 units above the icon root instead of a present icon,
    /// and switches the whole run to the short reveal.
    /// </summary>
    public void AddListTextureData(
        Object _boxAsset,
        Texture2D _texture,
        QuestCompleteModel.OtherRewardInfo _reward)
    {
        m_Icon.gameObject.SetActive(false);
        var obj = (GameObject)Object.Instantiate(new GameObject());
        obj.transform.parent = m_IconRoot;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition += new Vector3(0f, 299f, 0f);

        var uiTexture = obj.AddComponent<UITexture>();
        uiTexture.mainTexture = _texture;
        uiTexture.height = 650;
        uiTexture.width = 650;

        obj.SetActive(false);

        var animation = new TreasureBoxAnimation(_boxAsset, obj);
        animationList.Add(animation);

        isShortAnim = true;
    }


    public void AddListItemData(Object boxAsset, SpecialTreasurePresentInfo info)
    {
        var iconInfo = UI_PresentIcon.ToIconInfo(info.present);
        AddListItemData(boxAsset, iconInfo, info.present.Num);
    }

    private void AddListItemData(Object boxAsset, UI_PresentIcon.IconInfo info, int num = -1)
    {

        // Clones the template icon's parent container under m_IconRoot.
        var presentIconObject = (GameObject)Object.Instantiate(m_Icon.transform.parent.gameObject);
        presentIconObject.transform.parent = m_IconRoot;
        presentIconObject.transform.localScale = Vector3.one;
        presentIconObject.transform.localPosition = Vector3.zero;

        // The clone is active while the present is set because GetComponentInChildren skips
        // inactive objects and Init leaves the template container inactive; it is hidden again
        // until the open stage.
        presentIconObject.SetActive(true);
        var presentIcon = presentIconObject.GetComponentInChildren<UI_InfiniteRewardItem>();
        presentIcon.SetPresent(info, 0);
        presentIcon.SetNum(num);
        presentIconObject.SetActive(false);

        var animation = new TreasureBoxAnimation(boxAsset, presentIconObject);
        animationList.Add(animation);
    }

    public void Init()
    {
        // Hides the template container so that only its clones appear.
        m_Icon.transform.parent.gameObject.SetActive(false);
    }
    public void Open(System.Action onComplete = null)
    {
        StartCoroutine(StartTreasureBoxAnimation(onComplete));
    }

    #endregion

    public void Setup(int currentPage)
    {
        // Page slice: for 23 rewards, page 2 starts at 20 and takes min(10, 3) = 3 entries.
        // startIndex must not exceed the list length; HasNext tells callers whether the next page
        // exists.
        var startIndex = PAGE_NUM * currentPage;
        currentAnimationList = animationList.GetRange(startIndex,
            Mathf.Min(PAGE_NUM, animationList.Count - startIndex));

        // More than one box uses the multi root pose and the per-slot layout; a single box uses
        // the single pose and data.
        if (currentAnimationList.Count > 1)
        {
            m_TreasureRoot.transform.localPosition = TREASURE_ROOT_MULTI_POSITION;
            m_TreasureRoot.transform.localRotation = TREASURE_ROOT_MULTI_ROTATION;
            for (var i = 0; i < currentAnimationList.Count; i++)
            {
                currentAnimationList[i].Setup(m_IconAnimationMulti[i], false);
            }
        }
        else
        {
            m_TreasureRoot.transform.localPosition = TREASURE_ROOT_SINGLE_POSITION;
            m_TreasureRoot.transform.localRotation = TREASURE_ROOT_SINGLE_ROTATION;
            for (var i = 0; i < currentAnimationList.Count; i++)
            {
                currentAnimationList[i].Setup(m_IconAnimationSingle, true);
            }
        }

        for (int i = 0; i < currentAnimationList.Count; i++)
        {
            var animation = currentAnimationList[i];
            // Each box is parented to the tilted root, scaled by 300, put on the 3D UI layer and
            // left inactive until its drop.
            var trans = animation.treasureBox.transform;
            trans.parent = m_TreasureRoot.transform;
            trans.localScale = new Vector3(300, 300, 300);
            trans.localEulerAngles = Vector3.zero;
            trans.SetLayerInChildren(LayerMask.NameToLayer("WCAT_UI (3D)"));

            float x = 0;
            float z = 0;

            if (currentAnimationList.Count == 1)
            {
                x = 0;
                z = 0;
            }
            else if (TREASURE_POSITION_DATA.GetLength(0) > i
                && TREASURE_POSITION_DATA.GetLength(1) >= 2)
            {
                x = TREASURE_POSITION_DATA[i, 0];
                z = TREASURE_POSITION_DATA[i, 1];
            }
            else
            {
                // From index 5 the grid is used: x is 400 * (rowIndex - 1), and z rises by 450
                // every three boxes. Index 5 gives (-400, 900), 6 gives (400, 900), 7 gives (0,
                // 1350) and 9 gives (400, 1350).
                var rowIndex = i;
                if (rowIndex % 3 == 0)
                {
                    rowIndex = 2;
                }
                else if (rowIndex % 3 == 1)
                {
                    rowIndex = 1;
                }
                else if (rowIndex % 3 == 2)
                {
                    rowIndex = 0;
                }

                x = X_GRID * ((rowIndex) % 3 - 1);
                z = Z_GRID * ((int)((i - 1) / 3) + 1);
            }

            // Every box sits at y = -400 in root space; a single box sits at the root origin.
            trans.localPosition = new Vector3(x, Y_POSITION, z);
            trans.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// 開封演出を行うコルーチン
    /// </summary>
    /// <param name="onComplete"></param>
    /// <returns></returns>
    IEnumerator StartTreasureBoxAnimation(System.Action onComplete)
    {
        // Each stage returns how long it runs, and the coroutine waits that long before starting
        // the next stage.
        float waitSec = 0f;

        // 箱を下から落とす演出
        waitSec += PlayDropAnimationAll(0.5f);
        yield return new WaitForSeconds(waitSec);

        if (!isShortAnim)
        {
            waitSec = 0f;

            // The open stage uses 0.3 s per icon and up to 0.5 s of stagger; the returned 0.8 s
            // plus 0.5 s gives 1.3 s before the icons move to the result layout.
            waitSec += PlayOpenAnimationAll(duration: 0.3f, delay: 0.5f);

            //次の処理へ
            yield return new WaitForSeconds(waitSec + 0.5f);
            waitSec = 0f;

            // 結果を表示させる為に移動する演出
            waitSec += PlayResultAnimation(0.2f);

            //次の処理へ
            yield return new WaitForSeconds(waitSec);

        }
        else
        {
            // The short path starts the 0.2 s reveal and calls onComplete without waiting for it.
            PlayOpenShortAnimationAll();
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }


    float PlayResultAnimation(float duration)
    {
        // Only a multi-box page moves and tilts the root to the result pose; every icon still
        // moves to its own result position and scale.
        if (currentAnimationList.Count > 1)
        {
            TweenPosition.Begin(m_TreasureRoot, duration, TREASURE_ROOT_RESULT_POSITION);
            TweenRotation.Begin(m_TreasureRoot, duration, TREASURE_ROOT_RESULT_ROTATION);
        }

        for (var i = 0; i < currentAnimationList.Count; i++)
        {
            currentAnimationList[i].PlayResultIconAnimation(duration);
        }

        return duration;
    }


    float PlayOpenAnimationAll(float duration, float delay)
    {
        m_IconRoot.gameObject.SetActive(true);
        var completeWaitSec = 0f;

        for (var i = 0; i < currentAnimationList.Count; i++)
        {
            currentAnimationList[i].icon.SetActive(true);
            // Staggers the opening in reverse order: with four boxes and a delay of 0.5, the
            // delays are 0.375, 0.25, 0.125 and 0, so the last box opens first.
            float adjustedDelay = delay * (1.0f - (float)(i + 1) / currentAnimationList.Count);
            StartCoroutine(currentAnimationList[i].PlayOpenAnimation(duration, adjustedDelay, false));

            // Uses the largest possible delay rather than the actual one, so the result is
            // duration + delay once any box exists, and 0 for an empty page.
            completeWaitSec = Mathf.Max(completeWaitSec, duration + delay);
        }

        return completeWaitSec;
    }

    void PlayOpenShortAnimationAll()
    {
        m_IconRoot.gameObject.SetActive(true);

        for (int i = 0; i < currentAnimationList.Count; i++)
        {

            currentAnimationList[i].icon.SetActive(true);
            StartCoroutine(currentAnimationList[i].PlayOpenAnimation(0, 0, true));

        }

    }


    float PlayDropAnimationAll(float randomWaitSec)
    {
        // A lone box drops without a random delay.
        if (currentAnimationList.Count < 2)
        {
            randomWaitSec = 0;
        }

        var completeWaitSec = 0f;

        for (var i = 0; i < currentAnimationList.Count; i++)
        {
            // Random.value lies between 0 and 1, so each delay is between 0 and randomWaitSec.
            float delay = Random.value * randomWaitSec;
            StartCoroutine(currentAnimationList[i].PlayDropAnimation(delay, i % cullingSE == 0));

            var anim = currentAnimationList[i].treasureBox.animation;
            // The wait covers the latest finish: the DROP clip length plus that box's delay.
            completeWaitSec = Mathf.Max(completeWaitSec, anim.GetClip("DROP").length + delay);
        }

        return completeWaitSec;
    }

    public bool HasNext(int currentPage)
    {
        // True while rewards remain beyond this page: 23 rewards give true for page 1 (23 > 20)
        // and false for page 2 (23 > 30).
        return animationList.Count > PAGE_NUM * (currentPage + 1);
    }

    public void Clear()
    {
        // Only the current page is destroyed; animationList keeps its entries, so the page indices
        // used by later Setup calls still line up.
        foreach (var animation in currentAnimationList)
        {
            animation.Clear();
        }
        currentAnimationList.Clear();
    }
}
