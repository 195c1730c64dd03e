/*
 * Tutorial kinds, Main (0) and Shop (1), used as the key for ITutorialManager.GetTutorial.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
    public enum TutorialType
    {
        Main,
        Shop
    }
}
