/*
 * Shows a single digit sprite: SetNum switches it to the atlas entry for its last decimal digit,
 * and SetColor tints it, while Open and Close only store or invoke a callback.
 */
using UnityEngine;
using System;

public class UI_InGameTimeAttackRemainTimeNum : MonoBehaviour
{
	public enum PushedButton
	{
		Close,
		Option,
		Retire,
	};

	//	pre setting
	[HideInInspector]
	public UIPanel panel;

	//	parts
	[SerializeField] exSprite spriteNum;

	//	input
	[HideInInspector]
	public Action onComplete;

	//	output
	int currentNum;


	//============================================================================================
	//	Init
	//============================================================================================
	public void Open(Action inOnComplete)
	{
		onComplete = inOnComplete;
	}


	//============================================================================================
	//	Lifecycle
	//============================================================================================
	void Start ()
	{
	}

	void Update ()
	{
	}
	public void SetNum(int num)
	{
		// Only the last digit is kept, so 12 shows 2; currentNum starts at 0, so a first call with
		// 0 leaves the prefab's sprite as it is.
		num %= 10;
		if (num == currentNum) {
			return;
		}

		currentNum = num;
		// The sprite is looked up by name in its current atlas, and Commit applies the change.
		spriteNum.SetSprite( spriteNum.atlas, spriteNum.atlas.GetIndexByName( "battle_font_" + num ), false );
		spriteNum.Commit ();
	}
	public void SetColor(Color color)
	{
		spriteNum.color = color;
	}
	public void Close(Action onComplete)
	{
		if (onComplete != null)
			onComplete ();
	}
}
