/// <summary>
/// Start does nothing and Update returns itself, so the town stays here until another state is set.
/// </summary>
public class TownStateWalking : StateBase<TownManager>
{
  public TownStateWalking(TownManager b) : base(b) { }

  public override int GetID()
  {
    return (int)TownManager.StateID.Walking;
  }

  public override void Start()
  {
  }

  public override IState Update()
  {
    return this;
  }
}
