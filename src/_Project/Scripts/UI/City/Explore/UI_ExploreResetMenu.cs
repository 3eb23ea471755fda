/*
 * Confirmation panel for an explore reset. Open shows the cost and the player's gold, stores a
 * callback and enables the working OK button only when gold covers the cost. OnButton then reports
 * true or false through the callback and hides the panel, or shows a shortage dialog for the
 * disabled OK.
 */
using System;
using UnityEngine;

public class UI_ExploreResetMenu : MonoBehaviour
{
	[SerializeField]
	private UILabel m_ResetCostText;

	[SerializeField]
	private UILabel m_PlayerGold;

	[SerializeField]
	private GameObject m_ButtonOkNormal;

	[SerializeField]
	private GameObject m_ButtonOkDisable;

	[SerializeField]
	private TweenColor m_TweenColorWarnCost;

	private Action<bool> m_OnComplete;

	public void Open(int resetCost, Action<bool> onComplete)
	{
		this.m_ResetCostText.text = resetCost.ToString("#,0");
		int gold = Singleton<GlobalDataManager>.I.m_Player.status.gold;
		this.m_PlayerGold.text = gold.ToString("#,0");
		this.m_OnComplete = onComplete;
		// Equal amounts count as enough: a cost of 500 with 500 gold keeps OK active.
		bool flag = resetCost <= gold;
		this.m_ButtonOkNormal.SetActive(flag);
		this.m_ButtonOkDisable.SetActive(!flag);
		this.m_ResetCostText.color = ((!flag) ? UI_Util.FontRed : UI_Util.FontCyan);
		this.m_TweenColorWarnCost.enabled = !flag;
		base.gameObject.SetActive(true);
	}

	public void OnButton(GameObject obj)
	{
		// Buttons are matched by GameObject name, so renaming one in the scene stops its case from
		// running.
		string name = obj.name;
		switch (name)
		{
		case "Button OK":
			if (this.m_OnComplete != null)
			{
				this.m_OnComplete(true);
			}
			base.gameObject.SetActive(false);
			break;
		case "Button OK Disable":
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, this.DisableMessage(), null, false);
			break;
		case "Button NO":
			if (this.m_OnComplete != null)
			{
				this.m_OnComplete(false);
			}
			base.gameObject.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// Virtual so that subclasses can supply different shortage text.
	/// </summary>
	protected virtual string DisableMessage()
	{
		return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_GOLD_SHORTAGE);
	}
}
