/*
 * Shows one town-mission row. Open takes a mission record and two click callbacks, hides every
 * label variant, then shows at most one of them, checked in the order locked, achieved, cleared,
 * beginner, normal. It fills that variant's title, time and status, and attaches a mission icon
 * prefab under that variant's placeholder. OnButton is reached from the background sprites; it
 * picks a callback by the tapped object's name and passes this item back, so the caller reads
 * m_TownMission from it. Open must run before any tap, because the mission and callbacks are only
 * stored there.
 */
using System;
using UnityEngine;
using Message;

/// <summary>
/// ミッションのリスト表示アイテムクラス
/// </summary>
public class UI_TownMissionListItem : MonoBehaviour
{
    /// <summary>
    /// Title label widths. The narrower one is used for cleared rows and for beginner or normal
    /// rows with detail, where the challenge button is shown; the wider one is used for achieved
    /// rows and rows without detail.
    /// </summary>
    private const int TITLE_WIDTH_MIN = 355;
    private const int TITLE_WIDTH_MAX = 470;

    #region Serialize variables

	/// <summary>
	/// Each MissionNote is one visual variant of the row, and Open activates at most one of their
	/// backgrounds per call.
	/// </summary>
	[SerializeField] private MissionNote m_mnNormal;			//!< 通常ラベル
	[SerializeField] private MissionNote m_mnCleared;			//!< クリア済みラベル
    [SerializeField] private MissionNote m_mnAchieved;          //!< 達成したラベル
    [SerializeField] private MissionNote m_mnLocked;			//!< ロックラベル
    [SerializeField] private MissionNote m_mnBeginner;			//!< 初心者ラベル

    [SerializeField] private GameObject m_SpriteNew;
    [SerializeField] private GameObject m_ButtonChallenge;
    /// <summary>
    /// The progress gauge is shown only for beginner and normal rows and hidden for achieved and
    /// cleared ones.
    /// </summary>
    [SerializeField] public UISlider m_SliderProgless;

	#endregion

    #region Public variables

    /// <summary>
    /// Mission shown by this row, set by Open; the callbacks receive the item, so they read the
    /// mission from here.
    /// </summary>
    public TownMissionModel.Param m_TownMission = null;

    #endregion

    #region Private variables

    /// <summary>
    /// コールバック
    /// </summary>
    private Action<UI_TownMissionListItem> m_OnButton = null;
    /// <summary>
    /// Set by Open and invoked by OnButton for taps on normal or beginner backgrounds, while
    /// m_OnButton serves cleared backgrounds; a null callback makes the tap do nothing.
    /// </summary>
    private Action<UI_TownMissionListItem> m_OnButtonChallenge = null;

    /// <summary>
    /// ミッションアイコンクラス
    /// </summary>
    private UI_TownMissionIcon m_TownMissionIcon = null;

	#endregion

    /// <summary>
    /// Serializable so each variant's child objects can be assigned in the inspector as one group;
    /// m_PlaceTownMissionIcon is the parent the icon is attached to.
    /// </summary>
    [Serializable]
    private class MissionNote
    {
        public GameObject m_SpriteBG;
        public UILabel m_LabelTitle;
        public UILabel m_LabelStatus;  
        public UILabel m_LabelTimeInfo;
        public GameObject m_PlaceTownMissionIcon;
        public MissionNote() { }
    }

    #region Public functions

