/*
 * Slides three roots in or out with iTween together with the top and bottom menus, and puts the
 * roots back at the local origin when disabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_MonsterBookMotionController : MonoBehaviour
{
	public enum MotionType
	{
		MoveIn,
		MoveOut
	}

	/// <summary>
	/// Needs at least three entries: index 0 moves on x, while indexes 1 and 2 move on y.
	/// </summary>
	[SerializeField] List<GameObject> m_MotionRoots;

	public void Motion(MotionType motionType)
	{
		switch(motionType)
		{
			case MotionType.MoveIn:
				// Move-in takes 0.5 seconds to reach local 0 while the menus come in over 1.0.
				// Move-out pushes the roots 1000 units away over 1.0 while the menus leave at
				// once.
				iTween.MoveTo(m_MotionRoots[0], iTween.Hash("x", 0, "islocal", true, "time", 0.5f));
				iTween.MoveTo(m_MotionRoots[1], iTween.Hash("y", 0, "islocal", true, "time", 0.5f));
				iTween.MoveTo(m_MotionRoots[2], iTween.Hash("y", 0, "islocal", true, "time", 0.5f));
				Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(1.0f);
				Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(1.0f);
			break;
			case MotionType.MoveOut:
				iTween.MoveTo(m_MotionRoots[0], iTween.Hash("x", 1000, "islocal", true, "time", 1.0f));
				iTween.MoveTo(m_MotionRoots[1], iTween.Hash("y", -1000, "islocal", true, "time", 1.0f));
				iTween.MoveTo(m_MotionRoots[2], iTween.Hash("y", -1000, "islocal", true, "time", 1.0f));
				Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(0.0f);		// 即時消える
				Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(0.0f);	// 即時消える
			break;
		}

	}

	private void OnDisable()
	{
		for (int i = 0, max = Util.Size(m_MotionRoots); i < max; i++) 
		{
		    // Tweens are stopped before zeroing, so a running tween does not move the root again
		    // afterwards.
		    iTween.Stop(m_MotionRoots[i]);
			m_MotionRoots[i].transform.localPosition = UnityEngine.Vector3.zero;
		}
	}
}
