/*
 * Exposes an animal's fun value as INeedData; reads and writes go straight to the VOAnimal's
 * current_fun, so both always agree.
 */
using GalsaNia.Quatatia.Park.EntityModules;

namespace GalsaNia.Quatatia.ValueObjects
{
    public class FunData : StubData, INeedData
    {
        private VOAnimal _deco;

        public FunData(VOAnimal deco)
            : base(deco)
        {
            _deco = deco;
        }

        #region INeedData implementation

        public float CurrentNeed
        {
            get { return _deco.current_fun; }
            set { _deco.current_fun = value; }
        }

        #endregion
    }
}
