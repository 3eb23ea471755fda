/*
 * Keeps a background widget sized to a label whose height follows its text: setting text updates
 * the label, then Resize sets the background height to the label height plus a fixed margin above
 * and below.
 */
using UnityEngine;

public class UI_FlexibleTextField : MonoBehaviour
{
	[SerializeField]
	protected UIWidget m_Background;

	[SerializeField]
	protected UILabel m_Label;

	protected int m_MarginHeight;

	private int hardMargin = 20;

	/***********************************************************************
*           Unity methods.
***********************************************************************/
#region Unity methods.

	private void Awake()
	{
		if(m_Background.transform.parent != m_Label.transform.parent)
		{
		}

		// ResizeHeight lets the label grow vertically to fit its text, so localSize.y gives the
		// height that the height property reads.
		m_Label.overflowMethod = UILabel.Overflow.ResizeHeight;

		m_MarginHeight = hardMargin;
	}

#endregion

	/***********************************************************************
*           public methods.
***********************************************************************/
#region Public methods.

	/// <summary>
	/// Gets or sets the text.
	/// </summary>
	/// <value>The text.</value>
	public string text
	{
		get{return m_Label.text;}
		set
		{
			m_Label.text = value;
			Resize();
		}
	}

	/// <summary>
	/// Gets the height.
	/// </summary>
	/// <value>The height.</value>
	public int height
	{
		// The margin counts twice, once for the top and once for the bottom: with the default
		// margin 20 and a label 60 tall, this returns 20*2+60 = 100.
		get{return m_MarginHeight * 2 + (int)m_Label.localSize.y;}
	}

#endregion

	/***********************************************************************
*           private methods.
***********************************************************************/
#region private methods.

	private void Resize()
	{
		m_Background.height = height;
	}

#endregion
}
