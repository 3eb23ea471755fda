/// <summary>
/// 建築待機.
/// </summary>
public class BuildingStateIdle : BuildingStateBase
{
	/// <summary>
	/// Initializes a new instance of the
	/// <see cref="BuildingStateIdle"/> class.
	/// </summary>
	/// <param name="b">B.</param>
	public BuildingStateIdle(Building b) : base(b)
	{
	}

	public override int GetID(){ return (int)Building.State.Idle; }
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	public override void Start()
	{
		// Entering idle selects the building at once and refreshes town info.
		owner.SetSelect(true);
		
		Singleton<TownManager>.I.RefreshTownInfo();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	public override IState Update()
	{
		return this;
	}

	/// <summary>
	/// Raises the select event.
	/// </summary>
	public override void OnSelect()
	{
		owner.SetSelect(true);
	}

	/// <summary>
	/// Raises the unselect event.
	/// </summary>
	public override void OnUnselect(){
		// This is the only path in this state that deselects the building.
		owner.SetSelect(false);
	}
}
