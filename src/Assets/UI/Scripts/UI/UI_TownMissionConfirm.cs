/*
 * Fills a town-mission confirmation dialog from one mission record: title, status, remaining-time
 * text, a progress slider, up to two challenge buttons and a reward panel. Open sets all text and
 * layout first, then calls LoadRewardObject. For each reward type, LoadRewardObject either loads a
 * flat texture or loads a 3D model asynchronously through ResourceManager and parents it under
 * m_PlaceRotateObject, which Update then spins. While a load is pending, m_ButtonEnable is false,
 * so OnButton ignores presses. Every path a load callback records is kept in m_LoadedPaths and
 * handed back to ResourceManager in OnDestroy.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class UI_TownMissionConfirm : MonoBehaviour
{
    /// <summary>
    /// Uniform scale given to crystal, building and item models. A 1x1 building doubles it, so 640
    /// becomes 1280.
    /// </summary>
    private const float REWARD_BASE_SCALE = 640f;

    [SerializeField]
    private GameObject m_AnchorDialog;

    [SerializeField]
    private GameObject m_AnchorInfo;

    [SerializeField]
    private GameObject m_Buttons;

    /// <summary>タウンミッション内容ダイアログオブジェクト</summary>
    [SerializeField]
    private GameObject m_DialogObject;

    /// <summary>ミッション内容ダイアログ背景スプライト</summary>
    [SerializeField]
    private UISprite m_DialogBGSprite;

    /// <summary>タウンミッションタイトルラベル</summary>
    [SerializeField]
    private UILabel m_LabelTitle;

    /// <summary>タウンミッションステータスラベル</summary>
    [SerializeField]
    private UILabel m_LabelStatus;

    /// <summary>タウンミッション残り時間情報ラベル</summary>
    [SerializeField]
    private UILabel m_LabelTimeInfo;

    /// <summary>プログレスバー　タウンミッション要求値に対する実値</summary>
    [SerializeField]
    public UISlider m_SliderProgless;

    /// <summary> 挑戦ボタンオブジェクト左</summary>
    [SerializeField]
    private GameObject m_ChallengeButtonLeft;

    /// <summary>  挑戦ボタンラベル左</summary>
    [SerializeField]
    private UILabel m_LabelChallengeLeft;

    /// <summary> 挑戦ボタンオブジェクト右</summary>
    [SerializeField]
    private GameObject m_ChallengeButtonRight;

    /// <summary>  挑戦ボタンラベル右</summary>
    [SerializeField]
    private UILabel m_LabelChallengeRight;

    /// <summary>報酬ダイアログオブジェクト</summary>
    [SerializeField]
    private GameObject m_RewardDialogObject;

    [SerializeField]
    private UISprite m_RewardDialogBGSprite;

    /// <summary>報酬名称ラベル</summary>
    [SerializeField]
    private UILabel m_LabelRewardName;

    /// <summary>報酬説明ラベル</summary>
    [SerializeField]
    private UILabel m_LabelRewardDescription;

    /// <summary>報酬数の親オブジェクト</summary>
    [SerializeField]
    private GameObject m_RewardNumObject;

    /// <summary>報酬数ラベル</summary>
    [SerializeField]
    private UILabel m_LabelRewardNum;

    /// <summary>3D オブジェクト回転用</summary>
    [SerializeField]
    private GameObject m_PlaceRotateObject;

    /// <summary>報酬画像(カードなど)の取得用</summary>
    [SerializeField]
    private UITexture m_RewardTexture;

    [SerializeField]
    private Camera m_Camera;

    [SerializeField]
    private Camera m_CameraBuilding;

    /// <summary>
    /// Layer set on the whole hierarchy of every instantiated reward model through
    /// Util.SetLayerInChildren.
    /// </summary>
    private const string REWARD_MODEL_LAYER = "WCAT_UI (3D)";

    /// <summary>報酬 3D オブジェクト</summary>
    private GameObject m_RewardObject = null;

    /// <summary>報酬 3D オブジェクト(2個目,表示しない場合あり)</summary>
    private GameObject m_RewardObjectSub = null;

    /// <summary>
    /// Callback run after every accepted button press, before the reward objects are destroyed.
    /// </summary>
    private System.Action m_OnButton;
    /// <summary>
    /// Mission shown by the latest Open call. OnButton and the load callbacks read it, so Open must
    /// run before either of them.
    /// </summary>
    private TownMissionModel.Param m_TownMission;
    /// <summary>
    /// True for building rewards. It selects m_CameraBuilding over m_Camera, adds a large extra
    /// offset to the model anchor, and stops Update from rotating the model.
    /// </summary>
    private bool m_IsBuilding;
    /// <summary>
    /// Set to false when an asynchronous load starts and back to true in its callback, even when
    /// the asset comes back null.
    /// </summary>
    private bool m_ButtonEnable;
    /// <summary>
    /// A set, so a path loaded more than once is still unloaded once in OnDestroy.
    /// </summary>
    private HashSet<string> m_LoadedPaths = new HashSet<string>();

    /// <summary>
    /// Can be called again on the same instance. DestroyRewardObject throws away the previous
    /// model, and m_PlaceRotateObject stays hidden until a new model finishes loading. Card rewards
    /// return early, so they get no reward labels and no load.
    /// </summary>
    public void Open(TownMissionModel.Param mission, System.Action onButton)
    {
        m_TownMission = mission;
        m_OnButton = onButton;
        m_IsBuilding = m_TownMission.RewardType == PresentModel.Param.TypeIndex.Building;
        m_ButtonEnable = true;

        DestroyRewardObject();
        if (m_PlaceRotateObject != null)
        {
            m_PlaceRotateObject.SetActive(false);
        }

        if (m_LabelTitle != null)
        {
            m_LabelTitle.text = m_TownMission.name;
            // Pivot is decided after the text is assigned so currentLineCount reflects the new
            // title: one line is centred, a wrapped title is left-aligned.
            m_LabelTitle.pivot = (m_LabelTitle.currentLineCount == 1) ? UIWidget.Pivot.Center : UIWidget.Pivot.Left;
        }

        if (m_LabelTimeInfo != null)
        {
            if (string.IsNullOrEmpty(m_TownMission.timeInfo))
            {
                m_LabelTimeInfo.text = string.Empty;
                // Without time info the slider is centred at x=0. With time info it moves to
                // x=-90, next to the label.
                m_SliderProgless.transform.localPosition = new Vector3(0f, m_SliderProgless.transform.localPosition.y, 0f);
            }
            else
            {
                m_LabelTimeInfo.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_MISSION_TIMEINFO) + m_TownMission.timeInfo;
                m_SliderProgless.transform.localPosition = new Vector3(-90f, m_SliderProgless.transform.localPosition.y, 0f);
            }
        }

        if (m_LabelStatus != null)
        {
            m_LabelStatus.text = m_TownMission.status;
        }

        if (m_SliderProgless != null)
        {
            m_SliderProgless.value = (float)m_TownMission.Progression;
        }

        if(null != m_AnchorInfo)
        {
            // When there is no link, the left challenge button is hidden further down and the info
            // block drops by 40 units.
            if (false == m_TownMission.HasLink)
            {
                m_AnchorInfo.transform.localPosition = new Vector3(0, -40, 0);
            }
            else
            {
                m_AnchorInfo.transform.localPosition = Vector3.zero;
            }
        }

        if (m_ChallengeButtonLeft != null && m_ChallengeButtonRight != null)
        {
            m_ChallengeButtonLeft.SetActive(m_TownMission.HasLink);
            // A second link type above zero shows the right button and moves the left one to
            // x=-145, so the two sit side by side. Otherwise the left button is centred at x=0.
            if (m_TownMission.linkType2 > 0)
            {
                m_ChallengeButtonRight.SetActive(true);
                m_ChallengeButtonLeft.transform.localPosition = new Vector3(-145, m_ChallengeButtonLeft.transform.localPosition.y, 0);
            }
            else
            {
                m_ChallengeButtonRight.SetActive(false);
                m_ChallengeButtonLeft.transform.localPosition = new Vector3(0, m_ChallengeButtonLeft.transform.localPosition.y, 0);
            }
        }

        if (m_LabelChallengeLeft != null)
        {
            m_LabelChallengeLeft.text = m_TownMission.linkText;
        }

        if (m_LabelChallengeRight != null)
        {
            m_LabelChallengeRight.text = m_TownMission.linkText2;
        }

        // Card rewards hide the reward panel, place the dialog at y=-105 with a 370-high
        // background, and return before any reward label or texture is touched.
        if (m_TownMission.RewardType == PresentModel.Param.TypeIndex.Card)
        {
            m_RewardDialogObject.SetActive(false);
            if (m_DialogObject != null)
                m_DialogObject.transform.localPosition = new Vector3(m_DialogObject.transform.localPosition.x, -105f, 0f);

            if (m_DialogBGSprite != null)
            {
                m_DialogBGSprite.transform.localPosition = new Vector3(m_DialogBGSprite.transform.localPosition.x, 20f, 0f);
                m_DialogBGSprite.height = 370;
            }

            return;
        }
        else
        {
            m_RewardDialogObject.SetActive(true);
            // This y of -350 is provisional: the description branch below rewrites it to -280 or
            // -350 whenever m_LabelRewardDescription is assigned.
            if (m_DialogObject != null)
                m_DialogObject.transform.localPosition = new Vector3(m_DialogObject.transform.localPosition.x, -350f, 0f);

            if (m_DialogBGSprite != null)
            {
                m_DialogBGSprite.transform.localPosition = new Vector3(m_DialogBGSprite.transform.localPosition.x, 0f, 0f);
                m_DialogBGSprite.height = 310;
            }
            // Gold and Soul load nothing in LoadRewardObject unless rewardImage is set, and these
            // types raise the dialog anchor by 100.
            if (m_TownMission.RewardType == PresentModel.Param.TypeIndex.Gold || m_TownMission.RewardType == PresentModel.Param.TypeIndex.Soul)
            {
                m_AnchorDialog.transform.localPosition = new Vector3(0, 100, 0);
            }
            else
            {
                m_AnchorDialog.transform.localPosition = Vector3.zero;
            }
        }

        if (m_LabelRewardName != null)
        {
            m_LabelRewardName.text = m_TownMission.rewardName;
        }

        if (m_LabelRewardDescription != null)
        {
            m_LabelRewardDescription.text = m_TownMission.rewardText;
            // An empty description gives a compact layout: dialog y=-280, background 230 high at
            // y=35, count at y=-10. With text the values are -350, 300 high at y=0, and -85.
            if (string.IsNullOrEmpty(m_LabelRewardDescription.text))
            {
                if (m_DialogObject != null)
                    m_DialogObject.transform.localPosition = new Vector3(m_DialogObject.transform.localPosition.x, -280f, 0f);

                if (m_RewardDialogBGSprite != null)
                {
                    m_RewardDialogBGSprite.transform.localPosition = new Vector3(m_RewardDialogBGSprite.transform.localPosition.x, 35f, 0f);
                    m_RewardDialogBGSprite.height = 230;
                }

                if (m_RewardNumObject != null)
                    m_RewardNumObject.transform.localPosition = new Vector3(m_RewardNumObject.transform.localPosition.x, -10, 0f);
            }
            else
            {
                if (m_DialogObject != null)
                    m_DialogObject.transform.localPosition = new Vector3(m_DialogObject.transform.localPosition.x, -350f, 0f);

                if (m_RewardDialogBGSprite != null)
                {
                    m_RewardDialogBGSprite.transform.localPosition = new Vector3(m_RewardDialogBGSprite.transform.localPosition.x, 0f, 0f);
                    m_RewardDialogBGSprite.height = 300;
                }

                if (m_RewardNumObject != null)
                    m_RewardNumObject.transform.localPosition = new Vector3(m_RewardNumObject.transform.localPosition.x, -85, 0f);
            }
        }

        if (m_LabelRewardNum != null)
        {
            // The reward count is formatted into the CMN_NUM_X message template.
            m_LabelRewardNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), m_TownMission.Num);
        }

        // Runs last, after the layout is final. Loads may finish in a later frame.
        LoadRewardObject();
    }

    public void SetActiveDialogObject(bool value)
    {
        m_DialogObject.TrySetActive(value);
    }

    /// <summary>
    /// Returns the local position Open chose for the dialog: -105, -280 or -350 on y, depending on
    /// reward type and description.
    /// </summary>
    public Vector3 GetDialogObjectPostion()
    {
        return m_DialogObject.transform.localPosition;
    }

    /// <summary>
    /// For an achieved mission, the buttons, time label and slider are hidden and the title moves
    /// to y=0. Otherwise they are shown again and the title goes back to y=72.
    /// </summary>
    public void ChangeDialogObject(bool achieved)
    {
        if (achieved == true)
        {
            m_Buttons.TrySetActive(false);
            m_LabelTimeInfo.gameObject.TrySetActive(false);
            m_SliderProgless.gameObject.TrySetActive(false);
            m_LabelTitle.transform.localPosition = new Vector3(m_LabelTitle.transform.localPosition.x, 0, 0);
        }
        else
        {
            m_Buttons.TrySetActive(true);
            m_LabelTimeInfo.gameObject.TrySetActive(true);
            m_SliderProgless.gameObject.TrySetActive(true);
            m_LabelTitle.transform.localPosition = new Vector3(m_LabelTitle.transform.localPosition.x, 72, 0);
        }
    }

    /// <summary>
    /// Turns the model anchor 40 degrees around Y per unit of DeltaTime3D. m_RewardObject is set
    /// only by the model loaders, so texture rewards never rotate, and buildings are excluded.
    /// </summary>
    private void Update()
    {
        if (!m_IsBuilding && m_RewardObject != null && m_PlaceRotateObject != null)
        {
            m_PlaceRotateObject.transform.Rotate(0f, 40f * Singleton<TimeManager>.I.DeltaTime3D, 0f);
        }
    }

    /// <summary>
    /// Only drops the texture reference and destroys the instances. The loaded assets stay
    /// registered in m_LoadedPaths until OnDestroy.
    /// </summary>
    private void DestroyRewardObject()
    {
        // テクスチャの参照解除
        if (m_RewardTexture != null)
        {
            m_RewardTexture.mainTexture = null;
        }

        // 古い報酬 3D オブジェクトがあれば、削除
        if (m_RewardObject != null)
        {
            UnityEngine.Object.Destroy(m_RewardObject);
            m_RewardObject= null;
        }

        if (m_RewardObjectSub != null)
        {
            UnityEngine.Object.Destroy(m_RewardObjectSub);
            m_RewardObjectSub = null;
        }
    }

    /// <summary>
    /// rewardOffsetX stays 0 for texture rewards. It is 5000 when a 3D model is loaded, which moves
    /// the texture widget 5000 units to the right on x.
    /// </summary>
    void LoadRewardObject()
    {
        float rewardOffsetX = 0;

        // 報酬種別に応じて、画像もしくは 3D オブジェクトを読み込む。
        if (!string.IsNullOrEmpty(m_TownMission.rewardImage))
        {
            // An explicit rewardImage wins over every reward type. It is shown at native pixel
            // size, with the texture left at x=0.
            LoadRewardTexture(m_TownMission.GetConfirmImagePath(), true);
            m_RewardTexture.transform.SetLocalPositionX(rewardOffsetX);
            return;
        }

        switch (m_TownMission.RewardType)
        {
            // Gold, Soul and Ticket load nothing. The texture stays at x=0, and its mainTexture is
            // null since DestroyRewardObject.
            case PresentModel.Param.TypeIndex.Gold:
                break;

            case PresentModel.Param.TypeIndex.Crystal:
                rewardOffsetX = 5000f;
                LoadRewardModel("Shop/Prefabs/crystal.prefab", () =>
                {
                    m_RewardObject.transform.localPosition = Vector3.zero;
                    m_RewardObject.transform.localRotation = Quaternion.identity;
                    m_RewardObject.transform.localScale = Vector3.one * REWARD_BASE_SCALE;
                });
                break;

            case PresentModel.Param.TypeIndex.Weapon:
                rewardOffsetX = 5000f;
                LoadRewardWeapon();
                break;

            case PresentModel.Param.TypeIndex.Building:
                // Building models are turned 135 degrees about Y. The size check below doubles the
                // scale only for a 1x1 footprint, so a 2x1 building stays at 640.
                LoadRewardModel(BuildingModel.BuildingInfo.GetModelPath(m_TownMission.buildingModelId), () =>
                {
                    m_RewardObject.transform.localPosition = Vector3.zero;
                    m_RewardObject.transform.localRotation = Quaternion.Euler(0f, 135f, 0f);
                    m_RewardObject.transform.localScale = Vector3.one * REWARD_BASE_SCALE;

                    if (m_TownMission.BuildingSizeX == 1 && m_TownMission.BuildingSizeY == 1)
                    {
                        m_RewardObject.transform.localScale *= 2;
                    }

                    // 台座と建物の押下判定用 BoxCollider を削除する
                    var colliders = m_RewardObject.GetComponentsInChildren<Collider>(true);
                    foreach (var collider in colliders)
                    {
                        // Object.Destroy removes each collider at the end of the frame, not
                        // immediately.
                        Object.Destroy(collider);
                    }
                });
                break;

            case PresentModel.Param.TypeIndex.Item:
                // データの都合上 取得用Idが存在しない
                if (m_TownMission.ItemViewType == 1 || m_TownMission.ItemCategoryGroup == 2)
                {
                    // UI用のテクスチャサイズへ合わせる
                    m_RewardTexture.width = 475;
                    m_RewardTexture.height = 440;
                    LoadRewardTexture(ItemModel.GetLargeImagePath(m_TownMission.iId));
                }
                else if (m_TownMission.ItemViewType == 2)
                {
                    rewardOffsetX = 5000f;
                    // rewardOffsetX was already set to 5000 above, so the texture widget moves
                    // aside even if this model later fails to load.
                    LoadRewardModel(ItemModel.GetModelPath(m_TownMission.iId), () =>
                    {
                        m_RewardObject.transform.localPosition = Vector3.zero;
                        m_RewardObject.transform.localRotation = Quaternion.Euler(0f, -135f, 0f);
                        m_RewardObject.transform.localScale = Vector3.one * REWARD_BASE_SCALE;
                    });
                }
                break;

            case PresentModel.Param.TypeIndex.Soul:
                break;

            case PresentModel.Param.TypeIndex.Accessory:
                // UI用のテクスチャサイズへ合わせる
                m_RewardTexture.width = 475;
                m_RewardTexture.height = 440;
                LoadRewardTexture(AccessoryModel.GetImagePath(m_TownMission.aId));
                break;

            case PresentModel.Param.TypeIndex.ExBoard:
                // UI用のテクスチャサイズへ合わせる
                m_RewardTexture.width = 475;
                m_RewardTexture.height = 440;
                LoadRewardTexture(ExBoardModel.GetLSizeThumbnailPath(m_TownMission.fId));
                break;

            case PresentModel.Param.TypeIndex.Ticket:
                break;

            // Stamp textures use 438x384 instead of the 475x440 the other texture rewards use.
            case PresentModel.Param.TypeIndex.Stamp:
                // UI用のテクスチャサイズへ合わせる
                m_RewardTexture.width = 438;
                m_RewardTexture.height = 384;
                // スタンプ報酬画像は2パターンがあるが、全てミニサイズのみを参照できるように、専用の関数を利用する
                LoadRewardTexture(StampModel.GetStampRewardImagePath(m_TownMission.StampImg));
                break;

            case PresentModel.Param.TypeIndex.AdvancedJobItem:
                // UI用のテクスチャサイズへ合わせる
                m_RewardTexture.width = 475;
                m_RewardTexture.height = 440;
                LoadRewardTexture(AdvancedJobItemModel.GetLargeImagePath(m_TownMission.AdvancedJobItemId));
                break;

            case PresentModel.Param.TypeIndex.Emblem:
                // UI用のテクスチャサイズへ合わせる
                m_RewardTexture.width = 475;
                m_RewardTexture.height = 440;
                LoadRewardTexture(EmblemModel.Info.GetGradeTexturePath(m_TownMission.Rarity));
                break;
        }

        // Applied once after the switch, so each case only has to set rewardOffsetX.
        m_RewardTexture.transform.SetLocalPositionX(rewardOffsetX);
    }

    /// <summary>
    /// Returns before disabling buttons when there is no texture widget. fixImageSize is true only
    /// for the rewardImage path, where MakePixelPerfect replaces the fixed widget size.
    /// </summary>
    private void LoadRewardTexture(string path, bool fixImageSize = false)
    {
        if (m_RewardTexture == null)
        {
            return;
        }
        m_ButtonEnable = false;
        StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
            path,
            this,
            (AssetModel asset) =>
            {
                m_ButtonEnable = true;
                // The path is recorded before the null check, so OnDestroy unloads a failed load
                // as well.
                m_LoadedPaths.Add(path);
                var resObj = asset.asset;
                if (resObj == null)
                {
                    return;
                }

                m_RewardTexture.mainTexture = resObj as Texture;
                if (fixImageSize)
                {
                    m_RewardTexture.MakePixelPerfect();
                }
            }));
    }

    /// <summary>
    /// setTransform is a closure over m_RewardObject, so it may only run after Instantiate. It runs
    /// after the model is parented, which makes its local values relative to m_PlaceRotateObject.
    /// </summary>
    private void LoadRewardModel(string path, System.Action setTransform)
    {
        if (m_PlaceRotateObject == null)
        {
            return;
        }

        m_ButtonEnable = false;
        StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
            path,
            this,
            (AssetModel asset) =>
            {
                m_ButtonEnable = true;
                m_LoadedPaths.Add(path);
                var resObj = asset.asset;
                if (resObj == null)
                {
                    return;
                }

                // Instantiate runs inside the callback, so a second load finishing later would
                // overwrite m_RewardObject with the newer instance.
                m_RewardObject = Instantiate(resObj) as GameObject;
                m_RewardObject.transform.parent = m_PlaceRotateObject.transform;
                setTransform();
                Util.SetLayerInChildren(m_RewardObject.transform, REWARD_MODEL_LAYER);
                // The anchor is shown only here, once a model exists. A null asset returns earlier
                // and leaves it hidden from Open.
                SetupPlaceRotateObject();
            }));
    }

    /// <summary>
    /// Weapons get an orthographic camera of size 1, and other non-building models a perspective
    /// camera with a 60 degree field of view. Exactly one of the two cameras is active, according
    /// to m_IsBuilding.
    /// </summary>
    private void SetupPlaceRotateObject()
    {
        if (m_Camera != null)
        {
            m_Camera.gameObject.SetActive(!m_IsBuilding);
            if (m_TownMission.RewardType == PresentModel.Param.TypeIndex.Weapon)
            {
                m_Camera.orthographic = true;
                m_Camera.orthographicSize = 1f;
            }
            else
            {
                m_Camera.orthographic = false;
                m_Camera.fieldOfView = 60f;
            }
        }

        if (m_CameraBuilding != null)
        {
            m_CameraBuilding.gameObject.SetActive(m_IsBuilding);
        }

        // The anchor is reset on every setup. For buildings it ends at (0, -10330, 5500). Its
        // rotation is reset too, so the Update spin restarts from zero.
        m_PlaceRotateObject.transform.localPosition = new Vector3(0f, -330f, 1000f);
        if (m_IsBuilding)
        {
            m_PlaceRotateObject.transform.localPosition += new Vector3(0f, -10000f, 4500f);
        }

        m_PlaceRotateObject.transform.localRotation = Quaternion.identity;
        m_PlaceRotateObject.SetActive(true);
    }

    /// <summary>
    /// The weapon type is wId divided by 10000 with integer division, so wId 70123 gives type 7 and
    /// a second model path. The per-type tables below are read at weaponType-1, so type 7 uses
    /// index 6.
    /// </summary>
    void LoadRewardWeapon()
    {
        if (m_PlaceRotateObject == null)
        {
            return;
        }

        int weaponType = m_TownMission.wId / 10000;

        // 2個目のオブジェクトは、クエスト武器のみに存在する。
        string pathMain = WeaponModel.GetModelPath(m_TownMission.wId, false);
        string pathSub = string.Empty;

        List<string> pathList = new List<string>(2);
        pathList.Add(pathMain);
        if (weaponType == 7)
        {
            pathSub = WeaponModel.GetModelPath(m_TownMission.wId, true);
            pathList.Add(pathSub);
        }

        m_ButtonEnable = false;
        // Both paths are requested in one batch, and the callback runs once with every result,
        // keyed by path.
        StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(pathList,
                                                              this,
                                                              delegate(AssetsModel assets)
                                                              {
                                                                  m_ButtonEnable = true;
                                                                  m_LoadedPaths.Add(pathMain);
                                                                  var resObj = assets.results[pathMain].asset;
                                                                  if (resObj == null)
                                                                  {
                                                                      return;
                                                                  }

                                                                  m_RewardObject = Instantiate(resObj) as GameObject;
                                                                  m_RewardObject.transform.parent = m_PlaceRotateObject.transform;
                                                                  m_RewardObject.transform.localPosition = DataTableList.CommonWeaponDataTables.WeaponPositionTable[weaponType - 1];
                                                                  m_RewardObject.transform.localScale = DataTableList.CommonWeaponDataTables.WeaponScaleTable[weaponType - 1];
                                                                  m_RewardObject.transform.localRotation = DataTableList.CommonWeaponDataTables.WeaponRotationTable[weaponType - 1];
                                                                  Util.SetLayerInChildren(m_RewardObject.transform, REWARD_MODEL_LAYER);

                                                                  // A single-model weapon is set up here. With a sub
                                                                  // model, setup waits until that model is placed too.
                                                                  if (string.IsNullOrEmpty(pathSub))
                                                                  {
                                                                      SetupPlaceRotateObject();
                                                                      return;
                                                                  }

                                                                  m_LoadedPaths.Add(pathSub);
                                                                  resObj = assets.results[pathSub].asset;
                                                                  // A null sub asset returns before
                                                                  // SetupPlaceRotateObject, so the main model exists
                                                                  // but the anchor stays inactive.
                                                                  if (resObj == null)
                                                                  {
                                                                      return;
                                                                  }

                                                                  m_RewardObjectSub = Instantiate(resObj) as GameObject;
                                                                  m_RewardObjectSub.transform.parent = m_PlaceRotateObject.transform;
                                                                  // The sub model has a fixed placement and scale of
                                                                  // 1000 rather than table values.
                                                                  m_RewardObjectSub.transform.localPosition = new Vector3(140.0f, 220.0f, 40.0f);
                                                                  m_RewardObjectSub.transform.localScale = new Vector3(1000.0f, 1000.0f, 1000.0f);
                                                                  m_RewardObjectSub.transform.localRotation = Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis(42.0f, Vector3.up);
                                                                  Util.SetLayerInChildren(m_RewardObjectSub.transform, REWARD_MODEL_LAYER);

                                                                  SetupPlaceRotateObject();
                                                              }));
    }

    /// <summary>
    /// Unloading needs the same owner (this) that was passed to LoadAsync. It is skipped when the
    /// ResourceManager singleton is no longer valid.
    /// </summary>
    private void OnDestroy()
    {
        if (Singleton<ResourceManager>.IsValid() == true)
        {
            Singleton<ResourceManager>.I.Unload(m_LoadedPaths.ToList(), this);
            m_LoadedPaths.Clear();
        }
    }

    /// <summary>
    /// Presses are dropped while a load is pending. The left button uses the first link pair and
    /// the right button the second, both with the mission Id cast to int. Any other button name
    /// skips the scene change but still runs the callback and the cleanup.
    /// </summary>
    void OnButton(GameObject buttonObj)
    {
        if (!m_ButtonEnable)
        {
            return;
        }

        switch (buttonObj.name)
        {
            case "ButtonChallengeLeft":
                TownMissionModel.ChangeSceneByMission(m_TownMission.linkType, m_TownMission.linkVals, (int)m_TownMission.Id);
                break;

            case "ButtonChallengeRight":
                TownMissionModel.ChangeSceneByMission(m_TownMission.linkType2, m_TownMission.linkVals2, (int)m_TownMission.Id);
                break;
        }

        if (m_OnButton != null)
        {
            m_OnButton();
        }
        DestroyRewardObject();
    }
}
