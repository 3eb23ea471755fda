/*
 * Result dialog for a received drop: the base dialog shows the accessory, the gold gained is shown
 * as its sell price, and the Own button closes it.
 */
using UnityEngine;
using UnityEngine.UI;

/** ランダムスキルドロップ機能用結果.*/
public class UI_SelectRandomAccessoryResultDialog : UI_ResultAccessoryDialog
{
	public void Open(AccessoryModel.Param accessory, int money, System.Action onClose)
	{
		this.Open(accessory, onClose);
		this.SetupSellPrice (money);
	}

	/** ボタン操作.*/
	protected virtual void OnButton (GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
		case "Button Own": 
			Close ();
			break;
		default: 
			break;
		}
	}
}
