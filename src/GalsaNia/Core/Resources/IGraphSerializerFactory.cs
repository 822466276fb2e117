/*
 * Builds a serializer node from root name and text data.
 */
namespace GalsaNia.Core.Resources
{
    public interface IGraphSerializerFactory
    {
        IGraphSerializer CreateSerializer(string rootName, string data);
    }
}
