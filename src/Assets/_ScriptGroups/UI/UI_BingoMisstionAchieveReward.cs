/*
 * Shows the rewards of a bingo mission as a list of rows that slide in, then waits for OK before
 * sliding them out and closing. Open stores the reward info and the close callback, clears both
 * lists and starts IE_OpenImpl. IE_OpenImpl turns the rewards into m_ListItemDataList entries
 * through AddListItemData and builds one row per entry in GenerateMenuItem. The OK button stays
 * hidden until the last row's slide finishes. OnClickOK slides every row off to the left, and the
 * last row's tween ends in Close, which hides the object and runs the callback once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_BingoMisstionAchieveReward : MonoBehaviour
{
	#region Editor properties
	[SerializeField]
	private UISprite m_okButton			  = null;
	[SerializeField]
	private UIPanel m_Panel				  = null;
	[SerializeField]
	private UIScrollView m_ScrollView	  = null;
	[SerializeField]
	private UIPanel m_ScrollViewPanel	  = null;
	#endregion

	#region Member variables
	private System.Action onCloseComplete = null;  			//クローズ時に呼ばれるコールバック

	/// <summary>
	/// Vertical spacing between rows: row n rests at y = 175n - 450, so rows 0, 1 and 2 sit at
	/// -450, -275 and -100.
	/// </summary>
	private float menu_offset_y = 175.0f;
	/// <summary>
	/// Display data filled by AddListItemData; GenerateMenuItem creates one row per entry, in this
	/// order.
	/// </summary>
	private List<UI_ResultRewardDialog.ListItemData> m_ListItemDataList = new List<UI_ResultRewardDialog.ListItemData>();
	//リザルト報酬Listに並ぶアイテム
	private List<GameObject> itemList = new List<GameObject>();

	//報酬情報
	private QuestCompleteModel.RewardInfo m_resultRewards;
	#endregion

	#region Public methods
	//////////////////////////////////////////////////////////////////////
	// 深さを設定
	public void SetDepth( int depth ){
		m_Panel.depth 			= depth;
		// The scroll view panel sits one depth above the dialog panel so the rows draw over it;
		// depth 10 gives 10 and 11.
		m_ScrollViewPanel.depth = depth + 1;
	}

	//////////////////////////////////////////////////////////////////////
	// 開く
	public void Open( QuestCompleteModel.RewardInfo rewards, System.Action onComplete )
	{
		m_resultRewards 		= rewards;
		gameObject.SetActive(true);
		onCloseComplete 		= onComplete;
		// Both lists are reset so the new reward set is built and laid out from index 0, because
		// GenerateMenuItem positions rows by itemList.Count.
		m_ListItemDataList.Clear();
		itemList.Clear ();

		StartCoroutine(IE_OpenImpl());
	}
	#endregion

	#region Corutines
	//////////////////////////////////////////////////////////////////////
	// Open時に呼ばれる処理
	private IEnumerator IE_OpenImpl(){
		//連打対策
		m_okButton.gameObject.GetComponent<UIButtonMessage>().enabled = false;
		// Input stays off until m_OnCompleteResultRewardEntry turns it back on after the last row
		// lands, so OK cannot start the exit before the entrance ends.
		m_okButton.collider.enabled = false;
		//最初は表示しない
		m_okButton.transform.localScale = Vector3.zero;

		string message = m_resultRewards.message;
		// The reward's own message is used when it has one, otherwise the common bingo reward
		// message; advanced job items ignore both and use their own message.
		if( string.IsNullOrEmpty(message) ){
			message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.BINGO_MISSION_REWARD);
		}
		//報酬追加
		yield return StartCoroutine(AddListItemData(m_resultRewards, message));

		// Rows are built only after the entry list is complete, since AddListItemData may wait on
		// building master loads for ornaments.
		GenerateMenuItem();

		// Runs after the rows exist so the newly created rows also move to the SystemGUI layer.
		Util.SetLayerInChildren(transform, "SystemGUI");
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);

		// With no rewards no slide runs and the OK button is never revealed, so the dialog closes
		// at once and the callback fires.
		if( itemList.Count <= 0 ){
			Close(true);
		}
		yield return null;
	}
		
	//////////////////////////////////////////////////////////////////////
	// 報酬情報を追加
	private IEnumerator AddOrnamentListItemData(int bId, string message)
	{
		// Waits until the building master for bId is loaded, because the lookup below reads it
		// from GlobalDataManager.
		yield return StartCoroutine(TownManager.LoadBuildingMaster(bId, this));
		var param = Singleton<GlobalDataManager>.I.buildingMaster[bId];
		// The icon uses the level 1 entry's first model id.
		var level1 = param.cityBuildlingLevelMasterArr.Find(delegate(BuildingModel.BuildingInfo o) { return o.bLevel == 1; });
		UI_PresentIcon.IconInfo iconInfo = UI_PresentIcon.CreateBuildingIconInfo();
		iconInfo.idString = level1.GetModelId(0);

		UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
		data.iconInfo			= iconInfo;
		data.message			= message;
		m_ListItemDataList.Add(data);
	}
	#endregion

	#region Private methods
	//////////////////////////////////////////////////////////////////////
	// Listに並ぶアイテムの自動生成
	private void GenerateMenuItem(){
		// itemList.Count serves as the row index, because each row is appended to itemList at the
		// end of its pass.
		for( int i=0;i<m_ListItemDataList.Count;i++ ){
			//アイテム生成
			var instantiate = (GameObject)Resources.Load("UI/Prefabs/UI_ResultAreaScoreAchieveRewardListItem");
			// Setting transform.parent keeps the world scale, which is why the local scale is
			// reset to one right after.
			var go = Instantiate(instantiate) as GameObject;
			//いったんScrollViewの子に
			go.transform.parent = m_ScrollView.transform;
			//並ぶアアイテム
			UI_ResultAreaScoreAchieveRewardListItem resultRewardEntry = go.GetComponent<UI_ResultAreaScoreAchieveRewardListItem>();
			//位置調整
			resultRewardEntry.transform.localScale = Vector3.one;
			// x is 0 here; the row starts 800 units to the right and slides to this point over 0.5
			// s. For row 1, y = 175 * 1 - 450 = -275.
			Vector3 localPos = Vector3.up * menu_offset_y * itemList.Count + Vector3.up * -450;
			resultRewardEntry.transform.localPosition = localPos + Vector3.right * 800;
			//スライドしてくるように
			if( itemList.Count == m_ListItemDataList.Count-1 ){
				// Only the last row's tween reports completion, calling
				// m_OnCompleteResultRewardEntry on this object to reveal OK; with 3 entries that
				// is index 2.
				iTween.MoveTo(
					resultRewardEntry.gameObject,
					iTween.Hash(
						"position"		  , localPos,
						"islocal"		  , true,
						"time"			  , 0.5f,
						"oncomplete"	  , "m_OnCompleteResultRewardEntry",
						"oncompletetarget", this.gameObject
				));
			}
			else {
				iTween.MoveTo(
					resultRewardEntry.gameObject,
					iTween.Hash(
						"position"		  , localPos,
						"islocal"		  , true,
						"time"			  , 0.5f
				));
			}
			//アイテムの情報を更新
			resultRewardEntry.SetItem(m_ListItemDataList[i]);
			//SystemGUIに
			Util.SetLayerInChildren(go.transform, "SystemGUI");

			//リストに追加
			itemList.Add(go);
		}
		//初期化
		m_ScrollView.ResetPosition();
	}

	//////////////////////////////////////////////////////////////////////
	// ものすごい長い名前だなコイツは。
	private void m_OnCompleteResultRewardEntry(){
		//OKボタンを拡大して出す
		iTween.ScaleTo(
			m_okButton.gameObject,
			iTween.Hash(
				"scale"			  , Vector3.one,
				"time"			  , 0.25f,
				"oncomplete"	  , new System.Action(()=>{
					// Snaps the scale to exactly one, turns the button message and collider back
					// on after IE_OpenImpl switched them off, and refreshes the button's color
					// state.
					m_okButton.transform.localScale = Vector3.one;
					m_okButton.gameObject.GetComponent<UIButtonMessage>().enabled = true;
					m_okButton.collider.enabled = true;
					m_okButton.GetComponent<UIButton>().UpdateColor(true, true);
				})
		));
	}

	//////////////////////////////////////////////////////////////////////
	// リザルト報酬を消すアニメーションイベント
	private void OnCompleteTalkReadResultRemove(){
		//クローズ
		Close();
	}
	#endregion

	#region Event methods
	//////////////////////////////////////////////////////////////////////
	// 開いているか
	public bool IsOpen()
	{
		// activeInHierarchy is false when a parent is inactive, so the dialog then reads as closed
		// even if its own active flag is set.
		return gameObject.activeInHierarchy;
	}
		
	//////////////////////////////////////////////////////////////////////
	// クローズ
	public void Close( bool isCallCompleteEvent = true )
	{
		gameObject.SetActive(false);
		// With isCallCompleteEvent false the object is hidden, but the callback stays stored for a
		// later Close.
		if(isCallCompleteEvent && onCloseComplete != null){
			onCloseComplete();
			// Cleared so a second Close does not run it again.
			onCloseComplete = null;
		}
	}

	//////////////////////////////////////////////////////////////////////
	//	OKボタンを押した際に呼ばれる(リザルト報酬)
	private void OnClickOK(GameObject obj){
		//連打対策
		m_okButton.gameObject.GetComponent<UIButtonMessage>().enabled = false;
		// Input is switched off again so repeated taps cannot start a second exit.
		m_okButton.collider.enabled = false;

		//リザルト報酬
		int itemCount = 0;
		// Each row slides 800 units left from its current position; itemCount counts from 1 to
		// find the last row.
		foreach( GameObject item in itemList ){
			Vector3 localPos = item.gameObject.transform.localPosition;
			itemCount += 1;
			//リザルト報酬アイテム
			if( itemCount == itemList.Count ){
				// The last row's tween calls OnCompleteTalkReadResultRemove, which runs Close with
				// the callback.
				iTween.MoveTo(
					item,
					iTween.Hash(
						"position"		  , localPos-Vector3.right*800,
						"islocal"		  , true,
						"time"			  , 0.5f,
						"oncomplete"	  , "OnCompleteTalkReadResultRemove",
						"oncompletetarget", this.gameObject
				));
			}
			else {
				iTween.MoveTo(
					item,
					iTween.Hash(
						"position"		  , localPos-Vector3.right*800,
						"islocal"		  , true,
						"time"			  , 0.5f
				));
			}
		}
			
		//OKボタンを隠す
		iTween.ScaleTo(
			m_okButton.gameObject,
			iTween.Hash("scale",Vector3.zero,"time",0.5f)
		);
	}

	//////////////////////////////////////////////////////////////////////
	// 報酬情報を追加
	private IEnumerator AddListItemData(
		QuestCompleteModel.RewardInfo rewardInfo,
		string message)
	{
		//カード
		foreach(var getCard in rewardInfo.getCards)
		{
			// Entries are added in a fixed order: cards, weapons, accessories, advanced job items,
			// items, fragments, stamps, emblems, ornaments, then currencies and tickets.
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo			= UI_PresentIcon.ToIconInfo(getCard);
			data.message			= message;
			m_ListItemDataList.Add(data);
		}
		//武器
		foreach(var getWeapon in rewardInfo.getWeapons)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo			= UI_PresentIcon.ToIconInfo(getWeapon);
			data.message			= message;
			m_ListItemDataList.Add(data);
		}
		//装飾品
		foreach(var getAccessory in rewardInfo.getAccessories)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			// Accessories are converted by name id and fragments by model id; the other lists use
			// ToIconInfo.
			data.iconInfo			= UI_PresentIcon.ToIconInfoByNameId(getAccessory);
			data.message			= message;
			m_ListItemDataList.Add(data);
		}	
		//上級職
		foreach( var getAdvJobItem in rewardInfo.getAdvancedJobItems )
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo			= UI_PresentIcon.ToIconInfo(getAdvJobItem);
			// Advanced job rewards always get this fixed message instead of the shared one.
			data.message			= Singleton<MessageManager>.I.GetMessage(Message.Common_msg.BINGO_MISSION_REWARD_ADVANCED_JOB);
			m_ListItemDataList.Add(data);
		}
		//アイテム
		foreach(var getItem in rewardInfo.getItems)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo			= UI_PresentIcon.ToIconInfo(getItem);
			data.message			= message;
			m_ListItemDataList.Add(data);
		}
		//欠片
		foreach(var getFragment in rewardInfo.getFragments)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo			= UI_PresentIcon.ToIconInfoByModelId(getFragment);
			data.message			= message;
			m_ListItemDataList.Add(data);
		}
		//スタンプ
		foreach(var getStamp in rewardInfo.getStamps)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo			= UI_PresentIcon.ToIconInfo(getStamp);
			data.message			= message;
			m_ListItemDataList.Add(data);
		}
		//紋章
		foreach(var getEmblem in rewardInfo.getEmblems)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo			= UI_PresentIcon.ToIconInfo(getEmblem);
			data.message			= message;
			m_ListItemDataList.Add(data);
		}
		//建物
		foreach(var getOrnament in rewardInfo.getOrnaments)
		{
			//建物情報
			yield return StartCoroutine(AddOrnamentListItemData(getOrnament.bId, message));
		}

		/***********通常通貨**********/
		//ゴールド
		if(rewardInfo.getMoney > 0)
		{
			// Each currency adds at most one entry, and only when its amount is above zero. The
			// amount is not put into the entry, so 500 gold and 1 gold show the same row.
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo			= UI_PresentIcon.CreateGoldIconInfo();
			data.message			= message;
			m_ListItemDataList.Add(data);
		}
		//絆
		if(rewardInfo.getAether > 0)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo			= UI_PresentIcon.CreateAetherIconInfo();
			data.message			= message;
			m_ListItemDataList.Add(data);
		}
		//ソウル
		if(rewardInfo.getSoul > 0)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo			= UI_PresentIcon.CreateAetherIconInfo();
			data.message			= message;
			m_ListItemDataList.Add(data);
		}
		//クリスタル
		if(rewardInfo.getCrystal > 0)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo			= UI_PresentIcon.CreateCrystalIconInfo();
			data.message			= message;
			m_ListItemDataList.Add(data);
		}

		//チケット
		int ticketCount = 0;
		// One entry is added per element of getTicket, so three tickets give three rows and an
		// empty list adds none.
		while(ticketCount < rewardInfo.getTicket.Count)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo			= UI_PresentIcon.CreateTicketIconInfo();
			data.message			= message;
			m_ListItemDataList.Add(data);
			ticketCount++;
		}

		yield break;
    }
	#endregion
}
