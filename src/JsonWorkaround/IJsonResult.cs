/*
 * A JSON result that converts to either an object or an array.
 */
namespace JsonWorkaround
{
    public interface IJsonResult
    {
        JsonObject ToObject();
        JsonArray ToArray();
    }
}
