/*
 * Plays scripted talk events during a stage. SetupStageTalkEvent copies the generated quest's
 * events into a dictionary keyed by event id and gives lines with no colour a white colour tag.
 * PlayTalkEvent starts an event if none is running and otherwise queues the id. While the stage is
 * in its playing state, Update reveals one more character each time talkSpeedTimer runs out and
 * moves to the next line when endTalkTimer runs out, both using TimeManager's 3D delta time.
 * Finishing the last line starts the oldest queued id, and each event is removed from the
 * dictionary once started, so it plays at most once per setup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_StageTalkEvent : MonoBehaviour {
	[SerializeField] UITexture icon;
	[SerializeField] UISprite  talkBg;
	[SerializeField] UILabel   talk;
	/// <summary>
	/// Index of the line being shown; InitEventData sets it to -1.
	/// </summary>
	private int currentTalkEventOrder;
	private QuestGenerateModel.StageTalkEvent currentTalkEventData;
	public int talkLength = 0;
	private float talkSpeedTimer = 0.0f;
	Dictionary<int, QuestGenerateModel.StageTalkEvent> stageTalkEventList = new Dictionary<int, QuestGenerateModel.StageTalkEvent>();
	List<int> playTalkEventList = new List<int>();
	/// <summary>
	/// Seconds left before the next line; only positive values count down, so a line with a time of
	/// zero stays until something else advances it.
	/// </summary>
	private float endTalkTimer = -1.0f;
	/// <summary>
	/// SetEnebleTimer toggles this to pause line advancing; character typing keeps running.
	/// </summary>
	private bool isValidUpdateTimer = true;
	public void SetupStageTalkEvent(){
		InitEventData();
		stageTalkEventList.Clear();
		talkBg.atlas = (ResourceManager.I.Load(AssetModel.StageTalkEvent.GetAssetPath()) as GameObject).GetComponent<UIAtlas> ();
		for(int i = 0; i < GlobalDataManager.I.m_CurrentGeneratedQuest.stageTalkEvent.Count; i++){
			QuestGenerateModel.StageTalkEvent myStageTalkEvent = GlobalDataManager.I.m_CurrentGeneratedQuest.stageTalkEvent[i];
			for(int j2 = 0; j2 < myStageTalkEvent.data.Count; j2++){
				QuestGenerateModel.TalkData myTalkData = myStageTalkEvent.data[j2];
				// "[FFFFFF]" is an NGUI colour tag for white, prefixed to the text when it is
				// typed out.
				if(myTalkData.textColor == string.Empty){
					myTalkData.textColor = "[FFFFFF]";
				}
			}
			// Dictionary.Add throws if two events share the same id.
			stageTalkEventList.Add(myStageTalkEvent.eventId, myStageTalkEvent);
		}
	}

	void Update () {
		if(!GlobalDataManager.I.m_CurrentGeneratedQuest.IsStageTalkEventQuest){
			return;
		}
		if(!StageManager.IsValid() || !(StageManager.I.StateContext.CurrentState is StageManagerStatePlaying)){
			return;
		}
		if(InGameManager.I.InGameUI.stageTalkEventListener != null){
			InGameManager.I.InGameUI.stageTalkEventListener.UpdateStageTalkEvent();
		}
		if (currentTalkEventData != null) {
			// For example, speed 2 gives 0.05 / 2 = 0.025 seconds per character.
			if (this.talkSpeedTimer > 0.0f) {
				this.talkSpeedTimer -= TimeManager.I.DeltaTime3D;
				if (this.talkSpeedTimer <= 0.0f) {
					this.SetTalkSpeedTimer ();
					if (this.talkLength < currentTalkEventData.data [currentTalkEventOrder].text.Length) {
						// Rebuilds the label each time as the colour tag plus the first talkLength
						// + 1 characters.
						this.talk.text = currentTalkEventData.data[currentTalkEventOrder].textColor + currentTalkEventData.data [currentTalkEventOrder].text.Substring (0, this.talkLength + 1);
						this.talkLength++;
					}
				}
			}
			if (this.endTalkTimer > 0.0f && this.isValidUpdateTimer) {
				this.endTalkTimer -= TimeManager.I.DeltaTime3D;
				if (this.endTalkTimer <= 0.0f) {
					this.NextOrderTalkEvent ();
				}
			}
		}
	}

	public void PlayTalkEvent(int id){
		// Unknown ids, and ids already played and removed, are ignored, including queued ones when
		// they are dequeued.
		if(!stageTalkEventList.ContainsKey(id)){
			return;
		}
		if(currentTalkEventData == null){
			QuestGenerateModel.StageTalkEvent nextTalkEvent = stageTalkEventList[id];
			this.currentTalkEventOrder = 0;
			this.currentTalkEventData = nextTalkEvent;
			SetTalkEventData();
			// Removed on start, so the same id cannot start this event again.
			stageTalkEventList.Remove(currentTalkEventData.eventId);
		}
		else{
			playTalkEventList.Add(id);
		}
	}

	void SetTalkEventData(){
		if (0 <= this.currentTalkEventOrder && this.currentTalkEventOrder < this.currentTalkEventData.data.Count) {
			QuestGenerateModel.TalkData talkData = this.currentTalkEventData.data [this.currentTalkEventOrder];
			this.SetTalkSpeedTimer ();
			this.SetTalkBg (talkData.textBg);
			this.icon.mainTexture = talkData.GetIconTexture ();
			// The line's time is used as seconds for endTalkTimer.
			this.endTalkTimer = talkData.time  * 1.0f;
			SoundManager.I.PlaySplitSE (talkData.se);
			this.talk.text = talkData.text;
			this.talk.text = string.Empty;
			this.talkLength = 0;
			if(!string.IsNullOrEmpty(talkData.logo)){
				Vector3 scale = Vector3.one * (1f / UIManager.I.UIRoot.transform.localScale.x) 
					* UIManager.I.DefaultPerActiveHeightRatio;
				InGameManager.I.SetUpExternalLogo(talkData.GetLogoPath(), scale);
			}
			// A nonzero logoClear cleans up the logo after any logo set just above, so a line with
			// both ends with no logo.
			if(talkData.logoClear != 0){
				InGameManager.I.CleanupLogo();
			}
		}
	}

	void NextOrderTalkEvent(){
		if (this.currentTalkEventData == null) {
			this.InitEventData ();
			return;
		}
		this.currentTalkEventOrder++;
		if (this.currentTalkEventData.data.Count <= this.currentTalkEventOrder) {
			this.InitEventData ();
			if(playTalkEventList.Count > 0) {
				// InitEventData has just cleared the current event, so PlayTalkEvent starts this
				// queued id straight away instead of queuing it again.
				this.PlayTalkEvent (playTalkEventList[0]);
				playTalkEventList.RemoveAt (0);
			} else {
				this.InitEventData ();
			}
		} else {
			this.SetTalkEventData ();
		}
	}

	void SetTalkBg(string talkBgName){
		this.talkBg.spriteName = talkBgName;
		if (talkBgName == string.Empty) {
			this.talkBg.gameObject.SetActive (false);
		} else {
			this.talkBg.gameObject.SetActive (true);
			this.talkBg.GetAtlasSprite ();
		}
	}

	/// <summary>
	/// Base delay is 0.05 seconds per character, divided by the line's speed when the speed is
	/// positive.
	/// </summary>
	void SetTalkSpeedTimer(){
		if (currentTalkEventData != null) {
			this.talkSpeedTimer = 0.05f;
			if (this.currentTalkEventData.data [this.currentTalkEventOrder].speed > 0f) {
				this.talkSpeedTimer /= this.currentTalkEventData.data [this.currentTalkEventOrder].speed;
			}
		}
		else {
			this.talkSpeedTimer = 0.0f;
		}
	}

	void InitEventData(){
		this.currentTalkEventOrder = -1;
		this.currentTalkEventData = null;
		this.icon.mainTexture = null;
		this.talk.text = string.Empty;
		this.SetTalkBg (string.Empty);
		this.endTalkTimer = 0.0f;
		this.talkLength = 0;
	}

	/// <summary>
	/// Unlike InitEventData, this also drops any queued event ids.
	/// </summary>
	public void ResetData(){
		InitEventData();
		playTalkEventList.Clear();
	}

	public void SetEnebleTimer(bool enable){
		this.isValidUpdateTimer = enable;
	}
}