	/// <summary>
    /// 開く
    /// </summary>
    public void Open(TownMissionModel.Param mission, Action<UI_TownMissionListItem> onButton, Action<UI_TownMissionListItem> onButtonChallenge)
    {
        // ミッション
        m_TownMission = mission;

        // ボタンのコールバックを登録
        m_OnButton = onButton;
        m_OnButtonChallenge = onButtonChallenge;

        // ラベルをクリア
        if (m_mnNormal.m_SpriteBG != null)
            m_mnNormal.m_SpriteBG.SetActive(false);
        if (m_mnBeginner.m_SpriteBG != null)
            m_mnBeginner.m_SpriteBG.SetActive(false);
        if (m_mnCleared.m_SpriteBG != null)
            m_mnCleared.m_SpriteBG.SetActive(false);
        if (m_mnAchieved.m_SpriteBG != null)
            m_mnAchieved.m_SpriteBG.SetActive(false);
        if (m_mnLocked.m_SpriteBG != null)
            m_mnLocked.m_SpriteBG.SetActive(false);
        // With the checks above, every variant is reset first, so a reused row shows only the one
        // chosen below and no leftover NEW mark.
        m_SpriteNew.SetActive(false);

        // ラベルを開く
        if (m_TownMission.IsLocked)
        {
            if (m_mnLocked.m_SpriteBG != null)
                m_mnLocked.m_SpriteBG.SetActive(true);
            // Locked rows stop here: no icon is created, and the slider, challenge button and
            // labels keep their previous state.
            return;
        }

        // The icon is instantiated before the branch so every non-locked variant can parent it;
        // its transform is normalised after the branch.
        GameObject ChildNode = Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionIcon")) as GameObject;
        // Achieved is checked first, so a mission flagged both achieved and cleared shows as
        // achieved; beginner is reached only when neither flag is set.
        if (m_TownMission.IsAchieved)
        {
            if (this.m_mnAchieved.m_SpriteBG != null)
                this.m_mnAchieved.m_SpriteBG.SetActive(true);
            if (this.m_mnAchieved.m_LabelTitle != null)
            {
                m_mnAchieved.m_LabelTitle.width = TITLE_WIDTH_MAX;
                m_mnAchieved.m_LabelTitle.text = m_TownMission.name;
            }
            // Achieved rows take the time text as is, with no prefix and no empty check.
            if (this.m_mnAchieved.m_LabelTimeInfo != null)
                m_mnAchieved.m_LabelTimeInfo.text = m_TownMission.timeInfo;
            if (this.m_mnAchieved.m_LabelStatus != null)
                m_mnAchieved.m_LabelStatus.text = m_TownMission.status;
            m_SliderProgless.gameObject.SetActive(false);
            ChildNode.transform.parent = m_mnAchieved.m_PlaceTownMissionIcon.transform;
        }
        else if (m_TownMission.IsCleared)
        {
            if (this.m_mnCleared.m_SpriteBG != null)
                this.m_mnCleared.m_SpriteBG.SetActive(true);
            if (this.m_mnCleared.m_LabelTitle != null)
            {
                m_mnCleared.m_LabelTitle.width = TITLE_WIDTH_MIN;
                m_mnCleared.m_LabelTitle.text = m_TownMission.name;
            }
            // An empty timeInfo leaves the label's existing text untouched; otherwise the label
            // reads the reward prefix message followed by timeInfo.
            if (this.m_mnCleared.m_LabelTimeInfo != null && !String.IsNullOrEmpty(m_TownMission.timeInfo))
                m_mnCleared.m_LabelTimeInfo.text = MessageManager.I.GetMessage(Message.Common_msg.TOWN_MISSION_TIMEINFO_REWARD) + m_TownMission.timeInfo;
            if (this.m_mnCleared.m_LabelStatus != null)
                m_mnCleared.m_LabelStatus.text = m_TownMission.status;
            m_SliderProgless.gameObject.SetActive(false);
            ChildNode.transform.parent = m_mnCleared.m_PlaceTownMissionIcon.transform;
        }
        // ミッションの初心者設定を優先して初心者ラベルを表示する
        else if (m_TownMission.IsBeginner && !this.m_TownMission.IsCleared)
        {
            if (m_mnBeginner.m_SpriteBG != null)
            {
                m_mnBeginner.m_SpriteBG.SetActive(true);
                // The background accepts taps only when the mission has detail, matching the
                // challenge button shown below.
                m_mnBeginner.m_SpriteBG.collider.enabled = m_TownMission.HasDetail;
            }
            if (this.m_mnBeginner.m_LabelTitle != null)
            {
                // With detail the title is narrowed to 355 to leave room for the challenge button;
                // without detail it widens to 470.
                if (m_TownMission.HasDetail)
                    m_mnBeginner.m_LabelTitle.width = TITLE_WIDTH_MIN;
                else
                    m_mnBeginner.m_LabelTitle.width = TITLE_WIDTH_MAX;
                m_mnBeginner.m_LabelTitle.text = m_TownMission.name;
            }
            if (this.m_mnBeginner.m_LabelTimeInfo != null && !String.IsNullOrEmpty(m_TownMission.timeInfo))
                m_mnBeginner.m_LabelTimeInfo.text = MessageManager.I.GetMessage(Message.Common_msg.TOWN_MISSION_TIMEINFO) + m_TownMission.timeInfo;
            if (this.m_mnBeginner.m_LabelStatus != null)
                m_mnBeginner.m_LabelStatus.text = m_TownMission.status;

            ChildNode.transform.parent = m_mnBeginner.m_PlaceTownMissionIcon.transform;

            // 進捗ゲージ
            m_SliderProgless.gameObject.SetActive(true);
            // Progression is cast to float for the slider value.
            m_SliderProgless.value = (float)m_TownMission.Progression;

            if (m_ButtonChallenge != null)
                m_ButtonChallenge.SetActive(m_TownMission.HasDetail);
        }
        else
        {
            if (this.m_mnNormal.m_SpriteBG != null)
            {
                this.m_mnNormal.m_SpriteBG.SetActive(true);
                m_mnNormal.m_SpriteBG.collider.enabled = m_TownMission.HasDetail;
            }
            if (this.m_mnNormal.m_LabelTitle != null)
            {
                if (m_TownMission.HasDetail)
                    m_mnNormal.m_LabelTitle.width = TITLE_WIDTH_MIN;
                else
                    m_mnNormal.m_LabelTitle.width = TITLE_WIDTH_MAX;

                m_mnNormal.m_LabelTitle.text = m_TownMission.name;
            }
            if (this.m_mnNormal.m_LabelTimeInfo != null && !String.IsNullOrEmpty(m_TownMission.timeInfo))
                m_mnNormal.m_LabelTimeInfo.text = MessageManager.I.GetMessage(Message.Common_msg.TOWN_MISSION_TIMEINFO) + m_TownMission.timeInfo;
            if (this.m_mnNormal.m_LabelStatus != null)
                m_mnNormal.m_LabelStatus.text = m_TownMission.status;

            ChildNode.transform.parent = m_mnNormal.m_PlaceTownMissionIcon.transform;

            // 進捗ゲージ
            m_SliderProgless.gameObject.SetActive(true);
            m_SliderProgless.value = (float)m_TownMission.Progression;

            // The NEW mark can appear only on normal rows.
            if (m_TownMission.IsNew)
                m_SpriteNew.SetActive(true);

            if (m_ButtonChallenge != null)
                m_ButtonChallenge.SetActive(m_TownMission.HasDetail);
        }

        // Assigning transform.parent keeps the world position, so local position and scale are
        // reset to place the icon at the placeholder's origin at unit size.
        ChildNode.transform.localPosition = Vector3.zero;
        ChildNode.transform.localScale = Vector3.one;
        
        // The prefab is expected to carry UI_TownMissionIcon, which receives the same mission
        // record as the row.
        m_TownMissionIcon = ChildNode.GetComponent<UI_TownMissionIcon>();
        m_TownMissionIcon.SetTownMission(m_TownMission);
	}

