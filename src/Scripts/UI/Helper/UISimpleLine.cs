/*
 * Stretches and rotates a UITexture so it runs from m_PointBegin to m_PointEnd. It does this once
 * in Start or every frame in Update, depending on m_RunOnlyOnce.
 */
using UnityEngine;

/// <summary>
/// 指定した2点間を結ぶUILineを描画.
/// 指定の仕方によって単なる回転も可.
/// UpdateかStartで一度だけ処理をするかを変数で決められる.
/// </summary>
public class UISimpleLine : MonoBehaviour {

	/// <summary>
	/// Startで一度だけ処理するか
	/// </summary>
	public bool m_RunOnlyOnce;

	/// <summary>
	/// ラインを描画するテクスチャ
	/// </summary>
	public UITexture m_UITexture;

	/// <summary>
	/// 開始座標.
	/// </summary>
	public Transform m_PointBegin;

	/// <summary>
	/// 終点座標.
	/// </summary>
	public Transform m_PointEnd;

	void Start () {
		if (m_RunOnlyOnce) {
			Constrain();
		}
	}
	
	void Update () {
		if (! m_RunOnlyOnce) {
			Constrain();
		}
	}

	/// <summary>
	/// 各種座標や回転の更新
	/// </summary>
	void Constrain () {
		if (m_UITexture == null) {
			m_UITexture = GetComponent<UITexture> ();
			if (m_UITexture == null) {
				return;
			}
		}

		if (m_PointBegin == null) {
			// Without a begin point the line starts at this object, so only the end point is
			// required.
			m_PointBegin = transform;
		}

		// 片方でもTransformが指定しなかった場合は描画しない.
		var active = ((m_PointBegin != null) && (m_PointEnd != null));
		m_UITexture.enabled = active;

		if (! active) {
			return;
		}

		// テクスチャは上部を軸にして、下へと伸ばす。
		m_UITexture.pivot = UIWidget.Pivot.Top;

		transform.position = m_PointBegin.position;
		Vector3 forward = m_PointEnd.position - transform.position;
		// The world distance is turned into widget height by dividing by lossyScale.z.
		m_UITexture.height = (int)( forward.magnitude / transform.lossyScale.z);

		var rot = Mathf.Atan2 (forward.y, forward.x) * Mathf.Rad2Deg;
		// The top-pivoted texture grows along its local down axis, so 90 degrees are added. An end
		// point straight to the right gives atan2 0 and rotation 90, which turns local down toward
		// +x.
		var rotz = (rot + 90);
		transform.rotation = Quaternion.AngleAxis (rotz, Vector3.forward);
	}
}
