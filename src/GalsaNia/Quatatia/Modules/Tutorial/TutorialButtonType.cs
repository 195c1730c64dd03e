/*
 * Tutorial button kinds: Default (0) and Ignore (1).
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
	public enum TutorialButtonType
	{
		Default,
		Ignore
	}
}
