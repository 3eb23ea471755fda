/*
 * Every m_AnimationArrowTime seconds, toggles the active state of one arrow in the list and moves
 * to the next arrow, wrapping around.
 */
using UnityEngine;

public class TownEvolArrowAnimation : MonoBehaviour {
	[SerializeField]
	float	m_AnimationArrowTime = 0.5f;
	
	[SerializeField]
	GameObject[] m_AnimationArrowList;
	
	int currentIndex = 0;
	
	float deltaTime = 0;
	
	void Update () {
		if (deltaTime > m_AnimationArrowTime) {
			GameObject trs = m_AnimationArrowList[currentIndex].gameObject;
			trs.SetActive(!trs.activeSelf);
		
			// Repeat wraps the index, e.g. with three arrows, index 2 goes on to 0.
			currentIndex = (int)Mathf.Repeat(currentIndex + 1,m_AnimationArrowList.Length);
			deltaTime = 0;
		}
		deltaTime += Time.deltaTime;
	}
	

}
