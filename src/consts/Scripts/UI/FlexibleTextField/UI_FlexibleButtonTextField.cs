using UnityEngine;

/// <summary>
/// UI_FlexibleButtonTextField.
/// 
/// \description
///  ボタンTextFieldの動的サイズ変更を行えるUI.
/// </summary>
public class UI_FlexibleButtonTextField : UI_FlexibleTextField
{
	[SerializeField]	protected	GameObject		buttons;
	[SerializeField]	protected	UISprite		m_Button;

	float	m_initHeight;

	void Awake()
	{
		m_initHeight	= m_Background.height;

		// ResizeHeight makes localSize.y follow the wrapped text height.
		m_Label.overflowMethod = UILabel.Overflow.ResizeHeight;

		//Y方向のマージン( 左上の角同士の差 )
		m_MarginHeight = (int)(m_Background.worldCorners[1].y - m_Label.worldCorners[1].y);
	}

	/// <summary> With NGUI Label 'word_wrap' mode text
	/// </summary>
	public	string	text
	{
		get{ return m_Label.text; }
		set
		{
			m_Label.text	= value;
			Resize();
		}
	}

	/// <summary>
	/// Tweenでコンテンツのサイズ、マージンから背景のサイズを求め戻り値として返す
	/// </summary>
	public int height
	{
		get
		{
			int	tmp_Height	= 0;
			//コンテンツ( 上下のマージン + コンテンツの本来の高さ )
			tmp_Height		= m_MarginHeight * 2 + (int)m_Label.localSize.y + m_Button.height;
			//結果が最小の高さを下回る場合は最小の高さにする
			if(tmp_Height < 192)
			{
				tmp_Height	= 192;
			}

			return tmp_Height;
		}
	}

	/// <summary>
	/// Resize from text
	/// </summary>
	private void Resize()
	{
		m_Background.height = height;
		//ボタンの座標調整
		buttons.transform.localPosition = new Vector3(0,-(height - m_initHeight),0);
	}
}
