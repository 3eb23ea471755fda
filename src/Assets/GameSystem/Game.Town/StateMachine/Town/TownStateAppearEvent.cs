/*
 * Plays the one-time "talk_area_01_clear" conversation with both the 3D and UI cameras hidden.
 * When the talk ends, the screen fades to white over 2 seconds. A further 2-second iTween wait
 * follows; then the talk is destroyed, the cameras are restored, the talk is recorded as seen in
 * save data, and the town restarts through TownStateSetup.
 */
using UnityEngine;

/// <summary>
/// イベント
/// </summary>
public class TownStateAppearEvent : StateBase<TownManager>
{
	public TownStateAppearEvent(TownManager b) : base(b)
	{
	}

	public override int GetID(){ return (int)TownManager.StateID.AppearEvent; }
	
	public override void Start()
	{
		// カメラを消す
		owner.MainCamera.gameObject.SetActive( false );
		// UIカメラもけす
		Singleton<UIManager>.I.UICamera.camera.enabled = false;

		// Uses a default TransitionInfo for the colour fade-in as the talk opens.
		Singleton<TransitionManager>.I.ColorIn( new TransitionManager.TransitionInfo() );


		//会話生成
		owner.m_Talk = Singleton<UIManager>.I.CommonUI.OpenTalk("talk_area_01_clear", owner.gameObject,Singleton<TownManager>.I.Data.bgmName, ()=>{
			// 外側
			TransitionManager.TransitionInfo info = new TransitionManager.TransitionInfo();
			info.color = Color.white;
			info.time = 2f;
			info.onComplete = ()=>{
				// The value tween does nothing per frame; it only serves as a 2-second delay
				// before onComplete runs.
				System.Action<float> onUpdate = (float v) => {
				};

				System.Action onComplete = ()=>{
					owner.m_Talk.Destroy();
					owner.MainCamera.gameObject.SetActive( true );
					// UIカメラもつける
					Singleton<UIManager>.I.UICamera.camera.enabled = true;
					// セーブに破壊の痕跡会話済みを書き込む
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk("talk_area_01_clear");
					owner.State.SetState( new TownStateSetup(owner) );
				};
				iTween.ValueTo(owner.gameObject, iTween.Hash("from", (int)0,
				                                             "to", (int)1,
				                                             "time", (int)2,
				                                             "onupdate", onUpdate ,
				                                             "oncomplete", onComplete ));
			};

			Singleton<TransitionManager>.I.ColorOut( info );
			
		});
		// Auto-destroy is turned off so the talk object lives until the nested onComplete destroys
		// it explicitly.
		owner.m_Talk.m_AutoDestroy = false;
	}
}
