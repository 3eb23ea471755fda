/*
 * Base for character-choice panels in location talk: Setup stores the owner and the name list, a
 * button press is forwarded to the owner, and InvalidateSelect is an empty hook for subclasses.
 */
using UnityEngine;

public class UI_LocationTalkSelect : MonoBehaviour
{
	//★プロパティ════════════════════════════════════
	//-- Public ----------------------------------
	//-- Protected -------------------------------
	//-- Private ---------------------------------
	protected UI_LocationTalk m_Owner;
	/// <summary>
	/// Indexed in step with the subclass's per-button arrays.
	/// </summary>
	protected string[] m_CharacterNameList;

	//★関数═════════════════════════════════════════
	//-- Public ----------------------------------
	//--------------------------------------------
	//初期化
	//--------------------------------------------
	public virtual void Setup(UI_LocationTalk owner, string[] characterNameList)
	{
		m_Owner	= owner;
		m_CharacterNameList	= characterNameList;
	}
	//--------------------------------------------
	//--------------------------------------------
	//ボタン押された
	//--------------------------------------------
	public virtual void OnButton(GameObject buttonObj)
	{
		// The base forwards every press; subclasses gate it before calling here.
		m_Owner.NotifyOnButton(buttonObj);
	}
	//--------------------------------------------
	//--------------------------------------------
	//選択を無効にする
	//--------------------------------------------
	public virtual void InvalidateSelect(int idx)
	{
	}
	//-- Protected -------------------------------
	//-- Private ---------------------------------
}
