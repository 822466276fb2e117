/*
 * Static shortcut for reading numeric game constants: the IGameConstants service is fetched from
 * the service locator on first use and kept, and Get and Has forward to it, so Get throws whenever
 * the service would.
 */
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Services
{
    public static class Const
    {
        private static IGameConstants _gameConstants;

        private static IGameConstants _GameConstants
        {
            get
            {
                if (_gameConstants == null)
                {
                    _gameConstants = ServiceLocator.Instance.GetService<IGameConstants>();
                }
                return _gameConstants;
            }
        }

        public static float Get(string key)
        {
            return _GameConstants.GetNumber(key);
        }

        public static bool Has(string key)
        {
            return _GameConstants.HasNumber(key);
        }
    }
}
