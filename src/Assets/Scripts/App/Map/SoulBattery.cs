/*
 * A base for placed beam objects that holds a beam GameObject, its attack collision and a box
 * collider. InitSoulBattery destroys any existing beam object and clears all three references.
 */
using UnityEngine;

public class SoulBattery : PlacementObject
{
	protected const int ATTACK_DAFAULT_VALUE = 100;		// ビーム初期化攻撃力
	protected const int HIT_DEFAULT_BALUE = 100;		// ヒット加算値(標準)

	protected GameObject m_BeamObject = null;			// ビームオブジェクト
	protected AttackCollision m_AttackCol = null;		// 攻撃情報
	protected BoxCollider m_BoxCol = null;				// ヒットコリジョン
	protected int m_AttackId = 0;                       // データベース上でのコリジョン設定

	/// <summary>
	/// ビーム情報初期化
	/// </summary>
	protected virtual void InitSoulBattery()
	{
		// 子オブジェクトを一旦破棄
		if (m_BeamObject != null)
		{
			GameObject.Destroy(m_BeamObject);
			m_BeamObject = null;
		}
		m_AttackCol = null;
		m_BoxCol = null;
	}
}
