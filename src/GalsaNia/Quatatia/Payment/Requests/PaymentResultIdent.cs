/*
 * Payment result: Success (0) or Fault (1).
 */
namespace GalsaNia.Quatatia.Payment.Requests
{
    public enum PaymentResultIdent
	{
        Success,
        Fault
    }
}
