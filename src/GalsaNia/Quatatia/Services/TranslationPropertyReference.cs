/*
 * Remembers one object, one property on it, a localization key and optional tokens, so a
 * translation can be written later. Localization reads the key and tokens back, builds the text
 * and passes it to translateProperty, which sets the property through reflection.
 */
using System.Collections.Generic;
using System.Reflection;

namespace GalsaNia.Quatatia.Services
{
    public class TranslationPropertyReference<T> : ITranslationPropertyReference
    {
        private PropertyInfo _prop;
        private T _outObj;
        private string _key;
        private Dictionary<string, string> _tokens;

        public TranslationPropertyReference(T outObj, PropertyInfo prop, string key, Dictionary<string, string> tokens = null)
        {
            _outObj = outObj;
            _prop = prop;
            _key = key;
            _tokens = tokens;
        }

        public string getKey()
        {
            return _key;
        }

        public Dictionary<string, string> getTokens()
        {
            return _tokens;
        }

        public void translateProperty(string translation)
        {
            _prop.SetValue(_outObj, translation, null);
        }
    }
}
