/*
 * Coroutine that builds the background for the current environment and the first cut under this
 * object, then calls SetUpCut01Players for each hand unit with indexes 0, 1 and so on, and plays
 * the environment BGM. It waits until the cut's Animation is absent or stopped, or until
 * m_CutSkipCount is nonzero. It then destroys the listed figures, the cut and the background, and
 * calls Close.
 */
using System.Collections;
using UnityEngine;

public partial class ExploreCutScene
{
	/// <summary>
	/// カットシーン本体：BGとカット01を出し、英雄を並べ、再生し終わるかスキップされたら閉じる
	/// </summary>
	protected IEnumerator PlayCutScene()
	{
		m_BgObj = Instantiate(m_Assets.results[envPathMap[m_EnvType]].asset) as GameObject;
		m_BgObj.transform.parent = transform;
		m_BgObj.transform.localPosition = Vector3.zero;
		m_BgObj.transform.localScale = Vector3.one;

		m_Cut01_Obj = Instantiate(m_Assets.results[m_CutScenePath].asset) as GameObject;
		m_Cut01_Obj.transform.parent = transform;
		m_Cut01_Obj.transform.localPosition = Vector3.zero;
		m_Cut01_Obj.transform.localScale = Vector3.one;

		int index = 0;
		foreach (UnitModel.Param unit in m_userExplore.deck.HandUnits)
		{
			SetUpCut01Players(unit, index++);
		}

		Singleton<SoundManager>.I.Play(envBGMMap[m_EnvType]);

		m_CutSkipCount = 0;
		Animation anim = m_Cut01_Obj.GetComponent<Animation>();
		yield return null;
		while (anim != null && anim.isPlaying && m_CutSkipCount == 0)
		{
			yield return null;
		}

		foreach (GameObject obj in m_CutPlayerList)
		{
			Destroy(obj);
		}
		m_CutPlayerList.Clear();
		Destroy(m_Cut01_Obj);
		Destroy(m_BgObj);
		Close();
	}
}
