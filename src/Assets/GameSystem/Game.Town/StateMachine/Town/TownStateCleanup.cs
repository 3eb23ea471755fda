/*
 * Leaves the town. The town is saved only when heading back to OutGame. The screen then fades out
 * over 1 second; inside the fade callback owner.Cleanup runs and nextScene decides where to go.
 */
using UnityEngine;

/// <summary>
/// クリンナップ.
/// </summary>
public class TownStateCleanup : StateBase<TownManager>
{
	public TownStateCleanup(TownManager b) : base(b)
	{
	}

	public override int GetID(){ return (int)TownManager.StateID.Cleanup; }
	
	public override void Start()
	{
		if( owner.nextScene == TownManager.NextScene.OutGame )
		{
			//奇数埋め・街セーブ
			owner.Save();
		}

		// Cleanup and the scene switch wait for the fade-out to finish, so nothing is torn down
		// while still visible.
		TransitionManager.I.FadeOut(0, 1, null, ()=>{
			
			owner.Cleanup();
			
			switch( owner.nextScene )
			{
			case TownManager.NextScene.OutGame:
				SceneManager.ChangeOutGame( OutGameManager.Scene.Area );
				// Only the OutGame branch fades back in here; the Odekake and ResetSaveData
				// branches just change playing mode.
				TransitionManager.I.FadeIn( 0, 1 );
				break;
			case TownManager.NextScene.Odekake:
				owner.SetMode( TownManager.PlayingMode.Odekake );
				break;
			case TownManager.NextScene.ResetSaveData:
				owner.SetMode( TownManager.PlayingMode.MyHome );
				break;
			}
		});
	}
	
	public override IState Update()
	{

		// Update never leaves this state; the fade callback drives the exit.
		return this;
	}
}
