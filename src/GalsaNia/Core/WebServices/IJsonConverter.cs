/*
 * JSON (de)serialization contract, including filling an existing object from JSON text.
 */
namespace GalsaNia.Core.WebServices
{
    public interface IJsonConverter
    {
        T DeserializeObject<T>(string text);

        string SerializeObject(object value);

        void PopulateObject(object data, string value, bool replaceValues = false);
    }
}
