/*
 * Builds a game entity from the template with that name.
 */
namespace GalsaNia.Core.Game.Entities
{
    public interface IGameEntityFactory
    {
        GameEntity CreateEntity(string templatename);
    }
}
