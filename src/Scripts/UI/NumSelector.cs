/*
 * Lets the player pick an integer within a range using plus and minus buttons that step by 1 and
 * 10. Every change goes through the Value setter, which clamps the value, refreshes the label and
 * hides the buttons that would go past a limit. SetRange reapplies the current value, so a new
 * range takes effect at once.
 */
using UnityEngine;

public class UI_NumSelector : MonoBehaviour
{
	// 現在の値.
	private int m_Value = 0;
	// 現在の値の表示用Ui.
	[SerializeField]
	private UILabel m_Label = null;
	// 1プラスするボタン.
	[SerializeField]
	private GameObject m_ButtonPlus1 = null;
	// 10プラスするボタン.
	[SerializeField]
	private GameObject m_ButtonPlus10 = null;
	// 1マイナスするボタン.
	[SerializeField]
	private GameObject m_ButtonMinus1 = null;
	// 10マイナスするボタン.
	[SerializeField]
	private GameObject m_ButtonMinus10 = null;
	// 取りうる値の最小値.
	private int m_ValueMin = 0;
	// 取りうる値の最大値.
	private int m_ValueMax = 9999999;

	public int Value
	{
		get
		{
			return m_Value;
		}
		set
		{
			// Because of this clamp, OnButton can overshoot without harm: at 9999995 with the
			// default max, Plus 10 stores 9999999 rather than 10000005.
			int value2 = Mathf.Clamp( value, m_ValueMin, m_ValueMax );
			m_Value = value2;
			// 表示値のアップデートの処理.
			m_Label.text = m_Value.ToString();
			// 各プラマイボタンのアクティブ状態切り替え.
			bool buttonPlusFlag = !IsMax();
			bool buttonMinusFlag = !IsMin();
			m_ButtonPlus1.gameObject.SetActive( buttonPlusFlag );
			m_ButtonPlus10.gameObject.SetActive( buttonPlusFlag );
			m_ButtonMinus1.gameObject.SetActive( buttonMinusFlag );
			m_ButtonMinus10.gameObject.SetActive( buttonMinusFlag );
		}
	}

	/// MAXか.
	public bool IsMax()
	{
		return (m_Value >= m_ValueMax);
	}

	/// Minか.
	public bool IsMin()
	{
		return (m_Value <= m_ValueMin);
	}

	/// 表示可能な値の範囲を設定.
	public void SetRange( int min, int max )
	{
		m_ValueMin = min;
		m_ValueMax = max;
		// 現在の値を範囲内に収め、表示値をアップデートする.
		Value = m_Value;
	}

	/// Button.
	private void OnButton( GameObject buttonObj )
	{
		// Buttons are matched by GameObject name, so a button whose name differs from these
		// strings changes nothing.
		switch ( buttonObj.name )
		{
			case "Plus 1":
				Value = m_Value + 1;
				break;
			case "Plus 10":
				Value = m_Value + 10;
				break;
			case "Minus 1":
				Value = m_Value - 1;
				break;
			case "Minus 10":
				Value = m_Value - 10;
				break;
		}
	}
}
