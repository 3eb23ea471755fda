/*
 * Shows InGameManager.playingTimer as digits through an InGameTime helper. Setup builds the digit
 * objects, each UpdateTimer call copies the current time in and refreshes them, and OnDestroy
 * removes what Setup created.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_InGamePlayingTimer : MonoBehaviour {
	/*======================
	    member variable                                                 
	======================*/
	[SerializeField]                                          	private GameObject 	    objNumsRoot;
	[SerializeField]                                          	private List<GameObject> 	objNums;
	[SerializeField]                                          	private UISprite 		    spriteNumColon;
	[SerializeField]                                         		string 				    timeNumResourceName = "UI_InGameScoreAttackNum";
	private InGameTime m_PlayingTime = new InGameTime();

	/*======================
	    method                                                 
	======================*/
	public virtual void OnDestroy()
	{
		m_PlayingTime.DestroyTimeNums();
	}

	public void Setup()
	{
		m_PlayingTime.CreateTimeNums(this.objNumsRoot, this.objNums, this.spriteNumColon, null, this.timeNumResourceName);
	}

	public void UpdateTimer()
	{
		// SetTime comes before Update so the digits show this frame's value.
		m_PlayingTime.SetTime(Singleton<InGameManager>.I.playingTimer);
		m_PlayingTime.Update();
	}
}
