/*
 * Fills a fixed set of step slots from a monster's info states. Slots past the end of the list are
 * hidden, locked steps show the placeholder text with the lock marker, and unread steps show their
 * text with the new marker. The three arrays are indexed together up to the label count.
 */
using UnityEngine;
using static MonsterBook;

/// <summary>
/// モンスター図鑑詳細: 討伐で段階的に解放される情報の表示
/// </summary>
public class UI_MonsterBookStepController : MonoBehaviour
{
	private const string LOCKED_TEXT = "？？？";

	// 段階ごとの表示 (同じ数だけ並べる)
	[SerializeField] private UILabel[] m_StepLabels = null;
	[SerializeField] private GameObject[] m_LockObjects = null;
	[SerializeField] private GameObject[] m_NewObjects = null;

	public void Setup(MonsterInfo monsterInfo)
	{
		for (int i = 0; i < m_StepLabels.Length; i++)
		{
			bool exists = i < monsterInfo.infoStateList.Count;
			MonsterInfo.InfoState.State state = exists ? (MonsterInfo.InfoState.State)monsterInfo.infoStateList[i].state : MonsterInfo.InfoState.State.Lock;

			m_StepLabels[i].gameObject.SetActive(exists);
			m_StepLabels[i].text = (exists && state != MonsterInfo.InfoState.State.Lock) ? monsterInfo.infoStateList[i].text : LOCKED_TEXT;
			m_LockObjects[i].SetActive(exists && state == MonsterInfo.InfoState.State.Lock);
			m_NewObjects[i].SetActive(exists && state == MonsterInfo.InfoState.State.Unread);
		}
	}
}
