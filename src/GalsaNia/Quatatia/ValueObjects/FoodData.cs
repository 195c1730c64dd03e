/*
 * Exposes an animal's food value as INeedData; reads and writes go straight to the VOAnimal's
 * current_food, so both always agree.
 */
using GalsaNia.Quatatia.Park.EntityModules;

namespace GalsaNia.Quatatia.ValueObjects
{
    public class FoodData : StubData, INeedData
    {
        private VOAnimal _deco;

        public FoodData(VOAnimal deco) : base(deco)
        {
            _deco = deco;
        }

        #region INeedData implementation

        public float CurrentNeed
        {
            get { return _deco.current_food; }
            set { _deco.current_food = value; }
        }

        #endregion
    }
}
