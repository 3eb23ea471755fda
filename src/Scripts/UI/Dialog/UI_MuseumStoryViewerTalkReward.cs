/*
 * Shows a reward dialog. Open builds one list item per reward, slides each in from the right with
 * iTween and scales in the OK button, which stays unclickable until the last item's slide-in
 * completes. Clicking OK slides the items off to the left and shrinks the button; the last item's
 * completion calls Close. Close hides the dialog, copies the present count into the player status,
 * refreshes the top menu and fires the close callback. ResetDelegateFunc drops the callback and
 * destroys the items, and itemList links creation, the exit animation and this cleanup.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_MuseumStoryViewerTalkReward : MonoBehaviour {
	public UISprite bg;
	public UISprite okButton;
	private System.Action onCloseComplete = null;
	private MuseumStoryViewerTalkListModel.Param resultParam = null;
	/// <summary>
	/// Vertical spacing between items, in local units.
	/// </summary>
	private float menu_offset_y = 175.0f;
	private List<GameObject> itemList = new List<GameObject>();

	public List<GameObject> ItemList{
		get{ return itemList;}
	}

	//開く
	public void Open(MuseumStoryViewerTalkListModel.Param in_result_param,System.Action onComplete){
		this.gameObject.SetActive(true);
		this.onCloseComplete = onComplete;
		this.resultParam = in_result_param;

		CreateListItem();

		okButton.GetComponent<UIButtonMessage>().enabled = false;
		okButton.transform.localScale = Vector3.zero;
		iTween.ScaleTo(okButton.gameObject,iTween.Hash("scale",Vector3.one,"time",0.5f));
		SoundManager.I.Play(SoundManager.JINGLE.Result_itemget,false);
	}


	private void CreateListItem(){
		//アイテムの追加
		foreach(var item_param in resultParam.retRewards){
			GenerateMenuItem(item_param);
		}
	}

	private void GenerateMenuItem(MuseumStoryViewerTalkListModel.Reward item_param){
		var item = Instantiate(Resources.Load("UI/Prefabs/UI_ResultRewardListItem")) as GameObject;
		item.transform.parent = this.transform;
		Util.SetLayerInChildren(item.transform,"SystemGUI");

		var script = item.GetComponent<UI_ResultRewardListItem>();
		script.transform.localScale = Vector3.one;
		// Item n sits at y = 175·n, so the third item (n=2) goes to y=350; it starts at x=800 and
		// tweens to x=0.
		Vector3 newPos = Vector3.up * menu_offset_y * itemList.Count;
		script.transform.localPosition = newPos + Vector3.right * 800;
		// itemList.Count does not yet include this item, so equality with Count−1 marks the last
		// reward, and only that item gets the completion callback that enables OK; with no rewards
		// the callback never runs.
		if(itemList.Count == resultParam.retRewards.Count - 1){
			iTween.MoveTo(script.gameObject,
			              iTween.Hash(
				"position",newPos
				,"islocal",true
				,"time",0.5f
				,"oncomplete","OnCompleteTalkReadResultEntry"
				,"oncompletetarget",this.gameObject
				));
		}
		else{
			iTween.MoveTo(script.gameObject,
			              iTween.Hash(
				"position",newPos
				,"islocal",true
				,"time",0.5f
				));
		}

		var itemInfo = new UI_ResultRewardDialog.ListItemData();
		itemInfo.iconInfo = new UI_PresentIcon.IconInfo ();
		// The reward type number is cast straight into the icon enum, so the two numberings must
		// match.
		itemInfo.iconInfo.type = (UI_PresentIcon.IconInfo.Type)item_param.rewardType;
		itemInfo.iconInfo.id = item_param.rewardId;
		itemInfo.message = MessageManager.I.GetMessage (Message.Common_msg.MUSEUM_STORY_REWARD);

		script.SetItem(itemInfo);
		itemList.Add(item);
	}



	/// <summary>
	/// iTween calls this by its name string, so renaming it cuts the link without a compile error.
	/// </summary>
	private void OnCompleteTalkReadResultEntry(){
		okButton.transform.localScale = Vector3.one;
		okButton.GetComponent<UIButtonMessage>().enabled = true;
	}




	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnCompleteTalkReadResultRemove(){
		//閉じる
		this.Close(true);
	}


	//開閉判定
	public bool IsOpen(){
		return this.gameObject.activeInHierarchy;
	}
	
	//閉じる
	public void Close(bool isCallCompleteEvent = true){
		this.gameObject.SetActive(false);

		if(this.resultParam != null){
			// Close clears resultParam, so a second Close does not apply the count or refresh the
			// menu again.
			GlobalDataManager.I.m_Player.status.presentNum = this.resultParam.presentNum;

			if(OutGameManager.IsValid()){
				OutGameManager.I.Menu.RefreshTopMenu();
			}
		}

		// Cleared after it fires, so the callback runs at most once per Open.
		if(isCallCompleteEvent && this.onCloseComplete != null){this.onCloseComplete();this.onCloseComplete = null;}
		this.resultParam = null;
	}

	//すべてのデリゲートを回収
	public void ResetDelegateFunc(){
		this.onCloseComplete = null;

		foreach(var elem in itemList){
			iTween.Stop(elem);
			Destroy(elem);
		}
		itemList.Clear();
		iTween.Stop(okButton.gameObject);

		// With no arguments iTween stops every running tween, not only this dialog's.
		iTween.Stop();

		if(UIManager.IsValid() && UIManager.I != null){
			UIManager.I.CommonUI.downloadingInfoStopFlagSetTrue();
		}
	}

	private void OnClickOK(GameObject obj){
		// Disabled first so that repeated clicks do not restart the exit.
		okButton.GetComponent<UIButtonMessage>().enabled = false;

		int i = 0;
		foreach(var item in itemList){
			Vector3 newPos = Vector3.up * menu_offset_y * i;
			
			i++;
			// i was incremented before this check, so i equal to Count picks the last item, whose
			// completion closes the dialog.
			if(i == itemList.Count){
				iTween.MoveTo(item,
				              iTween.Hash(
					"position",newPos - Vector3.right * 800
					,"islocal",true
					,"time",0.5f
					,"oncomplete","OnCompleteTalkReadResultRemove"
					,"oncompletetarget",this.gameObject
					));
			}
			else{
				iTween.MoveTo(item,
				              iTween.Hash(
					"position",newPos - Vector3.right * 800
					,"islocal",true
					,"time",0.5f
					));
			}
		}
		iTween.ScaleTo(okButton.gameObject,iTween.Hash("scale",Vector3.zero,"time",0.5f));
	}
}
