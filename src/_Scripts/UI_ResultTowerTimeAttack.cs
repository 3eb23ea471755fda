/*
 * Plays the tower time-attack result screen as one scripted sequence. Init stores a quest-complete
 * result and turns its card, weapon and item rewards into display entries. Open then starts
 * OpenImp, which runs these steps in order: window slide-in, rest-time count, optional new-record
 * logo, floor, grade, reward title, gold, soul, the drop grid, the extra reward dialogs, a wait
 * for OK, a slide-out, and finally Close. Every step sets a local counter and waits until tween
 * completion callbacks bring it back to zero. A press on the background button calls skip and sets
 * auto_skip, and checkAutoSkip then completes the named tweens of each later step as soon as it
 * starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// タイムアタック リザルト ダイアログ
/// </summary>
public class UI_ResultTowerTimeAttack : UI_ResultGameTypeBase 
{

    #region Constants

    /// <summary>
    /// Red tint that OpenImp gives the gold or soul count label when the result reports that value
    /// as boosted.
    /// </summary>
    private Color m_BoostLabelColor = new Color( 1.0f, 0.27f, 0.43f, 1.0f );

    #endregion


    #region Variables

    // スキップのモード
    enum SkipMode
    {
        /// <summary>
        /// In Default mode, skip completes every running tween named "iTweenSkipOK".
        /// </summary>
        Default,
        /// <summary>
        /// In Drop mode, skip completes the pending "drop" tweens and stops the scroll tweens
        /// without completing them.
        /// </summary>
        Drop,
    };

    /// <summary>
    /// Read by skip. OpenImp switches it to Drop only while the reward grid is filling, then back
    /// to Default before the extra dialogs.
    /// </summary>
    private SkipMode skip_mode = SkipMode.Default; // スキップのモード

    /// <summary>
    /// Set by the background button. After that, every checkAutoSkip call completes the step that
    /// has just started, so the rest of the sequence fast-forwards. resetAutoSkip clears it only at
    /// the start of the animation.
    /// </summary>
    private bool auto_skip = false; // 自動スキップ

    /// <summary>
    /// Stored at the start of OpenImp and invoked by Close at the very end of the sequence.
    /// </summary>
    private System.Action   m_OnClose = null;                       // 閉じたら呼ばれるコールバック
    /// <summary>
    /// OpenImp spins on this after showing the OK button. startClose, called for "Button OK",
    /// clears it so the slide-out can run.
    /// </summary>
    private bool            wait_close = true;                      // 閉じるのを待つ

    /// <summary>
    /// Replaced wholesale by Init. Every step of OpenImp and the dialog coroutines reads its reward
    /// data from here, so Init must run before Open.
    /// </summary>
    private QuestCompleteModel.Param m_Result = new QuestCompleteModel.Param();

    /// <summary>
    /// Although serialized, Awake overwrites this with the child named "Anchor".
    /// </summary>
    [SerializeField]
    private GameObject m_WindowObj;         // 結果表示のルートオブジェ

    [SerializeField]
    private UIButton m_ButtonOK;          // OKボタン

    /// <summary>
    /// Panel that slides in and carries the rest-time label. It stays hidden until the window has
    /// finished sliding in.
    /// </summary>
    [SerializeField]
    private GameObject m_PlaceRestTime;     // 残り時間を置くロゴの
    [SerializeField]
    private UILabel m_LabelRestTime;

    /// <summary>
    /// Parent for the new-record logo, which is created and destroyed within the same step.
    /// </summary>
    [SerializeField]
    protected GameObject m_PlaceLogoNewRecord;

    [SerializeField]
    private GameObject m_PlaceFloor;

    [SerializeField]
    private GameObject m_PlaceFloorValue;

    [SerializeField]
    private UILabel m_LabelFloor;

    [SerializeField]
    private UILabel m_LabelFloorMax;

    /// <summary>
    /// Holds the logo created for the S-class grades. Any previous logo is destroyed before a new
    /// one is created, so at most one exists.
    /// </summary>
    private GameObject      m_LogoObjectGrade = null;              //時間短縮ロゴ
    /// <summary>
    /// Grade effect from EffectManager. It is replaced each time a grade is shown and released in
    /// OnDestroy.
    /// </summary>
    private EffectController effectGrade = null;

    /// <summary>
    /// Effect attached to the floor label. It is recreated during the floor step and released in
    /// OnDestroy.
    /// </summary>
    private EffectController effectFloorValue = null;

    private GameObject      m_LogoObjectAllClear = null;

    [SerializeField]
    private GameObject      m_PlaceGrade;       //ランクを表示する場所

    [SerializeField]
    private GameObject      m_PlaceLogoRootGrade;   //時間短縮ロゴの親

    /// <summary>
    /// Indexed directly by the grade's integer value for grades that are not S-class, so the list
    /// order must match those enum values.
    /// </summary>
    [SerializeField]
    private List<UITexture> m_TextureGrade;     //ランク表示

    /// <summary>
    /// Shown in the grade slot instead of a rank when allClear equals None.
    /// </summary>
    [SerializeField]
    private UISprite m_SpriteFaild;         //勝利できなかったときの表示

    [SerializeField]
    private GameObject m_PlaceReward;       // リワードを置く場所

    [SerializeField]
    private GameObject m_PlaceGold;       // 金を置く場所

    [SerializeField]
    private GameObject m_PlaceSoul;       // 経験値を置くロゴ

    /// <summary>
    /// Parent of the drop-item grid. It also carries the UIScrollView that OpenImp resets and
    /// moveScrollView moves.
    /// </summary>
    [SerializeField]
    private GameObject m_PlaceCard;       // カードを置く場所

    [SerializeField]
    private UILabel m_LabelRewardTitle;     // リワードのタイトルラベル

    [SerializeField]
    private UILabel m_LabelGoldAdd;

    [SerializeField]
    private UILabel m_LabelSoulAdd;

    /// <summary>
    /// Shown in place of the grid when there is nothing to drop.
    /// </summary>
    [SerializeField]
    private UILabel m_LabelCardNothing;     // アイテムがないことを表示するラベル

    [SerializeField]
    private GameObject m_PlaceLogoAllClear;		// 全クリした証ロゴ

    [SerializeField]
    private GameObject  m_PlaceLogoItemBoost;   // アイテムブーストロゴ

    //ドロップするまでの時間に影響する
    private int m_DropItemColNum = 8;
    /// <summary>
    /// With 8 columns the grid always has at least 3 rows, so at least 24 cells are built even with
    /// no rewards. ScrollAction also treats 3×8 = 24 as the number of cells visible before
    /// scrolling starts.
    /// </summary>
    private int m_DropItemRowNum = 3;
    /// <summary>
    /// Set by Open. OpenImp looks up each entry's texture in its results by the entry's
    /// texturePath, so those textures must already be loaded.
    /// </summary>
    private AssetsModel assets;
    /// <summary>
    /// Cell spacing is 80 units right per column and 80 units down per row. For example, row 2,
    /// column 3 sits at local (240, -160).
    /// </summary>
    private Vector3 m_DropItemMarginH = Vector3.right * 80;
    private Vector3 m_DropItemMarginV = Vector3.down * 80;

    /// <summary>
    /// Last absolute value applied by moveScrollView, so that tween values from 0 to 77 are turned
    /// into step deltas. It is reset to 0 before each scroll tween.
    /// </summary>
    private float m_StartScrollDiff = 0.0f;
    /// <summary>
    /// Filled by Init with cards first, then weapons, then items. Entry i is dropped into grid cell
    /// m_RewardItems[i], so this order is the display order.
    /// </summary>
    private List<UI_ResultDropItem.DropItemInfo> m_RewardItemInfos = new List<UI_ResultDropItem.DropItemInfo>();
    /// <summary>RewardItemInfos</summary>
    public  List<UI_ResultDropItem.DropItemInfo> RewardItemInfos { get { return m_RewardItemInfos; } }
    /// <summary>
    /// Grid cells built by OpenImp, which may build more cells than there are entries. The next
    /// Init destroys them.
    /// </summary>
    private List<UI_ResultDropItem> m_RewardItems = new List<UI_ResultDropItem>();

    #endregion

    #region Functions

    /// <summary>
    /// Looks up the "Anchor" child by name. If no such child exists, reading gameObject on the null
    /// result throws.
    /// </summary>
    public void Awake()
    {
        Transform transform = base.gameObject.transform;

        m_WindowObj = transform.FindChild("Anchor").gameObject;
    }

    /// <summary>
    /// Effects are released only while the EffectManager singleton is still valid, because both
    /// effects are owned through it.
    /// </summary>
    public void OnDestroy()
    {
        if (Singleton<EffectManager>.IsValid() == true)
        {
            if (effectFloorValue != null)
            {
                Singleton<EffectManager>.I.Destroy(effectFloorValue);
                effectFloorValue = null;
            }
            if (effectGrade != null)
            {
                Singleton<EffectManager>.I.Destroy(effectGrade);
                effectGrade = null;
            }
        }

        if (m_LogoObjectAllClear != null)
        {
            GameObject.Destroy(m_LogoObjectAllClear);
            m_LogoObjectAllClear = null;
        }
    }
    
    /// <summary>
    /// Animation clip that OpenImp plays on the new-record logo. It is protected so a subclass can
    /// pair it with an overridden PopLogoBestRecord.
    /// </summary>
    protected string m_BestRecordeAnimation = "Take 001";

    /// <summary>
    /// 初回ポップの最高記録ロゴ
    /// </summary>
    virtual protected GameObject PopLogoBestRecord()
    {
        // Plays the challenge jingle, then instantiates the logo prefab. The caller checks for
        // null before using the result.
        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Challenge,false );
        
        return (GameObject.Instantiate( Resources.Load("Logo/Prefabs/logo_Bestrecord") ) as GameObject );
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init( QuestCompleteModel.Param in_result )
    {
        // Replacing the result here is all that Open needs. Hiding the window and the OK button
        // keeps them invisible until the animation starts.
        m_Result = in_result;

        m_WindowObj.gameObject.SetActive(false);
        m_ButtonOK.gameObject.SetActive(false);


        // Clears the entries and destroys cells left by an earlier Open, so calling Init again
        // rebuilds everything from scratch. The card, weapon, item order that follows fixes the
        // drop order in the grid.
        m_RewardItemInfos.Clear();
        foreach (UI_ResultDropItem drop in m_RewardItems) {
            Destroy(drop.gameObject);
        }

        m_RewardItems.Clear();

        // カード
        SumupCard();
        
        // 武器
        SumupWeapon();
        
        // アイテム
        SumupItem();
    }

    /// <summary>
    /// 表示するアイテムをまとめる
    /// カード分
    /// </summary>
    private void SumupCard() {

        // Each card id becomes one entry with num 1. The card's icon path comes from the player's
        // stock card whose ucId matches. When no stock card matches, the path is left as
        // string.Empty.
        foreach (var card in m_Result.retRewards.towerAttackRewards.rewards.getCards) {
            var cardModel = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c => c.ucId == card);

            // Count() and First() each enumerate the Where query, so the stock list is scanned
            // twice for every card.
            var texturePath = cardModel.Count() <= 0 ? string.Empty : cardModel.First().GetImagePath(CardModel.Param.ImageKind.Icon);

            var info = new UI_ResultDropItem.DropItemInfo();
            info.texturePath = texturePath;
            info.num = 1;
            info.type = UI_ResultDropItem.DropItemInfo.Type.Card;
            m_RewardItemInfos.Add(info);
        }
    }

    /// <summary>
    /// 表示するアイテムをまとめる
    /// 武器分
    /// </summary>
    private void SumupWeapon() {

        // Weapons follow the same rule as cards, matching on uwId. The matched stock weapon is
        // also kept as weaponModelParam, and it is null when nothing matches.
        foreach (var weapon in m_Result.retRewards.towerAttackRewards.rewards.getWeapons) {
            var stockWeapon = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Where(w => w.uwId == weapon);

            var texturePath = stockWeapon.Count() <= 0 ? string.Empty : stockWeapon.First().GetImagePath();
            var model = stockWeapon.Count() <= 0 ? null : stockWeapon.First();

            var info = new UI_ResultDropItem.DropItemInfo();
            info.texturePath = texturePath;
            info.num = 1;
            info.type = UI_ResultDropItem.DropItemInfo.Type.Weapon;
            info.weaponModelParam = model;
            m_RewardItemInfos.Add(info);
        }
    }

    /// <summary>
    /// 表示するアイテムをまとめる
    /// アイテム分
    /// </summary>
    private void SumupItem() {
        
            // 個数をまとめたいので、リストにされたものをまとめてカウントを取る
            var groupedList = from i in m_Result.retRewards.towerAttackRewards.rewards.getItems
                              group i by i into g
                              select new { iId = g.Key, num = g.Count() };
            // {アイテムID+獲得数}。獲得数を配列の要素数に変換したもの。

            foreach( var g in groupedList)
            {
                // getItems lists one id per piece obtained, so grouping collapses repeated ids
                // into a count. For example, [5, 5, 7] gives (5, 2) and (7, 1). GroupBy keeps the
                // order in which each id first appears.
                var texturePath = ItemModel.GetImagePath( g.iId );
                
                var info = new UI_ResultDropItem.DropItemInfo();
                info.texturePath = texturePath;
                info.num = g.num;
                info.type = UI_ResultDropItem.DropItemInfo.Type.Item;
                m_RewardItemInfos.Add(info);
            }
    }

    /// <summary>
    /// Only stores the assets and starts the coroutine. Init must have been called first, because
    /// OpenImp reads m_Result and m_RewardItemInfos.
    /// </summary>
    public void Open(AssetsModel in_assets, System.Action onClose)
    {
        assets = in_assets;
        StartCoroutine(OpenImp(onClose));
    }

    /// <summary>
    /// 開く
    /// </summary>
    private IEnumerator OpenImp(System.Action onClose)
    {
        // Kept so that Close, run at the end of OpenImp, can invoke it.
        m_OnClose = onClose;

        // Counts the tweens still running in the current step. Each step sets it, starts tweens
        // whose oncomplete decrements it, then yields frames until it reaches 0.
        int para = 0;   // tweenパラメータ

        //--------------
        // 初期化
        //--------------

        m_WindowObj.gameObject.SetActive(false);
        // Every panel and label is hidden or blanked first, so each step can reveal its own part
        // in order.
        m_ButtonOK.gameObject.SetActive(false);

        // 残り時間非表示
        m_PlaceRestTime.gameObject.SetActive(false);

        // グレードの初期化
        m_PlaceFloor.gameObject.SetActive(false);
        m_LabelFloor.text = string.Empty;
        m_LabelFloorMax.text = string.Empty;
        m_PlaceGrade.gameObject.SetActive(false);
        for ( int i = 0; i < m_TextureGrade.Count; ++i )
        {
            UITexture texture = m_TextureGrade[i];
            texture.gameObject.SetActive(false);
        }
        m_SpriteFaild.gameObject.SetActive(false);

        // 各リワード初期化
        m_PlaceReward.gameObject.SetActive(false);
        m_PlaceSoul.gameObject.SetActive(false);
        m_PlaceGold.gameObject.SetActive(false);
        m_LabelRewardTitle.text = string.Empty;
        m_LabelGoldAdd.text = string.Empty;
        m_LabelSoulAdd.text = string.Empty;
        m_LabelCardNothing.gameObject.SetActive(false);
        m_PlaceLogoItemBoost.gameObject.SetActive(false);

        // アイテムブーストやシガール倍加の適用表示(赤)
        m_LabelGoldAdd.color = (m_Result.IsBoostedMoney()) ? m_BoostLabelColor : m_LabelGoldAdd.color;
        // Only boosted values are tinted. Otherwise the label keeps whatever color it already has.
        m_LabelSoulAdd.color = (m_Result.IsBoostedSoul()) ? m_BoostLabelColor : m_LabelSoulAdd.color;

        //--------------
        // ドロップ個所を作る
        //--------------
        // 読み込み済みテクスチャを読み込む
        foreach (UI_ResultDropItem.DropItemInfo info in m_RewardItemInfos)
        {
            // Attaches each entry's preloaded texture, keyed by the path that Init stored.
            info.texture = assets.results[info.texturePath].asset as Texture2D;
        }

        // まずドロップする場所を用意する
        Vector3 placePos = Vector3.zero;

        // The row count is the entry count divided by 8, rounded up, with a floor of 3 rows. For
        // example, 19 entries give 2 rows plus a remainder of 3, so 3 rows. 30 entries give 3 rows
        // plus a remainder of 6, so 4 rows and 32 cells. 0 entries still give 3 empty rows.
        int rowNum = m_RewardItemInfos.Count / m_DropItemColNum;
        if (m_RewardItemInfos.Count % m_DropItemColNum >= 1)
        {
            rowNum++;
        }
        rowNum = Mathf.Max(rowNum, m_DropItemRowNum);
        for (int row = 0; row < rowNum; ++row)
        {
            for (int col = 0; col < m_DropItemColNum; ++col)
            {
                //リソースUI_DropItemを生産しPlaceTransform配下に入れておく
                //generate
                GameObject obj = (GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_ResultDropItem")) as GameObject);
                // Scale and position are set after parenting so they are relative to the grid
                // parent.
                obj.transform.parent = m_PlaceCard.transform; 
                obj.transform.localScale = Vector3.one;
                // Places the cell at row × (0, -80) + col × (80, 0) from the grid origin.
                obj.transform.localPosition = m_DropItemMarginV * row + m_DropItemMarginH * col;
                UI_ResultDropItem dropItem = obj.GetComponent<UI_ResultDropItem>();
                m_RewardItems.Add(dropItem);
            }
        }

        // Called after every cell exists, so the scroll view measures the full grid and starts at
        // its origin.
        m_PlaceCard.GetComponent<UIScrollView>().ResetPosition();

        m_LabelCardNothing.gameObject.SetActive(false);

        //ブーストしている場合はロゴ
        if (m_Result.IsBoosted()) {

            // Chooses the boost logo. Item plus campaign boost uses the combined logo, campaign
            // boost alone uses the cooperation logo, and any other boosted case uses the
            // item-boost logo. The logo is placed now but stays hidden until after the grade step.
            string logoName = "Logo/Prefabs/logo_itemboost";

            if (m_Result.IsItemBoosted() && m_Result.IsCampaignBoosted())
            {
                logoName = "Logo/Prefabs/logo_itemkyoryokuboost";
            }
            else if (m_Result.IsCampaignBoosted())
            {
                logoName = "Logo/Prefabs/logo_kyoryokuboost";
            }

            // A missing prefab leaves no logo and does not stop the sequence.
            UnityEngine.Object resorce = Resources.Load(logoName);
            if (resorce != null)
            {
                LogoItemBoost logo = ((GameObject)GameObject.Instantiate(resorce)).GetComponent< LogoItemBoost>();
                logo.transform.parent = m_PlaceLogoItemBoost.transform;
                logo.transform.localPosition = Vector3.zero;
                logo.transform.localScale = Vector3.one;
            }
        }

        //--------------
        // 演出開始
        //--------------
        resetAutoSkip();
        // Clears any auto-skip from an earlier run and returns to Default mode before the first
        // step.
        setSkipMode( SkipMode.Default );
        para = 1;
        m_WindowObj.gameObject.SetActive(true);

        //--------------タイムアタック用

        Vector3 start_pos = m_WindowObj.transform.localPosition + Vector3.right * 1280;
        // The window tween is started without the "iTweenSkipOK" name, so skip cannot shorten it.
        // MoveFrom runs from 1280 units to the right back to the current position, and oncomplete
        // snaps the window to that end point.
        Vector3 end_pos = m_WindowObj.transform.localPosition;

        iTween.MoveFrom( this.gameObject, iTween.Hash(
            "position", start_pos,
            "time", 0.5f,
            "delay", 0.0f,
            "islocal", true,
            "easetype", iTween.EaseType.easeInSine,
            "oncomplete", (System.Action<Vector3>)( (Vector3 v) => {
                m_WindowObj.transform.localPosition = end_pos;
                para--;
            } )
        ) );

        // Waits until the slide-in's oncomplete has dropped the counter to 0.
        while( para > 0 )
            yield return new WaitForEndOfFrame();

        //--------------
        // 残りタイム表示
        //--------------

        m_PlaceRestTime.SetActive(true);
        m_LabelRestTime.text = string.Empty;

        // 動かし開始
        para = 1;

        // The panel slides in from 1280 units to the right over 0.25 s. Because it is named
        // "iTweenSkipOK", Default-mode skip can complete it.
        Vector3 rest_restimestart_pos = m_PlaceRestTime.transform.localPosition + Vector3.right * 1280;
        Vector3 rest_restimeend_pos = m_PlaceRestTime.transform.localPosition;
        // 動かし開始
        m_PlaceRestTime.gameObject.SetActive(true);
        iTween.MoveFrom( m_PlaceRestTime.gameObject, iTween.Hash(
            "name", "iTweenSkipOK",
            "position", rest_restimestart_pos,
            "time", 0.25f,
            "delay", 0.0f,
            "islocal", true,
            "easetype", iTween.EaseType.easeInSine,
            "oncomplete", (System.Action<Vector3>)( (Vector3 v) => {
                m_PlaceRestTime.transform.localPosition = rest_restimeend_pos;
                para--;
            } )
        ) );

        // The tween is started before auto-skip is checked, so an active auto-skip completes this
        // step immediately.
        yield return new WaitForEndOfFrame();
        checkAutoSkip();

        while (para > 0 )
            yield return new WaitForEndOfFrame();

        //--------------
        // 残りタイムダウン
        //--------------
        if ( m_Result.retRewards.towerAttackRewards.allClear != (int)TowerAttackModel.AllClear.None ) {
            
            // カウントダウン
            para = 1;
            // The rest time is treated as milliseconds and counted up from 0. This only happens
            // when the tower was cleared, that is, when allClear is not None.
            int restTime = m_Result.retRewards.towerAttackRewards.restTime;
            int countNum = 0;
            System.Action<float> onUpdateRestTime = ( float val ) => {
                // Plays the count sound on every second update call rather than every frame.
                countNum++;
                if( ( countNum % 2 ) == 0 )
                    Singleton<SoundManager>.I.Play( SoundManager.SE.count, false, 5.0f );

                float time = restTime * val;
                // Formats the time as mm:ss.cc. For example, 83450 ms gives min 1, sec 83 % 60 =
                // 23, and hundredths (int)(83.45 × 100) % 100 = 45, shown as "01:23.45".
                int min = (int)(time / 1000 / 60);
                int sec = (int)(time / 1000) % 60;
                int mil = (int)(time / 1000 * 100) % 100;
                m_LabelRestTime.text = string.Format("{0:D2}:{1:D2}.{2:D2}", min, sec, mil);
            };
            // A rest time of 0 or less gets a 0.01 s tween, so the step ends almost at once.
            iTween.ValueTo( this.gameObject, iTween.Hash(
                "name", "iTweenSkipOK",
                "from", 0,
                "to", 1,
                "time", restTime <= 0 ? (0.01f) : (1.0f),
                "onupdate", onUpdateRestTime,
                "oncomplete", (System.Action)( () => {
                    // oncomplete plays the gold sound and redraws the label with val 1.0, so the
                    // exact final time is what remains shown.
                    Singleton<SoundManager>.I.Play( SoundManager.SE.gold, false );

                    // 0.0を表示しないように修正
                    onUpdateRestTime(1.0f);

                    para--;
                } ) 
            ) );

            //カウント終わり
        }
        else {
            //0で終わりだったら * 非表示しかできない
            m_LabelRestTime.text = "-";
        }

        // When allClear is None, the label shows "-" and the counter stays 0, so the wait below
        // returns at once.
        yield return new WaitForEndOfFrame();
        checkAutoSkip();

        while (para > 0 )
            yield return new WaitForEndOfFrame();

        //--------------
        // 新記録ロゴ出現
        //--------------
        if ( m_Result.retRewards.towerAttackRewards.IsNewRecord == true ) {
            // The logo animation is waited on directly and carries no skip name, so this step
            // always plays in full. The logo is destroyed once the clip stops.
            GameObject logoObject = PopLogoBestRecord();
            if( null != logoObject ) {
                logoObject.transform.parent = m_PlaceLogoNewRecord.transform;
                logoObject.transform.localPosition = Vector3.zero;
                // Scaled 7× to fit the panel's local space.
                logoObject.transform.localScale = new Vector3( 7.0f, 7.0f, 7.0f );

                Animation logoDropAnim = logoObject.transform.GetComponentInChildren<Animation>();
                logoDropAnim.Play( m_BestRecordeAnimation );

                while( logoDropAnim.isPlaying == true ) {
                    yield return new WaitForEndOfFrame();
                }

                Destroy( logoObject );
            }
        }

        //--------------
        // フロア表示
        //--------------

        m_PlaceFloor.gameObject.SetActive(true);
        // In basement mode the floors get a "B" prefix. For example, clearFloor 12 and totalFloor
        // 30 give "B12" and "/B30". Otherwise they read "12" and "/30F".
        if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsTowerAttackBasementMode)
        {
            m_LabelFloor.text = "B" + m_Result.retRewards.towerAttackRewards.clearFloor.ToString();
            m_LabelFloorMax.text = "/B" + m_Result.retRewards.towerAttackRewards.totalFloor.ToString();
        }
        else
        {
            m_LabelFloor.text = m_Result.retRewards.towerAttackRewards.clearFloor.ToString();
            m_LabelFloorMax.text = "/" + m_Result.retRewards.towerAttackRewards.totalFloor.ToString() + "F";
        }

        // ある程度伸ばしておいてから小さくする
        para = 1;
        // The floor number starts at 5× scale and fades in over 0.15 s, then shrinks to 1× over
        // 0.25 s with a sound.
        m_PlaceFloorValue.transform.localScale = Vector3.one * 5.0f;
        iTween.ValueTo( this.gameObject, iTween.Hash(
            "from", 0.0f,
            "to", 1.0f,
            "time", 0.15f,
            "onupdate", (System.Action<float>)( ( float value ) => {
                // Only the alpha of the text and its outline changes. The RGB values are carried
                // over.
                m_LabelFloor.color = new Color( m_LabelFloor.color.r, m_LabelFloor.color.g, m_LabelFloor.color.b, value );
                m_LabelFloor.effectColor = new Color( m_LabelFloor.effectColor.r, m_LabelFloor.effectColor.g, m_LabelFloor.effectColor.b, value );
            } ),
            "oncomplete", (System.Action)( () => {
                m_LabelFloor.color = new Color( m_LabelFloor.color.r, m_LabelFloor.color.g, m_LabelFloor.color.b, 1.0f );
                m_LabelFloor.effectColor = new Color( m_LabelFloor.effectColor.r, m_LabelFloor.effectColor.g, m_LabelFloor.effectColor.b, 1.0f );
                para--;
            } )
        ) );

        yield return new WaitForEndOfFrame();
        checkAutoSkip();

        while (para > 0 )
            yield return new WaitForEndOfFrame();

        // 下まで落ちる
        para = 1;
        iTween.ScaleTo( m_PlaceFloorValue.gameObject, iTween.Hash(
            "scale", Vector3.one,
            "time", 0.25f, // 所要時間
            "islocal", true, // オブジェクトの挙動がlocalなのかworldなのか決める
            "easetype", iTween.EaseType.linear,
            "oncomplete", (System.Action<Vector3>)( (Vector3 v) => {
                Singleton<SoundManager>.I.Play( SoundManager.SE.bukigacha_open, false, 0.0f  );
                para--;
            } )
        ) );

        while (para > 0 )
            yield return new WaitForEndOfFrame();

        //ズレを戻す
        m_PlaceFloorValue.transform.localRotation = new Quaternion( 0.0f, 0.0f, 0.0f, 0.0f );

        //グレードの時間短縮ロゴ出現
        if (effectFloorValue != null)
        {
            Singleton<EffectManager>.I.Destroy(effectFloorValue);
            effectFloorValue = null;
        }
        // Any earlier floor effect is destroyed before a new one is created. It is then attached
        // to the floor label at local origin.
        effectFloorValue = Singleton<EffectManager>.I.Create(EffectManager.Effect.TimeAttackGrade);
        if (effectFloorValue != null)
        {
            effectFloorValue.Parent = m_LabelFloor.transform;
            effectFloorValue.LocalPosition = new Vector3(0.0f, 0.0f, 0.0f);
            effectFloorValue.LocalScale = Vector3.one;
        }

        // 少し揺らす
        para = 1;
        // A quick 1.1× to 1× bounce after the landing.
        m_PlaceFloorValue.transform.localScale = Vector3.one * 1.1f;
        iTween.ScaleTo( m_PlaceFloorValue.gameObject, iTween.Hash(
            "scale", Vector3.one,
            "time", 0.15f, // 所要時間
            "islocal", true, // オブジェクトの挙動がlocalなのかworldなのか決める
            "easetype", iTween.EaseType.linear,
            "oncomplete", (System.Action<Vector3>)( (Vector3 v) => {
                para--;
            } )
        ) );

        while (para > 0 )
            yield return new WaitForEndOfFrame();

        //--------------
        // グレード表示
        //--------------
        //グレード情報
        int grade = m_Result.retRewards.towerAttackRewards.timeAttackGrade;

        //見えるようにし位置を確保
        m_PlaceGrade.gameObject.SetActive(true);


        // IEnumeratorに入れる前にローカルに落とす
        Vector3 gradestart_pos = m_PlaceGrade.transform.localPosition + Vector3.right * 1280;
        // The grade panel slides in from 1280 units to the right. Its positions are captured
        // before the tween so the oncomplete lambda can restore the end position.
        Vector3 gradeendt_pos = m_PlaceGrade.transform.localPosition;

        // IEnumeratorに入れる前にローカルに落とす
        para = 1;
        iTween.MoveFrom(m_PlaceGrade.gameObject, iTween.Hash(
            "name", "iTweenSkipOK",
            "position", gradestart_pos,
            "time", 0.25f,
            "delay", 0.0f,
            "islocal", true,
            "easetype", iTween.EaseType.easeInSine,
            "oncomplete", (System.Action<Vector3>)( (Vector3 v) => {
                m_PlaceGrade.transform.localPosition = gradeendt_pos;
                para--;
            } )
        ));

        yield return new WaitForEndOfFrame();
        checkAutoSkip();

        while (para > 0 )
            yield return new WaitForEndOfFrame();

        //ボスフェニックスは勝利できない
        if (m_Result.retRewards.towerAttackRewards.allClear == (int)TowerAttackModel.AllClear.None)
        {
            //to_smallと個別
            m_SpriteFaild.gameObject.SetActive(true);
            // Failure branch. The failure sprite drops from 5× to 1× with a sound, gets the grade
            // effect, then bounces like a rank would.
            para = 1;
            m_SpriteFaild.transform.localScale = Vector3.one * 5.0f;
            iTween.ScaleTo( m_SpriteFaild.gameObject, iTween.Hash(
                "scale", Vector3.one,
                "time", 0.25f, // 所要時間
                "islocal", true, // オブジェクトの挙動がlocalなのかworldなのか決める
                "easetype", iTween.EaseType.linear,
                "oncomplete", (System.Action<Vector3>)( (Vector3 v) => {
                    Singleton<SoundManager>.I.Play(SoundManager.SE.bukigacha_open, false, 0.0f);
                    para--;
                } )
            ) );
            
            while (para > 0 )
                yield return new WaitForEndOfFrame();

            // 下まで落ちる

            //ランクの元と一緒に存在しない場合があるのでEffectComの置き場所を変える
            //グレードの時間短縮ロゴ出現
            if (effectGrade != null)
            {
                Singleton<EffectManager>.I.Destroy(effectGrade);
                effectGrade = null;
            }
            // Grade A gets its own effect, and every other grade gets the generic one. The effect
            // sits under m_PlaceLogoRootGrade, not on the sprite or texture.
            if (grade == (int)TowerAttackModel.TimeAttackGrade.A)
            {
                effectGrade = Singleton<EffectManager>.I.Create(EffectManager.Effect.TimeAttackGradeA);
            }
            else
            {
                effectGrade = Singleton<EffectManager>.I.Create(EffectManager.Effect.TimeAttackGrade);
            }
            if (effectGrade != null)
            {
                effectGrade.Parent = m_PlaceLogoRootGrade.transform;
                effectGrade.LocalPosition = Vector3.zero;
                effectGrade.LocalScale = Vector3.one;
            }

            // 少し揺らす
            para = 1;
            m_SpriteFaild.transform.localScale = Vector3.one * 1.1f;
            iTween.ScaleTo( m_SpriteFaild.gameObject, iTween.Hash(
                "scale", Vector3.one,
                "time", 0.15f, // 所要時間
                "islocal", true, // オブジェクトの挙動がlocalなのかworldなのか決める
                "easetype", iTween.EaseType.linear,
                "oncomplete", (System.Action<Vector3>)( (Vector3 v) => {
                    para--;
                } )
            ) );

            while (para > 0 )
                yield return new WaitForEndOfFrame();
        }
        else
        {
            // The four S-class grades use an animated logo prefab. Every other grade uses the
            // texture at index grade.
            if (grade == (int)TowerAttackModel.TimeAttackGrade.SsSsP ||
                grade == (int)TowerAttackModel.TimeAttackGrade.SsP ||
                grade == (int)TowerAttackModel.TimeAttackGrade.Ss ||
                grade == (int)TowerAttackModel.TimeAttackGrade.S)
            {
                // Destroys the logo from an earlier run so only one is shown.
                if (m_LogoObjectGrade != null)
                {
                    GameObject.Destroy(m_LogoObjectGrade);
                    m_LogoObjectGrade = null;
                }
                if (grade == (int)TowerAttackModel.TimeAttackGrade.SsSsP)
                {
                    Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Build_lvup,false );
                    m_LogoObjectGrade = (GameObject.Instantiate(Resources.Load("Logo/Prefabs/logo_sss")) as GameObject);
                }
                else if (grade == (int)TowerAttackModel.TimeAttackGrade.SsP)
                {
                    Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Build_lvup,false );
                    m_LogoObjectGrade = (GameObject.Instantiate(Resources.Load("Logo/Prefabs/logo_ssp")) as GameObject);
                }
                else if (grade == (int)TowerAttackModel.TimeAttackGrade.Ss)
                {
                    Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Build_lvup,false );
                    m_LogoObjectGrade = (GameObject.Instantiate(Resources.Load("Logo/Prefabs/logo_ss")) as GameObject);
                }
                else
                {
                    Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Build_lvup,false );
                    m_LogoObjectGrade = (GameObject.Instantiate(Resources.Load("Logo/Prefabs/logo_s")) as GameObject);
                }
                m_LogoObjectGrade.transform.parent = m_PlaceLogoRootGrade.transform;
                // Fixed placement of (-30, -165) at 6× scale inside the logo root.
                m_LogoObjectGrade.transform.localPosition = new Vector3(-30.0f, -165.0f, 0.0f);
                m_LogoObjectGrade.transform.localScale = new Vector3(6.0f, 6.0f, 6.0f);

                Animation logoDropAnim = m_LogoObjectGrade.transform.GetComponentInChildren<Animation>();
                // The coroutine waits until the clip stops playing, and this wait is not affected
                // by skip.
                logoDropAnim.Play("Take 001");
                while (logoDropAnim.isPlaying == true)
                    yield return new WaitForEndOfFrame();

                Singleton<SoundManager>.I.Play(SoundManager.SE.bukigacha_open, false, 0.0f );
            }
            else
            {
                //可視化、位置確保 * ランクの応じて処理を変える
                m_TextureGrade[grade].gameObject.SetActive(true);
                // Set to 2 because the scale tween and the rotate tween each decrement it once.
                para = 2;
                m_TextureGrade[grade].transform.localScale = Vector3.one * 5.0f;
                // Sets the quaternion components directly. RotateTo then turns the texture to
                // local z angle 0 while the scale shrinks from 5× to 1×.
                m_TextureGrade[grade].transform.localRotation = new Quaternion(0.0f, 0.0f, -90.0f, 0.0f);
                //こっちはスムーズ
                //ランク下
                iTween.ScaleTo( m_TextureGrade[grade].gameObject, iTween.Hash(
                    "scale", Vector3.one,
                    "time", 0.25f, // 所要時間
                    "islocal", true, // オブジェクトの挙動がlocalなのかworldなのか決める
                    "easetype", iTween.EaseType.linear,
                    "oncomplete", (System.Action<Vector3>)( (Vector3 v) => {
                        Singleton<SoundManager>.I.Play(SoundManager.SE.bukigacha_open, false, 0.0f );
                        para--;
                    } )
                ) );
                iTween.RotateTo( m_TextureGrade[grade].gameObject, iTween.Hash(
                    "z", 0.0f,
                    "islocal", true, // オブジェクトの挙動がlocalなのかworldなのか決める
                    "time", 0.25f, // 所要時間
                    "easetype", iTween.EaseType.linear,
                    "oncomplete", (System.Action<Vector3>)( (Vector3 v) => {
                        para--;
                    } )
                ) );

                while (para > 0 )
                    yield return new WaitForEndOfFrame();

                //ランクの元と一緒に存在しない場合があるのでEffectComの置き場所を変える
                //グレードの時間短縮ロゴ出現
                if (effectGrade != null)
                {
                    Singleton<EffectManager>.I.Destroy(effectGrade);
                    effectGrade = null;
                }
                if (grade == (int)TowerAttackModel.TimeAttackGrade.A)
                {
                    effectGrade = Singleton<EffectManager>.I.Create(EffectManager.Effect.TimeAttackGradeA);
                }
                else
                {
                    effectGrade = Singleton<EffectManager>.I.Create(EffectManager.Effect.TimeAttackGrade);
                }
                if (effectGrade != null)
                {
                    effectGrade.Parent = m_PlaceLogoRootGrade.transform;
                    effectGrade.LocalPosition = Vector3.zero;
                    effectGrade.LocalScale = Vector3.one;
                }

                // 少し揺らす
                para = 1;
                m_TextureGrade[grade].transform.localScale = Vector3.one * 1.1f;
                iTween.ScaleTo( m_TextureGrade[grade].gameObject, iTween.Hash(
                    "scale", Vector3.one,
                    "time", 0.15f, // 所要時間
                    "islocal", true, // オブジェクトの挙動がlocalなのかworldなのか決める
                    "easetype", iTween.EaseType.linear,
                    "oncomplete", (System.Action<Vector3>)( (Vector3 v) => {
                        para--;
                    } )
                ) );
                while (para > 0 )
                    yield return new WaitForEndOfFrame();

                m_TextureGrade[grade].transform.localRotation = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
            }

        } // allclear

        //ブーストを判定しロゴ表示
        if (m_Result.IsBoosted())
        {
            // The boost logo placed during setup becomes visible only after the grade has been
            // shown.
            m_PlaceLogoItemBoost.gameObject.SetActive(true);
        }

        //--------------
        // 獲得リワード見出し
        //--------------
        if ( !Singleton<InGameManager>.IsValid() || !Singleton<InGameManager>.I.IsTowerAttackBasementMode )
        {
            // The title is the cleared floor plus the localized reward-title message. For example,
            // 12 gives "12F…" in normal mode and "B12…" in basement mode, matching the floor
            // labels.
            m_LabelRewardTitle.text = m_Result.retRewards.towerAttackRewards.clearFloor.ToString() + "F" + Singleton<MessageManager>.I.GetMessage ( Message.Common_msg.TOWER_ATTACK_RESULT_REWARD_TITLE );
        }
        else
        {
            m_LabelRewardTitle.text = "B" + m_Result.retRewards.towerAttackRewards.clearFloor.ToString() + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWER_ATTACK_RESULT_REWARD_TITLE);
        }
        

        // 動き出し
        para = 1;
        m_PlaceReward.gameObject.SetActive(true);

        // ScaleFrom with x 0 makes the reward panel grow horizontally from nothing to its set
        // scale.
        iTween.ScaleFrom(m_PlaceReward.gameObject, iTween.Hash(
            "x", 0.0f,
            "time", 0.25f,
            "delay", 0.0f,
            "islocal", true,
            "easetype", iTween.EaseType.easeInSine,
            "oncomplete", (System.Action<Vector3>)( (Vector3 v) => {
                para--;
            } )
        ));

        while (para > 0 )
            yield return new WaitForEndOfFrame();

        //--------------
        // 金
        //--------------

        // 位置の確保だけ先に行う
        para = 1;
        Vector3 goldstart_pos = m_PlaceGold.transform.localPosition;
        // Despite the names, goldend_pos is the offscreen point 1280 units to the right. MoveFrom
        // slides in from there, and oncomplete restores the original position.
        Vector3 goldend_pos = m_PlaceGold.transform.localPosition + Vector3.right * 1280;
        m_PlaceGold.gameObject.SetActive(true);
        // 動かし開始
        iTween.MoveFrom( m_PlaceGold.gameObject, iTween.Hash(
            "name", "iTweenSkipOK",
            "position", goldend_pos,
            "time", 0.25f,
            "delay", 0.0f,
            "islocal", true,
            "easetype", iTween.EaseType.easeInSine,
            "oncomplete", (System.Action<Vector3>)( (Vector3 v) => {
                m_PlaceGold.transform.localPosition = goldstart_pos;
                para--;
            } )
        ) );

        yield return new WaitForEndOfFrame();
        checkAutoSkip();

        while (para > 0 )
            yield return new WaitForEndOfFrame();

        // カウントアップ演出
        para = 1;

        // The gain is after minus before. For example, 1200 → 3450 gives 2250, which is shown as
        // 1125 at val 0.5 and as "2,250" at the end with the "#,0" group-separator format.
        int goldAdd = m_Result.userStatus.after.gold - m_Result.userStatus.before.gold;
        int goldCountNum = 0;
        System.Action<float> onUpdateGold = ( float val ) => {
            goldCountNum++;
            if( ( goldCountNum % 2 ) == 0 )
                Singleton<SoundManager>.I.Play( SoundManager.SE.count, false, 5.0f );

            float tGold = goldAdd * val;
            m_LabelGoldAdd.text = tGold.ToString("#,0");
        };
        iTween.ValueTo( this.gameObject, iTween.Hash(
            "name", "iTweenSkipOK",
            "from", 0,
            "to", 1,
            "time", goldAdd <= 0 ? (0.01f) : (1.0f),
            "onupdate", onUpdateGold,
            "oncomplete", (System.Action)( () => {
                onUpdateGold(1.0f);

                para--;
            } ) 
        ) );

        yield return new WaitForEndOfFrame();
        checkAutoSkip();

        while (para > 0 )
            yield return new WaitForEndOfFrame();

        //--------------
        // 経験値
        //--------------
        para = 1;

        Vector3 soulstart_pos = m_PlaceSoul.transform.localPosition;
        Vector3 soulend_pos = m_PlaceSoul.transform.localPosition + Vector3.right * 1280;

        m_PlaceSoul.gameObject.SetActive(true);

        // 最終座標に動かす
        iTween.MoveFrom( m_PlaceSoul.gameObject, iTween.Hash(
            "name", "iTweenSkipOK",
            "position", soulend_pos,
            "time", 0.25f,
            "delay", 0.0f,
            "islocal", true,
            "easetype", iTween.EaseType.easeInSine,
            "oncomplete", (System.Action<Vector3>)( (Vector3 v) => {
                m_PlaceSoul.transform.localPosition = soulstart_pos;
                para--;
            } )
        ) );

        yield return new WaitForEndOfFrame();
        checkAutoSkip();

        while (para > 0 )
            yield return new WaitForEndOfFrame();

        // カウントアップ演出
        para = 1;

        // The soul gain uses the same count-up as gold. A gain of 0 or less gets a 0.01 s tween,
        // and oncomplete writes the final value.
        int soulAdd = m_Result.userStatus.after.soul - m_Result.userStatus.before.soul;
        int soulCountNum = 0;
        System.Action<float> onUpdateSoul = ( float val ) => {
            ++soulCountNum;
            if( ( soulCountNum % 2 ) == 0 )
                Singleton<SoundManager>.I.Play( SoundManager.SE.count, false, 5.0f );

            float tSoul = soulAdd * val;
            m_LabelSoulAdd.text = tSoul.ToString("#,0");
        };
        iTween.ValueTo( this.gameObject, iTween.Hash(
            "name", "iTweenSkipOK",
            "from", 0,
            "to", 1,
            "time", soulAdd <= 0 ? (0.01f) : (1.0f),
            "onupdate", onUpdateSoul,
            "oncomplete", (System.Action)( () => {
                onUpdateSoul(1.0f);

                para--;
            } )
        ) );

        yield return new WaitForEndOfFrame();
        checkAutoSkip();

        while (para > 0 )
            yield return new WaitForEndOfFrame();

        //--------------
        // 入手アイテム一覧
        //--------------
        setSkipMode( SkipMode.Drop );
        // In this step the counter is released only by the "drop_after" tween, or directly when
        // there are no entries.
        para = 1;

        // Incremented once for every scheduled drop before any of them fires. Each drop decrements
        // it, so it reaches 0 only on the last drop. That last drop starts a 0.25 s "drop_after"
        // tween that plays the item-get jingle and releases the counter.
        int itemDropCountNum = 0;

        // Schedules one cell. After its delay it opens the cell with its entry and plays a sound.
        System.Action<int, UI_ResultDropItem, UI_ResultDropItem.DropItemInfo> DropAction = (frameIndex, uiDropItem, dropItemInfo) =>
        {
            itemDropCountNum++;

            // Cells fire 0.1 s apart. Cell i completes after a 0.1 × i delay plus a 0.1 s run, so
            // cell 5 opens at about 0.6 s.
            float WaitTime = 0.1f;

            System.Action _OnDrop = () =>
            {
                uiDropItem.Open(dropItemInfo);
                Singleton<SoundManager>.I.Play( SoundManager.SE.count, false, -5.0f );

                // Pre-decrement, so the follow-up tween starts only on the drop that brings the
                // pending count to zero.
                if( --itemDropCountNum <= 0 ) {
                    iTween.ValueTo( this.gameObject, iTween.Hash(
                        "name", "drop_after",
                        "from", 0,
                        "to", 1,
                        "time", 0.25f,
                        "onupdate", "",
                        "oncomplete", (System.Action)( () => {
                            Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Result_itemget,false );

                            para--;
                        } )
                    ) );
                }
            };
            // Named "drop" so Drop-mode skip completes it, which opens the cell at once.
            iTween.ValueTo( this.gameObject, iTween.Hash(
                "name", "drop",
                "from", 0,
                "to", 1,
                "time", WaitTime,
                "delay", WaitTime * frameIndex,
                "onupdate", "",
                "oncomplete", _OnDrop
            ) );

            System.Action _CompleteAction = () =>
            {
                enableColliderPlaceCard();
            };

            // The last entry also schedules a "drop" tween timed like its drop. That tween enables
            // the cell colliders, and skip completes it together with the drops.
            if( Mathf.Min( m_RewardItemInfos.Count, m_RewardItems.Count ) == frameIndex + 1 )
            {
                iTween.ValueTo( this.gameObject, iTween.Hash(
                    "name", "drop",
                    "from", 0,
                    "to", 1,
                    "time", WaitTime,
                    "delay", WaitTime * frameIndex,
                    "onupdate", "",
                    "oncomplete", _CompleteAction
                ) );
            }
        };

        // ドロップした時のコールバック。スクロールさせる
        System.Action<int> ScrollAction = (frameIndex) =>
        {
            // Scrolling starts once more cells drop than the 24 that are visible. The first scroll
            // comes after 24 × 0.1 = 2.4 s, and each later scroll follows 8 × 0.1 = 0.8 s after
            // the previous one. Each scroll moves 77 units.
            float WaitTime = 0.1f;
            int viewNumMax = m_DropItemRowNum * m_DropItemColNum;
            int curNum = 0;
            int scrollNum = 0;
            float waitTimeBeforeScroll = WaitTime * viewNumMax;
            float scrollWaitTime = WaitTime * m_DropItemColNum;
            float scrollVal = 77f;
            if (viewNumMax <= frameIndex)
            {
                curNum = frameIndex - viewNumMax;
                scrollNum = curNum / m_DropItemColNum;
            }
            System.Action _OnDrop = () =>
            {
                // Zeroing the applied value lets moveScrollView start each 77-unit scroll from 0.
                // Any scroll still running is completed first so no distance is lost.
                m_StartScrollDiff = 0.0f;

                // ドロップしたので、1回スクロール（行にしておく）
                if (iTween.IsRunningByName(this.gameObject, "drop_scrollViewMove"))
                {
                    iTween.StopAndCompleteByName(this.gameObject, "drop_scrollViewMove");
                }
                // The string "moveScrollView" makes iTween call that method on this object with
                // each value, which is why the method is public.
                iTween.ValueTo(this.gameObject, iTween.Hash(
                     "name", "drop_scrollViewMove",
                     "from", 0f,
                     "to", scrollVal,
                     "time", 0.3f,
                     "onupdate", "moveScrollView"
                 ));
            };
            
            if (viewNumMax < frameIndex)
            {
                // Schedules scrollNum + 1 scrolls. For example, 40 entries give curNum 16 and
                // scrollNum 2, so three scrolls at about 2.5, 3.3 and 4.1 s. With exactly 24
                // entries no scroll is scheduled.
                for (int i = 0; i <= scrollNum; i++)
                {
                     iTween.ValueTo(this.gameObject, iTween.Hash(
                     "name", "drop_scrollView",
                     "from", 0,
                     "to", 1,
                    "time", WaitTime,
                    "delay", waitTimeBeforeScroll + i * scrollWaitTime ,
                    "onupdate", "",
                    "oncomplete", _OnDrop
                    ));
                }
             }
        };

        //スピード決定
        int dropSpeedGrade = m_Result.retRewards.towerAttackRewards.grade;
        foreach (UI_ResultDropItem uiDropItem in m_RewardItems)
        {
            // Every cell receives the result's grade value before any drop is scheduled.
            uiDropItem.SetTimeAttackGrade(dropSpeedGrade);
        }

        // Because rows are rounded up, there are at least as many cells as entries, so this is
        // normally the entry count.
        int frameNum = Mathf.Min(m_RewardItemInfos.Count, m_RewardItems.Count);
        for (int frameIndex = 0; frameIndex < frameNum; ++frameIndex)
        {
            DropAction(frameIndex, m_RewardItems[frameIndex], m_RewardItemInfos[frameIndex]);
        }
        
        ScrollAction(frameNum);

        // With no entries nothing was scheduled. The grid is hidden, the "nothing" label is shown,
        // and the counter is released directly.
        if( itemDropCountNum <= 0 )
        {
            m_PlaceCard.gameObject.SetActive(false);
            m_LabelCardNothing.gameObject.SetActive(true);
            para--;
        }

        yield return new WaitForEndOfFrame();
        checkAutoSkip();

        while( para > 0 )
            yield return new WaitForEndOfFrame();

        // Default mode is restored so the background button no longer targets drop tweens.
        setSkipMode( SkipMode.Default );
        // The reward dialogs run one after another, each waiting until it is closed: ornaments,
        // then accessories, then extra boards, then stamps.
        yield return StartCoroutine( ShowOrnamentDialog() );
        yield return StartCoroutine( ShowAccessoryDialog() );
        yield return StartCoroutine( ShowExSoulBoardDialog() );
        yield return StartCoroutine( ShowGetStampDialog() );

        // OKボタンの表示
        wait_close = true;
        // From here, only "Button OK" going through OnButton and startClose lets the sequence
        // continue.
        m_ButtonOK.gameObject.SetActive(true);
        while (wait_close)
        {
            yield return new WaitForEndOfFrame();
        }

        // OKの破棄
        m_ButtonOK.gameObject.SetActive(false);

        //--------------
        // 終了演出
        //--------------
        para = 1;
        // The window slides 1280 units to the left over 0.25 s. This tween has no skip name.
        Vector3 dest = this.m_WindowObj.gameObject.transform.localPosition - Vector3.right * 1280;
        iTween.MoveTo(m_WindowObj.gameObject, iTween.Hash(
            "position", dest,
            "time", 0.25f,
            "delay", 0.0f,
            "islocal", true,
            "easetype", iTween.EaseType.easeInSine,
            "oncomplete", (System.Action<Vector3>)( (Vector3 v) => {
                para--;
            } )
        ));

        while (para > 0 )
            yield return new WaitForEndOfFrame();

        //--------------
        // 幕が下がったら基本はバトルシーンに戻る
        //--------------
        Close();
    }

    /// <summary>
    /// ドロップ一覧のスクロールビューを動かす
    /// </summary>
    public void moveScrollView(float moveVal)
    {
        // Turns the tween's absolute value into a delta. For example, values 0, 30, 77 move the
        // view by 0, then 30, then 47.
        float diff = moveVal - m_StartScrollDiff;
        m_StartScrollDiff += diff;
        m_PlaceCard.GetComponent<UIScrollView>().MoveRelative(new Vector3(0.0f, diff, 0.0f));
    }

    /// <summary>
    /// placeCardの当たり判定を有効化
    /// </summary>
    public void enableColliderPlaceCard()
    {
        foreach (UI_ResultDropItem uiDropItem in m_RewardItems)
        {
            // Enables the BoxCollider on the "ItemBG(TimeAttack)" child of every cell, including
            // cells with no entry. Each cell must have that child.
            uiDropItem.transform.FindChild("ItemBG(TimeAttack)").gameObject.GetComponent<BoxCollider>().enabled = true;
        }
    }

    /// <summary>
    /// 装飾品を獲得した際のダイアログを表示するエフェクト
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowOrnamentDialog()
    {
        // An empty or null list skips the dialog. Otherwise the building master is loaded first,
        // because the messages read buildingMaster.
        var getOrnaments = m_Result.retRewards.towerAttackRewards.rewards.getOrnaments;
        if (getOrnaments == null || getOrnaments.Count == 0)
        {
            yield break;
        }

        yield return StartCoroutine(TownManager.LoadBuildingMaster(getOrnaments, this));

        var messageInfos = new List<UI_ResultOpenBuildingListItem.OpenBuildingInfo>();

        foreach (var buildingId in getOrnaments)
        {
            var building = Singleton<GlobalDataManager>.I.buildingMaster[buildingId];
            // The model id comes from the building's level-1 entry.
            var buildingInfo = building.cityBuildlingLevelMasterArr.Find(o => o.bLevel == 1);
            var minfo = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();

            minfo.message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_NEW_KEEP_ORNAMENT), building.name);
            minfo.modelId = buildingInfo.GetModelId(0);

            messageInfos.Add(minfo);
        }

        bool bClosed = false;
        GameObject dialogObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_ResultOpenBuildingDialog")) as GameObject;
        UI_ResultOpenBuildingDialog dialog = dialogObj.GetComponent<UI_ResultOpenBuildingDialog>();
        dialog.transform.parent = this.transform;
        dialog.transform.localPosition = Vector3.zero;
        dialog.transform.localScale = Vector3.one;
        // A single dialog lists every ornament. Its close callback sets the flag this coroutine
        // polls, and the dialog is moved to the "SystemGUI" layer.
        dialog.Open(messageInfos, () => { bClosed = true; });
        Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");

        while (bClosed == false)
        {
            yield return new WaitForEndOfFrame();
        }

        // Destroyed only after the player closes it.
        MonoBehaviour.Destroy(dialogObj);
    }

    /// <summary>
    /// アクセサリを獲得した際のダイアログを表示するエフェクト
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowAccessoryDialog()
    {
        // Each accessory id is matched against the player's stock by uaId. Ids with no match are
        // skipped silently, and each match gets its own dialog.
        var getAccessories = m_Result.retRewards.towerAttackRewards.rewards.getAccessories;
        if (getAccessories == null || getAccessories.Count == 0)
        {
            yield break;
        }

        foreach (var name in getAccessories)
        {
            AccessoryModel.Param accessory = null;
            foreach (var temp in Singleton<GlobalDataManager>.I.m_Player.stockAccessories)
            {
                if (temp.uaId == name)
                {
                    accessory = temp;
                    break;
                }
            }
            if (accessory == null)
            {
                continue;
            }

            bool bClosed = false;
            GameObject dialogObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_ResultAccessoryDialog")) as GameObject;
            UI_ResultAccessoryDialog dialog = dialogObj.GetComponent<UI_ResultAccessoryDialog>();
            dialog.transform.parent = this.transform;
            dialog.transform.localPosition = Vector3.zero;
            dialog.transform.localScale = Vector3.one;
            dialog.Open(accessory, () => { bClosed = true; });
            Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");
        
            while (bClosed == false)
            {
                yield return new WaitForEndOfFrame();
            }
        
            MonoBehaviour.Destroy(dialogObj);
            // Waits one frame between consecutive dialogs.
            yield return 0;
        }
    }

    /// <summary>
    /// エクストラボードを獲得した際のダイアログを表示するエフェクト
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowExSoulBoardDialog()
    {
        // Extra board fragments follow the same pattern, matched by ufId, with one dialog per
        // matched fragment.
        var getFragments = m_Result.retRewards.towerAttackRewards.rewards.getFragments;
        if (getFragments == null || getFragments.Count == 0)
        {
            yield break;
        }
        
        foreach (var name in getFragments)
        {
            ExBoardModel.Param exboard = null;
            foreach (var temp in Singleton<GlobalDataManager>.I.m_Player.stockFragments)
            {        
                if (temp.ufId == name)
                {
                    exboard = temp;
                    break;
                }
            }
            if (exboard == null)
            {
                continue;
            }

            bool bClosed = false;
            GameObject dialogObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_ResultExSoulBoardDialog")) as GameObject;
            UI_ResultExSoulBoardDialog dialog = dialogObj.GetComponent<UI_ResultExSoulBoardDialog>();
            dialog.transform.parent = this.transform;
            dialog.transform.localPosition = Vector3.zero;
            dialog.transform.localScale = Vector3.one;
            dialog.Open(exboard, () => { bClosed = true; });
            Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");
            
            while (bClosed == false)
            {
                yield return new WaitForEndOfFrame();
            }
            
            MonoBehaviour.Destroy(dialogObj);
            yield return 0;
        }
    }

    /// <summary>
    /// オマケスタンプの獲得ダイアログを表示するエフェクト
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowGetStampDialog()
    {
        // Stamps come from questRewards, which may be null, unlike the tower rewards used above.
        if (m_Result.retRewards.questRewards == null)
        {
            yield break;
        }

        var getStamps = m_Result.retRewards.questRewards.getStamps;
        if (getStamps == null || getStamps.Count == 0)
        {
            yield break;
        }
        yield return StartCoroutine(ShowGetStamp(getStamps));
    }

    /// <summary>
    /// 終わる
    /// </summary>
    private void startClose()
    {
        // Releases the OK wait loop in OpenImp.
        wait_close = false;
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void Close()
    {
        // Only invokes the callback. It does not hide or destroy this dialog.
        if (m_OnClose != null)
        {
            m_OnClose();
        }
    }

    /// <summary>
    /// 自動スキップする
    /// </summary>
    private void checkAutoSkip()
    {
        // Called after each skippable step starts, so an active auto-skip completes it
        // immediately.
        if ( auto_skip == true ) {
            skip();
        }
    }

    /// <summary>
    /// 自動スキップをしないように解除
    /// </summary>
    private void resetAutoSkip()
    {
        auto_skip = false;
    }

    /// <summary>
    /// スキップモードの変更
    /// </summary>
    private void setSkipMode( SkipMode in_mode )
    {
        skip_mode = in_mode;
    }

    /// <summary>
    /// スキップを実行する
    /// </summary>
    private void skip()
    {
        switch ( skip_mode )
        {
        case SkipMode.Drop:
            // Completing the drops opens every remaining cell and brings the pending count to
            // zero, which starts the jingle tween. The scroll tweens are only stopped, so no
            // further scrolling happens.
            iTween.StopAndCompleteByName( this.gameObject, "drop" );
            //無くして終わらせる
            iTween.StopByName(this.gameObject, "drop_scrollView");
            iTween.StopByName(this.gameObject, "drop_scrollViewMove");
            break;
        default:
            iTween.StopAndCompleteByName( this.gameObject, "iTweenSkipOK" );
            break;
        }
    }

    /// <summary>
    /// ボタン押された時
    /// </summary>
    /// <param name="buttonObj"></param>
    private void OnButton(GameObject buttonObj) 
    {
        // Buttons are told apart by GameObject name, so these names must match the prefab
        // hierarchy.
        switch (buttonObj.name)
        {
        case "Button (BG)":
            // Skips the current step and keeps auto-skip on for every later step of this run.
            auto_skip = true;
            skip();
            break;
        case "Button OK":
            startClose();
            break;
        default:
            break;
        }
    }
    #endregion
}
