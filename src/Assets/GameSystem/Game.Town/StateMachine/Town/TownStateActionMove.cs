using UnityEngine;

/// <summary>
/// 建物移動へ！
/// </summary>
public class TownStateActionMove : StateBase<TownManager>
{
	/// <summary>
	/// 所要時間.
	/// </summary>
	private float timer = 0;
	/// <summary>
	/// The time.
	/// </summary>
	const float time = 1.0f;
	/// <summary>
	/// The start position.
	/// </summary>
	Vector3 startPos = Vector3.zero;
	/// <summary>
	/// The start polar.
	/// </summary>
	Polar startPolar = new Polar();
	/// <summary>
	/// The end polar.
	/// </summary>
	Polar endPolar = new Polar();
	/// <summary>
	/// The action mode.
	/// </summary>
	public TownManager.ActionMode actionMode;

	/// <summary>
	/// 建築物オブジェクト.
	/// </summary>
	public Building ActionBuilding{ get; set; }

	/// <summary>
	/// Initializes a new instance of the
	/// <see cref="TownStateActionMove"/> class.
	/// </summary>
	/// <param name="b">B.</param>
	public TownStateActionMove(TownManager b) : base(b)
	{
	}

	public override int GetID(){ return (int)TownManager.StateID.ActionMove; }
	
	public override void Start()
	{
		base.Start();
		timer = 0;
		// Camera input is not re-enabled by this state.
		owner.MainCamera.IsEnableMove = false;
		owner.MainCamera.IsEnableZoom = false;

		startPos = owner.MainCamera.DragEndPos;
		startPolar = owner.MainCamera.EditPolar;
		
		endPolar.d = 0;
		// The camera ends with distance 0, elevation 75, and heading equal to the model's yaw plus
		// 90 degrees.
		endPolar.h = ActionBuilding.ModelObject.transform.rotation.eulerAngles.y + 90;
		endPolar.v = 75;

		TransitionManager.I.FadeOut(0.5f, 0.5f);
	}
	
	public override IState Update()
	{
		base.Update();

		if( null == ActionBuilding )
		{
			return null;
		}

		if( timer >= time )
		{
			TransitionManager.I.FadeIn(0, 0.5f);
	
			Singleton<TownManager>.I.OnActionComplete( ActionBuilding );
			return null;
		}

		float rate = timer / time;
		// This eases in. Halfway, 1 - cos 45° gives about 0.29, and the value reaches 1 only at
		// the end.
		rate = 1.0f - Mathf.Cos(Mathf.Deg2Rad * rate * 90);
		// The camera aims 1.5 units above the building's position.
		owner.MainCamera.DragEndPos = Vector3.Lerp( startPos, ActionBuilding.ModelObject.transform.position + new Vector3(0f,1.5f,0f), rate );
		owner.MainCamera.EditPolar = Polar.Lerp( startPolar, endPolar, rate );

		// The timer advances after the lerp, so the first frame uses rate 0.
		timer += Singleton<TimeManager>.I.DeltaTime3D;

		return this;
	}
}
