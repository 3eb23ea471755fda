/*
 * Holds the field camera (root3D) and the UI camera (root2D). It projects world points onto the UI
 * camera, raycasts from screen points through the 3D camera, and adds camera-animation components
 * to the 3D camera while tracking them in a list. Stage queries are forwarded to the FieldCamera
 * on root3D, which is looked up again only when root3D changes. When a camera is unassigned, the
 * methods return zero, false or null instead of throwing.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// カメラ管理クラス
/// 3D（フィールド）カメラと2D（UI）カメラを持ち、座標変換・レイキャスト・カメラアニメーションの登録を行う
/// </summary>
public class CameraManager : Singleton<CameraManager>
{
	public Camera root3D;	// フィールドを映すカメラ
	public Camera root2D;	// UIを映すカメラ

	// アウトラインの太さ（キャラクターがカメラ距離に応じて補間する）
	public float outlineMinDistance = 0f;
	public float outlineMaxDistance = 1f;
	public float outlineMinDistanceSize = 0.003f;
	public float outlineMaxDistanceSize = 0.001f;

	/// <summary>現在のカメラ距離（FieldCameraなどが毎フレーム保存する）</summary>
	public float CameraDist { get; set; }

	private List<CameraAnimePlayer> m_CameraAnimationList = new List<CameraAnimePlayer>();

	private Camera m_FieldCameraOwner;
	private FieldCamera m_FieldCamera;

	/// <summary>再生登録されているカメラアニメーション</summary>
	public List<CameraAnimePlayer> CameraAnimationList
	{
		get { return m_CameraAnimationList; }
	}

	/// <summary>3Dカメラに付いているFieldCamera（カメラが差し替わったら取り直す）</summary>
	public FieldCamera root3DFieldCamera
	{
		get
		{
			if (root3D == null)
			{
				return null;
			}
			// GetComponent runs only when a different camera is assigned to root3D; otherwise the
			// stored component is returned.
			if (m_FieldCameraOwner != root3D)
			{
				m_FieldCameraOwner = root3D;
				m_FieldCamera = root3D.GetComponent<FieldCamera>();
			}
			return m_FieldCamera;
		}
	}

	/// <summary>ワールド座標をUIカメラ上の座標に変換</summary>
	public Vector3 Get2DPosition(Vector3 worldPos)
	{
		if (root3D == null || root2D == null)
		{
			return Vector3.zero;
		}
		// WorldToScreenPoint puts the 3D camera's depth in z, and ScreenToWorldPoint on root2D
		// reads that z as the distance in front of the UI camera.
		return root2D.ScreenToWorldPoint(root3D.WorldToScreenPoint(worldPos));
	}

	/// <summary>スクリーン座標から3Dカメラでレイを飛ばし、当たった情報を返す</summary>
	public bool GetHitInfoAtRayCastfromScreen(Vector2 screenPos, out RaycastHit hit, int layerMask)
	{
		if (root3D == null)
		{
			// An out parameter must be assigned before returning, so an empty hit is handed back.
			hit = new RaycastHit();
			return false;
		}
		Ray ray = root3D.ScreenPointToRay(screenPos);
		// The ray stops at the far clip plane, so colliders beyond what the camera draws are not
		// hit.
		return Physics.Raycast(ray, out hit, root3D.farClipPlane, layerMask);
	}

	/// <summary>スクリーン座標から3Dカメラでレイを飛ばし、当たった位置を返す</summary>
	public bool Get3DHitPositionAtRayCastfromScreen(Vector2 screenPos, ref Vector3 hitPos, int layerMask)
	{
		RaycastHit hit;
		if (!GetHitInfoAtRayCastfromScreen(screenPos, out hit, layerMask))
		{
			return false;
		}
		// hitPos is a ref parameter, so when nothing is hit the caller's earlier value stays
		// unchanged.
		hitPos = hit.point;
		return true;
	}

	/// <summary>3Dカメラにカメラアニメーションを付けて登録する</summary>
	public T CameraAnimationAddComponentWithRoot3D<T>() where T : CameraAnimePlayer
	{
		if (root3D == null)
		{
			return null;
		}
		// The component is attached to the root3D object and also kept in the list, which
		// IsPlayingCameraAnimation scans.
		T player = root3D.gameObject.AddComponent<T>();
		m_CameraAnimationList.Add(player);
		return player;
	}

	/// <summary>カメラアニメーションの登録を外す</summary>
	public void CameraAnimationListRemove(CameraAnimePlayer player)
	{
		m_CameraAnimationList.Remove(player);
		// RemoveAll also drops entries whose components were destroyed elsewhere, because those
		// read as null.
		m_CameraAnimationList.RemoveAll(p => p == null);
	}

	/// <summary>再生中のカメラアニメーションがあるか</summary>
	public bool IsPlayingCameraAnimation()
	{
		foreach (CameraAnimePlayer player in m_CameraAnimationList)
		{
			// Destroyed or disabled players are ignored even while they stay in the list.
			if (player != null && player.enabled && player.IsPlaying())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>カメラ固定のステージか</summary>
	public bool IsFixStage()
	{
		FieldCamera fieldCamera = root3DFieldCamera;
		return fieldCamera != null && fieldCamera.IsCameraFixStage();
	}

	/// <summary>スキル演出を出さない設定か</summary>
	public bool IsInvalidSkillProduction()
	{
		FieldCamera fieldCamera = root3DFieldCamera;
		return fieldCamera != null && fieldCamera.IsInvalidSkillProduction;
	}

	/// <summary>カメラの横回転の補間時間を時間をかけて戻す</summary>
	public void ResetForceRotateHLeapTime(float time, float target)
	{
		FieldCamera fieldCamera = root3DFieldCamera;
		if (fieldCamera != null)
		{
			fieldCamera.ResetForceRotateHLeapTime(time, target);
		}
	}

	/// <summary>アウトゲームのカメラ（3D・UI）の有効切り替え</summary>
	public void ChangeOutGameCameraEnable(bool enable)
	{
		if (root3D != null)
		{
			root3D.enabled = enable;
		}
		if (root2D != null)
		{
			root2D.enabled = enable;
		}
	}
}
