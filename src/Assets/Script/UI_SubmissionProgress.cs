/*
 * Shows the progress of one quest sub-mission as a small panel and re-evaluates it about once a
 * second. Setup hides every part and sets the title and reward icon. Unless the mission is already
 * cleared or null, Setup then stores the mission and its three check values and calls UpdateView.
 * Update adds UI delta time and calls UpdateView whenever more than a second has built up.
 * UpdateView picks a status from a server response, the mission category or the mission id, reads
 * counters from InGameManager, and fills a bar, a value label or a stage checkbox row. SetSprite
 * then shows the matching status symbol, and other UI reads IsDisableProgress and GetHeightDiff to
 * lay itself out around this panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the mission, its copied check values, the refresh timer and an enemy id cache as
/// per-instance state. currentStatus and height are rewritten on every refresh and are what the
/// public members report.
/// </summary>
public class UI_SubmissionProgress : MonoBehaviour
{
    /// <summary>
    /// セッティング：現在のステータス
    /// </summary>
    private SubMissionStatus currentStatus = SubMissionStatus.Charange;

    /// <summary>
    /// クエスト関連データ
    /// </summary>
    private QuestGenerateModel.SubMission subMission;

    /// <summary>
    /// 更新間隔
    /// </summary>
    private readonly float UPDATE_INTERVAL = 1.0f;

    /// <summary>
    /// サブミッション達成状態更新用タイマー
    /// </summary>
    private float timer;

    /// <summary>
    /// 達成用argValue
    /// </summary>
    private int arg0 = -1;

    /// <summary>
    /// 達成用argValue2
    /// </summary>
    private int arg1 = -1;

    /// <summary>
    /// 達成用argValue3
    /// </summary>
    private int arg2 = -1;

    /// <summary>
    /// エネミーIDキャッシュ
    /// </summary>
    private List<int> cacheEnemyIds;

    /// <summary>
    /// サブミッションカテゴリ
    /// </summary>
    public enum SubMissionCategory {
        /// <summary>
        /// These three values are the only categories IsUpdateByCategory accepts. Missions with any
        /// other category fall through to the id-based switch in UpdateView.
        /// </summary>
        CountLessFoundByEnemyNum    = 8,    // 	敵に発見されてよい数
        CountLessDie                = 9,   	// 	死亡してよい数
        CountEncampmentBattle       = 10,    // 	拠点戦
    }

    /// <summary>
    /// カテゴリフロア種別
    /// </summary>
    private enum AchievementFloorType {
        /// <summary>
        /// Compared against arg2 in the floor-progress branch (id/100 == 13). CHECK_POINT makes the
        /// last floor arg0 itself, while any other value uses arg0 + 1.
        /// </summary>
        DEFAULT         = 0,
        CHECK_POINT     = 1,
    }

    /// <summary>
    /// サブミッション達成状態
    /// </summary>
    private enum SubMissionStatus {
        /// <summary>
        /// None hides rootProgress, makes IsDisableProgress true and makes GetHeightDiff return 0.
        /// Setup sets it for cleared or null missions, and UpdateView sets it for ids or categories
        /// it does not handle.
        /// </summary>
        None    = 0,      // 表示しない
        Charange    = 1,  // 挑戦中
        Clear       = 2,  // クリア
        Failed      = 3,  // 失敗
    }

    /// <summary>
    /// サブミッション名
    /// </summary>
    [SerializeField]
    public UILabel subMissionTitle;

    /// <summary>
    /// サブミッションアイコン
    /// </summary>
    [SerializeField]
    public UISprite subMissionIcon;

    /// <summary>
    /// シャイン
    /// </summary>
    [SerializeField]
    public UISprite subMissionIconShine;

    /// <summary>
    /// 背景画像
    /// </summary>
    [SerializeField]
    private UISprite backImg;

    /// <summary>
    /// ステータスのルート
    /// </summary>
    [SerializeField]
    private GameObject rootProgress;

    /// <summary>
    /// ステータス表示用ルート
    /// </summary>
    [SerializeField]
    private GameObject rootStatusSprite;

    /// <summary>
    /// クリアシンボル状態
    /// </summary>
    [SerializeField]
    private UISprite statusSpriteClear;

    /// <summary>
    /// 失敗シンボル状態
    /// </summary>
    [SerializeField]
    private UISprite statusSpriteFailed;

    /// <summary>
    /// 挑戦中シンボル状態
    /// </summary>
    [SerializeField]
    private UISprite statusSpriteCharange;

    /// <summary>
    /// サブタイトル名
    /// </summary>
    [SerializeField]
    private UILabel valTitleLabel;

    /// <summary>
    /// 値（ラベル用）
    /// </summary>
    [SerializeField]
    private UILabel valLabel;

    /// <summary>
    /// バールート
    /// </summary>
    [SerializeField]
    private GameObject rootBar;

    /// <summary>
    /// バー
    /// </summary>
    [SerializeField]
    private UIProgressBar barObject;

    /// <summary>
    /// バーラベル
    /// </summary>
    [SerializeField]
    private UILabel barLabel;

    /// <summary>
    /// チェックボックスルート
    /// </summary>
    [SerializeField]
    private GameObject rootCheckBox;

    /// <summary>
    /// Serializable so the checkbox list and colours are filled in the inspector. SetCheckBox
    /// drives it once per refresh with one box per stage.
    /// </summary>
    [Serializable]
    public class UI_CheckBoxGroup
    {
        /// <summary>
        /// Number label colours for entered (enable) and never-entered (disable) stages, chosen in
        /// SetEnable.
        /// </summary>
        public Color disableNumColor    = new Color(0.87f, 0.82f, 0.67f);
        public Color enableNumColor     = new Color(0.77f, 0.59f, 0.48f);

        /// <summary>
        /// Box background colours, chosen the same way in SetEnable.
        /// </summary>
        public Color disableBoxBGColor  = new Color(0.75f, 0.75f, 0.75f);
        public Color enableBoxBGColor   = new Color(1f, 1f, 1f);

        // ステージが５つ以上はみ出すので２段書きになる
        public int VERTICAL_MAX_NUM     = 5;

        /// <summary>
        /// The 10 is only the initial capacity. The real entries come from serialization, and
        /// stages beyond the list's count get no box.
        /// </summary>
        public List<UI_CheckBox> checkBoxList = new List<UI_CheckBox>(10);

        /// <summary>
        /// Resets the row: it shows the first stageNum boxes, numbers every label from 1 and hides
        /// every check mark. For example, with stageNum 3 and 10 entries, boxes 0–2 are shown as 1,
        /// 2, 3 and the roots of boxes 3–9 are deactivated.
        /// </summary>
        public void Setup(int stageNum)
        {

            // A null list makes Setup a no-op.
            if (checkBoxList == null)
            {
                return;
            }

            for (int i = 0; i < checkBoxList.Count; ++i)
            {

                bool visible = false;
                if (i < stageNum)
                {
                    visible = true;
                }

                if (checkBoxList[i].boxRootSprite != null)
                {
                    checkBoxList[i].boxRootSprite.gameObject.SetActive(visible);
                }

                if (checkBoxList[i].numLabel != null)
                {
                    // The number label is activated and renumbered for every entry, whether or not
                    // its box is visible.
                    checkBoxList[i].numLabel.gameObject.SetActive(true);
                    checkBoxList[i].numLabel.text = (i + 1).ToString();
                }

                if (checkBoxList[i].checkSprite != null)
                {
                    // Check marks start hidden, so SetEnableCheckMark must run after Setup for
                    // each stage to show them again.
                    checkBoxList[i].checkSprite.gameObject.SetActive(false);
                }
            }

        }

        /// <summary>
        /// 指定インデックスのチェックボックス活性状態へ
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="enable">If set to <c>true</c> enable.</param>
        public void SetEnable(int index, bool enable)
        {
            // Out-of-range indexes and null entries are ignored. This lets the caller pass more
            // stages than there are boxes.
            if (index < 0 || index >= checkBoxList.Count || checkBoxList[index] == null)
            {
                return;
            }

            if (checkBoxList[index].boxRootSprite != null)
            {
                // The enable flag picks between the enabled and disabled colour pairs for the box
                // and its number.
                checkBoxList[index].boxRootSprite.color = enable ? enableBoxBGColor : disableBoxBGColor;
            }

            if (checkBoxList[index].numLabel != null)
            {
                checkBoxList[index].numLabel.color = enable ? enableNumColor : disableNumColor;
            }

            // couldn't enter stage.
            if (!enable)
            {

                // Disabling also hides the check mark. Enabling leaves the mark as it is, so
                // SetEnableCheckMark decides it.
                if (checkBoxList[index].checkSprite != null)
                {
                    checkBoxList[index].checkSprite.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 指定インデックスのチェックマークをセットする
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="isAllEnemyDestroy">If set to <c>true</c> is all enemy destroy.</param>
        public void SetEnableCheckMark(int index, bool isAllEnemyDestroy)
        {

            // Same bounds and null guard as SetEnable.
            if (index < 0 || index >= checkBoxList.Count || checkBoxList[index] == null)
            {
                return;
            }

			if (checkBoxList[index].checkSprite != null)
			{
				// The mark follows the flag directly, so false hides a mark shown earlier.
				checkBoxList[index].checkSprite.gameObject.SetActive(isAllEnemyDestroy);
			}

        }
    }

    /// <summary>
    /// Holds the sprites and label of one checkbox. Any field may be null, and the group checks
    /// each one before use.
    /// </summary>
    [Serializable]
    public class UI_CheckBox
    {
        // ルートのスプライト
        public UISprite boxRootSprite;

        // チェックスプライト
        public UISprite checkSprite;

        // 数字ラベル
        public UILabel numLabel;
    }

    /// <summary>
    /// チェックボックスグループ制御
    /// </summary>
    [SerializeField]
    private UI_CheckBoxGroup checkBoxGroup;

    /// <summary>
    /// 非表示状態（外部参照用）
    /// </summary>
    public bool IsDisableProgress
    {
        get
        {
            // True only while the status is None, which is the case for cleared or null missions
            // and for unhandled ids or categories.
            return currentStatus == SubMissionStatus.None;
        }
    }

    /// <summary>
    /// 最大経過時間秒
    /// </summary>
    [SerializeField]
    private readonly int MAX_ELAPSETIME_SECOND = 9999;

    /// <summary>
    /// 最大カウント数
    /// </summary>
    [SerializeField]
    private readonly int MAX_COUNT_NUM = 999;

    /// <summary>
    /// UI表示高さ
    /// </summary>
    private int height = 40;

    /// <summary>
    /// 通常時の高さ
    /// </summary>
    [SerializeField]
    private readonly int DEFAULT_HEIGHT = 40;

    /// <summary>
    /// 1ラインUIのバック写真の高さ
    /// </summary>
    [SerializeField]
    private readonly int LINE_1_BACKIMG_HEIGHT = 110;

    /// <summary>
    /// ２ラインUIのバック写真の高さ
    /// </summary>
    [SerializeField]
    private readonly int LINE_2_BACKIMG_HEIGHT = 160;

    /// <summary>
    /// 更新処理
    /// </summary>
    private void Update(){
        // subMission is assigned only by Setup when the mission is neither cleared nor null. Until
        // then, no periodic refresh runs.
        if (subMission == null)
        {
            return;
        }
        // Uses TimeManager's UI delta time rather than Unity's Time.deltaTime.
        timer += Singleton<TimeManager>.I.DeltaTimeUI;
        if (timer > UPDATE_INTERVAL)
        {
            // The timer is reset to zero instead of reduced by the interval, so any overshoot is
            // dropped. With 0.3 s frames, the timer reads 0.3, 0.6, 0.9, 1.2 and refreshes at 1.2.
            timer = 0.0f;
            UpdateView();
        }
    }

    /// <summary>
    /// 状態をセットする
    /// </summary>
    public void Setup(QuestGenerateModel.SubMission mission, string name, bool isCleared, int rewardNum, int type)
    {
        
        // 各要素を非表示にしておく
        if (rootBar != null)
        {
            // Every part is hidden first, and UpdateView and the Set* helpers re-enable only what
            // the chosen mission kind needs.
            rootBar.SetActive(false);
        }
        if (rootCheckBox != null)        
        {
            rootCheckBox.SetActive(false);
        }
        if (valTitleLabel != null)
        {
            valTitleLabel.gameObject.SetActive(false);
        }
        if (valLabel != null)
        {
            valLabel.gameObject.SetActive(false);
        }
        if (rootProgress != null)
        {
            rootProgress.SetActive(false);
        }
        if (backImg != null)
        {
            backImg.gameObject.SetActive(false);
        }

        // 報酬用タイトルをセットする
        if (subMissionTitle != null)
        {
            // The caller's name becomes the panel title.
            subMissionTitle.text = name;
        }

        // 報酬アイコンをセットする
        string offIcon = "icn_bonus_s_off";
        // Type 1 selects the alternative "off" sprite name, and every other type keeps the default
        // one.
        if (type == 1)
        {
            offIcon = "icn_bonus_s_random_off";
        }
        // The shine sprite is shown exactly when the mission is already cleared.
        subMissionIconShine.gameObject.SetActive(isCleared);

        // With no reward (rewardNum of 0 or less), the icon's sprite name is set to null.
        // Otherwise the "on" sprite is used when cleared and the chosen "off" sprite when not.
        if (0 < rewardNum)
        {
            subMissionIcon.spriteName = (isCleared) ? "icn_bonus_s_on" : offIcon;
        }
        else
        {
            subMissionIcon.spriteName = null;
        }
		
        // Cleared or null missions get status None and default height and skip UpdateView.
        // SetSprite(None) then hides rootProgress.
        if (isCleared || mission == null)
        {
            height = DEFAULT_HEIGHT;
            currentStatus = SubMissionStatus.None;
            SetSprite(currentStatus);
            return;
        }

        // The check values are copied once here, and every later refresh reads these copies rather
        // than the mission fields.
        height = DEFAULT_HEIGHT;
        subMission = mission;
        arg0 = mission.checkValue;
        arg1 = mission.checkValue2;
        arg2 = mission.checkValue3;
        // Runs the first evaluation immediately instead of waiting up to a second for Update.
        UpdateView();
        
    }

    /// <summary>
    /// 状態セッティング
    /// </summary>
    /// <param name="status">Status.</param>
    private void SetSprite(SubMissionStatus status)
    {

        // ステータス表示用ルートを活性させておく
        if (rootStatusSprite != null)
        {
            // The status root is activated for every status, including None.
            rootStatusSprite.SetActive(true);
        }

        // スプライトを切り替える
        switch (status)
        {
            case SubMissionStatus.None :

                // None only hides rootProgress and leaves the three symbol sprites in whatever
                // state they had.
                if (rootProgress != null)
                {
                    rootProgress.SetActive(false);
                }

                break;

            case SubMissionStatus.Charange :
                
                if (statusSpriteCharange != null)
                {
                    statusSpriteCharange.gameObject.SetActive(true);
                }
                if (statusSpriteClear != null)
                {
                    statusSpriteClear.gameObject.SetActive(false);
                }
                if (statusSpriteFailed != null)
                {
                    statusSpriteFailed.gameObject.SetActive(false);
                }
                break;
                
            case SubMissionStatus.Clear:
                if (statusSpriteCharange != null)
                {
                    statusSpriteCharange.gameObject.SetActive(false);
                }
                if (statusSpriteClear != null)
                {
                    statusSpriteClear.gameObject.SetActive(true);
                }
                if (statusSpriteFailed != null)
                {
                    statusSpriteFailed.gameObject.SetActive(false);
                }
                break;
                
            case SubMissionStatus.Failed:
                if (statusSpriteCharange != null)
                {
                    statusSpriteCharange.gameObject.SetActive(false);
                }
                if (statusSpriteClear != null)
                {
                    statusSpriteClear.gameObject.SetActive(false);
                }
                if (statusSpriteFailed != null)
                {
                    statusSpriteFailed.gameObject.SetActive(true);
                }
                break;
                
            // Only reached for values outside the four members. It turns on the challenge symbol
            // without hiding the other two.
            default:
                
                if (statusSpriteCharange != null)
                {
                    statusSpriteCharange.gameObject.SetActive(true);
                }
                break;

        }
    }

    /// <summary>
    /// 高さの差（外部参照用）
    /// </summary>
    /// <returns>The height diff.</returns>
    public int GetHeightDiff()
    {
        // A hidden panel contributes no extra height.
        if (currentStatus == SubMissionStatus.None)
        {
            return 0;
        }

        // height comes from SetBackImageHeight. For example, a bar or one-line row gives 110 − 40
        // = 70, a two-line checkbox row gives 160 − 40 = 120, and the unhandled case gives 40 − 40
        // = 0.
        return height - DEFAULT_HEIGHT;
    }

    /// <summary>
    /// バーをセットする
    /// </summary>
    /// <returns>The progress bar.</returns>
    /// <param name="val">Value.</param>
    /// <param name="text">Text.</param>
    private SubMissionStatus SetProgressBar(float val, string text)
    {

        // バーがセットされていれば
        if (barObject != null)
        {
            // アクティブに
            rootBar.SetActive(true);

            // 値を正規化
            if (val < -1.0f)
            {
                val = 0.0f;
            }
            if (val > 1.0f)
            {
                // Values above 1 are capped, so over-completion such as 12 of 10 chains shows as a
                // full bar.
                val = 1.0f;
            }

            // 値をセットする
            barObject.value = val;
        }

        // ラベルがセットされていれば
        if (barLabel != null)
        {
            if (text == null)
            {
                // A null label text is shown as an empty string.
                text = string.Empty;
            }
            barLabel.text = text;
        }

        // １ラインの高さをセットする
        SetBackImageHeight(LINE_1_BACKIMG_HEIGHT);

        // Clear only when the ratio reaches 1. For example, 5 chains against a target of 5 gives
        // 1.0 and Clear, while 4 of 5 gives 0.8 and Charange. A bar never reports Failed.
        return (val >= 1) ? SubMissionStatus.Clear : SubMissionStatus.Charange;
    }

    // ステージ通過数用（チェックボックス）
    // 挑戦中か
    private SubMissionStatus SetCheckBox()
    {

        // グループが生成されていないなら
        if (checkBoxGroup == null || !Singleton<InGameManager>.IsValid() || Singleton<InGameManager>.I.stages == null)
        {
            // Without a group, a valid InGameManager or its stages, the mission stays in challenge
            // and no boxes are touched.
            return SubMissionStatus.Charange;
        }

        // ルートを活性させておく
        if (rootCheckBox != null)
        {
            rootCheckBox.SetActive(true);
        }

        // stageの数を取得しておく
        int stageMax = Singleton<InGameManager>.I.stages.Count;

        // 目標ステージ全てに出現して倒さないとクリアにはならないので、その判断を作る
        bool checkClear             = false;
        // Holds one flag per stage. The dictionary's enumeration order supplies the same index for
        // the flags and the checkboxes.
        bool[] checkedStages        = new bool[stageMax];

        // Without a result or destroyed-enemy list, checkClear stays false and the boxes are not
        // set up, so the status is Charange.
        if (Singleton<InGameManager>.I.result != null && Singleton<InGameManager>.I.result.destroyEnemyIds != null)
        {
            int stageIndex = 0;
            // Starts as cleared, and any single stage that fails turns it off. With 3 stages where
            // the second was never entered, the result is Charange. With all entered and every
            // enemy destroyed, it is Clear.
            checkClear = true;
            // The row is reset on every refresh, so the marks reflect only the current result.
            checkBoxGroup.Setup(Singleton<InGameManager>.I.stages.Count);
            foreach (KeyValuePair<int, InGameManager.Stage> stage in Singleton<InGameManager>.I.stages)
            {
                // A stage counts only if it was entered and IsAllEnemyDestroyed accepts the
                // destroyed ids. Those ids are converted to an int array again for each stage.
                if (!stage.Value.neverEnter && stage.Value.IsAllEnemyDestroyed(Util.XorIntListToIntArray(Singleton<InGameManager>.I.result.destroyEnemyIds)))
                {
                    checkedStages[stageIndex] = true;
                }
                else
                {
                    // 一回でも失敗すれば、クリアはできない
                    checkedStages[stageIndex]   = false;
                    checkClear                  = false;
                }

                // Never-entered stages get the disabled colours and no check mark.
                checkBoxGroup.SetEnable(stageIndex, !stage.Value.neverEnter);

                checkBoxGroup.SetEnableCheckMark(stageIndex, checkedStages[stageIndex]);

                stageIndex++;
            }
        }

        // フロア指定、ステージ指定
        if (Singleton<InGameManager>.I.IsTowerTimeAttack || Singleton<InGameManager>.I.IsTowerAttack)
        {
            // Tower time-attack and tower-attack modes label the row with the floor message, and
            // other modes use the stage message.
            SetValNameLabel(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_FLOOR));
        }
        else
        {
            SetValNameLabel(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_STAGE));
        }

        // ２ラインの高さをセットする
        int backImgHeight = (stageMax <= checkBoxGroup.VERTICAL_MAX_NUM) ? LINE_1_BACKIMG_HEIGHT : LINE_2_BACKIMG_HEIGHT;
        // Up to VERTICAL_MAX_NUM (5) stages fit in one line with height 110. More stages switch to
        // 160. For example, 6 stages gives 160 and a GetHeightDiff of 120.
        SetBackImageHeight(backImgHeight);

        return checkClear ? SubMissionStatus.Clear : SubMissionStatus.Charange;
    }

    /// <summary>
    /// タイマーをセットする
    /// </summary>
    /// <returns>The timer.</returns>
    /// <param name="time">Time.</param>
    private SubMissionStatus SetTimer(float time)
    {
        // Partial seconds round up, so 12.1 s counts as 13.
        int elapseseconds = Mathf.CeilToInt(time);

        SetValNameLabel(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_ELAPSETIME));

        // 経過タイム
        if (valLabel != null)
        {
            valLabel.gameObject.SetActive(true);
            // GetTimeText replaces times above MAX_ELAPSETIME_SECOND with a limit message.
            valLabel.text = GetTimeText(elapseseconds);
        }
        SetBackImageHeight(LINE_1_BACKIMG_HEIGHT);

        // arg0 is divided by 1000 with integer truncation before being compared with whole
        // seconds. With arg0 60000, 60 s is still Charange and 61 s is Failed. A timer never
        // reports Clear.
        return (elapseseconds <= (arg0 / 1000)) ? SubMissionStatus.Charange : SubMissionStatus.Failed;
    }

    /// <summary>
    /// カウンターをセットする
    /// </summary>
    /// <returns>The counter.</returns>
    private SubMissionStatus SetCounter(int num, int maxNum)
    {
        // counter is the remaining allowance. With maxNum 3, a num of 3 leaves 0 and stays
        // Charange, while 4 gives −1 and Failed.
        int counter = maxNum - num;
        string inftext = string.Empty;
        // Above MAX_COUNT_NUM (999), the label shows the limit message formatted with 999 instead
        // of the count. The status is still computed from the real count.
        if (num > MAX_COUNT_NUM)
        {
            inftext = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SUBMISSION_PROGRESS_LIMITOVER_COUNTER), MAX_COUNT_NUM);           
        }
        else
        {
            inftext = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_TIMES), num);
        }

        if (valLabel != null)
        {
            valLabel.gameObject.SetActive(true);
            valLabel.text = inftext;
        }
        SetBackImageHeight(LINE_1_BACKIMG_HEIGHT);

        return (counter >= 0) ? SubMissionStatus.Charange : SubMissionStatus.Failed;
    }

    /// <summary>
    /// 背景画像の高さをセットする
    /// </summary>
    /// <param name="h">The height.</param>
    private void SetBackImageHeight(int h)
    {
        // height is recorded even if backImg is missing or h is negative, so GetHeightDiff follows
        // the requested height.
        height = h;
        
        // Negative heights are never applied to the sprite.
        if (backImg != null && h >= 0)
        {
            backImg.height = h;
        }
    }

    /// <summary>
    /// 名前をセットする
    /// </summary>
    /// <param name="name">Name.</param>
    private void SetValNameLabel(string name)
    {
        if (valTitleLabel != null)
        {
            // Shows the caption above the value, such as the elapsed-time, floor or stage message.
            valTitleLabel.gameObject.SetActive(true);
            valTitleLabel.text = name;
        }
    }

    /// <summary>
    /// （ｘ／ｙ）の文字列を返す
    /// </summary>
    /// <returns>The fraction text.</returns>
    /// <param name="x">Numerator.</param>
    /// <param name="y">Denominator.</param>
    private string GetFractionText(int x, int y)
    {
        // The numerator is capped at the denominator, so 7 of 5 is shown as 5 and 5. Only the text
        // changes, not the ratio that the caller passes to SetProgressBar.
        if (x > y) 
        {
            x = y;
        }
        // The message is used as a format string with x and y as arguments 0 and 1.
        return string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MUTUALFOLLOW_FOLLOW_COUNT), x, y);
    }

    /// <summary>
    /// 時間のテキストを返す
    /// </summary>
    /// <returns>The time text.</returns>
    /// <param name="time">Time.</param>
    private string GetTimeText(int time)
    {
        // Times above 9999 show the limit message formatted with 9999. Smaller times show the
        // number followed by the seconds message.
        if (time > MAX_ELAPSETIME_SECOND)
        {
            return string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SUBMISSION_PROGRESS_LIMITOVER_TIME), MAX_ELAPSETIME_SECOND);
        }
        return time.ToString() + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_SECOND);
    }

    /// <summary>
    /// XORInt値取得
    /// </summary>
    /// <returns>The xorin t value.</returns>
    /// <param name="val">Value.</param>
    private int GetXorIntVal(XorInt val)
    {
        // A null XorInt reads as 0, so a missing counter behaves like "nothing happened" in the
        // checks below.
        int value = 0;
        if (val != null)
        {
            value = val.value;
        }
        return value;
    }

    /// <summary>
    /// ビューを更新する
    /// </summary>
    private void UpdateView()
    {

        // 背景をアクティブにしておく
        if (backImg != null)
        {
            // Brings back the background that Setup hid.
            backImg.gameObject.SetActive(true);
        }

        // ステータスバーをアクティブにしておく
        if (rootProgress != null)
        {
            // Brings back rootProgress. A result of None later hides it again through SetSprite.
            rootProgress.SetActive(true);
        }

        // Falls back to id 0 when no mission is stored.
        int id = 0;
        if (subMission != null)
        {
            id = subMission.id;
        }

        // 挑戦中状態をセットしておく
        currentStatus = SubMissionStatus.Charange;
        // Each refresh starts from Charange and one-line height, and the branches below overwrite
        // both as needed.
        SetBackImageHeight(LINE_1_BACKIMG_HEIGHT);

        // レスポンスが入っているなら
        if (subMission.IsValidRespons)
        {
            // Once a response is present, the result is fixed by IsClearAtStart. No counters are
            // read and no bar or labels are filled.
            currentStatus = subMission.IsClearAtStart ? SubMissionStatus.Clear : SubMissionStatus.Failed;
        }
        else if (IsUpdateByCategory())
        {
            // Category-driven missions skip the id switch entirely.
            UpdateByCategory();
        }
        else
        {
            // id/100が0ならIDそのもので判定する
            if (id / 100 == 0)
            {
                // Ids below 100 are matched exactly. Larger ids are matched by their hundreds, so
                // 213 falls into hundreds group 2, the timer.
                switch (id)
                {
                    // Id 1 tracks stages cleared of all enemies through the checkbox row.
                    case 1 :

                        currentStatus = SetCheckBox();
                        break;

                    case 2 :

                        // Id 2 counts treasure groups across all stages. For example, groups of 3
                        // and 2 with 4 opened give 0.8 and "4/5", and the mission becomes Clear
                        // once all 5 are opened.
                        int totalTreasureNum = 0;
                        int openedTreasureNum = 0;
                        foreach (KeyValuePair<int, InGameManager.Stage> stagePair in Singleton<InGameManager>.I.stages)
                        {
                            if (stagePair.Value == null || stagePair.Value.data == null)
                            {
                                continue;
                            }
                            // SetupTreasureGroup runs before treasureGroups is read on every
                            // refresh, and stages or groups that are still null are skipped.
                            stagePair.Value.data.SetupTreasureGroup();
                            List<QuestGenerateModel.Stage.TreasureGroup> treasureGroups = stagePair.Value.data.treasureGroups;
                            if (treasureGroups == null)
                            {
                                continue;
                            }
                            totalTreasureNum += treasureGroups.Count;
                            for (int i = 0; i < treasureGroups.Count; i++)
                            {
                                if (treasureGroups[i].IsOpened)
                                {
                                    openedTreasureNum++;
                                }
                            }
                        }
                        float treasureProgress = 0f;
                        // With no treasure at all, progress stays 0 and the mission remains in
                        // challenge.
                        if (totalTreasureNum > 0)
                        {
                            treasureProgress = (float)openedTreasureNum / totalTreasureNum;
                        }
                        currentStatus = SetProgressBar(treasureProgress, GetFractionText(openedTreasureNum, totalTreasureNum));
                        break;

                    case 10 :

                        // Ids 10, 11, 18, 19, 24, 25, 26 and 29 share one zero-tolerance rule: a
                        // count of 0 stays Charange and any positive count is Failed. None of them
                        // reports Clear.
                        int deadNum = GetXorIntVal(Singleton<InGameManager>.I.result.TotalDeadNum);
                        currentStatus = (deadNum <= 0) ? SubMissionStatus.Charange : SubMissionStatus.Failed;
                        break;

                    case 11 :

                        int disorderNum = GetXorIntVal(Singleton<InGameManager>.I.result.TotalBadStatusNum);
                        currentStatus = (disorderNum <= 0) ? SubMissionStatus.Charange : SubMissionStatus.Failed;
                        break;

                    case 15:
                    case 16:
                    case 17:

                        // Ids 15–17 compare the best chain with the arg0 target. For example, 7
                        // against 10 gives 0.7 and "7/10". An arg0 of 0 or less leaves progress at
                        // 0.
                        int chainNum = GetXorIntVal(Singleton<InGameManager>.I.result.MaxChainNum);
                        float comboMax = 0f;
                        if (arg0> 0)
                        {
                            comboMax = (float)chainNum / arg0;
                        }
                        currentStatus = SetProgressBar(comboMax, GetFractionText(chainNum, arg0));
                        break;

                    case 18:

                        int helperDeadNum = GetXorIntVal(Singleton<InGameManager>.I.result.TotalHelperDeadNum);
                        currentStatus = (helperDeadNum <= 0) ? SubMissionStatus.Charange : SubMissionStatus.Failed;
                        break;

                    case 19:

                        int gimaickDamageNum = GetXorIntVal(Singleton<InGameManager>.I.result.TotalDamageNumFromPlacementObject);
                        currentStatus = (gimaickDamageNum <= 0) ? SubMissionStatus.Charange : SubMissionStatus.Failed;
                        break;

                    case 24 :

                        int totalDamage = GetXorIntVal(Singleton<InGameManager>.I.result.TotalDamageAmount);
                        currentStatus = (totalDamage <= 0) ? SubMissionStatus.Charange : SubMissionStatus.Failed;
                        break;

                    case 25 :

                        int skillUseNum = GetXorIntVal(Singleton<InGameManager>.I.result.TotalUseActionSkillNum);
                        currentStatus = (skillUseNum <= 0) ? SubMissionStatus.Charange : SubMissionStatus.Failed;
                        break;

                    case 26 :

                        int healUseNum = GetXorIntVal(Singleton<InGameManager>.I.result.TotalUseHealActionSkillNum);
                        currentStatus = (healUseNum <= 0) ? SubMissionStatus.Charange : SubMissionStatus.Failed;
                        break;

                    case 29:

                        int thcdNum = GetXorIntVal(Singleton<InGameManager>.I.result.TotalDamageNum);
                        currentStatus = (thcdNum <= 0) ? SubMissionStatus.Charange : SubMissionStatus.Failed;
                        break;

                    default :
                        // Unknown ids hide the panel. height returns to the default, overriding
                        // the 110 set above.
                        currentStatus = SubMissionStatus.None;
                        height = DEFAULT_HEIGHT;
                        break;

                }
            }
            else
            {
                // IDの上位桁で判定する
                switch(id / 100)
                {
                    case 2 :

                        // Hundreds group 2 is a time limit checked by SetTimer against the play
                        // timer.
                        float matterTime = Singleton<InGameManager>.I.playingTimer;
                        currentStatus = SetTimer(matterTime);
                        break;

                    case 11:
                        // Hundreds group 11 counts TotalDamageNum against the arg0 allowance
                        // through SetCounter.
                        int stageLength = GetXorIntVal(Singleton<InGameManager>.I.result.TotalDamageNum);
                        currentStatus = SetCounter(stageLength, arg0);
                        break;

                    case 13:
                        
                        // Hundreds group 13 is floor progress. With arg0 10, the target is 11
                        // floors, so floor 11 gives Clear. With CHECK_POINT in arg2, the target is
                        // 10. An arg0 of 0 or less leaves the Charange that was set above.
                        int floorLevel = Singleton<InGameManager>.I.TowerAttackFloorLevel;
                        float totalFloorTimes = 0;
                        if (arg0 > 0)
                        {
                            int floorMax = arg0 + 1;
                            // チェックポイント指定の時は最終階がarg0
                            if (arg2 == (int)AchievementFloorType.CHECK_POINT){
                                floorMax = arg0;
                            }
                            totalFloorTimes = ((float)floorLevel) / floorMax;
                            currentStatus = SetProgressBar(totalFloorTimes, GetFractionText(floorLevel, floorMax));
                        } else if (arg0 == 0)
                        {
                            // 挑戦中のまま
                            currentStatus = SubMissionStatus.Charange;
                        }
                        break;

                    case 14:

                        // Hundreds groups 14 and 15 apply the same allowance rule to
                        // placement-object damage and bad statuses.
                        int gimaickDamageNum = GetXorIntVal(Singleton<InGameManager>.I.result.TotalDamageNumFromPlacementObject);
                        currentStatus = SetCounter(gimaickDamageNum, arg0);
                        break;

                    case 15:

                        int disorderNum = GetXorIntVal(Singleton<InGameManager>.I.result.TotalBadStatusNum);
                        currentStatus = SetCounter(disorderNum, arg0);
                        break;

                    case 20:
                        // Hundreds group 20 counts caught items of kind arg1 against the target
                        // arg2. An arg2 of 0 or less gives progress 0.
                        int currentCatchNum = Singleton<InGameManager>.I.GetCatchItemNum(arg1);

                        float catchNumProgress = 0f;
                        if (arg2 > 0)
                        {
                            catchNumProgress = (float)currentCatchNum / arg2;
                        }

                        currentStatus = SetProgressBar(catchNumProgress, GetFractionText(currentCatchNum, arg2));
                        break;

                    case 22:
                        // Hundreds group 22 counts every destroyed-enemy entry against arg0.
                        int destroyLength = Singleton<InGameManager>.I.result.destroyEnemyIds.Count;
                        int destroyMax = arg0;
                        float destoryProgress = (float)destroyLength / destroyMax;
                        currentStatus = SetProgressBar(destoryProgress, GetFractionText(destroyLength, destroyMax));
                        break;

                    case 25:

                        // Hundreds group 25 builds the id cache only on the first refresh. It
                        // collects enemies whose parameter monsterId equals arg0, linked to them
                        // through smonId. Setup does not clear this cache.
                        if (cacheEnemyIds == null)
                        {
                            cacheEnemyIds = new List<int>();
                            foreach (QuestGenerateModel.Stage stage in Singleton<InGameManager>.I.generate.stageDatas)
                            {
                                IEnumerable<QuestGenerateModel.Stage.EnemyParam> l = stage.stageEnemyParams.Where(p => (int)p.monsterId == arg0);
                                foreach (QuestGenerateModel.Stage.EnemyParam param in l)
                                {
                                    XorInt smonId = param.smonId;
                                    IEnumerable<QuestGenerateModel.Stage.Enemy> l2 = stage.stageEnemies.Where(e => e.smonId == (int)smonId);
                                    foreach (QuestGenerateModel.Stage.Enemy enemy in l2)
                                    {
                                        // Contains keeps each enemy id in the cache only once.
                                        if (!cacheEnemyIds.Contains(enemy.id))
                                        {
                                            cacheEnemyIds.Add(enemy.id);
                                        }
                                    }
                                }
                            }
                        }
                        int destroyEnemyLength = 0;
                        // Counts each destroyed entry whose id is in the cache, and the inner
                        // break stops it from being counted more than once per entry.
                        for (int i = 0; i < Singleton<InGameManager>.I.result.destroyEnemyIds.Count; i++)
                        {
                            int destroyEnemyId = GetXorIntVal(Singleton<InGameManager>.I.result.destroyEnemyIds[i]);
                            for (int j = 0; j < cacheEnemyIds.Count; j++)
                            {
                                if (cacheEnemyIds[j] == destroyEnemyId)
                                {
                                    ++destroyEnemyLength;
                                    break;
                                }
                            }
                        }
                        // arg1 is the number of matching enemies to destroy, and the ratio fills
                        // the bar.
                        int destroyEnemyMax = arg1;
                        float enemyDestoryProgress = (float)destroyEnemyLength / destroyEnemyMax;
                        currentStatus = SetProgressBar(enemyDestoryProgress, GetFractionText(destroyEnemyLength, destroyEnemyMax));
                        break;

                    default :
                        // Unhandled hundreds groups hide the panel, like unknown small ids.
                        currentStatus = SubMissionStatus.None;
                        height = DEFAULT_HEIGHT;
                        break;

                }
            }
        }

        // スプライトセット
        SetSprite(currentStatus);
    }

    /// <summary>
    /// カテゴリ条件にそって、達成状態をアップデートする
    /// </summary>
    private void UpdateByCategory()
    {
        // Only called after IsUpdateByCategory returned true, so only the three named categories
        // reach this switch.
        switch ((SubMissionCategory)subMission.category)
        {
            case SubMissionCategory.CountLessFoundByEnemyNum:
                // With a positive arg0, enemy discoveries are checked as an allowance through
                // SetCounter. Otherwise any discovery is Failed.
                int found = GetXorIntVal(Singleton<InGameManager>.I.result.TotalFoundByEnemyCount);
                if (arg0 > 0)
                {
                    currentStatus = SetCounter(found, arg0);
                }
                else
                {
                    currentStatus = (found <= 0) ? SubMissionStatus.Charange : SubMissionStatus.Failed;
                }
                break;
            case SubMissionCategory.CountLessDie:
                // Deaths follow the same rule: an allowance when arg0 is positive, zero tolerance
                // otherwise.
                int deadNum = GetXorIntVal(Singleton<InGameManager>.I.result.TotalDeadNum);
                if (arg0 > 0)
                {
                    currentStatus = SetCounter(deadNum, arg0);
                }
                else
                {
                    currentStatus = (deadNum <= 0) ? SubMissionStatus.Charange : SubMissionStatus.Failed;
                }
                break;
            case SubMissionCategory.CountEncampmentBattle:
                // One is subtracted from both the alive defence targets and arg0, and both are
                // floored at 0. With arg0 4, the total is 3, so 3 alive targets give "2/3" and
                // Charange, while 4 alive give 3/3 and Clear. A total of 0 leaves progress at 0.
                int damageLebuild = Singleton<StageManager>.I.GetAliveDefenceTargetObjectNum() - 1;
                if (damageLebuild < 0)
                {
                    damageLebuild = 0;
                }
                float damageRebuildProgress = 0f;
                int defaultRebuild = arg0 - 1;
                if (defaultRebuild < 0)
                {
                    defaultRebuild = 0;
                }
                if (defaultRebuild > 0)
                {
                    damageRebuildProgress = (float)damageLebuild / defaultRebuild;
                }
                currentStatus = SetProgressBar(damageRebuildProgress, GetFractionText(damageLebuild, defaultRebuild));
                break;
            default:
                // Not reached from UpdateView, which calls this method only for the three handled
                // categories.
                currentStatus = SubMissionStatus.None;
                height = DEFAULT_HEIGHT;
                break;
        }
    }

    /// <summary>
    /// IDではなくカテゴリを条件に、達成状態をアップデートする場合にtrue
    /// </summary>
    /// <returns>The update by categoty.</returns>
    private bool IsUpdateByCategory()
    {
        // Returns true only for the three named categories. For CountLessDie it also sets
        // currentStatus, which UpdateByCategory recomputes right after.
        switch ((SubMissionCategory)subMission.category)
        {
            case SubMissionCategory.CountLessFoundByEnemyNum:
                return true;

            case SubMissionCategory.CountLessDie:
                int deadNum = GetXorIntVal(Singleton<InGameManager>.I.result.TotalDeadNum);
                currentStatus = (deadNum <= 0) ? SubMissionStatus.Charange : SubMissionStatus.Failed;
                return true;

            case SubMissionCategory.CountEncampmentBattle:
                return true;

            default:
                return false;
        }
    }
}
