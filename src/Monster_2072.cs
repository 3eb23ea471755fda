/// <summary>
/// Monster_2071 part that attaches to the parent's R_arm_pos transform.
/// </summary>
public class Monster_2072 : Monster_2071
{
    public override string GetAttachTransformName()
    {
        return "R_arm_pos";
    }
}
