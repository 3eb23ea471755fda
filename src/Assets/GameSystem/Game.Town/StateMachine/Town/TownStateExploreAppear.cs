/*
 * Runs when the town is re-entered after an explore discovery. It finds the first building that
 * reports itself as an explore entrance and goes idle if none exists. Otherwise it plays the
 * explore tutorial talk with the UI camera hidden. When the talk ends, a finger is attached 12
 * units above the building, the talk is destroyed and saved as seen, the camera distance is set to
 * 230, and the state goes idle.
 */
using UnityEngine;

/// <summary>
/// 探検発見から街復帰したとき
/// </summary>
public class TownStateExploreAppear : StateBase<TownManager>
{
	
	/// <summary>
	/// Initializes a new instance of the
	/// <see cref="TownStateExploreAppear"/> class.
	/// </summary>
	/// <param name="b">B.</param>
	public TownStateExploreAppear(TownManager b) : base(b)
	{
	}
	
	public override int GetID(){ return (int)TownManager.StateID.ExploreAppear; }
	
	public override void Start()
	{
		
		// 研究所を探す.
		Building targetBuilding = owner.Buildings.Find( (Building v)=>{
			
			return v.IsExploreEntrance();
		});
		// なかった.
		if( targetBuilding == null ){
			// もどる
			owner.State.SetState( new TownStateIdle( owner ) );
			// Returns before the UI camera is disabled, so the no-building path leaves it
			// untouched.
			return;
		}
		
		//会話開始
		// UIカメラもけす
		Singleton<UIManager>.I.UICamera.camera.enabled = false;

		
		//会話生成
		string talkName = GlobalDataManager.EXPLORE_TUTORIAL_TOWN_TALK;
		// talkName is captured by the callback so the name saved as seen is the same one that was
		// opened.
		owner.m_Talk = Singleton<UIManager>.I.CommonUI.OpenTalk(talkName, owner.gameObject,Singleton<TownManager>.I.Data.bgmName, ()=>{
			
			// フキダシを作成
			CreateTutorialFinger(targetBuilding.gameObject);
			owner.m_Talk.Destroy();
			// UIカメラもつける
			Singleton<UIManager>.I.UICamera.camera.enabled = true;
			// セーブに会話済みを書き込む
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial( talkName );

			// カメラ距離調整
			owner.MainCamera.SetDistance( 230 );
			
			owner.State.SetState( new TownStateIdle(owner) );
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
		
		m_FingerObj = UnityEngine.Object.Instantiate( Resources.Load("UI/Prefabs/UI_Finger") ) as GameObject;
		
		//親を設定
		m_FingerObj.transform.parent		=	targetObj.transform;
		
		//スケールを1に戻す
		m_FingerObj.transform.localScale	=	Vector3.one * 0.05f;
		
		UI_Finger finger = m_FingerObj.GetComponent<UI_Finger>();
		finger.m_ConstTarget 				= targetObj;
		// A 12-unit lift, higher than the 2 units used for the basement fingers.
		finger.m_ConstPrevOffset			= new Vector3( 0, 12, 0 );
		finger.m_ConstTargetCamera			= Singleton<TownManager>.I.PlayerCanera;
		finger.m_IsAutoDestroy 				= true;
		finger.Depth						= 8;
	}
	
	private GameObject m_FingerObj;
}
