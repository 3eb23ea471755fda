/*
 * Drives a two-stage camera approach to targetBuilding. It waits in Setup until a building is
 * assigned. Then a 0.5-second turn toward the model runs, followed by a 2-second move to the
 * building's camera position that keeps the model centred. Holding the mouse button during the
 * move jumps it to its end. Next calls m_onComplete once and parks in Content, where Update does
 * nothing. OnExit restores the saved camera and BGM only for MuseumPortal or Gallery basement
 * types.
 */
using UnityEngine;

/// <summary>
/// 建物カメラ移動含む.
/// </summary>
public class TownStateBuildingLook : StateBase<TownManager>
{
	
	/// <summary>
	/// Duration in seconds of the second move, not of the initial 0.5-second look.
	/// </summary>
	const float time = 2.0f;

	private enum Step
	{
		Setup,
		Move,
		FadeIn,
		Next,
		/// <summary>
		/// No case handles Content, so Update just returns this while the completion callback's
		/// flow takes over.
		/// </summary>
		Content,	//コンテンツ制御に任せる.
		Max
	}

	public Building targetBuilding;
	
	/// <summary>
	/// Called once in the Next step and not checked for null there, so it has to be assigned before
	/// the move finishes.
	/// </summary>
	public System.Action m_onComplete = null;
	private TownCamera camera;
	private Polar defaultPolar = new Polar();
	private Vector3 defaultCameraPos;
	private iTween.EaseType easeType;
	private Step step = Step.Setup;

	public TownStateBuildingLook(TownManager b) : base(b)
	{
	}
	
	public override int GetID(){ return (int)TownManager.StateID.BuildingLook; }
	
	public override void Start()
	{
		// Fetched from the 3D camera root, not from owner.MainCamera, because
		// SetupBuildingTargetMode lives on that component.
		camera = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
		
		base.Start();
		
		// Captured at Start so OnExit can put the camera back exactly where it was.
		defaultCameraPos = owner.MainCamera.DragEndPos;
		defaultPolar.d = owner.MainCamera.endPolar.d;
		defaultPolar.h = owner.MainCamera.endPolar.h;
		defaultPolar.v = owner.MainCamera.endPolar.v;
		easeType = iTween.EaseType.easeInOutQuad;
	}

	public override IState Update()
	{
		switch( step )
		{
		case Step.Setup:
			
			// Setup is retried every frame until targetBuilding is assigned after construction.
			if( targetBuilding == null ){
				break;
			}
			
			//ターゲットバルーン消す
			Singleton<TownManager>.I.DeleteTargetBalloon();

			//カメラを建物モードに
			camera.SetupBuildingTargetMode( targetBuilding );		
			
			// Move has no case, so Update idles while the first tween runs; its completion
			// callback advances the step.
			step = Step.Move;
			
			
			owner.MainCamera.IsWaitCamera = true;
			
			//建物顔の位置に少しよってから
			System.Action onCompleteFrontLook = ()=>{
				
				//カメラベースを移動
				step = Step.FadeIn;

				Vector3 movePos = targetBuilding.GetMoveCameraPos();
				
				iTween.MoveTo( owner.MainCamera.gameObject, iTween.Hash(

					"name"			, "cameraMove",				
					"position"      , movePos,
					"time"          , time,
					"easetype"      , easeType, 
					"onupdate"		, (System.Action<float>)((rate)=>{
						// Re-aims at the model on every tween update so the building stays centred
						// while the camera base travels.
						owner.MainCamera.transform.LookAt( targetBuilding.ModelObject.gameObject.transform.position );
					}),
					"oncomplete"    , (System.Action)(()=>{
						step = Step.Next;	
					})
				));
			};

			iTween.MoveTo( owner.MainCamera.gameObject, iTween.Hash(

				"name"			, "cameraLook",				
				"Looktarget"    , targetBuilding.ModelObject.gameObject.transform.position,
				"looktime"		, 1.4f,
				"time"          , 0.5f,
				"easetype"      , iTween.EaseType.easeInOutQuad, 
				"oncomplete"    , onCompleteFrontLook
			));


			break;
			
		case Step.FadeIn:


			// While the mouse button is held, the move is completed at once and its oncomplete
			// still fires, setting Next.
			if( Input.GetMouseButton(0) ){
				iTween.StopAndCompleteByName( owner.MainCamera.gameObject, "cameraMove" );
			}

			break;
			
		case Step.Next:
			// Runs on the frame after the move completes; moving to Content stops this from
			// repeating.
			m_onComplete();
			owner.CleanupWalkingCharacter();
			step = Step.Content;
			break;
			
			
		}

		return this;
	}
	
	private void OnCompleteFadeIn()
	{
	}
	
	public override void OnExit(IState next_state)
	{
		owner.MainCamera.IsWaitCamera = false;
		
		// Only these two basement types undo the camera; in other cases the camera is left where
		// the tour ended.
		if( Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.MuseumPortal )
		{
			// 会話の終わりにゲートが開いたら戻す.
			owner.SetBGM();
			
			
			// もどす
			owner.MainCamera.DragEndPos	= defaultCameraPos;
			// Unlike the Gallery branch, MuseumPortal also re-enters walking mode after the camera
			// is applied.
			owner.MainCamera.endPolar	= defaultPolar;			
			owner.MainCamera.Apply();
			
			owner.SetupWalkingMode();
		}
		else if( Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.Gallery )
		{
			// 会話の終わりにゲートが開いたら戻す.
			owner.SetBGM();
			
			
			// もどす
			owner.MainCamera.DragEndPos	= defaultCameraPos;
			owner.MainCamera.endPolar	= defaultPolar;	
			owner.MainCamera.Apply();
		}

	}
}
