/*
 * Flies the camera into the tapped building over 1.7 seconds and then switches to the Explore
 * scene. Start locks camera movement and zoom and records the starting drag position and polar. It
 * sets a target polar from the building's yaw, narrows the field of view, and schedules a
 * fade-out. Each Update eases the drag position toward the building plus an offset and blends the
 * polar, advancing by the 3D delta time until the time is used up.
 */
using UnityEngine;

/// <summary>
/// 探検へ！
/// </summary>
public class TownStateExploreMove : StateBase<TownManager>
{
	/// <summary>
	/// Gets or sets the tap building.
	/// </summary>
	/// <value>The tap building.</value>
	public Building tapBuilding { get; set;}
	
	/// <summary>
	/// 所要時間.
	/// </summary>
	private float timer = 0;

	/// <summary>
	/// Added to the building position so the camera settles slightly above and beside the model
	/// rather than at its origin.
	/// </summary>
	private Vector3 cameraOffset = new Vector3(1, 7, 0);

	const float time = 1.7f;
	Vector3 startPos = Vector3.zero;
	Polar startPolar = new Polar();
	Polar endPolar = new Polar();

	/// <summary>
	/// Initializes a new instance of the
	/// <see cref="TownStateExploreMove"/> class.
	/// </summary>
	/// <param name="b">B.</param>
	public TownStateExploreMove(TownManager b) : base(b)
	{
	}
	
	public override int GetID(){ return (int)TownManager.StateID.ExploreMove; }
	
	public override void Start()
	{
		base.Start();
		timer = 0;
		owner.MainCamera.IsEnableMove = false;
		owner.MainCamera.IsEnableZoom = false;

		startPos = owner.MainCamera.DragEndPos;
		startPolar = owner.MainCamera.EditPolar;
		
		endPolar.d = 0;
		// Faces the camera 60 degrees round from the building's yaw at a vertical angle of 70 and
		// zero distance.
		endPolar.h = tapBuilding.ModelObject.transform.rotation.eulerAngles.y + 60;
		endPolar.v = 70;

		owner.MainCamera.endFovY = 30.0f;

		// The two arguments sum to 1.7, the same as time.
		TransitionManager.I.FadeOut(1.19f, 0.51f);

	}
	
	public override IState Update()
	{
		base.Update();
		
		if( timer >= time )
		{
			TransitionManager.I.FadeIn(0, 0.5f);
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Explore, true);
			// Returning null after requesting the scene change ends this state's updates.
			return null;
		}

		float rate = timer / time;
		// Cosine ease-in: rate 0 gives 0 and rate 1 gives 1, while at half time (0.85 s) 1 - cos
		// 45° gives about 0.29, so motion starts slowly and speeds up.
		rate = 1.0f - Mathf.Cos(Mathf.Deg2Rad * rate * 90);
		owner.MainCamera.DragEndPos = Vector3.Lerp( startPos, tapBuilding.ModelObject.transform.position + cameraOffset, rate );

		owner.MainCamera.EditPolar = Polar.Lerp( startPolar, endPolar, rate );

		timer += Singleton<TimeManager>.I.DeltaTime3D;

		return this;
	}
}
