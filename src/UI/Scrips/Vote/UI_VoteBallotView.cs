/*
 * Shows the ballot screen for one vote candidate. SetVoteCandicate must be called before Setup,
 * because Setup reads the candidate right away. Setup fills the rank, count labels and buttons,
 * then starts a coroutine that loads the candidate's model, motions, bust image and voices, plays
 * an entry motion and a greeting voice. The player picks a ticket count with the +/- buttons, by
 * tapping or by holding, and Update speeds up the change while a button is held. OnBallot confirms
 * the count and passes it to OnPushBallot. The owner then calls OnCompleteBallot, which refreshes
 * the counts and plays a reaction.
 */
using System.Collections.Generic;
using UnityEngine;
using Param = VoteTopModel.Param;
using Candicate = VoteTopModel.VoteCandicateInfo;

public class UI_VoteBallotView : UI_VoteViewBase
{
	#region SerializeField
	[SerializeField] private UITexture m_CharaTexture;
	[SerializeField] private Transform m_CharacterLocator;
	[SerializeField] private UILabel m_BallotNumLabel;
	[SerializeField] private UILabel m_HaveTicketNumLabel;
	[SerializeField] private UILabel m_SelectTicketLabel;
	[SerializeField] private UIButton m_BallotButton;
	[SerializeField] private UIButton m_PlusSelectButton;
    [SerializeField] private UIButton m_MinusSelectButton;
    [SerializeField] private GameObject m_NotOwnTicketObject;
    [SerializeField] private UnitInfo m_UnitInfo;
    [SerializeField] private UI_VoteRankingNum m_RankNum;
    #endregion

    /// <summary>
    /// Highest selectable ticket count. OnUpdateHaveTicketNum copies it from hasTicketNum, and
    /// AddSelectTicketNum clamps the selection to it.
    /// </summary>
    private int m_LimitNum;
    private int m_SelectTicketNum = 0;

	private GameObject			m_CharaModel;
	/// <summary>
	/// Set by SetVoteCandicate. Setup reads userInfo from it and the loading coroutine reads card
	/// from it, so it must not be null when Setup runs.
	/// </summary>
	private VoteTopModel.VoteCandicateInfo m_SelectCharacter = null;
	/// <summary>
	/// GetAssetPaths fills these paths. Each motion path is also the name its clip is registered
	/// under on the model's Animation, so the Play calls use the same strings.
	/// </summary>
	private string				CharaModelPath = string.Empty;
	private string				CharaIdleMotionPath	= string.Empty;
	private string				CharaGreetMotionPath = string.Empty;
	private string				CharaBowMotionPath = string.Empty;
	private string				CharaImagePath = string.Empty;

	// 投票ボタンを押した時に呼ばれる
	public System.Action<VoteTopModel.VoteCandicateInfo, int> OnPushBallot = null;

	#region LongPress


	/// <summary>
	/// True from OnPress until ResetLongPress. Update only changes the count while this is set.
	/// </summary>
	private bool isLongPress = false;
    /// <summary>
    /// Total seconds the button has been held; it sets the step interval in Update.
    /// </summary>
    private float longPressTime = 0f;
    /// <summary>
    /// Seconds since the last long-press step.
    /// </summary>
    private float additiveTime = 0f;

    /// <summary>
    /// Tickets added per long-press step: +1 or -1 from OnPress, switched to ±10 after five
    /// seconds.
    /// </summary>
    private int addSelectNum = 0;
    #endregion

    public override void Setup(Param data)
    {
        base.Setup(data);

        if (Singleton<GraphicsManager>.IsValid())
        {
            // The light direction is changed only while this view is up; Clean resets it.
            Singleton<GraphicsManager>.I.SetLightDirection(new Vector4(-0.4f, 0.0f, 1f, 0f));
        }
        m_SelectTicketNum = 0;
        m_CharaTexture.gameObject.SetActive(false);

        var rank = m_CurrentData.GetRankInfo(m_SelectCharacter.userInfo.id);
        m_UnitInfo.SetupCharacter(m_SelectCharacter, rank);
        m_RankNum.SetupRankSprite(rank, IsFinishBallot());

        // OnUpdateHaveTicketNum has to run before OnUpdateSelectTicketNum, because the button
        // states compare the selection against the m_LimitNum it sets.
        OnUpdateCharacterBallotNum();
        OnUpdateHaveTicketNum();
        OnUpdateSelectTicketNum();

        StartCoroutine(SetupCharacterImp());
    }

