/*
 * Handles a building whose construction has finished but which the player has not yet
 * acknowledged. Start picks a completion model from the building's grid footprint. During the
 * building-wait tutorial, Start also attaches a pointing finger to a GoldMine. OnSelect only
 * raises a flag, and Update consumes it once the model exists by calling Complete. Complete either
 * clears an obstructing material pile or loads the finished model asynchronously, then reports
 * completion to the server. The finger object belongs to this state and is destroyed on exit or
 * when it is recreated.
 */
using UnityEngine;

/// <summary>
/// 建築完了.
/// </summary>
public class BuildingStateConstructionComplete : BuildingStateBase
{
	/// <summary>
	/// 初期化完了したかどうか.
	/// </summary>
	private bool bInit;

	/// <summary>
	/// 選択したかどうか.
	/// </summary>
	private bool bSelect;

	/// <summary>
	/// The m_ finger object.
	/// </summary>
	private GameObject m_FingerObj;

	/// <summary>
	/// Passed unchanged to the server completion request in both branches of Complete.
	/// </summary>
	public bool Skip { get{ return bSkip; } set{ bSkip = value; } }
	private bool bSkip = false;


	/// <summary>
	/// Initializes a new instance of the
	/// <see cref="BuildingStateConstructionComplete"/> class.
	/// </summary>
	/// <param name="b">B.</param>
	public BuildingStateConstructionComplete(Building b) : base(b)
	{
	}

	public override int GetID()
	{
		return (int)Building.State.ConstructionComplete;
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Start()
	{
		Singleton<TownManager>.I.RefreshTownInfo();
		// For entries whose status is Destroy no completion model is chosen, and the name handed
		// on stays string.Empty.
		string modelName = string.Empty;

		if( owner.Info.status != (int)BuiltBuildingModel.Status.Destroy )
		{
			// Footprints are tested from smallest upward and the first match wins. For example,
			// GridX 3 and GridZ 2 fails the 1x1 and 2x2 tests and takes index 2. GridX 2 and GridZ
			// 3 fails 3x2 on Z and takes index 3. Anything beyond 4x3, such as 4x4 or 5x1, falls
			// through to index 5.
			if( owner.GridX <= 1 && owner.GridZ <= 1 )
			{
				modelName = TownManager.completeModelNames[0];
			}
			else if( owner.GridX <= 2 && owner.GridZ <= 2 )
			{
				modelName = TownManager.completeModelNames[1];
			}
			else if( owner.GridX <= 3 && owner.GridZ <= 2 )
			{
				modelName = TownManager.completeModelNames[2];
			}
			else if( owner.GridX <= 3 && owner.GridZ <= 3 )
			{
				modelName = TownManager.completeModelNames[3];
			}
			else if( owner.GridX <= 4 && owner.GridZ <= 3 )
			{
				modelName = TownManager.completeModelNames[4];
			}
			else
			{
				modelName = TownManager.completeModelNames[5];
			}
		}

		owner.CreateModelObject( modelName, false );
		
		// Update ignores selection until this is set, so a select arriving before Start has run is
		// held rather than processed.
		bInit = true;

		//チュートリアル
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildWaitTutorial() )
		{
			Building.Type building_Type = (Building.Type)owner.Info.bId;

			switch( building_Type )
			{
			case Building.Type.GoldMine:	// 金鉱石.

				CreateTutorialFinger( owner.gameObject, 8);
				break;

			default:
				break;
			}
		}
	}
	/// <summary>
	/// Creates the tutorial finger.
	/// </summary>
	/// <returns>The tutorial finger.</returns>
	public GameObject CreateTutorialFinger( GameObject parent, int depth)
	{
		// Any earlier finger is destroyed first, so this state keeps at most one.
		if( null != m_FingerObj ){
			GameObject.Destroy( m_FingerObj );
			m_FingerObj = null;
		}

		m_FingerObj = UnityEngine.Object.Instantiate( Resources.Load("UI/Prefabs/UI_Finger") ) as GameObject;
		
		//親を設定.
		m_FingerObj.transform.parent		=	parent.transform;
		
		//スケールを1に戻す.
		m_FingerObj.transform.localScale	=	Vector3.one * 0.05f;
		
		UI_Finger finger = m_FingerObj.GetComponent<UI_Finger>();
		finger.m_ConstTarget 		= owner.ModelObject;
		// Places the finger at the top of the model's BoxCollider height, which requires the
		// current ModelObject to carry a BoxCollider.
		finger.m_ConstPrevOffset	= new Vector3( 0, owner.ModelObject.GetComponent<BoxCollider>().size.y, 0 );
		
		finger.m_ConstTargetCamera	= Singleton<TownManager>.I.PlayerCanera;
		finger.m_IsAutoDestroy =	true;
		finger.Depth	=	depth;

		return m_FingerObj;
	}

	/// <summary>
	/// Raises the exit event.
	/// </summary>
	/// <param name="next_state">Next_state.</param>
	public override void OnExit(IState next_state)
	{
		if( null != m_FingerObj ){
			GameObject.Destroy( m_FingerObj );
			m_FingerObj = null;
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	public override IState Update()
	{
		// Update never changes state itself and always returns this; it waits for both
		// initialisation and a loaded model before acting on a selection.
		if( !bInit ) return this;
		if( null == owner.ModelObject ) return this;

		// 選択したなら
		if( bSelect )
		{
			// The flag is cleared before Complete, so one selection triggers exactly one
			// completion.
			bSelect = false;
			Complete();
		}

		return this;
	}

	/// <summary>
	/// Complete this instance.
	/// </summary>
	public void Complete(bool isBundle = false)
	{
		// With isBundle true, this method skips the server request and the completion effect, so
		// the caller is left to send them.
		Singleton<TownManager>.I.CancelSelectBuilding( owner, true );

		//資材.
		if( owner.Info.status == (int)BuiltBuildingModel.Status.Destroy )
		{
			// Destroy-status entries are obstructing materials: they are removed directly and no
			// new model is loaded.
			Singleton<TownManager>.I.DestroyObstructBuilding( owner );
			if( !isBundle )
				Singleton<TownManager>.I.RequestServerConstructCompleteBuilding( owner, Skip );
		}
		//建築物.
		else
		{
			string modelName = owner.GetModelId();

			// The callback runs after the async load. Only then is the building marked as no
			// longer starting up and put idle, so the effect and server request follow the model
			// swap.
			owner.CreateModelObjectAsync( modelName , true, (obj) => {
				owner.isStartup = false;
				owner.OnIdle();
				if( !isBundle )
				{
					owner.PlayCompleteEffect();
					Singleton<TownManager>.I.RequestServerConstructCompleteBuilding( owner, Skip );
				}

			});
		}
	}

	/// <summary>
	/// Raises the select event.
	/// </summary>
	public override void OnSelect()
	{
		bSelect = true;
	}
}
