/*
 * Makes a group of toggles mutually exclusive: Start gives each toggle its array index, and when
 * one reports that it became valid, every other valid toggle is switched off.
 */
using UnityEngine;

public class UI_RadioToggle : MonoBehaviour
{
	[SerializeField]
	private UI_Toggle[] m_toggles;

	private void Start()
	{
		for (int i = 0; i < m_toggles.Length; i++) {
			UI_Toggle toggle = m_toggles[i];

			toggle.Index = i;
			toggle.onChangeValid += OnChangeState;
		}
	}

	private void OnChangeState(int index)
	{
		foreach(UI_Toggle toggle in m_toggles) {
			if (toggle.IsValid) {
				if (toggle.Index != index) {
					toggle.IsValid = false;
				}
			}
		}
	}
}
