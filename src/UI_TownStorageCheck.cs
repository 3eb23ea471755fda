/*
 * Keeps a marker over a building's 3D model each frame by projecting a point above it through the
 * 3D camera into the 2D UI camera; Show reveals it only once SetUp has set a building.
 */
using UnityEngine;

public class UI_TownStorageCheck : MonoBehaviour {
	
	//プレファブにしておいたオブジェクトを格納	
	[SerializeField] private GameObject clearIconObject;
	
	//	建物オブジェクト
	private Building targetBuilding = null;

	// 高さ
	private float offset = 3.0f;


	public void SetUp( Building building )
	{
		targetBuilding = building;

		this.gameObject.SetActive( false );

		// Two building ids get their own marker heights; all others keep 3.
		if (building.Data.bId == 43) {
					offset = 11.0f;
		} else if(building.Data.bId == 48){
					offset = 3.0f; // 信号機
		}


	}
	//毎フレーム呼ばれる ( Updateメソッド の後に呼ばれる )
	private void LateUpdate()
	{
		if( null != targetBuilding && null != targetBuilding.ModelObject )
		{
			Vector3 pos = targetBuilding.ModelObject.transform.position;
			pos.y += offset;
			
			//ワールド座標からビューポート座標への変換
			Vector3 vec = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint( pos );
			
			//ビューポート座標から２Dカメラでのワールド座標へ変換
			vec = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint( vec );
			// Depth is zeroed so the marker lies on the UI plane.
			vec.z = 0;
			this.transform.position = vec;
		}
	}

	//表示・非表示
	public void Show( bool show)
	{
		if( targetBuilding == null ){
			this.gameObject.SetActive( false );
		}
		else{
			this.gameObject.SetActive( show );
		}
	}
	
}
