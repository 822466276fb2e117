// Stands in for the Spine runtime (spine-csharp and spine-unity): the types that src/Spine names but does not declare.
namespace Spine
{
	/// <summary>The mixing of animations on a skeleton over time; nothing is animated here.</summary>
	public class AnimationState
	{
	}

	/// <summary>One texture page of a texture atlas.</summary>
	public class AtlasPage
	{
	}

	/// <summary>A skeleton's bones, slots and skin.</summary>
	public class Skeleton
	{
	}
}

namespace Spine.Unity
{
	/// <summary>The asset that holds a skeleton's data.</summary>
	public class SkeletonDataAsset
	{
	}

	/// <summary>Builds the mesh of a skeleton; no mesh is built here.</summary>
	public class MeshGenerator
	{
	}
}
