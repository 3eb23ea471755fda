/*
 * Shows the rewards for one walk drop item picked up during area exploration. Open stores the
 * close callback and the item, then Open_Imp requests the item from the server. On success,
 * Open_Imp removes the item from the current area's list, slides in one row per reward and pops in
 * the OK button. OnClickOK slides the rows out, and when the last row finishes, Close updates the
 * player's present count and runs the callback once. ResetDelegateFunc drops the callback,
 * destroys the rows and stops the tweens.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UI_AreaWalkDropItem : MonoBehaviour
{
	[SerializeField] public UISprite bg;
	[SerializeField] public UISprite okButton;

	public List<GameObject> 		ItemList{get{return itemList;}}
	
	// UIを閉じた時に呼ばれる関数
	private Action					onCloseComplete = null;
	
	// エリア探索からのジャンプ情報
	private QuestListModel.Param.WalkDropItem baseParam = null;
	
	// ご馳走バイキングでの結果情報
	private AreaWalkDropItemModel.Param resultParam = null;
	
	/// <summary>
	/// Rows stack upward from 250, and each later row sits 175 higher: row 0 at 250, row 1 at 425,
	/// row 2 at 600.
	/// </summary>
	private float 					menu_pos_y = 250.0f;
	private float 					menu_offset_y = 175.0f;
	
	private List<GameObject> 		itemList = new List<GameObject>();

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// iTween calls this through "oncomplete" when the last row finishes its exit tween.
	/// </summary>
	void OnCompleteTalkReadResultRemove()
	{
		Close(true);
	}
	
	public bool IsOpen()
	{
		return gameObject.activeInHierarchy;
	}

	public void Open(QuestListModel.Param.WalkDropItem in_param, Action onComplete)
	{
		gameObject.SetActive(true);
		// The OK button stays hidden while the request is pending, so it cannot be pressed before
		// the rewards appear.
		okButton.gameObject.SetActive(false);

		onCloseComplete = onComplete;
		baseParam = in_param;
		// baseParam must be set before the coroutine starts, because Open_Imp reads its id.
		StartCoroutine(Open_Imp());
	}
	
	private IEnumerator Open_Imp()
	{
		// 設置アイテム取得リクエスト
		AreaWalkDropItemModel.SendParam sendParam = new AreaWalkDropItemModel.SendParam();
		sendParam.areaId		= GlobalDataManager.I.m_CurrentArea.areaId;
		sendParam.id 			= baseParam.id;
		
		bool isGetRequest = false;
		// The callback sets resultParam only on success. On an error it shows a Yes/No dialog: Yes
		// starts a new Open_Imp, and No leaves for the fatal scene.
		yield return StartCoroutine(NetworkManager.I.RequestCoroutine<AreaWalkDropItemModel.SendParam, AreaWalkDropItemModel>("ajax/area/walkdropitem", sendParam, (AreaWalkDropItemModel ret) => 
				{
					if(ret.Error != App.Network.Error.Success)
					{
						UIManager.I.CommonUI.OpenDialog(
								Dialog.Type.YesNo, ret.Error,
								(Dialog.Result sel) => 
								{
									if(sel == Dialog.Result.Yes)
									{
										//此方にリトライ
										StartCoroutine(Open_Imp());
									}
									else
									{
										SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
									}
								});
					}
					else
					{
						resultParam = ret.result;
						isGetRequest = true;
					}
				}));

		// After an error this run ends here, and any retry runs in its own coroutine.
		if(false == isGetRequest) yield break;
		
		// 現在のエリア情報からリクエストしたご馳走バイキングの情報を抜く
		QuestListModel.Param.WalkDropItem	trgParam = GlobalDataManager.I.m_CurrentArea.questList.walkDropItems.Find(o => o.id == baseParam.id);
		if(null != trgParam)
		{
			GlobalDataManager.I.m_CurrentArea.questList.walkDropItems.Remove(trgParam);
		}
		
		CreateListItem();

		okButton.gameObject.SetActive(true);
		// The button is shown at zero scale with its click message disabled. Clicks are turned on
		// only in OnCompleteTalkReadResultEntry, once the last row has arrived.
		okButton.GetComponent<UIButtonMessage>().enabled = false;
		okButton.transform.localScale = Vector3.zero;
		iTween.ScaleTo(okButton.gameObject, iTween.Hash("scale",Vector3.one, "time",0.5f));
		
		SoundManager.I.Play(SoundManager.JINGLE.Result_itemget, false);
	}

	/// <summary>
	/// リストを表示する
	/// </summary>
	void CreateListItem()
	{
		// An empty retRewards creates no rows, so OnCompleteTalkReadResultEntry never runs from
		// here.
		foreach(var item in resultParam.retRewards)
		{
			GenerateMenuItem(item);
		}
	}
	
	/// <summary>
	/// 報酬一つのデータを渡してリストアイテムプレハブを作成する
	/// </summary>
	/// <param name="item_param">Item_param.</param>
	void GenerateMenuItem(AreaWalkDropItemModel.Reward item_param)
	{
		GameObject	itemObject	= Instantiate(Resources.Load("UI/Prefabs/UI_ResultRewardListItem")) as GameObject;
		itemObject.transform.parent = transform;
		Util.SetLayerInChildren(itemObject.transform, "SystemGUI");
		UI_ResultRewardListItem	item = itemObject.GetComponent<UI_ResultRewardListItem>();
		
		item.transform.localScale = Vector3.one;
		// The row's slot comes from the row count before this row is added. The row starts 800
		// units right of its slot and moves in over 0.5 seconds.
		Vector3 offset = Vector3.up * (menu_offset_y * itemList.Count + menu_pos_y);
		item.transform.localPosition = offset + (Vector3.right * 800.0f);
		
		// itemList.Count equals this row's index, so only the last reward's tween reports
		// completion.
		if(itemList.Count == resultParam.retRewards.Count - 1)
		{
			iTween.MoveTo(item.gameObject, iTween.Hash("position", offset, "islocal", true, "time", 0.5f, "oncomplete","OnCompleteTalkReadResultEntry", "oncompletetarget", this.gameObject));
		}
		else
		{
			iTween.MoveTo(item.gameObject, iTween.Hash("position", offset, "islocal", true, "time", 0.5f));
		}
		UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
		data.iconInfo = new UI_PresentIcon.IconInfo();
		// The reward type number is cast directly to the icon type.
		data.iconInfo.type = (UI_PresentIcon.IconInfo.Type)item_param.rewardType;
		data.iconInfo.id = item_param.rewardId;
		// The server's message is used when present, and the common reward text is used otherwise.
		if(string.IsNullOrEmpty(resultParam.message))
		{
			data.message	= MessageManager.I.GetMessage(Message.Common_msg.AREA_WALK_DROPITEM_REWARD);
		}
		else
		{
			data.message	= resultParam.message;
		}
		
		item.SetItem(data);
		
		itemList.Add(itemObject);
	}
	
	/// <summary>
	/// アイテムを出しきった際に呼ばれるコールバック関数
	/// </summary>
	void OnCompleteTalkReadResultEntry()
	{
		// Forces full scale in case the pop-in tween has not finished.
		okButton.transform.localScale = Vector3.one;
		okButton.GetComponent<UIButtonMessage>().enabled = true;
	}


	/// <summary>
	/// 結果ウィンドウを閉じる
	/// </summary>
	/// <param name="isCallCompleteEvent">true = 完了Eventを呼ぶ false = 呼ばない</param>
	public void Close(bool isCallCompleteEvent = true)
	{
		gameObject.SetActive(false);
		
		// プレゼント数を反映してトップメニューを更新
		if(null != resultParam)
		{
			GlobalDataManager.I.m_Player.status.presentNum	= resultParam.presentNum;
			if(OutGameManager.IsValid())
			{
				OutGameManager.I.Menu.RefreshTopMenu();
			}
		}

		// The callback is cleared after it runs, so it fires at most once per Open. Close(false)
		// skips it but still clears resultParam.
		if(isCallCompleteEvent && null != onCloseComplete)
		{
			onCloseComplete();
			onCloseComplete = null;
		}

		resultParam = null;
	}
	
	public void ResetDelegateFunc()
	{
		onCloseComplete = null;

		// Each row's tweens are stopped before the row is destroyed, and afterwards every
		// remaining tween is stopped.
		foreach(var itemObject in itemList)
		{
			iTween.Stop(itemObject);
			Destroy(itemObject);
		}
		itemList.Clear();

		iTween.Stop(okButton.gameObject);
		iTween.Stop();
		
		// ダウンロード中アイコンを止める
		if(UIManager.IsValid() && UIManager.I != null)
		{
			UIManager.I.CommonUI.downloadingInfoStopFlagSetTrue();
		}
	}

	// 閉じる
	void OnClickOK(GameObject obj)
	{
		// Disabling the button blocks a second click while the rows leave.
		okButton.GetComponent<UIButtonMessage>().enabled = false;
		int i = 0;
		foreach(var itemObject in itemList)
		{
			Vector3 offset = Vector3.up * (menu_offset_y * i + menu_pos_y);
			// i is incremented before the check, so i == Count marks the last row. Its slot is
			// recomputed just as in GenerateMenuItem and it exits 800 units left.
			i++;
			if(i == itemList.Count)
			{
				iTween.MoveTo(itemObject, iTween.Hash("position", offset - Vector3.right * 800.0f, "islocal", true, "time", 0.5f, "oncomplete", "OnCompleteTalkReadResultRemove", "oncompletetarget", this.gameObject));
			}
			else
			{
				iTween.MoveTo(itemObject, iTween.Hash("position", offset - Vector3.right * 800.0f, "islocal", true, "time", 0.5f));
			}
		}
		iTween.ScaleTo(okButton.gameObject, iTween.Hash("scale",Vector3.zero, "time",0.5f));
	}
}
