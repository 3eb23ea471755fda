/*
 * Fills the leader and action labels with the card's skill names; Close hides the window.
 */
using UnityEngine;

public class UI_GachaCharaSkillWindow : MonoBehaviour 
{
	[SerializeField] UILabel leader;
	[SerializeField] UILabel action;

	public void Setup(GachaMaster.CardAd card)
	{
		if (leader != null)
		{
			leader.text = card.lsName;
		}
		if (action != null)
		{
			action.text = card.as1Name;
		}
	}

	public void Close()
	{
		this.gameObject.SetActive( false );
	}
}
