/// <summary>
/// Monster_2068 variant whose idle motion uses motion index 0 instead of 10.
/// </summary>
public class Monster_2069 : Monster_2068
{
    public override void PlayMotionIdle()
    {
        currentAnimationName = GetMotionName(0);
        Motion.CrossFade(animation, currentAnimationName, -1f);
    }
}
