/*
 * Drives the in-game rune drive UI. A home node shows the equipped rune and its energy gauge. Rune
 * nodes open while the home is pressed. The background and press collider are mirrored to the
 * minimap icon side. Init loads the atlas and prepares sprites, charge animations, nodes and the
 * font. It then initializes rune drive on each user player and binds the first player's controller
 * through Setup. Setup registers empty, filled and refresh callbacks on the RuneDriveController
 * and copies its rune params into the nodes. On release, the nearest node in a scaled viewport
 * space decides whether a rune is equipped or removed through the controller.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_InGameRuneDrive : MonoBehaviour
{
    public const string PREFAB_PATH = "InGame/RuneDrive/UI_InGameRuneDrive.prefab";
    private const string RUNE_DRIVE_ATLAS_PATH = "InGame/RuneDrive/InGameRuneDriveAtlas.prefab";
    public const string TEXTURES_DIRECTORY_PATH = "InGame/RuneDrive/Textures";
    public const string TEXTURES_EXTENSION = ".png";
    public const string SPRITE_NAME_BLANK = "rune_base_02";
    public const string SPRITE_NAME_RUNE_MARK = "rune_mark";
    public const string SPRITE_NAME_FRAME = "rune_base_03";
    public const string SPRITE_NAME_GAUGE = "rune_cristal_0001";
    private const string SPRITE_NAME_HOME_BG = "rune_base_01";
    private const int EFFECT_SET_UI = 15248;
    private const int EFFECT_SET_PLAYER = 15249;
    private const string SE_POWER_START = "dl_rune_set01";
    private const string SE_FULL_CHARGED = "dl_rune_set02";

    private RuneDriveController runeDriveController;

    [SerializeField]
    private UISprite m_BgImg;

    [SerializeField]
    private UI_InGameRuneDriveNode m_HomeNode;

    [SerializeField]
    private UI_InGameRuneDriveNode[] m_RuneNodeList;

    [SerializeField]
    private UI_InGameRuneDriveNode.NodestyleInfo[] m_RuneStyleInfo;

    [SerializeField]
    private GameObject[] m_PuniconSpriteArray;

    /// <summary>
    /// Found lazily by GetPressCollider. On first resolution its center is saved into
    /// m_DefTouchColliderCenter as the unmirrored base.
    /// </summary>
    private UnityEngine.BoxCollider m_PressCollider;
    private bool m_IsTouching = false;
    private UnityEngine.Vector3 m_DefTouchColliderCenter;
    /// <summary>
    /// m_BaseLocalPos and m_BaseLocalScale are captured once, the first time UpdateSidePostion
    /// runs, guarded by m_SavedInitBgPos. Mirroring therefore always starts from the original
    /// values.
    /// </summary>
    private UnityEngine.Vector3 m_BaseLocalPos;
    private UnityEngine.Vector3 m_BaseLocalScale;
    /// <summary>
    /// The last side given to OnChangeMiniMapIconSide. Init reapplies it to the rune nodes.
    /// </summary>
    private bool m_IsLeft = false;
    private bool m_SavedInitBgPos = false;

    private UI_InGameRuneDriveFont m_RuneDriveFont;

    /// <summary>
    /// Filled with one animation per non-null punicon object. Init pairs entry i with
    /// m_RuneNodeList[i], so this list needs at least as many entries as there are rune nodes.
    /// </summary>
    private List<UISpriteAnimation> m_ChargeAnims = new List<UISpriteAnimation>(3);

    private UnityEngine.BoxCollider PressCollider { get { return GetPressCollider(); } }

    /// <summary>
    /// タッチ中であるかどうか
    /// </summary>
    public bool IsTouching { get { return m_IsTouching; } }
    /// <summary>
    /// Falls back to 0 when no controller is bound, so the home gauge shows empty.
    /// </summary>
    private float EnergyRemainPer { get { return runeDriveController == null ? 0.0f : runeDriveController.EnergyRemainPer; } }

    /// <summary>
    /// スプライトにアトラスをセットして、アトラスから表示するスプライトを指定
    /// </summary>
    private void SetAtlasSprite(UISprite sprite, UIAtlas uiAtlas, string sprName)
    {
        if (sprite == null) { return; }
        sprite.atlas = uiAtlas;
        sprite.spriteName = sprName;
    }
	
	/// <summary>
	/// While control is not allowed, Close(false) repeats every frame and keeps clearing
	/// m_IsTouching, so a later release is ignored.
	/// </summary>
	private void Update ()
    {
        if (!CanControllUI())
        {
            Close(false);
        }

        if (runeDriveController != null)
        {
            runeDriveController.TryUpdateTimer();
        }
    }

    /// <summary>
    /// Registered with the controller in Setup as its refresh callback, and also called after each
    /// equip or removal. It refreshes every node icon plus the home gauge and icon.
    /// </summary>
    private void UpdateRuneDriveNodes()
    {
        for (int i = 0; i < m_RuneNodeList.Length; i++)
        {
            m_RuneNodeList[i].UpdateIconSprite();
        }
        if (m_HomeNode != null)
        {
            m_HomeNode.UpdateGauge(EnergyRemainPer);
            m_HomeNode.UpdateIconSprite();
        }
    }

    /// <summary>
    /// HomeNodeの初期化・RuneNodeの初期化・BGの初期化を行う。
    /// 最後にRuneDriveControllerがあればRuneDriveを終了させておく。
    /// </summary>
    public void Init(Player firstPlayer)
    {
        // Hidden first. Only Setup with a non-null controller shows the UI again.
        SetEnable(false);
        UIAtlas atlas = (Singleton<ResourceManager>.I.Load(RUNE_DRIVE_ATLAS_PATH) as GameObject).GetComponent<UIAtlas>();

        if (m_PuniconSpriteArray != null)
        {
            m_ChargeAnims.Clear();
            for (int i = 0; i < m_PuniconSpriteArray.Length; i++)
            {
                if (m_PuniconSpriteArray[i] != null)
                {
                    // Assigns only the atlas, with an empty sprite name, then collects the
                    // object's UISpriteAnimation for the charge animations.
                    SetAtlasSprite(m_PuniconSpriteArray[i].GetComponent<UISprite>(), atlas, string.Empty);
                    m_ChargeAnims.Add(m_PuniconSpriteArray[i].GetComponent<UISpriteAnimation>());
                }
            }
        }

        #region HomeNode
        if (m_HomeNode != null)
        {
            m_HomeNode.Init(null, null, atlas, true);
            m_HomeNode.Setup(null);
        }

        // Home
        SetAtlasSprite(m_BgImg, atlas, SPRITE_NAME_HOME_BG);

        // The font object is created only once and reused when Init runs again.
        if (m_RuneDriveFont == null)
        {
            GameObject fontObj = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load("InGame/RuneDrive/UI_InGameRuneDriveFont.prefab"));
            if (fontObj != null)
            {
                m_RuneDriveFont = fontObj.GetComponent<UI_InGameRuneDriveFont>();
                if (m_RuneDriveFont != null)
                {
                    m_RuneDriveFont.Init(atlas, string.Empty);
                }
            }
        }
        #endregion

        #region RuneNodes
        if (m_RuneNodeList != null)
        {
            for (int i = 0; i < m_RuneNodeList.Length; i++)
            {
                // Node i takes charge animation i and style info i, and its punicon animation
                // starts at the home node's world position.
                UI_InGameRuneDriveNode.PuniAnim puniAnim = new UI_InGameRuneDriveNode.PuniAnim(m_ChargeAnims[i]);
                puniAnim.startPos = m_HomeNode.gameObject.transform.position;
                m_RuneNodeList[i].Init(m_RuneStyleInfo[i], puniAnim, atlas, false);

                m_RuneNodeList[i].OnChangeFriendIconSide(m_IsLeft);
            }
        }
        #endregion

        // Each user player gets InitRuneDrive before the first player's controller is bound below.
        if (Singleton<CharacterManager>.IsValid())
        {
            var playerList = Singleton<CharacterManager>.I.GetUserPlayers();
            for (int i = 0; i < playerList.Count; i++)
            {
                Player p = playerList[i] as Player;
                if (p == null)
                {
                    continue;
                }
                p.InitRuneDrive();
            }
        }
        Setup(firstPlayer != null ? firstPlayer.RuneDriveController : null);
        // Snaps every node closed, so the UI starts with the nodes shut.
        Close(true);
    }

    /// <summary>
    /// Setups the specified runeController.
    /// RuneDriveControllerにデリゲートをセットする。
    /// RuneDriveNodeにRuneを設定する。
    /// 装備済みのRuneにあたるRuneDriveNodeを装備状態に設定する。(EquipRuneで行う)
    /// </summary>
    public void Setup(RuneDriveController runeController)
    {
        // A null controller hides the UI and returns before any callbacks are registered.
        runeDriveController = runeController;
        if (runeController == null)
        {
            SetEnable(false);
            return;
        }

        // RuneDriveControllerにデリゲートをセット
        runeDriveController.SetDelegates(OnEmptyRune, OnFilledRune, UpdateRuneDriveNodes);

        // The nodes are closed before the UI is enabled, so switching characters never leaves them
        // open.
        Close(true);
        SetEnable(true);

        // RuneDriveNodeにRuneを設定
        UI_InGameRuneDriveNode equipNode = null;
        if (m_RuneNodeList != null)
        {
            for (int i = 0; i < m_RuneNodeList.Length; i++)
            {
                // Stops once i reaches the size of RuneParams. Nodes past that point keep whatever
                // they were set to before.
                if (i >= Util.Size(runeController.RuneParams))
                {
                    break;
                }
                m_RuneNodeList[i].Setup(runeController.RuneParams[i]);
                // If several params report equipped, the last one wins.
                if (runeController.RuneParams[i].IsEquipped) // 装備している
                {
                    equipNode = m_RuneNodeList[i];
                }
            }
        }

        // 装備済みのNodeを装備状態に設定
        EquipRune(equipNode); 
    }

    /// <summary>
    /// 現在Controllerに保持しているRuneDriveParamで
    /// RuneDriveの状態を更新する。
    /// </summary>
    public void OnChangeCharcter(RuneDriveController runeController)
    {
        Setup(runeController);
    }

    ///<summary>
    ///ミニマップの敵味方アイコンが変わったときに呼ばれる
    /// UI_InGameRuneDriveの以下をisLeft状態に合わせて更新する。
    /// m_RuneNodeList全てを左右反転する。
    /// m_BgImg、PressColliderを左右反転する。
    /// </summary>
    public void OnChangeMiniMapIconSide(bool isLeft)
    {
        // The side is stored so a later Init applies it to the nodes again.
        m_IsLeft = isLeft;

        // BGとPressColliderの座標と表示向きを更新
        UpdateSidePostion(isLeft);

        if (m_RuneNodeList != null)
        {
            for (int i = 0; i < m_RuneNodeList.Length; i++)
            {
                // isLeftによって自身の左右反転状態をつける。
                m_RuneNodeList[i].OnChangeFriendIconSide(isLeft);
            }
        }

        Close(true);

        Singleton<CameraManager>.I.IsInvalidSkillProduction();
    }

    /// <summary>
    /// m_BgImgを左右反転する。BG位置を修正する。
    /// PressCollieder上のポジションを左右反転する。
    /// </summary>
    private void UpdateSidePostion(bool isLeft)
    {
        // Example: a base x of 100 becomes -100 on the left and 100 otherwise. Because the saved
        // base is used each time, repeated calls never flip twice.
        if (!m_SavedInitBgPos)
        {
            m_SavedInitBgPos = true;
            m_BaseLocalPos = m_BgImg.transform.localPosition;
            m_BaseLocalScale = m_BgImg.transform.localScale;
        }

        if (m_BgImg != null)
        {
            Vector3 hPos = m_BaseLocalPos;
            hPos.x = hPos.x * (isLeft ? -1 : 1);
            m_BgImg.transform.localPosition = hPos;

            Vector3 scale = m_BaseLocalScale;
            scale.x = scale.x * (isLeft ? -1 : 1);
            m_BgImg.transform.localScale = scale;
        }

        // Reading PressCollider resolves the collider, and on first resolution it fills
        // m_DefTouchColliderCenter, so the default center is ready by the next line.
        if (PressCollider != null)
        {
            Vector3 colliderHomePos = m_DefTouchColliderCenter;
            colliderHomePos.x = colliderHomePos.x * (isLeft ? -1 : 1);
            PressCollider.center = colliderHomePos;
        }
    }

    /// <summary>
    /// UI_InGameRuneDriveの表示を切り替える。
    /// 入力受付フラグを設定する。
    /// </summary>
    public void SetEnable(bool enable)
    {
        // Deactivating this object also stops Update. Touch state is cleared when disabling so an
        // old press cannot carry over.
        this.transform.gameObject.SetActive(enable);
        if (!enable)
        {
            m_IsTouching = false;
        }
    }

    /// <summary>
    /// Reached only from OnPress on a new touch. If control was lost in the meantime, it snaps the
    /// nodes closed instead of opening them.
    /// </summary>
    private void Open()
    {
        if (!CanControllUI())
        {
            Close(true);
            return;
        }

        if (m_RuneNodeList != null)
        {
            for (int i = 0; i < m_RuneNodeList.Length; i++)
            {
                m_RuneNodeList[i].Open();
            }
        }

        if (Singleton<SoundManager>.IsValid())
        {
            Singleton<SoundManager>.I.Play(SoundManager.SE.off, isLoop: false);
        }
    }

    /// <summary>
    /// isImmediate chooses Close_Immediate or the animated Close for each node. Null entries are
    /// skipped, and the touch flag is always cleared.
    /// </summary>
    public void Close(bool isImmediate = false)
    {
        m_IsTouching = false;

        for (int i = 0; i < Util.Size(m_RuneNodeList); i++)
        {
            if (m_RuneNodeList[i] == null) { continue; }
            if (isImmediate)
            {
                m_RuneNodeList[i].Close_Immediate();
            }
            else
            {
                m_RuneNodeList[i].Close();
            }
        }
    }

    /// <summary>
    /// Returns the cached collider. Until one is found on the home node's rune sprite, every call
    /// searches again and returns null.
    /// </summary>
    private UnityEngine.BoxCollider GetPressCollider()
    {
        if (m_PressCollider != null) { return m_PressCollider; }

        if (m_HomeNode != null && m_HomeNode.RuneSprite != null)
        {
            m_PressCollider = m_HomeNode.RuneSprite.GetComponent<UnityEngine.BoxCollider>();
            if (m_PressCollider != null)
            {
                m_DefTouchColliderCenter = m_PressCollider.center;
                return m_PressCollider;
            }
        }
        return null;
    }

    /// <summary>
    /// Sends -1 to the controller when there is no node or the node has no RunePower, the same
    /// value RemoveRuneHomeNode uses for nothing equipped. The set effect and sound only play when
    /// isPlaySetEffectSE is true.
    /// </summary>
    private void EquipRune(UI_InGameRuneDriveNode selectNode, bool isPlaySetEffectSE = false)
    {
        if (runeDriveController != null)
        {
            runeDriveController.SetEquipRune(selectNode == null || selectNode.RunePower == null ? -1 : selectNode.RunePower.Id);
        }

        if (selectNode != null)
        {
            m_HomeNode.Setup(selectNode.RunePower);
            if (isPlaySetEffectSE)
            {
                OnSetRune();
            }
        } 
        else
        {
            m_HomeNode.Setup(null);
        }
        UpdateRuneDriveNodes();
    }

    /// <summary>
    /// The controller is cleared even when the home is already empty. The sound and refresh happen
    /// only when the home actually held a rune.
    /// </summary>
    private void RemoveRuneHomeNode()
    {
		if (runeDriveController != null)
		{
			runeDriveController.SetEquipRune(-1);
		}

        if (m_HomeNode == null)
        {
            return;
        }

        if (m_HomeNode.RunePower == null)
        {
            return;
        }
        m_HomeNode.Setup(null);

        if (Singleton<SoundManager>.IsValid())
        {
            Singleton<SoundManager>.I.Play(SoundManager.SE.set, isLoop: false);
        }

        UpdateRuneDriveNodes();
    }

    /// <summary>
    /// Reads EquippedRune after EquipRune has called SetEquipRune, so it sees the rune that was
    /// just chosen.
    /// </summary>
    private void OnSetRune()
    {
        if (runeDriveController == null) { return; }

        RuneDriveParam runeParam = runeDriveController.EquippedRune;
	    if (runeParam == null)
	    {
		    return;
	    }
        PlayerSetEffectSE(runeParam.GetFontSpriteName());
    }

    /// <summary>
    /// Registered in Setup as the controller's empty callback; it removes the rune from the home
    /// node.
    /// </summary>
    private void OnEmptyRune()
    {
        RemoveRuneHomeNode();
    }

    /// <summary>
    /// Registered in Setup as the controller's filled callback; it plays the full charge effect and
    /// sound.
    /// </summary>
    private void OnFilledRune()
    {
        PlayFilledEffect();
    }

	/// <summary>
	/// Converts the touch point to viewport space, moves the origin to the center, and scales x by
	/// 1.3 and y by 2. It then compares squared distances to each node's world position, starting
	/// from the home node. For example, viewport (0.6, 0.55) becomes (0.13, 0.1). A node only
	/// replaces the current pick when strictly nearer, so ties keep the earlier pick.
	/// </summary>
	private UI_InGameRuneDriveNode GetSelectNode(UnityEngine.Vector2 selectPos)
    {
        UI_InGameRuneDriveNode target = null;

        if (m_RuneNodeList == null) { return null; }

        Camera camera = null;
        if (Singleton<CameraManager>.IsValid())
        {
            camera = Singleton<CameraManager>.I.root2D;
        }
        if (camera == null) { return target; }

        Vector2 pos = camera.ScreenToViewportPoint(selectPos);
        pos.x = pos.x - 0.5f;
        pos.y = pos.y - 0.5f;
        pos.x = pos.x * 1.3f;
        pos.y = pos.y * 2f;

        target = m_HomeNode;

        float runeDistance = Mathf.Pow(m_HomeNode.transform.position.x - pos.x, 2) + Mathf.Pow(m_HomeNode.transform.position.y - pos.y, 2);
        float distance = 0;
        for (int i = 0; i < m_RuneNodeList.Length; i++)
        {
            Vector3 nodePos = m_RuneNodeList[i].transform.position;
            nodePos.z = 0;

            distance = Mathf.Pow(nodePos.x - pos.x, 2) + Mathf.Pow(nodePos.y - pos.y, 2);
            if (distance < runeDistance)
            {
                target = m_RuneNodeList[i];
                runeDistance = distance;
            }
        }

        // A squared limit of 0.05 means the nearest node must lie within about 0.22, or the result
        // is null.
        float canEquipDistance = 0.05f;
        if (canEquipDistance < runeDistance) { return null; }

        return target;
    }

    /// <summary>
    /// このUIで使われているアセットパスを返す。
    /// </summary>
    public static List<string> GetAssetPaths()
    {
        List<string> resultList = new List<string>(6);
        resultList.Add(PREFAB_PATH);
		resultList.Add("InGame/RuneDrive/UI_InGameRuneDriveFont.prefab");
        resultList.Add(RUNE_DRIVE_ATLAS_PATH);
        resultList.Add(AssetModel.Effect.GetAssetPath(EFFECT_SET_UI));
        resultList.Add(AssetModel.Effect.GetAssetPath(EFFECT_SET_PLAYER));
        resultList.Add(AssetModel.Sound.GetAssetPath(SE_POWER_START));
        resultList.Add(AssetModel.Sound.GetAssetPath(SE_FULL_CHARGED));

        foreach (UnitModel.Param hand in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits)
        {
            if (hand.Card.runeDriveParams != null)
            {
                foreach (RuneDriveParam runeParam in hand.Card.runeDriveParams)
                {
                    if (runeParam.fontId > -1)
                    {
                        resultList.Add(CreateTextureFullPath(runeParam.GetFontSpriteName()));
                    }
                }
            }
        }

        return resultList;
    }

    /// <summary>
    /// For a file name x this builds "InGame/RuneDrive/Textures/x.png".
    /// </summary>
    public static string CreateTextureFullPath(string fileName)
    {
        return TEXTURES_DIRECTORY_PATH + "/" + fileName + TEXTURES_EXTENSION;
    }

    /// <summary>
    /// RuneDriveが操作可能かどうかを返す。
    /// </summary>
    public bool CanControllUI()
    {
        return runeDriveController != null && runeDriveController.CanControllRuneDriveUI();
    }

    /// <summary>
    /// Only the first press while no touch is active opens the nodes, so repeated press events do
    /// not reopen them or replay the sound.
    /// </summary>
    private void OnPress(GameObject target)
    {
        if (!CanControllUI())
        {
            return;
        }
        if (!m_IsTouching)
        {
            m_IsTouching = true;
            Open();
        }
    }

    /// <summary>
    /// Cases: no node within range removes the rune. Picking the home node changes nothing. Picking
    /// a rune node with the home's rune id removes it. Picking a node with a different id equips it
    /// with effects. In every case the nodes then close with animation.
    /// </summary>
    public void OnTouchUp(UnityEngine.Vector2 pos)
    {
        if (!CanControllUI())
        {
            Close(false);
            return;
        }
        if (m_HomeNode == null)
        {
            return;
        }
        if (!m_IsTouching)
        {
            return;
        }

        m_IsTouching = false;

        UI_InGameRuneDriveNode selectNode = GetSelectNode(pos);
        if (selectNode == null)
        {
            // 指を離した地点に該当するNodeが見つからない場合はクリア処理
            RemoveRuneHomeNode();
        }
        else if (selectNode != m_HomeNode)
        {
            if (selectNode.CurrentRuneId != m_HomeNode.CurrentRuneId)
            {
                EquipRune(selectNode, true);
            }
            else
            {
                RemoveRuneHomeNode();
            }
        }
        Close(false);
    }

    /// <summary>
    /// Creates the player effect on the local character and the UI effect at the home node. The
    /// font animation runs only with a non-empty name and no camera animation playing. Then the set
    /// sound and the power start sound play.
    /// </summary>
    private void PlayerSetEffectSE(string imgName)
    {
        if (Singleton<CharacterManager>.I.myChara == null) { return; }

        // エフェクト
        Transform plyerTransform = Singleton<CharacterManager>.I.myChara.transform;

        if (Singleton<EffectManager>.IsValid())
        {
            Singleton<EffectManager>.I.Create(EFFECT_SET_PLAYER, plyerTransform);
            if (m_HomeNode != null)
            {
                Singleton<EffectManager>.I.Create(EFFECT_SET_UI, m_HomeNode.transform.position, m_HomeNode.transform.rotation);
            }
        }

		// フォントTween
		if (m_RuneDriveFont != null && !string.IsNullOrEmpty(imgName) &&
			Singleton<CameraManager>.IsValid() && !Singleton<CameraManager>.I.IsPlayingCameraAnimation())
		{
			m_RuneDriveFont.StartAnim(plyerTransform.position, imgName);
		}

        // SE
        if (Singleton<SoundManager>.IsValid())
        {
            Singleton<SoundManager>.I.Play(SoundManager.SE.set, isLoop: false);
            Singleton<SoundManager>.I.PlaySplitSE(SE_POWER_START, false, 0, false, false, -1);
        }
    }

    /// <summary>
    /// Plays the UI effect at the home node and the full charge sound; the player effect is not
    /// used here.
    /// </summary>
    private void PlayFilledEffect()
    {
        // エフェクト
        if (Singleton<EffectManager>.IsValid() && m_HomeNode != null)
        {
            Singleton<EffectManager>.I.Create(EFFECT_SET_UI, m_HomeNode.transform.position, m_HomeNode.transform.rotation);
        }

        // SE
        if (Singleton<SoundManager>.IsValid())
        {
            Singleton<SoundManager>.I.PlaySplitSE(SE_FULL_CHARGED, false, 0, false, false, -1);
        }

    }
}
