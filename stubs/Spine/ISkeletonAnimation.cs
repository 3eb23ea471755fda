// A stand-in for the Spine runtime for Unity (not Spine's code): the interface of a skeleton
// animation component, which src/ names only as the argument of its UpdateBonesDelegate.
public interface ISkeletonAnimation
{
}
