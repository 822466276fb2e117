/*
 * Reads its data from a serializer node.
 */
namespace GalsaNia.Core.Resources
{
    public interface IGraphLoader
    {
        void Load(IGraphSerializer element);
    }
}
