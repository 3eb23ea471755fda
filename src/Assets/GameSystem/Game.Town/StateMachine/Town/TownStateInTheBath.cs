/*
 * Stages a bath scene on targetBuilding. Start builds an invisible collider on the Stage layer
 * under the bath model, sets up the bath, and fades in from white over 1 second. It then opens the
 * "test" talk, whose end moves the step to Idle. In Idle a mouse press fades out to white,
 * switches to TownStateIdle and fades back in. OnExit undoes the bath setup, removes the collider
 * and gives the camera back its default view, movement and zoom.
 */
using UnityEngine;

/// <summary>
/// welcomeだいのう〜〜！
/// </summary>
public class TownStateInTheBath : StateBase<TownManager>
{
	private enum Step
	{
		SceneIn,//シーンイン.
		Talk,	//会話
		Idle,	//何もせず待機.
		FadeOut,//戻るフェードアウト.
	}

	private Step step;

	/// <summary>
	/// Created in Start and destroyed in OnExit; it only carries a BoxCollider.
	/// </summary>
	private GameObject bathSole;

	/// <summary>
	/// 風呂場建築物.
	/// </summary>
	public Building targetBuilding;

	/// <summary>
	/// Initializes a new instance of the
	/// <see cref="TownStateInTheBath"/> class.
	/// </summary>
	/// <param name="b">B.</param>
	public TownStateInTheBath(TownManager b) : base(b)
	{
	}

	public override int GetID(){ return (int)TownManager.StateID.InTheBath; }

	public override void Start()
	{
		// 自由に調整して下を動かす足場を作る
		bathSole = new GameObject("BathSole");
		bathSole.AddComponent<BoxCollider>();
		bathSole.transform.parent        = targetBuilding.ModelObject.transform;
		// In the bath model's local space the 1-unit default box becomes a 4 x 1 x 4 footing
		// offset to (1, 0.2, -1).
		bathSole.transform.localPosition = new Vector3( 1, 0.2f, -1);
		bathSole.transform.localScale    = new Vector3( 4, 1, 4);
		bathSole.layer                   = LayerMask.NameToLayer("Stage"); // あたり判定レイヤーにスローされない
		
		owner.SetupBath( targetBuilding );
		TransitionManager.I.ColorIn( Color.white, 0, 1.0f, null, ()=>{
			// 会話
			Singleton<UIManager>.I.CommonUI.OpenTalk( "test", owner.gameObject, ()=>{
				step = Step.Idle;
			});
			step = Step.Talk;
		});

		// SceneIn, Talk and FadeOut have empty cases; only callbacks and the Idle tap advance the
		// step.
		step = Step.SceneIn;
	}

	public override IState Update()
	{
		switch( step )
		{
		case Step.SceneIn:

			break;

		case Step.Talk:

			break;

		case Step.Idle:

			if( Input.GetMouseButtonDown(0) )
			{
				// The step changes before the fade so further presses during the fade-out are
				// ignored.
				step = Step.FadeOut;
				TransitionManager.I.ColorOut( Color.white, 0, 1.0f, null, ()=>{
					owner.State.SetState( new TownStateIdle(owner) );
					TransitionManager.I.ColorIn( Color.white, 0, 1.0f);
				}, false);
			}
			break;
		
		case Step.FadeOut:

			break;
		}

		return this;
	}

	public override void OnExit (IState next_state)
	{
		base.OnExit (next_state);
		
		// Runs on any exit, so bath cleanup and camera restore also happen if another state
		// replaces this one early.
		owner.CleanupBath();
		Object.Destroy( bathSole );
		
		owner.MainCamera.SetDefault();
		
		owner.MainCamera.IsEnableMove = true;
		owner.MainCamera.IsEnableZoom = true;
	}
}
