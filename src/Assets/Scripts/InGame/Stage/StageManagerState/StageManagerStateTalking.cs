/*
 * Runs a story talk during a stage. Start stops the local player's charge and action, hides the
 * virtual stick, and opens the talk named talkName through the common UI. When the talk closes,
 * the callback re-enables the sleep timeout outside coop, sends a read log to the server, and then
 * invokes OnTalkComplete. Update always returns the same state and IsInputEnable returns false, so
 * player input stays blocked and leaving the state depends on code outside Update.
 */
using UnityEngine;
using System;

//==============================================================================
// ゲーム進行ステートマシン
// [進行ステート]会話中
//==============================================================================
public class StageManagerStateTalking : StageManagerStateBase
{

    public enum LogType
    {
        None    = -1,
        Start   = 0,
        End     = 1
    }

    public string               talkName    = string.Empty;
    /// <summary>
    /// Decides whether a read log is sent and which one. None sends nothing, while Start and End
    /// are sent as seType 0 and 1.
    /// </summary>
    public LogType              logType     = LogType.None;
    public bool                 IsEndTalking;
    /// <summary>
    /// Called after the read log request is sent; when null, the call is skipped.
    /// </summary>
    public Action OnTalkComplete;

	public	StageManagerStateTalking(StageManager sm) : base(sm) {
	}

	public	override int GetID()
	{ return (int)StageManager.StateID.Talking; }

	/// <summary>ステート開始時処理(1回)</summary>
	public	override void Start()
	{
		// プレイヤーの攻撃を止める.
		if (CharacterManager.I.myChara != null) {
			UserController uc = CharacterManager.I.myChara.controller as UserController;
			uc.ResetCharge(false);
			CharacterManager.I.myChara.ForceCancelAction();
		}
		InGameManager.I.virtualStick.SetVirtualStickDisp(false);

        UIManager.I.CommonUI.OpenTalk(talkName, owner.gameObject, (bool hasSkipped) => {
            if (!Singleton<CoopManager>.I.IsCoop)
            {
                GlobalDataManager.I.SetSleepTimeOutEnable( true,15.0f);
            }
            this.SendTalkReadLog(hasSkipped);
            if (OnTalkComplete != null)
            {
                OnTalkComplete();
            }
        });
	}

	/// <summary>更新処理</summary>
	public	override IState Update()
	{
		return this;
	}

	/// <summary>ステート終了前処理(1回)</summary>
	public	override void OnExit(IState prev_state)
	{
	}

    /// <summary> プレイヤーの入力処理を走らせない（タイムスキップなどの処理に引っかかって会話が終了してしまう対策） </summary>
    public override bool IsInputEnable() {
        return false;
    }

    private void SendTalkReadLog(bool hasSkipped)
    {
        if (logType == LogType.None)
        { return; }

        // The logged difficulty follows the retry rules. Explore and infinite quests use EASY, an
        // event quest uses the saved difficulty for its location, and anything else uses the last
        // chosen difficulty.
        int hard = 0;
        if (GlobalDataManager.I.isExploreQuest)
        {
            hard = (int)Refer.QuestHard.EASY;
        }
        else if( InGameManager.I.IsInfinite )
        {
            hard = (int)Refer.QuestHard.EASY;
        }
        else if( GlobalDataManager.I.m_CommonSaveData.isLastQuestEvent ) {
            hard = (int)GlobalDataManager.I.m_CommonSaveData.GetLastSelectEventDifficulty( GlobalDataManager.I.m_CurrentQuest.locationId);
        }
        else
        {
            hard = GlobalDataManager.I.m_CommonSaveData.lastQuestDifficultyValue;
        }

        QuestTalkReadLogModel.RequestLogSendForm sendForm = new QuestTalkReadLogModel.RequestLogSendForm();
        sendForm.qid = GlobalDataManager.I.m_CurrentQuest.questId;
        sendForm.sid = this.owner.CurrentStage.data.stageId;
        sendForm.hard = hard;
        sendForm.seType = (int)this.logType;
        sendForm.skipFlg = hasSkipped ? ( int )Refer.SsTalkReadType.SKIPPED : ( int )Refer.SsTalkReadType.NORMAL;

        // The reply is not used: the empty callback neither checks for errors nor resends.
        NetworkManager.I.Request<QuestTalkReadLogModel.RequestLogSendForm, QuestTalkReadLogModel>
            (QuestTalkReadLogModel.addres, sendForm, delegate (QuestTalkReadLogModel talkReadLog) {

            });
    }
}
