/*
 * Static shortcut to the localization service: the ILocalization instance is looked up once
 * through the service locator and kept, and each Get overload forwards to the GetString overload
 * taking the same arguments.
 */
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Services
{
    public static class Loca
    {
        private static ILocalization _loca;

        private static ILocalization _Loca
        {
            get
            {
                if (_loca == null)
                {
                    _loca = ServiceLocator.Instance.GetService<ILocalization>();
                }
                return _loca;
            }
        }

        public static string Get(string key)
        {
            return _Loca.GetString(key);
        }

        public static string Get(string key, params string[] tokens)
        {
            return _Loca.GetString(key, tokens);
        }

        public static string Get(string key, System.Collections.Generic.Dictionary<string, string> tokens)
        {
            return _Loca.GetString(key, tokens);
        }
    }
}
