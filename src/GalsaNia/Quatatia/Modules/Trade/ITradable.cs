/*
 * Anything tradable is identified by an integer Id.
 */
namespace GalsaNia.Quatatia.Modules.Trade
{
	public interface ITradable
	{
		int Id { get; set; }
	}
}
