/*
 * Shows a number with digit sprites that counts up toward a target. SetEndValue clamps the target
 * to what the digits can show, picks a step size and can play a scale pop. Update adds the step
 * each frame and redraws the digits and commas only when the value changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_ItemIcon : MonoBehaviour {

	[SerializeField]
	protected GameObject icon;

	[SerializeField]
	protected List<exSprite> m_Numbers;

	[SerializeField]
	protected List<exSprite> m_Commas;

	[SerializeField]
	protected Color color;

	protected int nowNum;
	protected int endNum;
	protected int addNum;
	protected int oldNum = -1;



	public void SetEndValue( int value )
	{
		// 表示桁数で表せる最大値に制限
		int maxnum = (int)Mathf.Pow( 10, m_Numbers.Count ) - 1;
		value = Mathf.Min( value, maxnum );

		if ( endNum != value ) {
			endNum = value;

			int diffNum = endNum - nowNum;
			if ( diffNum > 0 )
				addNum = Mathf.Max( 1, diffNum / 30 );

			if ( Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll ) {
				icon.transform.localScale = Vector3.one * 1.5f;
				iTween.ScaleTo( icon.gameObject, iTween.Hash( "scale", Vector3.one, "time", 0.5f ) );
			}
		}
	}

	void Update()
	{
		if ( endNum > nowNum ) {
			nowNum += addNum;
			// Clamps the overshoot from a last step larger than the remaining gap.
			if ( nowNum > endNum )
				nowNum = endNum;
		}

		if ( oldNum != nowNum ) {

			int num = nowNum;
			for ( int i = 0; i < m_Numbers.Count; ++i ) {

				exSprite number = m_Numbers[i];

				// Sprite 0 is the ones digit, and each later sprite holds the next higher digit.
				int n = num % 10;

				// The ones digit always shows and leading zeros are hidden; for example, 42 on
				// four sprites shows 2 and 4 and hides the other two.
				if ( i == 0 || num > 0 ) {
					number.gameObject.SetActive( true );
					number.SetSprite( number.atlas, number.atlas.GetIndexByName( "battle_font_" + n ), false );
					number.Commit();
				}
				else {
					number.gameObject.SetActive( false );
				}

				num /= 10;
			}

			num = nowNum;
			for ( int i = 0; i < m_Commas.Count; ++i ) {
				exSprite comma = m_Commas[i];
				// Comma i shows when the value is at least 1000^(i+1); for example, 1234567 shows
				// two commas.
				comma.gameObject.SetActive( num >= 1000 );
				num /= 1000;
			}

			oldNum = nowNum;
		}
	}
}
