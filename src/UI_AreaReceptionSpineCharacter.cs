/*
 * Area receptionist that uses an Animator with the same voice set type, driven by a small state
 * machine polled in Update. It starts in Setup, where taps are ignored; OnCompleteOpenArea moves
 * it to Enter, and OnButton moves it from None to Action. Update turns Enter or Action into Busy
 * while playing the matching voice and firing the tap trigger, and Busy returns to None once the
 * voice timer is below zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_AreaReceptionSpineCharacter : UI_AreaReceptionActor
{
	//----------------------------------------------------------
	// ●Define、構造体
	//==========================================================
	/// <summary>
	/// アニメーション
	/// </summary>
	enum AnimationType
	{
		Idle,
		Tap,
	}

	/// <summary>
	/// 状態
	/// </summary>
	enum MenuState
	{
		None,
		Setup,
		Enter,
		Action,
		Busy,
	}

	//----------------------------------------------------------
	// ●Field
	//==========================================================
	[SerializeField]
	private Animator m_Animator;
	[SerializeField]
	private List<UI_AreaReceptionCharacter.VoiceSet> m_Voices;
	/// <summary>
	/// Voice lock in seconds, lowered every frame even when already negative; Busy ends once it is
	/// below zero.
	/// </summary>
	private float m_VoiceTimer = -1.0f;

	private MenuState m_State = MenuState.Setup;

	//----------------------------------------------------------
	// ●公開メソッド
	//==========================================================
	public override List<string> GetAssetPaths()
	{
		List<string> paths = new List<string>();
		for (int i = 0, count = m_Voices.Count; i < count; ++i)
		{
			paths.AddRange(m_Voices[i].GetVoicePaths());
		}
		return paths;
	}

	public override void OnSelectLocation(LocationModel.Param location)
	{
		PlayVoice(location.IsBoardQuest ? UI_AreaReceptionCharacter.VoiceType.SelectLocationEventBoad :
			UI_AreaReceptionCharacter.VoiceType.SelectLocation);
	}

	public override void OnCompleteOpenArea(UI_Area.Place place)
	{
		// Any place moves Setup to Enter, and only once; later calls find another state and do
		// nothing.
		if (m_State == MenuState.Setup)
		{
			m_State = MenuState.Enter;
		}
	}

	/// <summary>
	/// ボタン
	/// </summary>
	/// <param name="obj">押されたオブジェクト名を取得するため</param>
	public void OnButton(GameObject obj)
	{
		if (m_State == MenuState.None)
		{
			m_State = MenuState.Action;
		}
	}

	//----------------------------------------------------------
	// ●Unity側メソッド
	//==========================================================


	void Update()
	{
		m_VoiceTimer -= Singleton<TimeManager>.I.DeltaTime3D;

		switch (m_State)
		{
		case MenuState.Enter:
			// Busy is set before the voice plays; if no voice plays the timer is -1, so the next
			// Update returns to None.
			m_State = MenuState.Busy;
			if (PlayVoice(UI_AreaReceptionCharacter.VoiceType.Enter))
			{
				m_Animator.SetTrigger(GetAnimationName(AnimationType.Tap));
			}
			break;
		case MenuState.Action:
			m_State = MenuState.Busy;
			if (PlayVoice(UI_AreaReceptionCharacter.VoiceType.Tap))
			{
				m_Animator.SetTrigger(GetAnimationName(AnimationType.Tap));
			}
			break;
		case MenuState.Busy:
			m_State = m_VoiceTimer < 0.0f ? MenuState.None : MenuState.Busy;
			break;
		}
	}

	//----------------------------------------------------------
	// ●Private
	//==========================================================
	private bool PlayVoice(UI_AreaReceptionCharacter.VoiceType voiceType)
	{
		// Reset first so the result reflects only this call. Each matching set plays one voice and
		// the last one's recastTime wins; a voice with recastTime 0 still plays but returns false,
		// so no tap trigger fires.
		m_VoiceTimer = -1.0f;

		for (int i = 0, end = m_Voices.Count; i < end; ++i)
		{
			if (m_Voices[i].type != voiceType)
			{
				continue;
			}

			int index = Random.Range(0, m_Voices[i].voiceList.Count);
			var voice = m_Voices[i].voiceList[index];

			if (!string.IsNullOrEmpty(voice.name))
			{
				m_VoiceTimer = voice.recastTime;
				Singleton<SoundManager>.I.PlaySplitSEAsVoice(voice.name);
			}
		}
		return m_VoiceTimer > 0.0f;
	}

	private static string GetAnimationName(AnimationType animType)
	{
		// Tap maps to the trigger name _Tap.
		return "_" + animType.ToString();
	}
}