	private System.Collections.IEnumerator SetupCharacterImp()
	{
        // Card data and the action table bundle finish loading before GetAssetPaths runs, which
        // looks up the card's emotion action names.
        yield return StartCoroutine(Singleton<CharacterManager>.I.LoadCardDefaultData(m_SelectCharacter.card));
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync("Action", this, null, false));	// アクションの表のバンドル (CharacterManager.LoadAction)

        // GetAssetPaths also fills the Chara*Path fields that the loads below use.
        var paths = GetAssetPaths();
        RequestAssetBundle(paths);

        // Polls once per frame until every requested bundle reports loaded.
        while (IsCompleteLoad() == false)
        {
            yield return 0;
        }
		// モデルをロードして生成
		Object charaModel = Singleton<ResourceManager>.I.Load(CharaModelPath);
		// If the model fails to load, none of the motion clips are registered.
		if (charaModel != null)
		{
			m_CharaModel = (GameObject)Object.Instantiate(charaModel);
			m_CharaModel.transform.parent		= m_CharacterLocator;
			m_CharaModel.transform.localPosition	= Vector3.zero;

			// 一旦待機モーションをロードして再生
			Object idleAnim		= Singleton<ResourceManager>.I.Load(CharaIdleMotionPath);
			if (idleAnim != null)
			{
				// The clip is registered under its path so that Play(CharaIdleMotionPath) can find
				// it.
				m_CharaModel.animation.AddClip((AnimationClip)idleAnim, CharaIdleMotionPath);
			}
			
			Object greetAnim = Singleton<ResourceManager>.I.Load(CharaGreetMotionPath);
			if (greetAnim != null)
			{
				m_CharaModel.animation.AddClip((AnimationClip)greetAnim, CharaGreetMotionPath);
			}
			Object bowAnim = Singleton<ResourceManager>.I.Load(CharaBowMotionPath);
			if (bowAnim != null)
			{
				m_CharaModel.animation.AddClip((AnimationClip)bowAnim, CharaBowMotionPath);
			}
		}

