/*
 * Exposes an animal's care value as INeedData; reads and writes go straight to the VOAnimal's
 * current_care, so both always agree.
 */
using GalsaNia.Quatatia.Park.EntityModules;

namespace GalsaNia.Quatatia.ValueObjects
{
    public class CareData : StubData, INeedData
    {
        private VOAnimal _deco;

        public CareData(VOAnimal deco)
            : base(deco)
        {
            _deco = deco;
        }

        #region INeedData implementation

        public float CurrentNeed
        {
            get { return _deco.current_care; }
            set { _deco.current_care = value; }
        }

        #endregion
    }
}
