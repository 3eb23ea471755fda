/*
 * Stores two optional callbacks from Open and runs one of them when a button is pressed, chosen by
 * the button object's name. Unknown names and unset callbacks do nothing.
 */
using System;
using UnityEngine;

public class UI_GoogleAchievementDialog : MonoBehaviour
{
	Action m_OnPushClose;
	Action m_OnPushSignIn;
	
	public void Open(Action onPushSignIn = null, Action onPushClose = null)
	{
		this.m_OnPushClose = onPushClose;
		this.m_OnPushSignIn = onPushSignIn;
	}

	void OnButton(GameObject buttonObj)
	{
		// Dispatch depends on the exact GameObject names in the scene.
		switch (buttonObj.name)
		{
		//戻る
		case "Button Back":
			
			if (this.m_OnPushClose != null)
			{
				this.m_OnPushClose();
			}
			
			return;
			
		//サインイン
		case "Button SignIn":

			if (this.m_OnPushSignIn != null)
			{
				this.m_OnPushSignIn();
			}
			
			return;
			
		default:
			return;
		}
	}
}
