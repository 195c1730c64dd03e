/*
 * Static shortcut that reads a numeric game constant from the located service.
 */
using GalsaNia.Core.Service;

namespace GalsaNia.Quatatia.Services {
    public static class Const {
        public static float Get(string key) {
            return ServiceLocator.Instance.GetService<IGameConstants>().GetNumber(key);
        }
    }
}
