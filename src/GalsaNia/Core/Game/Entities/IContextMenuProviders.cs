/*
 * Small interfaces that entity modules implement to give the context menu a special button, baby
 * state and gender, a name, an image with its maximum scale, and a happiness smiley.
 */
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Modules.Moods;
using GalsaNia.Quatatia.ValueObjects;

namespace GalsaNia.Core.Game.Entities
{
    // Entity modules that feed the context menu.

    public interface IContextMenuSpecialButtonProvider
    {
        ContextMenuButtonConfig GetSpecialButton();
    }

    public interface IContextMenuGenderProvider
    {
        bool IsBaby();
        AnimalGender GetGender();
    }

    public interface IContextMenuNameProvider
    {
        string GetName();
    }

    public interface IContextMenuImageProvider
    {
        float MaxScale { get; }
        string ImageName { get; }
    }

    public interface IContextMenuSmileyProvider
    {
        Happyness GetHappyness();
    }
}
