/*
 * Supplies a tutorial sub-id as a string.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public interface ITutorialSubIdProvider
	{
		string GetTutorialSubId();
	}
}