    #endregion

	#region Private functions

    /// <summary>
    /// ボタン（Event Trigger）
    /// </summary>
    /// <param name="buttonObj">ボタンオブジェクト</param>
    private void OnButton(GameObject buttonObj)
    {
        // ボタン種類により処理を分岐
        switch (buttonObj.name)
        {
            // クリア済みタウンミッションをクリック（クリア済みを表示しないようにできるようになる前からいる人用）
            case "Sprite BG (Clear)":
                // Dispatch relies on the background GameObject names matching these strings
                // exactly. Cleared rows use the plain callback, normal and beginner rows use the
                // challenge callback, and any other name is ignored.
                if (m_OnButton != null)
                    m_OnButton(this);
                break;
            // 通常タウンミッションをクリック
            case "Sprite BG (Normal)":
                if (m_OnButtonChallenge != null)
                    m_OnButtonChallenge(this);
                break;
            // 初心者タウンミッションをクリック
            case "Sprite BG (Beginner)":
                if (m_OnButtonChallenge != null)
                    m_OnButtonChallenge(this);
                break;
            default:
                break;
        }
    }
	
    /// <summary>
    /// 高さ取得
    /// </summary>
    /// <returns>高さ</returns>
    public int GetHeight()
    {
        // Fixed row height, independent of which variant or labels are shown.
        return 160;
    }

    #endregion
}