		// キャラ画像を読み込む。
		Object charaImg = Singleton<ResourceManager>.I.Load(CharaImagePath);
		if (charaImg != null)
		{
			m_CharaTexture.mainTexture = (Texture2D)charaImg;
			// Tints the bust image to 200/255 of full brightness on each channel, about 78%.
			m_CharaTexture.color = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f);
			m_CharaTexture.gameObject.SetActive(true);
        }

        // Started by name so that OnCompleteBallot can stop it by name.
        StartCoroutine("PlayBallotInMotion");

        Singleton<SoundManager>.I.PlayVoice(m_SelectCharacter.card.cardId, SoundManager.VoiceType.GreetVote);

		yield break;
	}

	/// <summary>
	/// ファイルパス一覧を返す
	/// </summary>
	private List<string> GetAssetPaths()
	{
		// Besides returning the bundle list, this sets the five Chara*Path fields as a side
		// effect.
		var list = new List<string>();
		CharaModelPath = CardModel.Param.GetModelPath(m_SelectCharacter.card.cId, CardModel.Param.JobStyleScene.Inn);
        CharaIdleMotionPath = CardModel.Param.GetMotionPath(m_SelectCharacter.card.GetTownIdleMotion(0, CardModel.Param.JobStyleScene.Inn));
        CharaImagePath = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, m_SelectCharacter.card.modelId, 0);

        // The second argument picks the action: 0 gives the greet motion and 1 gives the bow
        // motion. Only the first motion name of each action is used. When an action has no
        // motions, its path field keeps its previous value.
        var actionClips = CardModel.Param.GetMotionNameFromActionId(m_SelectCharacter.card.GetEmotionActionName(m_SelectCharacter.card.extendData, 0, 0, CardModel.Param.JobStyleScene.Inn));
        if (actionClips.Count > 0)
        {
            CharaGreetMotionPath = CardModel.Param.GetMotionPath(actionClips[0]);
        }
        var actionIn = CardModel.Param.GetMotionNameFromActionId(m_SelectCharacter.card.GetEmotionActionName(m_SelectCharacter.card.extendData, 1, 0, CardModel.Param.JobStyleScene.Inn));
        if (actionIn.Count > 0)
        {
            CharaBowMotionPath = CardModel.Param.GetMotionPath(actionIn[0]);
        }

        list.Add(CharaModelPath);
		list.Add(CharaIdleMotionPath);
		list.Add(CharaImagePath);
        list.Add(CharaGreetMotionPath);
        list.Add(CharaBowMotionPath);
        // The greet voice and all three ballot reaction voices are loaded now, so the PlayVoice
        // calls here and in OnCompleteBallot have their assets ready.
        list.Add(SoundManager.GetAssetVoicePath(m_SelectCharacter.card.cardId, SoundManager.VoiceType.GreetVote));
        list.Add(SoundManager.GetAssetVoicePath(m_SelectCharacter.card.cardId, SoundManager.VoiceType.GreetBallot1));
        list.Add(SoundManager.GetAssetVoicePath(m_SelectCharacter.card.cardId, SoundManager.VoiceType.GreetBallot2));
        list.Add(SoundManager.GetAssetVoicePath(m_SelectCharacter.card.cardId, SoundManager.VoiceType.GreetBallot3));

        return list;
	}

	/// <summary>
	/// データをセットアップ
	/// </summary>
	public void SetVoteCandicate(Candicate info)
	{
		// Call this before Setup; it only stores the candidate.
		m_SelectCharacter = info;
	}

    public void OnDestroy()
    {
        Clean();
    }

	/// <summary>
	/// Also runs from OnDestroy. It releases the model, every resource loaded with this view as
	/// owner, and the light setting. The IsValid checks skip managers that are no longer available.
	/// </summary>
	public void Clean()
	{
		m_CharaTexture.mainTexture = null;

		if (m_CharaModel != null)
		{
			Object.Destroy(m_CharaModel);
		}

		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}

		if (Singleton<GraphicsManager>.IsValid())
		{
			Singleton<GraphicsManager>.I.ResetLightDirection();
		}
	}

    #region Motion

    private System.Collections.IEnumerator PlayBallotCompleteMotion()
	{
        // Plays the greet clip once, waits for its length, then falls back to the idle loop.
        m_CharaModel.animation.Play(CharaGreetMotionPath, PlayMode.StopAll);
		yield return new WaitForSeconds(m_CharaModel.animation.GetClip(CharaGreetMotionPath).length);
        m_CharaModel.animation.Play(CharaIdleMotionPath, PlayMode.StopAll);
		yield break;
	}

	/// <summary>
	/// Entry motion: the bow clip plays once, then the view returns to idle.
	/// </summary>
	private System.Collections.IEnumerator PlayBallotInMotion()
	{
		m_CharaModel.animation.Play(CharaBowMotionPath, PlayMode.StopAll);
		yield return new WaitForSeconds(m_CharaModel.animation.GetClip(CharaBowMotionPath).length);
		m_CharaModel.animation.Play(CharaIdleMotionPath, PlayMode.StopAll);
		yield break;
	}
    #endregion

    private void OnUpdateHaveTicketNum()
    {
        m_LimitNum = m_CurrentData.hasTicketNum;
        m_HaveTicketNumLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VOTE_BALLOT_HAVE_NUM), m_LimitNum);

        // The "no tickets" marker shows when the owned count is zero or negative.
        m_NotOwnTicketObject.gameObject.SetActive(m_LimitNum <= 0);
    }

    private void OnUpdateSelectTicketNum()
    {
        m_SelectTicketLabel.text = m_SelectTicketNum.ToString();
        // While a long press is active, the +/- buttons keep their current state, and only the
        // label and the ballot button refresh.
        if (isLongPress == false)
        {
            // Example with a limit of 5: a selection of 5 disables plus, a selection of 0 disables
            // minus, and a limit of 0 disables both.
            var budget = m_LimitNum > 0 && m_SelectTicketNum < m_LimitNum;
            m_PlusSelectButton.enabled = budget;
            m_PlusSelectButton.collider.enabled = budget;
            m_PlusSelectButton.defaultColor = m_PlusSelectButton.hover = m_PlusSelectButton.enabled == false ? Color.gray : Color.white;
            m_PlusSelectButton.UpdateColor(m_PlusSelectButton.enabled, true);

            var minus = m_LimitNum > 0 && m_SelectTicketNum > 0;
            m_MinusSelectButton.enabled = minus;
            m_MinusSelectButton.collider.enabled = minus;
            m_MinusSelectButton.defaultColor = m_MinusSelectButton.hover = m_MinusSelectButton.enabled == false ? Color.gray : Color.white;
            m_MinusSelectButton.UpdateColor(m_MinusSelectButton.enabled, true);
        }

        // The ballot button is greyed out until at least one ticket is selected; unlike the +/-
        // buttons, its collider is left unchanged.
        m_BallotButton.enabled = m_SelectTicketNum > 0;
        m_BallotButton.defaultColor = m_BallotButton.enabled == false ? Color.gray : Color.white;
        m_BallotButton.UpdateColor(m_BallotButton.enabled, true);
    }

    private void OnUpdateCharacterBallotNum()
    {
        var rank = m_CurrentData.GetRankInfo(m_SelectCharacter.userInfo.id);
        m_BallotNumLabel.text = GetTotalVoteNumString(false, rank);
    }

    /// <summary>
    /// The owner calls this after a ballot succeeds. Counts refresh before the selection is reset
    /// to 0. The level picks the voice: 3 gives GreetBallot3, 2 gives GreetBallot2, and any other
    /// value gives GreetBallot1. Both motion coroutines are stopped first, so the greet motion
    /// always restarts from its beginning.
    /// </summary>
    public void OnCompleteBallot(int level)
    {
        OnUpdateCharacterBallotNum();
        OnUpdateHaveTicketNum();
        m_SelectTicketNum = 0;
        OnUpdateSelectTicketNum();

        SoundManager.VoiceType type;
        switch (level)
        {
            case 3:
                type = SoundManager.VoiceType.GreetBallot3;
                break;
            case 2:
                type = SoundManager.VoiceType.GreetBallot2;
                break;
            default:
                type = SoundManager.VoiceType.GreetBallot1;
                break;
        }
        Singleton<SoundManager>.I.PlayVoice(m_SelectCharacter.card.cardId, type);

        StopCoroutine("PlayBallotInMotion");
        StopCoroutine("PlayBallotCompleteMotion");
        StartCoroutine("PlayBallotCompleteMotion");
    }

    /// <summary>
    /// Dispatches by GameObject name; a name not listed does nothing.
    /// </summary>
    public void OnButton(GameObject button)
    {
        switch (button.name)
        {
            case "Button Ballot":
                OnBallot();
                break;
            case "Button Num -":
                AddSelectTicketNum(-1);
                break;
            case "Button Num +":
                AddSelectTicketNum(1);
                break;
        }
    }

    /// <summary>
    /// Step interval by hold time: up to 1s it is 0.8s, past 1s 0.5s, past 2.5s 0.1s, past 3.5s
    /// 0.02s. Past 5s it stays 0.02s and each step becomes ±10, keeping the direction. The starting
    /// value of 2 is always overwritten.
    /// </summary>
    public void Update()
    {
        if (isLongPress == false)
        {
            return;
        }

        longPressTime += Time.deltaTime;

        var additiveMinTime = 2f;
        if (longPressTime > 5f)
        {
            additiveMinTime = 0.02f;
            addSelectNum = addSelectNum <= 0 ? -10 : 10; // 長押し5秒経過で最大１０まで動いて止まる仕様（なので方向を入れ替えるだけ）
        }
        else if (longPressTime > 3.5f)
        {
            additiveMinTime = 0.02f;
        }
        else if (longPressTime > 2.5f)
        {
            additiveMinTime = 0.1f;
        }
        else if (longPressTime > 1f)
        {
            additiveMinTime = 0.5f;
        }
        else
        { 
         additiveMinTime = 0.8f;
        }

        additiveTime += Time.deltaTime;
        // additiveTime goes back to 0 instead of being reduced by the interval, so at most one
        // step happens per frame.
        if (additiveTime > additiveMinTime)
        {
            additiveTime = 0;

            // Each step plays the decide sound, including the step that ends at a clamp.
            Singleton<SoundManager>.I.PlaySE("decide", false, 0f, false, false);

            //長押しの一定数以上は加算させない
            if (AddSelectTicketNum(addSelectNum))
            {
                // 限界枚を超えたら長押し動作をキャンセル（１枚ならしたらぴたっと止まる）
                ResetLongPress();
            }
        }
    }

    /// <summary>
    /// Adds to the selection, clamps it to the range 0..m_LimitNum, refreshes the UI, and returns
    /// true only when clamping happened. Landing exactly on a bound returns false. Example: with a
    /// limit of 5, a selection of 3 and add 10, the sum 13 is clamped to 5 and the method returns
    /// true. Taps from OnButton ignore the return value.
    /// </summary>
    private bool AddSelectTicketNum(int add)
    {
        bool isExceed = false;

        m_SelectTicketNum += add;
        if (m_SelectTicketNum < 0)
        {
            m_SelectTicketNum = 0;
            isExceed = true;
        }
        else if (m_SelectTicketNum > m_LimitNum)
        {
            m_SelectTicketNum = m_LimitNum;
            isExceed = true;
        }

        OnUpdateSelectTicketNum();

        return isExceed;
    }

    private void ResetLongPress()
    {
        isLongPress = false;
        longPressTime = 0f;
        additiveTime = 0f;
        addSelectNum = 0;
    }

    /// <summary>
    /// Starts a long press. The tap itself is handled by OnButton, and Update adds further steps
    /// only after the first interval passes.
    /// </summary>
    public void OnPress(GameObject button)
    {
        isLongPress = true;
        longPressTime = 0f;
        switch (button.name)
        {
            case "Button Num +":
                addSelectNum = 1;
                break;
            case "Button Num -":
                addSelectNum = -1;
                break;
        }
    }

    /// <summary>
    /// Releasing + or - ends the long press; releases on other buttons are ignored.
    /// </summary>
    public void OnRelease(GameObject button)
    {
        switch (button.name)
        {
            case "Button Num +":
                ResetLongPress();
                break;
            case "Button Num -":
                ResetLongPress();
                break;
        }
    }

    private void OnBallot()
    {
        // The owned-ticket check comes before the selection check. Either failure shows an OK
        // dialog and sends nothing.
        if (m_CurrentData.hasTicketNum <= 0)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VOTE_BALLOT_ERROR_NOT_ENOUGH_TICKET), result => { return; }, false);
            return;
        }
        if (m_SelectTicketNum <= 0)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VOTE_BALLOT_ERROR_NOT_SELECT_TICKET), result => { return; }, false);
            return;
        }

        // The confirm text shows the candidate's name and the count. Only a Yes answer calls
        // OnPushBallot, and it passes the count held when the answer is given.
        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VOTE_BALLOT_MESSAGE_CONFIRM), m_SelectCharacter.card.name, m_SelectTicketNum), result =>
        {
            if (result == Dialog.Result.Yes && OnPushBallot != null)
            {
                OnPushBallot(m_SelectCharacter, m_SelectTicketNum);
            }
        }, true);
    }
}
