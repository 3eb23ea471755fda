/*
 * Runs the start of an explore quest. Open creates a hidden deck list item, then a coroutine plays
 * a sound and a logo animation, waits for the animation to end, shows the deck item and asks the
 * player to confirm the quest. Yes runs a startup data check and then a quest generation request.
 * No opens a cancel confirmation, which either passes the deck number to the cancel callback or
 * returns to the first question. Each server error leads to a scene change or a retry dialog.
 * Success fills global quest state and enters the in-game scene.
 */
using System;
using UnityEngine;
using System.Collections;

public class UI_ExploreMap : MonoBehaviour
{
	[SerializeField] private UI_ExploreDialog m_Dialog;
	[SerializeField] private GameObject m_MapObj;

	private UI_ExploreDeckListItem m_UI_ExploreDeckListItem;

    /// <summary>
    /// Local scale given to the spawned logo.
    /// </summary>
    public static readonly Vector3 LOGO_SIZE = new Vector3(600f, 600f, 600f);
	private Action<int>		m_OnCancel;
	private Action			m_OnBack;
	/// <summary>
	/// The logo is parented under m_MapObj, so it is kept here and destroyed explicitly in
	/// OnDestroy.
	/// </summary>
	private GameObject m_GetLogoObj = null;
	/// <summary>
	/// Placeholder until Open assigns the caller's explore data.
	/// </summary>
	private UserExploreModel.Param	m_UserExplore = new UserExploreModel.Param();
	/// <summary>
	/// Handle to the OpenImp run, kept so stopOpenImp can stop it.
	/// </summary>
	private Coroutine openCoroutine;

	public void Open(UserExploreModel.Param userExplore, Action<int> onCancelQuest, Action onBack){
		this.m_UserExplore = userExplore;
		this.m_OnCancel = onCancelQuest;
		this.m_OnBack = onBack;

        // quest
        var go = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Explore/UI_ExploreDeckListItemQuest")) as GameObject;
		// The parent is set first so the scale and position below are relative to this transform.
		go.transform.parent = this.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.up * -420;
        this.m_UI_ExploreDeckListItem = go.GetComponent<UI_ExploreDeckListItem>();
        // Stays hidden until OpenImp finishes waiting for the logo animation.
        this.m_UI_ExploreDeckListItem.gameObject.SetActive(false);

		openCoroutine = StartCoroutine(OpenImp());
	}
	public void stopOpenImp(){
		StopCoroutine(openCoroutine);

	}
	private IEnumerator OpenImp(){
        SoundManager.SE se = SoundManager.SE.explore_logo_monster;

        Singleton<SoundManager>.I.PlaySE(se.ToString());

        var prefab = Resources.Load("Logo/Prefabs/logo_explore_Monster");
        this.m_GetLogoObj = UnityEngine.GameObject.Instantiate(prefab) as GameObject;
        this.m_GetLogoObj.transform.parent = this.m_MapObj.transform;
        this.m_GetLogoObj.transform.localPosition = new Vector3(0f, 350f, 0f);
        this.m_GetLogoObj.transform.localScale = LOGO_SIZE;
        // The deck item gets a reference to the same logo instance.
        this.m_UI_ExploreDeckListItem.LogoObj = this.m_GetLogoObj;
        Animation anim = this.m_GetLogoObj.GetComponent<Animation>();
        // Polls once per frame, so the dialog opens only after the logo animation stops playing.
        while (anim.isPlaying)
        { 
		    yield return new WaitForEndOfFrame ();
        }

		this.DialogChallenge();
        this.m_UI_ExploreDeckListItem.gameObject.SetActive(true);
        this.m_UI_ExploreDeckListItem.Open(this.m_UserExplore, UI_ExploreDeckListItem.ShowMode.Quest);
	}

	private void DialogChallenge(){
        // Only Yes and No are handled; any other result does nothing.
        Action<Dialog.Result> action = (sel) =>
        {
			if( sel == Dialog.Result.Yes ) {
				// Online mode is turned off before the quest request is built.
				Singleton<NetworkManager>.I.m_IsOnlineMode = false;
				QuestGenerateModel.RequestSendForm sendForm = new QuestGenerateModel.RequestSendForm();
				sendForm.qt		= QuestGenerateModel.CreateQuestToken();
				sendForm.qid	= m_UserExplore.questId;
				sendForm.did	= m_UserExplore.deckNo;
                // The remaining form fields are sent as zero.
                sendForm.fid    = 0;
                sendForm.fcid   = 0;
                sendForm.fwid   = 0;
                sendForm.hard   = 0;
				this.RequestQuestGenerate( sendForm ); 
			} else if( sel == Dialog.Result.No ) {
				this.DialogMapConfirm();
			}
		};

		Message.Common_msg messageId = Message.Common_msg.EXPLORE_QUEST_CONFIRM;
		string msg = Singleton<MessageManager>.I.GetMessage(messageId);

		this.m_Dialog.hideBGColliderDialog();
		this.m_Dialog.Open( Dialog.Type.YesNo, msg, action );
	}

