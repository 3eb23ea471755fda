/// <summary>
/// 溶岩沼
/// </summary>
public class LavaSwamp : AffectingFloor
{
    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);
        // Replaces any attack id set by the base setup with this fixed table entry.
        this.atkId = 20027000;
    }
}
