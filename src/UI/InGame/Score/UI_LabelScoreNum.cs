/*
 * Renders an integer string as digit sprites, with index 0 as the ones digit.
 */
using System;
using UnityEngine;

public class UI_LabelScoreNum : MonoBehaviour
{
	[SerializeField]
	private UI_InGameScoreAttackNum[] m_nums;
	
	public void SetText( string text )
	{
		int scoreInt = int.Parse( text );

		for( int i = 0; i < m_nums.Length; i++ ) {
			int currentNum = scoreInt / (int)Math.Pow( 10, i );
			int currentNumInt = currentNum % 10;
			m_nums[i].SetNum( currentNumInt );
			// A zero quotient marks a leading zero, which is hidden; the ones digit is kept so
			// that 0 still shows.
			m_nums[i].gameObject.SetActive( currentNum != 0 || i == 0 );
		}
	}
}
