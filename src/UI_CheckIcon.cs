using UnityEngine;

/// <summary>
/// 新着・達成などを知らせるチェックアイコン. 表示/非表示で状態を示し、表示中は NEW アニメーションさせる
/// </summary>
public class UI_CheckIcon : MonoBehaviour
{
	// アニメーションさせるアイコン本体
	public GameObject m_CheckIcon;

	/// <summary>
	/// NEW アニメーション(UI_NewIconButtonBase.NewAnimation)を止めて元の大きさに戻す
	/// </summary>
	public void StopAnimation()
	{
		if (m_CheckIcon == null)
		{
			return;
		}
		// Stopping the tween leaves the icon at whatever scale it had reached, so the scale is
		// reset.
		iTween.StopByName(m_CheckIcon, "NewAnimation");
		m_CheckIcon.transform.localScale = Vector3.one;
	}
}
