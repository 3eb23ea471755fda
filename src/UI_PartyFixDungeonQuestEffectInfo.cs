/*
 * Fills one row of a quest effect bonus with its description and its value, writing a "+" before
 * values of zero or more; for example 5 becomes "+5", 0 becomes "+0" and -3 stays "-3".
 */
using UnityEngine;

public class UI_PartyFixDungeonQuestEffectInfo : MonoBehaviour
{
	//エフェクトタイトル
	[SerializeField]
	private UILabel m_labelTitle;
	//エフェクト加算値
	[SerializeField]
	private UILabel m_labelEffectNum;

	/// <summary>
	/// 情報を設定
	/// </summary>
	public void SetEffectInfo( InfiniteTopModel.AddParamInfo _info )
	{
		//エフェクトの説明文を表示
		m_labelTitle.text = _info.text;

		//値も修正して表示
		if( _info.num >= 0 )
		{
			m_labelEffectNum.text = "+" + _info.num.ToString();
		}
		else
		{//マイナス値の場合は記号をつけなくていいので
			m_labelEffectNum.text = _info.num.ToString();
		}
	}
}
