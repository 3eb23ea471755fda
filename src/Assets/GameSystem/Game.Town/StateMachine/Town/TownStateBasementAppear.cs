/*
 * Shows the first basement tutorial conversation. Start looks up the first BasementEntrance
 * building and drops straight to idle if there is none. Otherwise it hides the UI camera and opens
 * the talk. When the talk ends, a finger is attached above the entrance, the camera pans to it,
 * and the state chains to TownStateBasementAppear3 or idle. Last, the talk is marked seen so
 * IsCanOpen returns false afterwards.
 */
using UnityEngine;

/// <summary>
/// 地下楽しい装置
/// </summary>
public class TownStateBasementAppear : StateBase<TownManager>
{
	/// <summary>
	/// Shared with TownStateBasementAppear2, whose IsCanOpen requires this talk to be marked seen.
	/// </summary>
	public const string TALK_NAME = "talk_town_basement_appear_1";


	private GameObject m_FingerObj;
	
	public TownStateBasementAppear(TownManager b) : base(b)
	{
	}
	
	/// <summary>
	/// True only when the player's basement tutorial flag is set, basement is still 0, and this
	/// talk has not been saved as seen.
	/// </summary>
	public static bool IsCanOpen()
	{
		// まだ会話を言っていない.
		if( Singleton<GlobalDataManager>.I.m_Player.town.basementTutorial
		   && Singleton<GlobalDataManager>.I.m_Player.town.basement == 0
		   && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(TALK_NAME) )
		{
			return true;
		}
		
		return false;
	}
	
	
	public override int GetID(){ return (int)TownManager.StateID.BasementAppear; }
	
	public override void Start()
	{
		
		// 地下を探す.
		Building targetBuilding = owner.Buildings.Find( (Building v)=>{
			
			return v.Data.bId == (int)Building.Type.BasementEntrance;
		});
		// なかった.
		if( targetBuilding == null ){
			// もどる
			owner.State.SetState( new TownStateIdle( owner ) );
			// Returning here skips opening the talk, so no UI camera change or save write happens.
			return;
		}
		
		

		// UIカメラもけす
		Singleton<UIManager>.I.UICamera.camera.enabled = false;


		//会話生成
		owner.m_Talk = Singleton<UIManager>.I.CommonUI.OpenTalk(TALK_NAME,
		                                                        owner.gameObject,
		                                                        Singleton<TownManager>.I.Data.bgmName,
                                                                () =>
		{

			// フキダシを作成
			CreateTutorialFinger(targetBuilding.gameObject);
			owner.m_Talk.Destroy();
			// UIカメラをつける
			Singleton<UIManager>.I.UICamera.camera.enabled = true;

			// カメラ移動
			owner.MainCamera.DragEndPos = targetBuilding.transform.position;

			// The next state is chosen at talk end, so TownStateBasementAppear3 can take over
			// directly when its own condition already holds.
			if( TownStateBasementAppear3.IsCanOpen() )
			{
				owner.State.SetState(new TownStateBasementAppear3(owner));
			}
			else
			{
				owner.State.SetState( new TownStateIdle(owner) );
			}

			// Written after SetState, inside the talk callback; a talk that never finishes leaves
			// the tutorial unmarked.
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(TALK_NAME);
		});
		// Keeps the talk alive until the callback destroys it.
		owner.m_Talk.m_AutoDestroy = false;
		
	}
	
	//チュートリアルフィンガー
	public void CreateTutorialFinger(GameObject targetObj)
	{
		if( null != m_FingerObj ){
			GameObject.Destroy( m_FingerObj );
			m_FingerObj = null;
		}
		
		// The finger is parented to the entrance building and offset 2 units up; the Museum
		// variant uses the same setup.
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
