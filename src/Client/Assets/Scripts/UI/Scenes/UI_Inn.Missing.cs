using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 宿屋（ピースが使うが、どのピースにも無かったメンバー）
/// </summary>
public partial class UI_Inn : UIController
{
	/// <summary> 立ち位置番号のキャラクター情報 </summary>
	public CharacterInfo GetCharacterInfoByPlacementIndex(int placementIndex)
	{
		return m_InnCharacterInfos.Find(o => o.m_PlacementIndex == placementIndex);
	}

	/// <summary> キャラクターを指定位置まで歩かせる（speedRate: 歩く速さの倍率） </summary>
	public void WalkCharacter(CharacterInfo info, Vector3 position, float speedRate = 1f)
	{
		if (info == null || info.m_CharacterParent == null)
		{
			return;
		}
		StartCoroutine(WalkCharacterImpl(info, position, m_TestCharacterWalkSpeed * speedRate));
	}

	private IEnumerator WalkCharacterImpl(CharacterInfo info, Vector3 position, float speed)
	{
		Transform t = info.m_CharacterParent.transform;
		Vector3 dir = position - t.localPosition;
		dir.y = 0f;
		if (info.m_Character != null && dir.sqrMagnitude > 0.0001f)
		{
			info.m_Character.transform.rotation = Quaternion.LookRotation(dir);
			info.m_Character.PlayMotionWalk();
		}
		while (t != null && speed > 0f && (t.localPosition - position).sqrMagnitude > 0.0001f)
		{
			t.localPosition = Vector3.MoveTowards(t.localPosition, position, speed * Time.deltaTime);
			yield return null;
		}
		if (t != null)
		{
			t.localPosition = position;
		}
		if (info.m_Character != null)
		{
			info.m_Character.transform.rotation = Quaternion.LookRotation(Vector3.back);
			info.m_Character.PlayMotionIdle();
		}
	}

	public partial class State_InnTop : State_Base
	{
		/// <summary> 簡易会話 </summary>
		private UI_SimpleTalk m_SimpleTalk;

		/// <summary> チュートリアルの指（1つ／複数） </summary>
		private GameObject m_TutorialFinger;
		private List<GameObject> m_TutorialFingers = new List<GameObject>();
	}
}
