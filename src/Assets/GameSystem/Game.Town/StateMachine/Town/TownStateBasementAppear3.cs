/*
 * Runs when returning from the museum during its tutorial. It finds the first Museum building,
 * attaches a finger 2 units above it, pans the camera there, and switches to idle within the same
 * Start call. There is no conversation, and if no Museum exists it goes straight to idle.
 */
using UnityEngine;

/// <summary>
/// 資料室.
/// </summary>
public class TownStateBasementAppear3 : StateBase<TownManager>
{
	private GameObject m_FingerObj;

	public TownStateBasementAppear3(TownManager b) : base(b)
	{
	}
	
	/// <summary>
	/// True only when the current basement type is Basement and the museum-basement tutorial flag
	/// is set.
	/// </summary>
	public static bool IsCanOpen()
	{
		// 資料室から戻って来たとき
		if( Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.Basement && Singleton<GlobalDataManager>.I.tutorialMuseumBasementIn ){
			return true;
		}
		
		return false;
	}
	
	
	public override int GetID(){ return (int)TownManager.StateID.BasementAppear3; }
	
	public override void Start()
	{
		
		// 資料室を探す.
		Building targetBuilding = owner.Buildings.Find( (Building v)=>{
			
			return (v.Data.bId == (int)Building.Type.Museum);
		});
		// なかった.
		if( targetBuilding == null ){
			// もどる
			owner.State.SetState( new TownStateIdle( owner ) );
			// Returns before any UI camera or finger change when no Museum is found.
			return;
		}
		
		// UIカメラもつける
		Singleton<UIManager>.I.UICamera.camera.enabled = true;
		
		// フキダシを作成
		CreateTutorialFinger(targetBuilding.gameObject);
		
		// カメラ移動
		owner.MainCamera.DragEndPos = targetBuilding.transform.position;
		
		// もどる
		owner.State.SetState( new TownStateIdle( owner ) );
		
	}
	
	//チュートリアルフィンガー
	public void CreateTutorialFinger(GameObject targetObj)
	{
		if( null != m_FingerObj ){
			GameObject.Destroy( m_FingerObj );
			m_FingerObj = null;
		}
		
		// The finger is parented to the Museum building; this class does not destroy it when
		// leaving, and it is flagged to auto-destroy.
		m_FingerObj = UnityEngine.Object.Instantiate( Resources.Load("UI/Prefabs/UI_Finger") ) as GameObject;
		
		//親を設定
		m_FingerObj.transform.parent		=	targetObj.transform;
		
		//スケールを1に戻す
		m_FingerObj.transform.localScale	=	Vector3.one * 0.05f;
		
		UI_Finger finger = m_FingerObj.GetComponent<UI_Finger>();
		finger.m_ConstTarget 				= targetObj;
		finger.m_ConstPrevOffset			= new Vector3( 0, 2 , 0 );
		finger.m_ConstTargetCamera			= Singleton<TownManager>.I.PlayerCanera;
		finger.m_IsAutoDestroy 				= true;
		finger.Depth						= 8;
	}
	
}
