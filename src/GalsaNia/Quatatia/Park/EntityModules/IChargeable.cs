/*
 * Exposes a read-only charge count and charges either plainly or by a card id.
 */
namespace GalsaNia.Quatatia.Park.EntityModules
{
    public interface IChargeable
    {
        int Charges 
        { 
            get; 
        }

        void Charge();

        void ChargeByCard(int cardId);

    }
}
