/*
 * Holds references to a label and a button, with no logic of its own.
 */
using UnityEngine;

public class CrystalUseButton : MonoBehaviour {

	#region Field

	//	表示しているエナジーの数字
	public UILabel num;

	//	回復に使用するボタン
	public UIButton button;

	#endregion
}
