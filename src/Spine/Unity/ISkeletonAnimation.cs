/*
 * Declares a delegate that receives the animation itself, and three interfaces: an animated
 * skeleton that raises local, world and complete update events, an animation state holder, and a
 * skeleton data holder.
 */
namespace Spine.Unity {
  public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);

  public interface ISkeletonAnimation {
    event UpdateBonesDelegate UpdateLocal;
    event UpdateBonesDelegate UpdateWorld;
    event UpdateBonesDelegate UpdateComplete;

    void LateUpdate();

    Skeleton Skeleton { get; }
  }

  public interface IAnimationStateComponent {
    AnimationState AnimationState { get; }
  }

  public interface ISkeletonComponent {
    SkeletonDataAsset SkeletonDataAsset { get; }

    Skeleton Skeleton { get; }
  }
}
