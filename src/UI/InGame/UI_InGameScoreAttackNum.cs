/*
 * A single digit sprite: SetNum reduces the input to one digit and swaps the sprite name only on
 * change, while Open and Close just store or invoke a callback.
 */
using UnityEngine;

public class UI_InGameScoreAttackNum : MonoBehaviour {

	public enum PushedButton {
		Close,
		Option,
		Retire,
	}

	[SerializeField]
	protected string spritePrefix = "battle_font_";

	[SerializeField]
	protected UISprite spriteNum;

	[HideInInspector]
	public System.Action onComplete;

	/// <summary>
	/// -1 forces the first SetNum to assign a sprite.
	/// </summary>
	int currentNum = -1;

	public void Open(System.Action inOnComplete) {
		onComplete = inOnComplete;
	}

	public void SetNum(int num) {
		num %= 10;
		if (num == currentNum) {
			return;
		}

		currentNum = num;
		spriteNum.spriteName = spritePrefix + num;
	}

	public void SetColor(Color color) {
		spriteNum.color = color;
	}

	public void Close(System.Action comp) {
		Util.SafeInvoke(comp);
	}
}
