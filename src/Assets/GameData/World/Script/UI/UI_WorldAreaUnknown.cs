/*
 * Passes every button press, whatever object was pressed, to the callback set by OpenImmediate;
 * without one, presses are ignored.
 */
using UnityEngine;

public class UI_WorldAreaUnknown : MonoBehaviour {
	System.Action<UI_WorldAreaUnknown> m_OnClick = null;

	public void OpenImmediate(System.Action<UI_WorldAreaUnknown> onClick)
	{
		m_OnClick = onClick;
	}
	
	public void OnButton( GameObject buttonObj )
	{
		switch( buttonObj.name ) {
		default:
			break;
		}
		
		if (m_OnClick != null) m_OnClick( this );
	}
}
