/*
 * Struct that bundles the vertex count, the position, UV and color arrays, and the generator.
 * Copies of it share the same arrays, but each copy holds its own vertexCount.
 */
namespace Spine.Unity {
  public struct MeshGeneratorBuffers {
    public int vertexCount;
    public UnityEngine.Vector3[] vertexBuffer;
    public UnityEngine.Vector2[] uvBuffer;
    public UnityEngine.Color32[] colorBuffer;
    public MeshGenerator meshGenerator;
  }

  public delegate void MeshGeneratorDelegate(MeshGeneratorBuffers buffers);
}
