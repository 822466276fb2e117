
/*
 * Categories for grouping memory usage in a debug view, from meshes to scriptable objects, with
 * Other as the catch-all.
 */
namespace GalsaNia.BW.Game.Unity.DebugView
{
    public enum MemoryDataType
    {
        Mesh,
        RenderTexture,
        Audio,
        AudioManager,
        Animation,
        Texture,
        Materials,
        Shader,
        AssetBundle,
        Script,
        GameObject,
        Components,
        ScriptableObject,
        Other
    }
}
