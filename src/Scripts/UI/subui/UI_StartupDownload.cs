/*
 * Runs the startup loading screen. Open disables the sleep timeout and fills GlobalDataManager's
 * NG word list from a text asset, one entry per line. It also reads a startup asset list and
 * bulk-loads every path that passes the filter; when that finishes, ChangeScene picks the next
 * out-game scene. A load error on either list, or on the bulk load, switches to the Fatal scene.
 * Meanwhile, Update animates dots after the caption and shows the network's completed request
 * count against the number of listed paths.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_StartupDownload : UIController {

	private float timer = 0.0f;
	[SerializeField] UILabel caption;
	[SerializeField] UILabel nums;
	private int checkNum = 0;
	private int dotCount = 0;
	string captionMsg = string.Empty;

	#region Setup && Open
	private void ValidateSleepMode()
	{
		// Turns the sleep timeout back on with 30 seconds, undoing the disable in Open.
		GlobalDataManager.I.SetSleepTimeOutEnable(true, 30f);
	}

	private void ChangeOutGameScene(OutGameManager.Scene scene)
	{
		// Sleep timeout is restored before every scene change made through this helper or
		// ChangeFatal.
		this.ValidateSleepMode ();
		OutGameManager.I.ChangeScene(scene);
	}

	private void ChangeFatal()
	{
		this.ValidateSleepMode ();
		OutGameManager.I.ChangeScene(OutGameManager.Scene.Fatal);
	}

	public override void Open(System.Action<bool> onComplete){
		base.Open (onComplete);
		GlobalDataManager.I.SetSleepTimeOutEnable(false, 0f);
		UIManager.I.CommonUI.IsShowWaiting = true;
		this.nums.gameObject.SetActive (false);
		// Low multi mode in the config is forced off when the feature is not enabled.
		if (GlobalDataManager.I.isEnableLowMultiMode == false) {
			GlobalDataManager.I.m_Config.isLowMultiMode = false;
		}
		// Replaced with a new list on each Open, so words from earlier loads do not pile up.
		GlobalDataManager.I.m_TW_NG_wordList = new List<string> ();
		ResourceManager.I.LoadAsyncRequest (AssetModel.List.TWNGWORD.GetTWNGWORDPath (), this, (asset) => {
			if(asset.Error != App.Network.Error.None) {
				ChangeFatal();
			}
			else{
				// Split on newline; the carriage return is then stripped so CRLF files give the
				// same words, and empty lines are skipped.
				string[] ks = (asset.asset as TextAsset).text.Split('\n');
				foreach (string k in ks)
				{
					string t = k;
					if (string.IsNullOrEmpty(t)) continue;
					t = t.Replace("\r", null);
					GlobalDataManager .I.m_TW_NG_wordList.Add( t  );
				}
			}
		}, true);
		
		// The caption starts with the check message and switches to the build message only when
		// there is something to download.
		this.captionMsg = MessageManager.I.GetMessage (Message.Common_msg.SYS_STARTUP_PROGRESS_CHECK);

		ResourceManager.I.LoadAsyncRequest
			(AssetModel.List.BulkDownload.GetStartupAssetPath(), this, 
				(asset) => {
			if(asset.Error != App.Network.Error.None){
				ChangeFatal();
			}
			else{
				List<string> dList = new List<string>();
				string[] ks = (asset.asset as TextAsset).text.Split('\n');
				GlobalDataManager temp = GlobalDataManager.I;
				foreach (string k in ks)
				{
					if (string.IsNullOrEmpty(k)) continue;

					bool isSoundDirectory = k == AssetModel.Sound.GetDirectoryPath();
					// Lines equal to "Effect" or the sound directory are skipped; when
					// IsSEAssetLoad is false, every line is skipped, dList stays empty and
					// ChangeScene runs without a bulk load.
					if (k == "Effect" || isSoundDirectory || temp.m_Config.IsSEAssetLoad == false)
					{
						continue;
					}
					string key = k;
					dList.Add(key);
				}
				if(dList.Count > 0){
					captionMsg = MessageManager.I.GetMessage (Message.Common_msg.SYS_STARTUP_PROGRESS_BUILD);
					this.nums.gameObject.SetActive(true);
					// Denominator of the progress counter shown in Update.
					this.checkNum = dList.Count;
					ResourceManager.I.LoadAsyncRequest (dList, GlobalDataManager.I, (assets) => {
						if (assets.Error != App.Network.Error.None){
							// This failure path switches to Fatal directly, without restoring the
							// sleep timeout.
							OutGameManager.I.ChangeScene (OutGameManager.Scene.Fatal);
						} else {
							ChangeScene();
						}
					});
				}
				else{
					ChangeScene();
				}
			}
		}, true);
	}
	#endregion

	#region Script
	void Update () {
		// Adds one dot per second of UI time, cycling 0, 1, 2, 3, 0.
		this.timer += TimeManager.I.DeltaTimeUI;
		if (this.timer >= 1.0f) {
			this.dotCount++;
			
			if (this.dotCount > 3){
				this.dotCount = 0;
			}
			
			this.timer = 0.0f;
		}
		string msg = this.captionMsg;
		for (int i = 0; i < this.dotCount; i++){
			msg += ".";
		}
		this.caption.text = msg;
		// Shows progress as completed requests over paths, e.g. "12/40".
		this.nums.text = NetworkManager.I.requestCompleteNum.ToString() + "/" + this.checkNum.ToString();
	}

	#region Private
	private void ChangeScene(){
		UIManager.I.CommonUI.FrontalCollider = false;
		UIManager.I.CommonUI.IsShowWaiting = false;
		
		// Checked in priority order: the dream tutorial, then a pending multiplayer invite
		// (Single2p goes to Area, other types to Portal), otherwise Area.
		if (GlobalDataManager.I.m_Tutorial.IsQuestDream()){
			this.ChangeOutGameScene (OutGameManager.Scene.Dream);
		}
		else if(GlobalDataManager.I.IsValidInviteToMulti()){
			CoopManager .GameType type = GlobalDataManager.I.GetInviteToMultiType();
			if (type == CoopManager.GameType.Single2p) {
				this.ChangeOutGameScene(OutGameManager.Scene.Area);
			} else {
				this.ChangeOutGameScene(OutGameManager.Scene.Portal);
			}
		}
		else{
			this.ChangeOutGameScene (OutGameManager.Scene.Area);
		}
	}
	
	/// <summary>
	/// Requests quest generation. On success it stores the quest, plays the start jingle and enters
	/// the game. Quest-not-open returns to Area, and cost, weapon or accessory overflow goes to the
	/// Inn. The BP error and unlisted errors offer a retry, which resends the same sendParam;
	/// cancelling goes to Fatal.
	/// </summary>
	private void RequestQuestGenerate(QuestGenerateModel.RequestSendForm sendParam)
	{
		// Input stays blocked until the request succeeds or an error path clears it or changes
		// scene.
		UIManager.I.CommonUI.FrontalCollider = true;
		string msg = string.Empty;
        NetworkManager.I.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>
            (QuestGenerateModel.addres, sendParam,
             (ret) =>
             {
                 switch (ret.Error)
                 {
			case App.Network.Error.None:
				
				UIManager.I.CommonUI.FrontalCollider = false;
				GlobalDataManager.I.m_CurrentGeneratedQuest = ret.result;
				SoundManager.I.Play(SoundManager.JINGLE.Missionstart);
				SoundManager.I.StopBGM();
				GlobalDataManager.I.isExploreQuest = false;
				GlobalDataManager.I.m_IsInfiniteDungeon = false;
				ChangeOutGameScene(OutGameManager.Scene.GoToInGame);
				
				break;
			case App.Network.Error.ERR_QUEST_NOT_OPEN:
				UIManager.I.CommonUI.OpenDialog (Dialog.Type.OK, ret.Error, (sel) => {
					this.ChangeOutGameScene (OutGameManager.Scene.Area);
				});
				break;
			case App.Network.Error.ERR_QUEST_UPDATE_USER_BP:
				msg = MessageManager.I.GetMessage (Message.Common_msg.ERR_QUEST_UPDATE_USER_BP);
				UIManager.I.CommonUI.OpenDialog (Dialog.Type.OKCancel, msg, (sel) => {
					if (sel == Dialog.Result.Yes){
						this.RequestQuestGenerate (sendParam);
					}
					else{
						UIManager.I.CommonUI.FrontalCollider = false;
						this.ChangeFatal ();
					}
				});
				break;
			case App.Network.Error.ERR_QUEST_COST_OVER:
				msg = MessageManager.I.GetMessage (Message.Common_msg.ERR_QUEST_COST_OVER);
				UIManager.I.CommonUI.OpenDialog (Dialog.Type.OK, msg, (sel) => {
					this.ChangeOutGameScene (OutGameManager.Scene.Inn);
				});
				break;
			case App.Network.Error.ERR_QUEST_WEAPON_OVER:
				msg = MessageManager.I.GetMessage (Message.Common_msg.ERR_QUEST_WEAPON_OVER);
				UIManager.I.CommonUI.OpenDialog (Dialog.Type.OK, msg, (sel) => {
					this.ChangeOutGameScene (OutGameManager.Scene.Inn);
				});
				break;
			case App.Network.Error.ERR_QUEST_ACCESSORY_OVER:
				msg = MessageManager.I.GetMessage (Message.Common_msg.ERR_QUEST_ACCESSORY_OVER);
				UIManager.I.CommonUI.OpenDialog (Dialog.Type.OK, msg, (sel) => {
					this.ChangeOutGameScene (OutGameManager.Scene.Inn);
				});
				break;
			default:
				UIManager.I.CommonUI.OpenDialog (Dialog.Type.YesNo, ret.Error, (sel) => {
					if (sel == Dialog.Result.Yes){
						this.RequestQuestGenerate (sendParam);
					}
					else{
						UIManager.I.CommonUI.FrontalCollider = false;
						this.ChangeFatal ();
					}
				});
				break;
			}
		}, string.Empty);
	}
	#endregion
	#endregion
}
