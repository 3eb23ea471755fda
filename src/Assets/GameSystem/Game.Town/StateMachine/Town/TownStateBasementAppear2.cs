/*
 * Plays the second basement conversation. Its text and cutscene path depend on whether the museum
 * is open. The talk is saved as seen at the very start of Start, so it is not offered again even
 * if the sequence is cut short. When the talk ends, the same white fade and 2-second tween wait as
 * the area-clear event run, the cameras come back, and the town restarts through TownStateSetup.
 */
using UnityEngine;

/// <summary>
/// 地下
/// </summary>
public class TownStateBasementAppear2 : StateBase<TownManager>
{
	public const string TALK_NAME = "talk_town_basement_appear_2";
	
	public TownStateBasementAppear2(TownManager b) : base(b)
	{
	}
	
	/// <summary>
	/// Holds only the museumOpen cutscene path; GetCutScenePath returns this one when museumOpen is
	/// true and a different prefab otherwise.
	/// </summary>
	public static string PRE_LOAD_PATH_CUT_SCENE = "CutScene/Prefabs/CutScene_0008.prefab";
	public static string GetCutScenePath()
	{
		if( Singleton<GlobalDataManager>.I.museumOpen ){
			return "CutScene/Prefabs/CutScene_0008.prefab";
		}else{
			return "CutScene/Prefabs/CutScene_0021.prefab";
		}
	}
	
	/// <summary>
	/// Returns the v2 talk while the museum is not open, and TALK_NAME once it is.
	/// </summary>
	public string GetTalkName()
	{
		// 開拓前爺カットシーン
		if( !Singleton<GlobalDataManager>.I.museumOpen ){
			return "talk_town_basement_appear_2_v2";
		}
		
		return TALK_NAME;
	}
	
	/// <summary>
	/// Requires the basement type to equal Basement, the first basement talk
	/// (TownStateBasementAppear.TALK_NAME) to be saved as seen, and this talk not yet seen.
	/// </summary>
	public static bool IsCanOpen()
	{
		// 最初の会話を言ってなければ出さないように
		if( Singleton<GlobalDataManager>.I.m_Player.town.basement == (int)TownModel.BasementType.Basement
		   && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(TownStateBasementAppear.TALK_NAME)
		   && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(TALK_NAME)
		   )
		{
			return true;
		}
		
		return false;
	}
	
	
	public override int GetID(){ return (int)TownManager.StateID.BasementAppear2; }
	
	/// <summary>
	/// Marking the talk seen before opening it means IsCanOpen turns false immediately.
	/// </summary>
	public override void Start()
	{
		// セーブに会話済みを書き込む
		Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(TALK_NAME);
		
		// カメラを消す
		owner.MainCamera.gameObject.SetActive( false );
		// UIカメラもけす
		Singleton<UIManager>.I.UICamera.camera.enabled = false;
		
		Singleton<TransitionManager>.I.ColorIn( new TransitionManager.TransitionInfo() );
		
		
		//会話生成
		owner.m_Talk = Singleton<UIManager>.I.CommonUI.OpenTalk(
			GetTalkName(),
			owner.gameObject,
			Singleton<TownManager>.I.Data.bgmName, ()=>{
			// 外側
			TransitionManager.TransitionInfo info = new TransitionManager.TransitionInfo();
			info.color = Color.white;
			info.time = 2f;
			info.onComplete = ()=>{
				System.Action<float> onUpdate = (float v) => {
					// 特に何もしない
				};
				
				System.Action onComplete = ()=>{
					owner.m_Talk.Destroy();
					owner.MainCamera.gameObject.SetActive( true );
					// UIカメラもつける
					Singleton<UIManager>.I.UICamera.camera.enabled = true;
					
					owner.State.SetState( new TownStateSetup(owner) );
				};
				// The tween's values are unused; it only delays the teardown by 2 seconds after
				// the white fade.
				iTween.ValueTo(owner.gameObject, iTween.Hash("from", (int)0,
				                                             "to", (int)1,
				                                             "time", (int)2,
				                                             "onupdate", onUpdate ,
				                                             "oncomplete", onComplete ));
			};
			
			Singleton<TransitionManager>.I.ColorOut( info );
			
		});
		// Keeps the talk alive until the nested onComplete destroys it.
		owner.m_Talk.m_AutoDestroy = false;
		

	}
}
