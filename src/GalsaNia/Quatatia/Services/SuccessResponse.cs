/*
 * Holds one Success flag, which is false until a caller sets it.
 */
namespace GalsaNia.Quatatia.Services
{
	public class SuccessResponse
	{
		public SuccessResponse ()
		{
		}

		public bool Success {get;set;}
	}
}
