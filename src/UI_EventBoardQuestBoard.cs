/*
 * Shows the single level sprite that matches a board level, hiding all the others.
 */
using UnityEngine;

public class UI_EventBoardQuestBoard : MonoBehaviour
{
	public enum Level
	{
		ILLEGAL = 0,
		C,
		B,
		A,
		S,
		SS,
		MAX,
	}

	[SerializeField] private System.Collections.Generic.List<UISprite>	levels;

	public void SetLevel(Level lv)
	{
		for (int i=0; i<this.levels.Count; ++i)
		{
			// Level C (1) shows index 0; ILLEGAL (0) gives -1, so no sprite is shown.
			this.levels[i].gameObject.SetActive(i == (int)lv-1);
		}
	}
}
