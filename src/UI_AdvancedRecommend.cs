/*
 * Plays an opening tween for a prompt that offers account linking, and on Yes opens the account
 * registration screen as a child. Both No and a finished registration end in Close, which only
 * runs the callback from Open.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_AdvancedRecommend : MonoBehaviour
{
	[SerializeField]
	private UITweener openTween;
	
	private EventDelegate onCompleteOpen;
	
	private System.Action callbackComplete = null;
	
	void Awake()
	{
		// The method is named by this string, so renaming RefleshDrawCalls would break the link
		// without any compile error.
		onCompleteOpen = new EventDelegate(this, "RefleshDrawCalls");
	}
	
	public void Open( System.Action onComplete )
	{
		callbackComplete = onComplete;
		openTween.enabled = true;
		openTween.ResetToBeginning();
		openTween.PlayForward();
		// The check keeps repeated Open calls from registering the refresh more than once.
		if (!openTween.onFinished.Contains(onCompleteOpen))
			openTween.onFinished.Add(onCompleteOpen);
	}
	
	private void RefleshDrawCalls()
	{
		List<UIPanel> panelList = new List<UIPanel>();
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
			{
			if (widget.drawCall == null) { continue; }
				
			if (!panelList.Contains(widget.drawCall.panel)) { panelList.Add(widget.drawCall.panel); }
		}

		// Each distinct panel is updated and redrawn once after the tween ends.
		foreach(UIPanel panel in panelList)
		{
			panel.Update();
			panel.SetDirty();
			panel.Refresh();
		}
	}
	
	public void OnOpenComplete()
	{
	}

	public void Close()
	{
		if( callbackComplete != null )
		{
			callbackComplete();
		}
	}

	/// <summary>
	/// UI_AdvancedRecommendプレハブ上のボタン処理
	/// </summary>
	void OnButton( GameObject buttonObject )
	{
		switch( buttonObject.name )
		{
		case "ButtonYes":
			{
				// アカウント連携処理
				GameObject accountRegisterObj = (GameObject) Instantiate( Resources.Load("UI/Prefabs/UI_AccountRegister") ) as GameObject;
				accountRegisterObj.transform.parent = this.transform;
				accountRegisterObj.transform.localScale = Vector3.one;
				accountRegisterObj.transform.position = Vector3.zero;
				
				// Runs when registration finishes: the registration object is destroyed before
				// this prompt reports completion.
				System.Action turnOnMenu = ()=>{
					Destroy(accountRegisterObj);
					this.Close();
				};
				
				UI_AccountRegister accountRegistry = accountRegisterObj.GetComponent<UI_AccountRegister>();
				accountRegistry.Open( turnOnMenu );
			}
			break;
			
		case "ButtonNo":
			{
				Close();
			}
			break;
		}
	}
}
