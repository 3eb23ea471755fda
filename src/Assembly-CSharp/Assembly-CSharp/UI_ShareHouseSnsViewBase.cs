/*
 * Base for share-house views; CanClose lets a view refuse to be left.
 */
using UnityEngine;

public class UI_ShareHouseSnsViewBase : MonoBehaviour
{
	/// <summary>
	/// 画面を閉じるか閉じないかを判断する.
	/// </summary>
	public virtual bool CanClose()
	{
		return true;
	}
}
