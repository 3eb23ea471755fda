/// <summary>
/// Left arm that behaves like Monster_2005 but spawns from the Enemy_spawn_pos_L bone.
/// </summary>
public class Monster_2006 : Monster_2005
{
    protected override UnityEngine.Transform FindTransformPopEnemy()
    {
        return StageObject.FindTransformInChildren(myTransform, "Enemy_spawn_pos_L");
    }
}
