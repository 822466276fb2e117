/*
 * The lifecycle of one resource definition: NotLoaded, Loading, Loaded or Failed.
 */
namespace GalsaNia.Core.Resources
{
    public enum ResourceState
    {
        NotLoaded,
        Loading,
        Loaded,
        Failed
    }
}
