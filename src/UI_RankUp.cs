/*
 * Plays a rank-up sequence and then shows which buildings it opened. Open starts it only when no
 * sequence is running: a jingle plays, the background fades in from clear, and after half a second
 * the coroutine waits for the logo animation to end. Next it shows a dialog listing new buildings,
 * level rises and count rises, waits for that dialog to close, plays the logo "out" animation and
 * then calls m_OnComplete. A button press can skip the logo animation to its end or, with no
 * buildings, finish at once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public class UI_RankUp : MonoBehaviour 
{
	[SerializeField]
	private UISprite	bgSprite;
	[SerializeField]
	private GameObject	messageObject;
	[SerializeField]
	private UILabel	messageLabel;
	[SerializeField]
	private GameObject buttonObject;
	[SerializeField]
	private Logo		rankupLogo;

	/// <summary>
	/// Guards Open against running twice; set by Open and cleared once the building dialog is done
	/// or a button press ends the sequence.
	/// </summary>
	private bool bOpen = false;
	private List<BuildingCompleteModel.OpenBuilding> openBuildingList;

	/// <summary>
	/// Called at most once per assignment, because every path that invokes it sets it back to null.
	/// </summary>
	public System.Action m_OnComplete = null; 


	public void Open(string message, List<BuildingCompleteModel.OpenBuilding> buildingList)
	{
		if(bOpen) return;

		bOpen = true;
		// The localized restore message comes first, followed by the caller's message on a new
		// line.
		messageLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_COST_RESTORED) + "\n" + message;

		openBuildingList = buildingList;
		StartCoroutine(ShowRankup());
	}

	IEnumerator ShowRankup()
	{
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Rankup, false);
		iTween.ColorFrom(bgSprite.gameObject, Color.clear, 0.5f);

		yield return new WaitForSeconds(0.5f);

		while(rankupLogo.animation.isPlaying)	yield return null;

		StartCoroutine(ShowOpenBuilding());
	}

	protected void OnButton(GameObject buttonObj)
	{
		// With buildings to show, a press only skips a running logo animation; without buildings,
		// the press closes the sequence and invokes the callback directly.
		if (openBuildingList != null && openBuildingList.Any()) {
			Animation anim = rankupLogo.animation;
			if(!anim.isPlaying) return;

			// Setting normalizedTime to 1 and sampling applies the last frame, so isPlaying turns
			// false and the wait loop in ShowRankup ends.
			anim[anim.clip.name].normalizedTime = 1.0f;
			anim.Sample();
		}
		else {
			bOpen = false;

			Util.SafeInvoke(m_OnComplete);
			m_OnComplete = null;
		}		
	}

	IEnumerator CloseRankup()
	{
		yield return new WaitForSeconds(0.5f);

		rankupLogo.animation.Play("out");
		while(rankupLogo.animation.isPlaying)	yield return null;
		Util.SafeInvoke(m_OnComplete);
		m_OnComplete = null;
	}

	//===========================================================
	// 解放された施設
	//===========================================================
	protected void OnButtonOK()
	{
		if(!bOpen) return;

		// A null list also starts the dialog path, where ShowBuildingAllDialog builds no entries
		// and returns at once.
		if (openBuildingList == null || openBuildingList.Any())
			StartCoroutine(ShowOpenBuilding());
		else {
			Util.SafeInvoke(m_OnComplete);
			m_OnComplete = null;
		}
	}

	IEnumerator ShowOpenBuilding()
	{
		yield return StartCoroutine(ShowBuildingAllDialog(openBuildingList));

		bOpen = false;
		StartCoroutine(CloseRankup());
	}

	IEnumerator ShowBuildingAllDialog(List<BuildingCompleteModel.OpenBuilding> buildings)
	{
		bool bClose = false;

		List<UI_ResultOpenBuildingListItem.OpenBuildingInfo>	messageInfos = new List<UI_ResultOpenBuildingListItem.OpenBuildingInfo>();

		if (buildings != null) {
			foreach (BuildingCompleteModel.OpenBuilding building in buildings) {
				// A null before state means a new building and gives one entry; otherwise a level
				// rise and a count rise each add their own entry, so one building can give two.
				if (building.before == null) {
					var info = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();
					info.message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_OPEN_NEW_BUILDING), building.name);
					info.modelId = building.after.modelId;
					messageInfos.Add(info);
				}
				else {
					if (building.before.level < building.after.level) {
						var info = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();
						info.message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_OPEN_LEVEL_BUILDING), building.name, building.after.level);
						info.modelId = building.after.modelId;
						messageInfos.Add(info);
					}
					if (building.before.num < building.after.num) {
						var info = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();
						info.message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_OPEN_NUM_BUILDING), building.name, building.after.num);
						info.modelId = building.after.modelId;
						messageInfos.Add(info);
					}
				}
			}
		}

		// With no entries no dialog is created and the coroutine ends at once.
		if (messageInfos.Count > 0) {
			GameObject resultObject = (GameObject) Instantiate(Resources.Load("UI/Prefabs/UI_ResultOpenBuildingDialog"));
			UI_ResultOpenBuildingDialog dialog = resultObject.GetComponent<UI_ResultOpenBuildingDialog>();
			
			dialog.transform.parent = transform;
			dialog.transform.localPosition = Vector3.zero;
			dialog.transform.localScale = Vector3.one;

			// The dialog's close callback sets bClose, which the loop below checks once per frame.
			dialog.Open(messageInfos, () => { bClose = true; });

			Util.SetLayerInChildren(resultObject.transform, "SystemGUI");

			while (bClose == false) {
				yield return null;
			}
		}
	}
}
