/*
 * Adapters that let a park object be used through interfaces while holding a reference to it.
 * StubData forwards the read-only IVOParkObject members to the wrapped object, and WaterData adds
 * CurrentNeed, which reads and writes the decoration's current_water directly.
 */
using GalsaNia.Quatatia.Helper;
using Newtonsoft.Json;
using GalsaNia.Quatatia.Park.EntityModules;

namespace GalsaNia.Quatatia.ValueObjects
{
    public class WaterData : StubData, INeedData
    {
        VODecoration _deco;
        /// <summary>
        /// Passes the same decoration to StubData, so position, id and template come from it too.
        /// </summary>
        public WaterData(VODecoration deco) : base (deco)
        {
            this._deco = deco;
        }
        /// <summary>
        /// Changes to current_water on the decoration show here at once, and setting CurrentNeed
        /// updates the decoration.
        /// </summary>
        public float CurrentNeed
        {
            get
            {
                return this._deco.current_water;
            }
            set
            {
                this._deco.current_water = value;
            }
        }
    }

    public class StubData : IVOParkObject
    {
        private IVOParkObject _deco;
        public StubData(IVOParkObject deco)
        {
            this._deco = deco;
        }
        public int cell_x
        {
            get
            {
                return _deco.cell_x;
            }
        }
        public int cell_y
        {
            get
            {
                return _deco.cell_y;
            }
        }
        public bool flipped
        {
            get
            {
                return _deco.flipped;
            }
        }
        public int id
        {
            get
            {
                return _deco.id;
            }
        }
        public int TemplateId
        {
            get { return _deco.TemplateId;  }
        }
    }
}
