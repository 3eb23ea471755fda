/*
 * Shows or hides a NEW icon. The icon prefab is instantiated under m_root the first time it is
 * shown, and only toggled after that. Its sprites are placed above every widget under this object,
 * and this component's auto-play and auto-refresh settings are copied onto the icon.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// NEWのアイコンを管理するコンポーネント
/// 他のコンポーネントからNewアイコンの表示ON/OFFを設定する
/// </summary>
public class UI_NewIconController : MonoBehaviour {
	[SerializeField] private Transform m_root;
	[SerializeField] private bool m_playAutomatically;
	[SerializeField] private bool m_refreshAutomatically;
	private UI_NewIcon m_newIcon;
	
	/// <summary>
	/// NEWアイコンを生成する
	/// </summary>
	private void Create() {
		// Includes inactive widgets; Max throws when there are none. Example: highest depth 10
		// gives the ShineAnimation sprite 12 and every other sprite 11.
		int depth = gameObject.GetComponentsInChildren<UIWidget>(true).Select(w => w.depth).Max();
		var go = Instantiate(Resources.Load("UI/Prefabs/Common/UI_NewIcon")) as GameObject;
		go.transform.SetParent(m_root, false);
		foreach(var sprite in go.GetComponentsInChildren<UISprite>(true)) {
			if(sprite.name == "ShineAnimation") {
				sprite.depth = 2 + depth;
			} else {
				sprite.depth = 1 + depth;
			}
		}
		//NewIconクリエイター側はplayAutomaticallyを使わない場合が多いため外部から制御できるようにする
		m_newIcon = go.GetComponent<UI_NewIcon>();
		m_newIcon.m_playAutomatically = m_playAutomatically;
		m_newIcon.m_refreshAutomatically = m_refreshAutomatically;
		//ここでどのような状態でもアニメーション再生を行っておく
		m_newIcon.PlayAnimation();
	}

	/// <summary>
	/// NEWアイコンの表示ON/OFFを設定する
	/// </summary>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	public void Show(bool flag) {
		//表示ON かつ　NEWアイコンが存在しない場合は生成する
		if(flag && m_newIcon == null) {
			Create();
		}

		// Show(false) before any icon exists does nothing.
		if(m_newIcon != null) {
			//非表示時に表示切り替えをした時だけ強制的に再生を行うようにする
			bool isForcedPlay = !m_newIcon.gameObject.activeSelf && flag;
			m_newIcon.gameObject.SetActive(flag);
			if(isForcedPlay) {
				m_newIcon.PlayAnimation();
			}
		}
	}
}