	private void DialogMapConfirm(){
		Message.Common_msg messageId = Message.Common_msg.EXPLORE_QUEST_CANCEL_CONFIRM;
		string msg = Singleton<MessageManager>.I.GetMessage(messageId);

		// This uses the common UI dialog rather than m_Dialog. No reopens the challenge dialog, so
		// the two questions alternate until one of them gets a Yes.
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (sel) => {
			if( sel == Dialog.Result.Yes ) {
				this.QuestCancel();
			} else if( sel == Dialog.Result.No ) {
				this.DialogChallenge();
			}
		} );
	}

	private void QuestCancel(){
		this.m_OnCancel.Invoke( this.m_UserExplore.deckNo );
	}

	private void RequestQuestGenerate( QuestGenerateModel.RequestSendForm sendParam )
	{
		// Set before any network work. Only the success, restriction-No and retry-No branches
		// clear it; the other branches change scene instead.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		// The quest request is sent only if the startup data check reports true.
		this.RequestCheckStartupData (isValid => {
			if (!isValid) {
				return;
			}

			string msg = string.Empty;
			NetworkManager.I.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>( QuestGenerateModel.addres, sendParam, ret => {
				switch(ret.Error)
				{
				// The error dialog is followed by a return to the Area scene. If the current area
				// is an event, the area is first reset from saved data.
				case App.Network.Error.ERR_QUEST_NOT_OPEN:
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel) => {
							if( Singleton<GlobalDataManager>.I.m_CurrentArea.IsEvent ) {
								Singleton<GlobalDataManager>.I.SetCurrentAreaFromPost();
							}
							SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
						});
					}break;
				// The cost, weapon and accessory limit errors are handled alike: a message, then
				// the Inn scene.
				case App.Network.Error.ERR_QUEST_COST_OVER:
					{
						msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_COST_OVER );
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (sel) => {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
						});
					} break;
				case App.Network.Error.ERR_QUEST_WEAPON_OVER:
					{
						msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_WEAPON_OVER );
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (sel) => {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
						});
					} break;
				case App.Network.Error.ERR_QUEST_ACCESSORY_OVER:
					{
						msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_ACCESSORY_OVER );
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (sel) => {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
						});
					} break;
				case App.Network.Error.ERR_QUEST_RESTRICT_VIOLATE:
					{
						QuestModel.Param q = Singleton<GlobalDataManager>.I.m_CurrentQuest;
						// When the quest has restriction text, it is formatted into the message;
						// otherwise a generic message is used.
						if( q.restrict != null && !string.IsNullOrEmpty(q.restrict.text) ) {
							msg = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE_TEXT ), q.restrict.text );
						} else {
							msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE );
						}

						// Yes goes to the Inn. No unblocks input and stays on this screen.
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (sel) => {
							if(sel == Dialog.Result.Yes) {
								SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
							} else {
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							}
						});
					} break;
				case App.Network.Error.ERR_OK:
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

						// On success, the explore data's quest, location and deck and the server's
						// generated quest are copied into global state. The flags are set for a
						// non-event, non-dungeon explore quest before the scene change.
						Singleton<GlobalDataManager>.I.m_CurrentQuest				= this.m_UserExplore.questInfo;
						Singleton<GlobalDataManager>.I.SetQuestSpTipsGroups();
						Singleton<GlobalDataManager>.I.m_CurrentLocation			= this.m_UserExplore.locInfo;
						Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest		= ret.result;
						Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent = false;
						Singleton<GlobalDataManager>.I.m_CommonSaveData.enableLastEventResume = false;

						Singleton<GlobalDataManager>.I.m_ExploreDeckForQuest = this.m_UserExplore.deck;
						Singleton<GlobalDataManager>.I.RefreshExploreDeck();
						Singleton<GlobalDataManager>.I.isExploreQuest = true;
						Singleton<GlobalDataManager>.I.m_IsInfiniteDungeon = false;
						Singleton<GlobalDataManager>.I.ResetHelperInfo();

						// Plays the start jingle, stops the BGM and clears co-op state before
						// entering the game.
						Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Missionstart, false);
						Singleton<SoundManager>.I.StopBGM();
						CoopManager.I.Clear();

						Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.GoToInGame, true);
					}break;
				default:
					{
						// Yes resends the same form through RequestQuestGenerate, so the startup
						// check runs again. No leads to the Fatal scene.
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, ( sel ) =>{
							if( sel == Dialog.Result.Yes ) {
								this.RequestQuestGenerate( sendParam );
							} else {
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
					}break;
				}
			}, string.Empty);
		});
	}

	/// <summary>
	/// Runs the version check coroutine on this component and passes its bool result to onComplete.
	/// </summary>
	private void RequestCheckStartupData( Action<bool> onComplete ) {
		StartCoroutine(
			Singleton<GlobalDataManager>.I.assetVersionCheck.CheckVersionStartupDownloadBundles(this, r => {
				onComplete(r);
			})
		);

	}

	#region Reactions
	/// <summary>
	/// Buttons are told apart by object name; only "ButtonBack" is handled and runs the back
	/// callback.
	/// </summary>
	public void OnButton(GameObject obj) {
		string objName = obj.name;
		switch (objName) {
		case "ButtonBack":
			m_OnBack ();
			break;
		}
	}
	#endregion
	/// <summary>
	/// Stops the open coroutine and destroys the logo, which lives outside this object's hierarchy.
	/// </summary>
	private void OnDestroy()
	{
		this.stopOpenImp ();
		if( this.m_GetLogoObj != null )
		{
			GameObject.Destroy( this.m_GetLogoObj.gameObject );
		}
	}
}
