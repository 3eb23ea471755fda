/*
 * Scales its object each frame by its distance to a camera, starting from the scale captured in
 * Start. The distance is measured only on the axes weighted by m_AxisIdentity.
 */
using UnityEngine;

// カメラとの距離が近づくにつれて表示が小さくなる.
public class CameraDistanceScale : MonoBehaviour
{
	// 対象カメラ.
	public Camera m_Camera;
	private float m_CameraDistance;

	// 最小距離.
	public float m_CameraDistanceMin;
	// 最大距離.
	public float m_CameraDistanceMax;
	// 軸制限.
	public Vector3 m_AxisIdentity;
	// 縮小率.
	public float m_ScaleRateMin;

	// 初期サイズ.
	private Vector3 m_OriginalScale;

	void Start()
	{
		// 初期サイズを保持.
		this.m_OriginalScale = transform.localScale;
	}

	/// <summary>
	/// Between the two distances, the rate falls linearly as distance grows, is floored at
	/// m_ScaleRateMin and is clamped to 0..1. At or below the minimum distance, or with no camera,
	/// the rate stays 1. With min 2, max 10 and ScaleRateMin 0.3, a distance of 6 gives 0.5 and a
	/// distance of 12 gives 0.3.
	/// </summary>
	void Update()
	{
		// 比率初期化.
		float scaleRate = 1.0f;

		// カメラオブジェクトが設定されている.
		if( this.m_Camera != null ){
			// 自身の位置.
			Vector3 cameraIdentity = transform.position;
			// 指定された軸のみを制限する.
			cameraIdentity.x = cameraIdentity.x * Mathf.Clamp01( m_AxisIdentity.x );
			// Each axis weight is clamped to 0..1 before it scales both positions, so a weight of
			// 0 drops that axis from the distance.
			cameraIdentity.y = cameraIdentity.y * Mathf.Clamp01( m_AxisIdentity.y );
			cameraIdentity.z = cameraIdentity.z * Mathf.Clamp01( m_AxisIdentity.z );

			// カメラ位置.
			Vector3 identity = this.m_Camera.transform.position;
			// 指定された軸のみを制限する.
			identity.x = identity.x * Mathf.Clamp01( m_AxisIdentity.x );
			identity.y = identity.y * Mathf.Clamp01( m_AxisIdentity.y );
			identity.z = identity.z * Mathf.Clamp01( m_AxisIdentity.z );

			// カメラとの距離を算出.
			Vector3 off = cameraIdentity - identity;
			this.m_CameraDistance = off.magnitude;

			// 算出距離が指定内.
			if( m_CameraDistance > this.m_CameraDistanceMin &&
			   this.m_CameraDistanceMax > this.m_CameraDistanceMin ){

				// 最大距離から距離を引いて、測定距離を取得.
				float temp = Mathf.Max( 0.0f, this.m_CameraDistanceMax - this.m_CameraDistance );
				// 測定範囲を取得.
				float identity2 = this.m_CameraDistanceMax - this.m_CameraDistanceMin;

				// 比率反映.
				scaleRate = Mathf.Clamp01(Mathf.Max( this.m_ScaleRateMin, temp / identity2));
			}
		}

		// サイズ適用.
		transform.localScale = m_OriginalScale * scaleRate;
	}
}
